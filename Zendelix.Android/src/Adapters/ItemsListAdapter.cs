/*
 * Binds a RecyclerView of songs and tracks, with ad cells mixed in, for a swipe list fragment that
 * it holds only weakly. OnCreateViewHolder builds either an ad cell or a TracksListAdapterWrapper
 * whose buttons get the adapter's handlers, storing the wrapper in each button's Tag;
 * OnBindViewHolder then fills that holder for a position. Handlers read the Tag back to find the
 * row's current AdapterPosition and item, then run a workspace command or call into the fragment.
 * Preview state is shared through playingItemId and playingItemLocalId, which decide which row
 * shows a stop icon.
 */
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zendelix.Commands;
using Zendelix.Dto;
using Zendelix.Engine;
using Zendelix.Enums;
using Zendelix.Fragments;
using Zendelix.Graphics;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.UI;
using Zendelix.Views;
using System;
using System.Linq;

namespace Zendelix.Adapters
{
    /// <summary>
    /// Holds the views of one item row plus the item's id and local id; it is also the Tag of every
    /// clickable view in the row.
    /// </summary>
    internal class TracksListAdapterWrapper : Android.Support.V7.Widget.RecyclerView.ViewHolder, IPreviewPlayable
    {
        public string Id { get; set; }
        public int? LocalId { get; set; }

        public TextView Name { get; set; }
        public TextView Description { get; set; }
        public TagsView TagsLayout { get; set; }
        public LinearLayout ItemInfoContainer { get; set; }
        public InstrumentsView InstrumentsLayout { get; set; }
        public TextView CreatedAt { get; set; }
        public TextView CreatedBy { get; set; }
        public AvatarView Avatar { get; set; }

        public LinearLayout PreviewContainer { get; set; }
        public CircleButton PlayPreview { get; set; }
        public CircleButton Select { get; set; }
        public ImageButton Like { get; set; }
        public ImageButton Remix { get; set; }
        public ImageButton Share { get; set; }
        public ImageButton MoreActions { get; set; }

        public TextView Likes { get; set; }
        public TextView Remixes { get; set; }
        public TextView Comments { get; set; }
        public LinearLayout AvatarContainer { get; set; }

        /// <summary>
        /// Each view is looked up once here, so binding a recycled row needs no further
        /// FindViewById calls.
        /// </summary>
        public TracksListAdapterWrapper(View view) : base(view)
        {
            Name = view.FindViewById<TextView>(Resource.Id.Name);
            Description = view.FindViewById<TextView>(Resource.Id.Description);
            Likes = view.FindViewById<TextView>(Resource.Id.Likes);
            Remixes = view.FindViewById<TextView>(Resource.Id.Remixes);
            Comments = view.FindViewById<TextView>(Resource.Id.Comments);
            TagsLayout = view.FindViewById<TagsView>(Resource.Id.TagsLayout);
            InstrumentsLayout = view.FindViewById<InstrumentsView>(Resource.Id.InstrumentsLayout);
            CreatedAt = view.FindViewById<TextView>(Resource.Id.CreatedAt);
            CreatedBy = view.FindViewById<TextView>(Resource.Id.CreatedBy);
            Avatar = view.FindViewById<AvatarView>(Resource.Id.Avatar);
            PlayPreview = view.FindViewById<CircleButton>(Resource.Id.PlayPreview);
            Select = view.FindViewById<CircleButton>(Resource.Id.Select);
            Like = view.FindViewById<ImageButton>(Resource.Id.Like);
            Share = view.FindViewById<ImageButton>(Resource.Id.Share);
            MoreActions = view.FindViewById<ImageButton>(Resource.Id.MoreActions);
            ItemInfoContainer = view.FindViewById<LinearLayout>(Resource.Id.ItemInfoContainer);
            AvatarContainer = view.FindViewById<LinearLayout>(Resource.Id.AvatarContainer);
        }

