/*
 * Describes a chord by root, optional split bass, inversion, mode and an interval formula, with a
 * Copy method and helpers that shift or index the formula.
 */
using System;
using Zendelix.Services;

namespace Zendelix.Sequencer
{
    public class EventChord
    {
        public int Id { get; set; }
        public Semitone Root { get; set; }
        public Semitone SplitBass { get; set; }
        public int? Inversion { get; set; }

        public EventChordMode? Mode { get; set; }
        
        public int[] Formula { get; set; }

        public RelativeChordDescriptor Relative { get; set; }
        
        public EventChord()
        {
        }

        public EventChord Copy()
        {
            var e = new EventChord();
            e.Id = this.Id;
            e.Root = this.Root;
            e.SplitBass = this.SplitBass;
            e.Inversion = this.Inversion;
            e.Mode = this.Mode;
            // The formula goes into a new array, so ShiftFormula on the copy leaves the original
            // unchanged; a null Formula stays null.
            if (this.Formula != null)
            {
                e.Formula = new int[this.Formula.Length];
                Array.Copy(this.Formula, e.Formula, this.Formula.Length);
            }
            
            if (this.Relative != null)
            {
                e.Relative = this.Relative.Copy();
            }

            return e;
        }

        public void ShiftFormula(int semitones)
        {
            // Shifts in place and throws if Formula is null.
            for (int i = 0; i < Formula.Length; i++)
            {
                Formula[i] += semitones;
            }
        }

        public int IndexToSemitone(int index)
        {
            // The index wraps, so with a three-entry formula index 4 returns Formula[1]; a
            // negative index or an empty formula throws.
            return Formula[index % Formula.Length];
        }

        public override string ToString()
        {
            return $"Id: {Id}, {Root}{(SplitBass == null ? "" : "/" + SplitBass)}{Inversion}";
        }
    }
}
