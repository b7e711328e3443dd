/*
 * Lists users for one FollowMode: followed users or following users of UserId, voters of a song,
 * or the users returned for SearchQuery. The mode and song id come from the constructor and
 * survive recreation through the saved-instance bundle. Loading starts when view state is
 * restored. Each result becomes a FollowerDto that also records, from FollowersIdsCache, whether
 * the signed-in user follows that person. The cache refresh runs alongside the list request and is
 * awaited before those flags are read. Tapping a row opens that user's profile unless it is the
 * fragment's own user.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;
using Zendelix.Adapters;
using Zendelix.Commands;
using Zendelix.Dto;
using Zendelix.Enums;
using Zendelix.Extensions;
using Zendelix.Graphics;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Views;

namespace Zendelix.Fragments
{
    public class FollowersFragment : BaseSwipeFragment
    {
        FollowMode _mode;
        string _songId;

        public FollowMode Mode { get{return _mode;}}

        /// <summary>
        /// Only UsersTop has a title; every other mode returns an empty string.
        /// </summary>
        public string Title { get { 
                if (_mode == FollowMode.UsersTop)
                    return GetString ("top_users");
                else
                    return "";
            }}

        /// <summary>
        /// Default constructor for iOnBackPressed
        /// </summary>
        public FollowersFragment ()
        {
        }

        /// <summary>
        /// Gets a new instance of <see cref="FollowersFragment"/>.
        /// </summary>
        public FollowersFragment (string userId, string songId, FollowMode mode) : base(userId)
        {
            // Mode and song id are saved in the instance state and restored in OnCreate when
            // the system recreates the fragment.
            _mode = mode;
            _songId = songId;
        }

        public FollowersFragment(IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {

        }

        public override void OnCreate (Bundle savedInstanceState)
        {
            // The key check means only a bundle written by OnSaveInstanceState overrides the
            // values the constructor set. The fields are restored before base.OnCreate runs.
            if (savedInstanceState != null && savedInstanceState.ContainsKey ("FollowersFragment.mode")) {
                _mode = (FollowMode)savedInstanceState.GetInt ("FollowersFragment.mode");
                _songId = savedInstanceState.GetString ("FollowersFragment.songId");
            }
            base.OnCreate (savedInstanceState);
        }

        public override void OnSaveInstanceState (Bundle outState)
        {
            base.OnSaveInstanceState (outState);
            // The enum is stored as its int value and cast back in OnCreate; both keys must match
            // the ones read there.
            outState.PutInt ("FollowersFragment.mode", (int)_mode);
            outState.PutString ("FollowersFragment.songId", _songId);
        }

        public override void TrackView ()
        {
            // Views are tracked per mode, for example the type's full name followed by ".Follows".
            Analytics.TrackView (GetType ().FullName + "." +_mode.ToString ());
        }

        protected override void Init(){
            // Followed gets template_not_have; every other mode, including UsersTop and
            // VotedUsers, gets template_is_not_following.
            _noItemsPattern = GetString (_mode == FollowMode.Followed ? Resource.String.template_not_have : Resource.String.template_is_not_following);
            _noItemsIcon = Elements.User (ScreenHelper.DpToPx (40), Android.Graphics.Color.Gray);
        }

        public override void OnViewCreated (Android.Views.View view, Bundle savedInstanceState)
        {
            // The _isPostViewCreated flag makes the base setup and the adapter creation run only
            // once, even if OnViewCreated is called again. The adapter is given the mode.
            if (!_isPostViewCreated) {
                base.OnViewCreated (view, savedInstanceState);

                _listView.SetAdapter (new FollowersAdapter (Activity, _mode));
                _isPostViewCreated = true;
            }
        }

        public override async void OnViewStateRestored (Bundle savedInstanceState)
        {
            base.OnViewStateRestored (savedInstanceState);

            // Loading is triggered here rather than in OnViewCreated, so it runs on each call of
            // OnViewStateRestored.
            await LoadItems ();
        }

        public async override void ListOnItemClick (object sender, ItemListEventArgs e)
        {
            var f = ((FollowersAdapter)_listView.GetAdapter ())[e.Position];
            var id = f.UserDto.Id;

            // Tapping one's own entry, where id equals UserId, does nothing.
            if (UserId != id) {
                await Services.Container.Instance.Resolve<Workspace> ().RunCommand (new OpenUserProfileCommand (id), Activity);
            }
        }

        /// <summary>
        /// Null users are dropped. Each kept user is paired with whether the cache reports them as
        /// followed.
        /// </summary>
        void AddItem(UserDto curUser, List<FollowerDto> collection){
            if (curUser != null) {
                bool amIFollow = Zendelix.Helpers.FollowersIdsCache.CheckUserFollowing (curUser.Id);
                collection.Add (new FollowerDto (curUser, amIFollow));
            }

        }

        public async override System.Threading.Tasks.Task LoadItems (bool isRefreshing = false, bool hasItems = true, int? skip=default(int?), int? limit = 50)
        {
            if (_listView != null) {
                List<LinkDto> followers = null;
                List<UserDto> users = null;

                try{
                    await base.LoadItems(true);

                    
                    // The cache refresh starts only for an authenticated profile and is not
                    // awaited yet, so it runs concurrently with the list request below.
                    Task<bool> myFollowers = null;

                    if (Workspace.Profile.IsAuthenticated) {
                        myFollowers = Zendelix.Helpers.FollowersIdsCache.PullMyFollowersIfNeeded ();
                    }

                    // An unknown mode throws ArgumentException, which the catch below shows as an
                    // alert.
                    switch (_mode) {
                        case FollowMode.Followed:
                            followers = await Resolve<ServiceClient>().GetFollowedUsers (UserId);
                            break;
                        case FollowMode.Follows:
                            followers = await Resolve<ServiceClient>().GetFollowingUsers (UserId);
                            break;
                        case FollowMode.VotedUsers:
                            followers = await Resolve<ServiceClient>().GetSongVoters (_songId);
                            break;
                        case FollowMode.UsersTop:
                            users = await Resolve<ServiceClient>().GetUsers(SearchQuery);
                            break;
                        default:
                            throw new ArgumentException ("Invalid mode: " + _mode.ToString ());
                    }

                    // Waiting here ensures the cache refresh has finished before AddItem reads the
                    // cache.
                    if (myFollowers != null) {
                        await Task.WhenAll (new Task[]{myFollowers});
                    }

                    List<FollowerDto> collection = new List<FollowerDto> ();

                    // followers is set only by the link-based modes and users only by UsersTop, so
                    // at most one branch runs. If the request returned null or the fragment was
                    // disposed, the adapter is given an empty list.
                    if (followers != null && !_isDisposed) {
                        foreach (var curFollower in followers) {
                            // For Followed and VotedUsers the person shown is the link's
                            // CreatedBy; for Follows it is the link's LinkedTo.
                            UserDto curUser = _mode == FollowMode.Followed || _mode == FollowMode.VotedUsers ? curFollower.CreatedBy : curFollower.LinkedTo;
                            AddItem (curUser, collection);
                        }
                    } else if (users != null && !_isDisposed) {
                        foreach (var curUser in users) {
                            AddItem (curUser, collection);
                        }
                    }

                    ((FollowersAdapter)_listView.GetAdapter ()).Items = collection;
                }catch(Exception ex){
                    ShowAlert (ex.Message ?? ex.ToString ());
                }
                finally{
                    // The closing base call runs only while the fragment and the list view's Java
                    // handle are alive, because it reads HasItems from the adapter.
                    if (!_isDisposed && _listView != null && _listView.Handle != IntPtr.Zero) {
                        await base.LoadItems(false, ((FollowersAdapter)_listView.GetAdapter ()).HasItems);
                    }
                }
        }
        }
    }

    /// <summary>
    /// Row model that pairs a user with whether the current user follows them, as decided when the
    /// list was loaded.
    /// </summary>
    public class FollowerDto{
        public UserDto UserDto { get; set;}
        public bool AmIFollow { get; set;}
        public FollowerDto(UserDto dto, bool amIFollow){
            UserDto = dto;
            AmIFollow = amIFollow;
        }
    }
}
