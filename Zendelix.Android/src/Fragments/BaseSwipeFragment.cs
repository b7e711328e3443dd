/*
 * Provides the shared base for list fragments that show items in a staggered grid inside a
 * pull-to-refresh layout, with an empty-state panel and an optional "favourites only" toggle in
 * the options menu. The view is built once in OnCreateView and handed back again on later calls,
 * so subclasses must set the empty-state icon and texts in Init, which runs before inflation.
 * Subclasses attach an adapter that implements IOnDemandDataLoad and override LoadItems to fetch
 * data, calling the base version before and after to drive the spinner and the empty panel. Track
 * play and stop requests are raised as events, and Dispose releases the views and drops all
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Zendelix.Adapters;
using Zendelix.Dto;
using Zendelix.Helpers;
using Zendelix.Enums;
using Zendelix.Engine;
using Zendelix.Services;
using Zendelix.UI;
using Zendelix.Graphics;
using Zendelix.Helper;
using Java.Lang;
using Android.Gms.Ads;

namespace Zendelix.Fragments
{
	public abstract class BaseSwipeFragment : BaseFragment, IDataRequestResponder
	{
		#region Private Fields
		protected View _view;
		protected bool _isPostViewCreated;
		protected AdView _bannerad;
		protected RecyclerView _listView;
		protected FrameLayout _admobContainer;
		protected SwipeRefreshLayout _swipe_layout;
		protected StaggeredGridLayoutManager _layoutManager;
		protected LinearLayout _noItemsContainer;

		protected bool _selectMode;
		protected bool _isMyStuff = false;
		protected bool _votedMode = false;
		protected string _itemsName;
		protected string _noItemsPattern;
		protected Drawable _noItemsIcon;
		#endregion

		/// <summary>
		/// Subclasses decide what a tap on a list item does.
		/// </summary>
		public abstract void ListOnItemClick(object sender, ItemListEventArgs e);

		#region Properties
		public string UserId { get; set; }
		public string SearchQuery { get; set; }
		public RecyclerView ListView { get { return _listView; } }
		public bool IsViewCreated { get { return _view != null; } }
		public bool IsSearchResults { get { return SearchQuery != null; } }
		#endregion

		#region Events
		public event EventHandler<TrackEventArgs> TrackSelected;
		public event EventHandler<NeedPlayPreviewArgs> NeedPlayTrack;
		public event EventHandler NeedStopTrack;
		#endregion

		/// <summary>
		/// Cleared only after the first LoadItems call has finished, so LoadItemsIfRequired loads
		/// once per fragment instance.
		/// </summary>
		bool _isFirstLoad = true;

		#region Public Methods
		public BaseSwipeFragment() : base() { }
		public virtual void TrackView()
		{
			Helper.Analytics.TrackView(GetType().FullName);
		}

		public BaseSwipeFragment(string userId, string searchQuery = null, bool isMyStuff = false) : base()
		{
			this.UserId = userId;
			this.SearchQuery = searchQuery;
			this._isMyStuff = isMyStuff;
			// Retaining the instance keeps _view alive across configuration changes, which is why
			// OnCreateView can hand the same view back.
			RetainInstance = true;
			HasOptionsMenu = true;
		}

		public BaseSwipeFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{

		}

		protected virtual void Init()
		{
			_noItemsPattern = GetString(Resource.String.no_items_pattern);
			_itemsName = GetString(Resource.String.nav_songs).ToLower();
		}

		/// <summary>
		/// Inserts one "_AD_" placeholder after every ten items unless the profile has a
		/// subscription. With 25 items, count is 2: x=0 inserts at index 10, and x=1 inserts at
		/// index 21, because the first ad has already shifted the list by one. Lists under ten
		/// items get no ads.
		/// </summary>
		protected void AddAdItems(List<ListItemDto> items)
		{
			if (Workspace.Profile.HasSubscription() || items == null)
				return;
			if (items.Count < 10)
				return;
			var count = items.Count / 10;
			for (var x = 0; x < count; x++)
				items.Insert(((x + 1) * 10) + x, new ListItemDto { Id = "_AD_" });
		}
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// On later calls the cached view is reused, and it is first detached from its old
			// parent because a view can belong to only one parent.
			if (!IsViewCreated)
			{
				TrackView();
				// Init must run before the empty-state icon and text are applied below, since it
				// fills _noItemsIcon, _noItemsPattern and _itemsName.
				Init();
				_view = inflater.Inflate(Resource.Layout.list, null);
				
				_listView = _view.FindViewById<RecyclerView>(Resource.Id.listView);
				_listView.HasFixedSize = true;

				// The column count comes from a resource integer, so it can differ by screen
				// configuration.
				var spanCount = Resources.GetInteger(Resource.Integer.grid_col_count);
				_layoutManager = new StaggeredGridLayoutManager(spanCount, StaggeredGridLayoutManager.Vertical);
				_listView.SetLayoutManager(_layoutManager);

				_noItemsContainer = _view.FindViewById<LinearLayout>(Resource.Id.no_items_container);
				var icon = _view.FindViewById<ImageView>(Resource.Id.no_items_icon);
				icon.SetImageDrawable(_noItemsIcon);
				var text = _view.FindViewById<TextView>(Resource.Id.no_items_text);
				text.Text = string.Format(_noItemsPattern, _itemsName);

				_swipe_layout = _view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_layout);
				_swipe_layout.Refresh += OnRefresh;
			} 
			else if(_view.Parent != null)
			{
				(_view.Parent as ViewGroup).RemoveView(_view);
			}

			return _view;
		}

		/// <summary>
		/// Tint for the like icon while only favourites are shown.
		/// </summary>
		static readonly EngineColor vmVotesActiveColor = new EngineColor(92, 194, 118);

		public override void OnPrepareOptionsMenu(IMenu menu)
		{
			using (var item = menu.FindItem(Resource.Id.favourite))
			{
				if (item != null)
				{
					var act = (Activity as Activities.HomeActivity);
					// The favourites toggle is hidden while the home drawer is open and on any
					// list that is not the user's own.
					if ((act != null && act.IsDrawerOpen) || !_isMyStuff)
					{
						item.SetVisible(false);
					}
					else
					{
						item.SetVisible(true);
						item.SetTitle(_votedMode ? GetString(Resource.String.show_all) : GetString(Resource.String.show_favorite));
						item.SetIcon(Zendelix.Graphics.Elements.Like(ScreenHelper.DpToPx(20), _votedMode ? vmVotesActiveColor.ToAndroidColor() : Android.Graphics.Color.White));
					}
				}
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// The toggle is ignored during a refresh. Invalidating the menu makes
			// OnPrepareOptionsMenu redraw the icon and title, and the list then reloads in the new
			// mode.
			if (item.ItemId == Resource.Id.favourite && !_swipe_layout.Refreshing)
			{
				_votedMode = !_votedMode;
				Activity.SupportInvalidateOptionsMenu();
				OnRefresh(null, EventArgs.Empty);
			}


			return base.OnOptionsItemSelected(item);
		}

		public void OnTrackSelected(TrackEventArgs e)
		{
			// Listeners receive a null sender.
			if (TrackSelected != null)
				TrackSelected(null, e);
		}

		public virtual void OnNeedPlayTrack(NeedPlayPreviewArgs e)
		{
			if (NeedPlayTrack != null)
				NeedPlayTrack(null, e);
		}

		public virtual void OnNeedStopTrack()
		{
			if (NeedStopTrack != null)
				NeedStopTrack(null, EventArgs.Empty);
		}

		public override void OnResume()
		{
			if (_bannerad != null)
				_bannerad.Resume();

			base.OnResume();
		}

		public override void OnPause()
		{
			// Leaving the screen always asks listeners and subclasses to stop playback.
			OnNeedStopTrack();

			if (_bannerad != null)
				_bannerad.Pause();

			base.OnPause();
		}

		public override void OnDestroy()
		{
			if (_bannerad != null)
				_bannerad.Destroy();

			base.OnDestroy();
		}

		/// <summary>
		/// async void because it is an event handler; the checks guard against touching the swipe
		/// layout after the fragment was torn down during the await, or before its view was made
		/// (a pager page not shown yet, refreshed by its activity).
		/// </summary>
		public async void OnRefresh(object sender, EventArgs args)
		{
			await LoadItems();
			if (_isDisposed || _swipe_layout == null)
				return;
			_swipe_layout.Refreshing = false;
		}

		/// <summary>
		/// Loads no data itself. It posts the spinner state so it is applied on the UI thread after
		/// the current pass, shows the empty panel when hasItems is false, and on a refresh from
		/// the start clears the adapter's end-of-data flag. It needs the view and adapter to exist
		/// already.
		/// </summary>
		public virtual Task LoadItems(bool isRefreshing = false, bool hasItems = true, int? skip = null, int? limit = 25)
		{
			if (_swipe_layout != null)
				_swipe_layout.Post(() =>
				{
					// Checked again because Dispose can null the field before the posted action
					// runs.
					if (_swipe_layout != null)
						_swipe_layout.Refreshing = isRefreshing;
				});
			_noItemsContainer.Visibility = hasItems ? ViewStates.Gone : ViewStates.Visible;
			if (isRefreshing && (skip == null || skip == 0))
				((IOnDemandDataLoad)_listView.GetAdapter()).HasNoMoreData = false;
			return Task.FromResult(0);
		}

		/// <summary>
		/// Called for paging; the default does nothing.
		/// </summary>
		public virtual void RequestMoreData(int position)
		{
		}

		public async Task LoadItemsIfRequired()
		{
			if (!_isFirstLoad)
				return;

			await LoadItems();

			_isFirstLoad = false;
		}

		public virtual void OnShareRequested(object sender, ItemListEventArgs e)
		{
			throw new NotImplementedException();
		}

		public virtual Task OnLikeRequested(object sender, ItemListEventArgs e)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Clearing the events stops the fragment from holding its listeners. The adapter is
		/// disposed before it is detached, and the refresh handler is removed before the layout is
		/// disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				TrackSelected = null;
				NeedPlayTrack = null;
				NeedStopTrack = null;

				if (_noItemsIcon != null)
				{
					_noItemsIcon.Dispose();
					_noItemsIcon = null;
				}

				if (_listView != null)
				{
					_listView.GetAdapter().Dispose();
					_listView.SetAdapter(null);
					_listView.Dispose();
					_listView = null;
				}
				if (_admobContainer != null)
				{
					_admobContainer.RemoveAllViews();
					_admobContainer.Dispose();
					_admobContainer = null;
				}
				if (_bannerad != null)
				{
					_bannerad.Destroy();
					_bannerad.Dispose();
					_bannerad = null;
				}
				if (_swipe_layout != null)
				{
					_swipe_layout.Refresh -= OnRefresh;
					_swipe_layout.Dispose();
					_swipe_layout = null;
				}
				if (_view != null)
				{
					_view.Dispose();
					_view = null;
				}
			}

			base.Dispose(disposing);
		}
		#endregion
	}
}
