/*
 * A scale template built from letter steps (where 7 maps back to the root letter) and accidental
 * positions; the constructor derives the descending flag and the semitone Intervals from them.
 * Formula, the scale's semitones, is not set by the constructor, yet FormulaAsInts, NotesOnStaff,
 * FormulaAsJSON, the accidental counters and the membership tests all read it, so it must be
 * assigned first. Membership tests compare pitch classes modulo 12, and instances sort by Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zendelix.Services.Scales
{
    public class Scale : IComparable
    {
        /// <summary>
        /// Single-bit values (2, 4, 8), so they can be combined with bitwise OR.
        /// </summary>
        public const int MAJOR = 0x0002;
        
        public const int MINOR = 0x0004;

        public const int ADJUSTED = 0x0008;

        public int Id { get; set; }

        public int Priority { get; set; }

        public AccidentalPosition[] Accidentals { get; set; }

        /// <summary>
        /// One entry per note: the semitone distance to the following note, with the last entry
        /// closing the gap back to the octave or the root.
        /// </summary>
        internal int[] Intervals { get; set; }

        public Semitone[] Formula { get; set; }

        public string Name { get; private set; }

        public Scale BaseScale { get; set; }

        public int[] Notes { get; set; }

        public Semitone FormattedWithNote { get; set; }

        /// <summary>
        /// Unfolds Formula into a monotonic run: ascending values {9, 11, 0, 2} become 9, 11, 12,
        /// 14, while a descending scale starts 12 higher and drops by 12 whenever a value rises, so
        /// {0, 10, 8} becomes 12, 10, 8.
        /// </summary>
        public int[] FormulaAsInts
        {
            get
            {
                var inversion = new int[Formula.Length];

                for (int i = 0; i < inversion.Length; i++)
                {
                    if (IsDescending)
                    {
                        inversion[i] = 12 + Formula[i].Value;
                    }
                    else
                    {
                        inversion[i] = Formula[i].Value;
                    }

                    if (i > 0)
                    {
                        if (IsDescending)
                        {
                            if (inversion[i - 1] < inversion[i])
                            {
                                inversion[i] -= 12;
                            }
                        }
                        else
                        {
                            // Only the already-adjusted previous entry is compared, so each step
                            // adds at most one octave.
                            if (inversion[i - 1] > inversion[i])
                            {
                                inversion[i] += 12;
                            }
                        }
                    }
                }

                return inversion;
            }
        }

        /// <summary>
        /// The same unfolding as FormulaAsInts, but on staff positions, using 7 letter positions
        /// per octave instead of 12 semitones.
        /// </summary>
        public AccidentalPosition[] NotesOnStaff
        {
            get
            {
                var result = new AccidentalPosition[Formula.Length];

                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = Formula[i].ToAccidentalPosition();

                    if (IsDescending)
                    {
                        result[i].Position = 7 + result[i].Position;
                    }
                    else
                    {
                        result[i].Position = result[i].Position;
                    }

                    if (i > 0)
                    {
                        if (IsDescending)
                        {
                            if (result[i - 1].Position < result[i].Position)
                            {
                                result[i].Position -= 7;
                            }
                        }
                        else
                        {
                            if (result[i - 1].Position > result[i].Position)
                            {
                                result[i].Position += 7;
                            }
                        }
                    }
                }

                return result;
            }
        }

        public string FormulaAsJSON
        {
            get
            {
                // Serialization goes through whichever ISerializer the container resolves at call
                // time.
                return Container.Instance.Resolve<ISerializer>().ToString(this.FormulaAsInts);
            }
        }

        public bool IsDescending { get; private set; }

        public Scale(int id, string name, int[] notes, AccidentalPosition[] accidentals, ScaleCharacteristic scaleCharacteristic = ScaleCharacteristic.None)
        {
            Id = id;
            Name = name;
            Notes = notes;
            Accidentals = accidentals;
            // Direction comes from the first two steps: 7 followed by 6 marks a descending scale.
            // At least two notes are required.
            IsDescending = notes[0] > notes[1];

            Intervals = new int[notes.Length];

            // The first note is reduced modulo 7, so a descending start of 7 maps to the root
            // letter.
            Semitone semitonePrev = Semitone.Notes[notes[0] % 7];

            for (int i = 1; i < notes.Length; i++)
            {
                var accType = getAccidentalType(i);
                var semitone = Semitone.Notes[notes[i]].ReplaceAccidental(accType != AccidentalType.Default ? accType : (AccidentalType?)null, simplify: false);
                
                int interval = Math.Abs(semitonePrev.Value - semitone.Value);
                
                if (i == 1 && IsDescending)
                {
                    // On the first descending step the previous note is the root, so the raw
                    // difference is measured upward from it; subtracting from 12 measures down
                    // from the octave instead, e.g. 11 becomes 1.
                    interval = Math.Abs(interval - 12);
                }

                Intervals[i - 1] = interval;

                semitonePrev = semitone;
            }

            // Ascending scales close with the gap from the last note up to 12, the octave;
            // descending ones close with the last value itself, its distance down to a root valued
            // 0.
            if (!IsDescending)
            {
                Intervals[notes.Length - 1] = Math.Abs(semitonePrev.Value - 12);
            }
            else
            {
                Intervals[notes.Length - 1] = Math.Abs(semitonePrev.Value);
            }
        }

        public AccidentalType getAccidentalType(int position)
        {
            // Positions are reduced modulo 12 and the first matching accidental wins; Default
            // means none is listed.
            position %= 12;

            foreach (var el in Accidentals)
            {
                if (el.Position == position)
                {
                    return el.Accidental;
                }
            }

            return AccidentalType.Default;
        }

        public string FullName
        {
            get {
                if (FormattedWithNote != null)
                {
                    return this.FormattedWithNote.Name + " " + this.Name;
                }

                return Name;
            }
        }

        public Scale Copy()
        {
            // The constructor runs again and recomputes Intervals, while the Notes, Accidentals
            // and Formula arrays are shared with this instance rather than cloned.
            return new Scale(Id, Name, Notes, Accidentals, IsDescending ? ScaleCharacteristic.Descending : ScaleCharacteristic.None)
            {
                BaseScale = this.BaseScale,
                FormattedWithNote = this.FormattedWithNote,
                Formula = this.Formula
            };
        }

        public int CalculateAccidentals()
        {
            return this.GetAccidentals().Count();
        }

        public IEnumerable<Semitone> GetAccidentals()
        {
            return this.Formula.Where(t => t.Accidental.HasValue);
        }

        /// <summary>
        /// True when the pitch class (value % 12) of every value occurs in Formula; an empty
        /// argument returns true.
        /// </summary>
        public bool isIntersectedWith(int[] formulaPart)
        {
            for (int i = 0; i < formulaPart.Length; i++)
            {
                bool found = false;

                for (int j = 0; j < Formula.Length; j++)
                {
                    if ((formulaPart[i] % 12) == (Formula[j].Value % 12))
                    {
                        found = true;

                        break;
                    }
                }

                if (!found)
                {
                    return false;
                }
            }

            return true;
        }

        public bool Contains(int[] formula)
        {
            for (int i = 0; i < formula.Length; i++)
            {
                bool found = false;

                for (int j = 0; j < Formula.Length; j++)
                {
                    var note = formula[i] % 12;

                    // Negative remainders are moved into 0 to 11, so -1 matches a formula value of
                    // 11.
                    if ((note < 0 ? 12 + note : note) == (Formula[j].Value % 12))
                    {
                        found = true;

                        break;
                    }
                }

                if (!found)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Matches by Semitone.Equals against each Formula entry rather than by pitch-class number.
        /// </summary>
        public bool Contains(Semitone semitone)
        {
            var nv = semitone.Value % 12;

            for (int i = 0; i < Formula.Length; i++)
            {
                if (semitone.Equals(Formula[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public int CompareTo(object scale)
        {
            // A non-Scale argument throws InvalidCastException at this cast.
            Scale otherScale = (Scale)scale;

            return this.Name.CompareTo(otherScale.Name);
        }
    }

    /// <summary>
    /// Pairs a scale with a float score; ToString shows the full name followed by the weight.
    /// </summary>
    public class WeightedScale
    {
        public Scale Scale { get; set; }

        public float Weight { get; set; }

        public WeightedScale(Scale scale, float weight)
        {
            this.Scale = scale;
            this.Weight = weight;
        }

        public override string ToString()
        {
            return this.Scale.FullName + " " + this.Weight.ToString();
        }
    }
}
