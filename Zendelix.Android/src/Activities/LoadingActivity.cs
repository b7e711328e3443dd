/*
 * Launcher splash screen that also receives deep links for the song, track and login hosts of the
 * app's URL scheme. On first creation it shows a status text and a progress bar, then starts
 * engine initialization with StartNextActivity as the completion callback. Progress events update
 * both views on the UI thread. On completion the link URL goes to the URL parser, the home screen
 * starts and this activity finishes. A restored network connection or a granted storage permission
 * can start initialization again.
 */
using Android.App;
using Android.OS;
using Zendelix.Engine;
using System;
using Android;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.Engine.AndroidEx;
using Android.Widget;
using Android.Content;
using Android.Views;
using WorkspaceFactory = Zendelix.Services.Initializer;
using System.Linq;
using Android.Net;
using Android.Support.Design.Widget;

namespace Zendelix.Activities
{
    /// <summary>
    /// Because the activity handles orientation and screen-size changes itself, rotation does not
    /// recreate it in the middle of loading.
    /// </summary>
    [Activity(Name = "com.zendelix.android.LoadingActivity", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize,
        MainLauncher = true, Theme = "@style/Theme.Splash")]
    [IntentFilter(new[] { Intent.ActionView },
        DataScheme = "zendelix",
        DataHost = "song",
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault })]
    [IntentFilter(new[] { Intent.ActionView },
        DataScheme = "zendelix",
        DataHost = "track",
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault })]
    [IntentFilter(new[] { Intent.ActionView },
        DataScheme = "zendelix",
        DataHost = "login",
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault })]
    public class LoadingActivity : BaseBarActivity
    {
        private Handler handler = new Handler();
        TextView tvStatus;
        ProgressBar pbStatus;

        protected override void ShowFatalError(int errorId)
        {
            // Runs on the UI thread because it touches a view; the status text is replaced before
            // the base error handling runs.
            RunOnUiThread(() =>
            {
                tvStatus.Text = GetString(Resource.String.onFatalErrorMessage);
                base.ShowFatalError(errorId);
            });
        }
        protected override void PreOnCreate(Bundle savedInstanceState)
        {
            _skipFinish = true;
        }

        protected override void PostOnCreate(Bundle bundle)
        {
            // When a saved-state bundle is present, the layout is not set and initialization is
            // not started a second time.
            if (bundle != null) {
                return;
            }

            SetContentView(Resource.Layout.activity_loading);
            tvStatus = FindViewById<TextView>(Resource.Id.tv_status);
            pbStatus = FindViewById<ProgressBar>(Resource.Id.progress_bar);

            InitEngine(StartNextActivity, pbStatus);
        }

        void StartNextActivity(bool wasLoaded)
        {
            string dataStr = Intent.DataString ?? Intent.GetStringExtra("Url"); // deep-linking gives the url from Url instead of directly from uri.
            pbStatus.Progress = 100;
            // dataStr is passed as is, so it is null when the intent has neither data nor a "Url"
            // extra.
            Container.Instance.Resolve<UrlParser>().Handle(dataStr);

			StartActivity(typeof(HomeActivity));

			// Finishing removes the splash screen from the back stack, so pressing Back on the
			// home screen does not return here.
			Finish();
        }

        public override void WorkspaceNetworkConnected(object sender, EventArgs e)
        {
            if (_networkWarning != null && _networkWarning.IsShowing)
            {
                _networkWarning.Dismiss();
            }

            // Retries only when no initialization is running and the workspace is not yet
            // initiated, so a reconnect cannot start a second initialization.
            if (!_initInProgress && !Workspace.IsInitiated)
            {
                PostInit(StartNextActivity);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == 0)
            {
                // Only request code 0 is handled, and an empty grantResults array counts as a
                // denial.
                if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted) 
                {
                    // Initialization restarts only if the writable external cache directory is now
                    // available. If it is still null, the snackbar's action finishes the activity
                    // and exits the process.
                    if (Compatibility.GetCacheDirectory(StorageType.EXTERNAL_WRITABLE) != null) {
                        InitEngine(StartNextActivity, pbStatus);
                    } else {
                        Snackbar.Make (pbStatus, "Access is granted, please restart Zendelix because of the Android 6 bug.", Snackbar.LengthIndefinite).SetAction ("OK", (a) => {
                            Finish ();
                            Java.Lang.JavaSystem.Exit (0);
                        }).Show ();
                    }
                }
                else
                {
                    Snackbar.Make(pbStatus, "Write to external storage is denied.", Snackbar.LengthShort).Show ();
                }
            }
        }

        protected override void CleanActivity()
        {
            // Unsubscribes the progress handler only when a Player is registered, so Resolve is
            // never called without one.
            if(Container.Instance.HasService<Player>())
                Container.Instance.Resolve<Player>().InitProgress -= HandleInitProgress;

            base.CleanActivity();
        }

        protected override void HandleInitProgress(object sender, PlayerInitProgressEventArgs e)
        {
            RunOnUiThread(() =>
            {
                tvStatus.Text = string.Format(Resources.GetString(Resource.String.loadingPatchesProgress), e.Current.FormatNumberWithFraction(),
                e.Total.FormatNumberWithFraction());
                // Percentage of current over total; for example, 30 of 120 gives 30 / 120 * 100 =
                // 25.
                pbStatus.Progress = (int)((float)e.Current / (float)e.Total * 100.0f);
            });
        }
    }
}
