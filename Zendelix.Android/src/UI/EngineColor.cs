using AndroidColor = Android.Graphics.Color;

namespace Zendelix.UI
{
    /// <summary>
    /// A colour of the drawing engine: red, green, blue and alpha channels. Mode tells how the
    /// colour was given; the channels mean the same in every mode.
    /// </summary>
    public class EngineColor
    {
        public static readonly EngineColor White = new EngineColor(255, 255, 255);

        public EngineColor(byte r, byte g, byte b, byte a = 255, ColorMode mode = ColorMode.Value)
        {
            R = r;
            G = g;
            B = b;
            A = a;
            Mode = mode;
        }

        public byte R { get; private set; }

        public byte G { get; private set; }

        public byte B { get; private set; }

        public byte A { get; private set; }

        public ColorMode Mode { get; private set; }

        public AndroidColor ToAndroidColor()
        {
            return AndroidColor.Argb(A, R, G, B);
        }
    }
}
