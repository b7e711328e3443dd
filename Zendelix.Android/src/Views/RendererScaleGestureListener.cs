using System;
using Android.Views;

namespace Zendelix.Views
{
    /// <summary>
    /// Turns a pinch into the recognizer's running scale: it starts from ScaleFactor and is
    /// multiplied by each step of the detector, so a pinch continues from the last zoom.
    /// </summary>
    public class RendererScaleGestureListener : ScaleGestureDetector.SimpleOnScaleGestureListener
    {
        public event Action<float, float, float> PinchActionBegan;
        public event Action<float, float, float> PinchActionChanged;
        public event Action<float, float, float> PinchActionEnded;

        public float ScaleFactor { get; set; } = 1f;

        /// <summary>
        /// The event the detector is handling, set by whoever feeds it.
        /// </summary>
        public MotionEvent CurrentEvent { get; set; }

        public override bool OnScaleBegin(ScaleGestureDetector detector)
        {
            PinchActionBegan?.Invoke(ScaleFactor, detector.CurrentSpanX, detector.CurrentSpanY);
            return true;
        }

        public override bool OnScale(ScaleGestureDetector detector)
        {
            ScaleFactor *= detector.ScaleFactor;
            PinchActionChanged?.Invoke(ScaleFactor, detector.CurrentSpanX, detector.CurrentSpanY);
            return true;
        }

        public override void OnScaleEnd(ScaleGestureDetector detector)
        {
            PinchActionEnded?.Invoke(ScaleFactor, detector.CurrentSpanX, detector.CurrentSpanY);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PinchActionBegan = null;
                PinchActionChanged = null;
                PinchActionEnded = null;
                CurrentEvent = null;
            }
            base.Dispose(disposing);
        }
    }
}
