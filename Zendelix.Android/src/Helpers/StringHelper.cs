namespace Zendelix.Helpers
{
    using System;
    using Zendelix.Sequencer;
    using Zendelix.Services;
    using Zendelix.Engine;

    public static class StringHelper
    {
        /// <summary>
        /// null-safe formatting of an url With 'http://' prefix
        /// </summary>
        /// <param name="website">Formatted website</param>
        /// <returns>Http prefix is url doesn't have one</returns>
        public static string AddUrlPrefixIfNeeded(string website)
        {
            // Null or empty input gives null, not an empty string.
            if (string.IsNullOrEmpty(website))
            {
                return null;
            }

            /* Not safe, but set to a valid url */
            var securePrefix = "http://";
            var formatted = website;

            if (!formatted.Contains(securePrefix) && !formatted.Contains("https://"))
            {
                formatted = securePrefix + formatted;
            }

            return formatted;
        }

        /// <summary>
        /// Gets profile's expiration date formatted for UI
        /// </summary>
        public static string FormateExpiration(ILocalization localization, Profile profile)
        {
            // With no expiration the result is "", and the lifetime flag is checked only when an
            // expiration exists. The date is shown in local time using the current culture's short
            // date pattern ("d").
            string result = !profile.ProExpiration.HasValue ? "" : profile.IsLifetimeSubscription ? localization.GetString("lifetime") : string.Format("{0}: {1}", localization.GetString("expiration"), profile.ProExpiration.Value.ToLocalTime().ToString("d"));

            return result;
        }

        /// <summary>
        /// This will get the root and bass of the chord as text.
        /// In case of extension, it'll check if there's custom name
        /// and if so, it'll show it
        /// </summary>
        public static string GetChordFullText(EventChord chord)
        {
            if (chord != null && chord.Root != null)
            {
                // Builds text such as "C" or "C/E" (root, then "/" and the split bass).
                string txt = chord.Root.NameShort;

                if (chord.SplitBass != null)
                {
                    txt += "/" + chord.SplitBass.NameShort;
                }

                ChordDescriptor descriptor = Container.Instance.Resolve<ChordService>().FindById(chord.Id);
                if (descriptor != null)
                {
                    // The descriptor's UserName is appended directly, with no separator.
                    txt += descriptor.UserName;
                }

                return txt;
            }

            // Returned when the chord or its root is null.
            return string.Empty;
        }
    }
}
