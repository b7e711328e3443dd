// Stand-in for Google Play services (ads, sign-in, app indexing, API client): ads load nothing;
// sign-in hands over the ID token that the host or a test set (Auth.HostIdToken), else reports a
// cancel; app-indexing actions are kept.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Gms.Ads
{
    public partial class AdSize : Java.Lang.Object
    {
        public AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public static AdSize Banner { get; } = new AdSize(320, 50);
        public static AdSize SmartBanner { get; } = new AdSize(-1, -2);
        public static AdSize MediumRectangle { get; } = new AdSize(300, 250);
        public static AdSize LargeBanner { get; } = new AdSize(320, 100);
        public int GetWidthInPixels(Context context) => (int)(Width * context.Resources.DisplayMetrics.Density);
        public int GetHeightInPixels(Context context) => (int)(Height * context.Resources.DisplayMetrics.Density);
    }

    public partial class AdRequest : Java.Lang.Object
    {
        public const string DeviceIdEmulator = "B3EEABB8EE11C2BE770B684D95219ECB";
        public sealed partial class Builder : Java.Lang.Object
        {
            public Builder AddTestDevice(string deviceId) => this;
            public Builder AddKeyword(string keyword) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public abstract partial class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
        public virtual void OnAdOpened() { }
        public virtual void OnAdClosed() { }
    }

    /// <summary>A banner that loads nothing: its listener hears that no ad came.</summary>
    public partial class AdView : Android.Views.ViewGroup
    {
        public const int ErrorCodeNoFill = 3;
        public AdView(Context context) : base(context) { }
        public AdView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public void LoadAd(AdRequest request) => Post(() => AdListener?.OnAdFailedToLoad(ErrorCodeNoFill));
        public void Pause() { }
        public void Resume() { }
        public void Destroy() { }
    }

    public static partial class MobileAds
    {
        public static void Initialize(Context context, string applicationCode) { }
    }
}

namespace Android.Gms.Common
{
    public partial class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public ConnectionResult(int errorCode) { ErrorCode = errorCode; }
        public int ErrorCode { get; }
        public bool IsSuccess => ErrorCode == Success;
        public bool HasResolution => false;
        public string ErrorMessage => IsSuccess ? null : "SERVICE_MISSING";
    }

    public partial class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.ServiceMissing;
    }
}

namespace Android.Gms.Common.Apis
{
    public partial class Api : Java.Lang.Object
    {
        internal Api(string name) { Name = name; }
        public string Name { get; }
    }

    public partial interface IResult : Android.Runtime.IJavaObject { Statuses Status { get; } }

    public partial class Statuses : Java.Lang.Object, IResult
    {
        public Statuses(int code) { StatusCode = code; }
        public int StatusCode { get; }
        public bool IsSuccess => StatusCode == 0;
        public bool IsCanceled => StatusCode == 16;
        public Statuses Status => this;
    }

    public partial class PendingResult : Java.Lang.Object
    {
        internal PendingResult(IResult result) { Result = result; }
        public IResult Result { get; }
        public IResult Await() => Result;
    }

    /// <summary>A client of Play services APIs: it connects and keeps what it is asked.</summary>
    public partial class GoogleApiClient : Java.Lang.Object
    {
        public partial interface IOnConnectionFailedListener : Android.Runtime.IJavaObject { void OnConnectionFailed(Android.Gms.Common.ConnectionResult result); }
        public partial interface IConnectionCallbacks : Android.Runtime.IJavaObject { void OnConnected(Android.OS.Bundle connectionHint); void OnConnectionSuspended(int cause); }

        GoogleApiClient(Context context, List<Api> apis) { Context = context; Apis = apis; }
        public Context Context { get; }
        public IReadOnlyList<Api> Apis { get; }
        public bool IsConnected { get; private set; }
        public bool IsConnecting => false;
        public void Connect() => IsConnected = true;
        public void Disconnect() => IsConnected = false;
        public void StopAutoManage(Android.Support.V4.App.FragmentActivity activity) { }

        public sealed partial class Builder : Java.Lang.Object
        {
            readonly Context _context;
            readonly List<Api> _apis = new List<Api>();
            public Builder(Context context) { _context = context; }
            public Builder AddApi(Api api) { _apis.Add(api); return this; }
            public Builder AddApi(Api api, Java.Lang.Object options) { _apis.Add(api); return this; }
            public Builder EnableAutoManage(Android.Support.V4.App.FragmentActivity activity, IOnConnectionFailedListener listener) => this;
            public Builder AddConnectionCallbacks(IConnectionCallbacks callbacks) => this;
            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener) => this;
            public GoogleApiClient Build() => new GoogleApiClient(_context, _apis);
        }
    }
}

