/*
 * Import model for one chord: a numeric root with its semitone, an optional slash root and
 * inversion, a formula and accidentals, and its timing by start, duration and bar.
 */
using Zendelix.Services;

namespace Zendelix.Dto.Import
{
    public class Chord
    {
        public int DescriptorId { get; set; }
        public int Root { get; set; }
        public Semitone RootSemitone { get; set; }
        public int? SlashRoot { get; set; }
        public Semitone SlashSemitone { get; set; }
        public int? Inversion { get; set; }
        public int[] Formula { get; set; }
        public AccidentalPosition[] Accidentals { get; set; }
        public int Duration { get; set; }
        public int Start { get; set; }
        public int Bar { get; set; }
    }
}
