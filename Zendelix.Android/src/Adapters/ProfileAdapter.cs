/*
 * Supplies three fixed pages to a pager, in this order: a Favourites SongsListFragment, then
 * FollowersFragment pages in Follows mode and in Followed mode. All three fragments are built once
 * in the constructor, and GetItem returns the same instance for a given position each time.
 */
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Java.Lang;
using Zendelix.Fragments;
using Zendelix.Services;
using System;
using Activity = Android.App.Activity;
using ProfileActivity = Zendelix.Activities.ProfileActivity;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;

namespace Zendelix.Adapters
{
    public class ProfileAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// The activity is held weakly so that the adapter does not keep it alive.
        /// </summary>
        private WeakReference wProfileActivity;
        private SongsListFragment _songs;
        private FollowersFragment _follows;
        private FollowersFragment _followed;

        private ProfileActivity ProfileActivity
        {
            get
            {
                if (wProfileActivity == null) { return null; }
                else { return wProfileActivity.Target as ProfileActivity; }
            }
        }

        /// <summary>
        /// Exposes the third page.
        /// </summary>
        public FollowersFragment Followed
        {
            get { return _followed; }
        }

        public ProfileAdapter(ProfileActivity activity,
                              FragmentManager fm,
                              string userId)
                              : base(fm)
        {
            wProfileActivity = new WeakReference(activity);
            // The activity is still referenced by the constructor parameter here, so the weak
            // reference resolves. The songs page uses the activity's User.Id, while both follower
            // pages use the userId argument.
            _songs = new SongsListFragment(SongsListMode.Favourites, ProfileActivity.User.Id, true, null, null, false);
            _follows = new FollowersFragment(userId, null, Enums.FollowMode.Follows);
            _followed = new FollowersFragment(userId, null, Enums.FollowMode.Followed);
        }

        public override int Count { get { return 3; } }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            switch (position)
            {
                case 0: return _songs;
                case 1: return _follows;
                case 2: return _followed;
                // Any position outside 0 to 2 throws.
                default: throw new IndexOutOfRangeException("There is no fragment at " + position + " index.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_songs != null)
                {
                    _songs.Dispose();
                    _songs = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
