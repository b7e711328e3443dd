/*
 * Binds one engine Element to an Android RelativeLayout. Assigning Element gives the element this
 * renderer's draw adapter, registers the view as its native view and builds the gesture detectors.
 * The frame, in the parent's pixels, becomes layout params through ApplyFrame, and OnLayout places
 * each child renderer at its own frame after the element has laid its children out. OnDraw lends
 * the canvas to the adapter only while the element draws. Touches go first to the scale detector,
 * then to the gesture detector unless a pinch is running, and last to a switch that raises the raw
 * touch events and ends any long press or pan.
 */
using System;
using System.Drawing;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Zendelix.EngineElements;
using Zendelix.Enums;
using Zendelix.Services;
using Zendelix.Views;
using Zendelix.Helpers;

using RectangleF = System.Drawing.RectangleF;
using PointF = System.Drawing.PointF;

namespace Zendelix.Renderers
{
    /// <summary>
    /// The Android view of an engine element: it sits at the element's frame inside its parent,
    /// draws the element through an AndroidDrawAdapter and turns touches into the element's tap,
    /// double tap, long press, pan, pinch and raw touch events.
    /// </summary>
    internal class Renderer : RelativeLayout, IRenderer
    {
        /// <summary>
        /// Null before Element is assigned, after a null assignment and after Dispose; uses of it
        /// go through a null check or through HasListeners.
        /// </summary>
        protected Element _element;
        protected AndroidDrawAdapter _adapter;
        protected RectangleF _frame;
        protected Bitmap _cachedBitmap;
        /// <summary>
        /// Redraw and DestroyCustomDrawingCache set the dirty flag, and each finished OnDraw clears
        /// it; Redraw also stores its two pass flags here, and OnDraw clears the second-pass flag.
        /// </summary>
        protected bool _isDirty = true;
        protected bool _needsSecondPass;
        protected bool _needsDoubleCacheRebuild;

        /// <summary>
        /// True from the first OnScroll of a pan until EndGestures, so the first scroll reports
        /// Began, later ones report Changed, and Up or Cancel reports Ended or Cancelled.
        /// </summary>
        bool _panning;
        /// <summary>
        /// Anchor as fractions of the frame size; the pivot for scaling is the frame size times the
        /// anchor, so a 100x40 frame with the default 0.5 gets pivot (50, 20).
        /// </summary>
        float _anchorX = 0.5f, _anchorY = 0.5f;

        /// <summary>
        /// With an empty frame the layout params are 0x0, and OnMeasure keeps the base measurement
        /// until a frame with a size arrives.
        /// </summary>
        public Renderer(object context, Element element) : this(context, element, RectangleF.Empty)
        {
        }

        /// <summary>
        /// The context must be an Android Context; any other object makes the cast throw.
        /// </summary>
        public Renderer(object context, Element element, RectangleF frame) : base((Context)context)
        {
            // The adapter has to exist before Element is assigned, because the setter hands it to
            // the element.
            _adapter = new AndroidDrawAdapter(this);
            _frame = frame;
            Element = element;
            // A ViewGroup skips OnDraw by default; without this the element would never be drawn.
            SetWillNotDraw(false);
            SetBackgroundColor(Android.Graphics.Color.Transparent);
            // Derived renderers make their child views after this constructor, and their OnLayout
            // lays those out: the first layout waits for the looper (unless disposed by then).
            LayoutParameters = new RelativeLayout.LayoutParams((int)Math.Round(_frame.Width), (int)Math.Round(_frame.Height));
            // Running later lets ApplyFrame see the parent the view was added to, and that parent
            // decides whether margins apply.
            Post(() => { if (_element != null) ApplyFrame(); });
        }

        /// <summary>
        /// Used when the Android runtime wraps an existing Java object: no element and no frame are
        /// set, so Element stays null until it is assigned.
        /// </summary>
        public Renderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _adapter = new AndroidDrawAdapter(this);
        }

        public Element Element
        {
            get { return _element; }
            // Each non-null assignment rebuilds the detectors from the new element's listener
            // flags, so a flag changed later, such as PinchListener, only takes effect at the next
            // assignment.
            set
            {
                _element = value;
                if (_element == null)
                    return;
                _element.adapter = _adapter;
                _element.SetNativeView(this);
                InitGestures();
            }
        }

        /// <summary>As a view tag in the engine, 0 until set (callers cast it to int).</summary>
        public object ViewTag { get; set; } = 0;

