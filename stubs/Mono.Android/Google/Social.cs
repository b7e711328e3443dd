// Stand-ins for the sign-in and store libraries: Facebook login and Xamarin.Auth (OAuth 1 and 2)
// hand over the token that the host or a test set, else report a cancel; in-app billing lists the
// products asked for and answers every purchase unpaid; Plugin.CurrentActivity keeps the activity;
// Fabric/Crashlytics start and report nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Xamarin.Facebook
{
    public partial class FacebookException : Java.Lang.RuntimeException
    {
        public FacebookException(string message) : base(message) { }
    }

    public partial interface ICallbackManager : Android.Runtime.IJavaObject
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public partial interface IFacebookCallback : Android.Runtime.IJavaObject
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public static partial class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();
        sealed partial class CallbackManager : Java.Lang.Object, ICallbackManager
        {
            public bool OnActivityResult(int requestCode, int resultCode, Intent data) => false;
        }
    }

    public partial class AccessToken : Java.Lang.Object
    {
        public AccessToken(string token) { Token = token; }
        public string Token { get; }
        public static AccessToken CurrentAccessToken { get; set; }
    }
}

namespace Xamarin.Facebook.Login
{
    public partial class LoginResult : Java.Lang.Object
    {
        public LoginResult(Xamarin.Facebook.AccessToken token) { AccessToken = token; }
        public Xamarin.Facebook.AccessToken AccessToken { get; }
    }

    /// <summary>Facebook's login: the account's token (set by the host or a test) or a cancel, after the callback is registered.</summary>
    public partial class LoginManager : Java.Lang.Object
    {
        public static LoginManager Instance { get; } = new LoginManager();

        /// <summary>The access token the Facebook account hands over; null means the user cancels.</summary>
        public static string HostToken { get; set; }

        readonly Dictionary<Xamarin.Facebook.ICallbackManager, Xamarin.Facebook.IFacebookCallback> _callbacks = new Dictionary<Xamarin.Facebook.ICallbackManager, Xamarin.Facebook.IFacebookCallback>();

        /// <summary>One callback a manager: a second registration replaces the first.</summary>
        public void RegisterCallback(Xamarin.Facebook.ICallbackManager manager, Xamarin.Facebook.IFacebookCallback callback) { lock (_callbacks) _callbacks[manager] = callback; }
        public void UnregisterCallback(Xamarin.Facebook.ICallbackManager manager) { lock (_callbacks) _callbacks.Remove(manager); }
        public void LogInWithReadPermissions(Android.Support.V4.App.Fragment fragment, ICollection<string> permissions) => Answer();
        public void LogInWithReadPermissions(Activity activity, ICollection<string> permissions) => Answer();
        public void LogOut() => Xamarin.Facebook.AccessToken.CurrentAccessToken = null;

        void Answer() => Android.OS.Looper.MainLooper.Enqueue(() =>
        {
            var token = HostToken;
            Xamarin.Facebook.IFacebookCallback[] callbacks;
            lock (_callbacks) callbacks = _callbacks.Values.ToArray();
            foreach (var c in callbacks)
            {
                if (token == null) c.OnCancel();
                else c.OnSuccess(new LoginResult(Xamarin.Facebook.AccessToken.CurrentAccessToken = new Xamarin.Facebook.AccessToken(token)));
            }
        });
    }
}

namespace Xamarin.Auth
{
    public partial class Account
    {
        public Account(string username, IDictionary<string, string> properties) { Username = username; Properties = new Dictionary<string, string>(properties); }
        public string Username { get; }
        public Dictionary<string, string> Properties { get; }
    }

