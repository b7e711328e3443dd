using System;
using Android.Views;
using Zendelix.Enums;

using PointF = System.Drawing.PointF;

namespace Zendelix.Views
{
    /// <summary>
    /// Touch decisions shared by the scrolling containers.
    /// </summary>
    public static class GestureHelper
    {
        public delegate bool DelayInterceptTouchEventHandler(MotionEvent ev);

        /// <summary>
        /// Delays the container's own intercept: while a pinch runs nothing is intercepted, and a
        /// move that stays within touchSlop of the gesture start (kept in scrollStart) is left to
        /// the children. Down, larger moves, up and cancel go to baseIntercept.
        /// </summary>
        public static bool DelayedOnInterceptTouchEvent(MotionEvent ev, float touchSlop, bool inScaling, ref PointF scrollStart, DelayInterceptTouchEventHandler baseIntercept)
        {
            if (inScaling)
                return false;

            switch (ev.ActionMasked)
            {
                case MotionEventActions.Down:
                    scrollStart = new PointF(ev.GetX(), ev.GetY());
                    break;
                case MotionEventActions.Move:
                    var dx = ev.GetX() - scrollStart.X;
                    var dy = ev.GetY() - scrollStart.Y;
                    if (Math.Sqrt(dx * dx + dy * dy) < touchSlop)
                        return false;
                    break;
            }

            return baseIntercept(ev);
        }

        /// <summary>
        /// The axis on which the fingers are further apart; None when both spans are equal.
        /// </summary>
        public static PinchAxis GetPinchAxis(float spanX, float spanY)
        {
            if (spanX > spanY)
                return PinchAxis.Horizontal;
            if (spanY > spanX)
                return PinchAxis.Vertical;
            return PinchAxis.None;
        }
    }
}
