/*
 * Holds a chord's descriptor, root, octave and note formula, and answers two checks: whether
 * another chord has the same descriptor id and root value, and whether every given note matches
 * some entry of the formula.
 */
using Zendelix.Sequencer;

namespace Zendelix.Services
{
    public class Chord
    {
        public ChordDescriptor Descriptor { get; set; }
        public Semitone Root { get; set; }
        public int? Octave { get; set; }
        public AccidentalPosition[] Formula { get; set; }

        public Chord(ChordDescriptor chord = null, Semitone root = null)
        {
            Descriptor = chord;
            Root = root;
        }

        public bool IsEnharmonic(Chord chord)
        {
            return chord.Descriptor.Id == Descriptor.Id && Root.Value == chord.Root.Value;
        }

        /// <summary>
        /// Formula must be set before calling with any notes, since the constructor leaves it null;
        /// an empty notes array returns true.
        /// </summary>
        public bool ContainsNotes(AccidentalPosition[] notes)
        {
            foreach (AccidentalPosition note in notes)
            {
                bool result = false;
                foreach (AccidentalPosition formula in Formula)
                {
                    if (formula.Compared(note))
                    {
                        result = true;
                        break;
                    }
                }

                if (!result)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
