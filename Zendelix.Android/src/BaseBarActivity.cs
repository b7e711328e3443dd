/*
 * Base activity that connects each screen to the shared Workspace and Player services held by the
 * service container. The sealed OnCreate runs TrackView, PreOnCreate and the base creation. Then,
 * only if a Workspace is registered or a subclass set _skipFinish, it builds the orientation
 * listener, network-warning dialog, auto-login receiver and autosave timer before PostOnCreate;
 * otherwise the activity finishes. OnResume subscribes to Workspace events and OnPause
 * unsubscribes, so these handlers run only while the screen is in the foreground. InitEngine
 * registers services when needed, and PostInit prepares the Player on a thread-pool worker that
 * reports back through RunOnUiThread, while OnDestroy releases everything through CleanActivity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Zendelix.Commands;
using Zendelix.Commands.Subscription;
using Zendelix.Engine;
using Zendelix.Engine.AndroidEx;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Services;
using Java.Lang;
using Android.Support.Design.Widget;
using Zendelix.Fragments;
using Android.Support.V4.App;
using System.Linq;
using System.Net;
using System.Timers;
using System.Threading;
using Android.Content.PM;

namespace Zendelix
{
    /// <summary>
    /// Declares a VIEW intent filter for URIs with scheme zendelix and host login, reachable from
    /// browsable links and default launches.
    /// </summary>
    [IntentFilter(new [] {Intent.ActionView}, DataScheme="zendelix", DataHost="login", Categories = new [] { Intent.CategoryBrowsable, Intent.CategoryDefault})]
    public class BaseBarActivity : AppCompatActivity
    {
		// The autosave timer created in OnCreate uses this interval in milliseconds;
		// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread.
		const int UPDATE_MILLIS = 30 * 1000; // every 30 seconds

        public const int RequestWriteExternalStorageId = 0;

        // Set by AutoLoginReceiver and consumed by OnResume through the read-once property below.
        bool _needsLoginOnResume;

        // Reading the getter clears the flag, so one true value triggers exactly one login on the
        // next resume, and every later read returns false until it is set again.
        public bool NeedsLoginOnResume
        {
            get
            {
                var needsLogin = _needsLoginOnResume;
                _needsLoginOnResume = false;
                return needsLogin;
            }
            set
            {
                _needsLoginOnResume = value;
            }
        }

        // Stays null until OnCreate's normal path runs, when the activity finishes early, and
        // after CleanActivity.
        private System.Timers.Timer _autosaveTimer;
        public System.Timers.Timer AutosaveTimer { get { return _autosaveTimer; }}

        // True from the start of PostInit until its worker's finally block.
        protected bool _initInProgress;
        // Set by OnBackPressed; OnPause then discards the autosave draft.
        protected bool _navigatedBack;
        // True between OnResume and OnPause; OnBackPressed ignores presses while it is false.
        protected bool _isActive;
        // Must be set before OnCreate's main branch to get an orientation listener; OnPause also
        // reads it before stopping playback.
        protected bool _hasPlayer;
        protected bool _isDestroyed;
        protected bool _skipFinish = false;
        // Reset to true on every resume and pause; PreventPlayerAutostop clears it so only the
        // next OnPause leaves the Player running.
        protected bool _shouldStopPlayer = true;
        protected bool _isFirstResume = true;
        // Filled from the isDeepLink intent extra in OnCreate.
        protected bool _isDeepLink = false;

        // Taken from the launching intent's activityGuid extra and passed with every
        // NavigationRepository call as the scope for this activity's objects; null if the extra is
        // absent.
        protected string _activityGuid;

        protected BaseOrientationEventListener _orientationListener;
        // Built once in OnCreate; ShowConnectionError rebinds its retry button each time before
        // showing it.
        protected Android.App.AlertDialog _networkWarning;

        public BaseBarActivity()
        {
        }

        public BaseBarActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
        }

        // Disabling stops the timer and then calls AutosaveRefreshingFunction once with null
        // arguments, so one final save runs on the calling thread and overrides must accept a null
        // sender and args. Requires the timer to exist, which holds between OnCreate's normal path
        // and CleanActivity.
        public void SwitchSavingTimer(bool enabled)
        {
            if (enabled)
            {
                _autosaveTimer.Start();
            }
            else
            {
                _autosaveTimer.Stop();
                AutosaveRefreshingFunction(null, null);
            }
        }

        // Hook raised by the timer on a thread-pool thread and once directly by
        // SwitchSavingTimer(false); the default does nothing.
        protected virtual void AutosaveRefreshingFunction(object sender, ElapsedEventArgs e) { }

        // Hook called from OnPause after a back press; the default does nothing.
        protected virtual void CleanAutosaveDraft() { }

        AutoLoginReceiver _autologinReceiver;
        IntentFilter _intentFilter;

        // Raised by Workspace.AuthenticationRequired; the login command is posted to the UI
        // thread, so the event can be raised from any thread.
        private async void HandleShowLogin(object sender, EventArgs args)
        {
            RunOnUiThread(async () =>
            {
                await Workspace.RunCommand(new OpenLoginCommand(), this);
            });
        }

        // Uses a snackbar when the layout has a player_holder view and an alert dialog otherwise;
        // -1 is Snackbar's short length.
        private void WorkspaceConnectionError (object sender, EventArgs e)
        {
            View view = FindViewById (Resource.Id.player_holder);

            if (view == null) {
                ShowAlert (GetString (Resource.String.server_not_available), GetString(Resource.String.connection_lost_short_message));
            } else {
                ShowSnackbar (view, GetString (Resource.String.connection_lost_short_message), -1);
            }
        }

        // Turns the API error code into a localized message, with unlisted codes getting the
        // generic one; Success and GenericError return early, so nothing is shown or logged for
        // them.
        private void WorkspaceServiceError(object sender, ServiceErrorEventArgs e)
        {
            string message;
            switch (e.ServiceException.ApiErrorCode)
            {
                case ApiErrorCode.InternalServerError:
                    message = GetString(Resource.String.already_logged_in);
                    break;
                case ApiErrorCode.ExpiredCredentials:
                    message = GetString(Resource.String.please_login);
                    break;
                case ApiErrorCode.SubscriptionDeclined:
                    message = GetString(Resource.String.check_iab);
                    break;
                case ApiErrorCode.Captcha_Needed:
                    message = GetString(Resource.String.captcha_needed);
                    break;
                case ApiErrorCode.EmailNotConfirmed:
                    message = GetString(Resource.String.email_not_confirmed);
                    break;
                case ApiErrorCode.Success:
                case ApiErrorCode.GenericError:
                    return; // don't show message
                default:
                    message = GetString(Resource.String.generic_service_error);
                    break;
            }

            // Same placement rule as for connection errors: a snackbar inside the player layout,
            // otherwise a dialog.
            View view = FindViewById(Resource.Id.player_holder);

            if (view == null)
            {
                ShowAlert(GetString(Resource.String.generic_title_error), message);
            }
            else
            {
                ShowSnackbar(view, message, -1);
            }

            // Runs only after a message was shown, because the early return skips it.
            Logger.Error(e.ServiceException);
        }

        // Does nothing once the activity is finishing, so no dialog is attached to a window being
        // torn down; the OK button just closes the dialog.
        public void ShowAlert(string title, string message)
        {
            if (!this.IsFinishing)
            {
                new Android.Support.V7.App.AlertDialog.Builder(this)
                    .SetTitle(title)
                    .SetMessage(message)
                    .SetNeutralButton(Android.Resource.String.Ok, (s, ev) => { })
                    .SetIcon(Android.Resource.Drawable.IcDialogAlert)
                    .Show();
            }
        }

        // duration goes straight to Snackbar.Make, for example -1 for the short length as used by
        // the handlers above.
        public void ShowSnackbar(View view, string text, int duration)
        {
            if (!this.IsFinishing)
            {
                Snackbar.Make(view, text, duration).Show();
            }
        }

        // Returns false when no profile is loaded or userId is null; otherwise it does an ordinal
        // string comparison with the profile id.
        public bool IsCurrentUserOwner(string userId)
        {
            if (Workspace.Profile == null || userId == null)
                return false;
            return Workspace.Profile.Id == userId;
        }

		// These accessors resolve from the container on every access rather than caching the
		// instance.
		internal Workspace Workspace
		{
			get { return Resolve<Workspace>(); }
		}
        
		internal Profile Profile
		{
            get { return Resolve<Profile>(); }
        }

		internal Settings Settings
		{
            get { return Resolve<Settings>(); }
		}

		internal virtual ILocalization Localization
		{
            get { return Resolve<ILocalization>(); }
		}

		internal Player Player
		{
            get { return Resolve<Player>(); }
		}

        // Every service accessor in this class goes through the singleton container.
        public T Resolve<T>()
        {
            return Zendelix.Services.Container.Instance.Resolve<T>();
        }

        // Lower-cases the key before lookup, so "Please_Login" and "please_login" find the same
        // entry, and a null key throws. Calls that pass Resource.String ids use the Android int
        // overload instead.
        public string GetString(string key)
        {
            return Resolve<ILocalization>().GetString(key.ToLower());
        }

        // Sealed so subclasses customize through PreOnCreate and PostOnCreate.
        // RequestWindowFeature must come before any content is set, and PreOnCreate runs first so
        // that flags such as _skipFinish and _hasPlayer are set before they are read below.
        protected sealed override void OnCreate(Bundle savedInstanceState)
        {
            _activityGuid = Intent.GetStringExtra("activityGuid");

            TrackView();
            RequestWindowFeature(WindowFeatures.IndeterminateProgress);

            PreOnCreate(savedInstanceState);

            base.OnCreate(savedInstanceState);
            // Without a registered Workspace the activity finishes unless a subclass set
            // _skipFinish.
            if (_skipFinish || Zendelix.Services.Container.Instance.HasService<Workspace>())
            {
                _isDeepLink = Intent.GetBooleanExtra("isDeepLink", false);
                BaseApplication.ActivityCreated();

                if (_hasPlayer)
                {
                    _orientationListener = new BaseOrientationEventListener(this, Android.Hardware.SensorDelay.Normal);
                    _orientationListener.OrientationChanged += OnOrientationChanged;
                }

                // The callback given here tracks the exit choice, finishes the activity and
                // terminates the process with status 0; ShowConnectionError later replaces the
                // retry button's handler.
                _networkWarning = DialogHelper.AreYouSureDialog(this, null, (s, e) =>
                {
                    Zendelix.Helper.Analytics.TrackEvent("Loading", "Error: No Network - Exit");
                    Finish();
                    JavaSystem.Exit(0);
                }, Resource.String.connection_lost_short_message, Resource.String.retry, Resource.String.exit, false, false);
                // Listens for the AutoLoginAction broadcast while the activity exists and is
                // unregistered in CleanActivity.
                _autologinReceiver = new AutoLoginReceiver();
                _intentFilter = new IntentFilter("com.zendelix.android.AutoLoginAction");
                this.RegisterReceiver(_autologinReceiver, _intentFilter);

                // A new System.Timers.Timer is created stopped; SwitchSavingTimer(true) starts it.
                _autosaveTimer = new System.Timers.Timer(UPDATE_MILLIS);
                _autosaveTimer.Elapsed += AutosaveRefreshingFunction;

                PostOnCreate(savedInstanceState);
            }
            else
            {
                Finish();
            }
        }

        protected virtual void PreOnCreate(Bundle savedInstanceState)
        {
            
        }

        protected virtual void PostOnCreate(Bundle savedInstanceState)
        {
            
        }

        // Reports the runtime type's full name, so each subclass is tracked under its own name,
        // before PreOnCreate runs.
        protected virtual void TrackView()
        {
            Zendelix.Helper.Analytics.TrackView(GetType().FullName);
        }

        // Notifies the Workspace only once it has been registered.
        protected override void OnStart()
        {
            base.OnStart();
            if (Zendelix.Services.Container.Instance.HasService<Workspace>())
                Resolve<Workspace>().OnForeground(this);
        }

        protected override void OnResume()
        {
            _isFirstResume = false;
            _isActive = true;
            _shouldStopPlayer = true;

            if (_hasPlayer && _orientationListener != null)
            {
                _orientationListener.Enable();
            }

            if (Zendelix.Services.Container.Instance.HasService<Workspace>())
            {
                // Reading NeedsLoginOnResume clears it, so the login command runs once per
                // broadcast; its task is not awaited.
                if (NeedsLoginOnResume)
                {
                    Workspace.RunCommand(new OpenLoginCommand(true), this);
                }

                // Handlers added here are removed in OnPause, and since every resume is followed
                // by a pause, each foreground period has one subscription.
                Workspace.AuthenticationRequired += HandleShowLogin;
                Workspace.ConnectionError += WorkspaceConnectionError;
                Workspace.NetworkConnected += WorkspaceNetworkConnected;
                Workspace.ServiceError += WorkspaceServiceError;
            }

            base.OnResume();
        }

        protected override void OnPause()
        {
            if (_hasPlayer)
            {
                if (_orientationListener!=null)
                    _orientationListener.Disable();

                // Stops playback when leaving the foreground unless PreventPlayerAutostop was
                // called since the last resume.
                if (_shouldStopPlayer && Player.State != PlayerState.Stopped)
                {
                    StopPlayer();
                }
            }
            
            // Resetting here means an opt-out covers only this one pause.
            _shouldStopPlayer = true;
            _isActive = false;

            // After a back press the autosave draft is discarded.
            if (_navigatedBack)
            {
                CleanAutosaveDraft();
            }

            if (Zendelix.Services.Container.Instance.HasService<Workspace>())
            {
                Workspace.AuthenticationRequired -= HandleShowLogin;
                Workspace.ConnectionError -= WorkspaceConnectionError;
                Workspace.NetworkConnected -= WorkspaceNetworkConnected;
                Workspace.ServiceError -= WorkspaceServiceError;
            }

            base.OnPause();
        }

        // Shows a long synchronizing toast, awaits the local-item sync and cancels the toast, then
        // confirms with a short toast only on success. As async void, exceptions from the sync or
        // reload cannot be observed by the event source.
        public virtual async void WorkspaceNetworkConnected (object sender, EventArgs e)
        {
            var ilocalization = Container.Instance.Resolve<ILocalization>();

            using (var toast = Toast.MakeText(this, string.Format("{0}...", ilocalization.GetString("synchronizing_data")), ToastLength.Long))
            {
                toast.Show();

                var success = await DataStorageManager.TrySyncLocalItems();
        
                toast.Cancel();
                
                if (success)
                {
                    using (var t = Toast.MakeText(this, ilocalization.GetString("data_synchronized"), ToastLength.Short))
                    {
                        t.Show();
                    }
                }
 
                if (this.SupportFragmentManager.Fragments != null)
                {
                    // Only the first BaseSwipeFragment in the manager's list is reloaded.
                    var firstFragment = (this.SupportFragmentManager.Fragments.Where(f => f is BaseSwipeFragment)).FirstOrDefault() as BaseSwipeFragment;
                    if (firstFragment != null)
                    {
                        await firstFragment.LoadItems(false, true);
                    }   
                }                
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
        }
        
        // Sealed; subclasses release resources by overriding CleanActivity, which runs before
        // base.OnDestroy, and _isDestroyed is set only afterward.
        protected sealed override void OnDestroy()
        {
            CleanActivity();

            base.OnDestroy();
            _isDestroyed = true;
            BaseApplication.ActivityDestroyed();
        }
        
        // Delegates to NavigationRepository with this activity's guid as the scope.
        protected T GetObjectOnce<T>(string key)
        {
            return NavigationRepository.GetObjectOnce<T>(key, _activityGuid);
        }

        // replaceExisting is forwarded unchanged, together with this activity's guid.
        protected void SetOrReplaceObject(string key, object val, bool replaceExisting = true)
        {
            NavigationRepository.SetOrReplaceObject(key, val, _activityGuid, replaceExisting);
        }

        /// <summary>
        /// Fills the services, init the player and then calls the action.
        /// </summary>
        protected void InitEngine(Action<bool> successAction = null, View v = null)
        {
            // Service setup runs only while no Workspace is registered, so it happens at most once
            // per process. A NoFPUException shows a fatal error and returns before PostInit, so
            // successAction is never called.
            if (!Zendelix.Services.Container.Instance.HasService<Workspace>())
            {
            
                LocalStorage.Instance.Init();

                try
                {
                    Initializer.InitServices(this);
                }
                catch (NoFPUException)
                {
                    Zendelix.Helper.Analytics.TrackEvent("Loading", "Error: No FPU");
                    ShowFatalError(Resource.String.no_fpu_disclaimer);
                    return;
                }
            }
            
            PostInit(successAction);
        }

        /// <summary>
        /// A method that inits the Player on a background thread.
        /// </summary>
        /// <param name="successAction">Success action.</param>
        public void PostInit(Action<bool> successAction = null)
        {
            // Stays true until the worker's finally block clears it.
            _initInProgress = true;
            var player = Zendelix.Services.Container.Instance.Resolve<Player>();
            // Progress is routed to HandleInitProgress only for this init, because the finally
            // block detaches the handler.
            player.InitProgress += HandleInitProgress;

            // put the player init on a background thread
            ThreadPool.QueueUserWorkItem(async a =>
            {
                try
                {
                    await player.Prepare();
                    // Init runs after Prepare completes, and only then is the Workspace told that
                    // initialization finished.
                    player.Init();
                    Zendelix.Services.Container.Instance.Resolve<Workspace>().OnInitiated();

                    // successAction runs on the UI thread with the argument false.
                    RunOnUiThread(() =>
                    {
                        if (successAction != null)
                        {
                            successAction(false);
                        }
                    });
                }
                catch (NoSpaceAvailableException ex)
                {
                    Zendelix.Helper.Analytics.TrackEvent("Loading", "Error: No Space");
                    // This runs on the worker thread, so the error is shown on the UI thread.
                    RunOnUiThread(() => ShowFatalError(Resource.String.player_init_no_space));
                }
                catch (WebException ex)
                {
                    Zendelix.Helper.Analytics.TrackEvent("Loading", "Error: No Network");
                    // Opens the retry dialog, whose retry calls PostInit again with the same
                    // callback, so the callback still runs once a later attempt succeeds.
                    ShowConnectionError(successAction);
                }
                catch (System.Exception ex)
                {
                    // Other failures are tracked with the exception message, logged and rethrown.
                    Zendelix.Helper.Analytics.TrackEvent("Loading", "Error: "+ex.Message);
                    Logger.Error(ex);
                    throw;
                }
                finally
                {
                    // Runs on every path, success or failure, so the handler and flag are always
                    // reset.
                    player.InitProgress -= HandleInitProgress;
                    _initInProgress = false;
                }
            });   
        }

        // The default shows a long toast; PostInit reaches it through RunOnUiThread.
        protected virtual void ShowFatalError(int errorId)
        {
            Toast.MakeText(this, errorId, ToastLength.Long).Show();
        }

        // Called from the worker thread, so it posts to the UI thread. Rebinding the retry button
        // each time means retry uses the latest callback.
        private void ShowConnectionError(Action<bool> okPressed = null)
        {
            RunOnUiThread(() =>
            {
                _networkWarning.SetButton(this.GetString(Resource.String.retry),
                    (s, e) =>
                    {
                        Zendelix.Helper.Analytics.TrackEvent("Loading", "Error: No Network - Retry");
                        PostInit(okPressed);
                    });
                _networkWarning.Show();
            });
        }
        
        // Hook for Player init progress; the default ignores it.
        protected virtual void HandleInitProgress(object sender, PlayerInitProgressEventArgs e) {}

        // Affects only the next OnPause, because both OnResume and OnPause reset the flag to true.
        public void PreventPlayerAutostop()
        {
            _shouldStopPlayer = false;
        }
        
        // async void: callers such as OnPause start the stop without awaiting it.
        public async void StopPlayer()
        {
            await this.Player.Stop();
        }

        protected virtual void OnOrientationChanged(bool isLandscape) { }

        // Presses are ignored while the activity is inactive; _navigatedBack is set afterwards so
        // the following OnPause discards the draft.
        public override void OnBackPressed()
        {
            if (_isActive)
            {
                base.OnBackPressed();
                _navigatedBack = true;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The action-bar Home button is handled as a back press, and other items go to the
                // base handling.
                case Android.Resource.Id.Home:
                    item.Dispose();
                    OnBackPressed();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        // Shows the subscription-only alert when there is no subscription and warn is true, and
        // returns the subscription state either way.
        public bool IsPro(bool warn = true)
        {

            if (!HasSubscription & warn)
            {
                DialogHelper.ShowAlert(
                    this,
                    "",
                    GetString(Resource.String.feauture_available_only_with_subscription)
                );    
            }

            return HasSubscription;
        }

        // Static; resolves the Workspace from the container on each read and lets ProfileExtension
        // decide from its current Profile.
        public static bool HasSubscription
        {
            get
            {
                return ProfileExtension.HasSubscription(
                    Zendelix.Services.Container.Instance.Resolve<Zendelix.Services.Workspace>()
                        .Profile
                );
            }
        }

        // Returns false only if CheckSubscriptionCommand invokes its callback before RunCommand
        // returns. The command is not awaited, so a callback that runs later does not change the
        // result.
        public bool CheckWarnIfFree()
        {
            bool result = true;
            Workspace.RunCommand(
                new CheckSubscriptionCommand(
                    () => { result = false; }
                ),
                this
            );
            return result;
        }

        public void OpenPackageInStore(Context context, string packageName)
        {
            var marketIntent = (Compatibility.IsForAmazon())
                ?
                new Intent(Intent.ActionView, Android.Net.Uri.Parse("amzn://apps/android?p=" + packageName))
                :
                new Intent(Intent.ActionView,
                    Android.Net.Uri.Parse("market://details?id=" + packageName + "&referrer=" +
                              Android.Net.Uri.Encode("utm_source=zendelix-android")));
            try
            {
                context.StartActivity(marketIntent);
            }
            catch (ActivityNotFoundException)
            {
                marketIntent = (Compatibility.IsForAmazon())
                    ?
                    new Intent(Intent.ActionView,
                        Android.Net.Uri.Parse("http://www.amazon.com/gp/mas/dl/android?p=" + packageName))
                    :
                    new Intent(Intent.ActionView,
                        Android.Net.Uri.Parse("market://details?id=" + packageName + "&referrer=" +
                                  Android.Net.Uri.Encode("utm_source=zendelix-android")));
                context.StartActivity(marketIntent);
            }
        }

        // Each resource is null-checked and nulled after release, so a second call does nothing,
        // and the early-finish path, where none were created, is also handled.
        protected virtual void CleanActivity()
        {
            if (_orientationListener != null)
            {
                _orientationListener.Dispose();
                _orientationListener = null;
            }

            if (_autosaveTimer != null)
            {
                _autosaveTimer.Stop();
                // Elapsed is unhooked after Stop because System.Timers.Timer can still deliver a
                // tick already queued on the thread pool.
                _autosaveTimer.Elapsed -= AutosaveRefreshingFunction;
                _autosaveTimer.Dispose();
                _autosaveTimer = null;
            }

            if (_autologinReceiver != null)
            {
                // The receiver registered in OnCreate must be unregistered here; a receiver left
                // registered when an activity is destroyed is leaked.
                this.UnregisterReceiver(_autologinReceiver);
                _autologinReceiver.Dispose();
                _autologinReceiver = null;
            }

            if (_intentFilter != null)
            {
                _intentFilter.Dispose();
                _intentFilter = null;
            }

            if (_networkWarning != null)
            {
                // Dismissed before disposal so no dialog window stays attached to the destroyed
                // activity.
                _networkWarning.Dismiss();
                _networkWarning.Dispose();
                _networkWarning = null;
            }
        }
    }
}
