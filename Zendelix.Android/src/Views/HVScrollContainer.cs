/*
 * A RelativeLayout that puts a main scroll area inside a frame: a top and a bottom horizontal
 * strip, a left vertical strip, and two left corner panes, all scrolled together by this view's
 * own touch handling. The inner VScroll and HScroll views ignore touches. OnInterceptTouchEvent
 * claims a gesture once the finger passes the touch slop, and OnTouchEvent turns finger movement
 * into clamped offsets for ApplyScrollOffset, which moves each strip on its own axis. Flings run
 * through a Scroller that a 10 ms timer steps, and pinches are raised as OnPinched. The container
 * setters add views into the inner scroll views, so they run after construction.
 */
using System;
using System.Drawing;
using System.Timers;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using Zendelix.Enums;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Renderers;

namespace Zendelix.Views
{
    public class HVScrollContainer : RelativeLayout, View.IOnTouchListener
    {
        /// <summary>
        /// Width kept for the left strip. The top and bottom strips are inset by it, the corner
        /// panes take it as their width, and the horizontal scroll bounds add it. The setters read
        /// it only when a container is assigned, so set it first.
        /// </summary>
        public int LeftMargin { get; set; }

        /// <summary>
        /// Height of the top strip's area. It is used as the left strip's top margin, as the top
        /// corner pane's height, and in the vertical scroll bounds.
        /// </summary>
        public int TopMargin { get; set; }

        /// <summary>
        /// Height of the bottom strip's area. It is used as the left strip's bottom margin, as the
        /// bottom corner pane's height, and in the vertical scroll bounds.
        /// </summary>
        public int BottomMargin { get; set; }

        /// <summary>
        /// When false, OnInterceptTouchEvent never claims a move, so children keep the gesture.
        /// OnTouchEvent does not read this flag.
        /// </summary>
        public bool CanScroll { get; set; }

        public delegate void OnScrollChangedHandler(int l, int t);

        /// <summary>
        /// Raised by ApplyScrollOffset with the offsets it was asked for, which can differ from
        /// where the inner views actually settle.
        /// </summary>
        public event OnScrollChangedHandler ScrollChanged;

        public delegate void OnLayoutEventHandler(bool changed, int left, int top, int right, int bottom);

        /// <summary>
        /// Raised from OnLayout, at most once over this view's lifetime.
        /// </summary>
        public event OnLayoutEventHandler OnLayoutTriggered;

        /// <summary>
        /// Assigned containers are held only through weak references. Each getter returns null
        /// before assignment or once the target is gone, which is why ContentContainer is
        /// null-checked wherever it is used.
        /// </summary>
        private WeakReference wContentContainer;
        private WeakReference wLeftContainer;
        private WeakReference wTopContainer;
        private WeakReference wBottomContainer;
        private WeakReference wLeftTopContainer;
        private WeakReference wLeftBottomContainer;

        /// <summary>
        /// Set first in Dispose. ApplyScrollOffset and the posted fling steps check it so they
        /// never touch views that have been released.
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// Pixel distance the finger must travel from the down point before the gesture counts as a
        /// scroll and is taken from the children.
        /// </summary>
        private int _touchSlop;
        /// <summary>
        /// Set once the slop is passed, so later moves are intercepted without measuring again. It
        /// is cleared on down, up and cancel.
        /// </summary>
        private bool _isScrolling;
        /// <summary>
        /// Produces the fling positions. ForceFinished on each down and each new fling stops a
        /// running one.
        /// </summary>
        private Scroller _scroller;

        /// <summary>
        /// Flipped to false after the first OnLayoutTriggered call.
        /// </summary>
        private bool _canTriggerOnLayout = true;


        /// <summary>
        /// The inner views are created once in Initialize and are null after Dispose.
        /// </summary>
        private ScrollView _mainScroll;
        private ScrollView _leftScroll;
        private RelativeLayout _leftTopContainer;
        private RelativeLayout _leftBottomContainer;
        private HorizontalScrollView _topScroll;
        private HorizontalScrollView _bottomScroll;


