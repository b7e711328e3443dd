/*
 * Models a pitch class as a natural letter number (Note, one of 0, 2, 4, 5, 7, 9, 11 for C to B),
 * an optional accidental, and the wrapped 0-11 pitch in Value. A fixed table of 21 static
 * instances, one flat, natural and sharp per letter, is the lookup domain for most factories and
 * transformations. These return table instances through FirstOrDefault, so they yield null when no
 * entry matches, while double accidentals are built as new instances outside the table. Equality
 * and hashing use Value and Accidental only. Text parsing tries the accidental entries before the
 * plain letters, so a two-character name is not cut short to its letter.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;
using Zendelix.Engine;

namespace Zendelix.Services
{
    public class Semitone : IComparable
    {
        public int Value { get; private set; } // semitone value 0-11
        public int Note { get; private set; } // base note value 0-11

        public AccidentalType? Accidental { get; private set; } // accidental pitch modifier

        public Semitone(int note, AccidentalType? accidental = null)
        {
            var v = note + NoteService.AccidentalToOffset(accidental);
            // Wraps the sum once into 0-11, so a sum of -1 becomes 11 and a sum of 12 becomes 0.
            Value = (v < 0 ? 12 + v : v) % 12;
            Note = note;
            Accidental = accidental;
        }

        public static implicit operator int(Semitone semitone)
        {
            return semitone.ToInt();
        }

        internal static Semitone ParseValue(int value, AccidentalType? type = null)
        {
            // A double accidental has no entry in Values. It is built on the natural two
            // semitones above (for a flat) or below (for a sharp), so the pitch stays the value.
            if (type == AccidentalType.DoubleFlat)
            {
                // When value + 2 has no natural, the lookup returns null and the null-conditional
                // call passes that null on.
                return ParseValue(value + 2)?.ReplaceAccidental(AccidentalType.DoubleFlat, false);
            }

            if (type == AccidentalType.DoubleSharp)
            {
                return ParseValue(value + 10)?.ReplaceAccidental(AccidentalType.DoubleSharp, false);
            }

            // Handle from 0 to 11 internally
            int semitoneValue = value % 12;
            // A value of 14 becomes 2; a negative value stays negative, matches no entry and
            // yields null.
            return Values.FirstOrDefault(n => n.Value == semitoneValue && n.Accidental == type);
        }

        private static Semitone FindByNote(int note, AccidentalType? type = null)
        {
            // Default is looked up as the natural, since the table stores naturals with a null
            // accidental.
            if (type == AccidentalType.Default)
            {
                type = null;
            }
            note %= 12;
            return Values.FirstOrDefault(n => n.Note == note && n.Accidental == type);
        }

        public static Semitone ParseNoteIndex(int noteIndex)
        {
            // Wraps over the seven naturals, so index 9 gives E; the index must not be negative.
            return Notes[noteIndex % Notes.Length];
        }

        public static Semitone ParseNoteIndex(int noteIndex, AccidentalType? accidental)
        {
            var n = ParseNoteIndex(noteIndex);
            if (accidental != null && accidental != AccidentalType.Default)
            {
                var offset = NoteService.AccidentalToOffset(accidental);
                // Resolves through Add on the natural, so an offset of -1 from C wraps to 11 and
                // returns B rather than CFlat, because a natural exists at 11.
                n = n.Add(offset, offset > 0 ? AccidentalType.Sharp : AccidentalType.Flat);
            }
            return n;
        }

        public static Semitone FromAccidentalPosition(AccidentalPosition ap)
        {
            // Uses the unsimplified replacement, so a double accidental stays on the position's
            // letter as a new instance.
            return ParseNoteIndex(ap.Position).ReplaceAccidental(ap.Accidental, false);
        }

        public static bool IsNote(int semitone)
        {
            semitone %= 12;
            // True only for the pitches of the seven naturals; a negative input stays negative and
            // gives false.
            return Notes.Any(t => t.Value == semitone);
        }

        public Semitone WithSharp(bool toggle)
        {
            // Passing false returns the natural of the same letter.
            return FindByNote(Note, toggle ? AccidentalType.Sharp : (AccidentalType?)null);
        }

        public Semitone WithFlat(bool toggle)
        {
            return FindByNote(Note, toggle ? AccidentalType.Flat : (AccidentalType?)null);
        }

        public int CalculateWidthToSemitone(Semitone semitone)
        {
            // The pitch difference is wrapped once into 0-11, so from E (4) to C (0) the width is
            // -4 + 12 = 8.
            int width = semitone.Note + NoteService.AccidentalToOffset(semitone.Accidental) - (Note + NoteService.AccidentalToOffset(Accidental));
            if (width < 0) width += 12;
            if (width > 11) width -= 12;
            return width;
        }

        public int ToInt()
        {
            // Recomputes the pitch with a single wrap, which holds while the sum stays within -12
            // to 23.
            int value = (Note + NoteService.AccidentalToOffset(Accidental));
            if (value < 0) value += 12;
            if (value > 11) value -= 12;
            return value;
        }

        public Semitone Add(int semitone)
        {
            var n = NoteService.AccidentalToOffset(Accidental);
            // Keeps the letter and only moves the accidental: the requested step is added to the
            // current accidental's offset and turned back into an accidental.
            return ReplaceAccidental(NoteService.OffsetToAccidental(semitone + n), false);
        }

        public Semitone Add(int semitone, AccidentalType resolveAmbiguityWith)
        {
            // Steps from the letter first, then applies the receiver's own sharp or flat; double
            // accidentals get no adjustment here.
            int res = Note + semitone;
            while (res < 0) res += 12;
            while (res > 11) res -= 12;

            // apply self adjustment
            switch (Accidental)
            {
                case AccidentalType.Sharp:
                    res += 1;
                    break;

                case AccidentalType.Flat:
                    res -= 1;
                    break;
            }

            // The adjustment can leave res at -1 or 12, which ParseNote wraps; for example
            // DSharp.Add(2, Sharp) gives 4 + 1 = 5, which is F.
            return ParseNote(res, resolveAmbiguityWith);
        }

        public Semitone ReplaceNote(Semitone semitone)
        {
            // Takes the other semitone's letter and keeps this one's accidental; null when that
            // pair is not in the table.
            return FindByNote(semitone.Note, Accidental);
        }

        public Semitone Swap()
        {
            int val = ToInt();
            foreach (var t in Values)
            {
                // Equals skips this instance, so the result is the first other table entry, in
                // Values order, that has the same pitch.
                if (!t.Equals(this) && val == t.ToInt()) return t;
            }

            return this;
        }

        public Semitone ReplaceAccidental(AccidentalType? accidental, bool simplify = true)
        {
            if (accidental == null || accidental == AccidentalType.Default || accidental == AccidentalType.Flat || accidental == AccidentalType.Sharp)
            {
                // Every letter has a flat, natural and sharp entry, so these cases resolve for any
                // table letter.
                return FindByNote(Note, accidental);
            }
            if (accidental != null && simplify)
            {
                if (accidental == AccidentalType.DoubleSharp)
                {
                    // Steps one past the single sharp and re-resolves; for C, CSharp.Add(1, Sharp)
                    // gives 1 + 1 = 2, which is D.
                    return FindByNote(Note, AccidentalType.Sharp).Add(1, AccidentalType.Sharp);
                }
                else if (accidental == AccidentalType.DoubleFlat)
                {
                    // For D, DFlat.Add(-1, Flat) gives 1 - 1 = 0, which is C.
                    return FindByNote(Note, AccidentalType.Flat).Add(-1, AccidentalType.Flat);
                }
            }
            else if(accidental != null)
            {
                // Without simplification the double accidental is kept on a new instance that
                // Values does not contain.
                return new Semitone(Note, accidental.Value);
            }

            // Reached only for other accidental types when simplify is true.
            return null;
        }


        public Semitone SwapAccidental()
        {
            if (Accidental == null) return this;
            // Respelled from the pitch: a Value of 1, which has no natural, resolves with Flat to
            // DFlat.
            if (Accidental == AccidentalType.Sharp) return ParseNote(Value, AccidentalType.Flat);
            if (Accidental == AccidentalType.Flat) return ParseNote(Value, AccidentalType.Sharp);
            // Double accidentals are rejected here.
            throw new ArgumentException("Unsupported accidental:" + Accidental);
        }

        public static Semitone ParseNote(int semitoneNumber, AccidentalType resolveAmbiguityWith = AccidentalType.Sharp)
        {
            semitoneNumber %= 12;
            // The C# remainder keeps the sign, so -1 % 12 is -1 and is moved up to 11.
            if (semitoneNumber < 0) semitoneNumber += 12;
            var s = FindByNote(semitoneNumber);
            // A natural at this pitch is returned whatever resolveAmbiguityWith asks for.
            if (s == null)
            {
                // lookup into shifted; get sharp for flats
                switch (resolveAmbiguityWith)
                {
                    case AccidentalType.Sharp:
                        // Sharp spells from the letter below, so 6 becomes FSharp; Flat spells
                        // from the letter above, so 6 becomes GFlat.
                        semitoneNumber--;
                        break;
                    case AccidentalType.Flat:
                        semitoneNumber++;
                        break;
                    default:
                        // Thrown only when no natural exists at the pitch, so the resolving type
                        // is needed.
                        throw new ArgumentException("Invalid accidental type");
                }

                return Values.FirstOrDefault(n => n.Note == semitoneNumber && n.Accidental == resolveAmbiguityWith);
            }
            else
            {
                return s;
            }

        }

        public AccidentalPosition ToAccidentalPosition()
        {
            for (int k = 0; k < Semitone.Notes.Length; k++)
            {
                if (Notes[k].Note == Note)
                {
                    // The index in Notes is the letter position, and a null accidental is reported
                    // as Default.
                    return new AccidentalPosition(k, Accidental == null ? AccidentalType.Default : Accidental.Value);
                }
            }

            // Reached only for instances whose Note is not a natural's letter number.
            return null;
        }

        public string Name { get { return NoteService.GetNoteName(this); } }
        public string NameShort { get { return NoteService.GetNoteName(this, 2); } }

        internal string ToJson()
        {
            // Builds the JSON by hand: D gives {"value":2}, and the accidental appears as the
            // enum's integer only when it is set.
            return "{\"value\":" + Value +
                   (Accidental != null ? ", \"accidental\":" + (int)Accidental : "") +
                   "}";
        }

        public Semitone Copy()
        {
            // Gives a new instance that is equal by Equals but not the same reference as any table
            // entry.
            return new Semitone(Note, Accidental);
        }

        public override string ToString()
        {
            return Name;
        }

        public int CompareTo(object obj)
        {
            // A null argument sorts before this instance.
            if (obj == null) return 1;
            Semitone otherSemitone = obj as Semitone;
            if (otherSemitone != null)
            {
                if (Value == otherSemitone.Value)
                {
                    // Pitch decides the order first; accidentals only break ties between equal
                    // pitches.
                    return Accidental.Compare(otherSemitone.Accidental);
                }

                return Value.CompareTo(otherSemitone.Value);
            }
            throw new ArgumentException("Object is not Semitone");
        }

        private static readonly Regex semitoneNameRegex = new Regex("[C,D,E,F,G,A,B,c,d,e,f,g,a,b]{1}[b,#]?", RegexOptions.IgnoreCase);

        public override bool Equals(System.Object obj)
        {
            // Note is not compared, so equality depends on pitch and accidental alone.
            if (obj == null || GetType() != obj.GetType()) return false;
            Semitone p = (Semitone)obj;
            return (Value == p.Value) && (Accidental == p.Accidental);
        }

        public override int GetHashCode()
        {
            // A null accidental hashes as -1, which keeps the hash in step with the fields Equals
            // compares.
            var h = (int?)Accidental ?? -1;
            return Value ^ h;
        }

        /// <summary>
        /// These fields come before Values and the note arrays because static initializers run in
        /// textual order; arrays declared earlier would hold nulls.
        /// </summary>
        public static readonly Semitone CFlat = new Semitone( 0, AccidentalType.Flat );
        public static readonly Semitone C = new Semitone( 0 );
        public static readonly Semitone CSharp = new Semitone( 0, AccidentalType.Sharp );
        public static readonly Semitone DFlat = new Semitone( 2, AccidentalType.Flat );
        public static readonly Semitone D = new Semitone( 2 );
        public static readonly Semitone DSharp = new Semitone( 2, AccidentalType.Sharp );
        public static readonly Semitone EFlat = new Semitone( 4, AccidentalType.Flat );
        public static readonly Semitone E = new Semitone( 4 );
        public static readonly Semitone ESharp = new Semitone( 4, AccidentalType.Sharp );
        public static readonly Semitone FFlat = new Semitone( 5, AccidentalType.Flat );
        public static readonly Semitone F = new Semitone( 5 );
        public static readonly Semitone FSharp = new Semitone( 5, AccidentalType.Sharp );
        public static readonly Semitone GFlat = new Semitone( 7, AccidentalType.Flat );
        public static readonly Semitone G = new Semitone( 7 );
        public static readonly Semitone GSharp = new Semitone( 7, AccidentalType.Sharp );
        public static readonly Semitone AFlat = new Semitone( 9, AccidentalType.Flat );
        public static readonly Semitone A = new Semitone( 9 );
        public static readonly Semitone ASharp = new Semitone( 9, AccidentalType.Sharp );
        public static readonly Semitone BFlat = new Semitone( 11, AccidentalType.Flat );
        public static readonly Semitone B = new Semitone(11);
        public static readonly Semitone BSharp = new Semitone( 11, AccidentalType.Sharp );

        /// <summary>
        /// All Semitone instances
        /// </summary>
        public static readonly Semitone[] Values = new[]
        {
            CFlat, C, CSharp, DFlat, D, DSharp,
            EFlat, E, ESharp, FFlat, F, FSharp,
            GFlat, G, GSharp, AFlat, A, ASharp,
            BFlat, B, BSharp
        };

        /// <summary>
        /// Semitones arrayed in the canonical order
        /// </summary>
        public static readonly Semitone[] Notes = { C, D, E, F, G, A, B };

        /// <summary>
        /// Semitones arrayed with the sharp alternate
        /// </summary>
        public static readonly Semitone[] NotesWithSharps = { C, CSharp, D, DSharp, E, F, FSharp, G, GSharp, A, ASharp, B };

        /// <summary>
        /// Semitones arrayed with the flat alternates.
        /// </summary>
        public static readonly Semitone[] NotesWithFlats = { C, DFlat, D, EFlat, E, F, GFlat, G, AFlat, A, BFlat, B };

        /// <summary>
        /// Semitones arrayed with both sharp and flat alternates.
        /// </summary>
        public static readonly Semitone[] NotesWithSharpsFlats = { C, CSharp, DFlat, D, DSharp, EFlat, E, F, FSharp, GFlat, G, GSharp, AFlat, A, ASharp, BFlat, B };

        public static Semitone ParseFromInput(string input, out int nextPosition)
        {
            // Early out if empty input string
            if (string.IsNullOrEmpty(input))
            {
                nextPosition = 0;
                return null;
            }

            // Lowercasing lets matching run against the lowercased ASCII names.
            input = input.ToLowerInvariant();
            string trimmedInput = input.Trim();  //Trim internal format ' ' characters
            // Offset counts the leading spaces, so nextPosition refers to the untrimmed input:
            // with two leading spaces and a two-character match it is 4.
            int offset = input.IndexOf(trimmedInput, StringComparison.InvariantCulture);

            // Only the sharps and flats are passed here, so "c#" is tried before the plain "c"
            // could match its first character.
            Semitone result = FindByAsciiName(trimmedInput, Values.Where(t => t.Accidental != null).ToArray(), offset, out nextPosition);
            // first check the flats/sharps since those double chars have to match first
            if (result != null) return result;

            // Fallback to base Semitone check (C)
            result = FindByAsciiName(trimmedInput, Semitone.Notes, offset, out nextPosition);
            // Null when nothing matches, with nextPosition left at the offset.
            return result;
        }

        /// <summary>
        /// Tries to find and return a Semitone based on the Ascii value, skipping odd characters
        /// </summary>
        private static Semitone FindByAsciiName(string name, Semitone[] collection, int offset, out int nextPosition)
        {
            for (int i = 0; i < collection.Length; i++)
            {
                var n = NoteService.GetNoteNameAsAscii(collection[i]).ToLowerInvariant();
                // A prefix test, so any text after the name is left for the caller to read from
                // nextPosition.
                if (name.StartsWith(n, StringComparison.InvariantCulture))
                {
                    nextPosition = offset + n.Length;
                    // Returns the first match in the collection's order.
                    return collection[i];
                }
            }

            // On no match the position does not advance past the leading spaces.
            nextPosition = offset;
            return null;
        }
    }
}
