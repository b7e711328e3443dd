/*
 * Holds the measured bounds of text together with the font size used to get them.
 */
using Android.Graphics;

namespace Zendelix.Helpers
{
    public struct MeasureResult
    {
        public System.Drawing.SizeF Bounds;
        public float FontSize;
    }
}
