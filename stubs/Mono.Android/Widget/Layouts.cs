// Stand-in for Android.Widget layouts, scroll views, adapters and adapter views. Layouts place
// their children with a simple size pass; adapter views make one item view per adapter item
// through the adapter and raise item clicks and selections when the host or a test acts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected FrameLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool MeasureAllChildren { get; set; }
        public Android.Graphics.Drawables.Drawable Foreground { get; set; }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p ?? GenerateDefaultLayoutParams());
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = attrs?.GetAttributeValue(null, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
            WeightSum = AttributeValues.Float(attrs, "weightSum", -1);
        }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected LinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; }
        public float WeightSum { get; set; } = -1;
        public GravityFlags Gravity { get; private set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        /// <summary>
        /// BaselineAligned starts false in this stub and is never read. Android's LinearLayout
        /// starts it true and uses it to line up child baselines.
        /// </summary>
        public bool BaselineAligned { get; set; }
        /// <summary>
        /// This and SetVerticalGravity ignore their argument in this stub. Android's LinearLayout
        /// merges the value into its gravity.
        /// </summary>
        public void SetHorizontalGravity(GravityFlags g) { }
        public void SetVerticalGravity(GravityFlags g) { }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
            => Orientation == Orientation.Horizontal ? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent) : new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p ?? GenerateDefaultLayoutParams());
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        /// <summary>Children one after another; weights share what is left.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var vertical = Orientation == Orientation.Vertical;
            var children = Children.Where(c => c.Visibility != ViewStates.Gone).ToList();
            int along = 0, across = 0;
            float weights = 0;
            foreach (var c in children)
            {
                var lp = c.LayoutParameters as LayoutParams ?? new LayoutParams(c.LayoutParameters ?? GenerateDefaultLayoutParams());
                weights += lp.Weight;
                MeasureChild(c, widthMeasureSpec, heightMeasureSpec);
                along += (vertical ? c.MeasuredHeight + lp.TopMargin + lp.BottomMargin : c.MeasuredWidth + lp.LeftMargin + lp.RightMargin);
                across = Math.Max(across, vertical ? c.MeasuredWidth + lp.LeftMargin + lp.RightMargin : c.MeasuredHeight + lp.TopMargin + lp.BottomMargin);
            }
            var spec = vertical ? heightMeasureSpec : widthMeasureSpec;
            var available = MeasureSpec.GetSize(spec) - (vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight);
            if (weights > 0 && MeasureSpec.GetMode(spec) != MeasureSpecMode.Unspecified)
            {
                var left = Math.Max(0, available - along);
                var sum = WeightSum > 0 ? WeightSum : weights;
                foreach (var c in children)
                {
                    var lp = c.LayoutParameters as LayoutParams;
                    if (lp == null || lp.Weight <= 0) continue;
                    var size = (vertical ? c.MeasuredHeight : c.MeasuredWidth) + (int)(left * lp.Weight / sum);
                    if (vertical) c.Measure(ViewGroup.GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight, lp.Width), MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly));
                    else c.Measure(MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly), ViewGroup.GetChildMeasureSpec(heightMeasureSpec, PaddingTop + PaddingBottom, lp.Height));
                }
                along = Math.Max(along, available);
            }
            var w = vertical ? across + PaddingLeft + PaddingRight : along + PaddingLeft + PaddingRight;
            var h = vertical ? along + PaddingTop + PaddingBottom : across + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(Math.Max(w, MinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(h, MinimumHeight), heightMeasureSpec));
        }

        /// <summary>
        /// Children are stacked from the padded top-left corner only. This stub reads neither the
        /// layout's Gravity nor each child's LayoutParams.Gravity, while Android uses both to place
        /// children.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var vertical = Orientation == Orientation.Vertical;
            int x = PaddingLeft, y = PaddingTop;
            foreach (var c in Children.Where(c => c.Visibility != ViewStates.Gone).ToList())
            {
                var lp = c.LayoutParameters as MarginLayoutParams;
                int ml = lp?.LeftMargin ?? 0, mt = lp?.TopMargin ?? 0, mr = lp?.RightMargin ?? 0, mb = lp?.BottomMargin ?? 0;
                c.Layout(x + ml, y + mt, x + ml + c.MeasuredWidth, y + mt + c.MeasuredHeight);
                if (vertical) y += mt + c.MeasuredHeight + mb; else x += ml + c.MeasuredWidth + mr;
            }
        }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams l) { Weight = l.Weight; Gravity = l.Gravity; } }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { Weight = AttributeValues.Float(attrs, "layout_weight", 0); }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8,
        AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14,
        CenterVertical = 15, StartOf = 16, EndOf = 17, AlignStart = 18, AlignEnd = 19, AlignParentStart = 20, AlignParentEnd = 21
    }

    public partial class RelativeLayout : ViewGroup
    {
        public const int True = -1;

        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected RelativeLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public GravityFlags Gravity { get; private set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p ?? GenerateDefaultLayoutParams());
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        /// <summary>Children measured against the whole area and placed by their parent rules.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // In this stub only the parent-edge, centring, Below and RightOf rules move a child;
            // the other rules and AlignWithParent are stored but not applied, unlike Android.
            // Children are placed in child order, so a Below or RightOf anchor must come earlier
            // to have its Bottom or Right already set. Android sorts children by their rules
            // first.
            int w = r - l, h = b - t;
            foreach (var c in Children.Where(c => c.Visibility != ViewStates.Gone).ToList())
            {
                var lp = c.LayoutParameters as LayoutParams;
                int x = PaddingLeft + (lp?.LeftMargin ?? 0), y = PaddingTop + (lp?.TopMargin ?? 0);
                if (lp != null)
                {
                    if (lp.Has(LayoutRules.AlignParentRight) || lp.Has(LayoutRules.AlignParentEnd)) x = w - PaddingRight - lp.RightMargin - c.MeasuredWidth;
                    if (lp.Has(LayoutRules.AlignParentBottom)) y = h - PaddingBottom - lp.BottomMargin - c.MeasuredHeight;
                    if (lp.Has(LayoutRules.CenterInParent) || lp.Has(LayoutRules.CenterHorizontal)) x = (w - c.MeasuredWidth) / 2;
                    if (lp.Has(LayoutRules.CenterInParent) || lp.Has(LayoutRules.CenterVertical)) y = (h - c.MeasuredHeight) / 2;
                    var below = lp.Anchor(LayoutRules.Below);
                    if (below != 0 && FindViewById(below) is View anchor && anchor.Parent == this) y = anchor.Bottom + lp.TopMargin;
                    var rightOf = lp.Anchor(LayoutRules.RightOf);
                    if (rightOf != 0 && FindViewById(rightOf) is View a2 && a2.Parent == this) x = a2.Right + lp.LeftMargin;
                }
                c.Layout(x, y, x + c.MeasuredWidth, y + c.MeasuredHeight);
            }
        }

        public new partial class LayoutParams : MarginLayoutParams
        {
            readonly int[] _rules = new int[22];

            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams l) Array.Copy(l._rules, _rules, _rules.Length); }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                foreach (LayoutRules rule in Enum.GetValues(typeof(LayoutRules)))
                {
                    var name = "layout_" + char.ToLowerInvariant(rule.ToString()[0]) + rule.ToString().Substring(1);
                    var v = attrs?.GetAttributeValue(null, name);
                    if (v == null) continue;
                    _rules[(int)rule] = v == "true" ? True : v == "false" ? 0 : XmlResources.IdOf(v);
                }
            }

            public bool AlignWithParent { get; set; }
            public void AddRule(LayoutRules verb) => _rules[(int)verb] = True;
            public void AddRule(LayoutRules verb, int anchor) => _rules[(int)verb] = anchor;
            public void RemoveRule(LayoutRules verb) => _rules[(int)verb] = 0;
            public int[] GetRules() => (int[])_rules.Clone();
            internal bool Has(LayoutRules rule) => _rules[(int)rule] == True;
            internal int Anchor(LayoutRules rule) => _rules[(int)rule] == True ? 0 : _rules[(int)rule];
        }
    }

    public partial class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context) { }
        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public new partial class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height, int x, int y) : base(width, height) { X = x; Y = y; }
            public int X { get; set; }
            public int Y { get; set; }
        }
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (var c in Children.ToList())
            {
                var lp = c.LayoutParameters as LayoutParams;
                c.Layout(lp?.X ?? 0, lp?.Y ?? 0, (lp?.X ?? 0) + c.MeasuredWidth, (lp?.Y ?? 0) + c.MeasuredHeight);
            }
        }
    }

    public partial class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context) { Orientation = Orientation.Vertical; }
        public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Vertical; }
        /// <summary>
        /// Both column methods ignore their arguments, and StretchAllColumns is only stored.
        /// TableRow lays out as a plain horizontal LinearLayout, so cells are not lined up in
        /// columns or stretched as in Android's TableLayout.
        /// </summary>
        public void SetColumnStretchable(int columnIndex, bool isStretchable) { }
        public void SetColumnShrinkable(int columnIndex, bool isShrinkable) { }
        public bool StretchAllColumns { get; set; }
    }

    public partial class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context) { Orientation = Orientation.Horizontal; }
        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Horizontal; }
    }

    public partial class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ScrollView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// FillViewport is only stored. The measure below never stretches the child to the
        /// viewport, as Android does when it is set.
        /// </summary>
        public bool FillViewport { get; set; }
        public bool SmoothScrollingEnabled { get; set; } = true;
        /// <summary>
        /// Both smooth methods jump at once through ScrollTo or ScrollBy, whereas Android animates
        /// the scroll when smooth scrolling is enabled.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);
        public bool FullScroll(FocusSearchDirection direction) { ScrollTo(ScrollX, direction == FocusSearchDirection.Down ? Math.Max(0, (GetChildAt(0)?.Height ?? 0) - Height) : 0); return true; }
        /// <summary>
        /// Fling does nothing in this stub; Android starts a scroll with the given velocity.
        /// </summary>
        public void Fling(int velocityY) { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var child = GetChildAt(0);
            if (child != null)
                child.Measure(ViewGroup.GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight, LayoutParams.MatchParent), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            SetMeasuredDimension(ResolveSize(child?.MeasuredWidth ?? 0, widthMeasureSpec), ResolveSize(child?.MeasuredHeight ?? 0, heightMeasureSpec));
        }
    }

    public partial class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected HorizontalScrollView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// As in ScrollView above: FillViewport is only stored, the smooth methods jump at once,
        /// and Fling does nothing, unlike Android.
        /// </summary>
        public bool FillViewport { get; set; }
        public bool SmoothScrollingEnabled { get; set; } = true;
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);
        public bool FullScroll(FocusSearchDirection direction) { ScrollTo(direction == FocusSearchDirection.Right ? Math.Max(0, (GetChildAt(0)?.Width ?? 0) - Width) : 0, ScrollY); return true; }
        public void Fling(int velocityX) { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var child = GetChildAt(0);
            if (child != null)
                child.Measure(MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), ViewGroup.GetChildMeasureSpec(heightMeasureSpec, PaddingTop + PaddingBottom, LayoutParams.MatchParent));
            SetMeasuredDimension(ResolveSize(child?.MeasuredWidth ?? 0, widthMeasureSpec), ResolveSize(child?.MeasuredHeight ?? 0, heightMeasureSpec));
        }
    }

    // Adapters

    public partial interface IAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        int GetItemViewType(int position);
        int ViewTypeCount { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        void RegisterDataSetObserver(Android.Database.DataSetObserver observer);
        void UnregisterDataSetObserver(Android.Database.DataSetObserver observer);
    }

    public partial interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public partial interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<Android.Database.DataSetObserver> _observers = new List<Android.Database.DataSetObserver>();

        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual int GetItemViewType(int position) => 0;
        public virtual int ViewTypeCount => 1;
        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;

        public virtual void RegisterDataSetObserver(Android.Database.DataSetObserver observer) { lock (_observers) _observers.Add(observer); }
        public virtual void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) { lock (_observers) _observers.Remove(observer); }

        public virtual void NotifyDataSetChanged()
        {
            Android.Database.DataSetObserver[] observers;
            lock (_observers) observers = _observers.ToArray();
            foreach (var o in observers) o.OnChanged();
        }

        public virtual void NotifyDataSetInvalidated()
        {
            Android.Database.DataSetObserver[] observers;
            lock (_observers) observers = _observers.ToArray();
            foreach (var o in observers) o.OnInvalidated();
        }
    }

    public abstract partial class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => ToJava(this[position]);

        internal static Java.Lang.Object ToJava(object value) => value switch
        {
            null => null,
            Java.Lang.Object o => o,
            string s => new Java.Lang.String(s),
            _ => new JavaHolder(value)
        };
    }

    /// <summary>A managed object held in a Java object (what the runtime's wrapper does).</summary>
    public sealed partial class JavaHolder : Java.Lang.Object
    {
        public JavaHolder(object instance) { Instance = instance; }
        public object Instance { get; }
        public override string ToString() => Instance?.ToString();
    }

    public partial class ArrayAdapter : BaseAdapter, IFilterable
    {
        readonly Context _context;
        readonly int _resource, _fieldId;
        int _dropDownResource;
        protected readonly List<object> Objects;

        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<object>()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<object>()) { }
        public ArrayAdapter(Context context, int resource, System.Collections.IList objects) : this(context, resource, 0, objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, System.Collections.IList objects)
        {
            _context = context; _resource = resource; _fieldId = textViewResourceId; _dropDownResource = resource;
            // The items are copied into a new list here. Android's ArrayAdapter keeps the caller's
            // list, so changes made through that list reach the Android adapter but not this one.
            Objects = objects.Cast<object>().ToList();
        }

        public Context Context => _context;
        public override int Count => Objects.Count;
        public override Java.Lang.Object GetItem(int position) => BaseAdapter<object>.ToJava(Objects[position]);
        public override long GetItemId(int position) => position;
        public void SetDropDownViewResource(int resource) => _dropDownResource = resource;
        public void Add(Java.Lang.Object item) { Objects.Add(item); NotifyDataSetChanged(); }
        public void Clear() { Objects.Clear(); NotifyDataSetChanged(); }
        /// <summary>
        /// The flag is ignored, and each method here that changes Objects notifies observers at
        /// once. In Android, passing false holds back those notifications until
        /// NotifyDataSetChanged is called.
        /// </summary>
        public void SetNotifyOnChange(bool notifyOnChange) { }
        /// <summary>
        /// Each read returns a new, empty Filter. Android's ArrayAdapter returns a filter that
        /// narrows the items by their text.
        /// </summary>
        public Filter Filter => new Filter();

        public override View GetView(int position, View convertView, ViewGroup parent) => Bind(position, convertView, parent, _resource);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Bind(position, convertView, parent, _dropDownResource);

        View Bind(int position, View convertView, ViewGroup parent, int resource)
        {
            var view = convertView ?? LayoutInflater.From(_context).Inflate(resource, parent, false);
            // When the view is not a TextView, or the field id is not found in it, no text is set
            // and the view is returned as it is. Android's ArrayAdapter throws in both cases.
            var text = _fieldId == 0 ? view as TextView : view.FindViewById<TextView>(_fieldId);
            if (text != null) text.Text = Objects[position]?.ToString();
            return view;
        }
    }

    public partial class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource) : base(context, resource) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId) { }
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, objects.ToList()) { }
        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, objects.ToList()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, objects.ToList()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, textViewResourceId, objects.ToList()) { }

        public new T GetItem(int position) => (T)Objects[position];
        public void Add(T item) { Objects.Add(item); NotifyDataSetChanged(); }
        public void AddAll(ICollection<T> items) { Objects.AddRange(items.Cast<object>()); NotifyDataSetChanged(); }
        public void Insert(T item, int index) { Objects.Insert(index, item); NotifyDataSetChanged(); }
        public void Remove(T item) { Objects.Remove(item); NotifyDataSetChanged(); }
        public int GetPosition(T item) => Objects.IndexOf(item);
    }

    public partial interface IFilterable : Android.Runtime.IJavaObject { }
    public partial class Filter : Java.Lang.Object { }

    // Adapter views

    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        public partial interface IOnItemClickListener : Android.Runtime.IJavaObject { void OnItemClick(AdapterView parent, View view, int position, long id); }
        IOnItemClickListener _itemClickListener;
        public IOnItemClickListener OnItemClickListener { get => _itemClickListener; set => _itemClickListener = value; }

        public abstract IAdapter RawAdapter { get; set; }
        public View EmptyView { get; set; }
        public int Count => RawAdapter?.Count ?? 0;
        public virtual int SelectedItemPosition { get; protected set; } = InvalidPosition;
        public long SelectedItemId => SelectedItemPosition >= 0 ? RawAdapter.GetItemId(SelectedItemPosition) : long.MinValue;
        public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? RawAdapter.GetItem(SelectedItemPosition) : null;
        public View SelectedView => GetViewFor(SelectedItemPosition);
        public Java.Lang.Object GetItemAtPosition(int position) => RawAdapter?.GetItem(position);
        public long GetItemIdAtPosition(int position) => RawAdapter?.GetItemId(position) ?? long.MinValue;
        /// <summary>
        /// Both visible positions are fixed in this stub, first 0 and last Count - 1, since every
        /// item gets a view. Android reports the rows actually on screen.
        /// </summary>
        public int FirstVisiblePosition => 0;
        public int LastVisiblePosition => Count - 1;
        public int GetPositionForView(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
                if (v.Parent == this) return ItemViews.IndexOf(v);
            return InvalidPosition;
        }

        internal readonly List<View> ItemViews = new List<View>();
        internal virtual View GetViewFor(int position) => position >= 0 && position < ItemViews.Count ? ItemViews[position] : null;

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            var handled = ItemClick != null || _itemClickListener != null;
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            _itemClickListener?.OnItemClick(this, view, position, id);
            return handled;
        }

        internal bool PerformItemLongClick(View view, int position, long id)
        {
            if (ItemLongClick == null) return false;
            var e = new ItemLongClickEventArgs(true, this, view, position, id);
            ItemLongClick(this, e);
            return e.Handled;
        }

        protected void FireSelected(int position)
        {
            if (position >= 0 && position < Count) ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetViewFor(position), position, RawAdapter.GetItemId(position)));
            else NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
        }

        public partial class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
        }
        public partial class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; } public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
        }
        public partial class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
        }
        public partial class NothingSelectedEventArgs : EventArgs { public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; } public AdapterView Parent { get; } }
    }

    public abstract partial class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract T Adapter { get; set; }
        public override IAdapter RawAdapter { get => Adapter; set => Adapter = (T)value; }
    }

    sealed partial class AdapterObserver : Android.Database.DataSetObserver
    {
        readonly Action _changed;
        public AdapterObserver(Action changed) { _changed = changed; }
        public override void OnChanged() => _changed();
        public override void OnInvalidated() => _changed();
    }

    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2, MultipleModal = 3 }

    public abstract partial class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var mode = attrs?.GetAttributeValue(null, "choiceMode");
            ChoiceMode = mode == "singleChoice" ? ChoiceMode.Single : mode == "multipleChoice" ? ChoiceMode.Multiple : mode == "multipleChoiceModal" ? ChoiceMode.MultipleModal : ChoiceMode.None;
        }
        protected AbsListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        IListAdapter _adapter;
        AdapterObserver _observer;
        readonly Dictionary<int, bool> _checked = new Dictionary<int, bool>();

        public override IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null && _observer != null) _adapter.UnregisterDataSetObserver(_observer);
                _adapter = value;
                if (_adapter != null) _adapter.RegisterDataSetObserver(_observer = new AdapterObserver(RefreshItems));
                RefreshItems();
            }
        }

        public ChoiceMode ChoiceMode { get; set; }
        /// <summary>
        /// Gives the first true entry in any choice mode, in dictionary order. Android returns a
        /// position only in single choice mode and InvalidPosition otherwise.
        /// </summary>
        public int CheckedItemPosition => _checked.Where(c => c.Value).Select(c => c.Key).DefaultIfEmpty(InvalidPosition).First();
        public int CheckedItemCount => _checked.Count(c => c.Value);
        public bool IsItemChecked(int position) => _checked.TryGetValue(position, out var v) && v;
        public void ClearChoices() => _checked.Clear();
        /// <summary>
        /// The check is recorded even when ChoiceMode is None, unlike Android, which ignores the
        /// call in that mode.
        /// </summary>
        public virtual void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.Single && value) _checked.Clear();
            _checked[position] = value;
            var view = GetViewFor(position);
            if (view is ICheckable c) c.Checked = value; else if (view != null) view.Activated = value;
        }

        public bool FastScrollEnabled { get; set; }
        public bool SmoothScrollbarEnabled { get; set; }
        public bool StackFromBottom { get; set; }
        public Android.Graphics.Drawables.Drawable Selector { get; set; }
        public void SetSelector(int resID) { }
        /// <summary>
        /// SmoothScrollToPosition and SmoothScrollToPositionFromTop do nothing here; Android
        /// scrolls the list to the item.
        /// </summary>
        public void SmoothScrollToPosition(int position) { }
        public void SmoothScrollToPositionFromTop(int position, int offset) { }
        /// <summary>
        /// Only the selected position changes and nothing scrolls, unlike Android's ListView, which
        /// brings the item into view.
        /// </summary>
        public virtual void SetSelection(int position) => SelectedItemPosition = position;
        public event EventHandler<ScrollEventArgs> Scroll;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        public partial class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int first, int visible, int total) { View = view; FirstVisibleItem = first; VisibleItemCount = visible; TotalItemCount = total; }
            public AbsListView View { get; } public int FirstVisibleItem { get; } public int VisibleItemCount { get; } public int TotalItemCount { get; }
        }
        public partial class ScrollStateChangedEventArgs : EventArgs { public ScrollStateChangedEventArgs(AbsListView v, ScrollState s) { View = v; ScrollState = s; } public AbsListView View { get; } public ScrollState ScrollState { get; } }
        public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }

        internal virtual IEnumerable<View> HeaderViews => Enumerable.Empty<View>();
        internal virtual IEnumerable<View> FooterViews => Enumerable.Empty<View>();

        readonly Dictionary<View, int> _viewTypes = new Dictionary<View, int>();

        /// <summary>
        /// One item view per adapter item, made by the adapter, between the headers and footers; the
        /// views shown before are handed back to it for reuse by view type, as Android's list does.
        /// </summary>
        internal void RefreshItems()
        {
            var scrap = ItemViews.Where(v => v != null && _viewTypes.ContainsKey(v)).GroupBy(v => _viewTypes[v]).ToDictionary(g => g.Key, g => new Queue<View>(g));
            _viewTypes.Clear();
            RemoveAllViews();
            ItemViews.Clear();
            foreach (var h in HeaderViews) AddView(h);
            var count = _adapter?.Count ?? 0;
            // Android's list asks the adapter only for rows on screen. Here GetView runs for every
            // position on each refresh.
            for (var i = 0; i < count; i++)
            {
                var type = _adapter.GetItemViewType(i);
                var view = _adapter.GetView(i, scrap.TryGetValue(type, out var reuse) && reuse.Count > 0 ? reuse.Dequeue() : null, this);
                if (view == null) continue;
                _viewTypes[view] = type;
                if (view.Parent is ViewGroup p) p.RemoveView(view);
                ItemViews.Add(view);
                AddView(view);
                if (IsItemChecked(i)) { if (view is ICheckable c) c.Checked = true; else view.Activated = true; }
            }
            foreach (var f in FooterViews) AddView(f);
            if (EmptyView != null) EmptyView.Visibility = count == 0 ? ViewStates.Visible : ViewStates.Gone;
            // On each refresh the scroll event reports every item as visible from 0. Android
            // reports the rows actually visible and raises the event as the list scrolls.
            Scroll?.Invoke(this, new ScrollEventArgs(this, 0, count, count));
        }

        /// <summary>Taps item N, as a user would.</summary>
        public bool TapItem(int position)
        {
            if (_adapter != null && position < _adapter.Count && !_adapter.IsEnabled(position)) return false;
            var view = GetViewFor(position);
            // Only single choice mode checks the tapped item here; Android's list also toggles the
            // check in the multiple modes.
            if (ChoiceMode == ChoiceMode.Single) SetItemChecked(position, true);
            return PerformItemClick(view, position, _adapter?.GetItemId(position) ?? position);
        }

        public bool LongTapItem(int position) => PerformItemLongClick(GetViewFor(position), position, _adapter?.GetItemId(position) ?? position);

        int _pressed = InvalidPosition;
        float _pressX, _pressY;
        bool? _longHandled;

        /// <summary>
        /// A press on a row that its views leave to the list: held unmoved for the long-press time it is
        /// an item long click; released, an item click unless the long click was handled.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled) return base.OnTouchEvent(e);
            if (e.ActionMasked == MotionEventActions.Down)
            {
                _pressX = e.GetX(); _pressY = e.GetY(); _longHandled = null;
                _pressed = ItemViews.FindIndex(v => v != null && _pressX + ScrollX >= v.Left && _pressX + ScrollX < v.Right && _pressY + ScrollY >= v.Top && _pressY + ScrollY < v.Bottom);
                return _pressed != InvalidPosition;
            }
            if (_pressed == InvalidPosition) return false;
            // The move limit is a fixed 16 pixels here, not the device's touch slop from
            // ViewConfiguration as in Android.
            if (e.ActionMasked == MotionEventActions.Cancel || Math.Abs(e.GetX() - _pressX) > 16 || Math.Abs(e.GetY() - _pressY) > 16) { _pressed = InvalidPosition; return true; }
            var position = _pressed;
            // No timer runs in this stub. A long click is noticed only when a later event arrives
            // past the long-press timeout, whereas Android fires it once the timeout passes with
            // the finger still down.
            if (_longHandled == null && e.EventTime - e.DownTime >= ViewConfiguration.LongPressTimeout)
                _longHandled = LongTapItem(position);
            if (e.ActionMasked == MotionEventActions.Up)
            {
                _pressed = InvalidPosition;
                if (_longHandled != true) TapItem(position);
            }
            return true;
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
            // Rows are stacked at full width with no gaps, so ListView's Divider and DividerHeight
            // are never used, unlike Android.
            foreach (var c in Children.ToList()) { c.Layout(0, y, r - l, y + c.MeasuredHeight); y += c.MeasuredHeight; }
        }
    }

    public partial class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        readonly List<View> _headers = new List<View>(), _footers = new List<View>();
        internal override IEnumerable<View> HeaderViews => _headers;
        internal override IEnumerable<View> FooterViews => _footers;
        public int HeaderViewsCount => _headers.Count;
        public int FooterViewsCount => _footers.Count;
        /// <summary>
        /// Headers sit ahead of the item views, but positions in item events and from
        /// GetPositionForView count only adapter items. In Android those positions include the
        /// headers. The data and isSelectable arguments of the overloads are ignored.
        /// </summary>
        public void AddHeaderView(View v) { _headers.Add(v); if (Adapter != null) RefreshItems(); }
        public void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable) => AddHeaderView(v);
        public void AddFooterView(View v) { _footers.Add(v); if (Adapter != null) RefreshItems(); }
        public void AddFooterView(View v, Java.Lang.Object data, bool isSelectable) => AddFooterView(v);
        public bool RemoveHeaderView(View v) { var r = _headers.Remove(v); RefreshItems(); return r; }
        public bool RemoveFooterView(View v) { var r = _footers.Remove(v); RefreshItems(); return r; }
        public Android.Graphics.Drawables.Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
        public bool ItemsCanFocus { get; set; }
        public void SetFooterDividersEnabled(bool enabled) { }
        public void SetHeaderDividersEnabled(bool enabled) { }
        public void SetSelectionFromTop(int position, int y) => SetSelection(position);
    }

    public partial class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { NumColumns = AttributeValues.Int(attrs, "numColumns", 1); }
        protected GridView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// GridView has no layout of its own, so its items stack one per row as in a list.
        /// NumColumns, ColumnWidth, the spacings and StretchMode are only stored, unlike Android's
        /// grid.
        /// </summary>
        public int NumColumns { get; set; } = 1;
        public void SetNumColumns(int numColumns) => NumColumns = numColumns;
        public int ColumnWidth { get; set; }
        public void SetColumnWidth(int width) => ColumnWidth = width;
        public int HorizontalSpacing { get; set; }
        public int VerticalSpacing { get; set; }
        public void SetHorizontalSpacing(int s) => HorizontalSpacing = s;
        public void SetVerticalSpacing(int s) => VerticalSpacing = s;
        public StretchMode StretchMode { get; set; }
    }

    public enum StretchMode { NoStretch = 0, StretchSpacing = 1, StretchColumnWidth = 2, StretchSpacingUniform = 3 }

    public abstract partial class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsSpinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        ISpinnerAdapter _adapter;
        AdapterObserver _observer;
        public override ISpinnerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null && _observer != null) _adapter.UnregisterDataSetObserver(_observer);
                _adapter = value;
                if (_adapter != null) _adapter.RegisterDataSetObserver(_observer = new AdapterObserver(Refresh));
                Refresh();
                if (_adapter != null && _adapter.Count > 0 && SelectedItemPosition < 0) Select(0, false);
            }
        }

        /// <summary>The view of the selected item, made by the adapter.</summary>
        void Refresh()
        {
            RemoveAllViews();
            ItemViews.Clear();
            var count = _adapter?.Count ?? 0;
            for (var i = 0; i < count; i++) ItemViews.Add(null);
            if (SelectedItemPosition >= count) SelectedItemPosition = count - 1;
            if (SelectedItemPosition >= 0)
            {
                var view = _adapter.GetView(SelectedItemPosition, null, this);
                ItemViews[SelectedItemPosition] = view;
                if (view != null) { if (view.Parent is ViewGroup p) p.RemoveView(view); AddView(view); }
            }
        }

        public void SetSelection(int position) => Select(position, true);
        public void SetSelection(int position, bool animate) => Select(position, true);

        /// <summary>Selects item N; the selection event comes on the main looper, as Android posts it.</summary>
        internal void Select(int position, bool notify)
        {
            if (position == SelectedItemPosition) return;
            SelectedItemPosition = position;
            Refresh();
            Post(() => FireSelected(position));
        }
    }

    public partial class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected Spinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Prompt { get; set; }
        public void SetPromptId(int promptId) => Prompt = Context.GetString(promptId);
        public int DropDownWidth { get; set; }
        public void SetPopupBackgroundResource(int resId) { }

        /// <summary>Picks item N from the drop-down, as a user would.</summary>
        public void Choose(int position) => Select(position, true);
    }

    public partial class PopupWindow : Java.Lang.Object
    {
        public PopupWindow(Context context) { }
        public PopupWindow(View contentView, int width, int height) { ContentView = contentView; Width = width; Height = height; }
        public PopupWindow(View contentView, int width, int height, bool focusable) : this(contentView, width, height) { Focusable = focusable; }
        public View ContentView { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Focusable { get; set; }
        public bool OutsideTouchable { get; set; }
        public bool IsShowing { get; private set; }
        public Android.Graphics.Drawables.Drawable BackgroundDrawable { get; set; }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) => BackgroundDrawable = d;
        /// <summary>
        /// The show methods only set IsShowing: nothing is displayed, and the anchor, offsets and
        /// gravity are ignored. Update also does nothing, unlike in Android's PopupWindow.
        /// </summary>
        public void ShowAsDropDown(View anchor) => IsShowing = true;
        public void ShowAsDropDown(View anchor, int x, int y) => IsShowing = true;
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => IsShowing = true;
        public void Dismiss() { if (!IsShowing) return; IsShowing = false; DismissEvent?.Invoke(this, EventArgs.Empty); }
        public void Update() { }
        public event EventHandler DismissEvent;
    }
}

namespace Android.Database
{
    public abstract partial class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}
