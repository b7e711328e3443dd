/*
 * A ScrollView that raises events for measure, the first layout and scroll changes, and reports
 * when scrolling has stopped by polling ScrollY on a timer. It adopts the gesture and scale
 * detectors of the renderer added through AddElement and feeds them every touch, consuming touches
 * while a pinch is in progress. Touch interception for scrolling goes through GestureHelper.
 * Scrolling is marked blocked while the child's pinch runs, while the editor's track view is in
 * multi-select, or while CanScroll is false.
 */
using System;
using System.Drawing;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Support.V4.View;
using Zendelix.Renderers;
using Zendelix.Views;
using Zendelix.Helpers;

namespace Zendelix.Views
{
	public class ScrollViewEx : ScrollView, View.IOnTouchListener
	{
		/// <summary>
		/// Set once Dispose(true) has run.
		/// </summary>
		protected bool _isDisposed;

		public delegate void OnLayoutEventHandler(bool changed, int left, int top, int right, int bottom);
		public event OnLayoutEventHandler OnLayoutTriggered;

		public delegate void OnMeasureEventHandler(int widthMeasureSpec, int heightMeasureSpec);
		public event OnMeasureEventHandler OnMeasureTriggered;

		public delegate void OnScrollChangedHandler(int l, int t, int oldl, int oldt);
		public event OnScrollChangedHandler OnScrollChangedTriggered;

		public delegate void OnScrollStoppedHandler();
		public event OnScrollStoppedHandler OnScrollStoppedTriggered;

		/// <summary>
		/// Must be true for scroll changes to start the stop-detection timer; subscribing to the
		/// stop event alone does not enable it.
		/// </summary>
		public bool HasOnScrollStoppedListener { get; set; }

		public bool CanScroll { get; set; }

		private RectangleF _frame;

		/// <summary>
		/// Lets OnLayoutTriggered fire only once.
		/// </summary>
		bool _canTriggerOnLayout = true;

		public RectangleF Frame
		{
			get { return _frame; }
			set { _frame = value; }
		}

		/// <summary>
		/// Non-null while a stop check is running, so further scroll changes do not start a second
		/// timer.
		/// </summary>
		System.Timers.Timer _stopTimer;
		int _prevScrollTop = 0;

		/// <summary>
		/// Kept across intercept calls and handed by reference to GestureHelper on each one.
		/// </summary>
		PointF _scrollStart;

		private GestureDetectorCompat mDetector;
		private ScaleGestureDetector sDetector;
		private RendererScaleGestureListener scaleGestureListener;
		public ScaleGestureDetector ScaleDetector { get { return sDetector; } }
		public RendererScaleGestureListener ScaleListener { get { return scaleGestureListener; } }

		public ScrollViewEx(Context context)
			: base(context)
		{
			Initialize();
		}

		public ScrollViewEx(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Initialize();
		}

		public ScrollViewEx(Context context, IAttributeSet attrs, int defStyle) 
			: base(context, attrs, defStyle)
		{
			Initialize();
		}

		public ScrollViewEx(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			Initialize();
		}

		private void Initialize()
		{
			// Scrolling is allowed by default; setting CanScroll to false makes intercept treat
			// scrolling as blocked.
			CanScroll = true;

			ChildrenDrawnWithCacheEnabled = false;
			AlwaysDrawnWithCacheEnabled = false;

			// The view is its own touch listener, so OnTouch sees each event before the
			// ScrollView's own touch handling.
			SetOnTouchListener(this);
		}

		/// <summary>
		/// Adds the element's view as the scrolled child, whose gestures this view then feeds.
		/// </summary>
		internal void AddElement(EngineElements.Element element)
		{
			AddView(element.NativeView);
			SetChildScaleDetector(element.NativeView);
		}

		internal void SetChildScaleDetector(Renderer child)
		{
			// Requires a live Java handle. Detectors are adopted only when present, and the scale
			// detector only together with its listener, since OnTouch uses both.
			if (child != null && child.Handle != IntPtr.Zero)
			{
				if (child.GestureDetector != null)
				{
					mDetector = child.GestureDetector;
				}

				if (child.ScaleDetector != null && child.ScaleListener != null)
				{
					sDetector = child.ScaleDetector;
					scaleGestureListener = child.ScaleListener;
				}
			}
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

			if (OnMeasureTriggered != null)
				OnMeasureTriggered(widthMeasureSpec, heightMeasureSpec);
		}

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			base.OnLayout(changed, left, top, right, bottom);

