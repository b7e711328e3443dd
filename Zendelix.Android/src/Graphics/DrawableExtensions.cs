using System;
using System.IO;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Zendelix.Graphics
{
    public static class DrawableExtensions
    {
        public static Stream ToStream(this Drawable d)
        {
            // Only BitmapDrawable is accepted; any other drawable throws InvalidCastException.
            var bitmapDrawable = (BitmapDrawable)d;
            MemoryStream stream = new MemoryStream();
            bitmapDrawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            // Rewound so readers start at the PNG header.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// A new bitmap of the drawable's own size with the drawable drawn on it; the drawable
        /// may be disposed afterwards.
        /// </summary>
        public static Bitmap DrawableToBitmap(this Drawable d)
        {
            var bitmap = Bitmap.CreateBitmap(Math.Max(1, d.IntrinsicWidth), Math.Max(1, d.IntrinsicHeight), Bitmap.Config.Argb8888);
            using (var canvas = new Canvas(bitmap))
            {
                d.SetBounds(0, 0, bitmap.Width, bitmap.Height);
                d.Draw(canvas);
            }
            return bitmap;
        }
    }
}
