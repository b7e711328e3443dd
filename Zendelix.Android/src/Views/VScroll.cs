/*
 * A ScrollView that neither intercepts nor consumes any touch, so it never scrolls from a finger
 * and only moves when HVScrollContainer calls ScrollTo or SmoothScrollTo.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Zendelix.Views
{
    public class VScroll : ScrollView
    {
        public VScroll(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public VScroll(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public VScroll(Context context) : base(context)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Don't do anything with focus
            return false;
        }

        /// <summary>
        /// Returning false here too leaves the gesture to the parent container.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // Don't do anything with touch events
            return false;
        }
    }
}
