using System.Linq;
using System.Collections.Generic;

namespace Zendelix.Helpers
{
    public static class NoteHelper
    {
        public static int NoteByApp(int[] tune, int app, int struna)
        {
            // Pitch class (0–11) of a fret on a string. For example, tune 4 and fret 9 give 13 %
            // 12 = 1.
            return (app + tune[struna]) % 12;
        }

        public static int[] GetMinMaxNotes(int[] notes)
        {
            var min = 24;
            var max = 0;
            
            for (int i = 0; i < notes.Length; i++)
            {
                // Zeros (open strings) and negatives never set min. If no string is fretted, min
                // stays 24.
                if (notes[i] > 0 && notes[i] < min)
                {
                    min = notes[i];
                }
                
                if (notes[i] > max)
                {
                    max = notes[i];
                }
            }

            var count = max - min;

            // Just in case some chord demands more notes than 4,
            // which is the standard number we are using UI-wise.
            min -= System.Math.Max(0, 4 - count);

            // Frets cannot be negative and cannot be zero since 0 represents open string.
            if (min < 1)
            {
                min = 1;
            }

            return new[] { min, max };
        }

        /// <summary>
        /// Gets the lowest possible note that corresponds with fingers in the notes array
        /// </summary>
        public static int GetActualMinNote(int[] notes)
        {
            // Returns 24 when no string has a fret above 0.
            var min = 24;

            for (int i = 0; i < notes.Length; i++)
            {
                if (notes[i] > 0 && notes[i] < min)
                {
                    min = notes[i];
                }
            }

            return min;
        }

        /// <summary>
        /// Gets the finger that should be pressed at this string.
        /// (ex. fingers: [1,x,x,4,3], returns 1, as it's the first finger used for chord)
        /// </summary>
        public static string GetFingerForString(int[] fingers, int idx)
        {
            if(fingers != null)
            {
                List<int> fingerLst = fingers.ToList();
                if(fingerLst.Contains(idx))
                {
                    // fingers holds string indices, one per finger, and the result is the 1-based
                    // finger number. For example, fingers [2,0,4] with idx 4 gives "3". Null is
                    // returned when fingers is null or idx is not in it.
                    return (fingerLst.IndexOf(idx) + 1).ToString();
                }
            }

            return null;
        }
    }
}
