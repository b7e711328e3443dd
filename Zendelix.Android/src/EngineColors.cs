/*
 * Supplies the editor's fixed colors: a few named constants, a twelve-entry palette looked up by
 * semitone, and a helper that brightens or darkens a color by a factor.
 */
using Zendelix.Services;
using Zendelix.UI;
using Zendelix.Enums;

namespace Zendelix
{
    public static class EngineColors
    {
        /// <summary>
        /// Indexes the palette by semitone.ToInt(), which must lie in 0–11; C is at 0 and B at 11.
        /// </summary>
        public static EngineColor ToEngineColor(this Semitone semitone)
        {
            return Semitones[semitone.ToInt()];
        }

        /// <summary>
        /// Scales each channel by coef, caps it at 255 and forces full opacity. Example: (200, 100,
        /// 50) with 1.5 gives (255, 150, 75).
        /// </summary>
        public static EngineColor WithCoef(this EngineColor color, float coef)
        {
            float r = color.R * coef;
            float g = color.G * coef;
            float b = color.B * coef;

            return new EngineColor((byte)(r > 255.0f ? 255.0f : r),
                                   (byte)(g > 255.0f ? 255.0f : g),
                                   (byte)(b > 255.0f ? 255.0f : b),
                                    255);
        }

        /// <summary>
        /// Fully transparent, unlike the other named colors, which use the three-argument
        /// constructor.
        /// </summary>
        public static readonly EngineColor Clear = new EngineColor(0, 0, 0, 0);
        public static readonly EngineColor Black = new EngineColor(0, 0, 0);
        public static readonly EngineColor White = new EngineColor(255, 255, 255);
        public static readonly EngineColor LightGray = new EngineColor(123, 123, 123);
        public static readonly EngineColor Red = new EngineColor(255, 0, 0);
        public static readonly EngineColor Green = new EngineColor(0, 255, 0);
        public static readonly EngineColor Blue = new EngineColor(0, 0, 255);

        private static readonly EngineColor C = new EngineColor(225, 62, 62);
        private static readonly EngineColor CSharp = new EngineColor(213, 113, 46);
        private static readonly EngineColor D = new EngineColor(217, 149, 47);
        private static readonly EngineColor DSharp = new EngineColor(211, 178, 48);
        private static readonly EngineColor E = new EngineColor(212, 212, 42);
        private static readonly EngineColor F = new EngineColor(75, 183, 75);
        private static readonly EngineColor FSharp = new EngineColor(83, 141, 141);
        private static readonly EngineColor G = new EngineColor(74, 148, 198);
        private static readonly EngineColor GSharp = new EngineColor(119, 81, 157);
        private static readonly EngineColor A = new EngineColor(124, 87, 142);
        private static readonly EngineColor ASharp = new EngineColor(149, 92, 143);
        private static readonly EngineColor B = new EngineColor(197, 85, 178);
        /// <summary>
        /// The order must follow the semitone numbering, because ToEngineColor indexes it directly.
        /// </summary>
        private static EngineColor[] Semitones = new EngineColor[] { C, CSharp, D, DSharp, E, F, FSharp, G, GSharp, A, ASharp, B };
    }
}
