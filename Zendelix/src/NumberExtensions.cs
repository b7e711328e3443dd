/*
 * Number helpers that turn a note division into a count of 128ths and shorten large counts into K
 * and M labels for display.
 */
namespace Zendelix
{
    public static class NumberExtensions
    {
        /// <summary>
        /// Uses integer division, so 4 gives 32 and 3 gives 42 with the remainder dropped; 0 throws
        /// DivideByZeroException.
        /// </summary>
        public static int To128th(this int value)
        {
            return 128 / value;
        }

        /// <summary>
        /// Float division, then the cast truncates toward zero, so 1.5 gives 85.
        /// </summary>
        public static int To128th(this float value)
        {
            return (int)(128 / value);
        }

        /// <summary>
        /// Below 1,000 the number prints whole with group separators. Below 100,000 it shows
        /// thousands with an optional decimal, so 1,234 gives 1.2K and 1,000 gives 1K. Above that,
        /// thousands are rounded whole, so 5,000,000 gives 5,000K. Millions split the same way at
        /// 10,000,000 and 100,000,000. Negatives skip every branch, and output follows the current
        /// culture.
        /// </summary>
        public static string FormatNumber(this long num)
        {
            if (num >= 100000000)
                return (num / 1000000F).ToString("#,0") + "M";
            if (num >= 10000000)
                return (num / 1000000F).ToString("0.#") + "M";
            if (num >= 100000)
                return (num / 1000F).ToString("#,0") + "K";
            if (num >= 1000)
                return (num / 1000F).ToString("0.#") + "K";
            return num.ToString("#,0");
        }

        /// <summary>
        /// Uses the same thresholds, but the decimal is always shown, so 1,000 gives 1.0K and
        /// 12,000,000 gives 12.0M.
        /// </summary>
        public static string FormatNumberWithFraction(this long num)
        {
            if (num >= 100000000)
                return (num / 1000000F).ToString("#,0") + "M";
            if (num >= 10000000)
                return (num / 1000000F).ToString("0.0") + "M";
            if (num >= 100000)
                return (num / 1000F).ToString("#,0") + "K";
            if (num >= 1000)
                return (num / 1000F).ToString("0.0") + "K";
            return num.ToString("#,0");
        }
    }
}
