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
        /// Counts repeats of one chord. Weight starts at 1 because creating the descriptor records
        /// the first occurrence, and each Inc adds one more.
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
        /// Every id here also appears in PopularScalesIds. Unlike that array this field is not
        /// readonly, so the reference itself can be reassigned.
        /// </summary>
        public static int[] CommonScalesIds = {

            268,
            445,
            260,
            434,
            110,
            498

        };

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
        /// Static, so cached lists are shared by all ScaleService instances and kept for the life
        /// of the process.
        /// </summary>
        static Dictionary<string, List<Chord>> _generateChordListCache = new Dictionary<string, List<Chord>>();
    }
}
