/*
 * Shows a user avatar as a rounded bitmap with a crown or seasonal hat badge at the top right, and
 * loads the picture from a URL. Setting AvatarUrl first shows a cached placeholder, then starts
 * DownloadAvatar. That call goes through DownloadWithCache to the memory cache or the shared image
 * downloader and hands the result to SetImage. A static per-URL queue lets views whose request was
 * refused as already scheduled be refreshed when another view finishes that URL. In table mode the
 * row is captured before downloading, so a reused view does not show another row's picture.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Zendelix.Engine;
using Zendelix.Graphics;
using Zendelix.Helpers;
using Zendelix.Services;

namespace Zendelix.Views
{
    public class AvatarView : RelativeLayout
    {
        /// <summary>
        /// Image view that paints BitmapImage itself, clipped to a rounded rectangle with 5 px
        /// corners and stretched to the view's full size.
        /// </summary>
        public class AvatarImageView : ImageView
        {
            public Bitmap BitmapImage { get; set; }

            public AvatarImageView(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
            {
                Init();
            }

            public AvatarImageView(Context context) : base(context)
            {
                Init();
            }

            public AvatarImageView(Context context, IAttributeSet atr) : base(context, atr)
            {
                Init(atr);
            }

            public AvatarImageView(Context context, IAttributeSet atr, int defStyle) : base(context, atr, defStyle)
            {
                Init(atr);
            }

            void Init(IAttributeSet atr = null)
            {
            }

            protected override void OnDraw(Canvas canvas)
            {
                base.OnDraw(canvas);

                // Skips drawing when the bitmap's Java peer is gone.
                if (BitmapImage != null && BitmapImage.Handle != IntPtr.Zero)
                {
                    using (var paint = new Android.Graphics.Paint())
                    {
                        paint.Color = Android.Graphics.Color.White;

                        Path p = new Path();
                        p.AddRoundRect(new RectF(0, 0, Width, Height), 5f, 5f, Path.Direction.Cw);
                        canvas.ClipPath(p);

                        canvas.DrawBitmap(BitmapImage,
                                          new Rect(0, 0, BitmapImage.Width, BitmapImage.Height),
                                          new Rect(0, 0, Width, Height),
                                          paint);
                    }
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Only drops the reference; the bitmap is not disposed here, since it comes
                    // from the shared memory cache.
                    BitmapImage = null;
                }

                base.Dispose(disposing);
            }
        }

        public delegate void AvatarClickEventHandler(object sender, int position);

        public event AvatarClickEventHandler AvatarClicked;

        /// <summary>
        /// Row this view currently shows in a list, -1 when unset. It is passed to AvatarClicked
        /// and compared after a download to detect reuse.
        /// </summary>
        private int _actualRowForTableView = -1;
        public int ActualRowForTableView
        {
            get
            {
                return _actualRowForTableView;
            }
            set
            {
                _actualRowForTableView = value;
            }
        }

        public float ManualCornerRadius { get; set; }
        public float EmptyAvatarSize { get; set; }
        public bool IsPro { get; set; }
        public bool InLoginMenu { get; set; }
        public bool HasUser { get; set; }
        public string Login { get; set; }


        /// <summary>
        /// Shared by all avatar views: maps a URL to the views waiting on that URL's in-flight
        /// download. Entries are weak, so a waiting view can still be collected.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ConcurrentStack<WeakReference<AvatarView>>> updateQueue = new ConcurrentDictionary<string, ConcurrentStack<WeakReference<AvatarView>>>();

        /// <summary>
        /// Source for this view's latest download; it is cancelled when a newer download starts or
        /// the view is disposed.
        /// </summary>
        private CancellationTokenSource _cancellationToken;

        private AvatarImageView _avatar;
        private ImageView _crown;
        private string _avatarUrl;
        private readonly ImageDownloader _imageDownloader;
        private readonly bool _inTableView;
        private bool _forceDownload;

        private bool _isChristmasOrNewYear;

        public AvatarView(Context context) : base(context)
        {
            _imageDownloader = Container.Instance.Resolve<ImageDownloader>();

            Init();
        }

        public AvatarView(Context context, IAttributeSet atr) : base(context, atr)
        {
            using (TypedArray a = context.Theme.ObtainStyledAttributes(atr, Resource.Styleable.AvatarView, 0, 0))
            {
                // Index 0 of the AvatarView styleable is read as the table-view flag, which
                // switches DownloadAvatar to its row-checking path.
                _inTableView = a.GetBoolean(0, false);
            }

            _imageDownloader = Container.Instance.Resolve<ImageDownloader>();

            Init();
        }

        public AvatarView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {

            Init();
        }

        void Init()
        {
            // Decided once per view: when the month is 12 or 1, the badge is a hat instead of a
            // crown.
            _isChristmasOrNewYear = DateTime.Now.Month == 12 || DateTime.Now.Month == 1;

            Click += AvatarViewClick;

            _avatar = new AvatarImageView(Context);
            _avatar.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            AddView(_avatar);

            _crown = new ImageView(Context);

            // The badge keeps its own size and is pinned to the top right over the full-size
            // avatar image.
            using (var p = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent))
            {
                p.AddRule(LayoutRules.AlignTop);
                p.AddRule(LayoutRules.AlignRight);

                _crown.LayoutParameters = p;
            }


            AddView(_crown);
        }

        public void SetImageDrawable(Drawable image)
        {
            _avatar.SetImageDrawable(image);
        }

        /// <summary>
        /// The badge drawable is rebuilt after every layout pass, so its size follows the view's.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            ApplyNewCrownSize();
        }

        public void ApplyNewCrownSize()
        {
            // Nothing happens before the view has a size. The badge is half the view, or a third
            // once the larger side exceeds 25 dp. At a density where 25 dp is 50 px, a 40 px view
            // gets a 20 px badge and a 120 px view a 39.6 px one.
            if (Width > 0 && Height > 0)
            {
                float divideBy = 0.5f;

                if (Math.Max(Width, Height) > ScreenHelper.DpToPx(25))
                {
                    divideBy = 0.33f;
                }

                var realWidth = Width * divideBy;
                var realHeight = Height * divideBy;

                if (_isChristmasOrNewYear)
                {
                    // The hat is sized from the width alone, the crown from the larger of the two
                    // sides.
                    _crown.SetImageDrawable(Graphics.Elements.ChristmasHat((int)realWidth, Context));
                }
                else
                {
                    _crown.SetImageDrawable(Graphics.Elements.Crown(Math.Max(realWidth, realHeight), Android.Graphics.Color.Argb(255, 255, 215, 50)));
                }
            }
        }

        private void AvatarViewClick(object sender, EventArgs e)
        {
            if (AvatarClicked != null)
            {
                AvatarClicked(this, _actualRowForTableView);
            }
        }

        private bool IsVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Read-once flag: the getter returns the current value and resets it to false, so a forced
        /// download applies to a single read.
        /// </summary>
        public bool ForceDownload
        {
            get
            {
                var val = _forceDownload;
                _forceDownload = false;
                return val;
            }
            set
            {
                _forceDownload = value;
            }
        }

        public string AvatarUrl
        {
            get
            {
                return _avatarUrl;
            }
            set
            {
                _avatarUrl = value;

                // Placeholders are cached per size under user_ava_ plus the size, with 0 treated
                // as 25; e.g. EmptyAvatarSize 40 uses user_ava_40.
                var emptyAvatarSize = EmptyAvatarSize;

                var zeroSize = emptyAvatarSize == 0;

                var userAvaName = $"user_ava_{(zeroSize ? "25" : emptyAvatarSize.ToString())}";
                var userAvatar = CacheFactory.GetItemFromMemCache<LruBitmap>(userAvaName);

                if (userAvatar == null)
                {
                    var image = zeroSize ? Elements.User(25) : Elements.User(emptyAvatarSize);

                    try
                    {
                        userAvatar = new LruBitmap(image.DrawableToBitmap());

                        CacheFactory.AddItemToMemoryCache(userAvaName, userAvatar);
                    }
                    finally
                    {
                        // The drawable is disposed whether or not conversion and caching
                        // succeeded; only the bitmap is kept.
                        image?.Dispose();
                    }
                }

                // The placeholder shows at once and is replaced when a download completes.
                SetImage(userAvatar.Bitmap, IsPro);

                if (!String.IsNullOrEmpty(_avatarUrl))
                {
                    // Not awaited: the setter returns before the download finishes, and
                    // DownloadAvatar catches its own exceptions.
                    DownloadAvatar(_avatarUrl);
                }

            }
        }

        private async Task DownloadAvatar(String url)
        {
            try
            {
                Bitmap bm = null;

                // The row and pro flag are captured before awaiting. If the view was rebound to
                // another row meanwhile, the result is not applied.
                if (_inTableView)
                {
                    var row = ActualRowForTableView;
                    var isPro = IsPro;

                    bm = await DownloadWithCache(url, ForceDownload);

                    if (bm != null && Parent != null && Parent.Handle != IntPtr.Zero && row == ActualRowForTableView)
                    {
                        SetImage(bm, isPro);
                    }
                }
                else
                {
                    bm = await DownloadWithCache(url, ForceDownload);

                    // Applied only while the parent is alive and, in the login menu, only when a
                    // user is present.
                    if (bm != null && Parent != null && Parent.Handle != IntPtr.Zero && (!InLoginMenu || HasUser))
                    {
                        SetImage(bm, IsPro);
                    }
                }

                if (bm == null) return;

                // Refreshes views queued on this URL. Each live view whose AvatarUrl is still this
                // URL gets it reassigned, which reruns the setter and can now hit the memory
                // cache. The entry is removed afterwards.
                if (updateQueue.TryGetValue(url, out var value))
                {
                    while (value.Count > 0)
                    {
                        if (value.TryPop(out var existingWeakReference) && existingWeakReference.TryGetTarget(out var existingAvatarView))
                        {
                            if (existingAvatarView.Handle != IntPtr.Zero && existingAvatarView.AvatarUrl == url)
                            {
                                existingAvatarView.AvatarUrl = url;
                            }
                        }
                    }

                    updateQueue.TryRemove(url, out _);
                }
            }
            catch (WebException e)
            {
                Logger.Error($"DownloadAvatar, WebException: {url} {Login}", e);
            }
            catch (ImageAlreadyScheduledException)
            {
                ConcurrentStack<WeakReference<AvatarView>> value;
                // Get-or-add loop: if another thread adds the stack first, TryAdd fails and the
                // next TryGetValue picks up that stack.
                while (!updateQueue.TryGetValue(url, out value))
                {
                    value = new ConcurrentStack<WeakReference<AvatarView>>();
                    if (updateQueue.TryAdd(url, value))
                    {
                        break;
                    }
                }

                value.Push(new WeakReference<AvatarView>(this));
            }
            catch (Exception e)
            {
                Logger.Error($"DownloadAvatar Exception {Login}", e);
            }
        }

        async Task<Bitmap> DownloadWithCache(string url, bool forceDownload)
        {
            LruBitmap lb = null;
            // Forcing skips the cache lookup and always downloads.
            if (!forceDownload) {
                lb = CacheFactory.GetItemFromMemCache<LruBitmap> (url);
            }
            if (lb == null) {
                try {
                    
                    // A pending download for this view is cancelled before a new one starts; each
                    // download gets a new source.
                    if (_cancellationToken != null) {
                        try {
                            _cancellationToken.Cancel ();
                        } catch (ObjectDisposedException) {
                        }
                    }
                    // A new source per download, kept in the field so the next call or Dispose can
                    // cancel it.
                    _cancellationToken = new CancellationTokenSource();

                    var imageBitmap = await _imageDownloader.GetImageAsync (new Uri (url), ForceDownload,
                                          () => {
                                              return ((_avatar != null) && (_avatar.Handle != IntPtr.Zero)) ? Task.FromResult<object> (Android.Graphics.BitmapFactory.DecodeResource (this.Resources, Resource.Drawable.user)) : Task.FromResult<object> (null);
                }, _cancellationToken) as Bitmap;

                    if (imageBitmap != null) {
                        lb = new LruBitmap (imageBitmap);
                        CacheFactory.AddItemToMemoryCache<LruBitmap> (url, lb, forceDownload);
                    }
                } catch (WebException e) {
                    Zendelix.Services.Logger.Error ($"WebException occured when downloading image: {url} {Login}", e);
                } catch (System.Threading.Tasks.TaskCanceledException) {
                    
                }
            }

            // A cancelled or failed download, or a null result, returns null, which callers treat
            // as nothing to show.
            if (lb == null) {
                return await Task.FromResult<Bitmap> (null);
            }
            return lb.Bitmap;
        }

        void SetImage(Bitmap bm, bool isPro)
        {
            // Does nothing once this view's Java peer is gone; a bitmap whose peer is gone is
            // logged and not used.
            if (Handle == IntPtr.Zero)
            {
                return;
            }

            if (bm.Handle == IntPtr.Zero)
            {
                Logger.Error($"Object disposed for {Login} {bm}");
                return;
            }

            // Badge visibility follows the pro flag on every call, placeholder included.
            _crown.Visibility = isPro ? ViewStates.Visible : ViewStates.Gone;

            if (bm != null)
            {
                _avatar.BitmapImage = bm;
                // Invalidate makes the inner view redraw through its OnDraw with the new bitmap.
                _avatar.Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Click -= AvatarViewClick;
                AvatarClicked = null;

                if (_avatar != null)
                {
                    _avatar.Dispose();
                    _avatar = null;
                }

                if (_crown != null)
                {
                    _crown.Dispose();
                    _crown = null;
                }

                // Cancels a pending download; a source that is already disposed is ignored.
                if (_cancellationToken != null)
                {
                    try
                    {
                        _cancellationToken.Cancel();
                    }
                    catch (ObjectDisposedException)
                    {

                    }

                    _cancellationToken = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
