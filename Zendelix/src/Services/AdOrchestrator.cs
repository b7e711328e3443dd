/*
 * Decides when an ad may be shown, gating first on the launch counter and then on either elapsed
 * time since the last ad or a count of user actions. Every positive answer resets both the
 * timestamp and the action counter. Times are wall-clock milliseconds read from Now, which
 * subclasses can override.
 */
using System;

namespace Zendelix.Services
{
    public class AdOrchestrator
    {
        private const long MINUTE_IN_MILLISECONDS = 1000 * 60;
        private const long SECOND_IN_MILLISECONDS = 1000;

        /*
         * No ad in the first few actions.
         * Seconds after ad to skip Interstitial.
         */
        private readonly long AD_INTERVAL_MENU = (MINUTE_IN_MILLISECONDS * 2);      // no ad in the first couple of mins
        private readonly long AD_INTERVAL;      // ad will skip after those seconds
        private readonly long MAX_ACTIONS = 40;

        int _actionCounter = 0;

        ISettingsManager _settings;
        AppRater _rater;

        long _adShown;

        public AdOrchestrator(ISettingsManager settings, AppRater rater, long adIntervalInSeconds = 180, long maxActions = 40)
        {
            _settings = settings;
            _rater = rater;
            // Starting the clock at construction means no ad is allowed until a full interval has
            // passed.
            _adShown = Now;

            // Seconds are converted to milliseconds to match Now: the default 180 becomes 180000.
            AD_INTERVAL = adIntervalInSeconds * SECOND_IN_MILLISECONDS;
            MAX_ACTIONS = maxActions;
        }

        public bool CanShowInMenu()
        {
            // While VersionLaunchCounter is below 2 neither method offers an ad, and CanShow does
            // not count the action.
            if (_rater.VersionLaunchCounter < 2)
            {
                return false;
            }

            // The menu path uses the fixed two-minute interval, not the interval passed to the
            // constructor.
            if (Now - _adShown > AD_INTERVAL_MENU)
            {
                _adShown = Now;

                _actionCounter = 0;

                return true;
            }

            return false;
        }

        public bool CanShow()
        {
            if (_rater.VersionLaunchCounter < 2)
            {
                return false;
            }

            _actionCounter++;

            // Each call counts as one action, so with the default of 40 the 41st call since the
            // last ad returns true even if the interval has not elapsed.
            if (_actionCounter > MAX_ACTIONS)
            {
                _adShown = Now;
                                
                _actionCounter = 0;
                
                return true;
            }
            
            if (Now > _adShown + AD_INTERVAL)
            {
                _adShown = Now;

                _actionCounter = 0;

                return true;
            }

            return false;
        }

        internal virtual long Now
        {
            get
            {
                return DateTime.Now.ToMilliseconds();
            }
        }
    }
}
