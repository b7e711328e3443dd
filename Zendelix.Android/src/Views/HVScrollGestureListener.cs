using Android.Views;

namespace Zendelix.Views
{
    // The following class extends the GestureDetector.OnGestureListener
    // so that you have access to touch events outside of the OnTouchEvent method.
    internal class HVScrollGestureListener : GestureDetector.SimpleOnGestureListener
    {
        /// <summary>
        /// Passes flings on to the container. The base result is returned, so detecting the fling
        /// does not consume it.
        /// </summary>
        public delegate void OnFlingEventHandler(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);

        public event OnFlingEventHandler FlingEvent;

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            if (this.FlingEvent != null)
                this.FlingEvent(e1, e2, velocityX, velocityY);

            return base.OnFling(e1, e2, velocityX, velocityY);
        }
    }
}