        /// <summary>
        /// Disposes the Java peers of the row views and drops the references; ItemInfoContainer is
        /// only cleared, not disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Likes?.Dispose();
                Likes = null;
                Remixes?.Dispose();
                Remixes = null;
                Comments?.Dispose();
                Comments = null;
                Name.Dispose();
                Name = null;
                Description?.Dispose();
                Description = null;
                TagsLayout?.Dispose();
                TagsLayout = null;
                InstrumentsLayout?.Dispose();
                InstrumentsLayout = null;
                CreatedAt?.Dispose();
                CreatedAt = null;
                CreatedBy?.Dispose();
                CreatedBy = null;
                Avatar?.Dispose();
                Avatar = null;
                Select?.Dispose();
                Select = null;
                PlayPreview?.Dispose();
                PlayPreview = null;
                PreviewContainer?.Dispose();
                PreviewContainer = null;
                Like?.Dispose();
                Like = null;
                Share?.Dispose();
                Share = null;
                MoreActions?.Dispose();
                MoreActions = null;
                ItemInfoContainer = null;
            }
            base.Dispose(disposing);
        }
    }

    internal class ItemsListAdapter : BaseRecyclerViewAdapter<ListItemDto>, Android.Support.V7.Widget.PopupMenu.IOnMenuItemClickListener
    {
        /// <summary>
        /// Ad rows are marked by an item Id of "_AD_"; see GetItemViewType.
        /// </summary>
        private const int VIEW_TYPE_GENERAL = 0;
        private const int VIEW_TYPE_AD = 1;

        /// <summary>
        /// Pixel sizes read from dimension resources in the constructor; dataImageSize also sets
        /// the round buttons' corner radius and icon size.
        /// </summary>
        private readonly float dataImageSize = 0;
        private int actionIconSize = 0;
        private int playPreviewBorder = 0;

        private readonly EngineColor previewBackgroundColor = new EngineColor(255, 255, 255, 255);
        private readonly Color psColor = new Color(209, 88, 68);
        private readonly Color selectStrokeColor = new Color(92, 194, 118);

        /// <summary>
        /// Id and local id of the item whose preview is playing; both null means none.
        /// </summary>
        protected string playingItemId = null;
        protected int? playingItemLocalId = null;

        /// <summary>
        /// Row whose more-actions menu is open, read by OnMenuItemClick; -1 when none.
        /// </summary>
        private int selectedPosition = -1;

        /// <summary>
        /// Held weakly so the adapter does not keep the fragment alive; ListFragment returns null
        /// once it is gone or if it is not a BaseSwipeFragment.
        /// </summary>
        private WeakReference wListFragment;

        private bool _inRemixList;
        private bool _selectMode;
        private EditorUIMode _itemsType;
        private Android.Support.V7.Widget.PopupMenu _popupMenu;

        public BaseSwipeFragment ListFragment =>
            wListFragment?.Target as BaseSwipeFragment;

        /// <summary>
        /// The dimension lookups use Context, so they run after the base constructor has received
        /// the activity.
        /// </summary>
        public ItemsListAdapter(Activity context, BaseSwipeFragment listFragment,
            EditorUIMode itemsType, bool inRemixList = false, bool selectMode = false) : base(context)
        {
            wListFragment = new WeakReference(listFragment);
            _itemsType = itemsType;
            _inRemixList = inRemixList;
            _selectMode = selectMode;
            dataImageSize = Context.Resources.GetDimension(Resource.Dimension.list_item_image_size);
            playPreviewBorder = (int) Context.Resources.GetDimension(Resource.Dimension.preview_button_border);
            actionIconSize = (int) Context.Resources.GetDimension(Resource.Dimension.list_item_icon_size);
        }

        /// <summary>
        /// Used when the runtime recreates the managed peer from a Java handle; no fields are set,
        /// so sizes stay zero and the fragment reference stays null.
        /// </summary>
        public ItemsListAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            if (position < 0) 
                return;

            // Asks for the next page when the row ten from the end is bound. With 50 items that is
            // position 40; the request fires on every bind of that position until _hasNoMoreData
            // is set. It hands on the position of the last backend item among the backend items,
            // since ad cells and local items are not in the server's pages.
            if (!_hasNoMoreData && (position == ItemCount - 10))
            {
                ListFragment.RequestMoreData(Items.Count(i => i.Id != "_AD_" && i.LocalId == null) - 1);
            }

            // Ad cells are filled when they are created, so binding stops here for them.
            var item = this[position];
            if (GetItemViewType(position) == VIEW_TYPE_AD)
                return;

            // OnCreateViewHolder gives every non-ad view type a TracksListAdapterWrapper, so this
            // cast matches.
            var wrapper = holder as TracksListAdapterWrapper;
            wrapper.Id = item.Id;
            wrapper.LocalId = item.LocalId;
            wrapper.Name.Visibility = _inRemixList ? ViewStates.Gone : ViewStates.Visible;
            // The row index is kept on the avatar because AddStyleClicked reads it from there to
            // find the item.
            wrapper.Avatar.ActualRowForTableView = position;
            // The stop icon shows only when both ids match the playing item, so a recycled row
            // drops a stale stop icon.
            SetElementPlayingState(wrapper.PlayPreview, playingItemId == item.Id && playingItemLocalId == item.LocalId);
            wrapper.Name.Text = item.Name;
            wrapper.Description.Text = item.Description;
            wrapper.Description.Visibility =  string.IsNullOrWhiteSpace(item.Description) ?
                ViewStates.Gone : ViewStates.Visible;
            UpdateLikeCounter(wrapper, item);
            // Counter labels are the formatted count, a space, and the lower-cased resource
            // string.
            wrapper.Comments.Text = item.Comments.FormatNumber() + " " + Context.GetString(Resource.String.comments).ToLower();
            var dataFormatter = Container.Instance.Resolve<DataFormatter>();
            // CreatedAt is converted to local time before the relative text is made; the view
            // count follows after a middle dot.
            var date = dataFormatter.FromNow(item.CreatedAt.ToLocalTime());
            wrapper.CreatedAt.Text = date + " · " + item.Views.FormatNumber()
                 + " " + Context.GetString(Resource.String.view).ToLower();
            SetLike(wrapper, item.HasMyVote);
            wrapper.TagsLayout.InitTags(item.Tags);
            // Only songs show remix count, instruments and likes. Each branch sets all four views,
            // so a recycled row is reset either way.
            if (item is SongDto)
            {
                wrapper.Remixes.Text = item.Remixes.FormatNumber() + " " + Context.GetString(Resource.String.remixes).ToLower();
                wrapper.Remixes.Visibility = ViewStates.Visible;
                wrapper.InstrumentsLayout.InitInstruments(item.Instruments);
                wrapper.InstrumentsLayout.Visibility = ViewStates.Visible;
                wrapper.Likes.Visibility = ViewStates.Visible;
                wrapper.Like.Visibility = ViewStates.Visible;
            }
            else
            {
                wrapper.InstrumentsLayout.Visibility = ViewStates.Gone;
                wrapper.Remixes.Visibility = ViewStates.Gone;
                wrapper.Likes.Visibility = ViewStates.Gone;
                wrapper.Like.Visibility = ViewStates.Gone;
            }
            wrapper.Avatar.ManualCornerRadius = 5;
            // A missing creator shows "..." and an avatar with no picture; a creator with no
            // username also shows "...".
            if (item.CreatedBy != null)
            {
                wrapper.CreatedBy.Text = item.CreatedBy.Username == null ? "..." : item.CreatedBy.Username;
                wrapper.Avatar.IsPro = UserHelper.HasItemPro(item);
                wrapper.Avatar.Login = item.CreatedBy.Username;
                wrapper.Avatar.AvatarUrl = item.CreatedBy.Picture;
            }
            else
            {
                wrapper.CreatedBy.Text = "...";
                wrapper.Avatar.IsPro = false;
                wrapper.Avatar.AvatarUrl = null;
            }
        }

        /// <summary>
        /// Only the Id decides the type: "_AD_" gives an ad cell, anything else a general row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var item = this[position];
            if ("_AD_".Equals(item.Id))
                return VIEW_TYPE_AD;
            else
                return VIEW_TYPE_GENERAL;
        }

        private void UpdateLikeCounter(TracksListAdapterWrapper wrapper, ListItemDto item)
        {
            wrapper.Likes.Text = item.Votes.FormatNumber() + " " + Context.GetString(Resource.String.LikesLowercase);
        }

        /// <summary>
        /// Builds the ad cell, hands its inner container to AdWrapper with the activity and the ad
        /// unit id, and wraps the root in an AdListAdapterWrapper.
        /// </summary>
        private Android.Support.V7.Widget.RecyclerView.ViewHolder CreateAd(ViewGroup parent)
        {
            var root = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ad_cell, parent, false);
            var layout = root.FindViewById<ViewGroup>(Resource.Id.corsurewrapper);
            AdWrapper.Create(Context, layout, "ca-app-pub-0000000000000000/0000000000");
            
            return new AdListAdapterWrapper(root);
        }

        /// <summary>
        /// Handlers are attached once per holder here, not on each bind. Each view's Tag points
        /// back to the holder so a handler can find the row's current position.
        /// </summary>
        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == VIEW_TYPE_AD)
            {
                return CreateAd(parent);
            }

            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.new_track_cell, parent, false);
            var wrapper = new TracksListAdapterWrapper(itemView);

            // In select mode the plus button is shown and adds the row's track; otherwise it is
            // hidden.
            if (_selectMode)
            {
                // The plus icon is 55% of the item image size, and a corner radius of half that
                // size makes the button round.
                wrapper.Select.SetImageDrawable(Elements.Plus(dataImageSize * 0.55f, selectStrokeColor));
                wrapper.Select.ButtonRenderer.CornerRadius = dataImageSize / 2;
                wrapper.Select.ButtonRenderer.SetBoundsStroke(playPreviewBorder, selectStrokeColor);
                wrapper.Select.BackgroundColor = previewBackgroundColor;
                wrapper.Select.ActiveBackgroundColor = previewBackgroundColor;
                wrapper.Select.Tag = wrapper;
                wrapper.Select.ButtonClicked += AddStyleClicked;
            }
            else
            {
                wrapper.Select.Visibility = ViewStates.Gone;
            }

            // The preview button is rounded the same way, with its outline in the accent color
            // also used for the icons.
            wrapper.PlayPreview.ButtonRenderer.CornerRadius = dataImageSize / 2;
            wrapper.PlayPreview.ButtonRenderer.SetBoundsStroke(playPreviewBorder, psColor);

            wrapper.PlayPreview.BackgroundColor = previewBackgroundColor;
            wrapper.PlayPreview.ActiveBackgroundColor = previewBackgroundColor;
            wrapper.PlayPreview.Tag = wrapper;
            wrapper.PlayPreview.ButtonClicked += PlayPreviewClicked;
            wrapper.AvatarContainer.Tag = wrapper;
            wrapper.AvatarContainer.Click += AvatarInfoClicked;
            wrapper.Avatar.Tag = wrapper;
            // Removing first leaves at most one avatar handler attached to the view.
            wrapper.Avatar.Click -= AvatarInfoClicked;
            wrapper.Avatar.Click += AvatarInfoClicked;
            wrapper.ItemInfoContainer.Tag = wrapper;
            wrapper.ItemInfoContainer.Click += ItemInfoContainerClicked;
            wrapper.MoreActions.Tag = wrapper;
            wrapper.MoreActions.Click += MoreActionsClicked;
            wrapper.Like.Tag = wrapper;
            wrapper.Like.Click += LikeClicked;
            wrapper.Share.Tag = wrapper;
            wrapper.Share.Click += ShareClicked;
            wrapper.Remixes.Tag = wrapper;
            wrapper.Remixes.Click += RemixesClicked;         
            wrapper.Comments.Tag = wrapper;
            wrapper.Comments.Click += CommentsClicked;
            wrapper.Likes.Tag = wrapper;
            wrapper.Likes.Click += VotesClicked;

            wrapper.TagsLayout.Tag = wrapper;
            wrapper.TagsLayout.TagClicked += TagTapped;

            // Share and more-actions icons are drawn once per holder because they never depend on
            // the item.
            wrapper.Share.SetImageDrawable(Elements.Share(actionIconSize, psColor));
            wrapper.MoreActions.SetImageDrawable(Elements.OptionsVertical(actionIconSize, psColor));

            WrapperList.Add(wrapper);

            return wrapper;
        }

        void SetLike(TracksListAdapterWrapper wrapper, bool toggle)
        {
            if (toggle)
                wrapper.Like.SetImageDrawable(Elements.Like(actionIconSize, psColor));
            else
                wrapper.Like.SetImageDrawable(Elements.LikeEmpty(actionIconSize, psColor));
        }

        /// <summary>
        /// Runs a command for the tapped tag text, passing whether the row's item is a song.
        /// </summary>
        protected async void TagTapped(object sender, TagViewEventArgs e)
        {
            var view = sender as View;
            var tag = (TracksListAdapterWrapper) view.Tag;
            // AdapterPosition is read at click time, so the item matches the row's current place
            // even after rows above it have changed.
            var item = this[tag.AdapterPosition];
            await Workspace.RunCommand(
                new OpenTaggedItemsCommand(e.Text, item is SongDto),
                Context,
                true
            );
        }

        /// <summary>
        /// Taps are ignored for rows whose creator is unknown.
        /// </summary>
        protected async void AvatarInfoClicked(object sender, EventArgs e)
        {
            var view = sender as View;
            var tag = (TracksListAdapterWrapper) view.Tag;
            var item = this[tag.AdapterPosition];
            if (item.CreatedBy != null)
            {
                await Workspace.RunCommand(
                    new OpenUserProfileCommand(item.CreatedBy.Id),
                    Context,
                    true
                );
            }
        }

        /// <summary>
        /// Songs and other items open through different commands, both on the comments sub-form.
        /// </summary>
        async void CommentsClicked(object sender, EventArgs e)
        {
            var view = sender as View;
            var tag = (TracksListAdapterWrapper)view.Tag;
            var item = this[tag.AdapterPosition];
            if (item is SongDto)
            {
                await Workspace.RunCommand(
                    new OpenSongCommand(item.Id, SubForm.Comments, true),
                    Context,
                    true
                );
            }
            else
            {
                await Workspace.RunCommand(
                    new OpenTrackCommand(item.Id, SubForm.Comments, true),
                    Context,
                    true
                );
            }
        }

        /// <summary>
        /// Tapping the like count opens the voter list only when the item has at least one vote.
        /// </summary>
        async void VotesClicked(object sender, EventArgs e)
        {
            var tag = (TracksListAdapterWrapper)(sender as View).Tag;
            var item = this[tag.AdapterPosition];
            if (item.Votes > 0)
            {
                await Workspace.RunCommand(
                    new Commands.Songs.OpenSongVotersCommand(item.Id, item.Name),
                    Context,
                    true
                );
            }
        }

        /// <summary>
        /// The position is stored before showing the menu because OnMenuItemClick receives only the
        /// menu item. Any previous menu is disposed first, so only one is kept.
        /// </summary>
        protected void MoreActionsClicked(object sender, EventArgs e)
        {
            var tag = (TracksListAdapterWrapper) (sender as View).Tag;
            selectedPosition = tag.AdapterPosition;
            _popupMenu?.Dispose();
            _popupMenu = new Android.Support.V7.Widget.PopupMenu(Context, sender as View);
            _popupMenu.Inflate(Resource.Menu.playlist_interactions_menu);
            _popupMenu.SetOnMenuItemClickListener(this);
            _popupMenu.Show();
        }

        protected async void RemixesClicked(object sender, EventArgs e)
        {
            var view = (sender as View);
            var tag = (TracksListAdapterWrapper)(view).Tag;
            var item = this[tag.AdapterPosition];
            var listFragment = ListFragment;

            await Workspace.RunCommand(
                new Commands.Songs.OpenRemixesCommand(item.Id),
                Context,
                true
            );
        }

        protected async void ShareClicked(object sender, EventArgs e)
        {
            var view = (sender as View);
            var tag = (TracksListAdapterWrapper)(view).Tag;
            var listFragment = ListFragment;

            await Workspace.RunCommand(
                new Commands.Songs.ShareItemCommand(this[tag.AdapterPosition]),
                Context,
                true
            );
        }

        /// <summary>
        /// Flips the heart before the request. After awaiting the fragment, it redraws the heart
        /// and counter from the item's current HasMyVote and Votes, so whatever the fragment leaves
        /// in the item is what shows.
        /// </summary>
        protected async void LikeClicked(object sender, EventArgs e)
        {
            var wrapper = (TracksListAdapterWrapper)(sender as View).Tag;
            var listFragment = ListFragment;

            var item = this[wrapper.AdapterPosition];
            SetLike(wrapper, !item.HasMyVote);
            await listFragment.OnLikeRequested(sender, new ItemListEventArgs(item, wrapper.AdapterPosition));
            SetLike(wrapper, item.HasMyVote);
            UpdateLikeCounter(wrapper, item);
        }

        /// <summary>
        /// A tap on the row body goes to the fragment with the item and its current position.
        /// </summary>
        protected void ItemInfoContainerClicked(object sender, EventArgs e)
        {
            var wrapper = (TracksListAdapterWrapper)(sender as View).Tag;

            ListFragment.ListOnItemClick(sender, new ItemListEventArgs(
                this[wrapper.AdapterPosition], wrapper.AdapterPosition
            ));
        }

        /// <summary>
        /// state is the button's new selected state: true starts this row's preview, false stops
        /// it.
        /// </summary>
        protected void PlayPreviewClicked(object sender, bool state)
        {
            var wrapper = (sender as View).Tag as TracksListAdapterWrapper;
            var tracksListFragment = ListFragment as TracksListFragment;
            var item = this[wrapper.AdapterPosition];

            if (state)
            {
                // Runs before the new ids are stored, so it resets the icons only when another
                // preview was already playing.
                ResetPlayButton();
                this.playingItemId = item.Id;
                this.playingItemLocalId = item.LocalId;
                SetElementPlayingState(sender as CircleButton, state);
                // The callback passed along restores every play icon and clears the playing ids
                // when it is invoked.
                ListFragment.OnNeedPlayTrack(new NeedPlayPreviewArgs(
                    item.Id, item.LocalId, tracksListFragment?.Type, this._itemsType,
                    (o2, e2) => 
                    {
                        ResetPlayButton();
                        playingItemId = null;
                        playingItemLocalId = null;
                    }));
            }
            else
            {
                // The ids are cleared after the fragment is told to stop, so later binds show the
                // play icon.
                SetElementPlayingState(sender as CircleButton, state);
                ListFragment.OnNeedStopTrack();
                playingItemId = null;
                playingItemLocalId = null;
            }
        }

        /// <summary>
        /// Shows the stop icon while playing and the play icon otherwise, both at 55% of the item
        /// image size; IsSelected follows the same state.
        /// </summary>
        protected void SetElementPlayingState(CircleButton btn, bool state)
        {
            btn.SetImageDrawable(state ?
                Elements.Stop(dataImageSize*0.55f, psColor) :
                Elements.Play(dataImageSize*0.55f, psColor));
            btn.IsSelected = state;
        }

        /// <summary>
        /// Walks the fragment's visible child rows and sets each tagged preview button back to
        /// play; off-screen rows get the right icon from the playing ids on their next bind. Does
        /// nothing when no preview is playing, or when the fragment is gone or its Java handle is
        /// zero.
        /// </summary>
        protected void ResetPlayButton()
        {
            if (playingItemId == null && !playingItemLocalId.HasValue) 
                return;

            if (ListFragment != null && ListFragment.Handle != IntPtr.Zero)
            {
                for (var i = 0; i < ListFragment.ListView.ChildCount; i++)
                {
                    var child = ListFragment.ListView.GetChildAt(i);
                    if (child == null)
                        continue;

                    var circleButton = child.FindViewById<CircleButton>(Resource.Id.PlayPreview);

                    if (circleButton?.Tag is IPreviewPlayable)
                    {
                        SetElementPlayingState(circleButton, false);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the item from the row index stored on the avatar at bind time and loads the full
        /// track inside NavigationHelper.WithProgress. It passes the track to the fragment's
        /// OnTrackSelected only when loading returned one.
        /// </summary>
        async void AddStyleClicked(object sender, bool state)
        {
            var rowForTableView = ((sender as View).Tag as IPreviewPlayable).Avatar.ActualRowForTableView;
            var item = this[rowForTableView];
            Track fullTrack = null;
            await NavigationHelper.WithProgress(async () =>
            {
                var track = ListFragment as TracksListFragment;
                fullTrack = await DataStorageManager.GetTrack(item.Id, item.LocalId, track.Type);
            }, Context, true);
            
            if (fullTrack == null)
                return;

            ListFragment.OnTrackSelected(new TrackEventArgs(fullTrack));
        }

        /// <summary>
        /// Handles only the remove entry, and only while a row is stored. It sends that row through
        /// the fragment's item-click path, then resets the stored position to -1; other entries
        /// return false and stay unhandled.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.PlaylistRemove && selectedPosition > -1)
            {
                ListFragment.ListOnItemClick(this, new ItemListEventArgs(
                    this[selectedPosition], selectedPosition
                ));
                selectedPosition = -1;
                return true;
            }
            return false;
        }

        #region Cleanup
        /// <summary>
        /// Disposes the popup menu and leaves the rest of the cleanup to the base adapter.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _popupMenu?.Dispose();
                _popupMenu = null;
            }

            base.Dispose(disposing);
        }
        #endregion
    }

    /// <summary>
    /// Pairs an item with the position it had when the event was raised.
    /// </summary>
    public class ItemListEventArgs
    {
        public ListItemDto Item { get; private set; }

        public int Position { get; private set; }

        public ItemListEventArgs(ListItemDto item, int position)
        {
            Item = item;
            Position = position;
        }
    }
}
