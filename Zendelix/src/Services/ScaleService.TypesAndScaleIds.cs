/*
 * Part of ScaleService holding a chord descriptor that counts repeats, a major/minor staff mode,
 * fixed lists of scale IDs, a static chord-list cache, and InitScales, which fills the scales
 * collection with templates built from letter steps and accidentals. Each scale's direction and
 * intervals are derived inside the Scale constructor from these arrays.
 */
using System.Collections.Generic;
using Android.Content.Res;
using Android.Views;
using Java.Net;
using Zendelix.Midi;
using Zendelix.Sequencer;
using Zendelix.Services.Scales;

namespace Zendelix.Services
{
    public partial class ScaleService
    {
        /// <summary>
        /// Weight counts occurrences of the chord: it starts at 1 for the first and Inc adds one
        /// per repeat.
        /// </summary>
        public class UniqueChordsDescriptor
        {
            public EventChord Chord { get; set; }

            public int Weight { get; set; }

            public RelativeChordDescriptor Relative { get; set; }

            public void Inc()
            {
                Weight++;
            }

            public UniqueChordsDescriptor(EventChord chord)
            {
                Chord = chord;
                Weight = 1;
            }
        }

        public enum ScaleStaffMode
        {
            Major = 0,
            Minor = 1,
        }

        /// <summary>
        /// Each ID here also appears in PopularScalesIds.
        /// </summary>
        public static int[] CommonScalesIds = {

            268,
            445,
            260,
            434,
            110,
            498

        };

        /// <summary>
        /// Listed in ascending order.
        /// </summary>
        public static readonly int[] PopularScalesIds = {

            3,
            104,
            110,
            112,
            115,
            172,
            207,
            209,
            210,
            243,
            260,
            268,
            388,
            389,
            415,
            434,
            445,
            457,
            458,
            467,
            468,
            478,
            491,
            498,
            960,
            966,
            1012
        };

        /// <summary>
        /// Static, so one string-keyed cache is shared by every ScaleService instance.
        /// </summary>
        static Dictionary<string, List<Chord>> _generateChordListCache = new Dictionary<string, List<Chord>>();

        /// <summary>
        /// Loads the scale templates that the service names. Notes are letter steps from the root
        /// (a descending scale starts above its second note); each accidental is keyed by the
        /// note's index in the scale.
        /// </summary>
        void InitScales()
        {
            // Short local helpers keep each accidental list readable: F(2) flattens the note at
            // scale index 2, S(3) sharpens index 3.
            AccidentalPosition F(int index) => AccidentalPosition.FlatAt(index);
            AccidentalPosition S(int index) => AccidentalPosition.SharpAt(index);
            // Scales with no altered notes share this empty array.
            var none = new AccidentalPosition[0];

            // The seven letters with flats at indices 2, 5 and 6, so the third, sixth and seventh
            // are lowered.
            scales.Add(new Scale(AeolianId, "Aeolian", new[] { 0, 1, 2, 3, 4, 5, 6 }, new[] { F(2), F(5), F(6) }));
            // Letter step 3 appears twice; the sharp on index 3 turns the second into a raised
            // fourth, giving root, flat third, fourth, sharp fourth, fifth and flat seventh.
            scales.Add(new Scale(47, "Blues Hexatonic", new[] { 0, 2, 3, 3, 4, 6 }, new[] { F(1), S(3), F(5) }));
            scales.Add(new Scale(51, "Blues Major", new[] { 0, 1, 2, 2, 4, 5 }, new[] { F(2) }));
            // Twelve entries repeat five letters; the sharps at indices 1, 3, 6, 8 and 10 raise
            // the second of each repeated pair.
            scales.Add(new Scale(68, "Chromatic", new[] { 0, 0, 1, 1, 2, 3, 3, 4, 4, 5, 5, 6 }, new[] { S(1), S(3), S(6), S(8), S(10) }));
            // Starts at step 7, the octave above the root, and walks down; Scale marks it
            // descending because 7 is greater than 6, and the flats at indices 2, 4, 6, 9 and 11
            // lower the second of each repeated pair.
            scales.Add(new Scale(69, "Chromatic Descending", new[] { 7, 6, 6, 5, 5, 4, 4, 3, 2, 2, 1, 1 }, new[] { F(2), F(4), F(6), F(9), F(11) }, ScaleCharacteristic.Descending));
            scales.Add(new Scale(DorianId, "Dorian", new[] { 0, 1, 2, 3, 4, 5, 6 }, new[] { F(2), F(6) }));
            scales.Add(new Scale(HarmonicMinorId, "Harmonic Minor", new[] { 0, 1, 2, 3, 4, 5, 6 }, new[] { F(2), F(5) }));
            scales.Add(new Scale(178, "Hijaz", new[] { 0, 1, 2, 3, 4, 5, 6 }, new[] { F(1), F(5), F(6) }));
            scales.Add(new Scale(LocrianId, "Locrian", new[] { 0, 1, 2, 3, 4, 5, 6 }, new[] { F(1), F(2), F(4), F(5), F(6) }));
            scales.Add(new Scale(LydianId, "Lydian", new[] { 0, 1, 2, 3, 4, 5, 6 }, new[] { S(3) }));
            scales.Add(new Scale(MajorId, "Major", new[] { 0, 1, 2, 3, 4, 5, 6 }, none));
            scales.Add(new Scale(MelodicMinorAscId, "Melodic Minor", new[] { 0, 1, 2, 3, 4, 5, 6 }, new[] { F(2) }));
            // Also starts at step 7; the flats at indices 1, 2 and 4 fall on steps 6, 5 and 3.
            scales.Add(new Scale(MelodicMinorDescId, "Melodic Minor Descending", new[] { 7, 6, 5, 4, 3, 2, 1 }, new[] { F(1), F(2), F(4) }, ScaleCharacteristic.Descending));
            scales.Add(new Scale(MinorPentatonicId, "Minor Pentatonic", new[] { 0, 2, 3, 4, 6 }, new[] { F(1), F(4) }));
            scales.Add(new Scale(MixolydianId, "Mixolydian", new[] { 0, 1, 2, 3, 4, 5, 6 }, new[] { F(6) }));
            scales.Add(new Scale(NaturalMinorId, "Natural Minor", new[] { 0, 1, 2, 3, 4, 5, 6 }, new[] { F(2), F(5), F(6) }));
            scales.Add(new Scale(PentatonicBluesId, "Pentatonic Blues", new[] { 0, 2, 3, 5, 6 }, new[] { F(1), F(3), F(4) }));
            // Skips letter steps 3 and 6 and needs no accidentals.
            scales.Add(new Scale(PentatonicMajorId, "Pentatonic Major", new[] { 0, 1, 2, 4, 5 }, none));
            scales.Add(new Scale(PentatonicMinorId, "Pentatonic Minor", new[] { 0, 2, 3, 4, 6 }, new[] { F(1), F(4) }));
            scales.Add(new Scale(PhrygianId, "Phrygian", new[] { 0, 1, 2, 3, 4, 5, 6 }, new[] { F(1), F(2), F(5), F(6) }));
            // Sharpening steps 3, 4 and 5 leaves six notes each a whole tone apart.
            scales.Add(new Scale(1012, "Whole Tone", new[] { 0, 1, 2, 3, 4, 5 }, new[] { S(3), S(4), S(5) }));
        }
    }
}
