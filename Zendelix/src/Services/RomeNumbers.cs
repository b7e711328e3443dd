/*
 * Converts between small integers and Roman numerals in two spellings: lower-case ASCII letters
 * and the Unicode Roman numeral characters. The ranges differ: ToRomeNumber covers 1 to 7, the
 * Unicode pair covers 1 to 12, and FromRomeNumber covers 1 to 10 in any letter case. IsRomeNumber
 * tests a string against a number in either spelling.
 */
using System;

namespace Zendelix.Services
{
    public static class RomeNumbers
    {
        public static string ToRomeNumber(int i)
        {
            switch (i)
            {
                case 1: return "i";
                case 2: return "ii";
                case 3: return "iii";
                case 4: return "iv";
                case 5: return "v";
                case 6: return "vi";
                case 7: return "vii";
                default: throw new ArgumentException("Invalid number: " + i);
            }
        }

        /// <summary>
        /// Outside 1 to 12 it returns decimal digits instead of throwing, so 13 becomes "13", which
        /// FromRomeNumberUnicode then rejects.
        /// </summary>
        public static string ToRomeNumberUnicode(int i)
        {
            switch (i)
            {
                case 1: return "Ⅰ";
                case 2: return "Ⅱ";
                case 3: return "Ⅲ";
                case 4: return "Ⅳ";
                case 5: return "Ⅴ";
                case 6: return "Ⅵ";
                case 7: return "Ⅶ";
                case 8: return "Ⅷ";
                case 9: return "Ⅸ";
                case 10: return "Ⅹ";
                case 11: return "Ⅺ";
                case 12: return "Ⅻ";
                default: return i.ToString();
            }
        }

        public static int FromRomeNumberUnicode(string number)
        {
            switch (number)
            {
                case "Ⅰ": return 1;
                case "Ⅱ": return 2;
                case "Ⅲ": return 3;
                case "Ⅳ": return 4;
                case "Ⅴ": return 5;
                case "Ⅵ": return 6;
                case "Ⅶ": return 7;
                case "Ⅷ": return 8;
                case "Ⅸ": return 9;
                case "Ⅹ": return 10;
                case "Ⅺ": return 11;
                case "Ⅻ": return 12;
                default: throw new ArgumentException("Invalid rome number:" + number);    
            }
        }

        public static int FromRomeNumber(string number)
        {
            // Lowercasing first makes the lookup case-insensitive, so "IV" and "iv" both give 4.
            var num = number.ToLowerInvariant();
            switch (num)
            {
                case "i": return 1;
                case "ii": return 2;
                case "iii": return 3;
                case "iv": return 4;
                case "v": return 5;
                case "vi": return 6;
                case "vii": return 7;
                case "viii": return 8;
                case "ix": return 9;
                case "x": return 10;
                default: throw new ArgumentException("Invalid number " + num);
            }
        }
        
        /// <summary>
        /// Tries the Unicode spelling first, and on its ArgumentException retries with the ASCII
        /// spelling. If neither matches, the second ArgumentException propagates instead of
        /// returning false. So "Ⅲ".IsRomeNumber(3) and "III".IsRomeNumber(3) are both true, while
        /// "Ⅲ".IsRomeNumber(4) is false.
        /// </summary>
        public static bool IsRomeNumber(this string number, int i)
        {
            try
            {
                return FromRomeNumberUnicode(number) == i;
            }
            catch (ArgumentException)
            {
                return FromRomeNumber(number) == i;
            }
        }
    }
}