			// Fires on the first layout after a handler is attached; later layouts, including size
			// changes, do not raise it again.
			if (_canTriggerOnLayout && OnLayoutTriggered != null)
			{
				OnLayoutTriggered(changed, left, top, right, bottom);
				_canTriggerOnLayout = false;
			}
		}

		protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
		{
			base.OnScrollChanged(l, t, oldl, oldt);

			if (OnScrollChangedTriggered != null)
				OnScrollChangedTriggered(l, t, oldl, oldt);

			if (HasOnScrollStoppedListener)
			{
				if (_stopTimer == null)
				{
					// A check runs every 100 ms; the current position is recorded so the first
					// tick has something to compare against.
					_stopTimer = new System.Timers.Timer(100);
					_stopTimer.Elapsed += HandleElapsed;
					_prevScrollTop = ScrollY;
					_stopTimer.Start();
				}
			}
		}

		private void HandleElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Runs on a timer thread. If ScrollY is 300 at the start, 340 at the first tick and
			// 340 at the second, the second tick finds no movement and ends the check.
			int currTop = ScrollY;

			if (_prevScrollTop - currTop == 0)
			{
				_stopTimer.Stop();
				_stopTimer.Elapsed -= HandleElapsed;
				_stopTimer.Dispose();
				_stopTimer = null;
				// Reset so the next scroll starts a fresh check.
				_prevScrollTop = 0;

				// The stop event is posted so that it runs on the UI thread rather than the timer
				// thread.
				Post(() => OnScrollStopped());
			}
			else
			{
				_prevScrollTop = currTop;
			}
		}

		protected virtual void OnScrollStopped()
		{
			if (OnScrollStoppedTriggered != null)
				OnScrollStoppedTriggered();
		}

		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			// Only the first child is examined, and its element is cast to CEditorContainer, so a
			// Renderer child must hold one.
			Renderer renderer = GetChildAt(0) as Renderer;
			CEditorContainer ec = renderer != null ? (CEditorContainer)renderer.Element : null;
			// Scaling counts as in progress when the child's pinch detector is active or the
			// editor's track view is multi-selecting; a missing track view counts as not
			// multi-selecting.
			bool inScaling = (renderer != null && renderer.ScaleDetector != null && renderer.ScaleDetector.IsInProgress) || (ec != null && ec.PlatformEditorEngine.TrackView != null ? ec.PlatformEditorEngine.TrackView.MultiSelect : false);
			// GestureHelper gets the custom touch slop, whether scrolling is blocked, the stored
			// start point and a callback to the base intercept, and its result is returned.
			return GestureHelper.DelayedOnInterceptTouchEvent(ev, ScreenHelper.CustomTouchSlop, inScaling || !CanScroll, ref _scrollStart, new GestureHelper.DelayInterceptTouchEventHandler(CallBaseOnInterceptTouchEvent));
		}

		private bool CallBaseOnInterceptTouchEvent(MotionEvent ev)
		{
			try
			{
				// Any exception from the base intercept is swallowed and reported as no
				// interception.
				return base.OnInterceptTouchEvent(ev);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool OnTouch(View v, MotionEvent e)
		{	
			if (mDetector != null)
			{
				mDetector.OnTouchEvent(e);
			}

			if (sDetector != null)
			{	
				// Every touch first goes to the child's gesture detector; the scale listener is
				// given the current event before the scale detector processes it.
				scaleGestureListener.CurrentEvent = e;
				sDetector.OnTouchEvent(e);

				// Returning true while a pinch is in progress consumes the event so the view does
				// not scroll; otherwise false lets ScrollView handle it.
				if (sDetector.IsInProgress)
					return true;
			}

			return false;
		}

		public void SetPinchRecognizerScale(float scale)
		{
			// Requires a scale listener adopted through SetChildScaleDetector.
			scaleGestureListener.ScaleFactor = scale;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				OnLayoutTriggered = null;
				OnMeasureTriggered = null;
				OnScrollChangedTriggered = null;
			
				// The touch listener is removed only while the Java peer still exists.
				if (Handle != IntPtr.Zero)
					SetOnTouchListener(null);
					
				scaleGestureListener = null;

				mDetector = null;
				sDetector = null;
				
				_isDisposed = true;
			}

			base.Dispose(disposing);
		}
	}
}
