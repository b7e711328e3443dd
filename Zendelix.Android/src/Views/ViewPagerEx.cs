using System;
using System.Drawing;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Zendelix.Adapters;
using Zendelix.Helpers;

namespace Zendelix.Views
{
	/// <summary>
	/// Pager whose swiping can be turned off through CanSwipe; with swiping off it neither
	/// intercepts nor handles touches.
	/// </summary>
	public class ViewPagerEx : ViewPager
	{
		private PointF _scrollStart;
		private bool _canSwipe = true;

		public bool CanSwipe
		{
			get { return _canSwipe; }
			set { _canSwipe = value; }
		}

		public ViewPagerEx(Context context)
			: base(context)
		{
			Initialize();
		}

		public ViewPagerEx(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Initialize();
		}

		public ViewPagerEx(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			Initialize();
		}

		private void Initialize()
		{ }

		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			if (_canSwipe)
			{	
				// we need to determine if we have a dirty drag, i.e there is a movement subtreshold in such a case
				// we need to call the underlying scrollview base method but more delayed, i.e. i.e. return false and
				// check if the scrollview didn't move in the meantime
				SongEditorBaseAdapter adapter = Adapter as SongEditorBaseAdapter;
	  			ScrollViewEx scrollView = null;

				if (adapter != null)
	     			scrollView = adapter.EditorFragment.ContainerScroller;

				// While a pinch is in progress in the editor's scroll view, the pager must not
				// take the gesture.
				bool inScaling = scrollView != null && scrollView.ScaleDetector != null && scrollView.ScaleDetector.IsInProgress;

				// GestureHelper decides when, relative to the touch slop, the base intercept is
				// called; _scrollStart carries the gesture start point across events.
				return GestureHelper.DelayedOnInterceptTouchEvent(ev, ScreenHelper.CustomTouchSlop, inScaling, ref _scrollStart, new GestureHelper.DelayInterceptTouchEventHandler(CallBaseOnInterceptTouchEvent));
			}

			return false;
		}

		private bool CallBaseOnInterceptTouchEvent(MotionEvent ev)
		{
			// Exceptions from the base intercept are swallowed and treated as "do not intercept".
			try
			{
				return base.OnInterceptTouchEvent(ev);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			// Short-circuit keeps the base pager from seeing touches at all when swiping is off.
			return _canSwipe && base.OnTouchEvent(e);	
		}
	}
}