        /// <summary>
        /// Exposes the inner views to callers. Scrolling them directly bypasses the syncing in
        /// ApplyScrollOffset.
        /// </summary>
        public ScrollView MainScroll
        {
            get
            {
                return _mainScroll;
            }
        }

        public HorizontalScrollView TopScroll
        {
            get
            {
                return _topScroll;
            }
        }

        public HorizontalScrollView BottomScroll
        {
            get
            {
                return _bottomScroll;
            }
        }

        public ScrollView LeftScroll
        {
            get
            {
                return _leftScroll;
            }
        }

        /// <summary>
        /// The view with id 111 inside ContentContainer, looked up once after construction. While
        /// its long press is active, this container neither intercepts nor scrolls.
        /// </summary>
        private Renderers.Renderer _child;

        /// <summary>
        /// Sees every event in OnTouchEvent so it can report flings through gestureListener.
        /// </summary>
        private GestureDetectorCompat mDetector;
        private HVScrollGestureListener gestureListener;
        /// <summary>
        /// Fed from OnTouch, before OnTouchEvent runs, and checked in OnInterceptTouchEvent so a
        /// pinch is never taken over as a scroll.
        /// </summary>
        private ScaleGestureDetector sDetector;
        private RendererScaleGestureListener scaleGestureListener;

        /// <summary>
        /// Reads the main scroll's position. Setting it jumps every strip there without animation
        /// and raises ScrollChanged.
        /// </summary>
        public System.Drawing.Point ScrollPos
        {
            get
            { return new Point(_mainScroll.ScrollX, _mainScroll.ScrollY); }
            set
            { this.ApplyScrollOffset(value.X, value.Y); }
        }

        public int ScrollX
        {
            get
            { return _mainScroll.ScrollX; }
            set
            { ApplyScrollOffset(value, _mainScroll.ScrollY); }
        }

        public int ScrollY
        {
            get
            { return _mainScroll.ScrollY; }
            set
            { ApplyScrollOffset(_mainScroll.ScrollX, value); }
        }

        /// <summary>
        /// The setter adds the view into the main scroll. Assign it only once: a ScrollView holds a
        /// single direct child and rejects a second.
        /// </summary>
        public ViewGroup ContentContainer
        {
            get
            {
                if (this.wContentContainer == null)
                    return null;

                return this.wContentContainer.Target as ViewGroup;
            }
            set
            {
                this.wContentContainer = new WeakReference(value);
                _mainScroll.AddView(this.ContentContainer);
            }
        }

        /// <summary>
        /// The top and bottom margins are copied onto the left strip at assignment, keeping it
        /// clear of the corner panes. Changing the margins later does not move it.
        /// </summary>
        public ViewGroup LeftContainer
        {
            get
            {
                if (this.wLeftContainer == null)
                    return null;

                return this.wLeftContainer.Target as ViewGroup;
            }
            set
            {
                wLeftContainer = new WeakReference(value);
                (_leftScroll.LayoutParameters as LayoutParams).TopMargin = this.TopMargin;
                (_leftScroll.LayoutParameters as LayoutParams).BottomMargin = this.BottomMargin;
                _leftScroll.AddView(this.LeftContainer);
            }
        }

        /// <summary>
        /// The top strip is inset by LeftMargin as it is at assignment, so its content lines up
        /// with the main area's columns.
        /// </summary>
        public ViewGroup TopContainer
        {
            get
            {
                if (this.wTopContainer == null)
                    return null;

                return this.wTopContainer.Target as ViewGroup;
            }
            set
            {
                this.wTopContainer = new WeakReference(value);
                (_topScroll.LayoutParameters as LayoutParams).LeftMargin = LeftMargin;
                _topScroll.AddView(this.TopContainer);
            }
        }

