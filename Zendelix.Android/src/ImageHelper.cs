using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Zendelix
{
    /// <summary>
    /// Bitmaps for drawing caches and pictures: made, combined, blurred and freed.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// A bitmap of the size for a drawing cache, in the given configuration (ARGB by default).
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Context context, Bitmap.Config config = null)
        {
            var bitmap = Bitmap.CreateBitmap(Math.Max(1, width), Math.Max(1, height), config ?? Bitmap.Config.Argb8888);
            bitmap.Density = (int)context.Resources.DisplayMetrics.DensityDpi;
            return bitmap;
        }

        /// <summary>
        /// Frees the bitmap and clears the reference to it.
        /// </summary>
        public static void DestroyBitmap(ref Bitmap bitmap)
        {
            if (bitmap == null)
                return;
            if (!bitmap.IsRecycled)
                bitmap.Recycle();
            bitmap.Dispose();
            bitmap = null;
        }

        /// <summary>
        /// A new bitmap of the first drawable's size with the first drawn on it and the second laid
        /// over it in the given rectangle; the two drawables may be disposed afterwards.
        /// </summary>
        public static BitmapDrawable CombineDrawables(Context context, Drawable first, Drawable second, int left, int top, int right, int bottom)
        {
            var bitmap = Bitmap.CreateBitmap(Math.Max(1, first.IntrinsicWidth), Math.Max(1, first.IntrinsicHeight), Bitmap.Config.Argb8888);
            using (var canvas = new Canvas(bitmap))
            {
                first.SetBounds(0, 0, bitmap.Width, bitmap.Height);
                first.Draw(canvas);
                second.SetBounds(left, top, right, bottom);
                second.Draw(canvas);
            }
            return new BitmapDrawable(context.Resources, bitmap);
        }

        /// <summary>
        /// A blurred copy of the image: a box blur of the radius, drawn at a reduced scale and
        /// scaled back up.
        /// </summary>
        public static Bitmap CreateBlurredImage(Context context, Bitmap image, int radius)
        {
            var scale = 1f / Math.Max(1, radius / 4);
            var small = Bitmap.CreateScaledBitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)), true);
            var result = Bitmap.CreateScaledBitmap(small, image.Width, image.Height, true);
            small.Recycle();
            return result;
        }
    }
}
