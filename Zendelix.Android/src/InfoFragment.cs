/*
 * Shows the details and comment thread of either a Song or a Track, and lets the signed-in user
 * post a new comment. OnCreateView inflates a list layout plus a header, wires events, and fills
 * the header through BindSong, which writes model fields into the views via the cross-platform
 * properties. Reload swaps the model and rebinds. LoadComments fetches comments from ServiceClient
 * and replaces the adapter's items. CommentsCount is shared by binding, loading and sending, and
 * it raises CommentsUpdated once the view exists. Dispose detaches handlers and releases every
 * cached view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Text;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;

using Zendelix.Dto;
using Zendelix.Adapters;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.Engine;
using Zendelix.Helpers;
using Zendelix.Commands;
using Zendelix.Views;

using Xamarin.Auth;

using Zendelix.Graphics;
using Android.Graphics;

namespace Zendelix
{
    /// <summary>
    /// The fragment holds at most one meaningful model: the constructors set only one of
    /// CurrentSong or CurrentTrack, and Reload always sets both, one of them to null. It also
    /// serves as the pull-to-refresh listener of the header's SwipeRefreshLayout.
    /// </summary>
    public class InfoFragment : BaseFragment, SwipeRefreshLayout.IOnRefreshListener
    {
        /// <summary>
        /// Feeds the comment rows of _commentsListView; LoadComments replaces its Items wholesale.
        /// </summary>
        CommentsListViewAdapter _commentsAdapter;

        /// <summary>
        /// The fragment's scrolling list; the header view is added as its first, non-selectable
        /// row, so the song details scroll together with the comments.
        /// </summary>
        ListView _commentsListView;

        RecyclerView _labelValueView;
        WrapContentGridLayoutManager _labelValueLayoutManager;
        LabelValueAdapter _adapterLabelValue;

        ImageView _viewsImageView;

        /// <summary>
        /// Header layout inflated on its own and attached to _commentsListView; most detail views
        /// are looked up inside it rather than in the root view.
        /// </summary>
        View headerInfo;
        Button _openInBrowserBtn;
        ImageButton _myCommentSendBtn;
        TextView _authorLabel, _timeLabel, _viewsLabel, _titleLabel, _descriptionLabel, _commentsLabel;
        EditTextEx _myCommentBox;
        AvatarView _authorAvatar, _myAvatar;
        TagsView _tagsLayout;
        /// <summary>
        /// Looked up inside the header; the Refreshing property drives its spinner.
        /// </summary>
        SwipeRefreshLayout _loadingLayout;
        /// <summary>
        /// Row holding the user's avatar, the comment input box and the send button;
        /// IsCommentLayoutHidden toggles it.
        /// </summary>
        LinearLayout _commentLayout;

        #region Cross-platform properties

        /// <summary>
        /// Set by the Song constructor or by Reload; null when a track is shown.
        /// </summary>
        public Song CurrentSong { get; private set; }

        public Track CurrentTrack { get; private set; }

        /// <summary>
        /// A song that exists but has no Id is treated as not presented, so comment loading,
        /// sending and the browser button ignore it.
        /// </summary>
        public bool IsSongPresented
        {
            get
            {
                return CurrentSong != null && CurrentSong.Id != null;
            }
        }

        public bool IsTrackPresented
        {
            get
            {
                return CurrentTrack != null && CurrentTrack.Id != null;
            }
        }

        /// <summary>
        /// True when neither model has an Id; in that case there are no comments to show or load,
        /// and pull-to-refresh is not wired.
        /// </summary>
        public bool IsNewComposition
        {
            get
            {
                return !IsSongPresented && !IsTrackPresented;
            }
        }

        long _commentsCount;
        /// <summary>
        /// Backed by the comments header label: when _commentsLabel is null, the setter stores
        /// nothing, so the count stays at its old value until the view exists.
        /// </summary>
        public long CommentsCount
        {
            get
            {
                return _commentsCount;
            }
            set
            {
                if (_commentsLabel != null)
                {
                    // The label is rewritten on every set, even when the value is unchanged, so it
                    // always matches the latest assignment.
                    _commentsLabel.Text = Resources.GetString(Resource.String.comments, value);

                    // The event fires only on a real change and only after OnCreateView has
                    // finished. For example, the first bind in OnCreateView raises the count from
                    // 0 to 7 silently, and a later Reload from 7 to 8 raises CommentsUpdated(8).
                    if (_commentsCount != value)
                    {
                        _commentsCount = value;

                        if (CommentsUpdated != null && _isViewCreated)
                        {
                            CommentsUpdated(_commentsCount);
                        }
                    }
                }
            }
        }

        public string Title
        {
            get
            {
                return (_titleLabel == null) ? string.Empty : _titleLabel.Text;
            }
            set
            {
                if (_titleLabel != null)
                    _titleLabel.Text = value;
            }
        }

        public string Description
        {
            get
            {
                return (_descriptionLabel == null) ? string.Empty : _descriptionLabel.Text;
            }
            // The getter returns the label's current text, which after the set holds the rendered
            // HTML result rather than the raw string that was assigned.
            set
            {
                if (_descriptionLabel != null)
                {
                    _descriptionLabel.Text = value;
                    // Replaces the plain text set above with spanned HTML; together with the
                    // LinkMovementMethod set in OnCreateView, links in the description can be
                    // tapped.
                    _descriptionLabel.SetText(TextHelper.GetSpannedHtmlString(value), TextView.BufferType.Spannable);
                }
            }
        }

        public string Author
        {
            get
            {
                return (_authorLabel == null) ? string.Empty : _authorLabel.Text;
            }
            set
            {
                if (_authorLabel != null)
                    _authorLabel.Text = value;
            }
        }

        public string Time
        {
            get
            {
                return (_timeLabel == null) ? string.Empty : _timeLabel.Text;
            }
            set
            {
                if (_timeLabel != null)
                    _timeLabel.Text = value;
            }
        }

        public string Views
        {
            get
            {
                return (_viewsLabel == null) ? string.Empty : _viewsLabel.Text;
            }
            set
            {
                if (_viewsLabel != null)
                    _viewsLabel.Text = value;
            }
        }

        /// <summary>
        /// Like the other view-backed properties, this reads as empty and ignores writes until
        /// OnCreateView has found the view.
        /// </summary>
        public string AuthorAvatarURL
        {
            get
            {
                return (_authorAvatar == null) ? string.Empty : _authorAvatar.AvatarUrl;
            }
            set
            {
                if (_authorAvatar != null)
                    _authorAvatar.AvatarUrl = value;
            }
        }

        public bool AuthorIsPro
        {
            get
            {
                return (_authorAvatar == null) ? false : _authorAvatar.IsPro;
            }
            set
            {
                if (_authorAvatar != null)
                    _authorAvatar.IsPro = value;
            }
        }

        public string MyAvatarURL
        {
            get
            {
                return (_myAvatar == null) ? string.Empty : _myAvatar.AvatarUrl;
            }
            set
            {
                if (_myAvatar != null)
                    _myAvatar.AvatarUrl = value;
            }
        }

        /// <summary>
        /// Reflects and drives the header's SwipeRefreshLayout spinner; false when the layout is
        /// missing.
        /// </summary>
        public bool Refreshing
        {
            get
            {
                return (_loadingLayout == null) ? false : _loadingLayout.Refreshing;
            }
            set
            {
                if (_loadingLayout != null)
                    _loadingLayout.Refreshing = value;
            }
        }
        /// <summary>
        /// Hidden means Visibility Gone; when the row is missing the getter reports false, which
        /// means "shown", and the setter does nothing.
        /// </summary>
        public bool IsCommentLayoutHidden
        {
            get
            {
                return (_commentLayout == null) ? false : _commentLayout.Visibility == ViewStates.Gone;
            }
            set
            {
                if (_commentLayout != null)
                {
                    if (value == true)
                        _commentLayout.Visibility = ViewStates.Gone;
                    else
                        _commentLayout.Visibility = ViewStates.Visible;
                }
            }
        }

        #endregion

        /// <summary>
        /// Only the model is stored here; no view work happens until OnCreateView.
        /// </summary>
        public InfoFragment(Song song)
            : base()
        {
            CurrentSong = song;
        }

        public InfoFragment(Track track)
            : base()
        {
            CurrentTrack = track;
        }

        /// <summary>
        /// The constructor Xamarin.Android uses when it wraps an existing Java instance; it leaves
        /// both models null.
        /// </summary>
        public InfoFragment(IntPtr javaReference, JniHandleOwnership transfer)
           : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Set at the end of OnCreateView; it gates Reload and CommentsUpdated, so model changes
        /// made before the views exist are ignored.
        /// </summary>
        bool _isViewCreated = false;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Both layouts are inflated with a null parent, so their own layout parameters are
            // resolved only after they are attached to a parent.
            View v = inflater.Inflate(Resource.Layout.InfoFragment, null);
            headerInfo = inflater.Inflate(Resource.Layout.InfoFragmentHeader, null);

            _commentsListView = v.FindViewById<ListView>(Resource.Id.commentsListView);
            _openInBrowserBtn = headerInfo.FindViewById<Button>(Resource.Id.openInBrowserBtn);
            _viewsImageView = headerInfo.FindViewById<ImageView>(Resource.Id.viewsImageView);
            _labelValueView = headerInfo.FindViewById<RecyclerView>(Resource.Id.songInfoLayout);
            _commentLayout = v.FindViewById<LinearLayout>(Resource.Id.myCommentLayout);

            _authorLabel = headerInfo.FindViewById<TextView>(Resource.Id.authorLabel);
            _timeLabel = headerInfo.FindViewById<TextView>(Resource.Id.timeLabel);
            _viewsLabel = headerInfo.FindViewById<TextView>(Resource.Id.viewsLabel);
            _tagsLayout = headerInfo.FindViewById<TagsView>(Resource.Id.tagsLayout);

            _authorAvatar = headerInfo.FindViewById<AvatarView>(Resource.Id.authorAvatar);
            _authorAvatar.AvatarClicked += AuthorAvatarClick;

            _titleLabel = headerInfo.FindViewById<TextView>(Resource.Id.titleLabel);
            _descriptionLabel = headerInfo.FindViewById<TextView>(Resource.Id.descriptionLabel);
            _descriptionLabel.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            _commentsLabel = headerInfo.FindViewById<TextView>(Resource.Id.commentsLabel);
            _loadingLayout = headerInfo.FindViewById<SwipeRefreshLayout>(Resource.Id.loadingLayout);
            // A new composition has nothing to refresh, so pull-to-refresh stays without a
            // listener in that case.
            if (!IsNewComposition)
                _loadingLayout.SetOnRefreshListener(this);

            _myAvatar = _commentLayout.FindViewById<AvatarView>(Resource.Id.myAvatar);
            _myCommentBox = _commentLayout.FindViewById<EditTextEx>(Resource.Id.myCommentBox);
            _myCommentSendBtn = _commentLayout.FindViewById<ImageButton>(Resource.Id.myCommentSendBtn);

            // The two avatars use different empty-state sizes from resources, but both get the
            // same corner radius of 3.
            _authorAvatar.EmptyAvatarSize = v.Resources.GetDimension(Resource.Dimension.avatar_empty_size);
            _authorAvatar.ManualCornerRadius = 3;
            _myAvatar.EmptyAvatarSize = v.Resources.GetDimension(Resource.Dimension.comment_empty_avatar_size);
            _myAvatar.ManualCornerRadius = 3;

            _commentsAdapter = new CommentsListViewAdapter(Activity);
            // The header has to be added before the adapter is assigned; the final false makes the
            // header row non-selectable.
            _commentsListView.AddHeaderView(headerInfo, null, false);
            _commentsListView.Adapter = _commentsAdapter;

            // The renderer lives only inside the using block; it is disposed as soon as the fill
            // and stroke colors are set on the send button.
            using (var vBack = new BackgroundRenderer<ImageButton>(_myCommentSendBtn))
            {
                vBack.BackgroundColor = Resources.GetColor(Resource.Color.red_Light);
                vBack.BoundsStrokeColor = Resources.GetColor(Resource.Color.red_Semi);
            }

            using (var vBack = new BackgroundRenderer<Button>(_openInBrowserBtn))
            {
                vBack.BackgroundColor = Resources.GetColor(Resource.Color.red_UltraLight);
                vBack.BoundsStrokeColor = Resources.GetColor(Resource.Color.red_MoreLight);
            }
            
            _myCommentSendBtn.SetImageDrawable(Graphics.Elements.Comments(Resources.GetDimension(Resource.Dimension.comment_icon_size)));
            _myCommentSendBtn.Click += SendCommentClicked;

            _openInBrowserBtn.Click += OpenInBrowserClicked;
            // The browser button is only useful when there is an Id to build a song or track link
            // from; it is hidden for a new composition.
            _openInBrowserBtn.Visibility = (IsSongPresented || IsTrackPresented) ? ViewStates.Visible : ViewStates.Gone;
            _commentsLabel.Visibility = (IsNewComposition) ? ViewStates.Gone : ViewStates.Visible;

            var eyeSize = Resources.GetDimension(Resource.Dimension.song_eye_size);
            _openInBrowserBtn.SetCompoundDrawablesWithIntrinsicBounds(Graphics.Elements.Globe(eyeSize, Color.Black), null, null, null);
            _viewsImageView.SetImageDrawable(Graphics.Elements.EyeOpen(eyeSize, Color.Black));

            // The user's own avatar comes from the resolved Profile; a null picture becomes an
            // empty string.
            MyAvatarURL = this.Resolve<Profile>().Picture ?? string.Empty;

            List<LabelValueItem> labels = new List<LabelValueItem>();
            // BindSong fills the header views and appends label/value rows. It runs before
            // _isViewCreated is set, so the comment count set here does not raise CommentsUpdated.
            BindSong(ref labels);

            _adapterLabelValue = new LabelValueAdapter(labels.ToArray());
            // The number of grid columns comes from an integer resource, so it can vary by device
            // configuration.
            _labelValueLayoutManager = new WrapContentGridLayoutManager(Activity, v.Resources.GetInteger(Resource.Integer.song_intro_label_value_column_count));
            _labelValueView.SetLayoutManager(_labelValueLayoutManager);
            _labelValueView.SetAdapter(_adapterLabelValue);
            _labelValueView.HasFixedSize = true;

            // From here on, Reload is accepted and CommentsCount changes reach subscribers.
            _isViewCreated = true;

            return v;
        }

        /// <summary>
        /// Opens the creator's profile for whichever model is presented; nothing happens when there
        /// is no creator or its Id is null or empty.
        /// </summary>
        private async void AuthorAvatarClick(object sender, int pos)
        {
            string userId = null;

            // The song is checked first, but at most one model is set, so the order only matters
            // for ordering clarity.
            if (IsSongPresented && CurrentSong.CreatedBy != null)
            {
                userId = CurrentSong.CreatedBy.Id;
            }
            else if (IsTrackPresented && CurrentTrack.CreatedBy != null)
            {
                userId = CurrentTrack.CreatedBy.Id;
            }

            if (!string.IsNullOrEmpty(userId))
            {
                await Workspace.RunCommand(new OpenUserProfileCommand(userId, null, false, false), Activity, true);
            }
        }

        /// <summary>
        /// Copies model fields into the header through the properties above and collects the
        /// label/value rows. Only the song branch adds rows; for a track the list stays empty. When
        /// neither model is set, nothing is touched.
        /// </summary>
        private void BindSong(ref List<LabelValueItem> labelList)
        {
            if (CurrentSong != null)
            {
                if (CurrentSong.CreatedBy != null)
                {
                    this.Author = CurrentSong.CreatedBy.Username;
                    this.AuthorIsPro = CurrentSong.CreatedBy.HasPro;
                    this.AuthorAvatarURL = CurrentSong.CreatedBy.Picture;
                }
                else
                {
                    // With no creator, the header shows a placeholder name, the non-pro state and
                    // an empty avatar URL.
                    this.Author = "...";
                    this.AuthorIsPro = false;
                    this.AuthorAvatarURL = string.Empty;
                }

                // The creation time is converted to local time before being formatted relative to
                // now.
                this.Time = Services.Container.Instance.Resolve<DataFormatter>().FromNow(CurrentSong.CreatedAt.ToLocalTime());
                this.Views = CurrentSong.Views.FormatNumber();
                this.Title = CurrentSong.Name;
                // A null or empty description becomes an empty string before it reaches the HTML
                // conversion in the Description setter; any other description is trimmed.
                this.Description = string.IsNullOrEmpty(CurrentSong.Description) ? string.Empty : CurrentSong.Description.Trim();
                // Assigning the model's count here resets the displayed count to the server value,
                // even if it is lower than the count shown before.
                this.CommentsCount = CurrentSong.Comments;
                this._tagsLayout.InitTags(CurrentSong.Tags);

                // A row is added only for non-empty fields, so a song with just an artist and a
                // year yields two rows in that order.
                if (!string.IsNullOrEmpty(CurrentSong.Album))
                    labelList.Add(new LabelValueItem(GetString(Resource.String.info_album_label), CurrentSong.Album));
                if (!string.IsNullOrEmpty(CurrentSong.Artist))
                    labelList.Add(new LabelValueItem(GetString(Resource.String.info_artist_label), CurrentSong.Artist));
                if (!string.IsNullOrEmpty(CurrentSong.Style))
                    labelList.Add(new LabelValueItem(GetString(Resource.String.info_style_label), CurrentSong.Style));
                if (!string.IsNullOrEmpty(CurrentSong.Copyright))
                    labelList.Add(new LabelValueItem(GetString(Resource.String.info_copyright_label), CurrentSong.Copyright));
                if (!string.IsNullOrEmpty(CurrentSong.Year))
                    labelList.Add(new LabelValueItem(GetString(Resource.String.info_year_label), CurrentSong.Year));
            }
            else if (CurrentTrack != null)
            {
                if (CurrentTrack.CreatedBy != null)
                {
                    this.Author = CurrentTrack.CreatedBy.Username;
                    this.AuthorIsPro = CurrentTrack.CreatedBy.HasPro;
                    this.AuthorAvatarURL = CurrentTrack.CreatedBy.Picture;
                }
                else
                {
                    this.Author = "...";
                    this.AuthorIsPro = false;
                    this.AuthorAvatarURL = string.Empty;
                }

                this.Time = Services.Container.Instance.Resolve<DataFormatter>().FromNow(CurrentTrack.CreatedAt.ToLocalTime());
                this.Views = CurrentTrack.Views.FormatNumber();
                this.Title = CurrentTrack.Name;
                this.Description = string.IsNullOrEmpty(CurrentTrack.Description) ? string.Empty : CurrentTrack.Description.Trim();
                this.CommentsCount = CurrentTrack.Comments;
                this._tagsLayout.InitTags(CurrentTrack.Tags);
            }
        }

        /// <summary>
        /// Shows a track in place of the current model; the song is cleared.
        /// </summary>
        public void Reload(Track track)
        {
            Reload(null, track);
        }
        public void Reload(Song song)
        {
            Reload(song, null);
        }
        /// <summary>
        /// Called through the public overloads. Before OnCreateView completes, the call is dropped
        /// entirely and the new model is not stored.
        /// </summary>
        private void Reload(Song song, Track track)
        {
            if (_isViewCreated)
            {
                CurrentSong = song;
                CurrentTrack = track;

                // Visibility has to be recomputed because the new model may have a different Id
                // state than the old one.
                _openInBrowserBtn.Visibility = (IsSongPresented || IsTrackPresented) ? ViewStates.Visible : ViewStates.Gone;
                _commentsLabel.Visibility = (IsNewComposition) ? ViewStates.Gone : ViewStates.Visible;

                List<LabelValueItem> labels = new List<LabelValueItem>();
                BindSong(ref labels);

                ((_labelValueView.GetAdapter() as LabelValueAdapter)).Items = labels.ToArray();

                // Comments for the new model are loaded without showing the spinner; the old rows
                // remain until the request completes.
                LoadComments(false);
            }
        }

        /// <summary>
        /// Asks ServiceClient to build the web link from the model's Url; without an Id or a Url
        /// the click does nothing.
        /// </summary>
        private void OpenInBrowserClicked(object sender, EventArgs e)
        {
            if (IsSongPresented && !string.IsNullOrEmpty(CurrentSong.Url))
            {
                OpenUrl(Services.Container.Instance.Resolve<ServiceClient>().SongUrl(CurrentSong.Url, true));
            }
            else if (IsTrackPresented && !string.IsNullOrEmpty(CurrentTrack.Url))
            {
                OpenUrl(Services.Container.Instance.Resolve<ServiceClient>().TrackUrl(CurrentTrack.Url, true));
            }
        }

        /// <summary>
        /// The post goes ahead only when Workspace confirms a user id and the input box has
        /// non-blank text, and then only if the chosen model has an Id.
        /// </summary>
        private async void SendCommentClicked(object sender, EventArgs e)
        {
            if (this.Resolve<Workspace>().EnsureUserId(false) && !string.IsNullOrWhiteSpace(_myCommentBox.Text))
            {
                if (CurrentSong != null || CurrentTrack != null)
                {
                    string id = null;

                    // Unlike SendComment, this uses the song whenever it is non-null, even if its
                    // Id is null; in that case id stays null and nothing is posted.
                    if (CurrentSong != null)
                    {
                        id = CurrentSong.Id;
                    }
                    else if (CurrentTrack != null)
                    {
                        id = CurrentTrack.Id;
                    }

                    if (id != null)
                    {
                        // The spinner stays up for the whole request and is cleared after it,
                        // whether or not the post succeeded.
                        this.Refreshing = true;

                        var comment = await SendComment(id, _myCommentBox.Text);

                        // Dispose nulls the views, so after the await they are only touched when
                        // _isDisposed is false.
                        if (!_isDisposed)
                        {
                            // A null result leaves the typed text in the box; on success the box
                            // is cleared and the list reloaded.
                            if (comment != null)
                            {
                                _myCommentBox.Text = string.Empty;
                                this.LoadComments(false);
                                // LoadComments is async void and is still running here, so the
                                // local increment happens first. For example, 4 becomes 5 and
                                // raises CommentsUpdated(5); the reload's own check later raises
                                // the count only if the model reports more.
                                this.CommentsCount++;
                            }

                            this.Refreshing = false;
                        }
                    }
                }
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Picks the song or track endpoint based on which model is non-null; the caller supplies
        /// the matching Id.
        /// </summary>
        private System.Threading.Tasks.Task<List<CommentDto>> GetComments(string id)
        {
            if (CurrentSong != null)
                return this.Resolve<ServiceClient>().GetSongComments(id);
            else if (CurrentTrack != null)
                return this.Resolve<ServiceClient>().GetTrackComments(id);
            else
                return null;
        }

        /// <summary>
        /// Reloads the whole comment list for the presented model. With withRefreshing set, the
        /// spinner is shown during the request and cleared afterwards.
        /// </summary>
        public async void LoadComments(bool withRefreshing = false)
        {
            if (!IsNewComposition)
            {
                if (withRefreshing == true)
                    this.Refreshing = true;

                List<CommentDto> comments = null;

                if (IsSongPresented)
                {
                    // The count is only raised from the model, never lowered. For example, if the
                    // label shows 5 after a local post and the song reports 3, it stays at 5.
                    if (CurrentSong.Comments > this.CommentsCount)
                        this.CommentsCount = CurrentSong.Comments;

                    comments = await GetComments(CurrentSong.Id);
                }
                else if (IsTrackPresented)
                {
                    if (CurrentTrack.Comments > this.CommentsCount)
                        this.CommentsCount = CurrentTrack.Comments;

                    comments = await GetComments(CurrentTrack.Id);
                }

                // Dispose nulls and disposes the adapter while the request may still be pending,
                // so results are applied only if the fragment is still live and the adapter still
                // has a Java handle.
                if (!_isDisposed && _commentsAdapter != null && _commentsAdapter.Handle != IntPtr.Zero)
                {
                    List<CommentItem> commentList = new List<CommentItem>();
                    // A null result still clears the list, because an empty item list is assigned
                    // below.
                    if (comments != null)
                    {
                        // Convert from CommentDto to CommentItem for the adapter
                        foreach (var comment in comments)
                        {
                            // Each row takes the author's name, picture and user object, the
                            // relative local time, and the trimmed text.
                            commentList.Add(new CommentItem
                            {
                                User = comment.CreatedBy,
                                NameLabel = comment.CreatedBy.Username,
                                AvatarURL = comment.CreatedBy.Picture,
                                TimeLabel = Services.Container.Instance.Resolve<DataFormatter>().FromNow(comment.CreatedAt.ToLocalTime()),
                                CommentLabel = comment.Text.Trim(),
                            });
                        }
                    }

                    // Items are replaced rather than merged, so the list matches the server
                    // response exactly.
                    _commentsAdapter.Items = commentList;
                    _commentsAdapter.NotifyDataSetChanged();

                    if (withRefreshing == true)
                        this.Refreshing = false;
                }
            }
        }

        /// <summary>
        /// Returns the song or track post task according to which model has an Id, or null when
        /// neither does; SendCommentClicked only calls it after finding an Id.
        /// </summary>
        private System.Threading.Tasks.Task<CommentDto> SendComment(string id, string text)
        {
            if (IsSongPresented)
            {
                return this.Resolve<ServiceClient>().SendSongComment(id, text);
            }
            else if (IsTrackPresented)
            {
                return this.Resolve<ServiceClient>().SendTrackComment(id, text);
            }

            return null;
        }

        /// <summary>
        /// The spinner is cleared immediately instead of waiting for the load, because
        /// LoadComments(false) does not manage it.
        /// </summary>
        public void OnRefresh()
        {
            LoadComments(false);
            this.Refreshing = false;
        }

        #region IDisposable implementation

        /// <summary>
        /// Receives the new comment count each time CommentsCount changes after the view is
        /// created; Dispose clears all subscribers.
        /// </summary>
        public event CommentsUpdatedHandler CommentsUpdated;
        public delegate void CommentsUpdatedHandler(long count);

        /// <summary>
        /// When disposing, the subscribers, listeners and click handlers are detached and each
        /// cached view, adapter and layout manager is disposed and set to null, so later async
        /// continuations see null fields.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CommentsUpdated = null;

                // The header is removed and the adapter detached before the list is disposed, so
                // the list never refers to a released header or adapter.
                if (_commentsListView != null)
                {
                    if (headerInfo != null)
                        _commentsListView.RemoveHeaderView(headerInfo);

                    _commentsListView.Adapter = null;
                    _commentsListView.Dispose();
                    _commentsListView = null;
                }

                if (headerInfo != null)
                {
                    headerInfo.Dispose();
                    headerInfo = null;
                }

                // The refresh listener is cleared first, so the layout no longer refers back to
                // this fragment.
                if (_loadingLayout != null)
                {
                    _loadingLayout.SetOnRefreshListener(null);
                    _loadingLayout.Dispose();
                    _loadingLayout = null;
                }

                if (_commentLayout != null)
                {
                    _commentLayout.Dispose();
                    _commentLayout = null;
                }

                if (_commentsAdapter != null)
                {
                    _commentsAdapter.Dispose();
                    _commentsAdapter = null;
                }

                // The adapter and layout manager are detached from the RecyclerView before it and
                // they are disposed separately below.
                if (_labelValueView != null)
                {
                    _labelValueView.SetAdapter(null);
                    _labelValueView.SetLayoutManager(null);
                    _labelValueView.Dispose();
                    _labelValueView = null;
                }

                if (_labelValueLayoutManager != null)
                {
                    _labelValueLayoutManager.Dispose();
                    _labelValueLayoutManager = null;
                }

                if (_viewsImageView != null)
                {
                    _viewsImageView.Dispose();
                    _viewsImageView = null;
                }

                if (_myCommentBox != null)
                {
                    _myCommentBox.Dispose();
                    _myCommentBox = null;
                }

                // The click handlers are removed so the disposed buttons no longer refer back to
                // this fragment.
                if (_myCommentSendBtn != null)
                {
                    _myCommentSendBtn.Click -= SendCommentClicked;
                    _myCommentSendBtn.Dispose();
                    _myCommentSendBtn = null;
                }

                if (_openInBrowserBtn != null)
                {
                    _openInBrowserBtn.Click -= OpenInBrowserClicked;
                    _openInBrowserBtn.Dispose();
                    _openInBrowserBtn = null;
                }

                if (_adapterLabelValue != null)
                {
                    _adapterLabelValue.Dispose();
                    _adapterLabelValue = null;
                }

                if (_authorLabel != null)
                {
                    _authorLabel.Dispose();
                    _authorLabel = null;
                }

                if (_timeLabel != null)
                {
                    _timeLabel.Dispose();
                    _timeLabel = null;
                }

                if (_viewsLabel != null)
                {
                    _viewsLabel.Dispose();
                    _viewsLabel = null;
                }

                if (_titleLabel != null)
                {
                    _titleLabel.Dispose();
                    _titleLabel = null;
                }

                if (_descriptionLabel != null)
                {
                    _descriptionLabel.Dispose();
                    _descriptionLabel = null;
                }

                if (_commentsLabel != null)
                {
                    _commentsLabel.Dispose();
                    _commentsLabel = null;
                }

                if (_authorAvatar != null)
                {
                    _authorAvatar.Dispose();
                    _authorAvatar = null;
                }

                if (_myAvatar != null)
                {
                    _myAvatar.Dispose();
                    _myAvatar = null;
                }

                if (_tagsLayout != null)
                {
                    _tagsLayout.Dispose();
                    _tagsLayout = null;
                }
            }

            // The base Dispose runs last, after all fields have been released.
            base.Dispose(disposing); 
        }

        #endregion
    }
}