        /// <summary>
        /// The bottom strip is inset by LeftMargin, read at assignment, to match the main area.
        /// </summary>
        public ViewGroup BottomContainer
        {
            get
            {
                if (this.wBottomContainer == null)
                    return null;

                return this.wBottomContainer.Target as ViewGroup;
            }
            set
            {
                this.wBottomContainer = new WeakReference(value);
                (_bottomScroll.LayoutParameters as LayoutParams).LeftMargin = LeftMargin;
                _bottomScroll.AddView(this.BottomContainer);
            }
        }

        /// <summary>
        /// The corner pane is sized LeftMargin by TopMargin at assignment. It does not scroll.
        /// </summary>
        public RelativeLayout LeftTopContainer
        {
            get
            {
                if (this.wLeftTopContainer == null)
                    return null;

                return this.wLeftTopContainer.Target as RelativeLayout;
            }
            set
            {
                this.wLeftTopContainer = new WeakReference(value);
                (_leftTopContainer.LayoutParameters as LayoutParams).Width = LeftMargin;
                (_leftTopContainer.LayoutParameters as LayoutParams).Height = TopMargin;
                _leftTopContainer.AddView(this.LeftTopContainer);
            }
        }

        /// <summary>
        /// The corner pane is sized LeftMargin by BottomMargin at assignment. It does not scroll.
        /// </summary>
        public RelativeLayout LeftBottomContainer
        {
            get
            {
                if (this.wLeftBottomContainer == null)
                    return null;

                return this.wLeftBottomContainer.Target as RelativeLayout;
            }
            set
            {
                this.wLeftBottomContainer = new WeakReference(value);
                (_leftBottomContainer.LayoutParameters as LayoutParams).Width = LeftMargin;
                (_leftBottomContainer.LayoutParameters as LayoutParams).Height = BottomMargin;
                _leftBottomContainer.AddView(this.LeftBottomContainer);
            }
        }


        /// <summary>
        /// Takes the wider of the content and the top strip's content, so scrolling is enabled if
        /// either overflows. It also expects TopContainer to be assigned. It logs and returns 0
        /// when there is no content.
        /// </summary>
        public float MaxWidth
        {
            get
            {
                if (this.ContentContainer == null)
                {
                    Analytics.TrackException("HVScrollContainer", new Exception("ContentContainer in MaxWidth is null"));
                    return 0;
                }
                return Math.Max(this.ContentContainer.Width, TopContainer.Width);
            }
        }

        /// <summary>
        /// Takes the taller of the content and the left strip's content. It also expects
        /// LeftContainer to be assigned. It logs and returns 0 when there is no content.
        /// </summary>
        public float MaxHeight
        {
            get
            {
                if (this.ContentContainer == null)
                {
                    Analytics.TrackException("HVScrollContainer", new Exception("ContentContainer in MaxHeight is null"));
                    return 0;
                }
                return Math.Max(this.ContentContainer.Height, LeftContainer.Height);
            }
        }
        public HVScrollContainer(Context context) : base(context)
        {
            Initialize();
        }

