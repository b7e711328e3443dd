/*
 * Forwards events and user properties to Firebase Analytics, packing each property dictionary into
 * an Android Bundle.
 */
using Android.App;
using Android.OS;
using Firebase.Analytics;
using Zendelix.Helper;
using System.Collections.Generic;

namespace Zendelix.Helper
{
    public class FirebaseAnalyticsHandler : AbstractTrackerHandler
    {
        private FirebaseAnalytics _instance;

        public FirebaseAnalyticsHandler()
        {
            _instance = FirebaseAnalytics.GetInstance(Application.Context);
        }

        public override void TrackEvent(string screen, string action, Dictionary<string, object> properties)
        {
            // Screen views reach this back end as "screen_view" from TrackScreen and are dropped
            // here.
            if (action == "screen_view") return;

            var screenName = screen != null ? screen : screen.GetType().FullName;

            var bundle = new Bundle();

            // The screen is written first, so a property keyed "screen" overwrites it.
            bundle.PutString("screen", screenName);

            foreach (var key in properties.Keys)
            {
                var val = properties[key];
                // Nulls are skipped. Values of any type other than long, int, string, double or
                // bool are left out of the bundle.
                if (val == null) continue;

                if (val is long)
                    bundle.PutLong(key, (long)val);
                else if (val is int)
                    bundle.PutInt(key, (int)val);
                else if (val is string)
                    bundle.PutString(key, (string)val);
                else if (val is double)
                    bundle.PutDouble(key, (double)val);
                else if (val is bool)                
                    bundle.PutBoolean(key, (bool)val);                
            }

            _instance.LogEvent(action, bundle);
        }

        public override void SetUserProperties(Dictionary<string, string> properties)
        {
            // Makes one SetUserProperty call per key, in the dictionary's enumeration order.
            foreach (var key in properties.Keys)
            {
                _instance.SetUserProperty(key, properties[key]);
            }
        }
    }
}