        public Element[] Children
        {
            get
            {
                // Only child views that are Renderers count. Their order follows the child index,
                // so MoveToFront moves an element to the end.
                return Enumerable.Range(0, ChildCount).Select(GetChildAt).OfType<Renderer>().Select(r => r.Element).ToArray();
            }
        }

        public Element ParentView
        {
            // Null when the parent isn't a Renderer or the view has no parent.
            get { return (Parent as Renderer)?.Element; }
        }

        public bool UseDrawingCache { get; set; }
        public bool UsePartialDrawing { get; set; }
        public bool UseTrueColors { get; set; }
        /// <summary>
        /// When false, OnTouchEvent passes every touch to the base view and the element gets no
        /// events.
        /// </summary>
        public bool UserInteractionEnabled { get; set; } = true;
        public bool BeginAnimationFromCurrentState { private get; set; }
        public double AnimationDuration { private get; set; }

        public float AlphaChannel
        {
            // View alpha, from 0 (transparent) to 1 (opaque); it also applies to the child views.
            get { return Alpha; }
            set { Alpha = value; }
        }

        public bool Hidden
        {
            get { return Visibility != ViewStates.Visible; }
            // Hiding uses Invisible rather than Gone, so the view keeps its place in the layout;
            // reading treats Gone as hidden too.
            set { Visibility = value ? ViewStates.Invisible : ViewStates.Visible; }
        }

        /// <summary>
        /// The element's place inside the parent view, in pixels.
        /// </summary>
        public RectangleF Frame
        {
            get { return _frame; }
            set
            {
                // An equal frame returns early, so assigning the same frame again causes no
                // relayout.
                if (_frame == value)
                    return;
                // Only a size change redraws. A pure move, for example from (0,0,50,50) to
                // (10,0,50,50), repositions the view and keeps what was drawn.
                var resized = _frame.Size != value.Size;
                _frame = value;
                ApplyFrame();
                if (resized)
                    Redraw();
            }
        }

        void ApplyFrame()
        {
            // Every value is rounded to whole pixels with Math.Round, which rounds halves to even:
            // width 99.5 gives 100, and 100.5 also gives 100.
            var lp = new RelativeLayout.LayoutParams((int)Math.Round(_frame.Width), (int)Math.Round(_frame.Height));
            // The frame places a renderer inside a renderer; another layout (the toolbox under the
            // song editor's pager) places it itself and takes only the frame's size.
            var inRenderer = !(Parent is ViewGroup) || Parent is Renderer;
            if (inRenderer)
            {
                lp.LeftMargin = (int)Math.Round(_frame.X);
                lp.TopMargin = (int)Math.Round(_frame.Y);
            }
            LayoutParameters = lp;
            // The pivot is recomputed from the new size, so the anchor stays at the same fraction
            // of the frame.
            PivotX = _frame.Width * _anchorX;
            PivotY = _frame.Height * _anchorY;
            // When the view is off its frame it is laid out directly, so a moved or resized
            // renderer takes its place at once instead of at the next layout pass; only
            // margin-placed views are handled here.
            if (inRenderer && (Width != (int)Math.Round(_frame.Width) || Height != (int)Math.Round(_frame.Height) || Left != lp.LeftMargin || Top != lp.TopMargin))
                Layout(lp.LeftMargin, lp.TopMargin, lp.LeftMargin + lp.Width, lp.TopMargin + lp.Height);
        }

