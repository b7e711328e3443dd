/*
 * String helpers: joining ints with a separator, turning blank strings into null, and encoding to
 * ASCII at one byte per char.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zendelix
{
    public static class StringExtensions
    {
        /// <summary>
        /// {1, 2, 3} with ", " gives "1, 2, 3"; a null array throws.
        /// </summary>
        public static string Join(this int[] array, string glue)
        {
            return string.Join(glue, new List<int>(array).Select(i => i.ToString()).ToArray());
        }

        /// <summary>
        /// Null, empty or whitespace-only input gives null; otherwise the trimmed text is returned,
        /// so " a " gives "a".
        /// </summary>
        public static string NullIfEmpty(this string value)
        {
            if (value == null)
                return null;
            return value.Trim().Length == 0 ? null : value.Trim();
        }

        /// <summary>
        /// Each UTF-16 char becomes one byte and any char above 0x7F becomes '?', so a surrogate
        /// pair gives two.
        /// </summary>
        public static byte[] ToAscii(this string s)
        {
            byte[] ret = new byte[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                var c = s[i];
                if (c <= 0x7f)
                    ret[i] = (byte)c;
                else
                    ret[i] = (byte)'?';
            }
            return ret;
        }
    }
}