        public HVScrollContainer(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public HVScrollContainer(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        public HVScrollContainer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        /// <summary>
        /// Shared setup for every constructor. It builds the fixed view tree, the scroller, the
        /// detectors and the touch listener.
        /// </summary>
        private void Initialize()
        {
            this.CanScroll = true;

            using (var vc = ViewConfiguration.Get(this.Context))
            {
                // Size of the scrolling "deadzone" before we can scroll
                if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
                    _touchSlop = vc.ScaledTouchSlop * 2;
                else // Higher on honeycomb & gingerbread
                    _touchSlop = vc.ScaledTouchSlop * 3;
            }

            #region View Hierarchy
            // These ids must be distinct within this layout, because the layout rules below refer
            // to siblings by id.
            _mainScroll = new VScroll(this.Context) { Id = 1 };
            // Scroll bars are hidden on the strips, so only the main area shows them.
            _leftScroll = new VScroll(this.Context) { Id = 2, VerticalScrollBarEnabled = false };
            _topScroll = new HScroll(this.Context) { Id = 3, HorizontalScrollBarEnabled = false };
            _bottomScroll = new HScroll(this.Context) { Id = 5, HorizontalScrollBarEnabled = false };

            _leftTopContainer = new RelativeLayout(this.Context) { Id = 4 };
            _leftBottomContainer = new RelativeLayout(this.Context) { Id = 6 };

            // Top Layout
            using (var topParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent))
            {
                // The top strip spans the full width at the top. Its LeftMargin, set later, leaves
                // room for the corner pane.
                topParams.AddRule(LayoutRules.AlignParentTop);
                topParams.AddRule(LayoutRules.AlignParentEnd);

                this.AddView(_topScroll, topParams);
            }

            // Bottom Layout
            using (var bottomParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent))
            {
                bottomParams.AddRule(LayoutRules.AlignParentBottom);
                bottomParams.AddRule(LayoutRules.AlignParentEnd);

                this.AddView(_bottomScroll, bottomParams);
            }

            // Main Layout
            using (var mainParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent))
            {
                // The main area fills the space left between the top strip, the left strip and the
                // bottom strip.
                mainParams.AddRule(LayoutRules.Below, _topScroll.Id);
                mainParams.AddRule(LayoutRules.RightOf, _leftScroll.Id);
                mainParams.AddRule(LayoutRules.Above, _bottomScroll.Id);

                this.AddView(_mainScroll, mainParams);
            }

            // Left Layout
            using (var leftParams = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent))
            {
                // The left strip runs the full height. The margins set by LeftContainer keep its
                // content between the two corners.
                leftParams.AddRule(LayoutRules.AlignParentStart);
                leftParams.AddRule(LayoutRules.AlignParentTop);

                this.AddView(_leftScroll, leftParams);
            }

