namespace Zendelix.Helper
{
    /// <summary>
    /// Reads the language part of a platform culture string of the form {LANG}-{COUNTRY}-{#}.
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            LanguageCode = platformCultureString.Replace("_", "-").Split('-')[0];
        }

        public string LanguageCode { get; private set; }
    }
}
