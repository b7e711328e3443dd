/*
 * Builds Xamarin.Auth sign-in flows for Google (OAuth 2) and Twitter (OAuth 1) and passes the
 * resulting tokens to ServiceClient.AuthenticateForType. The caller's TaskCompletionSource
 * receives true only when server authentication succeeds. It receives false if the user gets no
 * account or the server call throws. Each authenticator is kept in a static field that the next
 * call replaces. The Google method returns the authenticator itself, while the Twitter method
 * returns an Intent that opens its login UI.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Auth;
using Zendelix.Services;
using Zendelix.Engine;

namespace Zendelix
{
    public class SocialServices
    {
        const string GoogleClientId = "YOUR_GOOGLE_CLIENT_ID";
        const string GoogleSecret = "YOUR_GOOGLE_CLIENT_SECRET";

        static readonly string TwitterConsumerKey = "YOUR_TWITTER_CONSUMER_KEY";
        static readonly string TwitterConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";

        static readonly Uri GoogleSuccessUrl = new Uri("com.zendelix.android:/oauth2callback");
        static readonly Uri ZendelixSuccessAuthUrl = new Uri("http://www.zendelix.example/pages/authenticated");

        static TaskCompletionSource<bool> _googleLoginCompletion;
        static OAuth2Authenticator _auth;
        static OAuth1Authenticator _auth1;

        public static OAuth2Authenticator InitGoogleAuth(TaskCompletionSource<bool> completionSource)
        {
            // Multiple OAuth scopes are joined with a single space into one string.
            string scope = "https://www.googleapis.com/auth/userinfo.profile";
            scope += " https://www.googleapis.com/auth/userinfo.email";

            _auth = new OAuth2Authenticator(
                GoogleClientId, GoogleSecret,
                scope,
                new Uri("https://accounts.google.com/o/oauth2/auth"),
                GoogleSuccessUrl,
                new Uri("https://accounts.google.com/o/oauth2/token"),
                null,
                true);

            _auth.Title = "Google+";

            // A null Account means the flow ended without sign-in, such as a cancelled login, so
            // the result is false and no server call is made.
            _auth.Completed += async (sender, e) => {
                if (e.Account == null)
                {
                    completionSource.TrySetResult(false);
                    return;
                }

                var token = e.Account.Properties["access_token"];

                // The false result is set before rethrowing, so a caller awaiting the task
                // completes even though the exception still escapes the async event handler.
                try
                {
                    await Container.Instance.Resolve<ServiceClient>().AuthenticateForType(AuthenticationType.Google, token);
                }
                catch (Exception)
                {
                    completionSource.TrySetResult(false);
                    throw;
                }

                // TrySetResult is used throughout because a task that already has a result ignores
                // further attempts instead of throwing.
                completionSource.TrySetResult(true);
            };

            return _auth;
        }

        public static Intent TwitterAuth(Context context, TaskCompletionSource<bool> completionSource)
        {            
            _auth1 = new OAuth1Authenticator(
                TwitterConsumerKey, TwitterConsumerSecret,
                new Uri("https://api.twitter.com/oauth/request_token"),
                new Uri("https://api.twitter.com/oauth/authorize"),
                new Uri("https://api.twitter.com/oauth/access_token"),
                ZendelixSuccessAuthUrl, null, false);

            _auth1.Title = "Twitter";

            _auth1.Completed += async (sender, e) => {
                if (e.Account == null)
                {
                    completionSource.TrySetResult(false);
                    return;
                }

                // OAuth 1 needs both the token and its secret, so both are forwarded to the server
                // together.
                var token = e.Account.Properties["oauth_token"];
                var tokenSecret = e.Account.Properties["oauth_token_secret"];

                try
                {
                    await Container.Instance.Resolve<ServiceClient>().AuthenticateForType(AuthenticationType.Twitter, token, tokenSecret);
                }
                catch (Exception)
                {
                    completionSource.TrySetResult(false);
                    throw;
                }

                completionSource.TrySetResult(true);
            };

            // The returned Intent must be started by the caller to show the Twitter login screen;
            // Completed fires when it finishes.
            return _auth1.GetUI(context);
        }

        public static void Logout()
        {

        }
    }
}
