using System;

namespace Zendelix.Services
{
    /// <summary>
    /// AppRate allows your app to request rating by users based on how much they've been using the app
    /// </summary>
    public class AppRater
    {
        /// <summary>
        /// Counters and dates are kept in settings as decimal strings and parsed back on every
        /// read; a stored value that is not a valid long makes the getter throw.
        /// </summary>
        private ISettingsManager _settings;
        private ILocalization _localization;
        private Workspace _workspace;
        private string _appName;
        //
        // App constants
        //
        const int DAYS_UNTIL_PROMPT = 5;
        const int LAUNCHES_UNTIL_PROMPT = 5;
        /// <summary>
        /// Both constants multiply int literals, so 24 * 60 * 60 * 1000 = 86,400,000 is computed as
        /// int before widening to long; it fits, but a larger factor would overflow.
        /// </summary>
        const long DAY_IN_MILLISECONDS = 24 * 60 * 60 * 1000;
        const long MINUTE_IN_MILLISECONDS = 60 * 1000;
        /// <summary>
        /// Number of DoAction calls a user must make in a new version before the banner can appear;
        /// reset from this value on the first launch of each version.
        /// </summary>
        private int _actionCounter = 10;
        
        
        public AppRater(ISettingsManager settings, ILocalization localization, Workspace workspace, int actionCounter = 10)
        {
            _appName = workspace.AppName;
            _settings = settings;
            _localization = localization;
            _workspace = workspace;
            _actionCounter = actionCounter;
        }
		
        /// <summary>
        /// Date firstLaunch was recorded
        /// Note: these Date methods MUST be internal, not private, in order for them to be tested...
        /// </summary>
        internal virtual long AppFirstLaunch
        {
            get
            { 
                var d = _settings.GetString("rater_date_firstlaunch", "0"); 
                return long.Parse(d);
            }
            set { _settings.SetString("rater_date_firstlaunch", value.ToString()); }
        }
		
        /// <summary>
        /// Launch count
        /// </summary>
        public virtual long AppLaunchCounter
        {
            get
            {
                var d = _settings.GetString("rater_launch_count", "0");
                return long.Parse(d);
            }
            private set { _settings.SetString("rater_launch_count", value.ToString()); }
        }
		
        /// <summary>
        /// App version that was last rated
        /// </summary>
        internal virtual string AppLastRatedVersion
        {
            get { return _settings.GetString("rater_last_version", ""); }
            set { _settings.SetString("rater_last_version", value); }
        }
		
        /// <summary>
        /// Delay after which the AppRater appear
        /// Note: these Date methods MUST be internal, not private, in order for them to be tested...
        /// </summary>
        internal virtual long AppRaterLaunchDelay
        {
            get
            {
                var d = _settings.GetString("rater_launch_delay", "0"); 
                return long.Parse(d);
            }
            set { _settings.SetString("rater_launch_delay", value.ToString()); }
        }

        /// <summary>
        /// Millisecond timestamp of when the rater was first shown in the current show window; 0
        /// means no window is open.
        /// </summary>
        internal virtual long AppRaterShown
        {
            get
            {
                var d = _settings.GetString("rater_rater_shown", "0"); 
                return long.Parse(d);
            }
            set { _settings.SetString("rater_rater_shown", value.ToString()); }
        }
		
        /// <summary>
        /// Date firstLaunch was recorded for current version
        /// Note: these Date methods MUST be internal, not private, in order for them to be tested...
        /// </summary>
        internal virtual long VersionFirstLaunch
        {
            // Keys with the version suffix give each app version its own first-launch date and
            // counters, so a new version starts the wait again from zero.
            get
            { 
                var d = _settings.GetString("rater_date_firstlaunch_" + _workspace.AppVersion, "0"); 
                return long.Parse(d);
            }
            set { _settings.SetString("rater_date_firstlaunch_" + _workspace.AppVersion, value.ToString()); }
        }
		
        /// <summary>
        /// Launch count
        /// </summary>
        internal virtual long VersionLaunchCounter
        {
            get
            { 
                var d = _settings.GetString("rater_launch_count_" + _workspace.AppVersion, "0"); 
                return long.Parse(d);
            }
            set { _settings.SetString("rater_launch_count_" + _workspace.AppVersion, value.ToString()); }
        }
		
        /// <summary>
        /// Remaining action count
        /// </summary>
        internal virtual long VersionActionCounter
        {
            get
            { 
                var d = _settings.GetString("rater_action_count_" + _workspace.AppVersion, "0"); 
                return long.Parse(d);
            }
            set { _settings.SetString("rater_action_count_" + _workspace.AppVersion, value.ToString()); }
        }
        /// <summary>
        /// Get a string of all current dates and counters
        /// This is just a utility method to avoid getting each date/counter on its own
        /// </summary>
        /// <returns>
        /// A System.String that represents the current stats for the class.
        /// </returns>
        public string GetStats()
        {
            return "FL:" + AppFirstLaunch + ", LC:" + AppLaunchCounter + " VLC:" +VersionLaunchCounter;
        }