    public partial class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) { Account = account; }
        public Account Account { get; }
        public bool IsAuthenticated => Account != null;
    }

    public partial class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message) { Message = message; }
        public string Message { get; }
    }

    /// <summary>The sign-in screen of an OAuth provider: it completes with the account the host or a test set, or with none (cancel).</summary>
    public abstract partial class Authenticator
    {
        /// <summary>The account properties each provider (by title) hands over; no entry means the user cancels.</summary>
        public static readonly Dictionary<string, Dictionary<string, string>> HostAccounts = new Dictionary<string, Dictionary<string, string>>();

        public string Title { get; set; }
        public bool AllowCancel { get; set; } = true;
        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        public Intent GetUI(Context context)
        {
            Android.OS.Looper.MainLooper.Enqueue(() =>
            {
                Dictionary<string, string> props;
                lock (HostAccounts) HostAccounts.TryGetValue(Title ?? "", out props);
                Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(props == null ? null : new Account(Title, props)));
            });
            return new Intent("xamarin.auth.LOGIN").PutExtra("title", Title);
        }

        public void OnError(string message) => Error?.Invoke(this, new AuthenticatorErrorEventArgs(message));
    }

    public partial class OAuth2Authenticator : Authenticator
    {
        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl, object getUsernameAsync = null, bool isUsingNativeUI = false)
        { ClientId = clientId; Scope = scope; }
        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl) { ClientId = clientId; Scope = scope; }
        public string ClientId { get; }
        public string Scope { get; }
    }

    public partial class OAuth1Authenticator : Authenticator
    {
        public OAuth1Authenticator(string consumerKey, string consumerSecret, Uri requestTokenUrl, Uri authorizeUrl, Uri accessTokenUrl, Uri callbackUrl, object getUsernameAsync = null, bool isUsingNativeUI = false)
        { ConsumerKey = consumerKey; }
        public string ConsumerKey { get; }
    }
}

namespace Plugin.CurrentActivity
{
    public partial interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public static partial class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
        sealed partial class CurrentActivityImplementation : ICurrentActivity
        {
            public Activity Activity { get; set; }
        }
    }
}

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType { InAppPurchase = 0, Subscription = 1 }
    public enum PurchaseState { Purchased = 0, Canceled = 1, Refunded = 2, Unknown = 5 }

    public partial class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
        public long MicrosPrice { get; set; }
    }

    public partial class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public string Payload { get; set; }
        public PurchaseState State { get; set; }
        public DateTime TransactionDateUtc { get; set; }
    }

    public partial interface IInAppBilling
    {
        Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> ConsumePurchaseAsync(string productId, string purchaseToken);
    }
}

namespace Plugin.InAppBilling
{
    using Plugin.InAppBilling.Abstractions;

    public static partial class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();
    }

    /// <summary>The store of the stand-in device: it knows the products asked for and takes no payment.</summary>
    public partial class InAppBillingImplementation : IInAppBilling
    {
        public static void HandleActivityResult(int requestCode, Result resultCode, Intent data) { }

        public Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase) => Task.FromResult(true);
        public Task DisconnectAsync() => Task.CompletedTask;

        /// <summary>Each product asked for, named after its id.</summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
            => Task.FromResult(productIds.Select((id, i) => new InAppBillingProduct
            {
                ProductId = id,
                Name = id.Substring(id.LastIndexOf('.') + 1),
                Description = id,
                CurrencyCode = "USD",
                MicrosPrice = (i + 1) * 4990000L,
                LocalizedPrice = "$" + ((i + 1) * 4.99m).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
            }));

        /// <summary>The store's answer to a purchase: unpaid (null) unless a test's own call sets one.</summary>
        public static InAppBillingPurchase Paid { get; set; }

        /// <summary>Unpaid: no purchase is made, unless Paid is set for that product.</summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload) => Task.FromResult(Paid?.ProductId == productId ? Paid : null);
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) => Task.FromResult(Enumerable.Empty<InAppBillingPurchase>());
        public Task<InAppBillingPurchase> ConsumePurchaseAsync(string productId, string purchaseToken) => Task.FromResult(Paid?.PurchaseToken == purchaseToken ? Paid : null);
    }
}

namespace CrashlyticsKit
{
    public sealed partial class Crashlytics
    {
        public static Crashlytics Instance { get; } = new Crashlytics();
    }

    public static partial class Initializer
    {
        public static void Initialize(Crashlytics crashlytics) { }
    }
}

namespace FabricSdk
{
    public sealed partial class Fabric
    {
        public static Fabric Instance { get; } = new Fabric();
        public bool Debug { get; set; }
    }

    public static partial class Initializer
    {
        public static void Initialize(Fabric fabric, Context context) { }
    }
}
