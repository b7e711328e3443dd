/*
 * Holds per-pitch-class and per-octave on/off flags for soloing, starting with notes 0 to 11 and
 * octaves 1 to 9 all enabled.
 */
using System.Collections.Generic;
using Zendelix.Midi;

namespace Zendelix.Sequencer
{
    public class SoloPreset
    {
        public Dictionary<int, bool> Notes { get; set; }

        public Dictionary<int, bool> Octaves { get; set; }

        public SoloPreset()
        {
            this.Notes = new Dictionary<int, bool>();

            this.Octaves = new Dictionary<int, bool>();

            for (int i = 11; i >= 0; i--)
            {
                this.Notes.Add(i, true);
            }

            for (int i = 9; i >= 1; i--)
            {
                this.Octaves.Add(i, true);
            }
        }

        public SoloPreset Copy()
        {
            // New dictionaries are built, so toggling flags on the copy leaves this preset
            // unchanged.
            return new SoloPreset
            {
                Notes = new Dictionary<int, bool>(this.Notes),
                Octaves = new Dictionary<int, bool>(this.Octaves)
            };
        }
    }
}
