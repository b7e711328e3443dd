/*
 * Shows a song or track list fragment, either as search results or as the songs under one root
 * song. The intent decides which. A system search action, or a "query" extra, selects search mode,
 * with its options read from a bundle. Otherwise a "rootSongId" extra selects the song tree. In
 * the song-tree case the fragment's play and stop requests go to the shared Player, which loads
 * the song, stops what is playing and calls back once playback leaves the Playing state.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Dto;
using Zendelix.Fragments;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.Views;

namespace Zendelix.Activities
{
    /// <summary>
    /// Represents search activity with songs and tracks
    /// </summary>
    [Activity(Name = "com.zendelix.android.ItemsListActivity", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [MetaData("android.app.searchable", Resource = "@xml/searchable")]
    [IntentFilter(new[] { "android.intent.action.SEARCH" })]
    public class ItemsListActivity : BaseBarActivity
    {
        private BaseSwipeFragment   _itemsList;

        protected override void PreOnCreate(Bundle savedInstanceState)
        {
            _hasPlayer = true;
        }

        protected override void PostOnCreate(Bundle bundle)
        {
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.activity_tracks);          

            // A system search delivers the query and the options separately, through
            // SearchManager.Query and the AppData bundle. A plain start carries both in Extras,
            // and a non-null "query" there is also treated as a search.
            var isSearch = Intent.ActionSearch.Equals(Intent.Action);
            Bundle data;
            string query;

            if (isSearch)
            {
                data = Intent.GetBundleExtra(SearchManager.AppData);
                query = Intent.GetStringExtra(SearchManager.Query);
            }
            else
            {
                data = Intent.Extras;
                query = data.GetString("query");
                if (query != null) isSearch = true;
            }

            if (isSearch)
            {
                Title = string.Format("{0}: {1}", GetString(Resource.String.search), query);

                // Missing keys fall back to defaults: a song search, no user filter, bass tracks
                // and the New song mode.
                var isSongSearch    = data.GetBoolean("isSongSearch", true);
                var userId          = data.GetString("userId", null);
                var trackType       = (TrackType) data.GetInt("trackType", (int) TrackType.Bass);
                var songMode        = (SongsListMode) data.GetInt("songMode", (int) SongsListMode.New);

                if (isSongSearch)
                {
                    _itemsList = new SongsListFragment(songMode, userId, false, null, query);
                }
                else
                {
                    _itemsList = new TracksListFragment(trackType, userId, false, false, query, false);
                }
            }
            else
            {
                Title = GetString(Resource.String.my_songs);

                var songId = Intent.GetStringExtra("rootSongId");
                if (songId != null)
                {
                    // Only this branch wires the play and stop handlers, so search results started
                    // here do not drive the Player from this activity.
                    _itemsList = new SongsListFragment(SongsListMode.New, null, false, songId, null);

                    (_itemsList as SongsListFragment).NeedPlayTrack += NeedPlayTrackHandler;
                    (_itemsList as SongsListFragment).NeedStopTrack += NeedStopTrackHandler;
                }
            }

            SupportFragmentManager.BeginTransaction().Add(Resource.Id.fragment_container, _itemsList).Commit();
        }



        // An async void handler has no caller that could observe a failure, so every exception is
        // caught and reported here.
        public async void NeedPlayTrackHandler(object sender, NeedPlayPreviewArgs args)
        {
            try
            {
                await PlaySongWithTrack(args.Id, args.PlayFinished);
            }
            catch (Exception x)
            {
                Analytics.TrackException("ItemsList-NeedPlayTrackHandler-Play", x, true);
            }
        }

        public async void NeedStopTrackHandler(object sender, EventArgs args)
        {
            try
            {
                // Stop is issued only from Playing or Paused; any other state is left alone.
                if (Player.State == PlayerState.Playing || Player.State == PlayerState.Paused)
                    await Player.Stop();
            }
            catch (Exception x)
            {
                Analytics.TrackException("ItemsList-NeedStopTrackHandler-Stop", x, true);
            }
        }

        public async Task PlaySongWithTrack(string id, Action postback)
        {
            Sequencer.Song song = null;
            // The song is fetched while a progress indicator is shown. A null result ends the
            // method without touching the Player.
            await NavigationHelper.WithProgress(async () => 
                song = await DataStorageManager.GetSong(id), this, true);
            
            if (song == null) return;
            
            try
            {
                // The current playback is stopped before the handler below is attached, so the
                // state changes caused by this stop do not fire postback.
                if (Player.State == PlayerState.Playing || Player.State == PlayerState.Paused)
                    await Player.Stop();
            }
            catch (Exception x)
            {
                Analytics.TrackException("ItemsList-PlaySongWithTrack-Stop", x, true);
            }

            EventHandler<EventArgs> stateChangedHandler = null;
            // The handler detaches itself on the first state change that is not Playing and then
            // calls postback once. For example, Playing followed by Stopped gives exactly one
            // postback call. It reaches itself through the captured variable, which is why that
            // variable is declared as null first.
            stateChangedHandler = (object sender, EventArgs e) =>
            {
                if (Player.State == PlayerState.Playing)
                {
                    return;
                }   
                Player.StateChanged -= stateChangedHandler;

                postback();
            };
            
            Player.StateChanged += stateChangedHandler;
            
            try
            { 
                // If PlaySong throws, the exception is logged and the handler stays attached until
                // a later non-Playing state change.
                await Player.PlaySong(song);
            }
            catch (Exception x)
            {
                Analytics.TrackException("ItemsList-PlaySongWithTrack-PlaySong", x, true);
            }
        }
        protected override void CleanActivity()
        {
            if (_itemsList != null)
            {
                _itemsList.Dispose();
                _itemsList = null;
            }

            base.CleanActivity();
        }
    }
}
