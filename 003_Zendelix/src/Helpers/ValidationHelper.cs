using System.Text.RegularExpressions;

namespace Zendelix.Helpers
{
    public static class ValidationHelper
    {
        /// <summary>
        /// Punctuation that may follow a name in running text, as in "thanks @bob!".
        /// </summary>
        public static char[] NameEndingChars { get; } = { '.', ',', ';', ':', '!', '?', ')', '\'', '"' };

        public static bool ValidateEmail(string email)
        {
            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// A web address starting with http://, https:// or www.
        /// </summary>
        public static bool ValidateLink(string link)
        {
            return Regex.IsMatch(link, @"^(https?://|www\.)[^\s.]+\.\S+$", RegexOptions.IgnoreCase);
        }

        public static bool ValidatePassword(string password)
        {
            return password.Length >= 6;
        }

        /// <summary>
        /// 3 to 20 letters, digits, '_', '-' or '.'; with allowEndingChars the name may be followed
        /// by NameEndingChars.
        /// </summary>
        public static bool ValidateUsername(string username, bool allowEndingChars = false)
        {
            if (allowEndingChars)
                username = username.TrimEnd(NameEndingChars);
            return Regex.IsMatch(username, @"^[A-Za-z0-9_.\-]{3,20}$");
        }
    }
}