        /// <summary>
        /// All three must hold: more than 5 days since this version's first launch, more than 5
        /// launches of it, and no remaining actions. Example: first launch at t=0 becomes ready
        /// only after t &gt; 432,000,000 ms.
        /// </summary>
        public virtual bool IsReadyForBanner
        {
            get
            {
                return Now > VersionFirstLaunch + DAY_IN_MILLISECONDS * DAYS_UNTIL_PROMPT &&
                        VersionLaunchCounter > LAUNCHES_UNTIL_PROMPT &&
                        VersionActionCounter <= 0;
            }
        }

        public virtual long DaysSinceInstall
        {
            // Integer division truncates, so 1.9 days since install reports 1. If AppFirstLaunch
            // is still 0, this counts days since 1970.
            get { return (Now - AppFirstLaunch)/DAY_IN_MILLISECONDS;}
        }

        /// <summary>
        /// Local time is converted to UTC inside ToMilliseconds, so stored timestamps do not shift
        /// with the device time zone.
        /// </summary>
        internal virtual long Now { get { return DateTime.Now.ToMilliseconds(); } }

        /// <summary>
        /// Call this in your main method every time it is opened, even if the rating box is not showed
        /// This method will keep track of the number of times your app has been opened
        /// and the date of the first launch.
        /// </summary>
        public void Started()
        { 
            // increate launch counter in this app version
            AppLaunchCounter++;
            VersionLaunchCounter++;
            // Each launch closes any open show window, so a rater shown in a previous session is
            // not re-shown as still active.
            AppRaterShown = 0;

            // Only the first launch of a version loads the action budget; later launches keep
            // whatever count remains.
            if (VersionLaunchCounter == 1)
            {
                VersionActionCounter = _actionCounter;    
            }
			
            // Get date of first launch (this run and for the installed app)
            if (AppFirstLaunch == 0)
                AppFirstLaunch = Now;
			
            if (VersionFirstLaunch == 0)
                VersionFirstLaunch = Now; // First launch in this version
        }

        /// <summary>
        /// Check if the rater can be shown after each action or to renew.
        /// </summary>
        public bool DoAction(Action showRater)
        {
            // The action counter is decremented before the readiness check and floored at 0, so
            // each action counts even when no rater can be shown.
            VersionActionCounter = Math.Max(0, VersionActionCounter - 1);
            if (!IsReadyForBanner) return false;
            
            
            // Check if the rater is still delayed
            if (Now < AppRaterLaunchDelay)
                return false;
			
            // Once the user has rated this exact version, the rater stays hidden until AppVersion
            // changes.
            if(AppLastRatedVersion == _workspace.AppVersion) // App version is the same as last version, just come back
            {
                return false;
            }
			
            // Check if show or renew
            if (AppRaterShown != 0)
            {
                // Show already as appeared, keep showing if not expired
                if (Now < AppRaterShown + MINUTE_IN_MILLISECONDS * 10)
                {
                    // Within 10 minutes (600,000 ms) of first showing, each further action shows
                    // the rater again.
                    showRater();
                    return true;
                }
                // delay 7 days, increase launchesUntilPrompt, invalidate AppRaterShown and return
                VersionLaunchCounter = Math.Max(LAUNCHES_UNTIL_PROMPT, VersionLaunchCounter); // 0 + LAUNCHES_UNTIL_PROMPT not satisfied (it should be greater)
                // After the window expires the rater is pushed back 7 days; the launch counter is
                // only raised to at least 5, which still fails the strict "> 5" test until one
                // more launch.
                AppRaterLaunchDelay = Now + DAY_IN_MILLISECONDS * 7;
                AppRaterShown = 0;
                return false;
            }
            // Record the time we have shown the rater for the current version
            AppRaterShown = Now;
            showRater();
            return true;
        }


        /// <summary>
        /// Call this just before to showRater to invalidate the rater for the currentVersion with delay.
        /// </summary>
        public void OnFeedbackTapped(bool yesOrNoToggle)
        {
            // Declining postpones the rater 60 days and accepting 90 days; neither marks the
            // version as rated.
            if (!yesOrNoToggle)
            {
                AppRaterLaunchDelay = Now + DAY_IN_MILLISECONDS * 60; // Hide the rate every 2 months
                return;
            }
            AppRaterLaunchDelay = Now + DAY_IN_MILLISECONDS * 90; // Hide the rate every 3 months
        }

        /// <summary>
        /// Call this just before to showRater to invalidate the rater for the currentVersion with delay as the user chose to no rate the current version.
        /// </summary>
        public void OnRateAppTapped(bool yesOrNoToggle)
        {
            // Only agreeing to rate records the version, which blocks the rater for the rest of
            // that version as well as for the 90-day delay.
            if (yesOrNoToggle)
            {
                AppLastRatedVersion = _workspace.AppVersion;
                AppRaterLaunchDelay = Now + DAY_IN_MILLISECONDS * 90; // Hide the rate every 3 months
            } 
            else
            {
                AppRaterLaunchDelay = Now + DAY_IN_MILLISECONDS * 60; // Hide the rate every 2 months
            }
        }
    }
}
