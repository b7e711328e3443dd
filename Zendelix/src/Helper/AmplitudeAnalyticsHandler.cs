/*
 * Sends events and user properties to Amplitude through its Android client, copying each property
 * dictionary into a JSONObject.
 */
using System.Collections.Generic;
using Org.Json;
using ServiceStack;
using Zendelix.Helper;

namespace Zendelix.Helper
{
    public class AmplitudeAnalyticsHandler : AbstractTrackerHandler
    {
        private readonly Com.Amplitude.Api.AmplitudeClient _instance;

        /// <summary>
        /// Initializes the shared Amplitude singleton with the application context and key, turns
        /// on foreground tracking, and then keeps a reference to that same singleton.
        /// </summary>
        public AmplitudeAnalyticsHandler(string apiKey)
        {
            Com.Amplitude.Api.Amplitude.Instance
                .Initialize(Android.App.Application.Context, apiKey)
                .EnableForegroundTracking(Android.App.Application.Context as Android.App.Application);

            _instance = Com.Amplitude.Api.Amplitude.Instance;
        }

        public override void TrackEvent(string screen, string action, Dictionary<string, object> properties)
        {
            var screenName = screen ?? screen.GetType().FullName;

            var jobject = new JSONObject();

            // The screen is put first, so a property also keyed "screen" replaces it.
            jobject.Put("screen", screenName);

            foreach (var key in properties.Keys)
            {
                var val = properties[key];
                // Null values are skipped. Any value that is not a double, bool, long, int or
                // string, such as a float or decimal, is left out of the event.
                if (val == null) continue;

                if (val is double)
                    jobject.Put(key, (double)val);
                else if (val is bool)
                    jobject.Put(key, (bool)val);
                else if (val is long)
                    jobject.Put(key, (long)val);
                else if (val is int)
                    jobject.Put(key, (int)val);
                else if (val is string)
                    jobject.Put(key, (string)val);
            }

            _instance.LogEvent(action, jobject);
        }

        public override void SetUserProperties(Dictionary<string, string> properties)
        {
            var jobject = new JSONObject();

            // Every value is a string, so each one is put as it is under its key.
            foreach (var key in properties.Keys)
            {
                jobject.Put(key, properties[key]);
            }

            _instance.SetUserProperties(jobject);
        }
    }
}
