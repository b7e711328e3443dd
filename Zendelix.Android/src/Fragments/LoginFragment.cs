/*
 * Shows a cancellable login dialog that signs in with a username and password, with Facebook,
 * Google or Twitter, or with a debug login visible only to powered profiles. Each provider login
 * creates a new TaskCompletionSource, starts that provider's UI, and awaits the source inside
 * WithProgress. Provider callbacks or OnActivityResult then complete the source with true or
 * false. The WithProgress override registers the device token on success, reports the outcome to
 * analytics, and turns any exception into false; only a true result dismisses the dialog.
 * OnDestroyView and Dispose release the Java-side objects and unhook the click handlers.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;
using Zendelix.Activities;
using Zendelix.Engine;
using Zendelix.Enums;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Views;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using FacebookException = Xamarin.Facebook.FacebookException;

namespace Zendelix.Fragments
{
  public class LoginFragment : BaseDialogFragment, IReactivateable
  {
    /// <summary>
    /// Passed to RequestIdToken so the Google sign-in result carries an ID token that can be sent
    /// to the server.
    /// </summary>
    const string GoogleClientId = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";

    /// <summary>
    /// Each provider login replaces this source. Callbacks and OnActivityResult read the field at
    /// the moment they run.
    /// </summary>
    TaskCompletionSource<bool> _loginCompletionSource;
    Intent _loginUI;
    /// <summary>
    /// The activity is held weakly so the fragment does not keep it alive. Parent is null before
    /// OnAttach or once the activity has been collected.
    /// </summary>
    WeakReference _wParent;
    Activity Parent { get {return _wParent == null ? null : _wParent.Target as Activity; } }

    /// <summary>
    /// Set by the constructor and used at most once, in OnStart.
    /// </summary>
    bool _tryInstantLogin;

    TermsOfUseTextView _txtThermsOfService;
    EditTextEx _editUsername;
    EditTextEx _editPassword;
    Button _bFacebook;
    Button _bGooglep;
    Button _bTwitter;
    Button _btnRegisrerNow;
    Button _btnLoginEmail;
    Button _btnDebug;
    TextView _txtOr;
    TextView _txtForgotPass;

    /// <summary>
    /// Set by TrackLoginEvent and read by WithProgress when it reports the login outcome.
    /// </summary>
    string _loginMethod;

    public LoginFragment ()
    {
    }

    public LoginFragment(bool tryInstantLogin = false)
    {
      _tryInstantLogin = tryInstantLogin;
    }

    public LoginFragment (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
    {
    }

    public override void OnAttach (Activity activity)
    {
      base.OnAttach (activity);
      _wParent = new WeakReference(activity);
    }

    public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      Dialog.SetTitle (GetString (Resource.String.single_login));
      Dialog.SetCancelable(true);
      Dialog.SetCanceledOnTouchOutside(true);

      var view = inflater.Inflate(Resource.Layout.fragment_login, container);
      AddLoadingLayout (inflater, view as ViewGroup);

      var buttonSize = Resources.GetDimension(Resource.Dimension.button_horizontal_margin);
      // Saved registration data prefills both fields. If nothing is saved they get null text, so
      // the silent DoLogin will not run.
      var data = Resolve<ISettingsManager>().GetObject<RegisterData>(RegisterData.Key);
      _editUsername = view.FindViewById<EditTextEx>(Resource.Id.edit_username);
      _editUsername.Text = data != null ? data.Username : null;

      _editPassword = view.FindViewById<EditTextEx>(Resource.Id.edit_password);
      _editPassword.Text = data != null ? data.Password : null;

      _bFacebook = view.FindViewById<Button>(Resource.Id.b_facebook);
      _bFacebook.SetCompoundDrawablesWithIntrinsicBounds(Graphics.Elements.Facebook(buttonSize), null, null, null);
      _bFacebook.Click += LoginFacebook;

      _bGooglep = view.FindViewById<Button>(Resource.Id.b_google_plus);
      _bGooglep.SetCompoundDrawablesWithIntrinsicBounds(Graphics.Elements.Google(buttonSize), null, null, null);
      _bGooglep.Click += LoginGooglePlus;

      _bTwitter = view.FindViewById<Button>(Resource.Id.b_twitter);
      _bTwitter.SetCompoundDrawablesWithIntrinsicBounds(Graphics.Elements.Twitter(buttonSize), null, null, null);
      _bTwitter.Click += LoginTwitter;

      // Each renderer is created, configured and disposed within its using statement; none is
      // kept.
      using (new BackgroundRenderer<Button>(_bTwitter) { BackgroundColor = Resources.GetColor(Resource.Color.twitter), BoundsStrokeWidth = 0 });
      using (new BackgroundRenderer<Button>(_bGooglep) { BackgroundColor = Resources.GetColor(Resource.Color.google_plus), BoundsStrokeWidth = 0 });
      using (new BackgroundRenderer<Button>(_bFacebook) { BackgroundColor = Resources.GetColor(Resource.Color.facebook), BoundsStrokeWidth = 0 });

      _txtThermsOfService = view.FindViewById<TermsOfUseTextView>(Resource.Id.txt_thermsofService);
      _txtThermsOfService.ButtonClicked += ThermsOfServiceClick;

      _txtOr = view.FindViewById<TextView>(Resource.Id.txt_or);
      _txtOr.Text = _txtOr.Text.ToUpper();

      _btnRegisrerNow = view.FindViewById<Button>(Resource.Id.b_register);
      using (new BackgroundRenderer<Button>(_btnRegisrerNow) { BackgroundColor = Resources.GetColor(Resource.Color.blue_light), BoundsStrokeWidth = 0 });
      _btnRegisrerNow.Text = _btnRegisrerNow.Text.ToUpper(); _btnRegisrerNow.Click += RegisterNowClick;

      _btnLoginEmail = view.FindViewById<Button>(Resource.Id.b_login);
      using (new BackgroundRenderer<Button>(_btnLoginEmail) { BackgroundColor = Resources.GetColor(Resource.Color.blue_lighter), BoundsStrokeWidth = 0 });
      _btnLoginEmail.Click += DoLogin;

      _txtForgotPass = view.FindViewById<TextView>(Resource.Id.txt_forgot_pass);
      _txtForgotPass.Click += ForgotPassClick;

      _btnDebug = view.FindViewById<Button>(Resource.Id.b_debug);
      using (new BackgroundRenderer<Button>(_btnDebug) { BackgroundColor = Resources.GetColor(Resource.Color.blue_dark), BoundsStrokeWidth = 0 });
      _btnDebug.Click += LoginDebug;

      // The debug login button appears only when the workspace profile is powered.
      if (!Resolve<Workspace>().Profile.IsPowered)
        _btnDebug.Visibility = ViewStates.Gone;
      else
        _btnDebug.Visibility = ViewStates.Visible;


      return view;
    }

    public override void OnStart ()
    {
      base.OnStart ();

      // The flag is cleared first so a later restart does not try again. The parameterless DoLogin
      // goes ahead only when both fields are non-blank.
      if (_tryInstantLogin)
      {
        _tryInstantLogin = false;
        DoLogin();
      }
    }

    /// <summary>
    /// On reactivation it tries the same silent login with whatever the fields hold.
    /// </summary>
    public void OnReactivated ()
    {
      DoLogin();
    }

    void TrackLoginEvent(string method)
    {
      _loginMethod = method;
      Analytics.TrackEvent(this, _loginMethod + " Login");
    }

    /// <summary>
    /// OnActivityResult matches this request code to pick out the Google sign-in result.
    /// </summary>
    public const int GOOGLE_SIGNIN_RC = 9001;

    ICallbackManager _facebookCallbackManager;
    FacebookCallback<LoginResult> _facebookCallback;
    GoogleApiClient _googleApiClient;

    /// <summary>
    /// Every result is forwarded to the Facebook callback manager while it exists. Only the Google
    /// request code completes the login source here.
    /// </summary>
    public override async void OnActivityResult (int requestCode, int resultCode, Intent data)
    {
      base.OnActivityResult (requestCode, resultCode, data);

      if (_facebookCallbackManager != null)
        _facebookCallbackManager.OnActivityResult (requestCode, resultCode, data);

      if (requestCode == GOOGLE_SIGNIN_RC)
      {
        try
        {
          // A failed sign-in completes the source with false without contacting the server.
          var result = Auth.GoogleSignInApi.GetSignInResultFromIntent(data);
          if (!result.IsSuccess)
          {
            _loginCompletionSource.TrySetResult(false);
            return;
          }
            
          // The Google ID token is sent to the server. If that throws, the catch completes the
          // source with false and logs the exception.
          await Resolve<ServiceClient>().AuthenticateForType(AuthenticationType.GooglePlus, result.SignInAccount.IdToken);
          _loginCompletionSource.TrySetResult(true);
        }
        catch (Exception e)
        {
          _loginCompletionSource.TrySetResult(false);
          Analytics.TrackException("GoogleAuth", e);
        }
      }
    }

    /// <summary>
    /// Adapts the Java Facebook callback interface to settable delegates. A null delegate makes the
    /// matching event a no-op, and success results are cast to TResult.
    /// </summary>
    private class FacebookCallback<TResult> : Java.Lang.Object, IFacebookCallback
       where TResult : Java.Lang.Object
    {
      public Action HandleCancel { get; set; }
      public Action<FacebookException> HandleError { get; set; }
      public Action<TResult> HandleSuccess { get; set; }

      public void OnCancel()
      {
        // A local copy is taken so the check and the call see the same delegate.
        var c = HandleCancel;
        if (c != null)
          c();
      }

      public void OnError(FacebookException error)
      {
        var c = HandleError;
        if (c != null)
          c(error);
      }

      public void OnSuccess(Java.Lang.Object result)
      {
        var c = HandleSuccess;
        if (c != null)
          c(result.JavaCast<TResult>());
      }
    }

    public async void LoginFacebook(object sender, EventArgs eargs)
    {
      _loginCompletionSource = new TaskCompletionSource<bool> ();

      if (await WithProgress(async () =>
      {
        TrackLoginEvent("Facebook");

        _facebookCallbackManager = CallbackManagerFactory.Create();

        _facebookCallback = new FacebookCallback<LoginResult>
        {
          HandleSuccess = async state =>
          {
            try
            {
              // A success with no access token still completes with true, without server
              // authentication.
              if (state != null && state.AccessToken != null)
              {
                await Resolve<ServiceClient>().AuthenticateForType(AuthenticationType.Facebook, state.AccessToken.Token);
              }

              _loginCompletionSource.TrySetResult(true);
            }
            catch (Exception e)
            {
              Analytics.TrackException("Facebook.HandleSuccess", e);
              _loginCompletionSource.TrySetResult(false);
            }
          },
          HandleCancel = () =>
          {
            _loginCompletionSource.TrySetResult(false);
          },
          HandleError = exception =>
          {
            Analytics.TrackException("Facebook.HandleError", exception);
            _loginCompletionSource.TrySetResult(false);
          },
        };

        var login = LoginManager.Instance;
        // Requests read permissions for the public profile and email.
        login.LogInWithReadPermissions(this, new [] { "public_profile", "email" });
        login.RegisterCallback(_facebookCallbackManager, _facebookCallback);

        // The wait ends only when one of the three handlers completes the source.
        var result = await Task.Run(async () => await _loginCompletionSource.Task);

        // Once the manager is released, OnActivityResult stops forwarding results to it.
        if (_facebookCallbackManager != null)
        {
          _facebookCallbackManager.Dispose();
          _facebookCallbackManager = null;
        }

        return result;
      }))
        DismissAllowingStateLoss ();
    }

    /// <summary>
    /// Only logs connection failures; it never completes the login source.
    /// </summary>
    public class OnConnectionFailedListener : Java.Lang.Object, GoogleApiClient.IOnConnectionFailedListener
    {
      public void OnConnectionFailed(ConnectionResult result)
      {
        Logger.Error ("error", "error" + result.IsSuccess);
      }
    }

    public async void LoginGooglePlus(object sender, EventArgs eargs)
    {
      _loginCompletionSource = new TaskCompletionSource<bool> ();

      if (await WithProgress(async () =>
      {
        TrackLoginEvent("Google");

        // The options request an ID token for the client id, plus the profile and email.
        var gso = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
          .RequestIdToken(GoogleClientId)
          .RequestProfile()
          .RequestEmail()
          .Build();
        var act = Parent as BaseBarActivity;

        // The client is auto-managed by the activity, then stopped and disconnected after the
        // result arrives.
        _googleApiClient = new GoogleApiClient.Builder(act)
          .EnableAutoManage(act, new OnConnectionFailedListener())
          .AddApi(Auth.GOOGLE_SIGN_IN_API, gso)
          .Build();

        var signInIntent = Auth.GoogleSignInApi.GetSignInIntent(_googleApiClient);
        StartActivityForResult(signInIntent, GOOGLE_SIGNIN_RC);

        var result = await Task.Run(async () => await _loginCompletionSource.Task);

        _googleApiClient.StopAutoManage(act);
        _googleApiClient.Disconnect();
        _googleApiClient = null;

        return result;
      }))
        DismissAllowingStateLoss ();
    }

    public override void OnStop ()
    {
      base.OnStop ();
    }

    public async void LoginTwitter(object sender, EventArgs eargs)
    {
      _loginCompletionSource = new TaskCompletionSource<bool> ();

      if (await WithProgress(async () =>
      {
        TrackLoginEvent("Twitter");

        // TwitterAuth receives the completion source. Android delivers no activity result for a
        // negative request code, so that source is the only way this attempt finishes.
        _loginUI = SocialServices.TwitterAuth(Parent, _loginCompletionSource);
        StartActivityForResult(_loginUI, -1);
        return await Task.Run(async () => await _loginCompletionSource.Task);
      }))
        DismissAllowingStateLoss ();
    }

    /// <summary>
    /// Debug login sends the profile's existing token, an empty string and the typed username; no
    /// password is used. Saved registration data is overwritten, and success means a profile came
    /// back.
    /// </summary>
    public async void LoginDebug(object sender, EventArgs eargs)
    {
      if (await WithProgress(async () => {
        var profile = await Resolve<ServiceClient>().AuthenticateForType(AuthenticationType.DebugLogin, Resolve<Workspace>().Profile.Token, "", _editUsername.Text);

        Resolve<ISettingsManager>().SetObject(RegisterData.Key, new RegisterData());

        return profile != null;
      }))
        DismissAllowingStateLoss (); 
    }

    /// <summary>
    /// Opens the fixed terms-of-use page.
    /// </summary>
    public void ThermsOfServiceClick(object sender)
    {
      OpenUrl("https://www.musicapp.example/pages/terms-of-use?utm_source=musicapp-mobile&utm_medium=popup&utm_campaign=login-screen");
    }

    /// <summary>
    /// Opens the fixed password-reset page.
    /// </summary>
    public void ForgotPassClick(object sender, EventArgs eargs)
    {
      OpenUrl("https://www.musicapp.example/user/forgot-password?utm_source=musicapp-mobile&utm_medium=popup&utm_campaign=login-screen");
    }

    /// <summary>
    /// Opens the email registration dialog, then closes this one.
    /// </summary>
    public void RegisterNowClick (object sender, EventArgs eargs)
    {
      new RegisterEmailFragment().Show (FragmentManager, "login");
      DismissAllowingStateLoss ();
    }

    /// <summary>
    /// The silent variant skips validation alerts when either field is blank.
    /// </summary>
    public void DoLogin()
    {
      if (!string.IsNullOrWhiteSpace(_editUsername.Text) && !string.IsNullOrWhiteSpace(_editPassword.Text))
        DoLogin(null, EventArgs.Empty);
    }

    /// <summary>
    /// Checks run in order: a non-blank, valid username, then a non-blank password. Each alert
    /// returns focus to the offending field when it is dismissed.
    /// </summary>
    public async void DoLogin(object sender, EventArgs eargs)
    {
      Analytics.TrackEvent(this, "Local Login Begin");

      if (string.IsNullOrWhiteSpace(_editUsername.Text) || !ValidationHelper.ValidateUsername(_editUsername.Text, false))
      {
        var dlg = ShowAlert(GetString(Resource.String.single_error), GetString(Resource.String.error_long_username));
        dlg.DismissEvent += delegate
        {
          _editUsername.RequestFocus();
        };
        return;
      }

      if (string.IsNullOrWhiteSpace(_editPassword.Text))
      {
        var dlg = ShowAlert(GetString(Resource.String.single_error), GetString(Resource.String.error_empty_password));
        dlg.DismissEvent += delegate
        {
          _editPassword.RequestFocus();
        };
        return;
      }

      _editUsername.ClearFocus();
      _editPassword.ClearFocus();

      // The text is read before the progress wrapper starts, so the request uses the values that
      // were validated.
      var username = _editUsername.Text;
      var password = _editPassword.Text;

      if (await WithProgress(async () => {
        TrackLoginEvent("Local");

        var user = await Resolve<ServiceClient>().Authenticate(username, password);

        if (user != null)
        {
          // After a successful login the saved registration data is replaced with a new
          // RegisterData.
          Resolve<ISettingsManager> ().SetObject (RegisterData.Key, new RegisterData ());
          return true;
        }

        return false;
      }))
        DismissAllowingStateLoss ();
    }

    /// <summary>
    /// Wraps the base progress display. After a true result it registers the device token, then
    /// reports the outcome under _loginMethod, which is null if no TrackLoginEvent call ran in this
    /// instance.
    /// </summary>
    protected override async Task<bool> WithProgress (Func<Task<bool>> t)
    {
      return await base.WithProgress(async () => {
        try
        {
          var result = await t();

          if (result)
          {
            // With no device token, registration is skipped but the login still counts as
            // successful.
            var token = SystemHelper.Token;
            if (token != null)
              await Container.Instance.Resolve<Zendelix.Services.ServiceClient>().RegisterDevice(token);
          }

          Analytics.Login(this, _loginMethod, result);
          return result;
        }
        catch (Exception e)
        {
          // An exception from the login itself or from device registration is reported as a failed
          // login and yields false.
          Analytics.TrackException("Login.WithProgress", e);
          Analytics.Login(this, _loginMethod, false);
          return false;
        }
      });
    }

    /// <summary>
    /// Releases the Java-side objects created by the Twitter and Facebook flows once the view is
    /// gone.
    /// </summary>
    public override void OnDestroyView ()
    {
      base.OnDestroyView ();

      if (_loginUI != null)
      {
        _loginUI.Dispose();
        _loginUI = null;
      }

      if (_facebookCallbackManager != null)
      {
        _facebookCallbackManager.Dispose();
        _facebookCallbackManager = null;
      }

      if (_facebookCallback != null)
      {
        _facebookCallback.Dispose();
        _facebookCallback = null;
      }
    }

    /// <summary>
    /// When disposing, each view is unhooked from its handler and disposed. The null checks make
    /// repeated calls harmless.
    /// </summary>
    protected override void Dispose (bool disposing)
    {
      if (disposing)
      {
        if (_txtThermsOfService != null)
        {
          _txtThermsOfService.ButtonClicked -= ThermsOfServiceClick;
          _txtThermsOfService.Dispose();
          _txtThermsOfService = null;
        }
        if (_editUsername != null)
        {
          _editUsername.Dispose();
          _editUsername = null;
        }
        if (_editPassword != null)
        {
          _editPassword.Dispose();
          _editPassword = null;
        }
        if (_bFacebook != null)
        {
          _bFacebook.Click -= LoginFacebook;
          _bFacebook.Dispose();
          _bFacebook = null;
        }
        if (_bGooglep != null)
        {
          _bGooglep.Click -= LoginGooglePlus;
          _bGooglep.Dispose();
          _bGooglep = null;
        }
        if (_bTwitter != null)
        {
          _bTwitter.Click -= LoginTwitter;
          _bTwitter.Dispose();
          _bTwitter = null;
        }
        if (_btnRegisrerNow != null)
        {
          _btnRegisrerNow.Click -= RegisterNowClick;
          _btnRegisrerNow.Dispose();
          _btnRegisrerNow = null;
        }
        if (_btnLoginEmail != null)
        {
          _btnLoginEmail.Click -= DoLogin;
          _btnLoginEmail.Dispose();
          _btnLoginEmail = null;
        }
        if (_btnDebug != null)
        {
          _btnDebug.Click -= LoginDebug;
          _btnDebug.Dispose();
          _btnDebug = null;
        }
        if (_txtOr != null)
        {
          _txtOr.Dispose();
          _txtOr = null;
        }
        if (_txtForgotPass != null)
        {
          _txtForgotPass.Click -= ForgotPassClick;
          _txtForgotPass.Dispose();
          _txtForgotPass = null;
        }
      }
      
      base.Dispose (disposing);
    }
  }
}
