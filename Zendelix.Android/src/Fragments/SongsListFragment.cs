/*
 * Lists songs for a SongsListMode: a user's songs, search results, the songs under a root song, or
 * a profile list, loaded page by page through DataStorageManager.GetSongs with ad placeholders
 * mixed in. Only the top-level list (not in a profile and with no root song) registers with
 * ZendelixNotifier while resumed and shows the notifications and search menu. Mode, root song and
 * profile flag are written to the saved-state bundle and read back when the view is created again.
 * Play and stop requests go to the shared Player, and errors from them are reported to analytics
 * instead of being thrown.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Activities;
using Zendelix.Adapters;
using Zendelix.Dto;
using Zendelix.Helper;
using Zendelix.Enums;
using Zendelix.Engine;
using Zendelix.Graphics;
using Zendelix.Commands;
using Zendelix.Services;
using Zendelix.Helpers;
using Zendelix.Interfaces;
using Android.Graphics;
using Android.Support.V7.Widget;
using Path = System.IO.Path;
using Zendelix.Sequencer;
using Color = Android.Graphics.Color;

namespace Zendelix.Fragments
{
	public class SongsListFragment : BaseSwipeFragment, IHandlesNotifications, IAddSupportable
	{
		public SongsListMode Mode { get; set; }

		/// <summary>
		/// Bundle keys written in OnSaveInstanceState and read in OnViewCreated.
		/// </summary>
		const string keyInProfile = "_inProfile";
		bool _inProfile = false;
		const string keyRootSongId = "_rootSongId";
		string _rootSongId;
		const string keyMode = "_mode";

		public SongsListFragment() : base() { }

		public SongsListFragment(SongsListMode mode, string userId = null, bool inProfile = false, string rootSongId = null, string searchQuery = null, bool isMyStuff = false)
			: base(userId, searchQuery, isMyStuff)
		{
			Mode = mode;
			_inProfile = inProfile;
			// Profile lists open in select mode.
			_selectMode = inProfile;
			_rootSongId = rootSongId;
		}

		public override void TrackView()
		{
			// Produces names such as "SongsList.<Mode>.MyStuff", or a name ending in a bare dot
			// when the list is not the user's own.
			Helper.Analytics.TrackView("SongsList." + Mode + "." + (_isMyStuff ? "MyStuff" : ""));
		}

		public SongsListFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		protected override void Init()
		{
			base.Init();
			_itemsName = GetString(Resource.String.nav_list).ToLower();
			// Set here because the base OnCreateView applies the icon right after Init.
			_noItemsIcon = Zendelix.Graphics.Elements.Notes(ScreenHelper.DpToPx(40), Android.Graphics.Color.Gray);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			// With a retained view this method can run more than once; the flag makes sure the
			// saved state is restored and the adapter created only the first time.
			if (!_isPostViewCreated)
			{
				base.OnViewCreated(view, savedInstanceState);
				if (savedInstanceState != null)
				{
					_inProfile = savedInstanceState.GetBoolean(keyInProfile);
					_selectMode = _inProfile;
					_rootSongId = savedInstanceState.GetString(keyRootSongId);
					Mode = (SongsListMode)savedInstanceState.GetInt(keyMode);
				}

				var adapter = new ItemsListAdapter(Activity, this, EditorUIMode.Song, _rootSongId != null, false);
				_listView.SetAdapter(adapter);
				_isPostViewCreated = true;
			}
		}

		/// <summary>
		/// async void because this is a lifecycle override; it loads the first page after the
		/// activity exists.
		/// </summary>
		public override async void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
			await LoadItems();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutBoolean(keyInProfile, _inProfile);
			outState.PutString(keyRootSongId, _rootSongId);
			outState.PutInt(keyMode, (int)Mode);
		}

		/// <summary>
		/// Holds -1 until the notifier reports a count through SetNotifCount.
		/// </summary>
		int _notifCount = -1;

		public override void OnResume()
		{
			// Only the top-level list becomes the notifier's parent, and OnPause undoes this in
			// reverse order.
			if (!_inProfile && string.IsNullOrEmpty(_rootSongId))
			{
				ZendelixNotifier.Instance.SetParent(this);
				ZendelixNotifier.Instance.HandleDidBecomeActive();
			}
			base.OnResume();
		}

		public override void OnPause()
		{
			if (!_inProfile && string.IsNullOrEmpty(_rootSongId))
			{
				ZendelixNotifier.Instance.HandleDidEnterBackground();
				ZendelixNotifier.Instance.SetParent(null);
			}
			base.OnPause();
		}

		public void SetNotifCount(int count)
		{
			_notifCount = count;
			// Skips the menu refresh when the Java peer is gone or the fragment is detached.
			if (Handle != IntPtr.Zero && Activity != null)
				Activity.SupportInvalidateOptionsMenu();
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			if (!IsSearchResults && !_inProfile && string.IsNullOrEmpty(_rootSongId))
			{
				inflater.Inflate(Resource.Menu.songsListMenu, menu);
				using (var item = menu.FindItem(Resource.Id.notifications))
				{
					item.SetIcon(Zendelix.Graphics.Elements.NotificationsWithCount(_notifCount, ScreenHelper.DpToPx(20)));
				}
				using (var item = menu.FindItem(Resource.Id.search))
				{
					item.SetIcon(Zendelix.Graphics.Elements.Search(ScreenHelper.DpToPx(20)));
				}
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (!_inProfile && string.IsNullOrEmpty(_rootSongId))
				switch (item.ItemId)
				{
					case Resource.Id.notifications:
						ZendelixNotifier.Instance.TouchDownHandler();
						break;
					case Resource.Id.refresh:
						SystemHelper.CollectAll();
						break;
					case Resource.Id.search:
						((HomeActivity)Activity).RequestSearch(true, UserId, Mode);
						break;
				}

			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Calls the base with (true, true) to show the spinner and hide the empty panel, then
		/// fetches songs and adds ad placeholders. A skip above zero appends a page; otherwise the
		/// list is replaced and paging stops when fewer than 25 entries come back. The finally
		/// block calls the base again to hide the spinner and show the empty panel if nothing is
		/// listed.
		/// </summary>
		public override async Task LoadItems(bool isRefreshing = false, bool hasItems = true, int? skip = null, int? limit = 25)
		{
			ItemsListAdapter adapter = null;
			try
			{
				adapter = (ItemsListAdapter)_listView.GetAdapter();
				await base.LoadItems(true, true);
				// The fragment can be disposed during any await, so each await is followed by this
				// check.
				if (_isDisposed)
					return;
				var items = await DataStorageManager.GetSongs(UserId, _rootSongId, Mode, SearchQuery, _votedMode, skip, limit);
				if (_isDisposed)
					return;
				AddAdItems(items);
				if (_listView != null && _listView.Handle != IntPtr.Zero)
				{
					if (skip > 0)
					{
						adapter.UpdateCollection(items);
					}
					else
					{
						adapter.HasNoMoreData = items.Count < 25;
						adapter.Items = items;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Error("LoadItems", ex);
				// Failures are logged and shown to the user, not rethrown.
				ShowAlert(ex.Message ?? ex.ToString());
			}
			finally
			{
				if (!_isDisposed)
				{
					if (_listView != null && _listView.Handle != IntPtr.Zero)
						await base.LoadItems(false, adapter.HasItems);
					if (!_isDisposed)
						_swipe_layout.Refreshing = false;
				}
			}
		}

		/// <summary>
		/// Paging is skipped during a refresh and for root-song lists; the next page starts after
		/// the backend item at the given position (ad cells and local items not counted).
		/// </summary>
		public override async void RequestMoreData(int position)
		{
			// Position 24, for example, gives skip 25.
			if (!_swipe_layout.Refreshing && _rootSongId == null)
				await LoadItems(false, true, position + 1);
		}

		public override async Task OnLikeRequested(object sender, ItemListEventArgs e)
		{
			// The local count and flag change only when the vote call returns a result. For
			// example, 5 votes with no vote of mine become 6, with HasMyVote set to true.
			var prevValue = e.Item.HasMyVote;
			if (await ServiceClient.VoteSong(e.Item.Id, !prevValue) != null)
			{
				e.Item.Votes += !prevValue ? 1 : -1;
				e.Item.HasMyVote = !prevValue;
			}
		}

		public async void OpenEditor()
		{
			await Workspace.RunCommand(new OpenSongCommand(null, SubForm.Combinator, true, null, null, false, null, 10, null, false), (Android.Content.Context)Activity, true);
		}

		public override async void ListOnItemClick(object sender, ItemListEventArgs e)
		{
			await DataStorageManager.OpenSong(e.Item, Activity, 10, null);
		}

		public override async void OnNeedPlayTrack(NeedPlayPreviewArgs args)
		{
			// Listeners are told first, then the song is fetched and played here.
			base.OnNeedPlayTrack(args);
			try
			{
				await PlaySong(args.Id, args.LocalId, args.TrackType, args.PlayFinished);
			}
			catch (Exception ex)
			{
				Analytics.TrackException("NeedPlayTrack", ex);
			}
		}

		public override async void OnNeedStopTrack()
		{
			base.OnNeedStopTrack();

			try
			{
				// Stops only a playing or paused player; errors are tracked because an async void
				// method cannot pass them back.
				if (Player.State == PlayerState.Playing || Player.State == PlayerState.Paused)
					await Player.Stop();
			}	
			catch (Exception ex)
			{
				Analytics.TrackException("OnNeedStopTrack", ex);
			}
		}

		/// <summary>
		/// Loads the song behind a progress display and returns quietly when none is found. Any
		/// current playback is stopped before the new song starts, and the played event is tracked
		/// even if playback threw.
		/// </summary>
		public async Task PlaySong(string id, int? localId, TrackType? trackType, Action postback)
		{
			Song song = null;
			await Workspace.FormPresenter.WithProgress(async () =>
			{
				song = await DataStorageManager.GetSong(id, localId);
			}, Context, 300);

			if (song == null)
				return;

			if (Player.State == PlayerState.Playing || Player.State == PlayerState.Paused)
				await Player.Stop();

			try
			{
				await Player.PlaySong(song);
			}
			catch (Exception ex)
			{
				Analytics.TrackException("SongsList", ex);
			}

			Analytics.TrackEvent(this, "Played Song in List");
		}
	}
}
