using Zendelix.Sequencer;
using System;
using System.Collections.Specialized;
using Zendelix.Services;
using System.Net;
using System.Text;
using System.Collections.Generic;
using Zendelix.Dto;
using Zendelix.Commands;
using Zendelix.Helper;

namespace Zendelix.Engine
{
    public class UrlParser
    {
        private readonly Workspace _workspace;
        private readonly SongService _songService;

        public UrlParser(Workspace workspace, SongService songService)
        {
            _workspace = workspace;
            _songService = songService;
        }

        /// <summary>
        /// Returns true only from the song new/id, track, style, drumset and user branches. The
        /// song notes import and login branches queue a command yet return false.
        /// </summary>
        public bool Handle(string url)
        {
            Analytics.TrackEvent("UrlParser", "Handle: " + url);

            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            Uri uri;
            try
            {
                // The whole URL is lowercased before parsing, so ids and query values such as d
                // reach the commands in lower case.
                uri = new Uri(url.ToLowerInvariant());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }

            if (uri.Scheme != "zendelix")
            {
                return false;
            }

            if (uri.Segments.Length < 2 && uri.Host != "login")
            {
                return false;
            }

            switch (uri.Host)
            {
                case "notes":
                    return false;

                case "song":
                    if (uri.Segments[1] == "notes")
                    {
                        // uri.Query is "" when the URL has no query. That yields an empty
                        // collection, and Get("d") then returns null.
                        var query = ParseQueryString(uri.Query);
                        var data = query.Get("d");

                        // Deserializes d into MIDI event DTOs and imports them as a melody song,
                        // which opens as a deep link with autoplay.
                        var events = Container.Instance.Resolve<ISerializer>().FromString<List<MidiEventDto>>(data);

                        var song = _songService.ImportMelody(120, events);

                        _workspace.PostponeCommand(new OpenSongCommand(null, song: song, isDeepLink: true, autoPlay: true));

                        return false;
                    }
                    else if (uri.Segments[1] == "new")
                    {
                        var query = ParseQueryString(uri.Query);
                        var importedSong = query.Get("d");
                        // A third path segment of any content selects the project sub-form. A
                        // "new" link without d imports nothing, so OpenSongCommand creates a blank
                        // song.
                        _workspace.PostponeCommand(new OpenSongCommand(
                            null,
                            subform: uri.Segments.Length > 2 ? SubForm.Project : SubForm.Notes,
                            importedSong: importedSong,
                            isDeepLink: true,
                            autoPlay: true));
                        return true;
                    }

                    // Any segment other than "new" that has five or fewer characters falls through
                    // to return false; "abc123" (6 characters) is treated as an id.
                    if (uri.Segments[1].Length > 5) // id is longer by at least 2 symbols then 'new'
                    {
                        _workspace.PostponeCommand(new OpenSongCommand(
                            uri.Segments[1],
                            subform: uri.Segments.Length > 2 ? SubForm.Project : SubForm.Notes,
                            isDeepLink: true,
                            autoPlay: true));
                        return true;
                    }
                    break;

                case "track":
                    if (uri.Segments[1].Length > 5) // id is longer by at least 2 symbols then 'new'
                    {
                        _workspace.PostponeCommand(new OpenTrackCommand(
                            uri.Segments[1],
                            subform: uri.Segments.Length > 2 ? SubForm.Project : SubForm.Notes,
                            isDeepLink: true));
                        return true;
                    }
                    break;

                case "style":
                    if (uri.Segments[1].Length > 5) // id is longer by at least 2 symbols then 'new'
                    {
                        _workspace.PostponeCommand(new OpenTrackCommand(
                            uri.Segments[1],
                            defaultType: TrackType.Style,
                            subform: uri.Segments.Length > 2 ? SubForm.Project : SubForm.Notes,
                            isDeepLink: true));
                        return true;
                    }
                    else if (uri.Segments[1] == "new")
                    {
                        // A "new" style or drumset link opens a blank track editor of that type
                        // and is not marked as a deep link.
                        _workspace.PostponeCommand(new OpenTrackCommand(
                            null,
                            defaultType: TrackType.Style,
                            isDeepLink: false));
                        return true;
                    }
                    break;

                case "drumset":
                    if (uri.Segments[1].Length > 5) // id is longer by at least 2 symbols then 'new'
                    {
                        _workspace.PostponeCommand(new OpenTrackCommand(
                            uri.Segments[1],
                            defaultType: TrackType.PercussionTemplate,
                            subform: uri.Segments.Length > 2 ? SubForm.Project : SubForm.Notes,
                            isDeepLink: true));
                        return true;
                    }
                    else if (uri.Segments[1] == "new")
                    {
                        _workspace.PostponeCommand(new OpenTrackCommand(
                            null,
                            defaultType: TrackType.PercussionTemplate,
                            isDeepLink: false));
                        return true;
                    }
                    break;

                case "user":
                    if (uri.Segments[1].Length > 5) // id is longer by at least 2 symbols then 'new'
                    {
                        _workspace.PostponeCommand(new OpenUserProfileCommand(
                            uri.Segments[1]));
                        return true;
                    }
                    break;
                case "login":
                    // Login is the one host accepted without a path segment.
                    _workspace.PostponeCommand(new OpenLoginCommand(true));
                    break;
            }

            return false;
        }

