/*
 * A HorizontalScrollView that neither intercepts nor consumes any touch, so it never scrolls from
 * a finger and only moves when code calls ScrollTo or SmoothScrollTo on it.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Zendelix.Views
{
    public class HScroll : HorizontalScrollView
    {
        public HScroll(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public HScroll(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public HScroll(Context context) : base(context)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Don't do anything with focus
            return false;
        }

        /// <summary>
        /// Returning false here too sends the whole gesture back to the parent, which does the
        /// scrolling.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // Don't do anything with touch events
            return false;
        }
    }
}
