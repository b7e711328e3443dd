/*
 * An ImageView that always measures as a square whose side equals its measured width.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Zendelix.Helpers
{
    public class SquareImageView : ImageView
    {
        public SquareImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SquareImageView(Context context) : base(context)
        {
        }

        protected SquareImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // The normal measurement runs first so that MeasuredWidth is known; the height spec is
            // then ignored, so a 300 px wide view becomes 300 x 300.
            SetMeasuredDimension(MeasuredWidth, MeasuredWidth);
        }
    }
}
