/*
 * Hosts a tabbed picker in which the user browses tracks in four tabs, previews them inside the
 * song, and picks one to add to the song or to replace an existing accompaniment. PostOnCreate
 * reads the target row index and Song from the shared object store, connects a ViewPager to a
 * TrackSelectorAdapter, subscribes to its select, play and stop events, and then adds the
 * action-bar tabs. The tab and page listeners keep the selected tab and the visible page in step,
 * and each page asks its fragment to load items when it is selected. Previews play on
 * _song.Copy(), while choosing a track changes _song itself and closes with Result.FirstUser.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Zendelix.Views;
using Zendelix.Services;
using System;
using Zendelix.Graphics;
using Android.Views;
using Zendelix.Adapters;
using System.Threading.Tasks;
using Zendelix.Engine;
using Zendelix.Sequencer;
using Zendelix.Helpers;
using Zendelix.Fragments;
using Android.Util;
using Android.Content;

namespace Zendelix.Dialogs
{
    [Activity(Theme = "@style/MyTheme")]
    public class TrackSelectorDialogActivity : BaseBarActivity, Android.Support.V7.App.ActionBar.ITabListener, ViewPager.IOnPageChangeListener
    {
        /// <summary>
        /// The song receives this value minus one; -1 means no row was given.
        /// </summary>
        int _rowIndexToEdit = -1;
        public const int tsRequestCode = 12;

        #region Initalize
        protected ViewPagerEx _viewPager;
        protected TrackSelectorAdapter _tabAdapter;
        Song _song;

        protected override void PostOnCreate(Bundle bundle)
        {
            base.PostOnCreate(bundle);
            SetTitle(Resource.String.track_select);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.trackselector);

            // Tabs mode must be set before CreateTabs adds tabs, and OnPageSelected checks this
            // mode before syncing the tab.
            SupportActionBar.NavigationMode = (int)ActionBarNavigationMode.Tabs;

            _rowIndexToEdit = this.GetObjectOnce<int>("rowIdx");
            _song = this.GetObjectOnce<Song>("songForTrackSelector");

            _tabAdapter = new TrackSelectorAdapter(this.SupportFragmentManager);

            _viewPager = FindViewById<ViewPagerEx>(Resource.Id.pager);
            _viewPager.Adapter = _tabAdapter;
            _viewPager.AddOnPageChangeListener(this);

            // These subscriptions are removed in CleanActivity before the adapter is disposed.
            _tabAdapter.TrackSelected += TrackSelectedToReplace;
            _tabAdapter.NeedPlayTrack += NeedPlayTrackHandler;
            _tabAdapter.NeedStopTrack += NeedStopTrackHandler;

            CreateTabs();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Puts the row index and song back under the keys PostOnCreate reads, so a recreated
            // activity finds them again.
            SetOrReplaceObject("rowIdx", _rowIndexToEdit);
            SetOrReplaceObject("songForTrackSelector", _song);
        }
        #endregion

        #region Handlers
        /// <summary>
        /// Forwards the preview request; PlayFinished is invoked once playback leaves the Playing
        /// state.
        /// </summary>
        public async void NeedPlayTrackHandler(object sender, NeedPlayPreviewArgs args)
        {
            await PlaySongWithTrack(args.Id, args.LocalId, args.TrackType, args.PlayFinished);
        }

        public async void NeedStopTrackHandler(object sender, EventArgs args)
        {
            try
            {
                // Stops only a playing or paused player and logs any failure rather than letting
                // it escape an async void handler.
                if (Player.State == PlayerState.Playing || Player.State == PlayerState.Paused)
                {
                    await Player.Stop();
                }
            }
            catch (Exception ex)
            {
                Helper.Analytics.TrackException("TrackSelector-NeedStopTrackHandler-Stop", ex);
            }
        }

        private void TrackSelectedToReplace(object sender, TrackEventArgs e)
        {
            // With a row given, the song receives _rowIndexToEdit - 1 (row 3 gives index 2) and
            // the index is reset; otherwise -1 is passed.
            if (_rowIndexToEdit > -1)
            {
                _song.AddOrReplaceAccompaniment(e.Track, _rowIndexToEdit - 1);
                _rowIndexToEdit = -1;
            }
            else
            {
                _song.AddOrReplaceAccompaniment(e.Track, -1);
            }

            // Result.FirstUser tells the caller a track was chosen, and the activity then closes.
            SetResult(Result.FirstUser);
            Finish();
        }
        #endregion

        #region Player control
        public async Task PlaySongWithTrack(string trackId, int? localId, TrackType? trackType, Action postback)
        {
            Track fullTrack = null;

            // Loads the full track behind a progress indicator; if nothing comes back, the preview
            // is dropped without any message.
            await Workspace.FormPresenter.WithProgress(async () =>
            {
                fullTrack = await DataStorageManager.GetTrack(trackId, localId, trackType);
            }, this);

            if (fullTrack == null) return;

            // The preview accompaniment goes into the result of _song.Copy() rather than into
            // _song.
            Song songCopy = _song.Copy();

            songCopy.AddOrReplaceAccompaniment(fullTrack, _rowIndexToEdit - 1);

            try
            {
                // Any current playback is stopped first so the new preview starts from a stopped
                // player.
                if (Player.State == PlayerState.Playing || Player.State == PlayerState.Paused)
                {
                    await Player.Stop();
                }
            }
            catch (Exception ex)
            {
                Helper.Analytics.TrackException("TrackSelector-PlaySongWithTrack-Stop", ex);
            }

            // Declared before assignment so the lambda can unsubscribe itself; it ignores changes
            // into Playing, and on the first other state it detaches and calls postback.
            EventHandler<EventArgs> stateChangedHandler = null;
            stateChangedHandler = new EventHandler<EventArgs>((object sender, EventArgs e) =>
            {
                if (Player.State == PlayerState.Playing)
                    return;

                Player.StateChanged -= stateChangedHandler;
                postback();
            });

            Player.StateChanged += stateChangedHandler;

            try
            {
                await Player.PlaySong(songCopy);
            }
            catch (Exception ex)
            {
                Helper.Analytics.TrackException("TrackSelector-PlaySongWithTrack-Play", ex);
            }
        }


        #endregion

        #region Tabs
        public void OnTabReselected(Android.Support.V7.App.ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
        {

        }

        public void OnTabSelected(Android.Support.V7.App.ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
        {
            // Moves the pager with animation, and OnPageSelected then selects the matching tab,
            // which keeps the two in step.
            _viewPager.SetCurrentItem(tab.Position, true);
        }

        public void OnTabUnselected(Android.Support.V7.App.ActionBar.Tab tab, Android.Support.V4.App.FragmentTransaction ft)
        {

        }
        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public async void OnPageSelected(int position)
        {
            if (SupportActionBar.NavigationMode == (int)ActionBarNavigationMode.Tabs)
            {
                SupportActionBar.SetSelectedNavigationItem(position);
            }

            // Asks the newly shown page's fragment to load its items; the casts require the
            // pager's adapter to be a TrackSelectorAdapter and each page to be a
            // TracksListFragment.
            await ((TracksListFragment)((TrackSelectorAdapter)_viewPager.Adapter).GetItem(position)).LoadItemsIfRequired();
        }

        /// <summary>
        /// Tab order must match the adapter's page order, because tab positions and page positions
        /// are used interchangeably.
        /// </summary>
        private void CreateTabs()
        {
            var t1 = SupportActionBar.NewTab();
            t1.SetText(GetString(Resource.String.tabName_Nsd));
            t1.SetTabListener(this);
            SupportActionBar.AddTab(t1);

            var t2 = SupportActionBar.NewTab();
            t2.SetText(GetString(Resource.String.tabName_Ezk));
            t2.SetTabListener(this);
            SupportActionBar.AddTab(t2);

            var t3 = SupportActionBar.NewTab();
            t3.SetText(GetString(Resource.String.tabName_Arr));
            t3.SetTabListener(this);
            SupportActionBar.AddTab(t3);

            var t4 = SupportActionBar.NewTab();
            t4.SetText(GetString(Resource.String.tabName_Krd));
            t4.SetTabListener(this);
            SupportActionBar.AddTab(t4);
        }

        private void CleanTabs()
        {
            // Clears this activity as listener on every tab so the tabs no longer call back into
            // it during teardown.
            for (int i = 0; i < SupportActionBar.TabCount; i++)
            {
                var tab = SupportActionBar.GetTabAt(i);
                if (tab != null)
                    tab.SetTabListener(null);
            }
        }
        #endregion


        /// <summary>
        /// The adapter and page listeners are detached before the pager is disposed, and the
        /// adapter's events are unsubscribed before the adapter is disposed.
        /// </summary>
        protected override void CleanActivity()
        {
            CleanTabs();

            if (_viewPager != null)
            {
                _viewPager.Adapter = null;
                _viewPager.ClearOnPageChangeListeners();
                _viewPager.Dispose();
                _viewPager = null;
            }
            if (_tabAdapter != null)
            {
                _tabAdapter.TrackSelected -= TrackSelectedToReplace;
                _tabAdapter.NeedPlayTrack -= NeedPlayTrackHandler;
                _tabAdapter.NeedStopTrack -= NeedStopTrackHandler;

                _tabAdapter.Dispose();
                _tabAdapter = null;
            }

            base.CleanActivity();
        }
    }
}
