namespace Zendelix.Views.PianoRoll
{
    /// <summary>
    /// MIDI notes of the 88-key piano: white key 0 is A0 (21) and white key 51 is C8 (108).
    /// </summary>
    public static class PianoKeyNoteHelper
    {
        const int FirstNote = 21;

        /// <summary>
        /// Semitones above A of the white keys A, B, C, D, E, F, G.
        /// </summary>
        static readonly int[] _whiteOffsets = { 0, 2, 3, 5, 7, 8, 10 };

        public static int GetWhiteNoteId(int whiteIdx)
        {
            return FirstNote + 12 * (whiteIdx / 7) + _whiteOffsets[whiteIdx % 7];
        }

        /// <summary>
        /// The black key at a white index lies left of that white key, one semitone below it.
        /// </summary>
        public static int GetBlackNoteId(int whiteIdx)
        {
            return GetWhiteNoteId(whiteIdx) - 1;
        }
    }
}
