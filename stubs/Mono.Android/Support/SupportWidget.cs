// Stand-in for the Android Support widgets: RecyclerView (its adapters make one view holder per
// item), ViewPager (pages made by its adapter), DrawerLayout, SwipeRefreshLayout, Toolbar,
// PopupMenu, SwitchCompat, the gesture detector compat, and the design library's floating action
// button and snackbar (snackbars shown are kept for the host).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    using View = Android.Views.View;
    public partial class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected RecyclerView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        Adapter _adapter;
        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();

        public LayoutManager GetLayoutManager() => _layoutManager;
        LayoutManager _layoutManager;
        public void SetLayoutManager(LayoutManager layout) { _layoutManager = layout; if (layout != null) layout.RecyclerView = this; }
        public bool HasFixedSize { get; set; }
        public void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;
        public bool NestedScrollingEnabled { get; set; }
        public void AddItemDecoration(ItemDecoration decor) { }
        public void SetItemAnimator(ItemAnimator animator) { }
        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);
        public void RemoveOnScrollListener(OnScrollListener listener) => _scrollListeners.Remove(listener);
        public void ClearOnScrollListeners() => _scrollListeners.Clear();
        public void ScrollToPosition(int position) { }
        public void SmoothScrollToPosition(int position) { }

        public Adapter GetAdapter() => _adapter;
        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null) _adapter.Attached.Remove(this);
            _adapter = adapter;
            if (_adapter != null) _adapter.Attached.Add(this);
            Rebind();
        }

        /// <summary>The holders of the items, in item order.</summary>
        public IReadOnlyList<ViewHolder> Holders => _holders;

        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < _holders.Count ? _holders[position] : null;
        public ViewHolder FindViewHolderForLayoutPosition(int position) => FindViewHolderForAdapterPosition(position);
        public ViewHolder GetChildViewHolder(View child) => _holders.FirstOrDefault(h => h.ItemView == child);
        public int GetChildAdapterPosition(View child) => _holders.FindIndex(h => h.ItemView == child);
        public int GetChildLayoutPosition(View child) => GetChildAdapterPosition(child);

        /// <summary>Every item bound: a holder made for its view type, then bound to its position.</summary>
        internal void Rebind()
        {
            RemoveAllViews();
            _holders.Clear();
            var count = _adapter?.ItemCount ?? 0;
            for (var i = 0; i < count; i++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(i));
                holder.Position = i;
                holder.ItemViewType = _adapter.GetItemViewType(i);
                _holders.Add(holder);
                if (holder.ItemView.Parent is ViewGroup p) p.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
            }
            for (var i = 0; i < _holders.Count; i++)
                _adapter.OnBindViewHolder(_holders[i], i);
            foreach (var l in _scrollListeners.ToList()) l.OnScrolled(this, 0, 0);
        }

        /// <summary>The user scrolls by dy: the listeners hear it (paging loads the next page).</summary>
        public void ScrollByUser(int dx, int dy)
        {
            foreach (var l in _scrollListeners.ToList()) { l.OnScrollStateChanged(this, 1); l.OnScrolled(this, dx, dy); l.OnScrollStateChanged(this, 0); }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var h = 0; var w = 0;
            foreach (var c in Children)
            {
                MeasureChild(c, widthMeasureSpec, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                h += c.MeasuredHeight; w = Math.Max(w, c.MeasuredWidth);
            }
            SetMeasuredDimension(ResolveSize(w, widthMeasureSpec), ResolveSize(h, heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var y = 0;
            foreach (var c in Children.ToList()) { c.Layout(0, y, r - l, y + c.MeasuredHeight); y += c.MeasuredHeight; }
        }

        public abstract partial class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Attached = new List<RecyclerView>();

            protected Adapter() { }
            protected Adapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => NoPosition;
            public bool HasStableIds { get; set; }
            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }

            void Changed() { foreach (var r in Attached.ToList()) r.Rebind(); }
            public void NotifyDataSetChanged() => Changed();
            public void NotifyItemChanged(int position) => Changed();
            public void NotifyItemInserted(int position) => Changed();
            public void NotifyItemRemoved(int position) => Changed();
            public void NotifyItemMoved(int fromPosition, int toPosition) => Changed();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Changed();
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Changed();
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Changed();
        }

        public abstract partial class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            protected ViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public View ItemView { get; }
            internal int Position { get; set; } = NoPosition;
            public int AdapterPosition => Position;
            public int LayoutPosition => Position;
            public int OldPosition => NoPosition;
            public int ItemViewType { get; internal set; }
            public long ItemId => NoPosition;
            public bool IsRecyclable { get; set; } = true;
            public void SetIsRecyclable(bool recyclable) => IsRecyclable = recyclable;
        }

        public abstract partial class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }
            public virtual int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;
            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);
            public virtual bool CanScrollVertically() => true;
            public virtual bool CanScrollHorizontally() => false;
            public virtual void OnLayoutChildren(Recycler recycler, State state) { }
            public virtual void OnMeasure(Recycler recycler, State state, int widthSpec, int heightSpec) => SetMeasuredDimension(MeasureSpec.GetSize(widthSpec), MeasureSpec.GetSize(heightSpec));
            public void SetMeasuredDimension(int widthSize, int heightSize) { MeasuredWidth = widthSize; MeasuredHeight = heightSize; }
            internal int MeasuredWidth, MeasuredHeight;
            public int Width => RecyclerView?.Width ?? 0;
            public int Height => RecyclerView?.Height ?? 0;
            public int PaddingLeft => RecyclerView?.PaddingLeft ?? 0;
            public int PaddingRight => RecyclerView?.PaddingRight ?? 0;
            public int PaddingTop => RecyclerView?.PaddingTop ?? 0;
            public int PaddingBottom => RecyclerView?.PaddingBottom ?? 0;
            public void MeasureChildWithMargins(Android.Views.View child, int widthUsed, int heightUsed) => child.Measure(MeasureSpec.MakeMeasureSpec(Width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            public virtual bool AutoMeasureEnabled { get; set; }
            public virtual bool SupportsPredictiveItemAnimations() => false;
            public virtual void ScrollToPosition(int position) { }
        }

        /// <summary>Hands out the bound item views of the recycler view it belongs to.</summary>
        public partial class Recycler : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }
            public View GetViewForPosition(int position) => RecyclerView?.FindViewHolderForAdapterPosition(position)?.ItemView
                ?? throw new Java.Lang.IndexOutOfBoundsException("Invalid item position " + position);
            public void RecycleView(View view) { }
        }
        public partial class State : Java.Lang.Object { public int ItemCount { get; internal set; } }
        public abstract partial class ItemDecoration : Java.Lang.Object { }
        public abstract partial class ItemAnimator : Java.Lang.Object { }

        public abstract partial class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }
    }

    public partial class DefaultItemAnimator : RecyclerView.ItemAnimator { }

    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }

        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
        public bool StackFromEnd { get; set; }

        /// <summary>Every item is laid out, so all are visible.</summary>
        public int FindFirstVisibleItemPosition() => ItemCount > 0 ? 0 : RecyclerView.NoPosition;
        public int FindLastVisibleItemPosition() => ItemCount - 1;
        public int FindFirstCompletelyVisibleItemPosition() => FindFirstVisibleItemPosition();
        public int FindLastCompletelyVisibleItemPosition() => FindLastVisibleItemPosition();
        public void ScrollToPositionWithOffset(int position, int offset) { }
    }

    public partial class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) { SpanCount = spanCount; }

        public int SpanCount { get; set; }
        public int GetColumnCountForAccessibility(RecyclerView.Recycler recycler, RecyclerView.State state) => Orientation == Vertical ? SpanCount : 1;
        public SpanSizeLookup GetSpanSizeLookup() => _lookup;
        SpanSizeLookup _lookup = new DefaultSpanSizeLookup();
        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup) => _lookup = spanSizeLookup;

        public abstract partial class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }

        public sealed partial class DefaultSpanSizeLookup : SpanSizeLookup
        {
            public override int GetSpanSize(int position) => 1;
        }
    }

    public partial class StaggeredGridLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;
        public StaggeredGridLayoutManager(int spanCount, int orientation) { SpanCount = spanCount; Orientation = orientation; }
        public int SpanCount { get; set; }
        public int Orientation { get; set; }
        public int[] FindLastVisibleItemPositions(int[] into) => Enumerable.Repeat(ItemCount - 1, SpanCount).ToArray();
        public int[] FindFirstVisibleItemPositions(int[] into) => Enumerable.Repeat(ItemCount > 0 ? 0 : -1, SpanCount).ToArray();
    }

    public partial class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public IMenu Menu { get; } = new Menu(Android.App.Application.Context);
        public void SetNavigationIcon(int resId) { }
        public void SetTitleTextColor(Android.Graphics.Color color) { }
        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);
        public event EventHandler NavigationClick;
        public void ClickNavigation() => NavigationClick?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A pop-up menu; the host shows its items and presses one.</summary>
    public partial class PopupMenu : Java.Lang.Object
    {
        public static PopupMenu Shown { get; private set; }

        readonly Context _context;
        public PopupMenu(Context context, View anchor) { _context = context; Anchor = anchor; Menu = new Android.Views.Menu(context); }
        public PopupMenu(Context context, View anchor, GravityFlags gravity) : this(context, anchor) { }

        public View Anchor { get; }
        public IMenu Menu { get; }
        public MenuInflater MenuInflater => new MenuInflater(_context);
        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, Menu);

        public partial interface IOnMenuItemClickListener : Android.Runtime.IJavaObject { bool OnMenuItemClick(IMenuItem item); }
        IOnMenuItemClickListener _listener;
        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => _listener = listener;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;

        public void Show() => Shown = this;
        public void Dismiss() { if (Shown == this) Shown = null; DismissEvent?.Invoke(this, new DismissEventArgs(this)); }

        /// <summary>Presses an item, as a user would.</summary>
        public bool PressItem(int id)
        {
            var item = Menu.FindItem(id);
            if (item == null) return false;
            Dismiss();
            if (_listener != null && _listener.OnMenuItemClick(item)) return true;
            var args = new MenuItemClickEventArgs(true, item);
            MenuItemClick?.Invoke(this, args);
            return args.Handled;
        }

        public partial class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }

        public partial class DismissEventArgs : EventArgs { public DismissEventArgs(PopupMenu menu) { Menu = menu; } public PopupMenu Menu { get; } }
    }

    public partial class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SwitchCompat(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected SwitchCompat(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
        public bool ShowText { get; set; }
    }

    public partial class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public float Radius { get; set; }
        public float CardElevation { get; set; }
        public void SetCardBackgroundColor(Android.Graphics.Color color) { }
    }
}

