// Stand-in for Android.Views input and windows: motion and key events, gesture detectors fed
// with those events, menus built from menu XML, the layout inflater, windows and animations
// (which end at once).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    [Flags]
    public enum MotionEventActions
    {
        Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6,
        Pointer1Down = 5, Pointer1Up = 6, Pointer2Down = 261, Pointer2Up = 262,
        Mask = 255, PointerIndexMask = 65280, PointerIndexShift = 8
    }

    public partial class MotionEvent : Java.Lang.Object
    {
        readonly float[] _xs, _ys;

        MotionEvent(long downTime, long eventTime, MotionEventActions action, float[] xs, float[] ys)
        {
            DownTime = downTime; EventTime = eventTime; Action = action; _xs = xs; _ys = ys;
        }

        public MotionEventActions Action { get; private set; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public int ActionIndex => ((int)Action & (int)MotionEventActions.PointerIndexMask) >> 8;
        public long EventTime { get; }
        public long DownTime { get; }
        public int PointerCount => _xs.Length;
        public float RawX { get; private set; }
        public float RawY { get; private set; }
        public float GetX() => _xs[0];
        public float GetY() => _ys[0];
        public float GetX(int pointerIndex) => _xs[pointerIndex];
        public float GetY(int pointerIndex) => _ys[pointerIndex];
        public float X => _xs[0];
        public float Y => _ys[0];
        /// <summary>
        /// The id equals the index here; Android keeps a pointer's id fixed while indices shift as
        /// other pointers lift.
        /// </summary>
        public int GetPointerId(int pointerIndex) => pointerIndex;
        public int FindPointerIndex(int pointerId) => pointerId < PointerCount ? pointerId : -1;
        /// <summary>
        /// Fixed values: pressure is always 1 and the meta state 0, whatever Obtain was given.
        /// </summary>
        public float Pressure => 1f;
        public MetaKeyStates MetaState => 0;
        public void SetAction(MotionEventActions action) => Action = action;
        /// <summary>
        /// Moves only pointer 0; Android's setLocation shifts every pointer by the offset that puts
        /// the first one at (x, y).
        /// </summary>
        public void SetLocation(float x, float y) { _xs[0] = x; _ys[0] = y; }
        public void OffsetLocation(float dx, float dy) { for (var i = 0; i < _xs.Length; i++) { _xs[i] += dx; _ys[i] += dy; } }
        public void Recycle() { }

        /// <summary>A copy moved by (dx, dy): what a child sees of its parent's event.</summary>
        internal MotionEvent Offset(float dx, float dy)
        {
            var e = new MotionEvent(DownTime, EventTime, Action, _xs.Select(x => x + dx).ToArray(), _ys.Select(y => y + dy).ToArray()) { RawX = RawX, RawY = RawY };
            return e;
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent(downTime, eventTime, action, new[] { x }, new[] { y }) { RawX = x, RawY = y };

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
            => Obtain(downTime, eventTime, action, x, y, (int)metaState);

        /// <summary>A multi-touch event (the host's pinch).</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float[] xs, float[] ys)
            => new MotionEvent(downTime, eventTime, action, xs, ys) { RawX = xs[0], RawY = ys[0] };

        public static MotionEvent Obtain(MotionEvent other) => other.Offset(0, 0);
    }

    [Flags]
    public enum MetaKeyStates { None = 0, ShiftOn = 1, AltOn = 2 }

    public enum Keycode { Unknown = 0, Back = 4, Enter = 66, Del = 67, Menu = 82, Search = 84, VolumeUp = 24, VolumeDown = 25 }
    public enum KeyEventActions { Down = 0, Up = 1 }

    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public int RepeatCount => 0;
    }

    public partial class GestureDetector : Java.Lang.Object
    {
        public partial interface IOnGestureListener : Android.Runtime.IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        public partial interface IOnDoubleTapListener : Android.Runtime.IJavaObject
        {
            bool OnDoubleTap(MotionEvent e);
            bool OnDoubleTapEvent(MotionEvent e);
            bool OnSingleTapConfirmed(MotionEvent e);
        }

        public partial class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            public virtual bool OnDoubleTap(MotionEvent e) => false;
            public virtual bool OnDoubleTapEvent(MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }

        const int TouchSlop = 16, DoubleTapTimeout = 300, LongPressTimeout = 500;

        readonly IOnGestureListener _listener;
        IOnDoubleTapListener _doubleTap;
        MotionEvent _down, _last, _previousUp;
        bool _moved, _longPressed;

        public GestureDetector(Context context, IOnGestureListener listener) { _listener = listener; _doubleTap = listener as IOnDoubleTapListener; }
        public GestureDetector(IOnGestureListener listener) : this(null, listener) { }
        public GestureDetector(Context context, IOnGestureListener listener, Handler handler) : this(context, listener) { }

        public bool IsLongpressEnabled { get; set; } = true;
        public void SetOnDoubleTapListener(IOnDoubleTapListener l) => _doubleTap = l;

        /// <summary>Turns down/move/up into taps, double taps, scrolls, flings and long presses.</summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    var handled = _listener.OnDown(e);
                    if (_doubleTap != null && _previousUp != null && e.EventTime - _previousUp.EventTime < DoubleTapTimeout
                        && Math.Abs(e.GetX() - _previousUp.GetX()) < TouchSlop * 4 && Math.Abs(e.GetY() - _previousUp.GetY()) < TouchSlop * 4)
                    {
                        _previousUp = null;
                        handled |= _doubleTap.OnDoubleTap(e);
                        handled |= _doubleTap.OnDoubleTapEvent(e);
                        _down = null;
                        return handled;
                    }
                    _down = e; _last = e; _moved = false; _longPressed = false;
                    return handled;
                case MotionEventActions.Move:
                    if (_down == null) return false;
                    var dx = _last.GetX() - e.GetX(); var dy = _last.GetY() - e.GetY();
                    if (!_moved && Math.Abs(e.GetX() - _down.GetX()) < TouchSlop && Math.Abs(e.GetY() - _down.GetY()) < TouchSlop)
                    {
                        // A long press is seen only when a move or up arrives 500 ms after down;
                        // Android fires it from a timer while the finger rests.
                        if (IsLongpressEnabled && !_longPressed && e.EventTime - _down.EventTime >= LongPressTimeout)
                        {
                            _longPressed = true;
                            _listener.OnLongPress(e);
                            return true;
                        }
                        return false;
                    }
                    _moved = true;
                    _last = e;
                    return _listener.OnScroll(_down, e, dx, dy);
                case MotionEventActions.Up:
                    if (_down == null) return false;
                    var down = _down; _down = null;
                    if (_longPressed) return false;
                    if (!_moved && IsLongpressEnabled && e.EventTime - down.EventTime >= LongPressTimeout)
                    {
                        _listener.OnLongPress(e);
                        return true;
                    }
                    if (!_moved)
                    {
                        var result = _listener.OnSingleTapUp(e);
                        _previousUp = e;
                        // Confirmed at once on up, so it also fires before the second tap of a
                        // double tap. Android waits out the double-tap timeout and skips it when a
                        // double tap follows.
                        if (_doubleTap != null) result |= _doubleTap.OnSingleTapConfirmed(e);
                        return result;
                    }
                    var seconds = Math.Max(1, e.EventTime - down.EventTime) / 1000f;
                    var vx = (e.GetX() - down.GetX()) / seconds; var vy = (e.GetY() - down.GetY()) / seconds;
                    // Speed is averaged over the whole gesture and checked against a fixed 1000:
                    // 300 px in 200 ms is 1500 px/s and flings. Android uses a VelocityTracker's
                    // recent speed and the minimum fling velocity.
                    if (Math.Abs(vx) > 1000 || Math.Abs(vy) > 1000)
                        return _listener.OnFling(down, e, vx, vy);
                    return false;
                case MotionEventActions.Cancel:
                    _down = null;
                    return false;
            }
            return false;
        }
    }

    public partial class ScaleGestureDetector : Java.Lang.Object
    {
        public partial interface IOnScaleGestureListener : Android.Runtime.IJavaObject
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public partial class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
            public virtual bool OnScaleBegin(ScaleGestureDetector detector) => true;
            public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
        }

        readonly IOnScaleGestureListener _listener;
        float _startSpan, _previousSpan;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { _listener = listener; }

        public bool IsInProgress { get; private set; }
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public float CurrentSpan { get; private set; }
        public float PreviousSpan => _previousSpan;
        public float CurrentSpanX { get; private set; }
        public float CurrentSpanY { get; private set; }
        public float ScaleFactor => _previousSpan > 0 ? CurrentSpan / _previousSpan : 1f;
        public long EventTime { get; private set; }

        /// <summary>Two pointers make a pinch: their distance gives the scale.</summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            EventTime = e.EventTime;
            if (e.PointerCount < 2 || e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel
                || e.ActionMasked == MotionEventActions.PointerUp)
            {
                if (IsInProgress)
                {
                    IsInProgress = false;
                    _listener.OnScaleEnd(this);
                }
                return true;
            }
            FocusX = (e.GetX(0) + e.GetX(1)) / 2; FocusY = (e.GetY(0) + e.GetY(1)) / 2;
            CurrentSpanX = Math.Abs(e.GetX(0) - e.GetX(1)); CurrentSpanY = Math.Abs(e.GetY(0) - e.GetY(1));
            var span = (float)Math.Sqrt(CurrentSpanX * CurrentSpanX + CurrentSpanY * CurrentSpanY);
            if (!IsInProgress)
            {
                _startSpan = _previousSpan = CurrentSpan = span;
                IsInProgress = _listener.OnScaleBegin(this);
                return true;
            }
            CurrentSpan = span;
            if (_listener.OnScale(this)) _previousSpan = span;
            return true;
        }
    }

    public partial class ViewConfiguration : Java.Lang.Object
    {
        /// <summary>
        /// Fixed values, and the context is ignored; Android scales these slops and fling speeds by
        /// the screen's density.
        /// </summary>
        public static ViewConfiguration Get(Context context) => new ViewConfiguration();
        public int ScaledTouchSlop => 16;
        public int ScaledMinimumFlingVelocity => 100;
        public int ScaledMaximumFlingVelocity => 8000;
        public int ScaledPagingTouchSlop => 32;
        public static int LongPressTimeout => 500;
        public static int TapTimeout => 100;
        public static int DoubleTapTimeout => 300;
    }

    public enum WindowFeatures { NoTitle = 1, IndeterminateProgress = 5, ActionBar = 8, ActionBarOverlay = 9 }

    [Flags]
    public enum WindowManagerFlags { DimBehind = 2, NotFocusable = 8, NotTouchModal = 32, KeepScreenOn = 128, Fullscreen = 1024, ForceNotFullscreen = 2048, LayoutNoLimits = 512 }

    public partial class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public WindowManagerLayoutParams(int w, int h) : base(w, h) { }
        public WindowManagerFlags Flags { get; set; }
        public float DimAmount { get; set; }
        public float Alpha { get; set; } = 1f;
        public GravityFlags Gravity { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public SoftInput SoftInputMode { get; set; }
        /// <summary>
        /// Copies only size, flags, dim amount and gravity; Android's copyFrom also takes alpha,
        /// position, soft input mode and the rest.
        /// </summary>
        public void CopyFrom(WindowManagerLayoutParams o) { Width = o.Width; Height = o.Height; Flags = o.Flags; DimAmount = o.DimAmount; Gravity = o.Gravity; }
    }

    public partial class Display : Java.Lang.Object
    {
        public void GetSize(Android.Graphics.Point size) { var m = Android.Content.Res.Resources.System.DisplayMetrics; size.Set(m.WidthPixels, m.HeightPixels); }
        /// <summary>
        /// Copies only width, height and density; Android's getMetrics fills every field,
        /// scaledDensity and densityDpi included.
        /// </summary>
        public void GetMetrics(DisplayMetrics metrics) { var m = Android.Content.Res.Resources.System.DisplayMetrics; metrics.WidthPixels = m.WidthPixels; metrics.HeightPixels = m.HeightPixels; metrics.Density = m.Density; }
        public int Width => Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels;
        public int Height => Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels;
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
    }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public partial interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    sealed partial class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    /// <summary>An activity's or dialog's window: its decor view holds the content.</summary>
    public partial class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            Context = context;
            DecorView = new Android.Widget.FrameLayout(context) { IsWindowRoot = true, Id = Android.Resource.Id.Content };
        }

        public Context Context { get; }
        public ViewGroup DecorView { get; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public IWindowManager WindowManager { get; } = new WindowManager();
        public View CurrentFocus => DecorView.FindFocus();
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
        /// <summary>
        /// The background and status bar colour are accepted and dropped here, and RequestFeature
        /// reports success without changing the window.
        /// </summary>
        public void SetBackgroundDrawable(Drawable drawable) { }
        public void SetBackgroundDrawableResource(int id) { }
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
        public bool RequestFeature(WindowFeatures feature) => true;
        public void SetStatusBarColor(Android.Graphics.Color color) { }
        public View FindViewById(int id) => DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => DecorView.FindViewById<T>(id);
    }

    public abstract partial class OrientationEventListener : Java.Lang.Object
    {
        public const int OrientationUnknown = -1;
        protected OrientationEventListener(Context context) { }
        protected OrientationEventListener(Context context, Android.Hardware.SensorDelay rate) { }
        public abstract void OnOrientationChanged(int orientation);
        /// <summary>
        /// Always false, and Enable does nothing, so OnOrientationChanged is never called here.
        /// </summary>
        public bool CanDetectOrientation() => false;
        public void Enable() { }
        public void Disable() { }
    }
}

