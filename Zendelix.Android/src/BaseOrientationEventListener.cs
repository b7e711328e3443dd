/*
 * Turns raw device angles into landscape or portrait states and raises OrientationChanged only
 * when the state flips. Landscape is 90±25 or 270±25 degrees and portrait is within 25 of 0.
 * Angles outside both bands, such as 40 or 180, keep the current state, which prevents flicker
 * near the edges. The starting state comes from PlatformHelper.IsLandscape.
 */
using System;
using Android.Content;
using Android.Hardware;
using Android.Runtime;
using Android.Views;
using Zendelix.Helpers;

namespace Zendelix
{
    public class BaseOrientationEventListener : OrientationEventListener
    {
        public delegate void OrientationChangedEventHandler(bool isLandscape);
        public event OrientationChangedEventHandler OrientationChanged;

        /// <summary>
        /// Used only for the upper portrait bound; the other bounds repeat 25 as literals (65, 115,
        /// 245, 295, 335).
        /// </summary>
        private const int threshold = 25;
        private bool _isLandscape;

        public BaseOrientationEventListener(Context context) : base(context)
        {
            Initialize();
        }

        public BaseOrientationEventListener(Context context, SensorDelay rate) : base(context, rate)
        {
            Initialize();
        }

        /// <summary>
        /// Skips Initialize, so _isLandscape starts false.
        /// </summary>
        public BaseOrientationEventListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private void Initialize()
        {
            _isLandscape = PlatformHelper.IsLandscape;
        }

        public override void OnOrientationChanged(int orientation)
        {
            // For example, 100 gives landscape and 140 gives neither; -1, the unknown angle, is
            // also ignored.
            if (IsLandscape(orientation))
            {
                TryApplyNewOrientation(true);
            }
            else if (IsPortrait(orientation))
            {
                TryApplyNewOrientation(false);
            }
            return;
        }

        private void TryApplyNewOrientation(bool isLandscape)
        {
            if (_isLandscape != isLandscape)
            {
                _isLandscape = isLandscape;
                if (OrientationChanged != null)
                {
                    OrientationChanged(isLandscape);
                }
            }
        }

        private bool IsLandscape(int orientation)
        {
            return (orientation >= 65 && orientation <= 115) || (orientation >= 245 && orientation <= 295);
        }

        private bool IsPortrait(int orientation)
        {
            return (orientation >= 335 && orientation <= 360) || (orientation >= 0 && orientation <= threshold);
        }

        /// <summary>
        /// Subscribers are cleared when disposing so the listener no longer holds references to
        /// their handlers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                OrientationChanged = null;
            }
            base.Dispose(disposing);
        }
    }
}
