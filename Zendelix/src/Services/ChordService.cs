/*
 * Builds a fixed catalogue of chord descriptors when the service is constructed and answers
 * queries against it. A descriptor is a list of degree actions, given either on its own or added
 * to a parent descriptor. Lookups by name, id, component, action list, formula, note set or
 * superset all scan the catalogue in registration order, so methods that return the first match
 * depend on the order set in InitChordDescriptors. ToNotes turns a descriptor and a root into note
 * positions, and ToFormula, ToNotesString, ToNotesFormula and InitChords are built on it. User
 * chord names are loaded lazily from the settings manager and are written back only by
 * SaveUserChordNames.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zendelix.Services {
    public class ChordService {
        private const int NewChordsOffset = 60;
        private ILocalization _localization;
        private ISettingsManager _settingsManager;

        public ChordService(ILocalization localization, ISettingsManager settingsManager)
        {
            _localization = localization;
            _settingsManager = settingsManager;
            // Runs in the constructor because the named properties such as Major and Sus2, and
            // every lookup, search _chordDescriptors. Until this call fills the list they would
            // return null or nothing.
            InitChordDescriptors();
        }

        /// <summary>
        /// Cache behind ChordNames. It stays null until the property is first read and is never
        /// reset afterwards.
        /// </summary>
        private Dictionary<int, int> _chordNames;

        /// <summary>
        /// Holds one Chord per pair of semitone and descriptor. It stays null until InitChords
        /// fills it, and that null is the only signal InitChords uses to decide whether to build
        /// it.
        /// </summary>
        private List<Chord> _chords;

        internal Dictionary<int, int> ChordNames
        {
            get
            {
                // The first check loads the stored dictionary only on the first access. The second
                // check covers settings that hold nothing under the key. Once an empty dictionary
                // is created here, the settings are not read again, so the getter never returns
                // null.
                if (_chordNames == null)
                {
                    _chordNames = _settingsManager.GetObject<Dictionary<int, int>>("chord_user_names");
                }

                if (_chordNames == null)
                {
                    _chordNames = new Dictionary<int, int>();
                }

                return _chordNames;
            }
        }

        internal void SaveUserChordNames()
        {
            // Stores the cached instance under the same key the getter reads. Changes made through
            // ChordNames therefore persist only if this is called.
            _settingsManager.SetObject("chord_user_names", ChordNames);
        }

        /// <summary>
        /// Both field initializers are replaced in InitChordDescriptors. _rootDescriptors is the
        /// subset that RootChords exposes, and each entry in it is also registered in
        /// _chordDescriptors.
        /// </summary>
        private List<ChordDescriptor> _chordDescriptors = new List<ChordDescriptor>();
        private List<ChordDescriptor> _rootDescriptors = new List<ChordDescriptor>();

        /// <summary>
        /// Sets the back-reference and appends the descriptor in registration order. It returns the
        /// same instance so the caller can keep it as a parent for descriptors derived later.
        /// </summary>
        private ChordDescriptor AddDescriptor(ChordDescriptor chord) {
            chord.ChordService = this;
            _chordDescriptors.Add(chord);

            return chord;    
        }

        /// <summary>
        /// Appends the action arrays of the four triads. Each property used here runs its own
        /// FindByLongName scan, so a name that is absent from the catalogue would yield null and
        /// throw on .Actions.
        /// </summary>
        private void AddGeneralChords(List<ActionDegree[]> filter)
        {
            filter.Add(Major.Actions);
            filter.Add(Minor.Actions);
            filter.Add(Diminished.Actions);
            filter.Add(Augmented.Actions);
        }

        /// <summary>
        /// The sus and Common flags are tested as an else-if chain, so only the first one that
        /// matches adds a base filter. Seventh then extends those bases. Ninth, Eleventh and
        /// Thirteenth each ignore the filter and return early, and they are tested in that order,
        /// so only the first one set applies. When no flag matches, the result is empty.
        /// </summary>
        public IList<ChordDescriptor> ListToolboxDescriptors(ChordsTypes types, ChordDescriptor forceGeneric = null)
        {
            List<ChordDescriptor> result = new List<ChordDescriptor>();

            List<ActionDegree[]> filter = new List<ActionDegree[]>();
            if ((types & ChordsTypes.Sus24) == ChordsTypes.Sus24)
            {
                filter.Add(Sus24.Actions);
            }
            else if ((types & ChordsTypes.Sus2) == ChordsTypes.Sus2)
            {
                filter.Add(Sus2.Actions);
            }
            else if ((types & ChordsTypes.Sus4) == ChordsTypes.Sus4)
            {
                filter.Add(Sus4.Actions);
            }
            else if ((types & ChordsTypes.Common) == ChordsTypes.Common)
            {
                // A forceGeneric descriptor narrows the Common case to that single chord instead
                // of the four triads.
                if (forceGeneric != null)
                {
                    filter.Add(forceGeneric.Actions);
                }
                else
                {
                    AddGeneralChords(filter);
                }
            }

            if ((types & ChordsTypes.Seventh) == ChordsTypes.Seventh)
            {
                // Seventh on its own, with no sus or Common flag, falls back to the four triads as
                // bases.
                if (filter.Count == 0)
                {
                    AddGeneralChords(filter);
                }

                // A copy is taken first because filter is rebuilt from its own contents. Each base
                // becomes two variants: one with Flat(7) appended and one with Set(7). For
                // example, Set(3), Set(5) yields Set(3), Set(5), Flat(7) and Set(3), Set(5),
                // Set(7).
                var oldA = filter.ToList();
                filter.Clear();

                foreach (var actionDegreeses in oldA)
                {
                    var list = new List<ActionDegree>(actionDegreeses);
                    list.Add(ActionDegree.Flat(7));
                    filter.Add(list.ToArray());

                    list = new List<ActionDegree>(actionDegreeses);
                    list.Add(ActionDegree.Set(7));
                    filter.Add(list.ToArray());
                }
            }

            if ((types & ChordsTypes.Ninth) == ChordsTypes.Ninth)
            {
                result.Clear();
                // Keeps descriptors with at least four actions whose last action is on degree 9,
                // whatever its accidental. Any descriptor with "6/9" among AllNames is then
                // dropped.
                result.AddRange(FindChordsByLastActions(new[] {ActionDegree.Set(9)}, 4).Where(t => !t.AllNames.Contains("6/9")));
                return result;
            }

            if ((types & ChordsTypes.Eleventh) == ChordsTypes.Eleventh)
            {
                result.AddRange(FindChordsByLastActions(new[] { ActionDegree.Set(11) }, 5));
                return result;
            }

            if ((types & ChordsTypes.Thirteenth) == ChordsTypes.Thirteenth)
            {
                result.AddRange(FindChordsByLastActions(new[] { ActionDegree.Set(13) }, 6));
                return result;
            }

            // Each action array must match a descriptor exactly, including order. Results are
            // concatenated in filter order.
            foreach (var a in filter)
            {
                result.AddRange(FindChordsByActions(a));
            }

            return result;
        }

        #region Init Chord Service
        /// <summary>
        /// Ids come from the chordId counter for most entries, and literal values for the rest.
        /// FindById, GenerateChordFileName and FindChordsByDescriptor rely on ids, and FindById
        /// returns the first match, so a new entry must not reuse an id already in this list.
        /// </summary>
        private void InitChordDescriptors()
        {
            _chordDescriptors = new List<ChordDescriptor>();
            _rootDescriptors = new List<ChordDescriptor>();

    #region 1..13
            // chordId++ advances the counter only up to majSix9. From dom7 onward, ids are written
            // as chordId + n while the counter stays fixed, so the offsets alone keep those ids
            // distinct.
            int chordId = 1;

            // Only the descriptors added to _rootDescriptors appear in RootChords; sus24 and the
            // extended chords are left out. Name and long-name strings are matched exactly by
            // FindByName and FindByLongName, including the | characters, so editing one changes
            // which property or lookup finds it.
            var major = AddDescriptor(new ChordDescriptor(chordId++, new[] { ActionDegree.Set(3), ActionDegree.Set(5) }, "", "M", "Δ") { LongNames = new[] { "maj", "Major" } });
            _rootDescriptors.Add(major);
            var minor = AddDescriptor(new ChordDescriptor(chordId++, new[] { ActionDegree.Flat(3), ActionDegree.Set(5) }, "m", "-") { LongNames = new[] { "min", "Minor" } });
            _rootDescriptors.Add(minor);
            var aug = AddDescriptor(new ChordDescriptor(chordId++, new[] { ActionDegree.Set(3), ActionDegree.Sharp(5) }, "+", "m|#5", "m|+5") { LongNames = new[] { "aug", "Augmented" } });
            _rootDescriptors.Add(aug);
            var majB = AddDescriptor(new ChordDescriptor(chordId++, new[] { ActionDegree.Set(3), ActionDegree.Flat(5) }, "|b5", "M|b5", "Δ|-5"));
            _rootDescriptors.Add(majB);
            var dim = AddDescriptor(new ChordDescriptor(chordId++, new[] { ActionDegree.Flat(3), ActionDegree.Flat(5) }, "°", "m|b5", "m|o5") { LongNames = new[] { "dim", "Diminished" } });
            _rootDescriptors.Add(dim);
            var sus2 = AddDescriptor(new ChordDescriptor(chordId++, new[] { ActionDegree.Set(2), ActionDegree.Set(5) }, "sus2", "2"));
            _rootDescriptors.Add(sus2);
            var sus2B = AddDescriptor(new ChordDescriptor(81, new[] { ActionDegree.Set(2), ActionDegree.Flat(5) }, "sus2|b5", "2|-5", "sus2|-5"));
            _rootDescriptors.Add(sus2B);
            var sus4 = AddDescriptor(new ChordDescriptor(chordId++, new[] { ActionDegree.Set(4), ActionDegree.Set(5) }, "sus4", "sus", "4", "add4"));
            _rootDescriptors.Add(sus4);
            var majShell = AddDescriptor(new ChordDescriptor(chordId++, new[] { ActionDegree.Set(5) }, "5"));
            _rootDescriptors.Add(majShell);
            var sus24 = AddDescriptor(new ChordDescriptor(chordId++, new[] { ActionDegree.Set(2), ActionDegree.Set(4), ActionDegree.Set(5) }, "sus24", "sus42"));
            var maj2 = AddDescriptor(new ChordDescriptor(chordId++, major, new[] { ActionDegree.Set(9) }, "2", "add2", "add9"));
            var min2 = AddDescriptor(new ChordDescriptor(77, minor, new[] { ActionDegree.Set(9) }, "m2", "madd2", "madd9"));
            var maj6 = AddDescriptor(new ChordDescriptor(chordId++, major, new[] { ActionDegree.Set(6) }, "6", "M6") { LongNames = new[] { "maj6" } });
            major.Add(maj6);
            minor.Add(maj6);
            var min6 = AddDescriptor(new ChordDescriptor(chordId++, minor, new[] { ActionDegree.Set(6) }, "6m") { LongNames = new[] { "min6" } });
            major.Add(min6);
            minor.Add(min6);
            var majSix9 = AddDescriptor(new ChordDescriptor(chordId++, maj6, new[] { ActionDegree.Set(9) }, "6/9", "M6/9"));
            var majS11 = AddDescriptor(new ChordDescriptor(82, major, new[] { ActionDegree.Sharp(11) }, "M|♯11", "M|+11"));
            // dom7 is the first descriptor with the name "7" and the only one with the long name
            // "dom". Both Seventh and Dominant7 therefore resolve to it.
            var dom7 = AddDescriptor(new ChordDescriptor(chordId, major, new[] { ActionDegree.Flat(7) }, "7") { LongNames = new[] { "dom" } });
            var maj7 = AddDescriptor(new ChordDescriptor(chordId + 1, major, new[] { ActionDegree.Set(7) }, "M|7", "Ma|7", "|j7", "Δ|7", "|Δ") { LongNames = new[] { "maj|7" } });
            var maj7sus2 = AddDescriptor(new ChordDescriptor(64, sus2, new[] { ActionDegree.Set(7) }, "M|7sus2", "Ma|7sus2", "j|7sus2", "Δ|7sus2", "Δ|sus2") { LongNames = new[] { "maj|7sus2", "major|7sus2" } });
            var maj7sus4 = AddDescriptor(new ChordDescriptor(65, sus4, new[] { ActionDegree.Set(7) }, "M|7sus4", "Ma|7sus4", "j|7sus4", "Δ|7sus4", "Δ|sus4") { LongNames = new[] { "maj|7sus4", "major|7sus4" } });
            var maj7sus24 = AddDescriptor(new ChordDescriptor(66, sus24, new[] { ActionDegree.Set(7) }, "M|7sus24", "Ma|7sus24", "j|7sus24", "Δ|7sus24", "Δ|sus24") { LongNames = new[] { "maj|7sus24", "major|7sus24" } });
            var min7 = AddDescriptor(new ChordDescriptor(chordId + 2, minor, new[] { ActionDegree.Flat(7) }, "m|7", "-|7") { LongNames = new[] { "min|7" } });
            AddDescriptor(new ChordDescriptor(87, majShell, new[] { ActionDegree.Flat(7) }, "5|7"));
            var minMaj7 = AddDescriptor(new ChordDescriptor(chordId + 3, minor, new[] { ActionDegree.Set(7) }, "m|M7", "m|#7", "-|M7", "−|Δ7", "−|Δ") { LongNames = new[] { "min|maj7" } });
            AddDescriptor(new ChordDescriptor(86, dim, new[] { ActionDegree.Set(7) }, "m|M7b5"));
            var augMaj7 = AddDescriptor(new ChordDescriptor(chordId + 4, aug, new[] { ActionDegree.Set(7) }, "+|M7", "|+Δ", "M7|♯5", "M7|+5", "Δ|♯5", "Δ|+5") { LongNames = new[] { "aug|maj7" } });
            var augMaj7b5 = AddDescriptor(new ChordDescriptor(chordId + 5, aug, new[] { ActionDegree.Flat(7) }, "+|7", "7|♯5", "7|+5") { LongNames = new[] { "aug|7" } });
            var minMaj7b5 = AddDescriptor(new ChordDescriptor(chordId + 6, dim, new[] { ActionDegree.Flat(7) }, "|Ø", "|Ø7", "|ø", "|ø7", "m7|b5", "m7|°5", "−7|b5", "−7|°5") { LongNames = new[] { "min|7dim5", "min|7b5" } });
            var maj7dim5 = AddDescriptor(new ChordDescriptor(chordId + 7, dim, new[] { ActionDegree.DoubleFlat(7) }, "|o7", "|°7") { LongNames = new[] { "dim|7" } });
            var dom7dim5 = AddDescriptor(new ChordDescriptor(chordId + 8, majB, new[] { ActionDegree.Flat(7) }, "|7b5") { LongNames = new[] { "dom|7dim5" } });
            AddDescriptor(new ChordDescriptor(chordId + 9, dom7, new[] { ActionDegree.Sharp(9) }, "7|♯9"));
            AddDescriptor(new ChordDescriptor(chordId + 10, maj7, new[] { ActionDegree.Sharp(9) }, "M7|♯9", "Ma7|♯9", "Δ7|♯9", "Δ|♯9"));
            AddDescriptor(new ChordDescriptor(chordId + 11, min7, new[] { ActionDegree.Sharp(9) }, "m7|♯9", "-7|♯9"));

            AddDescriptor(new ChordDescriptor(68, dom7, new[] { ActionDegree.Flat(9) }, "7|b9"));
            AddDescriptor(new ChordDescriptor(69, maj7, new[] { ActionDegree.Flat(9) }, "M7|b9", "Ma7|b9", "Δ7|b9", "Δ|b9"));
            var min7b9 = AddDescriptor(new ChordDescriptor(70, min7, new[] { ActionDegree.Flat(9) }, "m7|b9", "-7|b9"));
            AddDescriptor(new ChordDescriptor(71, minMaj7, new[] { ActionDegree.Flat(9) }, "m|M7b9", "m|#7b9", "-|M7b9", "−|Δ7b9", "−|Δb9"));
            AddDescriptor(new ChordDescriptor(72, augMaj7, new[] { ActionDegree.Flat(9) }, "+|M7b9", "|+Δb9", "M7|♯5b9", "M7|+5b9", "Δ|♯5b9", "Δ|+5b9"));
            AddDescriptor(new ChordDescriptor(73, augMaj7b5, new[] { ActionDegree.Flat(9) }, "+|7b9", "7|♯5b9", "7|+5b9"));
            var min7b5b9= AddDescriptor(new ChordDescriptor(74, minMaj7b5, new[] { ActionDegree.Flat(9) }, "|Øb9", "|Ø7b9", "|øb9", "|ø7b9", "m7|b5b9", "m7|°5b9", "−7|b5b9", "−7|°5b9"));
            AddDescriptor(new ChordDescriptor(75, maj7dim5, new[] { ActionDegree.Flat(9) }, "|o7b9", "|°7b9"));
            AddDescriptor(new ChordDescriptor(76, dom7dim5, new[] { ActionDegree.Flat(9) }, "|7b5b9"));
            var dom7sus6 = AddDescriptor(new ChordDescriptor(61, maj6, new[] { ActionDegree.Flat(7) }, "7/6", "7,6"));
            var dom7sus4 = AddDescriptor(new ChordDescriptor(chordId + 12, sus4, new[] { ActionDegree.Flat(7) }, "7sus4", "7sus", "11"));
            var dom7sus2 = AddDescriptor(new ChordDescriptor(62, sus2, new[] { ActionDegree.Flat(7) }, "7sus2"));
            var dom7sus24 = AddDescriptor(new ChordDescriptor(63, sus24, new[] { ActionDegree.Flat(7) }, "7sus24"));
            AddDescriptor(new ChordDescriptor(chordId + 13, dom7, new[] { ActionDegree.Sharp(11) }, "7|♯11"));
            AddDescriptor(new ChordDescriptor(chordId + 14, maj7, new[] { ActionDegree.Sharp(11) }, "M7|♯11", "Δ7|♯11"));
            AddDescriptor(new ChordDescriptor(chordId + 15, min7, new[] { ActionDegree.Sharp(11) }, "m7|♯11", "−7|♯11"));
            var dom7sus4b9 = AddDescriptor(new ChordDescriptor(chordId + 16, dom7sus4, new[] { ActionDegree.Flat(13) }, "7sus|b13", "7sus|°13"));
            var maj9 = AddDescriptor(new ChordDescriptor(chordId + 17, maj7, new[] { ActionDegree.Set(9) }, "M|9", "|Δ9") { LongNames = new[] { "maj|9" } });
            var dom9 = AddDescriptor(new ChordDescriptor(chordId + 18, dom7, new[] { ActionDegree.Set(9) }, "|9") { LongNames = new[] { "dom|9" } });
            var min9M = AddDescriptor(new ChordDescriptor(chordId + 19, minMaj7, new[] { ActionDegree.Set(9) }, "m|M9", "-|M9") { LongNames = new[] { "min|maj9" } });
            var min9 = AddDescriptor(new ChordDescriptor(chordId + 20, min7, new[] { ActionDegree.Set(9) }, "m|9", "-|9") { LongNames = new[] { "min|9" } });
            var aug9M = AddDescriptor(new ChordDescriptor(chordId + 21, augMaj7, new[] { ActionDegree.Set(9) }, "+|M9") { LongNames = new[] { "aug|maj9" } });
            AddDescriptor(new ChordDescriptor(79, augMaj7, new[] { ActionDegree.Sharp(9) }, "+|M7♯9", "|+Δ♯9", "M7|♯5♯9", "M7|+5+9", "Δ|♯5♯9", "Δ|+5+9"));
            var aug9 = AddDescriptor(new ChordDescriptor(chordId + 22, augMaj7b5, new[] { ActionDegree.Set(9) }, "+|9", "|9#5") { LongNames = new[] { "aug|9" } });
            var min7b59 = AddDescriptor(new ChordDescriptor(chordId + 23, minMaj7b5, new[] { ActionDegree.Set(9) }, "|Ø9"));
            AddDescriptor(new ChordDescriptor(chordId + 24, minMaj7b5, new[] { ActionDegree.Flat(9) }, "|Øb9"));
            var dim9 = AddDescriptor(new ChordDescriptor(chordId + 25, maj7dim5, new[] { ActionDegree.Set(9) }, "|°9") { LongNames = new[] { "dim|9" } });
            var dimb9 = AddDescriptor(new ChordDescriptor(chordId + 26, maj7dim5, new[] { ActionDegree.Flat(9) }, "|°b9") { LongNames = new[] { "dim|b9" } });
            AddDescriptor(new ChordDescriptor(78, augMaj7b5, new[] { ActionDegree.Sharp(9) }, "+|7♯9", "7|♯5♯9", "7|+5+9"));
            var add11 = AddDescriptor(new ChordDescriptor(chordId + 27, maj9, new[] { ActionDegree.Set(11) }, "M|11", "|Δ11") { LongNames = new[] { "maj|11" } });
            var min11 = AddDescriptor(new ChordDescriptor(chordId + 28, min9, new[] { ActionDegree.Set(11) }, "m|11", "-|11") { LongNames = new[] { "min|11" } });
            var min11M = AddDescriptor(new ChordDescriptor(chordId + 29, min9M, new[] { ActionDegree.Set(11) }, "m|M11", "-|M11") { LongNames = new[] { "min|maj11" } });
            AddDescriptor(new ChordDescriptor(80, maj7, new[] { ActionDegree.Sharp(9), ActionDegree.Sharp(11) }, "7|♯9♯11", "7|+9+11"));
            AddDescriptor(new ChordDescriptor(83, min7b5b9, new[] { ActionDegree.Set(11) }, "m11|b5b9", "m11|°5b9", "−11|b5b9", "−11|°5b9"));
            AddDescriptor(new ChordDescriptor(84, min7b9, new[] { ActionDegree.Set(11) },  "m11|b9", "−11|b9"));
            AddDescriptor(new ChordDescriptor(85, maj7, new[] { ActionDegree.Set(9), ActionDegree.Sharp(11) }, "M9|♯11", "9|+11"));
            var dom11 = AddDescriptor(new ChordDescriptor(chordId + 30, dom9, new[] { ActionDegree.Set(11) }, "|11") { LongNames = new[] { "dom|11" } });
            var maj13 = AddDescriptor(new ChordDescriptor(chordId + 31, add11, new[] { ActionDegree.Set(13) }, "M|13", "|Δ13") { LongNames = new[] { "maj|13" } });
            var min13 = AddDescriptor(new ChordDescriptor(chordId + 32, min11, new[] { ActionDegree.Set(13) }, "m|13", "-|13") { LongNames = new[] { "min|13" } });
            var dom13 = AddDescriptor(new ChordDescriptor(chordId + 33, dom11, new[] { ActionDegree.Set(13) }, "|13") { LongNames = new[] { "dom|13" } });
            AddDescriptor(new ChordDescriptor(88, dom7, new[] { ActionDegree.Set(11), ActionDegree.Set(13) }, "|13(no9)"));
            var min13M = AddDescriptor(new ChordDescriptor(67, min11M, new[] { ActionDegree.Set(13) }, "m|M13", "-|M13") { LongNames = new[] { "min|maj13" } });

            #endregion
        }

        /// <summary>
        /// Exposes the live list in registration order, so the first-match behaviour of the lookups
        /// is visible to callers that iterate it.
        /// </summary>
        public IEnumerable<ChordDescriptor> Chords => _chordDescriptors;

        public IEnumerable<ChordDescriptor> RootChords
        {
            get { return _rootDescriptors; }
        }

        /// <summary>
        /// None of these properties caches its result. Each access rescans the catalogue, and each
        /// returns null if its exact long name is removed or renamed above.
        /// </summary>
        public ChordDescriptor Major => FindByLongName("Major");

        public ChordDescriptor Diminished => FindByLongName("Diminished");

        public ChordDescriptor Diminished7th => FindByLongName("dim|7");

        public ChordDescriptor Augmented => FindByLongName("Augmented");

        public ChordDescriptor Major9 => FindByLongName("maj|9");

        public ChordDescriptor Minor => FindByLongName("Minor");
        public ChordDescriptor Minor7 => FindByLongName("min|7");

        public ChordDescriptor Dominant7 => FindByLongName("dom");

        public ChordDescriptor Major7 => FindByLongName("maj|7");


        /// <summary>
        /// These four resolve through Names rather than LongNames, because the matching descriptors
        /// either carry no long name or use a different one.
        /// </summary>
        public ChordDescriptor Seventh => FindByName("7");

        public ChordDescriptor Sus2 => FindByName("sus2");
        public ChordDescriptor Sus4 => FindByName("sus4");
        public ChordDescriptor Sus24 => FindByName("sus24");
        #endregion

        /// <summary>
        /// Returns the first descriptor with the id, or null when none has it.
        /// </summary>
        public ChordDescriptor FindById(int id)
        {
            return Chords.FirstOrDefault(t => t.Id == id);
        }

        /// <summary>
        /// The loop raises every value by an octave until the lowest is non-negative. For example,
        /// -3, 1, 4 becomes 9, 13, 16. A null accidental concatenates as an empty string, so id 14,
        /// value 0, no accidental and formula 0, 4, 7, 10 give "14-0--0_4_7_10.jpg". An empty
        /// formula would make Min throw.
        /// </summary>
        public string GenerateChordFileName(ChordDescriptor chord, Semitone semitone)
        {
            var formula = chord.ToFormula(semitone);
            while (formula.Min() < 0)
            {
                for (int i = 0; i < formula.Length; i++)
                {
                    formula[i] += 12;
                }
            }
            return chord.Id + "-" + semitone.Value + "-" + (int?)semitone.Accidental + "-" + String.Join("_", formula) + ".jpg";
        }
        /// <summary>
        /// Parses a root from the start of the input and returns nothing if none is found. A bare
        /// root yields only Major. Otherwise the remainder is matched as a case-insensitive
        /// substring of each name and then each long name, both first passed through NotesToAscii.
        /// A short query such as "7" therefore returns every descriptor whose name contains that
        /// text.
        /// </summary>
        public ToolboxChordDescriptor[] FindChordsByName(string name)
        {
            List<ToolboxChordDescriptor> result = new List<ToolboxChordDescriptor>();

            int length;
            Semitone s = Semitone.ParseFromInput(name, out length);
            if (s != null)
            {
                string searchStr = NoteService.NotesToAscii(name.Substring(length).Trim());

                if (searchStr.Length == 0)
                {
                    result.Add(new ToolboxChordDescriptor(Major, "", s, 0));
                }
                else
                {
                    foreach (var chord in _chordDescriptors)
                    {
                        bool found = false;

                        foreach (var chordName in chord.Names)
                        {
                            if (NoteService.NotesToAscii(chordName).IndexOf(searchStr, StringComparison.OrdinalIgnoreCase) > -1)
                            {
                                found = true;
                            } 
                        }

                        if (!found && chord.LongNames != null)
                        {
                            foreach (var longName in chord.LongNames)
                            {
                                if (NoteService.NotesToAscii(longName).IndexOf(searchStr, StringComparison.OrdinalIgnoreCase) > -1)
                                {
                                    found = true;
                                }
                            }
                        }

                        if (found)
                        {
                            result.Add(new ToolboxChordDescriptor(chord, "", s, 0));
                        }
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// An exact, case-sensitive ordinal match. Descriptors without LongNames are skipped, and
        /// when two descriptors share a long name, the one registered first is returned. It returns
        /// null when nothing matches.
        /// </summary>
        public ChordDescriptor FindByLongName(string name)
        {
            foreach (var chord in _chordDescriptors)
            {
                if (chord.LongNames != null)
                {
                    if (chord.LongNames.Any(t => String.Compare(name, t, StringComparison.Ordinal) == 0))
                    {
                        return chord;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The same first-match rule applies to Names. For example, "2" returns sus2, whose names
        /// include "2", rather than maj2, because sus2 is registered earlier.
        /// </summary>
        public ChordDescriptor FindByName(string name)
        {
            foreach (var chord in _chordDescriptors)
            {
                if (chord.Names != null)
                {
                    if (chord.Names.Any(t => String.Compare(name, t, StringComparison.Ordinal) == 0))
                    {
                        return chord;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A null action accepts any accidental at the degree. With shouldBeLast, the final action
        /// must also sit on that degree. That final test checks only the degree, so the action
        /// condition can be met by a different entry.
        /// </summary>
        public List<ChordDescriptor> FindChordsByComponent(int degree, ToggleAction? action, bool shouldBeLast = false)
        {
            List<ChordDescriptor> result = new List<ChordDescriptor>();

            foreach (var chord in _chordDescriptors)
            {
                if (chord.Actions.Any(t => t.Degree == degree && (!action.HasValue || action.HasValue && t.Action == action.Value)))
                {
                    if (!shouldBeLast || (shouldBeLast && chord.Actions[chord.Actions.Length - 1].Degree == degree))
                    {
                        result.Add(chord);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A match needs the same length and the same degree and action at every index. The
        /// comparison is order-sensitive, so Set(5), Set(3) does not match a descriptor holding
        /// Set(3), Set(5).
        /// </summary>
        public List<ChordDescriptor> FindChordsByActions(ActionDegree[] degrees)
        {
            List<ChordDescriptor> result = new List<ChordDescriptor>();

            foreach (var descriptor in _chordDescriptors)
            {
                if (descriptor.Actions.Length == degrees.Length)
                {
                    bool found = true;
                    for (int i = 0; i < degrees.Length; i++)
                    {
                        if (descriptor.Actions[i].Degree != degrees[i].Degree || descriptor.Actions[i].Action != degrees[i].Action)
                        {
                            found = false; break;
                        }
                    }

                    if (found)
                    {
                        result.Add(descriptor);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only the last action is compared against each candidate degree. With ignoreAction false,
        /// continue moves on to the next candidate when the accidental differs. The break adds each
        /// descriptor at most once, even when several candidates match.
        /// </summary>
        public List<ChordDescriptor> FindChordsByLastActions(ActionDegree[] degrees, int minLength, bool ignoreAction = true)
        {
            List<ChordDescriptor> result = new List<ChordDescriptor>();

            foreach (var descriptor in _chordDescriptors)
            {
                if (descriptor.Actions.Length >= minLength)
                {
                    for (int i = 0; i < degrees.Length; i++)
                    {
                        if (descriptor.Actions.Last().Degree == degrees[i].Degree)
                        {
                            if (!ignoreAction)
                            {
                                if (descriptor.Actions.Last().Action != degrees[i].Action)
                                {
                                    continue;
                                }
                            }

                            result.Add(descriptor);
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The accidentals are looked up by index into formulaSemitones, not by note position. Any
        /// index with no entry uses Flat when NoteService.SemitoneToAccidentalPosition2 converts
        /// the semitone.
        /// </summary>
        public static List<AccidentalPosition> FormulaToDegrees(int[] formulaSemitones, AccidentalPosition[] accidentals)
        {
            List<AccidentalPosition> result = new List<AccidentalPosition>();

            for (int i = 0; i < formulaSemitones.Length; i++)
            {
                var semitone = formulaSemitones[i];

                AccidentalType accidentalType = AccidentalType.Flat;
                if (accidentals != null)
                {
                    var found = accidentals.FirstOrDefault(t => t.Position == i);
                    if (found != null)
                    {
                        accidentalType = found.Accidental;
                    }
                }

                var noteAndSemitone = NoteService.SemitoneToAccidentalPosition2(semitone, accidentalType);

                result.Add(noteAndSemitone);
            }

            return result;
        }

        /// <summary>
        /// Adds the offset in place, with no wrap into an octave. Callers that need non-negative
        /// values must adjust the result themselves.
        /// </summary>
        public static void ShiftFormula(int[] formula, int semitones)
        {
            for (int i = 0; i < formula.Length; i++)
            {
                formula[i] += semitones;
            }
        }

        /// <summary>
        /// The first formula entry is treated as the root and is not matched to an action, so there
        /// must be exactly one more entry than the descriptor has actions. Each action then needs
        /// some entry with Position + 1 equal to its degree, so degree 3 pairs with position 2, and
        /// with a matching accidental. A null ToAccidentalType compares as the enum default.
        /// </summary>
        public List<ChordDescriptor> FindChordsByFormula(int[] formula, AccidentalPosition[] positions = null)
        {
            List<ChordDescriptor> result = new List<ChordDescriptor>();

            var fList = FormulaToDegrees(formula, positions);
            int fListMin2 = fList.Count - 1;

            foreach (var chord in _chordDescriptors)
            {
                if (fListMin2 == chord.Actions.Length)
                {
                    bool found = true;
                    foreach (var action in chord.Actions)
                    {
                        if (!fList.Any(t => t.Position + 1 == action.Degree && t.Accidental == action.ToAccidentalType().GetValueOrDefault()))
                        {
                            found = false;
                            break;
                        }
                    }

                    if (found)
                    {
                        result.Add(chord);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the full cross-product of Semitone.Values and descriptors once. Later calls
        /// return at once, so descriptors added after the first call are never included.
        /// </summary>
        public void InitChords()
        {
            if (_chords != null)
            {
                return;
            }
            
            _chords = new List<Chord>();
            foreach (Semitone semitone in Semitone.Values)
            {
                foreach (ChordDescriptor chordDescriptor in _chordDescriptors)
                {
                    _chords.Add(new Chord(chordDescriptor, semitone) { Formula = ToNotes(chordDescriptor, semitone) });
                }
            }
        }

        /// <summary>
        /// Keeps each precomputed chord whose ContainsNotes accepts all given notes, then sorts by
        /// note count so the smallest chords come first. List.Sort is unstable, so chords with
        /// equal counts can lose their catalogue order.
        /// </summary>
        public List<Chord> FindChordsBySemitones(Semitone[] semitones)
        {
            InitChords();

            List<AccidentalPosition> semitonesPositions = new List<AccidentalPosition>();
            foreach (var semitone in semitones)
            {
                semitonesPositions.Add(semitone.ToAccidentalPosition());
            }
            var semitonesArr = semitonesPositions.ToArray();

            List<Chord> result = new List<Chord>();
            foreach (var chord in _chords)
            {
                if (chord.ContainsNotes(semitonesArr))
                {
                    result.Add(chord);
                }
            }

            result.Sort((a, b) => a.Formula.Length.CompareTo(b.Formula.Length));

            return result;
        }

        /// <summary>
        /// Returns the other descriptors whose actions include every degree and action pair of the
        /// given one, in any order and with any extras. The descriptor itself is excluded both by
        /// Equals and by id.
        /// </summary>
        public List<ChordDescriptor> FindChordsByDescriptor(ChordDescriptor descriptor)
        {
            List<ChordDescriptor> result = new List<ChordDescriptor>();

            foreach (var chord in _chordDescriptors)
            {
                if (!chord.Equals(descriptor) && chord.Id != descriptor.Id)
                {
                    bool found = true;
                    foreach (var descriptorActionDegree in descriptor.Actions)
                    {
                        if (!chord.Actions.Any(t => t.Degree == descriptorActionDegree.Degree && t.Action == descriptorActionDegree.Action))
                        {
                            found = false;
                            break;
                        }
                    }

                    if (found)
                    {
                        result.Add(chord);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Note spelling follows the root's accidental, or Default when the root has none.
        /// </summary>
        public string ToNotesString(ChordDescriptor descriptor, Semitone root, Semitone splitBass = null, int? inversion = null)
        {
            AccidentalPosition[] formula = ToNotes(descriptor, root, splitBass, inversion);
            return String.Join(", ", NoteService.ToNoteNames(formula, root.Accidental == null ? AccidentalType.Default : root.Accidental.Value));
        }

        public string ToNotesFormula(ChordDescriptor descriptor, Semitone root, Semitone splitBass = null)
        {
            AccidentalPosition[] formula = ToNotes(descriptor, root, splitBass);
            return String.Join(", ", NoteService.ToNoteNumbers(formula, root.Accidental == null ? AccidentalType.Default : root.Accidental.Value));
        }

        /// <summary>
        /// The first note is the bass: splitBass when given, otherwise the root, so a split chord
        /// does not contain the root itself in that slot. Each action that is not Unset adds one
        /// note. Its letter position is the root position plus degree - 1, so degree 3 from
        /// position p lands on p + 2. GetAccidentalForNote picks the accidental that reaches the
        /// target semitone on that letter.
        /// </summary>
        public AccidentalPosition[] ToNotes(ChordDescriptor descriptor, Semitone root, Semitone splitBass = null, int? inversion = null)
        {
            List<AccidentalPosition> notes = new List<AccidentalPosition>();
            AccidentalPosition rootNotePosition = root.ToAccidentalPosition();

            notes.Add(splitBass == null ? rootNotePosition : splitBass.ToAccidentalPosition());

            // Degrees are always measured from the root, never from splitBass, so a split bass
            // changes only the first note.
            int baseSemitone = NoteService.NoteToSemitone(NoteService.semitoneToNote(root.Note), root.Accidental);

            foreach (ActionDegree actionDegree in descriptor.Actions)
            {
                if (actionDegree.Action != ToggleAction.Unset)
                {
                    //Chord degree semitone
                    int degreeSemitone = baseSemitone + actionDegree.ToFormula();

                    int degreeNote = rootNotePosition.Position + (actionDegree.Degree - 1);

                    actionDegree.ToAccidentalType();
                    AccidentalType accidentalType = NoteService.GetAccidentalForNote(degreeNote, degreeSemitone, AccidentalType.Default);

                    AccidentalPosition cd = new AccidentalPosition(degreeNote, accidentalType);
                    notes.Add(cd);
                }                
            }

            if (inversion != null)
            {
                InversionTransform(notes, inversion.Value);
            }

            return notes.ToArray();
        }

        /// <summary>
        /// Projects each note from ToNotes to its semitone, keeping the bass-first order and any
        /// inversion.
        /// </summary>
        public int[] ToFormula(ChordDescriptor descriptor, Semitone root, Semitone splitBass = null, int? inversion = null)
        {
            return ToNotes(descriptor, root, splitBass, inversion).Select(t => t.ToSemitone()).ToArray();
        }

        /// <summary>
        /// Each inversion removes the lowest note, raises it by 7 letter positions, which is one
        /// octave, and reinserts it by semitone. For example, positions 0, 2, 4 become 2, 4, 7 when
        /// the raised note sorts highest. The final loop then lowers everything by whole octaves
        /// until the lowest position is at most 6. The list and its objects are changed in place.
        /// </summary>
        public static void InversionTransform(List<AccidentalPosition> formula, int numberOfInversions)
        {
            for (int i = 0; i < numberOfInversions; i++)
            {
                var first = formula[0];
                first.Position +=  7;
                formula.RemoveAt(0);
                var index = findIndexInFormulaForInversion(formula, first);
                formula.Insert(index, first);
            }

            while (formula.Min(p => p.Position) > 6)
            {
                foreach (var accidentalPosition in formula)
                {
                    accidentalPosition.Position -= 7;
                }
            }
        }

        /// <summary>
        /// Returns the first index whose semitone is at least that of the inserted note, or the
        /// count, which means append.
        /// </summary>
        private static int findIndexInFormulaForInversion(List<AccidentalPosition> array, AccidentalPosition valueToInsert)
        {
            for (int i = 0; i < array.Count; i++)
            {
                if (array[i].ToSemitone() >= valueToInsert.ToSemitone())
                {
                    return i;
                }
            }
            return array.Count();
        }

        /// <summary>
        /// Widens the formula-difference threshold by 1 per pass, starting at 1, until enough
        /// chords are found or the threshold passes 100. Each pass rescans every descriptor and
        /// note pair, skipping chords enharmonic to the target or to one already accepted. A pass
        /// can overshoot, so the list is trimmed afterwards.
        /// </summary>
        public List<Chord> FindSimilarChords(Chord target, IList<ChordDescriptor> availableChords, IEnumerable<Semitone> notes, int maxChords = 6, bool randomizeResult = false, bool includeTarget = false)
        {
            int[] formula = target.Descriptor.ToFormula(target.Root, null, 0, null, true);
            List<Chord> result = new List<Chord>();

            // The notes are copied so shuffling does not touch the caller's sequence. The shuffled
            // order decides which candidates fill the result first.
            Semitone[] noteArray = new List<Semitone>(notes).ToArray();

            if (randomizeResult)
            {
                ListHelper.Shuffle(noteArray);
            }

            if (includeTarget)
            {
                // One slot is reserved for the target. With maxChords 6, up to 5 similar chords
                // are kept and the target is added at the end, giving 6.
                maxChords--;
            }

            int formulaDiffTreshold = 1;

            while (result.Count < maxChords)
            {
                foreach (var descriptor in availableChords)
                {
                    foreach (var note in noteArray)
                    {
                        Chord chord = new Chord(descriptor, note);
                        if (!chord.IsEnharmonic(target))
                        {
                            int[] currentFormula = chord.Descriptor.ToFormula(chord.Root, null, 0, null, true);
                            var correctFormula = currentFormula;
                            long diff = NoteService.CalculateFormulaDiff(correctFormula, formula);
                            if (diff <= formulaDiffTreshold && !result.Any(t => t.IsEnharmonic(chord)))
                            {
                                result.Add(chord);
                            }
                        }
                    }
                }

                formulaDiffTreshold++;

                if (formulaDiffTreshold > 100)
                {
                    break;
                }
            }

            if (randomizeResult)
            {
                // Shuffling before the trim keeps a random subset instead of the chords found
                // earliest.
                ListHelper.Shuffle(result);
            }

            if (result.Count > maxChords)
            {
                result.RemoveRange(maxChords, result.Count - maxChords);
            }

            if (includeTarget)
            {
                ListHelper.RandomAdd(result, target);
            }

            return result;
        }
    }
}
