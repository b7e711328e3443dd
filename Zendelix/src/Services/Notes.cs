/*
 * Defines SemitoneOctave, a value-compared pairing of a semitone with an octave that can step up
 * by a letter-position interval, and ListHelper, extension methods that insert at a random index
 * or shuffle a list in place using one shared Random.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Zendelix.Services.Scales;

namespace Zendelix.Services
{
    public class SemitoneOctave
    {
        public Semitone Semitone { get; set; }
        public int Octave { get; set; }

        public SemitoneOctave(Semitone semitone, int octave)
        {
            Semitone = semitone;

            Octave = octave;
        }

        public SemitoneOctave Add(AccidentalPosition ap)
        {
            // i is the index of this note within Semitone.Notes, which is treated as seven
            // letters.
            var i = Array.IndexOf(Semitone.Notes, Semitone.ParseNote(Semitone.Note));

            // Stepping wraps within the seven letters: from index 5, moving 3 positions lands on
            // index 1.
            var note = Semitone.Notes[(i + ap.Position) % 7];

            var semitone = ap.ToSemitone() % 12;

            var newAccidental = NoteService.GetAccidentalForNote(note, this.Semitone, semitone);

            // A Default result means no accidental, so it is passed as null.
            var newNote = note.ReplaceAccidental(newAccidental == AccidentalType.Default ? (AccidentalType?)null : newAccidental);

            var ns = ap.ToSemitone();

            // Each wrap past the seventh letter raises the octave: 5 + 3 = 8 gives one extra
            // octave.
            return new SemitoneOctave(newNote, Octave + (i + ap.Position) / 7);
        }

        public override bool Equals(object obj)
        {
            var item = obj as SemitoneOctave;

            if (item == null)
            {
                return false;
            }

            if (this.Semitone.Equals(item.Semitone))
            {
                return Octave.Equals(item.Octave);
            }

            return false;
        }

        /// <summary>
        /// Combines the same two fields that Equals compares, so equal instances hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 17;

                hash = hash * 23 + Semitone.GetHashCode();

                hash = hash * 23 + Octave.GetHashCode();

                return hash;
            }
        }

        public override string ToString()
        {
            return this.Semitone.ToString() + this.Octave.ToString();
        }
    }

    public static class ListHelper
    {
        private static Random random = new Random();

        /**
         * Add element to random position in List
         * @param list
         * @param element
         */
        public static void RandomAdd<T>(this IList<T> list, T element)
        {
            // random.Next(Count) picks 0 to Count - 1, so the element is never placed last; on an
            // empty list it goes to index 0.
            list.Insert(random.Next(list.Count), element);
        }

        /// <summary>
        /// Fisher–Yates shuffle: walking from the end, each slot n swaps with a random index from 0
        /// to n; lists of 0 or 1 items are left unchanged.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;

            while (n > 1)
            {
                n--;

                int k = random.Next(n + 1);

                T value = list[k];

                list[k] = list[n];

                list[n] = value;
            }
        }
    }
}