namespace Android.Gms.Auth.Api
{
    using Android.Gms.Auth.Api.SignIn;
    using Android.Gms.Common.Apis;

    public static partial class Auth
    {
        /// <summary>The ID token the Google account hands over at sign-in (set by the host or a test); null means the user cancels.</summary>
        public static string HostIdToken { get; set; }

        public static readonly Api GOOGLE_SIGN_IN_API = new Api("Auth.GOOGLE_SIGN_IN_API");
        public static readonly GoogleSignInApiImpl GoogleSignInApi = new GoogleSignInApiImpl();

        public const string SignInAction = "com.google.android.gms.auth.GOOGLE_SIGN_IN";

        static Auth()
        {
            // The sign-in screen answers at once: the account's token, or a cancel.
            Android.App.ActivityManager.Answerers.Add(intent => intent.Action == SignInAction
                ? (HostIdToken != null ? Android.App.Result.Ok : Android.App.Result.Canceled,
                   HostIdToken == null ? null : new Intent().PutExtra("idToken", HostIdToken))
                : ((Android.App.Result, Intent)?)null);
        }
    }

    public partial class GoogleSignInApiImpl : Java.Lang.Object
    {
        public Intent GetSignInIntent(GoogleApiClient client) => new Intent(Auth.SignInAction);
        public GoogleSignInResult GetSignInResultFromIntent(Intent data)
        {
            var token = data?.GetStringExtra("idToken");
            return new GoogleSignInResult(token == null ? null : new GoogleSignInAccount(token));
        }
        public PendingResult SignOut(GoogleApiClient client) => new PendingResult(new Statuses(0));
    }
}

namespace Android.Gms.Auth.Api.SignIn
{
    public partial class GoogleSignInOptions : Java.Lang.Object
    {
        public static GoogleSignInOptions DefaultSignIn { get; } = new GoogleSignInOptions();
        public string ServerClientId { get; private set; }

        public sealed partial class Builder : Java.Lang.Object
        {
            readonly GoogleSignInOptions _options = new GoogleSignInOptions();
            public Builder(GoogleSignInOptions options) { }
            public Builder RequestIdToken(string serverClientId) { _options.ServerClientId = serverClientId; return this; }
            public Builder RequestEmail() => this;
            public Builder RequestProfile() => this;
            public GoogleSignInOptions Build() => _options;
        }
    }

    public partial class GoogleSignInAccount : Java.Lang.Object
    {
        internal GoogleSignInAccount(string idToken) { IdToken = idToken; }
        public string IdToken { get; }
        public string Email => null;
        public string DisplayName => null;
    }

    public partial class GoogleSignInResult : Java.Lang.Object, Android.Gms.Common.Apis.IResult
    {
        internal GoogleSignInResult(GoogleSignInAccount account) { SignInAccount = account; }
        public GoogleSignInAccount SignInAccount { get; }
        public bool IsSuccess => SignInAccount != null;
        public Android.Gms.Common.Apis.Statuses Status => new Android.Gms.Common.Apis.Statuses(IsSuccess ? 0 : 16);
    }
}

namespace Android.Gms.AppIndexing
{
    using Android.Gms.Common.Apis;

    public partial class Action : Java.Lang.Object
    {
        Action(string type, string title, Android.Net.Uri webUrl, Android.Net.Uri appUri) { Type = type; Title = title; WebUrl = webUrl; AppUri = appUri; }
        public string Type { get; }
        public string Title { get; }
        public Android.Net.Uri WebUrl { get; }
        public Android.Net.Uri AppUri { get; }
        public static Action NewAction(string actionType, string title, Android.Net.Uri webUrl, Android.Net.Uri appUri) => new Action(actionType, title, webUrl, appUri);
        public static Action NewAction(string actionType, string title, Android.Net.Uri appUri) => new Action(actionType, title, null, appUri);
    }

    public static partial class AppIndex
    {
        public static readonly Api APP_INDEX_API = new Api("AppIndex.API");
        public static readonly AppIndexApiImpl AppIndexApi = new AppIndexApiImpl();
    }

    /// <summary>Keeps the view actions that are open (started and not ended).</summary>
    public partial class AppIndexApiImpl : Java.Lang.Object
    {
        public readonly List<Action> Started = new List<Action>();
        public PendingResult Start(GoogleApiClient client, Action action) { lock (Started) Started.Add(action); return new PendingResult(new Statuses(0)); }
        public PendingResult End(GoogleApiClient client, Action action) { lock (Started) Started.RemoveAll(a => a.AppUri?.ToString() == action.AppUri?.ToString()); return new PendingResult(new Statuses(0)); }
    }
}
