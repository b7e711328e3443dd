/*
 * Hosts the app's main screen: a navigation drawer whose list entries either swap the fragment
 * shown in the content area or run one-off actions, plus a floating add button and the search
 * entry point. PostOnCreate builds the menu items as closures, wires the adapter and drawer
 * toggle, then restores or picks the initial content; ListItemClicked is the single path for
 * replacing content, and it keeps _currCheckedPosition in step with the drawer highlight. Track
 * list fragments call back into NeedPlayTrackHandler and NeedStopTrackHandler to drive the shared
 * Player. Profile and settings events refresh the drawer, and CleanActivity detaches those
 * subscriptions on teardown.
 */
namespace Zendelix.Activities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Android.Content;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Android.Content.PM;
    using Android.Content.Res;
    using Android.Support.Design.Widget;
    using Android.Support.V4.App;
    using Android.Support.V4.Widget;
    using Commands;
    using Zendelix.Adapters;
    using Zendelix.Droid;
    using Zendelix.Droid.BroadcastReceivers;
    using Zendelix.Engine;
    using Zendelix.Enums;
    using Zendelix.Fragments;
    using Zendelix.Graphics;
    using Zendelix.Helper;
    using Zendelix.Services;
    using Zendelix.Sequencer;
    using Zendelix.Interfaces;
    using App = Android.App;
    using Helpers;

    [global::Android.App.ActivityAttribute(Name = "com.zendelix.android.HomeActivity",
        Label = "Zendelix",
        MainLauncher = false,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        Theme = "@style/MyTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [global::Android.App.MetaDataAttribute("android.app.default_searchable", Value = "com.zendelix.android.ItemsListActivity" )]
    public class HomeActivity : BaseBarActivity
    {
        /// <summary>
        /// Index of the drawer entry whose fragment is currently shown, or -1 before any content
        /// entry has been recorded. It is saved under "currMenuPos" and restored in PostOnCreate.
        /// Action entries re-check it so the highlight returns to the content entry after they run.
        /// </summary>
        private int _currCheckedPosition = -1;

        private MyActionBarDrawerToggle _drawerToggle;
        /// <summary>
        /// Both titles are set to the same localized app name in PostOnCreate. The drawer open and
        /// close handlers swap between them on the action bar.
        /// </summary>
        private string _drawerTitle;
        private string _title;
        /// <summary>
        /// Kept so RefreshProfile can update the header row's name, avatar and pro flag in place,
        /// without rebuilding the adapter.
        /// </summary>
        private MainMenuItemLogin _loginItem;

        /// <summary>
        /// Search context stored by RequestSearch and read by OnSearchRequested. If search starts
        /// from the search key without RequestSearch, these keep their defaults (false, null and
        /// the zero enum values) or the values from the last request.
        /// </summary>
        private bool _isSongSearch;
        private string _searchableUserId;
        private SongsListMode _searchableSongMode;
        private TrackType _searchableTrackType;

        public bool IsDrawerOpen
        {
            get { return _drawer.IsDrawerOpen(_menuList); }
        }

        private FloatingActionButton _fabAdd;
        private DrawerLayout _drawer;
        private ListView _menuList;

        protected override void PreOnCreate(Bundle savedInstanceState)
        {
            _skipFinish = true;
        }

        /// <summary>
        /// Order matters here: the engine and workspace are initialised before any view work, and
        /// the views, adapter and drawer toggle must all exist before the first content is shown,
        /// because ListItemClicked touches _fabAdd, _menuList and _drawer.
        /// </summary>
        protected override async void PostOnCreate(Bundle savedInstanceState)
        {
            InitEngine(null, null);
            Workspace.OnMainFormInit(this);

            SetContentView(Resource.Layout.Home);
            Title = GetString(Resource.String.Zendelix);
            _title = _drawerTitle = Title;
            _fabAdd = FindViewById<FloatingActionButton>(Resource.Id.fabAdd);
            _fabAdd.Click += fabAdd_Click;
            _drawer = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            _menuList = FindViewById<ListView>(Resource.Id.leftDrawer);

            var menuItems = new List<MainMenuItem>();
            // The position of each item in this array is its list position, counting section
            // headers. For example, index 0 is the login row, 1 is the Songs header and 2 is the
            // Top songs entry. ListItemClicked and the saved position rely on these indices, so
            // inserting or reordering entries shifts them.
            menuItems.AddRange(new[] {
                _loginItem = new MainMenuItemLogin(Resource.String.Login, async (idx, ct) =>
                {                   
                    // Selecting the login row must not leave it highlighted, so the previous
                    // content entry is re-checked first. The profile opens only when EnsureUserId
                    // reports an existing user.
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                    if (Resolve<Workspace>().EnsureUserId(false))
                    {
                        await Workspace.RunCommand(new OpenUserProfileCommand(Resolve<Profile>().Id), this);
                    }
                }),

                new MainMenuSection(Resource.String.Songs),
                new MainMenuItem(Resource.String.SongsTop, (idx, ct) =>
                {
                    ListItemClicked(idx, new SongsListFragment(SongsListMode.Top), ct);
                }),
                new MainMenuItem(Resource.String.SongsWhatsNew, (idx, ct) =>
                {
                    ListItemClicked(idx, new SongsListFragment(SongsListMode.Recent), ct);
                }),
                new MainMenuItem(Resource.String.SongMostDownloaded, (idx, ct) =>
                {
                    ListItemClicked(idx, new SongsListFragment(SongsListMode.MostDownloadedSongs), ct);
                }),
                new MainMenuItem(Resource.String.RecentlyRatedSongs, (idx, ct) =>
                {
                    ListItemClicked(idx, new SongsListFragment(SongsListMode.RecentlyRatedSongs), ct);
                }),
               
                new MainMenuSection(Resource.String.Tracks),
                new MainMenuItem(Resource.String.Tracks, (idx, ct) =>
                {
                    // The list fragment is created fresh on each click, and its play and stop
                    // requests are routed to this activity's shared Player handlers.
                    var songs = new TracksListFragment(TrackType.Lyrics);
                    songs.NeedPlayTrack += NeedPlayTrackHandler;
                    songs.NeedStopTrack += NeedStopTrackHandler;
                    ListItemClicked(idx, songs, ct);
                }),
                new MainMenuItem(Resource.String.MelodyTop, (idx, ct) =>
                {
                    var songs = new TracksListFragment(TrackType.Melody);
                    songs.NeedPlayTrack += NeedPlayTrackHandler;
                    songs.NeedStopTrack += NeedStopTrackHandler;
                    ListItemClicked(idx, songs, ct);
                }),
               
                new MainMenuSection( Resource.String.YourCollection),
                new MainMenuItem(Resource.String.Songs, (idx, ct) =>
                {
                    // The personal-collection entries need a signed-in user. If EnsureUserId
                    // fails, no fragment is shown and the highlight goes back to the previous
                    // content entry.
                    if (Workspace.EnsureUserId(false))
                    {
                        var yourSongs = new SongsListFragment(SongsListMode.Recent, Profile.Id, isMyStuff:true);
                        ListItemClicked(idx, yourSongs, ct);
                        return;
                    }
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                }),
                new MainMenuItem(Resource.String.Tracks, (idx, ct) =>
                {
                    if (Workspace.EnsureUserId(false))
                    {
                        var yourLyrics = new TracksListFragment(TrackType.Lyrics, Profile.Id, isOwner: true);
                        yourLyrics.NeedPlayTrack += NeedPlayTrackHandler;
                        yourLyrics.NeedStopTrack += NeedStopTrackHandler;
                        ListItemClicked(idx, yourLyrics, ct);
                        return;
                    }
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                }),
                new MainMenuItem(Resource.String.MelodyTop, (idx, ct) =>
                {
                    if (Workspace.EnsureUserId(false))
                    {
                        var yourMelodies = new TracksListFragment(TrackType.Melody, Profile.Id, isOwner: true);
                        yourMelodies.NeedPlayTrack += NeedPlayTrackHandler;
                        yourMelodies.NeedStopTrack += NeedStopTrackHandler;
                        ListItemClicked(idx, yourMelodies, ct);
                        return;
                    }
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                }),

                new MainMenuSection( -1),
                new MainMenuItem(Resource.String.YourFollowers, (idx, ct) =>
                {
                    if (Workspace.EnsureUserId(false))
                    {
                        var yourFollowers = new FollowersFragment(Profile.Id, null, FollowMode.Followed);
                        ListItemClicked(idx, yourFollowers, ct);
                        return;
                    }
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                }),

                new MainMenuSection( -1),
                new MainMenuItemWithIcon(Elements.Crown(), Resource.String.GetPro, async (idx, ct) =>
                {
                    // Entries from here on run an action and leave the content fragment as it is.
                    // Each one therefore re-checks _currCheckedPosition first, so the tapped row
                    // does not stay selected.
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                    if (Workspace.EnsureUserId(false))
                    {
                        await Workspace.RunCommand(new ShowSubscriptionCommand());
                    }
                }),
               
                new MainMenuItemWithIcon(Elements.QuestionMark(), Resource.String.FrequentQuestions, (idx, ct) =>
                {
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                    Workspace.OpenUrl(this, "http://blog.musicapp.example/faq/zendelix?utm_source=zendelix-android&utm_medium=mainmenu&utm_campaign=zendelix");
                }),
                new MainMenuItemWithIcon(Elements.Globe(), Resource.String.Community, async (idx, ct) =>
                {                    
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                    await Workspace.RunCommand(new OpenCommunityCommand(), this);
                }),
                new MainMenuItemWithIcon(Elements.SuggestFeature(), Resource.String.SuggestFeature, (idx, ct) =>
                {
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                    Resolve<Workspace>().Feedback(this);
                }),

                new MainMenuSection(-1),
                new MainMenuItemWithIcon(Elements.Share(Elements.NavigationMenuIconSize), Resource.String.TellYourFriends, (idx, ct) =>
                {
                    this._menuList.SetItemChecked(this._currCheckedPosition, true);
                    Analytics.TrackEvent(this, "Share Zendelix");
                    // Builds a plain-text send intent with a fixed subject and body, and wraps it
                    // in a chooser so the user picks the target app.
                    Intent shareIntent = new Intent(Intent.ActionSend);
                    shareIntent.SetType("text/plain");
                    string subject = "Check out Zendelix";
                    string body = "Zendelix - Songwriting tool. Band. Social network.\r\nhttp://www.musicapp.example/app/a/";
                    shareIntent.PutExtra(Intent.ExtraSubject, subject);
                    shareIntent.PutExtra(Intent.ExtraText, body);
                    StartActivity(Intent.CreateChooser(shareIntent, "Share via"));
                }),

                new MainMenuSection(Resource.String.BuyApps),
                new MainMenuItemWithIcon(Elements.Dices(), Resource.String.buyChordiqTitle, (idx, ct) =>
                {
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                    OpenPackageInStore(this, "com.zendelix.chordiq.android");
                }),
                new MainMenuItemWithIcon(Elements.Piano(), Resource.String.buyPianoTitle, (idx, ct) =>
                {
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                    OpenPackageInStore(this, "com.zenrerel.pianochords");
                }),

                new MainMenuSection(Resource.String.FollowUs),
                new MainMenuItemWithIcon(Elements.Facebook(Elements.NavigationMenuIconSize), Resource.String.Facebook, (idx, ct) =>
                {
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                    Workspace.OpenUrl(this, "https://www.facebook.com/Zendelix");
                }),
                new MainMenuItemWithIcon(Elements.Twitter(Elements.NavigationMenuIconSize), Resource.String.Twitter, (idx, ct) =>
                {
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                    Workspace.OpenUrl(this, "https://twitter.com/zendelixapp");
                }),

                new MainMenuSection(-1),
                new MainMenuItemWithIcon(Elements.Settings(), Resource.String.Settings, async (idx, ct) =>
                {
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                    await Workspace.RunCommand(new OpenSettingsCommand(), this);
                }),

                new MainMenuSection(-1),
                new MainMenuItemWithIcon(Elements.Logout(), Resource.String.Logout, (idx, cts) =>
                {
                    _menuList.SetItemChecked(_currCheckedPosition, true);
                    // Logging out clears the profile, the social sign-ins and unread
                    // notifications. The drawer header is updated afterwards through the
                    // Profile.Changed subscription that calls RefreshProfile.
                    Profile.Logout();
                    SocialServices.Logout();
                    ZendelixNotifier.Instance.MarkAllEventsAsRead();
                })
            });

            // This entry is added only for powered profiles. It is appended after all fixed items,
            // so it never shifts their indices.
            if (Profile.IsPowered)
            {
                menuItems.Add(new MainMenuItem(Resource.String.LoginExternal, async (idx, ct) =>
                {
                    await Workspace.RunCommand(new OpenLoginCommand());
                }));
            }

            _menuList.Adapter = new MainMenuAdapter(this, menuItems.ToArray());
            _menuList.ItemClick += HandleItemClick;
            _drawer.SetDrawerShadow(Resource.Drawable.drawer_shadow, (int)GravityFlags.Start);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            // The toggle links the action bar home button to the drawer. Its open and close events
            // swap the title and invalidate the options menu, so OnPrepareOptionsMenu runs again
            // with the new drawer state.
            _drawerToggle = new MyActionBarDrawerToggle(this, _drawer,
                Resource.Drawable.ic_drawer_light,
                Resource.String.DrawerOpen,
                Resource.String.DrawerClosed);

            _drawerToggle.DrawerClosed += HandleDrawerClosed;
            _drawerToggle.DrawerOpened += HandleDrawerOpened;
            _drawer.SetDrawerListener(_drawerToggle);

            if (savedInstanceState != null)
            {
                // Only positions recorded by ListItemClicked are saved, so a restored value above
                // 0 names a content entry. Replaying its OnClick builds a fresh fragment for it.
                _currCheckedPosition = savedInstanceState.GetInt("currMenuPos", -1);
            }
            if (_currCheckedPosition > 0)
            {
                menuItems[_currCheckedPosition].OnClick(_currCheckedPosition, false);
            }
            else
            {
                // Used on first launch, or when the saved position is -1 or 0. It shows the Top
                // songs list and highlights index 2, which is the Top songs entry.
                var homeFragment = new SongsListFragment(SongsListMode.Top);
                ListItemClicked(2, homeFragment, false);
            }

            // These subscriptions are made after the initial content is shown and are removed in
            // CleanActivity. An authenticated user gets the drawer header filled in right away,
            // since no Changed event may arrive.
            Settings.GlobalChangesApplied += OnGlobalChangesApplied;
            Profile.Changed += ProfileChanged;
            if (Profile.IsAuthenticated)
            {
                RefreshProfile();
            }
            Initializer.RunStartupCommands();
            Workspace.OnMainFormLoaded();            
        }

        protected override async void OnActivityResult(int requestCode, App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // For request codes 10 and 14, a successful result reloads the first BaseSwipeFragment
            // found in the fragment manager. Other codes, or a non-Ok result, are passed to the
            // base only.
            switch (requestCode)
            {
                case 10:
                case 14:
                    if (resultCode == App.Result.Ok)
                    {
                        var fragment =
                            SupportFragmentManager.Fragments.Where(f => f is BaseSwipeFragment)
                                .FirstOrDefault() as BaseSwipeFragment;
                        if (fragment != null)
                        {
                            await fragment.LoadItems(false, true, null, 25);                            
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// An exception escaping an async void method cannot be observed by the event's raiser, so
        /// failures are reported to analytics here instead.
        /// </summary>
        public async void NeedPlayTrackHandler(object sender, NeedPlayPreviewArgs args)
        {
            try
            {
                await PlaySongWithTrack(args.Id, args.LocalId, args.TrackType, args.PlayFinished);
            }
            catch (Exception ex)
            {
                Analytics.TrackException("NeedPlayTrack", ex);
            }
        }

        /// <summary>
        /// Stops only when something is playing or loading; in any other state this does nothing.
        /// </summary>
        public async void NeedStopTrackHandler(object sender, EventArgs args)
        {
            if (Player.State == PlayerState.Playing || Player.State == PlayerState.Loading)
            {
                await Player.Stop();
            }
        }

        /// <summary>
        /// Loads the track under a progress indicator and returns quietly if none is found. It
        /// stops current playback before subscribing the state handler, so the state changes from
        /// that stop cannot fire the new postback. It then plays a song generated from the track,
        /// and postback runs once when playback leaves the Playing or Loading state.
        /// </summary>
        public async Task PlaySongWithTrack(string id, int? localId, TrackType? trackType, Action postback)
        {
            Track track = null;

            await Workspace.FormPresenter.WithProgress(async () =>
            {
                track = await DataStorageManager.GetTrack(id, localId, trackType);
            }, this, 300);

            if (track == null) return;

            if (Player.State == PlayerState.Playing || Player.State == PlayerState.Loading)
            {
                await Player.Stop();
            }

            // The handler unsubscribes itself on the first state other than Loading or Playing, so
            // postback runs once per preview. It is declared before assignment so the lambda can
            // refer to itself.
            EventHandler<EventArgs> stateChangedHandler = null;
            stateChangedHandler = (sender, e) =>
            {
                if (Player.State == PlayerState.Playing || Player.State == PlayerState.Loading) return;
                Player.StateChanged -= stateChangedHandler;
                postback();
            };

            Player.StateChanged += stateChangedHandler;
            try
            {
                // A playback failure is reported but not rethrown, and the played event below is
                // still tracked.
                await Player.PlaySong(this.Resolve<SongService>().GenerateSongForTrack(track, StylesEditorFragment.UserEventChord));
            }
            catch (Exception ex)
            {
                Analytics.TrackException("Home", ex);
            }
            Analytics.TrackEvent(this, "Played " + track.Type);
        }

        /// <summary>
        /// Forwards to the fragment in the content area when it supports adding. ListItemClicked
        /// hides the button for other fragments, so a click with no such fragment does nothing.
        /// </summary>
        private void fabAdd_Click(object sender, EventArgs e)
        {
            var fragment = SupportFragmentManager.FindFragmentById(Resource.Id.layoutContent);
            var addListFragment = fragment as IAddSupportable;
            if (addListFragment != null)
            {
                addListFragment.OpenEditor();
            }
        }

        /// <summary>
        /// Stores the search context and then raises the search UI. The fields must be set before
        /// OnSearchRequested, because that method reads them into the app-data bundle.
        /// </summary>
        public void RequestSearch(bool isSong, string userId, SongsListMode songMode, TrackType trackType = TrackType.Default)
        {
            _isSongSearch = isSong;
            _searchableUserId = userId;
            _searchableSongMode = songMode;
            _searchableTrackType = trackType;
            this.OnSearchRequested();
        }

        /// <summary>
        /// Called when a search is requested, either using the search key or a menu item take from
        /// http://stackoverflow.com/questions/16233798/implement-searchable-search-dialog-for-an-android-app
        /// </summary>
        public override bool OnSearchRequested()
        {
            // The four values go into the search request's app-data bundle under the keys
            // "isSongSearch", "userId", "songMode" and "trackType". Enums are stored as their
            // integer values.
            using (var appDataBundle = new Bundle())
            {
                appDataBundle.PutBoolean("isSongSearch", _isSongSearch);
                appDataBundle.PutString("userId", _searchableUserId);
                appDataBundle.PutInt("songMode", (int)_searchableSongMode);
                appDataBundle.PutInt("trackType", (int)_searchableTrackType);

                StartSearch(null, false, appDataBundle, false);
            }
            return true;
        }

        #region Eventhandlers

        /// <summary>
        /// The drawer is redrawn after global settings change, so its rows pick up any changed
        /// display settings.
        /// </summary>
        private void OnGlobalChangesApplied(object sender, EventArgs e)
        {
            ((MainMenuAdapter)_menuList.Adapter).NotifyDataSetChanged();
        }

        private void ProfileChanged(object sender, EventArgs e)
        {
            RefreshProfile();
        }

        /// <summary>
        /// Each menu item runs its own closure with its position. Passing true asks it to commit
        /// its fragment transaction.
        /// </summary>
        private void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var item = _menuList.Adapter as MainMenuAdapter;
            item[e.Position].OnClick(e.Position, true);
        }

        void HandleDrawerClosed(object s, ActionBarDrawerEventArgs e)
        {
            SupportActionBar.Title = _title;
            this.SupportInvalidateOptionsMenu();
        }

        void HandleDrawerOpened(object s, ActionBarDrawerEventArgs e)
        {
            SupportActionBar.Title = _drawerTitle;
            this.SupportInvalidateOptionsMenu();
        }
        #endregion

        /// <summary>
        /// The toggle's indicator is synced after the base restores state, so it matches whether
        /// the drawer came back open or closed.
        /// </summary>
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            _drawerToggle.SyncState();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            _drawerToggle.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// When the drawer toggle handles the tap, the item is disposed and the base handler is
        /// skipped.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (_drawerToggle.OnOptionsItemSelected(item))
            {
                item.Dispose();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Every existing BaseFragment is removed and disposed before the new one is added, so only
        /// one content fragment stays alive. The add button is shown only for IAddSupportable
        /// fragments. Positions 1 to 14 cover every entry in this file that calls this method;
        /// those positions update the highlight and the saved position, while others leave both
        /// unchanged. The drawer is closed in every case.
        /// </summary>
        private void ListItemClicked(int position, BaseFragment fragment = null, bool commitTransaction = true)
        {
            CleanFragments();
            commitTransaction = true;
            if (commitTransaction)
            {
                using (var trans = SupportFragmentManager.BeginTransaction())
                using (var fr = trans.Replace(Resource.Id.layoutContent, fragment))
                {
                    fr.Commit();
                }
            }

            _fabAdd.Visibility = fragment is IAddSupportable ? ViewStates.Visible : ViewStates.Gone;

            // update selected item
            if ((position > 0 && position < 15)
                || position == 27)
            {
                _menuList.SetItemChecked(position, true);
                _currCheckedPosition = position;
            }

            // Close the drawer
            _drawer.CloseDrawer(_menuList);
        }

        /// <summary>
        /// While the drawer is open, every menu item except billing and settings is hidden; closing
        /// the drawer shows them again. SupportInvalidateOptionsMenu in the drawer handlers
        /// triggers this method.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // If the nav drawer is open, hide action items related to the content view
            var drawerOpen = _drawer.IsDrawerOpen(_menuList);
            for (var i = 0; i < menu.Size(); i++)
            {
                using (var item = menu.GetItem(i))
                {
                    if (item.ItemId == Resource.Id.actionBilling || item.ItemId == Resource.Id.itemSettings)
                        continue;
                    using (item.SetVisible(!drawerOpen))
                    {
                    }
                }
            }

            return base.OnPrepareOptionsMenu(menu);
        }

        /// <summary>
        /// When isDestroying is true, fragments are only disposed and no removal transaction is
        /// committed. Each removal otherwise uses its own transaction.
        /// </summary>
        private void CleanFragments(bool isDestroying = false)
        {
            if (SupportFragmentManager.Fragments != null)
            {
                foreach (var fragm in SupportFragmentManager.Fragments)
                {
                    if (fragm is BaseFragment)
                    {
                        if (!isDestroying)
                        {
                            SupportFragmentManager.BeginTransaction().Remove(fragm).Commit();
                        }
                        fragm.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// The first back press closes an open drawer. Only when the drawer is already closed are
        /// fragments cleaned up and normal back handling allowed.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_drawer.IsDrawerOpen(_menuList))
            {
                _drawer.CloseDrawer(_menuList);
            }
            else
            {
                CleanFragments();
                base.OnBackPressed();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt("currMenuPos", _currCheckedPosition);
        }

        /// <summary>
        /// Teardown releases fonts, the notifier and the fragments, then unhooks and drops the
        /// drawer list, toggle and layout. The Settings and Profile subscriptions are removed last,
        /// so those publishers no longer hold this activity's handlers.
        /// </summary>
        protected override void CleanActivity()
        {
            FontProvider.CleanUp();
            ZendelixNotifier.CleanUp();
            CleanFragments(true);

            if (_menuList != null)
            {
                _menuList.ItemClick -= HandleItemClick;
                _menuList.Adapter.Dispose();
                _menuList.Adapter = null;
                _menuList = null;
            }
            if (_drawerToggle != null)
            {
                _drawerToggle.DrawerOpened -= HandleDrawerOpened;
                _drawerToggle.DrawerClosed -= HandleDrawerClosed;
            }
            if (_drawerToggle != null)
            {
                _drawerToggle.Dispose();
                _drawerToggle = null;
            }
            if (_drawer != null)
            {
                _drawer.SetDrawerListener(null);
                _drawer = null;
            }

            Settings.GlobalChangesApplied -= OnGlobalChangesApplied;
            Profile.Changed -= ProfileChanged;
            base.CleanActivity();
        }

        /// <summary>
        /// Marks the adapter dirty, then fills the login row from the profile: the first and last
        /// names joined by a space, the username, the pro flag and the avatar. The row is cleared
        /// when signed out. For signed-in users with a network connection, local items are synced
        /// before the list is redrawn, so the redraw waits for the sync.
        /// </summary>
        private async void RefreshProfile()
        {
            ((MainMenuAdapter)_menuList.Adapter).IsDirty = true;
            if (Profile.IsAuthenticated)
            {
                _loginItem.Name = $"{Profile.FirstName} {Profile.LastName}";
                _loginItem.UserName = Profile.Username;
                _loginItem.ForceDownload = true;
                _loginItem.HasPro = Profile.HasSubscription();
                _loginItem.AvatarUrl = Profile.Picture;

                if (Resolve<INetworkService>().IsNetworkConnected)
                {
                    await DataStorageManager.TrySyncLocalItems();
                }
            }
            else
            {
                _loginItem.Name = null;
                _loginItem.UserName = null;
                _loginItem.HasPro = false;
                _loginItem.AvatarUrl = null;
            }
            ((BaseAdapter)_menuList.Adapter).NotifyDataSetChanged();
        }
    }
}
