using System;
using System.Collections.Generic;

namespace Zendelix.Helpers
{
	public static class LinkHelper
	{
		/// <summary>
		/// Use this overload when only the HTML is needed; the mappings are discarded.
		/// </summary>
		public static string GetHtml(string text)
		{
			var map = new List<HtmlMapping>();
			return GetHtml(text, ref map);
		}

		/// <summary>
		/// tagsList must not be null; new mappings are appended to it and it is never cleared. Null
		/// text returns null and adds nothing. Example with "hi\nyo": "hi" gives (0,2,text), its
		/// space (2,1,text) and "&lt;br&gt;" (3,4,html), then "yo" gives (7,2,text), and the result
		/// is "hi &lt;br&gt;yo".
		/// </summary>
		public static string GetHtml(string text, ref List<HtmlMapping> tagsList)
		{
			if (text == null) { return null; }

			var textSplit = text.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
			var output = string.Empty;
			var position = 0;

			for (int j = 0; j < textSplit.Length; ++j)
			{
				var wordSplit = textSplit[j].Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

				for (int w = 0; w < wordSplit.Length; ++w)
				{
					var word = wordSplit[w];
					var replace = (string)null;

					if (ValidationHelper.ValidateEmail(word))
					{
						replace = string.Format("<a href=\"mailto:{0}\">{0}</a>", word);
						tagsList.Add(new HtmlMapping
						{
							Start = position,
							Length = replace.Length,
							IsHtml = true
						});
					}

					else if (word.StartsWith("@") && ValidationHelper.ValidateUsername(word.Substring(1, word.Length - 1), true))
					{
						// Characters from NameEndingChars at the end of the word are kept out of
						// the link and added after it as plain text with their own mapping, so
						// "@name" is linked and the trailing characters are not.
						var username = word.Substring(1, word.Length - 1).TrimEnd(ValidationHelper.NameEndingChars);
						var nameLink = word.TrimEnd(ValidationHelper.NameEndingChars);
						var customWord = word.Substring(nameLink.Length);

						replace = string.Format("<a href=\"user://{0}\">{1}</a>{2}", username, nameLink, customWord);

						tagsList.Add(new HtmlMapping
						{
							Start = position,
							Length = replace.Length - customWord.Length,
							IsHtml = true
						});

						tagsList.Add(new HtmlMapping
						{
							Start = position + (replace.Length - customWord.Length),
							Length = customWord.Length,
							IsHtml = false
						});
					}

					else if (ValidationHelper.ValidateLink(word))
					{
						var link = word;

						if (link.StartsWith("www"))
						{
							link = link.Insert(0, "http://");
						}

						replace = string.Format("<a href=\"{0}\">{1}</a>", link, word);

						tagsList.Add(new HtmlMapping
						{
							Start = position,
							Length = replace.Length,
							IsHtml = true
						});
					}

					else
					{
						replace = System.Net.WebUtility.HtmlEncode(word);

						tagsList.Add(new HtmlMapping
						{
							Start = position,
							Length = replace.Length,
							IsHtml = false
						});
					}

					output += replace + " ";

					position = output.Length;

					// Every word except the last one of the whole text is followed by a mapped
					// space; the last word's space is the one removed by Trim.
					if (w != wordSplit.Length - 1 || j != textSplit.Length - 1)
					{
						tagsList.Add(new HtmlMapping
						{
							Start = position - 1,
							Length = 1,
							IsHtml = false
						});
					}
				}

				if (j < textSplit.Length - 1)
				{
					var replace = "<br>";

					output += replace;

					tagsList.Add(new HtmlMapping
					{
						Start = position,
						Length = replace.Length,
						IsHtml = true
					});

					position = output.Length;
				}
			}

			output = output.Trim();
			return output;
		}
	}

	/// <summary>
	/// Start and Length are character offsets in the generated HTML; IsHtml marks generated markup
	/// as opposed to visible text.
	/// </summary>
	public struct HtmlMapping
	{
		public int Start
		{
			get;
			set;
		}

		public int Length
		{
			get;
			set;
		}

		public bool IsHtml
		{
			get;
			set;
		}
	}
}
