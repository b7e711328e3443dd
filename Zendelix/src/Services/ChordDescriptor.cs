/*
 * Describes one chord type by id, names and a list of degree actions, and turns it into semitone
 * formulas. ToFormula puts the bass first, then the root plus each action's offset, optionally
 * trimming actions to a maximum length, padding with octave copies and shifting down by octaves.
 * InversionTransform lifts the first note an octave per inversion, and SuggestInversion scores
 * each inversion against the previous chord's formula to pick the closest voicing. UserName reads
 * and stores the user's preferred name index through ChordService.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Zendelix.Sequencer;

namespace Zendelix.Services
{
	public class ChordDescriptor
	{
		/// <summary>
		/// Score of one inversion candidate: the mean absolute distance to the previous chord, the
		/// smallest single-voice distance, and the inversion index; InversionComparer orders by the
		/// first two.
		/// </summary>
		public struct InversionData
		{
			public float Average;
			public int Inversion;
			public int ClosestWidth;

			public InversionData (float average, int closestWidth, int inversion)
			{
				Average = average;
				Inversion = inversion;
				ClosestWidth = closestWidth;
			}

			public override string ToString ()
			{
				return "Average: " + Average + " " + Inversion + " " + ClosestWidth;
			}
		}

		public int Id { get; set; }

		public string[] Names { get; set; }

		public string[] LongNames { get; set; }

		public List<ChordDescriptor> Parents { get; set; }

		public List<ChordDescriptor> Children { get; set; }

		public event EventHandler<EventArgs> UserNameChanged;

		/// <summary>
		/// Falls back to Names[0] when there are no long names, so Names needs at least one
		/// element.
		/// </summary>
		public string LongName {
			get {
				if (LongNames == null || LongNames.Length == 0) {
					return Names [0];
				}
				return LongNames [0];
			}
		}

		/// <summary>
		/// ChordService.ChordNames holds the chosen Names index per Id only when it is not 0; a
		/// stored index past the end is clamped to the last name.
		/// </summary>
		public string UserName {
			get {
				if (ChordService.ChordNames.ContainsKey (Id)) {
					var index = ChordService.ChordNames [Id];
					return Names [Math.Min (index, Names.Length - 1)];
				} else {
					return Names [0];
				}
			}
			// The value must be one of Names. Index 0 removes the entry instead of storing 0,
			// matching the getter's default. Saving and UserNameChanged happen only when the index
			// actually changes.
			set {
				var index = Array.IndexOf (Names, value);
				if (index < 0) {
					throw new ArgumentException ("Invalid element: " + value);
				}
				var currentUserVersion = ChordService.ChordNames.ContainsKey (Id) ? ChordService.ChordNames [Id] : 0;
				if (index != currentUserVersion) {
					if (index == 0) {
						ChordService.ChordNames.Remove (Id);
					} else {
						ChordService.ChordNames [Id] = index;
					}
					ChordService.SaveUserChordNames ();
					if (UserNameChanged != null) {
						UserNameChanged (this, EventArgs.Empty);
					}
				}
			}
		}

		public ActionDegree[] Actions { get; set; }

		/// <summary>
		/// Used by UserName but not set by any constructor here, so it must be assigned before
		/// UserName is read or written.
		/// </summary>
		internal ChordService ChordService { get; set; }

		/// <summary>
		/// Links both ways so Children and the child's Parents stay in step; adding the same child
		/// twice adds it twice.
		/// </summary>
		public void Add (ChordDescriptor toggle)
		{
			Children.Add (toggle);
			toggle.Parents.Add (this);
		}

		public ChordDescriptor (int id, ActionDegree[] actions, params string[] names) : this (id, null, actions, names)
		{
		}

		/// <summary>
		/// With a parent, the parent's actions come first and the given ones are appended. Example:
		/// parent {3, 5} plus {7b} gives {3, 5, 7b}.
		/// </summary>
		public ChordDescriptor (int id, ChordDescriptor parent, ActionDegree[] actions, params string[] names)
		{
			Id = id;
			Names = names;
			if (parent != null) {
				var list = new List<ActionDegree>(parent.Actions);
				list.AddRange(actions);
				Actions = list.ToArray();
			} else {
				Actions = actions;
			}
			Parents = new List<ChordDescriptor>();
			Children = new List<ChordDescriptor>();
		}

		public override string ToString ()
		{
			// Shows note names over a C root for every action except Unset.
			var firsts = Actions.Where (t => t.Action != ToggleAction.Unset).Select (t => t.ToNote (Semitone.C)).ToArray ();
			return Names [0] + " (" + (LongNames != null ? LongNames [0] : "") + ")  (C, " + string.Join (", ", firsts) + ")";
		}

        public EventChord ToEventChord(EventChord evt, int? maxFormulaLength)
        {
            return ToEventChord(evt.Root, evt.SplitBass, evt.Inversion, maxFormulaLength);
        }

        /// <summary>
        /// The formula is built without minLength, and the inversion, when given, is applied after
        /// building.
        /// </summary>
        public EventChord ToEventChord(Semitone root, Semitone slashRoot = null, int? inversion = null, int? maxFormulaLength = null) {
			var formula = ToFormula (root, slashRoot, 0, maxFormulaLength);
            if (inversion.HasValue)
            {
                formula = InversionTransform(formula, inversion.Value);
            }
            return new EventChord {
				Id = Id, 
				Formula = formula,
                Root = root,
                SplitBass = slashRoot,
				Inversion = inversion
			};
		}

		/// <summary>
		/// Frees slots until Actions fits maxLength, first by dropping every Set 5th, then Set odd
		/// degrees 9, 11 and up below the last action's degree. Example: {3,5,7,9,11,13} with
		/// maxLength 4 gives freeSlots 2; dropping 5 leaves 1, dropping 9 leaves 0, result
		/// {3,7,11,13}.
		/// </summary>
		public ActionDegree[] GetActionsForMaxLength (int maxLength)
		{
			int freeSlots = Actions.Length - maxLength;
			if (freeSlots < 0) {
				return Actions;
			}

			var lastAction = Actions.LastOrDefault ();

			var cp = new List<ActionDegree> (Actions);
			// This runs even when freeSlots is already 0, that is when the length equals
			// maxLength.
			var removed = cp.RemoveAll (t => t.Degree == 5 && t.Action == ToggleAction.Set);
			if (removed > 0) {
				freeSlots -= removed;
			}
			if (freeSlots > 0) {
				// Stops below the last action's degree, so the top extension is kept.
				for (int i = 9; i < lastAction.Degree; i += 2) {
					removed = cp.RemoveAll (t => t.Degree == i && t.Action == ToggleAction.Set);
					if (removed > 0) {
						freeSlots -= removed;
					}
					if (freeSlots <= 0) {
						break;
					}
				}
			}
			return cp.ToArray ();
		}

		/// <summary>
		/// Index 0 holds the bass (the slash root if given, else the root), and each later slot
		/// holds the root plus one action's semitone offset, in Actions order.
		/// </summary>
		public int[] ToFormula (Semitone root, Semitone slashRoot = null, int minLength = 0, int? maxLength = null, bool dontWrap = false)
		{
			var actions = maxLength != null ? GetActionsForMaxLength (maxLength.Value) : Actions;
			var cvklength = Math.Max (actions.Length + 1, minLength);
			var cvk = new int[cvklength];
			cvk[0] = slashRoot != null ? slashRoot.Value : root.Value;
			for (var i = 0; i < actions.Length; i++)
            {
                cvk[1 + i] = root.Value + actions[i].ToFormula ();
			}

            // Slots beyond the note count are filled by WrapFormula with octave copies of earlier
            // notes.
            if (minLength > 0) {
                WrapFormula(cvk, actions.Length + 1);
			}

            if (!dontWrap)
            {
                // Moves every note down by whole octaves until the lowest is at most 6, keeping
                // the intervals. Example: {14, 18, 21} becomes {2, 6, 9}.
                while (Min(cvk) > 6)
                {
                    for (var i = 0; i < cvk.Length; i++)
                    {
                        cvk[i] -= 12;
                    }
                }
            }
            return cvk;
		}

		internal bool IsMinor {
			get {
				return Actions.Any (t => t.Degree == 3 && t.Action == ToggleAction.Flat);
			}
		}

		static int Min (int[] formula)
		{
			return formula.Min ();
		}

		static int Max (int[] formula)
		{
			return formula.Max ();
		}

        /// <summary>
        /// Fills slots from fromLength on by cycling through the first fromLength notes and raising
        /// each by octaves until it is not already in the array. Example: {0,4,7,0,0} from 3
        /// becomes {0,4,7,12,16}.
        /// </summary>
        internal void WrapFormula(int[] formula, int fromLength)
        {
            for (int i = fromLength; i < formula.Length; i++)
            {
                var v = formula[i % fromLength];
                while (Array.IndexOf(formula, v) > -1)
                {
                    v += 12;
                }
                formula[i] = v;
            }
        }

        /// <summary>
        /// Distance on the twelve-semitone circle; for example 1 and 11 give 2.
        /// </summary>
        int RotatedSemitoneWith(int a, int b)
        {
            var dif = Math.Abs(a - b);
            return Math.Abs(dif > 6 ? 12 - dif : dif);
        }

        public int? SuggestInversion(Event previousChord, Semitone root, Semitone slashRoot = null)
        {
            return SuggestInversion(previousChord == null ? null : previousChord.Chord, root, slashRoot);
        }

        /// <summary>
        /// Compares voice by voice over the shorter array but divides by b's length. Example: a
        /// {0,4,7} and b {4,7,12} give diffs 4, 3, 5, an average of 4 and a closest of 3.
        /// </summary>
        internal static InversionData CompareFormulas(int[] a, int[] b, int inversion)
        {
            int val = 0;
            int closestVal = int.MaxValue;
            for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
            {
                var v = Math.Abs(a[i] - b[i]);
                val += v;
                closestVal = Math.Min(closestVal, v);
            }

            return new InversionData((float)val / b.Length, closestVal, inversion);
        }

        public int? SuggestInversion(EventChord previousChord, Semitone root, Semitone slashRoot = null)
        {
            if (previousChord == null)
            {
                return null;
            }
            var f1 = previousChord.Formula;
            var list = new List<InversionData>();
            // Tries inversions from 0 up to the smaller of the note count and 4, exclusive; a
            // chord with two actions tries 0, 1 and 2.
            for (int inversion = 0; inversion < Math.Min(Actions.Length + 1, 4); inversion++)
            {
                var chordFormula = ToFormula(root, slashRoot, dontWrap: false);
                //formula adaptation
                chordFormula = InversionTransform(chordFormula, inversion);
                list.Add(CompareFormulas(f1, chordFormula, inversion));
            }
            list.Sort(InversionComparer.Instance);
            // Root position comes back as null, the same as having no previous chord.
            return list[0].Inversion > 0 ? list[0].Inversion : (int?)null;
        }

        class InversionComparer : IComparer<InversionData>
        {
            public static readonly InversionComparer Instance = new InversionComparer();

            /// <summary>
            /// Averages within 0.0001 count as equal and fall back to the smaller closest distance.
            /// </summary>
            public int Compare(InversionData a, InversionData b)
            {
                if (Math.Abs(a.Average - b.Average) < 0.0001f)
                {
                    return a.ClosestWidth.CompareTo(b.ClosestWidth);
                }
                return a.Average.CompareTo(b.Average);
            }
        }

        /// <summary>
        /// True when any of the first four notes lies outside -3..7.
        /// </summary>
        bool NeedAdjustment(int[] formula, int inversion)
        {
            for (int i = 0; i < Math.Min(formula.Length, 4); i++)
            {
                if (formula[i] > 7 || formula[i] < -3)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each pass lifts the first note by octaves until it duplicates no note, removes it, and
        /// reinserts it before the first value at or above it. Example: {0,4,7} twice gives
        /// {7,12,16}, and the octave shift then yields {-5,0,4}.
        /// </summary>
        public static int[] InversionTransform(int[] formula, int numberOfInversions)
        {
            var list = new List<int>(formula);
            for (int i = 0; i < numberOfInversions; i++)
            {
                
                var f = list[0];
                do {
                    f += 12;
                } while (list.IndexOf(f) > -1);

                list.RemoveAt(0);
                var pos = findIndexInFormulaForInversion(list, f);
                list.Insert(pos, f);
            }
            var res = list.ToArray();
            while (Min(res) > 6)
            {
                for (var i = 0; i < res.Length; i++)
                {
                    res[i] -= 12;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the count when no element is at or above the value, which appends it.
        /// </summary>
        public static int findIndexInFormulaForInversion(List<int> array, int valueToInsert)
        {
            for (int i = 0; i < array.Count; ++i)
            {
                if (array[i] >= valueToInsert)
                {
                    return i;
                }
            }
            return array.Count();
        }

        /// <summary>
        /// Long names come first, then the non-empty short names, joined with commas.
        /// </summary>
        public string AllNames
        {
            get
            {
                var list = new List<string>();
                if (LongNames != null)
                {
                    list.AddRange(LongNames);
                }
                list.AddRange(Names.Where(t => t.Length > 0));
                return string.Join(", ", list.ToArray());
            }
        }

    }
}
