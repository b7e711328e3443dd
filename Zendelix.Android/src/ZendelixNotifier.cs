using System;
using System.Linq;
using System.Threading;
using Zendelix.Engine;
using Zendelix.Helpers;
using Zendelix.Services;
using Fragment = Android.Support.V4.App.Fragment;

namespace Zendelix
{
    /// <summary>
    /// Keeps the number of unread activity-feed events of the signed-in user and shows it on the
    /// bell of the list on screen (the parent). While the parent is active the count is fetched
    /// from the events endpoint every minute; tapping the bell opens the feed.
    /// </summary>
    public class ZendelixNotifier : IDisposable
    {
        const int PollMillis = 60 * 1000;

        static ZendelixNotifier _instance;

        public static ZendelixNotifier Instance
        {
            get { return _instance ?? (_instance = new ZendelixNotifier()); }
        }

        WeakReference<Fragment> _parent = new WeakReference<Fragment>(null);
        Timer _pollTimer;
        int _count;

        Fragment Parent
        {
            get
            {
                Fragment parent;
                _parent.TryGetTarget(out parent);
                return parent;
            }
        }

        /// <summary>
        /// The parent gets the current count at once; null detaches it.
        /// </summary>
        public void SetParent(Fragment parent)
        {
            _parent.SetTarget(parent);
            ShowCount();
        }

        public void HandleDidBecomeActive()
        {
            HandleDidEnterBackground();
            _pollTimer = new Timer(state => Refresh(), null, 0, PollMillis);
        }

        public void HandleDidEnterBackground()
        {
            if (_pollTimer != null)
            {
                _pollTimer.Dispose();
                _pollTimer = null;
            }
        }

        /// <summary>
        /// Opens the feed of the signed-in user; signed out, the login is asked for instead.
        /// </summary>
        public void TouchDownHandler()
        {
            var activity = Parent?.Activity;
            if (activity != null && Container.Instance.Resolve<Workspace>().EnsureUserId(false))
            {
                NavigationHelper.ShowEvents(activity, Container.Instance.Resolve<Profile>().Id);
            }
        }

        public void MarkOneEventAsRead()
        {
            if (_count > 0)
                _count--;
            ShowCount();
        }

        public void MarkAllEventsAsRead()
        {
            _count = 0;
            ShowCount();
        }

        /// <summary>
        /// Signed out, there is nothing unread. A failed request keeps the last count.
        /// </summary>
        async void Refresh()
        {
            try
            {
                var profile = Container.Instance.Resolve<Profile>();
                if (!profile.IsAuthenticated)
                {
                    _count = 0;
                }
                else
                {
                    var events = await Container.Instance.Resolve<ServiceClient>().GetEvents(profile.Id);
                    if (events == null)
                        return;
                    _count = events.Count(e => !e.ViewedAt.HasValue);
                }
                ShowCount();
            }
            catch (Exception ex)
            {
                Logger.Error("ZendelixNotifier.Refresh", ex);
            }
        }

        void ShowCount()
        {
            var parent = Parent;
            var count = _count;
            parent?.Activity?.RunOnUiThread(() => (parent as IHandlesNotifications)?.SetNotifCount(count));
        }

        public static void CleanUp()
        {
            if (_instance != null)
            {
                _instance.Dispose();
                _instance = null;
            }
        }

        public void Dispose()
        {
            HandleDidEnterBackground();
            _parent.SetTarget(null);
        }
    }
}
