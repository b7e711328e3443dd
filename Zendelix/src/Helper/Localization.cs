using System;
using Android.Content;
using Java.Util;
using Zendelix.Services;

namespace Zendelix.Helper
{
    /// <summary>
    /// Looks up strings in Android resources first and falls back to the managed ResourceManager,
    /// and also maps the Android locale onto a .NET culture.
    /// </summary>
    public class Localization : ILocalization
    {
        Context _context;

        private System.Resources.ResourceManager _resourceManager;

        const string DEFAULT_LANG = "en";

        public Localization(Context context, System.Resources.ResourceManager resourceManager = null)
        {
            _context = context;
            _resourceManager = resourceManager;
        }

        public string GetString(string key)
        {
            // Android resource names are lowercase, so the key is lowercased to match; the same
            // lowercased key is returned when nothing is found.
            var name = key.ToLowerInvariant();
            var packageName = _context.PackageName;
            var resId = _context.Resources.GetIdentifier(name, "string", packageName);
            try
            {
                // A resId of 0 means Android has no string with this name, so the ResourceManager
                // is tried instead. If it is null, the exception is caught and the bare key is
                // returned.
                if (resId == 0)
                {
                    var dynamicString = _resourceManager.GetString(name);
                    return dynamicString ?? name;
                }
                return _context.GetString(resId);
            }
            catch
            {
                return name;
            }
        }

        /// <summary>
        /// Return the default language of the device's culture.
        /// If there happens to be an exception, the default language will be used...English.
        /// </summary>
        public string DefaultLanguage
        {
            // GetCurrentCultureInfo already falls back to "en" on unknown cultures, so this catch
            // only runs on other failures.
            get
            {
                string ietfLanguageTag = null;
                try
                {
                    ietfLanguageTag = GetCurrentCultureInfo().Name;
                }
                catch (Exception caughtEx)
                {
                    if (caughtEx is System.Globalization.CultureNotFoundException)
                    {
                        // ietfLanguageTag is still null whenever the assignment above threw, so
                        // this split produces a single empty element and the language-only retry
                        // is skipped.
                        string[] languageAndRegion = (ietfLanguageTag ?? "").Split('-');

                        // Find the minimum acceptable locale fallback if the device has an 
                        //   unexpected or unsupported locale
                        if (languageAndRegion.Length > 1)
                        {
                            try
                            {
                                ietfLanguageTag = languageAndRegion[0];
                                new System.Globalization.CultureInfo(ietfLanguageTag);
                                return ietfLanguageTag;
                            }
                            catch (Exception) // didn't work, revert to 'en' as the last-resort fallback
                            {
                            }
                        }
                    }

                    // Any failure that reaches this line ends with "en".
                    ietfLanguageTag = DEFAULT_LANG;
                }

                return ietfLanguageTag;
            }
        }

        public void ChangeLanguage(string lang)
        {
            // Failing to set the .NET culture is logged but is not fatal; the Android resource
            // locale below is still updated.
            if (lang == null) throw new ArgumentNullException(lang);

            try
            {
                var ci = new System.Globalization.CultureInfo(lang);
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
                System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
            }
            catch (Exception ex)
            {
                Analytics.TrackException(nameof(ChangeLanguage), ex, false);
                Logger.Error("ChcangeLanguage", ex);
            }

            // Pushes the language into the Android Configuration so that later resource lookups in
            // GetString use it.
            var loc = new Locale(lang);
            _context.Resources.Configuration.Locale = loc;
            _context.Resources.UpdateConfiguration(_context.Resources.Configuration, _context.Resources.DisplayMetrics);
        }

