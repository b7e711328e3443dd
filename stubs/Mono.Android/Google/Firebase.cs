// Stand-in for Firebase Analytics, Instance ID and Remote Config and the Play services Tasks API:
// events are logged nowhere; remote config has no server here, so a fetch completes with no new
// values; the instance id hands the app one push token.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Gms.Tasks
{
    public partial interface IOnCompleteListener : Android.Runtime.IJavaObject
    {
        void OnComplete(Task task);
    }

    public partial class Task : Java.Lang.Object
    {
        public bool IsComplete { get; internal set; } = true;
        public bool IsSuccessful { get; internal set; } = true;
        public Java.Lang.Exception Exception { get; internal set; }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            listener.OnComplete(this);
            return this;
        }
    }
}

namespace Firebase.Analytics
{
    public sealed partial class FirebaseAnalytics : Java.Lang.Object
    {
        static FirebaseAnalytics _instance;
        public static FirebaseAnalytics GetInstance(Context context) => _instance ?? (_instance = new FirebaseAnalytics());
        public void LogEvent(string name, Bundle parameters) { }
        public void SetUserProperty(string name, string value) { }
        public void SetUserId(string id) { }
    }
}

namespace Firebase.Iid
{
    /// <summary>The device's registration with the push service: one token for the installed app.</summary>
    public partial class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public string Token { get; set; } = Guid.NewGuid().ToString("N");
    }
}

namespace Firebase.RemoteConfig
{
    public sealed partial class FirebaseRemoteConfigSettings : Java.Lang.Object
    {
        public bool IsDeveloperModeEnabled { get; private set; }

        public sealed partial class Builder : Java.Lang.Object
        {
            bool _developerMode;
            public Builder SetDeveloperModeEnabled(bool enabled) { _developerMode = enabled; return this; }
            public FirebaseRemoteConfigSettings Build() => new FirebaseRemoteConfigSettings { IsDeveloperModeEnabled = _developerMode };
        }
    }

    public sealed partial class FirebaseRemoteConfig : Java.Lang.Object
    {
        public static FirebaseRemoteConfig Instance { get; } = new FirebaseRemoteConfig();

        readonly Dictionary<string, string> _active = new Dictionary<string, string>();

        public void SetConfigSettings(FirebaseRemoteConfigSettings settings) { }
        public Android.Gms.Tasks.Task Fetch(long cacheExpirationSeconds) => new Android.Gms.Tasks.Task();
        public bool ActivateFetched() => false;
        public string GetString(string key) => _active.TryGetValue(key, out var v) ? v : "";
    }
}

namespace Com.Amplitude.Api
{
    public static partial class Amplitude
    {
        public static AmplitudeClient Instance { get; } = new AmplitudeClient();
    }

    public partial class AmplitudeClient : Java.Lang.Object
    {
        public AmplitudeClient Initialize(Context context, string apiKey) => this;
        public AmplitudeClient EnableForegroundTracking(Android.App.Application app) => this;
        public void LogEvent(string eventType, Org.Json.JSONObject properties) { }
        public void SetUserProperties(Org.Json.JSONObject properties) { }
        public void SetUserId(string userId) { }
    }
}
