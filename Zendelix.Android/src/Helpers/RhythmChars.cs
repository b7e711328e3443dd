/*
 * Maps time-signature numerators and denominators to character codes, stored as ints through
 * implicit char conversion. The getters reject any key without an entry.
 */
using System;
using System.Collections.Generic;


namespace Zendelix.Helpers
{
    public static class RhythmChars
    {
        public static Dictionary<int,int> NumeratorChars;
        public static Dictionary<int, int> DenumeratorChars;


        static RhythmChars()
        {
            NumeratorChars = new Dictionary<int, int>();
            DenumeratorChars = new Dictionary<int, int>();

            NumeratorChars.Add(1,'!');
            NumeratorChars.Add(2, '@');
            NumeratorChars.Add(3,'#');
            NumeratorChars.Add(4,'$');
            NumeratorChars.Add(5, '%');
            NumeratorChars.Add(6, '^');
            NumeratorChars.Add(7, '&');
            NumeratorChars.Add(8,'*');
            NumeratorChars.Add(9,'9');
            NumeratorChars.Add(10, '0');
            NumeratorChars.Add(12, '~');



            DenumeratorChars.Add(1,'1');
            DenumeratorChars.Add(2,'2');
            DenumeratorChars.Add(4, '4');
            DenumeratorChars.Add(8, '8');
            // Sixteen maps to the single character '6', so each denominator still takes one
            // character.
            DenumeratorChars.Add(16, '6');
        }

        /// <summary>
        /// Accepts only the numerators 1–10 and 12. Any other key, such as 0 or 11, throws
        /// ArgumentException.
        /// </summary>
        public static int GetNumeratorChar(int key)
        {
            if (NumeratorChars.ContainsKey(key))
                return NumeratorChars[key];
            else
                throw new ArgumentException("Unknown numerator", key.ToString());
        }

        /// <summary>
        /// Accepts only the denominators 1, 2, 4, 8 and 16. Any other key throws ArgumentException.
        /// </summary>
        public static int GetDenumeratorChar(int key)
        {
            if (DenumeratorChars.ContainsKey(key))
                return DenumeratorChars[key];
            else
                throw new ArgumentException("Unknown denumerator", key.ToString());
        }
    }
}