        /// <summary>
        /// Sets the frame without the layout of a frame change, as a frame given at construction.
        /// </summary>
        public void PassFrame(RectangleF frame)
        {
            // Unlike the Frame setter, it doesn't skip an equal frame and doesn't redraw on a size
            // change.
            _frame = frame;
            ApplyFrame();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // If the frame has any width or height, the measured size is the frame's, whatever the
            // parent's spec says; a zero-sized frame keeps the base measurement.
            if (_frame.Width > 0 || _frame.Height > 0)
                SetMeasuredDimension((int)Math.Round(_frame.Width), (int)Math.Round(_frame.Height));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // A new frame lays the element's children out again, as the engine's views do.
            if (changed)
                _element?.LayoutChildren();
            // Each child Renderer goes to its own frame in this view's coordinates, replacing the
            // position the base layout gave it; other children keep the base layout.
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i) as Renderer;
                if (child == null)
                    continue;
                var f = child.Frame;
                child.Layout((int)Math.Round(f.X), (int)Math.Round(f.Y), (int)Math.Round(f.Right), (int)Math.Round(f.Bottom));
            }
        }

        #region Drawing

        public void Redraw(bool secondPass = true, bool doubleCacheRebuild = false)
        {
            // Redraw only marks state and invalidates. Drawing happens in a later OnDraw, so
            // several calls before it produce a single draw.
            _isDirty = true;
            _needsSecondPass = secondPass;
            _needsDoubleCacheRebuild = doubleCacheRebuild;
            Invalidate();
        }

        public void RefreshLayout()
        {
            // The element lays out first, so the layout pass and draw that follow use its new
            // child frames.
            _element?.LayoutChildren();
            RequestLayout();
            Redraw();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // A missing or disposed element draws nothing, which leaves only the transparent
            // background.
            if (_element == null || _element.IsDisposed)
                return;

            // The canvas is valid only during this call, so the adapter holds it just for Draw and
            // drops it afterwards.
            _adapter.Context = canvas;
            var clip = new Android.Graphics.Rect();
            // With partial drawing, the clip bounds are passed as the rect to draw. Otherwise, or
            // when the clip is empty, an empty rect is passed.
            var partial = UsePartialDrawing && canvas.GetClipBounds(clip);
            _element.Draw(partial ? new RectangleF(clip.Left, clip.Top, clip.Width(), clip.Height()) : default(RectangleF));
            _adapter.Context = null;
            _isDirty = false;
            _needsSecondPass = false;
        }

        public void DestroyCustomDrawingCache()
        {
            if (_cachedBitmap != null)
                ImageHelper.DestroyBitmap(ref _cachedBitmap);
            // The view is marked dirty even when no bitmap existed.
            _isDirty = true;
        }

        public void SetShadow()
        {
            // Elevation is in pixels, so 2 dp is converted for the screen density.
            Elevation = ScreenHelper.DpToPx(2);
        }

        public void SetEffects()
        {
            // A software layer renders this view and its children through the software pipeline
            // into an offscreen bitmap.
            SetLayerType(LayerType.Software, null);
        }

        #endregion

        #region Geometry

        public void ChangeAnchorPointToZero()
        {
            ChangeAnchorPoint(0, 0);
        }

        /// <summary>
        /// A null anchor keeps the current one. A given centre moves the stored frame so the anchor
        /// lands on it: anchor 0.5, centre X 100 and width 40 give frame X 80. The view itself
        /// moves only at the parent renderer's next OnLayout or a PassFrame, because the Frame
        /// setter now sees an equal frame and returns.
        /// </summary>
        public void ChangeAnchorPoint(float? anchorX = null, float? anchorY = null, float? centerX = null, float? centerY = null)
        {
            _anchorX = anchorX ?? _anchorX;
            _anchorY = anchorY ?? _anchorY;
            PivotX = _frame.Width * _anchorX;
            PivotY = _frame.Height * _anchorY;
            if (centerX.HasValue || centerY.HasValue)
            {
                var x = centerX.HasValue ? centerX.Value - _frame.Width * _anchorX : _frame.X;
                var y = centerY.HasValue ? centerY.Value - _frame.Height * _anchorY : _frame.Y;
                _frame = new RectangleF(x, y, _frame.Width, _frame.Height);
            }
        }

        public void Scale(float xs, float ys)
        {
            // Scaling happens around the anchor pivot and leaves the frame and layout unchanged.
            ScaleX = xs;
            ScaleY = ys;
        }

        public void SetPinchRecognizerScale(float scale)
        {
            // Does nothing when the element had no pinch listener at the last Element assignment.
            if (ScaleListener != null)
                ScaleListener.ScaleFactor = scale;
        }

        PointF ScreenOrigin()
        {
            var location = new int[2];
            GetLocationOnScreen(location);
            return new PointF(location[0], location[1]);
        }

        public PointF PointFromView(PointF point, Element fromElem)
        {
            // The point moves through screen coordinates: point plus fromElem's origin minus this
            // origin. A null element, or one without a native view, counts as the screen at (0,0).
            // For example, (5,5) from a view at (100,200) into this view at (90,150) gives
            // (15,55).
            var from = fromElem?.NativeView?.ScreenOrigin() ?? PointF.Empty;
            var to = ScreenOrigin();
            return new PointF(point.X + from.X - to.X, point.Y + from.Y - to.Y);
        }

        public PointF PointToView(PointF point, Element toElem)
        {
            // This is the reverse of PointFromView; a null target gives screen coordinates.
            var from = ScreenOrigin();
            var to = toElem?.NativeView?.ScreenOrigin() ?? PointF.Empty;
            return new PointF(point.X + from.X - to.X, point.Y + from.Y - to.Y);
        }

        public bool IsPointInside(PointF point)
        {
            // The point is in this view's own coordinates, and the right and bottom edges are
            // outside: a 100-wide frame accepts X from 0 to just under 100.
            return point.X >= 0 && point.Y >= 0 && point.X < _frame.Width && point.Y < _frame.Height;
        }

        public void MoveToFront()
        {
            BringToFront();
        }

        /// <summary>
        /// A view without a ViewGroup parent is left as it is.
        /// </summary>
        public void RemoveFromScreen()
        {
            (Parent as ViewGroup)?.RemoveView(this);
        }

        #endregion

        #region Animations

        /// <summary>
        /// Changes made between StartAnimations and EndAnimations take effect when they are made.
        /// </summary>
        public void StartAnimations(string anim)
        {
        }

        public void EndAnimations()
        {
            // Invalidating shows the changes made since StartAnimations on the next draw.
            Invalidate();
        }

        #endregion

        #region Gestures

        public GestureDetectorCompat GestureDetector { get; private set; }
        public ScaleGestureDetector ScaleDetector { get; private set; }
        public RendererScaleGestureListener ScaleListener { get; private set; }
        /// <summary>
        /// The gesture listener sets it when a long press is recognized, and EndGestures clears it
        /// on Up or Cancel. While it is set, moves go to the long press and the raw end and cancel
        /// events are withheld.
        /// </summary>
        public bool IsLongPressActive { get; private set; }

        void InitGestures()
        {
            // The listener reaches the renderer only through a weak reference, and the pinch
            // handlers read _element on each call, so after Dispose clears it they do nothing.
            GestureDetector = new GestureDetectorCompat(Context, new ElementGestureListener(this));
            if (_element.PinchListener)
            {
                ScaleListener = new RendererScaleGestureListener();
                ScaleListener.PinchActionBegan += (scale, x, y) => _element?.OnPinched(GestureRecognizerState.Began, scale, x, y);
                ScaleListener.PinchActionChanged += (scale, x, y) => _element?.OnPinched(GestureRecognizerState.Changed, scale, x, y);
                ScaleListener.PinchActionEnded += (scale, x, y) => _element?.OnPinched(GestureRecognizerState.Ended, scale, x, y);
                ScaleDetector = new ScaleGestureDetector(Context, ScaleListener);
            }
        }

        bool HasListeners
        {
            get
            {
                // An element that listens to nothing returns base handling, so its touches can
                // reach other views.
                return _element != null && (_element.TapListener || _element.DoubleTapListener || _element.LongPressListener
                    || _element.PanListener || _element.PinchListener || _element.CustomTouchInterception == true
                    || HandlesRawTouches(_element.GetType()));
            }
        }

        /// <summary>Elements that override the raw touch handlers (a pad, the signature corner) take touches too.</summary>
        static bool HandlesRawTouches(Type type)
        {
            // This runs on every touch. A type counts when a subclass, not Element, declares
            // either public handler.
            return new[] { "OnTouchesBegan", "OnTouchesEnded" }.Any(name => type.GetMethod(name).DeclaringType != typeof(Element));
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!UserInteractionEnabled || !HasListeners || _element.IsDisposed)
                return base.OnTouchEvent(e);

            var position = new PointF(e.GetX(), e.GetY());
            if (ScaleDetector != null)
            {
                // The listener gets the raw event before the detector runs, so its callbacks can
                // read it.
                ScaleListener.CurrentEvent = e;
                ScaleDetector.OnTouchEvent(e);
            }
            // While a pinch is in progress the gesture detector isn't fed, so the two-finger
            // movement raises no tap or pan through it.
            if (ScaleDetector == null || !ScaleDetector.IsInProgress)
                GestureDetector.OnTouchEvent(e);

            // Only Down, Move, Up and Cancel raise raw events; a second finger's PointerDown and
            // PointerUp raise none.
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _element.OnTouchesBegan(position);
                    break;
                // Once a long press is recognized the touch belongs to it: the raw touches were
                // cancelled, as iOS's recognizers cancel the touches of their view.
                case MotionEventActions.Move:
                    if (IsLongPressActive)
                        _element.OnLongPressed(position, GestureRecognizerState.Changed);
                    else
                        _element.OnTouchesMoved(position);
                    break;
                case MotionEventActions.Up:
                    if (!IsLongPressActive)
                        _element.OnTouchesEnded(position);
                    EndGestures(position, GestureRecognizerState.Ended);
                    break;
                case MotionEventActions.Cancel:
                    if (!IsLongPressActive)
                        _element.OnTouchesCanceled(position);
                    EndGestures(position, GestureRecognizerState.Cancelled);
                    break;
            }
            // Returning true claims the whole gesture, so its later events come here even when no
            // case matched.
            return true;
        }

        void EndGestures(PointF position, GestureRecognizerState state)
        {
            // Order matters: the long press ends first, then the pan, then InteractionEnded, which
            // runs on every Up and Cancel even when no gesture was active.
            if (_element == null)
                return;
            if (IsLongPressActive)
            {
                IsLongPressActive = false;
                _element.OnLongPressed(position, state);
            }
            if (_panning)
            {
                _panning = false;
                _element.OnPaned(position, state);
            }
            _element.InteractionEnded();
        }

        /// <summary>
        /// Maps the detector's gestures onto the element's events, for the gestures it listens to.
        /// </summary>
        class ElementGestureListener : Android.Views.GestureDetector.SimpleOnGestureListener
        {
            readonly WeakReference<Renderer> _owner;

            public ElementGestureListener(Renderer owner)
            {
                _owner = new WeakReference<Renderer>(owner);
            }

            Element Element
            {
                // Null once the renderer has been collected or its element cleared, and every
                // callback then does nothing.
                get { return _owner.TryGetTarget(out var r) ? r._element : null; }
            }

            static PointF At(MotionEvent e)
            {
                return new PointF(e.GetX(), e.GetY());
            }

            public override bool OnDown(MotionEvent e)
            {
                // The detector goes on to recognize taps, scrolls and long presses for a gesture
                // only if OnDown returns true.
                return true;
            }

            public override bool OnSingleTapUp(MotionEvent e)
            {
                var element = Element;
                // This fires on lift without waiting and is used only when the element has no
                // double-tap listener, so a plain tap has no delay.
                if (element == null || !element.TapListener || element.DoubleTapListener || !element.TapShouldBegin())
                    return false;
                element.OnTapped(At(e), GestureRecognizerState.Ended);
                return true;
            }

            public override bool OnSingleTapConfirmed(MotionEvent e)
            {
                var element = Element;
                // This fires only after the double-tap timeout passes without a second tap, so
                // with a double-tap listener a single tap arrives late but never together with a
                // double tap.
                if (element == null || !element.TapListener || !element.DoubleTapListener || !element.TapShouldBegin())
                    return false;
                element.OnTapped(At(e), GestureRecognizerState.Ended);
                return true;
            }

            public override bool OnDoubleTap(MotionEvent e)
            {
                var element = Element;
                if (element == null || !element.DoubleTapListener || !element.DoubleTapShouldBegin())
                    return false;
                element.OnDoubleTapped(At(e), GestureRecognizerState.Ended);
                return true;
            }

            public override void OnLongPress(MotionEvent e)
            {
                // The raw touch is cancelled before Began, so the element sees OnTouchesCanceled
                // and then the long press; Up and Cancel then skip the raw end events.
                if (!_owner.TryGetTarget(out var renderer) || renderer._element == null || !renderer._element.LongPressListener)
                    return;
                renderer.IsLongPressActive = true;
                renderer._element.OnTouchesCanceled(At(e));
                renderer._element.OnLongPressed(At(e), GestureRecognizerState.Began);
            }

            public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                // e2 is the current event; the scroll distances are ignored and only its position
                // is passed. A running long press blocks panning.
                if (!_owner.TryGetTarget(out var renderer) || renderer._element == null || !renderer._element.PanListener || renderer.IsLongPressActive)
                    return false;
                renderer._element.OnPaned(At(e2), renderer._panning ? GestureRecognizerState.Changed : GestureRecognizerState.Began);
                renderer._panning = true;
                return true;
            }
        }

        #endregion

        public T Resolve<T>()
        {
            return Container.Instance.Resolve<T>();
        }

        public string GetString(string key)
        {
            return Container.Instance.Resolve<ILocalization>().GetString(key);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The element and detectors are released before base disposal, so any later
                // callback finds null and returns.
                DestroyCustomDrawingCache();
                ScaleListener?.Dispose();
                ScaleListener = null;
                ScaleDetector = null;
                GestureDetector = null;
                _element = null;
                ViewTag = null;
            }
            base.Dispose(disposing);
        }
    }
}