        /// <summary>
        /// Gets the current cultures ietf language tag.
        /// </summary>
        /// <returns>The current cultures ietf language tag.</returns>
        private System.Globalization.CultureInfo GetCurrentCultureInfo()
        {
            string ietfLanguageTag = DEFAULT_LANG;
            var androidLocale = _context.Resources.Configuration.Locale; // user's preferred locale

            // Xamarin returns a locale code of the form "{language}-{COUNTRY}", eg: en-US or fr-FR or fil-FR
            // However, the broken "Java" implementations also use three-letter country codes (which is why the 
            //   {COUNTRY} portion is normalized to all uppercase).
            ietfLanguageTag = AndroidToDotnetLanguage($"{androidLocale}".Replace("_", "-") // Normalize to en-US
                                                );

            // On most platforms, this is the point where you could say:
            //     new System.Globalization.CultureInfo( dotnetLanguage ), however...ANdrOId. Sigh.

            // This is the incredibly broken Java/Android implementation of Locales.
            // (1) All of the other language codes [de, en, es, fr, it, ja, zh," zh"] were correct 
            //   two-letter language codes.
            // (2) Unsupported languages default to a two-letter code unless the {LANG}-{COUNTRY} format 
            //   is NOT supported, in which case Java returns a THREE-letter code
            // (3) The current version of Java doesn't recognize the "fil-PH" and "he-IL" Xamarin may return.
            //   It doesn't like "nb" (Norwegian Bokmal), either. The Android API docs claim support for He and NO, 
            //   but it's a lie.
            //
            // See: https://developer.xamarin.com/recipes/android/resources/localization/localize_an_android_app/#c
            // and: https://github.com/xamarin/Xamarin.Forms/blob/master/Xamarin.Forms.Platform.Android/Localization.cs

            // Workaround: If Locale returned the three-letter language code, fallback to .NET's "CultureInfo" function
            System.Globalization.CultureInfo ci = null;
            try
            {
                ci = new System.Globalization.CultureInfo(ietfLanguageTag);
            }
            catch (System.Globalization.CultureNotFoundException fnfEx)
            {
                try
                {
                    // On a culture miss, retries with just the language code (with "gsw" mapped to
                    // "de-CH"), then falls back to "en".
                    var platCulture = new PlatformCulture(ietfLanguageTag); // Xamarin's Helper, converts the {LANG}-{COUNTRY}-{#} format
                    var dotnetFallbackLanguage =
                        ToDotnetFallbackLanguage(
                            platCulture); // Check: <http://developer.xamarin.com/guides/cross-platform/application_fundamentals/backup_resources/#Automatic_Fallback_Mappings>.

                    Console.WriteLine(
                        $"{ietfLanguageTag} failed, trying {dotnetFallbackLanguage} ({fnfEx.Message})"); // Log a messages about ones that don"t map neatly

                    ci = new System.Globalization.CultureInfo(dotnetFallbackLanguage);
                }
                catch (System.Globalization.CultureNotFoundException fnfEx2)
                {
                    Console.WriteLine($"{ietfLanguageTag} couldn't be set, using 'en' ({fnfEx2.Message})");
                    ci = new System.Globalization.CultureInfo(DEFAULT_LANG); // if nothing obvious, default back to EN
                }
            }

            return ci;
        }

        string AndroidToDotnetLanguage(string androidLanguage)
        {
            Console.WriteLine("Android Language:" + androidLanguage);
            var netLanguage = androidLanguage; // `Java.Util.Locale` pulls 3 letter ISO code for language.

            // Certain languages need to be converted to CultureInfo equivalent
            switch (androidLanguage)
            {
                // Malay locales are reduced to the bare language "ms".
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    netLanguage = "ms"; // "Malaysian (Malaysia)" not supported .NET culture
                    break;
                // Android reports Indonesian with the legacy code "in"; .NET expects "id".
                case "in-ID":
                    netLanguage = "id-ID"; // "Indonesian (Indonesia)" has different code in .NET
                    break;
                case "gsw-CH":
                    netLanguage = "de-CH"; // "Schwiizertüütsch (Swiss German)" not supported .NET culture
                    break;
            }

            Console.WriteLine(".NET Language/Locale:" + netLanguage);
            return netLanguage;
        }

        string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            Console.WriteLine(".NET Fallback Language:" + platCulture.LanguageCode);
            var netLanguage = platCulture.LanguageCode;

            switch (platCulture.LanguageCode)
            {
                // Problem mapping Xamarin="gsw-CH", iOS="gsw-swiss", & Android="gsw-rCH"
                //   on Android to .NET language
                case "gsw":
                    netLanguage = "de-CH"; // Xamarin.iOS and Mac issue https://bugzilla.xamarin.com/show_bug.cgi?id=2580
                    break;
            }

            Console.WriteLine(
                $".NET Fallback Language/Locale:{netLanguage} (application-specific)"); // log new language
            return netLanguage;
        }
    }
}
