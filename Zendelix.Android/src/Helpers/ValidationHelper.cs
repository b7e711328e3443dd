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
        /// A user name: 3 to 20 letters, digits, '_' or '-', which may be followed by
        /// NameEndingChars. Without the format check only the length is checked, so that a login
        /// name can also be an e-mail address.
        /// </summary>
        public static bool ValidateUsername(string username, bool checkFormat = true)
        {
            if (!checkFormat)
                return username.Length <= 254;
            return Regex.IsMatch(username.TrimEnd(NameEndingChars), @"^[A-Za-z0-9_\-]{3,20}$");
        }
    }
}