namespace Android.Support.V4.View
{
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        internal readonly List<ViewPager> Attached = new List<ViewPager>();

        protected PagerAdapter() { }
        protected PagerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object objectValue);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new Java.Lang.IllegalStateException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue) { }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual float GetPageWidth(int position) => 1f;
        public virtual int GetItemPosition(Java.Lang.Object objectValue) => PositionUnchanged;
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object objectValue) { }
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public const int PositionUnchanged = -1, PositionNone = -2;
        public void NotifyDataSetChanged() { foreach (var p in Attached.ToList()) p.Populate(); }
        internal virtual Android.Views.View PageView(Java.Lang.Object item) => item as Android.Views.View;
    }

    /// <summary>Pages made by the adapter; the current one is visible, swipes and taps select another.</summary>
    public partial class ViewPager : ViewGroup
    {
        public partial interface IOnPageChangeListener : Android.Runtime.IJavaObject
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewPager(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        PagerAdapter _adapter;
        readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        readonly Dictionary<int, Java.Lang.Object> _pages = new Dictionary<int, Java.Lang.Object>();
        int _current;
        bool _firstLayout = true;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.Attached.Remove(this);
                _adapter = value;
                _pages.Clear();
                RemoveAllViews();
                _current = 0;
                // As Android, a new pager makes its pages at its first measure, after the activity's OnCreate.
                if (_adapter != null) { _adapter.Attached.Add(this); if (!_firstLayout) Populate(); }
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (_firstLayout) Populate();
            // Pages take the pager's whole size.
            SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(0, heightMeasureSpec));
            foreach (var page in Children)
                page.Measure(MeasureSpec.MakeMeasureSpec(MeasuredWidth - PaddingLeft - PaddingRight, MeasureSpecMode.Exactly),
                    MeasureSpec.MakeMeasureSpec(MeasuredHeight - PaddingTop - PaddingBottom, MeasureSpecMode.Exactly));
        }

        public int CurrentItem { get => _current; set => SetCurrentItem(value, true); }
        public int OffscreenPageLimit { get; set; } = 1;
        public int PageMargin { get; set; }
        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);
        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Remove(listener);
        public void ClearOnPageChangeListeners() => _listeners.Clear();
        public void SetOnPageChangeListener(IOnPageChangeListener listener) { _listeners.Clear(); if (listener != null) _listeners.Add(listener); }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || item < 0 || item >= _adapter.Count) return;
            var changed = item != _current;
            _current = item;
            if (!_firstLayout) Populate();
            if (!changed) return;
            foreach (var l in _listeners.ToList()) l.OnPageSelected(item);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        /// <summary>The current page and its neighbours within the offscreen limit, made by the adapter.</summary>
        internal void Populate()
        {
            if (_adapter == null) return;
            _firstLayout = false;
            _adapter.StartUpdate(this);
            var count = _adapter.Count;
            for (var i = Math.Max(0, _current - OffscreenPageLimit); i <= Math.Min(count - 1, _current + OffscreenPageLimit); i++)
                if (!_pages.ContainsKey(i)) _pages[i] = _adapter.InstantiateItem(this, i);
            foreach (var p in _pages)
            {
                var view = _adapter.PageView(p.Value) ?? Children.FirstOrDefault(c => _adapter.IsViewFromObject(c, p.Value));
                if (view != null) view.Visibility = p.Key == _current ? ViewStates.Visible : ViewStates.Gone;
            }
            if (_pages.TryGetValue(_current, out var primary)) _adapter.SetPrimaryItem(this, _current, primary);
            _adapter.FinishUpdate(this);
        }

        public partial class PageSelectedEventArgs : EventArgs { public PageSelectedEventArgs(int position) { Position = position; } public int Position { get; } }
        public partial class PageScrollStateChangedEventArgs : EventArgs { public PageScrollStateChangedEventArgs(int state) { State = state; } public int State { get; } }
        public partial class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float offset, int pixels) { Position = position; PositionOffset = offset; PositionOffsetPixels = pixels; }
            public int Position { get; } public float PositionOffset { get; } public int PositionOffsetPixels { get; }
        }

        public partial class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
        {
            public virtual void OnPageScrollStateChanged(int state) { }
            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
            public virtual void OnPageSelected(int position) { }
        }
    }

    public partial class GestureDetectorCompat : Java.Lang.Object
    {
        readonly GestureDetector _detector;
        public GestureDetectorCompat(Context context, GestureDetector.IOnGestureListener listener) { _detector = new GestureDetector(context, listener); }
        public bool OnTouchEvent(MotionEvent e) => _detector.OnTouchEvent(e);
        public bool IsLongpressEnabled { get => _detector.IsLongpressEnabled; set => _detector.IsLongpressEnabled = value; }
        public void SetOnDoubleTapListener(GestureDetector.IOnDoubleTapListener listener) => _detector.SetOnDoubleTapListener(listener);
    }

    public static partial class ViewCompat
    {
        public static void SetElevation(Android.Views.View view, float elevation) => view.Elevation = elevation;
        public static bool CanScrollVertically(Android.Views.View view, int direction) => false;
        public static bool IsAttachedToWindow(Android.Views.View view) => view.IsAttachedToWindow;
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;
    /// <summary>A layout with a content child and drawers (the children with a layout gravity).</summary>
    public partial class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0, LockModeLockedClosed = 1, LockModeLockedOpen = 2;

        public partial interface IDrawerListener : Android.Runtime.IJavaObject
        {
            void OnDrawerClosed(Android.Views.View drawerView);
            void OnDrawerOpened(Android.Views.View drawerView);
            void OnDrawerSlide(Android.Views.View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected DrawerLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();
        readonly HashSet<Android.Views.View> _open = new HashSet<Android.Views.View>();

        public void SetDrawerListener(IDrawerListener listener) { _listeners.Clear(); if (listener != null) _listeners.Add(listener); }
        public void AddDrawerListener(IDrawerListener listener) => _listeners.Add(listener);
        public void RemoveDrawerListener(IDrawerListener listener) => _listeners.Remove(listener);
        public void SetDrawerShadow(int resId, int gravity) { }
        public void SetDrawerShadow(Android.Graphics.Drawables.Drawable shadow, int gravity) { }
        public void SetDrawerLockMode(int lockMode) { }
        public void SetScrimColor(Android.Graphics.Color color) { }
        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p ?? GenerateDefaultLayoutParams());
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        IEnumerable<Android.Views.View> Drawers => Children.Where(c => (c.LayoutParameters as LayoutParams)?.Gravity > 0);
        Android.Views.View DrawerFor(int gravity) => Drawers.FirstOrDefault();

        public bool IsDrawerOpen(int gravity) => DrawerFor(gravity) is Android.Views.View d && _open.Contains(d);
        public bool IsDrawerOpen(Android.Views.View drawer) => _open.Contains(drawer);
        public bool IsDrawerVisible(int gravity) => IsDrawerOpen(gravity);
        public void OpenDrawer(int gravity) { if (DrawerFor(gravity) is Android.Views.View d) OpenDrawer(d); }
        public void OpenDrawer(GravityFlags gravity) => OpenDrawer((int)gravity);
        public void CloseDrawer(int gravity) { if (DrawerFor(gravity) is Android.Views.View d) CloseDrawer(d); }
        public void CloseDrawer(GravityFlags gravity) => CloseDrawer((int)gravity);

        public void OpenDrawer(Android.Views.View drawer)
        {
            if (!_open.Add(drawer)) return;
            foreach (var l in _listeners.ToList()) { l.OnDrawerSlide(drawer, 1f); l.OnDrawerOpened(drawer); }
            DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(drawer));
        }

        public void CloseDrawer(Android.Views.View drawer)
        {
            if (!_open.Remove(drawer)) return;
            foreach (var l in _listeners.ToList()) { l.OnDrawerSlide(drawer, 0f); l.OnDrawerClosed(drawer); }
            DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(drawer));
        }

        public void CloseDrawers() { foreach (var d in _open.ToList()) CloseDrawer(d); }

        public partial class DrawerOpenedEventArgs : EventArgs { public DrawerOpenedEventArgs(Android.Views.View v) { DrawerView = v; } public Android.Views.View DrawerView { get; } }
        public partial class DrawerClosedEventArgs : EventArgs { public DrawerClosedEventArgs(Android.Views.View v) { DrawerView = v; } public Android.Views.View DrawerView { get; } }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams l) Gravity = l.Gravity; }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var g = attrs?.GetAttributeValue(null, "layout_gravity");
                if (g != null) Gravity = g.Contains("start") || g.Contains("left") ? (int)GravityFlags.Start : g.Contains("end") || g.Contains("right") ? (int)GravityFlags.End : 0;
            }
            public int Gravity { get; set; }
        }
    }

    /// <summary>Pull to refresh: the host or a test pulls; the listener hears it.</summary>
    public partial class SwipeRefreshLayout : ViewGroup
    {
        public partial interface IOnRefreshListener : Android.Runtime.IJavaObject { void OnRefresh(); }

        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected SwipeRefreshLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        IOnRefreshListener _listener;
        public bool Refreshing { get; set; }
        public void SetOnRefreshListener(IOnRefreshListener listener) => _listener = listener;
        public event EventHandler Refresh;
        public void SetColorSchemeResources(params int[] colorResIds) { }
        public void SetColorSchemeColors(params int[] colors) { }
        public void SetProgressViewOffset(bool scale, int start, int end) { }

        /// <summary>The user's pull.</summary>
        public void Pull()
        {
            if (!Enabled) return;
            Refreshing = true;
            _listener?.OnRefresh();
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }

    public partial class NestedScrollView : ScrollView
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Android.Support.Design.Widget
{
    public partial class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected FloatingActionButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public void Show() => Visibility = ViewStates.Visible;
        public void Hide() => Visibility = ViewStates.Gone;
        public int Size { get; set; }
    }

    public partial class CoordinatorLayout : FrameLayout
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A message bar; shown ones are kept in Shown for the host, with their action.</summary>
    public partial class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;

        public static readonly List<Snackbar> Shown = new List<Snackbar>();

        Snackbar(Android.Views.View view, string text, int duration) { View = view; Text = text; Duration = duration; }

        public Android.Views.View View { get; }
        public string Text { get; private set; }
        public int Duration { get; private set; }
        public string ActionText { get; private set; }
        Action<Android.Views.View> _action;

        public static Snackbar Make(Android.Views.View view, string text, int duration) => new Snackbar(view, text, duration);
        public static Snackbar Make(Android.Views.View view, int resId, int duration) => new Snackbar(view, view.Context.GetString(resId), duration);

        public Snackbar SetAction(string text, Action<Android.Views.View> action) { ActionText = text; _action = action; return this; }
        public Snackbar SetAction(int resId, Action<Android.Views.View> action) => SetAction(View.Context.GetString(resId), action);
        public Snackbar SetActionTextColor(Android.Graphics.Color color) => this;
        public Snackbar SetText(string text) { Text = text; return this; }
        public Snackbar SetDuration(int duration) { Duration = duration; return this; }
        public bool IsShown { get; private set; }

        public void Show() { IsShown = true; lock (Shown) Shown.Add(this); }
        public void Dismiss() { IsShown = false; lock (Shown) Shown.Remove(this); }

        /// <summary>Presses the action, as a user would.</summary>
        public void PressAction() { Dismiss(); _action?.Invoke(View); }
    }
}
