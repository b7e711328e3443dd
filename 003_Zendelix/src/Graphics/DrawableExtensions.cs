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
    }
}
