/*
 * Holds app-wide state for an Android app: an optional profile, app name and id, and the Context
 * captured when the main form initialises. That Context is the default for every method here that
 * takes an optional one. Commands run either at once through RunCommand, optionally inside
 * FormPresenter's progress wrapper, or are queued by PostponeCommand. Queued commands drain on the
 * UI thread once the main form has loaded or the app returns to the foreground. The file also
 * raises lifecycle and error events, builds feedback, rating and URL intents, and defines small
 * event-argument and service-exception types.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Java.IO;
using Zendelix.Commands;
using Zendelix.Engine;
using Zendelix.Helper;
using Form = Zendelix.Services.Form;
using Zendelix.Sequencer;
using SubForm = Zendelix.Services.SubForm;
using View = Android.Views.View;

namespace Zendelix.Services
{
    public class Workspace
    {
        /// <summary>
        /// Static, so every Workspace shares one Handler bound to the main looper; actions posted
        /// to it run later on the UI thread, in posting order.
        /// </summary>
        public static Handler UIHandler = new Handler(Looper.MainLooper);
        Profile _profile;
        public OS OS
        {
            // The value is fixed, so OSString is always "android".
            get { return OS.Android; }
        }

        public string OSString { get { return OS.ToString().ToLowerInvariant(); } }
        /// <summary>
        /// For appName "Zendelix", AppNameId is "zendelix" and this yields "zendelix-android"; with
        /// no appName, AppNameId stays null and the result is "-android".
        /// </summary>
        public string AppNameIdWithOS { get { return AppNameId + "-" + OSString; } }

        public string AppName { get; private set; }

        public string AppNameId { get; private set; }

        public string AppId { get; private set; }

        public string FeedbackEmail { get; set; }

        public IFormPresenter FormPresenter { get; set; }

        public void BeginInvokeOnMainThread (Action  action)
        {
            // Post only queues the action, so this returns before the action has run.
            UIHandler.Post (action);
        }

        public Profile Profile
        {
            get { return _profile; }
        }
        /// <summary>
        /// Returns false and raises AuthenticationRequired when there is no profile, as after the
        /// two-argument constructor, or when it is not authenticated.
        /// </summary>
        public bool EnsureUserId (bool withRequstToServer = false)
        {
            if (_profile == null || !_profile.IsAuthenticated) {
                OnAuthenticationRequired (EventArgs.Empty);
                return false; 
            }

            // Waits at most 1000 ms for the ping; the result and a timeout are both ignored, so
            // the method still returns true.
            if (withRequstToServer) 
                Container.Instance.Resolve<ServiceClient> ().Ping ().Wait (1000); 
            
            return true;
        }

        public Workspace (string appName, string appId)
            : this (null, appName, appId)
        {
        }

        /// <summary>
        /// Commands wait here until OnMainFormLoaded or OnForeground drains them in first-in,
        /// first-out order; the queue itself is the lock object.
        /// </summary>
        Queue<ICommand> _postponedCommands = new Queue<ICommand>();

        public Workspace (Profile profile, string appName = null, string appId = null)
        {
            _profile = profile;
            AppId = appId;
            AppName = appName;
            if (appName != null) {
                // AppNameId is set only when a name is given; otherwise it stays null.
                AppNameId = appName.ToLowerInvariant ();
            }

            FeedbackEmail = "support@feedback.example";
        }

        public bool IsInitiated { get; private set; }

        public bool IsMainFormLoaded { get; private set; }

        public event EventHandler<EventArgs> EnteredBackground;

        public virtual void OnEnteredBackground (EventArgs e)
        {
            // With no subscribers the event is null, so raising it does nothing; the other On*
            // raisers below follow the same pattern.
            if (EnteredBackground != null)
                EnteredBackground (this, e);
        }

        public event EventHandler<EventArgs> AudioInterruptionBegan;

        public event EventHandler<EventArgs> AudioInterruptionEnded;

        public void OnInitiated ()
        {
            // Storage setup runs before the flag is set, so ShowAlert stays silent until it
            // finishes; if it throws, IsInitiated stays false.
            InitiatedInternal ();
            IsInitiated = true;

        }
		public async Task RunCommand(ICommand command, Context context = null, bool withProgress = true)
        {
            // Falls back to the Context stored by OnMainFormInit, which is null before that call.
            if (context == null)
                context = Context;

            if (withProgress) {
                // FormPresenter must already be assigned when withProgress is true; the command's
                // Context is set inside the wrapper, just before Execute.
                await FormPresenter.WithProgress (async delegate {
                    command.Context = context;
                    await command.Execute ();
                }, context);

            } else {
                command.Context = context;
                await command.Execute ();
            }
        }

        public void PostponeCommand(ICommand command)
        {
            lock (_postponedCommands) {
                _postponedCommands.Enqueue (command);
            }
        }

        /// <summary>
        /// Safe to call from any thread: the draining itself is posted to the UI thread.
        /// </summary>
        void ExecutePostponedCommands(Context context = null)
        {
            // An empty queue returns early, so no empty progress display is shown.
            if (_postponedCommands.Count == 0)
                return;

            if (context == null)
                context = Context;

            lock (_postponedCommands) {
                this.BeginInvokeOnMainThread (async() =>
                {
                    // One progress wrapper covers the whole batch, and each command finishes
                    // before the next starts. Commands enqueued during the drain are picked up
                    // because the loop rechecks Count, and every command gets the same context.
                    await FormPresenter.WithProgress (async delegate {
                        while (_postponedCommands.Count > 0) {
                            var command = _postponedCommands.Dequeue ();
                            command.Context = context;
                            await command.Execute ();
                        }
                    }, context);
                });
            }
        }

        public void OnMainFormInit(Context context)
        {
	        // The stored Context is the fallback for RunCommand, the postponed commands, Feedback,
	        // Rate and ShowAlert.
	        Context = context;
        }

        public void OnMainFormLoaded()
        {
            IsMainFormLoaded = true;

            // Passing null makes the drain use the Context stored by OnMainFormInit.
            ExecutePostponedCommands (null);
        }

        public event EventHandler<EventArgs> NetworkConnected;

        public virtual void OnNetworkConnected (EventArgs e)
        {
            if (NetworkConnected != null)
                NetworkConnected (this, e);
        }


        public event EventHandler<EventArgs> ConnectionError;

        public virtual void OnConnectionError (EventArgs e)
        {
            if (ConnectionError != null)
                ConnectionError (this, e);
        }
            

        public event EventHandler<EventArgs> AuthenticationRequired;

        protected internal virtual void OnAuthenticationRequired (EventArgs e)
        {
            if (AuthenticationRequired != null)
                AuthenticationRequired (this, e);
        }

        public event EventHandler<ServiceErrorEventArgs> ServiceError;

        protected internal virtual void OnServiceError (ServiceErrorEventArgs e)
        {
            if (ServiceError != null)
                ServiceError (this, e);
        }

        public string GetDiagnosticInfo (bool isDetailed = false)
        {
            // Lines are joined with CRLF, for example "Device: …\r\nOS: …\r\nLanguage: …\r\nApp:
            // Zendelix 1.2".
            string text = "Device: " + Engine.AndroidEx.Compatibility.Device + "\r\nOS: " + Engine.AndroidEx.Compatibility.GetVersion ().ToString () +
                          "\r\nLanguage: " + Container.Instance.Resolve<Settings> ().Locale +
                          "\r\nApp: " + AppName + " " + AppVersion;

            if (isDetailed) {
                text += "\r\nAppRater: " + Container.Instance.Resolve<AppRater> ().GetStats ();
            }

            return text;
        }

        public void Feedback (object parentForm)
        {

            // Analytics are tracked only when a parent form is supplied.
            if (parentForm != null)
                Analytics.TrackEvent (parentForm, "Send Feedback");

            Intent feedbackIntent = new Intent (Intent.ActionSendto, Android.Net.Uri.FromParts ("mailto", FeedbackEmail, null));
            string subject = "Feedback: " + AppName + " " + AppVersion;
            // The two leading CRLFs leave blank lines above the diagnostics in the mail body.
            string additionalInfo = "\r\n\r\n" + GetDiagnosticInfo (); 
            feedbackIntent.PutExtra (Intent.ExtraSubject, subject);
            feedbackIntent.PutExtra (Intent.ExtraText, additionalInfo);
            ((parentForm as Context) ?? Context).StartActivity (Intent.CreateChooser (feedbackIntent, "Choose an Email client:"));
        }


        public string AppVersion
        {
            get { 

                var context = Application.Context;
                String packageName = context.PackageName;

                // Reads the version name on every call through the application context, so it
                // works even before OnMainFormInit has stored a Context.
                return context.PackageManager.GetPackageInfo(packageName, 0).VersionName;
            }
        }

        public Context Context {
            get;
            private set;
        }

        public void Rate ()
        {
            Intent intent; 
            // First tries a store-app URI chosen by IsForAmazon, with AppId as the package
            // parameter.
            if (Engine.AndroidEx.Compatibility.IsForAmazon())
                intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse ("amzn://apps/android?p=" + AppId));
            else
                intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse ("market://details?id=" + AppId + "&referrer=utm_source%3Dzendelix-android"));

            try {
                Context.StartActivity (intent);
            } catch (ActivityNotFoundException) {
                // When no installed app handles the store URI, falls back to the store's web page;
                // if that also fails, the exception propagates to the caller.
                if (Engine.AndroidEx.Compatibility.IsForAmazon())
                    intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse ("http://www.amazon.com/gp/mas/dl/android?p=" + AppId));
                else 
                    intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse ("https://play.google.com/store/apps/details?id=" + AppId + "&referrer=utm_source%3Dzendelix-android"));
                Context.StartActivity (intent);
            }
        }

        public void ShowAlert(string title, string message, string button = null, Context context = null)
        {
            // Before OnInitiated has run, alerts are dropped silently.
            if (!IsInitiated)
                return;

            if (button == null)
                button = Container.Instance.Resolve<ILocalization> ().GetString ("ok");
            // The neutral button's handler is empty, so pressing it only dismisses the dialog.
            new AlertDialog.Builder (context ?? Context).SetTitle (title).SetMessage (message).SetNeutralButton (button, 
                      (object s, Android.Content.DialogClickEventArgs ev) => { }).SetIcon (Android.Resource.Drawable.IcDialogAlert).Show ();
        }

        public void OpenUrl (Context context, string url)
        {
            // Unlike the other launchers, there is no fallback to the stored Context, so context
            // must be non-null.
            Intent intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse (url));
            context.StartActivity (intent);
        }

        public void InitiatedInternal()
        {
            Container.Instance.Resolve<ImageDownloader> ().InitStorage (null);
        }

        public void OnForeground(Context context)
        {
	        // Drains any queued commands using the context of the activity that has returned to
	        // the foreground.
	        ExecutePostponedCommands(context);
        }
    }

	public class DialogClickEventArgs : EventArgs
	{
        public DialogClickEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; set; }
	}

    public class OpenFormEventArgs : EventArgs
    {
        public Form Form { get; set; }

        public SubForm SubForm { get; set; }

        public string Id { get; set; }

        public Song Song { get; set; }

        public Track Track { get; set; }

        public bool IsInCurrentStack { get; set; }
    }

    /// <summary>
    /// A service failure carrying an HTTP-style status code and an optional API error code.
    /// </summary>
    public class ServiceException : Exception
    {
        public ApiErrorCode ApiErrorCode { get; internal set; }

        public int StatusCode { get; internal set; }

        public ServiceException (int statusCode, string message, ApiErrorCode apiErrorCode)
            : base (message)
        {
            StatusCode = statusCode;
            ApiErrorCode = apiErrorCode;
        }

        public ServiceException (int statusCode, string message)
            : base (message)
        {
            // This overload leaves ApiErrorCode at its default value.
            StatusCode = statusCode;
        }

        public override string ToString ()
        {
            // ApiErrorCode is omitted; for example (404, "Not found") gives "[ServiceException:
            // StatusCode=404 Message=Not found]".
            return string.Format ("[ServiceException: StatusCode={0} Message={1}]", StatusCode, Message);
        }
    }

    /// <summary>
    /// Carries a ServiceException to ServiceError subscribers through OnServiceError.
    /// </summary>
    public class ServiceErrorEventArgs : EventArgs
    {
        public ServiceException ServiceException { get; set; }

        public ServiceErrorEventArgs (ServiceException e)
        {
            ServiceException = e;
        }
    }
}