            // Left Top Container
            using (var topLeftParams = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent))
            {
                topLeftParams.AddRule(LayoutRules.AlignParentStart);
                topLeftParams.AddRule(LayoutRules.AlignParentTop);

                // The corner panes are added after the strips, so they draw over any strip area
                // they overlap.
                this.AddView(_leftTopContainer, topLeftParams);
            }

            // Left Bottom Container
            using (var bottomLeftParams = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent))
            {
                bottomLeftParams.AddRule(LayoutRules.AlignParentStart);
                bottomLeftParams.AddRule(LayoutRules.AlignParentBottom);

                this.AddView(_leftBottomContainer, bottomLeftParams);
            }
            #endregion

            this._scroller = new Scroller(this.Context);

            // Create our gesture detector and gesture listener.
            this.mDetector = new GestureDetectorCompat(this.Context, this.gestureListener = new HVScrollGestureListener());
            // Detected flings start the timer-driven scroll in HandleFlingEvent.
            this.gestureListener.FlingEvent += HandleFlingEvent;

            //pinch recognizer        
            this.sDetector = new ScaleGestureDetector(this.Context, this.scaleGestureListener = new RendererScaleGestureListener());
            // Each pinch phase is forwarded as OnPinched with the matching GestureRecognizerState.
            // Nothing is raised when no handler is attached.
            this.scaleGestureListener.PinchActionBegan += (float scaleFactor, float spanX, float spanY) =>
            {
                if (this.OnPinched != null)
                    this.OnPinched(GestureRecognizerState.Began, scaleFactor, spanX, spanY);
            };
            this.scaleGestureListener.PinchActionChanged += (float scaleFactor, float spanX, float spanY) =>
            {
                if (this.OnPinched != null)
                    this.OnPinched(GestureRecognizerState.Changed, scaleFactor, spanX, spanY);
            };
            this.scaleGestureListener.PinchActionEnded += (float scaleFactor, float spanX, float spanY) =>
            {
                if (this.OnPinched != null)
                    this.OnPinched(GestureRecognizerState.Ended, scaleFactor, spanX, spanY);
            };

            // Runs after the constructor returns, giving the creator a chance to assign
            // ContentContainer first. If it is still null, this logs, _child stays null, and
            // long-press checks are skipped.
            this.Post(() =>
            {
                if (this.ContentContainer == null)
                {
                    Analytics.TrackException("HVScrollContainer", new Exception("ContentContainer in Initialize is null"));
                    return;
                }
                _child = this.ContentContainer.FindViewById(111) as Renderers.Renderer;
            });

            // OnTouch then runs before OnTouchEvent. When it returns true, Android does not call
            // OnTouchEvent, so no panning or fling detection happens during a pinch or long press.
            this.SetOnTouchListener(this);
        }

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so HandleElapsed only
        /// posts the scroll back to the UI thread.
        /// </summary>
        private Timer _flingTimer;

        /// <summary>
        /// Scrolls the view smoothly to the given point
        /// </summary>
        public void SmoothScrollTo(System.Drawing.Point p)
        {
            this.SmoothScrollTo(p.X, p.Y);
        }

        /// <summary>
        /// Scrolls the view smoothly to the given position
        /// </summary>
        public void SmoothScrollTo(int x, int y)
        {
            // A smooth scroll animates each inner view on its own, and ScrollChanged is raised at
            // once with the target position.
            this.ApplyScrollOffset(x, y, true);
        }

        /// <summary>
        /// Copying to a handler check avoids calling a null event when no one subscribed.
        /// </summary>
        private void OnScrollChanged(int x, int y)
        {
            if (this.ScrollChanged != null)
                this.ScrollChanged(x, y);
        }

        #region Fling Implementation

        /// <summary>
        /// The velocities are negated because a finger flung left, with negative velocity, should
        /// raise ScrollX. The upper bounds are the content size minus the visible area. For
        /// example, content 1500 wide, view 1000 and LeftMargin 100 gives a max x of 600.
        /// </summary>
        private void HandleFlingEvent(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {

            if (this.ContentContainer == null)
            {
                Analytics.TrackException("HVScrollContainer", new Exception("ContentContainer in HandleFlingEvent is null"));
                return;
            }

            // Stops any fling still running, so the new one starts from the current scroll
            // position.
            this._scroller.ForceFinished(true);

            this._scroller.Fling(
                _mainScroll.ScrollX, // start x
                _mainScroll.ScrollY, // start y
                -(int)velocityX, // velocity x
                -(int)velocityY, // velocity y
                0, // min x
                this.ContentContainer.Width - this.Width + LeftMargin, // max x
                0, // min y
                this.ContentContainer.Height - this.Height + TopMargin + BottomMargin);



            // A fling during another fling replaces the old timer, so only one ever steps the
            // scroller.
            if (this._flingTimer != null)
            {
                this._flingTimer.Elapsed -= HandleElapsed;
                this._flingTimer.Stop();
                this._flingTimer.Dispose();
            }
            // A 10 ms interval gives about 100 position updates a second.
            this._flingTimer = new global::System.Timers.Timer(10);
            this._flingTimer.Elapsed += HandleElapsed;
            this._flingTimer.Start();
        }

        private void HandleElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {

            // Advances CurrX and CurrY to the scroller's position for the current time.
            this._scroller.ComputeScrollOffset();

            // Once the fling ends, the timer is torn down. The final position is still posted
            // below.
            if (this._scroller.IsFinished)
            {
                this._flingTimer.Stop();
                this._flingTimer.Elapsed -= HandleElapsed;
                this._flingTimer.Dispose();
                this._flingTimer = null;
            }

            // Scrolling must happen on the UI thread. The dispose check covers steps queued before
            // Dispose ran.
            this.Post(() =>
            {
                if (!this._isDisposed)
                    this.ApplyScrollOffset(this._scroller.CurrX, this._scroller.CurrY);
            });
        }

        #endregion

        public void SetPinchRecognizerScale(float scale)
        {
            this.scaleGestureListener.ScaleFactor = scale;
        }

        public delegate void OnPinchedHandler(GestureRecognizerState recognizerState, float recognizerScale, float spanX, float spanY);

        /// <summary>
        /// Cleared in Dispose. Handlers receive the pinch listener's scale and spans.
        /// </summary>
        public event OnPinchedHandler OnPinched;



        /// <summary>
        /// Decides whether to take the gesture from the children. An active pinch or long press
        /// always leaves it with them.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (this.sDetector != null && this.sDetector.IsInProgress)
                return false;

            if (this._child != null && this._child.IsLongPressActive)
                return false;

            var curPos = new PointF(ev.GetX(), ev.GetY());

            // Records the finger point and the current scroll offsets as the base for
            // OnTouchEvent's deltas. It stops a fling and returns false so children still get the
            // down.
            if (ev.Action == MotionEventActions.Down)
            {
                this._isScrolling = false;
                this._scroller.ForceFinished(true);

                this._scrollStart = curPos;
                this._scrollXOld = this._mainScroll.ScrollX;
                this._scrollYOld = this._mainScroll.ScrollY;
                return false;
            }

            if (ev.Action == MotionEventActions.Move)
            {
                if (this._isScrolling)
                {
                    // We're currently scrolling, so yes, intercept the 
                    // touch event!
                    return this.CanScroll;
                }

                // With a slop of, say, 16, a move of 10 pixels leaves the event with the children,
                // while a move of 20 starts scrolling. The cast truncates the distance before
                // comparing.
                if ((int)MathHelper.DistanceBetweenPoints(this._scrollStart, curPos) > this._touchSlop)
                {
                    this._isScrolling = true;

                    // All subsequent measurements for scroll requests should be against
                    // the current reported position, not the initial touch down event coords
                    // this alters calculations slightly but makes the control feel much more natural.

                    this._scrollStart.X = curPos.X;
                    this._scrollStart.Y = curPos.Y;
                    return this.CanScroll;
                }
                else
                {
                    // The scroll distance has not been exceeded, so let the child
                    // get the event chain.
                    return false;
                }
            }

            // The gesture is over, so the state is cleared for the next down.
            if (ev.Action == MotionEventActions.Cancel || ev.Action == MotionEventActions.Up)
            {
                this.ResetScrollState();
                return false;
            }

            if ((int)ev.Action == 0x00000105)
                return false;

            // If we reach this point, we're already tracking a scroll event, so
            // intecept the touch event to stop the child from attempting any work.
            return this.CanScroll;
        }

        /// <summary>
        /// Sets CurrentEvent before feeding the scale detector so the pinch listener can read the
        /// raw event. During a long press, returning true swallows the event.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (this._child != null && this._child.IsLongPressActive)
                return true;

            if (this.sDetector != null)
            {
                this.scaleGestureListener.CurrentEvent = e;
                this.sDetector.OnTouchEvent(e);

                if (this.sDetector.IsInProgress)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Scroll offsets at the gesture's base point. Each move adds the finger delta to them
        /// rather than to the last applied position.
        /// </summary>
        private int _scrollXOld;
        private int _scrollYOld;
        /// <summary>
        /// Finger position the move delta is measured from. It is reset when an axis hits its
        /// bound.
        /// </summary>
        private PointF _scrollStart;

        /// <summary>
        /// Every event first goes to the gesture detector so flings are seen, and the event wrapper
        /// is disposed once handling ends.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            try
            {

                if (this.mDetector != null)
                    this.mDetector.OnTouchEvent(e);

                var curPos = new PointF(e.GetX(), e.GetY());

                switch (e.Action)
                {
                    // Called whenever a finger moves along the screen
                    case MotionEventActions.Move:

                        if (this.ContentContainer == null)
                        {
                            Analytics.TrackException("HVScrollContainer", new Exception("ContentContainer in OnTouchEvent is null"));
                            return false;
                        }

                        bool changedX = false;
                        bool changedY = false;
                        int offsizeX = 0;
                        int offsetY = 0;

                        // Scroll X
                        if (MaxWidth + LeftMargin > this.Width)
                        {
                            float dxOffset = _scrollStart.X - curPos.X;
                            int dx = (int)(_scrollXOld + dxOffset);
                            // Past a bound, the base is moved to the current finger point and
                            // scroll position. Reversing direction then scrolls at once instead of
                            // first winding back the overshoot, and this axis keeps its current
                            // offset.
                            if (!this.VerifyScrollOffset(ref dx, this.ContentContainer.Width, this.Width, this.LeftMargin, out changedX))
                            {
                                this._scrollStart.X = curPos.X; // Updates the start position to match the most recent boundary
                                _scrollXOld = _mainScroll.ScrollX;
                                dx = _mainScroll.ScrollX;
                            }
                            offsizeX = dx;
                        }

                        // Scroll Y
                        if (MaxHeight + TopMargin + BottomMargin > this.Height)
                        {
                            float dyOffset = _scrollStart.Y - curPos.Y;
                            int dy = (int)(_scrollYOld + dyOffset);
                            if (!this.VerifyScrollOffset(ref dy, this.ContentContainer.Height, this.Height, TopMargin + BottomMargin, out changedY))
                            {
                                this._scrollStart.Y = curPos.Y; // Updates the start position to match the most recent boundary
                                _scrollYOld = _mainScroll.ScrollY;
                                dy = _mainScroll.ScrollY;
                            }
                            offsetY = dy;
                        }

                        // Apply Scroll
                        if (changedX || changedY)
                            this.ApplyScrollOffset(offsizeX, offsetY);

                        return true;

                    // Called whenever a user raises their finger off the screen            
                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        this.ResetScrollState();
                        return true;
                }

                // Down and other actions fall through to the base RelativeLayout handling.
                return base.OnTouchEvent(e);
            }
            finally
            {
                e.Dispose();
            }
        }

        private void ResetScrollState()
        {
            this._isScrolling = false;
            this._scrollStart = default(PointF);
            this._scrollXOld = 0;
            this._scrollYOld = 0;
        }

        /// <summary>
        /// Returns true and leaves dim alone when it is within range. A negative dim becomes 0.
        /// Above containerDim - thisDim + margin, dim is set to containerDim - thisDim. For
        /// example, 1500, 1000, 100 and dim 650 gives 500 and false, while dim 300 gives true.
        /// </summary>
        private bool VerifyScrollOffset(ref int dim, int containerDim, int thisDim, int margin, out bool changed)
        {
            if (dim < 0)
            {
                dim = 0;
                changed = false;
            }
            else if (dim > containerDim - thisDim + margin)
            {
                dim = containerDim - thisDim;
                changed = false;
            }
            else
                changed = true;

            return changed;
        }

        /// <summary>
        /// The main area moves on both axes, the top and bottom strips on x only, and the left
        /// strip on y only, so the headers stay aligned with the content. Calls after Dispose do
        /// nothing.
        /// </summary>
        private void ApplyScrollOffset(int x, int y, bool smooth = false)
        {
            if (!this._isDisposed)
            {
                if (smooth)
                {
                    this._mainScroll.SmoothScrollTo(x, y);
                    this._topScroll.SmoothScrollTo(x, 0);
                    this._bottomScroll.SmoothScrollTo(x, 0);
                    this._leftScroll.SmoothScrollTo(0, y);
                }
                else
                {
                    this._mainScroll.ScrollTo(x, y);
                    this._topScroll.ScrollTo(x, 0);
                    this._bottomScroll.ScrollTo(x, 0);
                    this._leftScroll.ScrollTo(0, y);
                }

                this.OnScrollChanged(x, y);
            }
        }


        /// <summary>
        /// The flag is cleared only after a handler has run, so a handler attached after the first
        /// layouts still gets one call.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            if (this._canTriggerOnLayout && this.OnLayoutTriggered != null)
            {
                this.OnLayoutTriggered(changed, left, top, right, bottom);
                this._canTriggerOnLayout = false; // make sure it only gets triggered once so it doesn't stuck into a loop
            }
        }

        /// <summary>
        /// The flag is set first so queued fling steps skip work, then the timer, listeners,
        /// detectors and inner views are released in turn.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._isDisposed = true;

                // Stops the fling timer
                if (this._flingTimer != null)
                {
                    this._flingTimer.Elapsed -= HandleElapsed;
                    this._flingTimer.Stop();
                    this._flingTimer.Dispose();
                    this._flingTimer = null;
                }

                // Removes all the containing views
                this.RemoveAllViews();

                // Release pinch events
                this.OnPinched = null;
                // Removing this view as its own touch listener drops the reference the listener
                // held to it.
                this.SetOnTouchListener(null);

                if (this.gestureListener != null)
                {
                    this.gestureListener.FlingEvent -= HandleFlingEvent;
                    this.gestureListener.Dispose();
                    this.gestureListener = null;
                }
                if (this.mDetector != null)
                {
                    this.mDetector.Dispose();
                    this.mDetector = null;
                }
                if (this.scaleGestureListener != null)
                {
                    this.scaleGestureListener.Dispose();
                    this.scaleGestureListener = null;
                }
                if (this.sDetector != null)
                {
                    this.sDetector.Dispose();
                    this.sDetector = null;
                }
                if (this._scroller != null)
                {
                    this._scroller.Dispose();
                    this._scroller = null;
                }

                // Each inner view is emptied before disposal, so assigned containers are detached
                // from it.
                if (this._mainScroll != null)
                {
                    // Remove all the child views inside the scroll first
                    this._mainScroll.RemoveAllViews();
                    // Free the unmanaged object
                    this._mainScroll.Dispose();
                    this._mainScroll = null;
                }
                if (this._leftScroll != null)
                {
                    // Remove all the child views inside the scroll first
                    this._leftScroll.RemoveAllViews();
                    // Free the unmanaged object
                    this._leftScroll.Dispose();
                    this._leftScroll = null;
                }
                if (this._topScroll != null)
                {
                    // Remove all the child views inside the scroll first
                    this._topScroll.RemoveAllViews();
                    // Free the unmanaged object
                    this._topScroll.Dispose();
                    this._topScroll = null;
                }
                if (this._bottomScroll != null)
                {
                    // Remove all the child views inside the scroll first
                    this._bottomScroll.RemoveAllViews();
                    // Free the unmanaged object
                    this._bottomScroll.Dispose();
                    this._bottomScroll = null;
                }
                if (this._leftTopContainer != null)
                {
                    // Remove all the child views inside the scroll first
                    this._leftTopContainer.RemoveAllViews();
                    // Free the unmanaged object
                    this._leftTopContainer.Dispose();
                    this._leftTopContainer = null;
                }
                if (this._leftBottomContainer != null)
                {
                    // Remove all the child views inside the scroll first
                    this._leftBottomContainer.RemoveAllViews();
                    // Free the unmanaged object
                    this._leftBottomContainer.Dispose();
                    this._leftBottomContainer = null;
                }

                // The weak references are dropped so the getters return null after disposal.
                this.wContentContainer = null;
                this.wLeftContainer = null;
                this.wTopContainer = null;
                this.wBottomContainer = null;
                this.wLeftTopContainer = null;
                this.wLeftBottomContainer = null;
            }

            // The base Dispose runs for both disposing and finalizer calls.
            base.Dispose(disposing);
        }
    }
}