        private static NameValueCollection ParseQueryString(string query)
        {
            return ParseQueryString(query, Encoding.UTF8);
        }

        private static NameValueCollection ParseQueryString(string query, Encoding encoding)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            // An empty query or a lone "?" gives an empty collection; otherwise one leading '?' is
            // dropped before parsing.
            if ((query.Length == 0) || ((query.Length == 1) && (query[0] == '?')))
            {
                return new NameValueCollection();
            }
            if (query[0] == '?')
            {
                query = query.Substring(1);
            }

            var nameValueCollection = new NameValueCollection();
            ParseQueryString(query, encoding, nameValueCollection);
            return nameValueCollection;
        }

        internal static void ParseQueryString(string query, Encoding encoding, NameValueCollection result)
        {
            if (query.Length == 0)
            {
                return;
            }

            // The query is HTML-decoded first, so "&amp;" becomes "&" and splits parameters.
            string decoded = WebUtility.HtmlDecode(query);
            int decodedLength = decoded.Length;
            int namePos = 0;
            bool first = true;
            // Each pass consumes one pair, from namePos up to the next '&'. For "d=abc&x=1", the
            // first pass adds ("d", "abc") and sets namePos to 6; the second adds ("x", "1") and
            // stops.
            while (namePos <= decodedLength)
            {
                int valuePos = -1, valueEnd = -1;
                // Only the first '=' is marked, so in "a=b=c" the name is "a" and the value is
                // "b=c".
                for (int q = namePos; q < decodedLength; q++)
                {
                    if ((valuePos == -1) && (decoded[q] == '='))
                    {
                        valuePos = q + 1;
                    }
                    else if (decoded[q] == '&')
                    {
                        valueEnd = q;
                        break;
                    }
                }

                if (first)
                {
                    first = false;
                    // Skips a '?' still left at the very start, as when this internal overload is
                    // given a raw query.
                    if (decoded[namePos] == '?')
                    {
                        namePos++;
                    }
                }
                string name;
                if (valuePos == -1)
                {
                    // A pair with no '=' is added under a null name with its whole text as the
                    // value, so "flag" adds (null, "flag").
                    name = null;
                    valuePos = namePos;
                }
                else
                {
                    name = WebUtility.UrlDecode(decoded.Substring(namePos, valuePos - namePos - 1));
                }
                // When no '&' is left, this is the last pair: its value runs to the end, and
                // namePos -1 ends the loop after the Add. A trailing '&' gives one more pass that
                // adds (null, "").
                if (valueEnd < 0)
                {
                    namePos = -1;
                    valueEnd = decoded.Length;
                }
                else
                {
                    namePos = valueEnd + 1;
                }
                string value = WebUtility.UrlDecode(decoded.Substring(valuePos, valueEnd - valuePos));

                // Add keeps duplicate names, and NameValueCollection.Get joins their values with
                // commas, so "d=1&d=2" read with Get("d") gives "1,2".
                result.Add(name, value);
                if (namePos == -1)
                {
                    break;
                }
            }
        }
    }
}
