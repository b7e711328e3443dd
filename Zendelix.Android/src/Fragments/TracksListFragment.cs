using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Zendelix.Activities;
using Zendelix.Adapters;
using Zendelix.Commands;
using Zendelix.Enums;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Interfaces;
using Zendelix.Sequencer;
using Zendelix.Services;

namespace Zendelix.Fragments
{
	/// <summary>
	/// Track grid of one type (styles, drum sets, lyrics, melodies), the twin of SongsListFragment:
	/// public charts, a user's collection, search results, and the tabs of the track selector. The
	/// play button of a card asks the host through NeedPlayTrack/NeedStopTrack, and in select mode
	/// the "+" button hands the full track to TrackSelected.
	/// </summary>
	public class TracksListFragment : BaseSwipeFragment, IAddSupportable
	{
		public TrackType Type { get; set; }

		const string keyType = "_type";
		const string keySelectMode = "_selectMode";

		/// <summary>
		/// False for the selector tabs that load only when their page is first shown.
		/// </summary>
		bool _loadOnCreate = true;

		public TracksListFragment() : base() { }

		/// <summary>
		/// isOwner marks the signed-in user's own collection; like isMyStuff it offers the
		/// favourites filter.
		/// </summary>
		public TracksListFragment(TrackType type, string userId = null, bool selectMode = false, bool isOwner = false, string searchQuery = null, bool isMyStuff = false, bool loadOnCreate = true)
			: base(userId, searchQuery, isOwner || isMyStuff)
		{
			Type = type;
			_selectMode = selectMode;
			_loadOnCreate = loadOnCreate;
		}

		public TracksListFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override void TrackView()
		{
			Helper.Analytics.TrackView("TracksList." + Type + "." + (_isMyStuff ? "MyStuff" : ""));
		}

		protected override void Init()
		{
			base.Init();
			_itemsName = GetString(Resource.String.Tracks).ToLower();
			_noItemsIcon = Zendelix.Graphics.Elements.Notes(ScreenHelper.DpToPx(40), Android.Graphics.Color.Gray);
		}

		/// <summary>
		/// The editor mode of the listed tracks, which the preview play hands to the host.
		/// </summary>
		EditorUIMode ItemsType
		{
			get
			{
				switch (Type)
				{
					case TrackType.Drumset: return EditorUIMode.Drumset;
					case TrackType.Solo:
					case TrackType.CustomDrums: return EditorUIMode.Solo;
					default: return EditorUIMode.Style;
				}
			}
		}

		/// <summary>
		/// Guarded so that a reused view does not get a second adapter or reapply saved state.
		/// </summary>
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			if (!_isPostViewCreated)
			{
				base.OnViewCreated(view, savedInstanceState);
				if (savedInstanceState != null)
				{
					Type = (TrackType)savedInstanceState.GetInt(keyType);
					_selectMode = savedInstanceState.GetBoolean(keySelectMode);
				}

				_listView.SetAdapter(new ItemsListAdapter(Activity, this, ItemsType, false, _selectMode));
				_isPostViewCreated = true;
			}
		}

		public override async void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
			if (_loadOnCreate)
				await LoadItemsIfRequired();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutInt(keyType, (int)Type);
			outState.PutBoolean(keySelectMode, _selectMode);
		}

		/// <summary>
		/// Only lists on the home screen get the list menu; its search looks for tracks of this
		/// type, and the notifications bell belongs to the song feed.
		/// </summary>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			if (!IsSearchResults && Activity is HomeActivity)
			{
				inflater.Inflate(Resource.Menu.songsListMenu, menu);
				using (var item = menu.FindItem(Resource.Id.notifications))
				{
					item.SetVisible(false);
				}
				using (var item = menu.FindItem(Resource.Id.search))
				{
					item.SetIcon(Zendelix.Graphics.Elements.Search(ScreenHelper.DpToPx(20)));
				}
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (Activity is HomeActivity)
				switch (item.ItemId)
				{
					case Resource.Id.refresh:
						SystemHelper.CollectAll();
						break;
					case Resource.Id.search:
						((HomeActivity)Activity).RequestSearch(false, UserId, SongsListMode.New, Type);
						break;
				}

			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Same paging as the song list: skip above zero appends a page, anything else replaces the
		/// list, and a page shorter than 25 ends paging.
		/// </summary>
		public override async Task LoadItems(bool isRefreshing = false, bool hasItems = true, int? skip = null, int? limit = 25)
		{
			ItemsListAdapter adapter = null;
			try
			{
				adapter = (ItemsListAdapter)_listView.GetAdapter();
				await base.LoadItems(true, true);
				if (_isDisposed)
					return;
				var items = await DataStorageManager.GetTracks(UserId, Type, SearchQuery, _votedMode, skip, limit);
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

		public override async void RequestMoreData(int position)
		{
			if (!_swipe_layout.Refreshing)
				await LoadItems(false, true, position + 1);
		}

		public override async Task OnLikeRequested(object sender, ItemListEventArgs e)
		{
			var prevValue = e.Item.HasMyVote;
			// Changed only when the server confirms the vote.
			if (await ServiceClient.VoteTrack(e.Item.Id, !prevValue) != null)
			{
				e.Item.Votes += !prevValue ? 1 : -1;
				e.Item.HasMyVote = !prevValue;
			}
		}

		/// <summary>
		/// Opens a new, empty track of this type in the editor.
		/// </summary>
		public async void OpenEditor()
		{
			await Workspace.RunCommand(new OpenTrackCommand(null, SubForm.None, true, null, null, true, Type, false, null, 14), (Android.Content.Context)Activity, true);
		}

		public override async void ListOnItemClick(object sender, ItemListEventArgs e)
		{
			await DataStorageManager.OpenTrack(e.Item, Type, Activity, 14, null);
		}
	}
}