namespace Android.Hardware
{
    public enum SensorDelay { Fastest = 0, Game = 1, Ui = 2, Normal = 3 }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

    public partial class InputMethodManager : Java.Lang.Object
    {
        public bool IsAcceptingText => false;
        /// <summary>
        /// No soft keyboard exists here: these calls change nothing, and the hide and show calls
        /// report true.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
    }
}

namespace Android.Views.Animations
{
    /// <summary>Animations end as soon as they start: views jump to the end state.</summary>
    public partial class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public long StartOffset { get; set; }
        public bool FillAfter { get; set; }
        public IInterpolator Interpolator { get; set; }
        public int RepeatCount { get; set; }
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public void SetAnimationListener(IAnimationListener l) => _listener = l;
        IAnimationListener _listener;

        internal void Run(View view)
        {
            // Duration, start offset, repeat count and interpolator are ignored. Start, end state
            // and end all happen in this one call, and OnAnimationRepeat is never called.
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            _listener?.OnAnimationStart(this);
            Apply(view);
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            _listener?.OnAnimationEnd(this);
        }

        internal virtual void Apply(View view)
        {
            var t = new Transformation();
            ApplyTransformation(1f, t);
            // Only the alpha of the end state reaches the view. The matrix is dropped, so
            // translate, scale and rotate animations leave the view as it was.
            view.Alpha = t.Alpha;
        }

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }
        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight) { }
        public void Cancel() { }
        public void Reset() { }

        public partial interface IAnimationListener : Android.Runtime.IJavaObject
        {
            void OnAnimationStart(Animation animation);
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
        }

        public partial class AnimationStartEventArgs : EventArgs { public AnimationStartEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public partial class AnimationEndEventArgs : EventArgs { public AnimationEndEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
    }

    public partial interface IInterpolator : Android.Runtime.IJavaObject { }

    public partial class Transformation : Java.Lang.Object
    {
        public float Alpha { get; set; } = 1f;
        public Android.Graphics.Matrix Matrix { get; } = new Android.Graphics.Matrix();
        public void Clear() { Alpha = 1f; Matrix.Reset(); }
    }
}
