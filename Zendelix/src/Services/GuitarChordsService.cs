/*
 * Finds and ranks guitar fingerings for a set of note classes on a configurable tuning, and
 * remembers a preferred fingering per chord. GetAllChordFingerings walks every combination of
 * muted, open or fretted positions across the strings. It keeps the shapes whose lowest sounding
 * pitch is the first formula note, that cover all notes, span at most four frets and need at most
 * four fingers, then scores them and sorts them easiest first. GetChordFingering and
 * SetDefaultChord share an in-memory cache keyed by formula contents and a position map persisted
 * through the settings manager, and the Tuning setter empties the cache so fingerings are
 * recomputed. Static helpers turn tuning text into absolute pitch numbers or a normalized note
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zendelix.Services
{
    public class GuitarChordsService
    {
        private const int Tones = 12;
        /// <summary>
        /// Kept equal to the tuning's length by the Tuning setter; it fixes how many strings each
        /// fingering has.
        /// </summary>
        private int TotalStrings = 6;
        private const int MAX_FINGERS = 4;
        /// <summary>
        /// A barre in Fingers[0] is packed as the first string index in the low four bits plus the
        /// last string index shifted left by four, so string indices must stay below 16.
        /// </summary>
        internal const int BarreEndShift = 4;
        internal const int BarreEndMask = 0xf;
        /// <summary>
        /// Keyed by array contents through IntArrayComparer; the caller's array itself becomes the
        /// key, so it must not be changed after being passed in. A null value is stored for
        /// formulas with no fingering.
        /// </summary>
        private Dictionary<int[], GuitarChordDescriptor> _cache = new Dictionary<int[], GuitarChordDescriptor>(new IntArrayComparer());
        /// <summary>
        /// Absolute pitches per string; only their value modulo 12 decides which note a fret gives,
        /// while the full value finds the lowest sounding string.
        /// </summary>
        private int[] _tuning = new[] { 4, 9, 14, 19, 23, 28 };

        public int[] Tuning
        {
            get { return _tuning; }
            set
            {
                // Every fingering depends on the tuning, so the cache is emptied; stored default
                // positions are kept.
                _tuning = value;
                TotalStrings = _tuning.Length;
                _cache.Clear();
            }
        }

        /// <summary>
        /// Note class 0 to 11 sounded by fret app on string struna, e.g. fret 3 on a string tuned
        /// to 28 gives (3+28)%12 = 7.
        /// </summary>
        private int noteByFret(int app, int struna)
        {
            return (app + _tuning[struna]) % Tones;
        }

        /// <summary>
        /// Absolute pitch without wrapping, used to find the lowest sounding string.
        /// </summary>
        private int toneByFret(int app, int struna)
        {
            return (app + _tuning[struna]);
        }

        /// <summary>
        /// In-place removing of element from list
        /// </summary>
        /// <param name="arr">list of integers</param>
        /// <param name="item">item for removing from list</param>
        private void removeItem(IList<int> arr, int item)
        {
            // Only the first occurrence is removed, so a note listed twice in the formula must be
            // matched by two strings.
            int index = arr.IndexOf(item);
            if (index != -1)
                arr.RemoveAt(index);
        }

        private ISettingsManager _settingsManager;
        
        public GuitarChordsService(ISettingsManager manager)
        {
            _settingsManager = manager;
        }

        private Dictionary<string, int> _defaultChords;
        /// <summary>
        /// Loaded lazily from settings on first use, falling back to an empty map; keys are the
        /// formula joined with commas, e.g. {0,4,7} becomes "0,4,7".
        /// </summary>
        internal Dictionary<string, int> DefaultChords
        {
            get
            {
                if (_defaultChords == null) _defaultChords = _settingsManager.GetObject<Dictionary<string,int>>("default_guitar_chords_pos");
                if (_defaultChords == null) _defaultChords = new Dictionary<string, int>();
                return _defaultChords;
            }
        }

        /// <summary>
        /// position must be a valid index into the sorted list GetAllChordFingerings returns for
        /// this formula; the chosen fingering replaces the cached one and the whole map is written
        /// back to settings.
        /// </summary>
        public void SetDefaultChord(int[] formula, int position)
        {
            var source = GetAllChordFingerings(formula);
            _cache[formula] = source[position];
            DefaultChords[String.Join(",", formula)] = position;
            _settingsManager.SetObject("default_guitar_chords_pos", DefaultChords);
        }

        /// <summary>
        /// Returns 0, the easiest fingering, when no position was stored.
        /// </summary>
        public int GetDefaultChord(int[] formula)
        {
            string key = String.Join(",", formula);
            if (!DefaultChords.ContainsKey(key)) return 0;
            return DefaultChords[key];
        }

        /// <summary>
        /// Retrieves the first fingering for the specified chord.
        /// </summary>
        /// <param name="formula"></param>
        /// <returns></returns>
        public GuitarChordDescriptor GetChordFingering(int[] formula)
        {
            var tmp = formula;

            // A formula with no fingering is cached as null, so later calls also return null.
            if (_cache.ContainsKey(tmp))
            {
                return _cache[tmp];
            }

            // The formula must be non-empty, since GetAllChordFingerings returns null for an empty
            // one.
            var source = GetAllChordFingerings(formula);
            // A stored position can be past the end if the tuning changed since it was saved,
            // in which case the easiest fingering at index 0 is used.
            int pos = GetDefaultChord(formula);
            _cache[tmp] = source.Count == 0 ? null : source[pos < source.Count ? pos : 0];

            return _cache[tmp];
        }

        /// <summary>
        /// Each token is a note name, optionally followed by an octave number, and becomes
        /// octave*12 + semitone value; without a readable number the octave is 2, so a token with
        /// semitone value 4 gives 2*12+4 = 28. Tokens whose note cannot be parsed are dropped.
        /// </summary>
        public static int[] ParseTuningFromString(string tuning)
        {
            var tunestr = tuning.Split(new[] { ' ', ',', '-', '–' },
                StringSplitOptions.RemoveEmptyEntries);
            var intTuning = new List<int>();
            foreach (var t in tunestr)
            {
                int basedIndex;
                var semi = Semitone.ParseFromInput(t, out basedIndex);
                if (semi != null)
                {
                    int pitch;
                    if (!int.TryParse(t.Substring(basedIndex), out pitch))
                    {
                        pitch = 2;
                    }

                    intTuning.Add((pitch * Tones + semi.Value));
                }
            }
            return intTuning.ToArray();
        }

        /// <summary>
        /// Rewrites each token's note part with its ASCII name, keeps the text after it and joins
        /// with single spaces; tokens whose note cannot be parsed are dropped.
        /// </summary>
        public static string NormalizeTuningString(string tuning)
        {
            var tunestr = tuning.Split(new[] {' ', ',', '-', '–'},
                StringSplitOptions.RemoveEmptyEntries);
            var normalizedTuning = new List<string>();
            foreach (var t in tunestr)
            {
                int basedIndex;
                var semi = Semitone.ParseFromInput(t, out basedIndex);
                if (semi != null)
                {
                    normalizedTuning.Add(NoteService.GetNoteNameAsAscii(semi) + t.Substring(basedIndex));
                }
            }
            return string.Join(" ", normalizedTuning.ToArray());
        }

        /// <summary>
        /// Retrieves all possible guitar fingerings for the specified chord.
        /// </summary>
        /// <param name="pnotes"></param>
        /// <returns></returns>
        public IList<GuitarChordDescriptor> GetAllChordFingerings(int[] pnotes)
        {
            // An empty formula yields null, not an empty list.
            if (pnotes.Length == 0)
            {
                return null;
            }

            // Works on a copy so the caller's array, which GetChordFingering uses as a cache key,
            // stays unchanged.
            int[] notes = new int[pnotes.Length];
            Array.Copy(pnotes, notes, pnotes.Length);


            // Folds values from -12 upward into 0..11, e.g. -1 becomes 11 and 14 becomes 2.
            for (int i = 0; i < notes.Length; i++)
            {
                notes[i] = (notes[i] + Tones) % Tones; // for chain(B > C), C is not needed
            }

            List<List<int>> allFrets = new List<List<int>>();
            int choices = 0;

            // Each string gets a candidate list: -1 for muted, then every fret from 0 to 11 whose
            // note is in the chord, so no fret above 11 is ever tried.
            for (int key = 0; key < TotalStrings; key++)
            {
                var row = new List<int>();
                row.Add(-1);
                for (int n = 0; n < Tones; ++n)
                {
                    if (notes.Any(t => t == noteByFret(n, key)))
                    {
                        row.Add(n);
                    }
                }
                allFrets.Add(row);
            }

            // all possible chords
            List<GuitarChordDescriptor> result = new List<GuitarChordDescriptor>();

            // Only reached with an empty tuning.
            if (allFrets.Count == 0)
            { // if cannot be used on this fretboard specification
                return result;
            }

            // Depth-first walk without recursion: depth counts down from the last string to string
            // 0, en walks the current string's candidates, stack keeps the paused enumerators of
            // higher strings and ei the fret chosen on each. List enumerators are structs, so
            // pushing one saves its position and popping it resumes there.
            var stack = new Stack<List<int>.Enumerator>();
            var ei = new Stack<int>();
            int depth = allFrets.Count - 1;
            var en = allFrets[depth].GetEnumerator();

            while (true)
            {
                int[] fingers = new int[MAX_FINGERS];
                if (en.MoveNext())
                {
                    ei.Push(en.Current);
                    if (depth == 0)
                    {
                        // at this point we have produced complete fingering 
                        List<int> current = new List<int>(ei.ToArray());
                        // Stack.ToArray returns the most recent push first, so current[i] is the
                        // fret on string i; popping string 0's choice lets its next candidate take
                        // the place.
                        ei.Pop();

                        // make copy of user's source list
                        List<int> cp = new List<int>(notes);

                        // create array for chord covering - how many fingers will cover the specific fret
                        int[] cover = new int[Tones];

                        // play ends as the first sounding string (TotalStrings if none), end as
                        // the last string with a fret above 0, gaps as the muted strings after the
                        // first sounding one, and minFret as the lowest absolute pitch heard.
                        int play = TotalStrings;
                        int end = 0;
                        int mute = 0;
                        int gaps = 0;
                        int minFret = 9999;

                        int fingersUsed = 0; // fingers used (top left fret is free, free finger)
                        int bareFingers = 0;
                        bool pastFirstUsed = false;
                        // go through vector
                        for (int stringNum = 0; stringNum < TotalStrings; ++stringNum)
                        {
                            if (current[stringNum] >= 0)
                            {
                                pastFirstUsed = true;

                                ++cover[current[stringNum]]; // record cover
                                if (play == TotalStrings)
                                { // set starting play
                                    play = stringNum;
                                }
                                if (current[stringNum] > 0)
                                { // apply end
                                    end = (stringNum);
                                }

                                minFret = Math.Min(minFret, toneByFret(current[stringNum], stringNum));

                            } // count how many played strings
                            else if (pastFirstUsed)
                            {
                                ++gaps;
                            } // check gap

                            if (current[stringNum] >= 0)
                            {//remove used notes from set
                                removeItem(cp, noteByFret(current[stringNum], stringNum));
                            }

                            if (current[stringNum] == -1)
                            {
                                ++mute; // count mutes
                            }

                            if (current[stringNum] > 0)
                            {
                                ++fingersUsed; // count fingers
                            }
                        }

                        // The lowest sounding pitch must be the formula's first note; with notes
                        // {0,4,7}, a shape whose bass is note 4 is skipped.
                        if (minFret % Tones != notes[0]) continue;

                        //requirements for playability:
                        if (cp.Count > 0) continue; //1. all notes have to be present

                        // String span from the first sounding string to the last fretted one,
                        // scored as hand stretch.
                        int stretch = end - play;

                        int detBareHand = 9999;
                        int maxStretch = 0, maxStretch2 = 0;
                        int bareCount = 0;
                        // detBareHand becomes the lowest fret above 0 (9999 if none), maxStretch
                        // the highest fret, and bareCount the number of open strings.
                        for (int i = 0; i < current.Count; ++i)
                        {
                            if (current[i] == 0) ++bareCount;
                            if (current[i] >= 1)
                            {
                                detBareHand = Math.Min(detBareHand, current[i]);
                                maxStretch = Math.Max(maxStretch, current[i]);
                            }
                        }

                        bool needMute = false;

                        // With no open strings, every string on the lowest fretted fret is taken
                        // as one barre; fingers[0] packs the first such index with the last, e.g.
                        // strings 1 to 5 give 1 + (5<<4) = 81, and needMute marks slot 0 as taken.
                        if (bareCount == 0)
                        { // count coverage when string hit open - no bare fingers needed
                            for (int i = 0; i < current.Count; ++i)
                            {
                                if (current[i] == detBareHand)
                                {
                                    ++bareFingers; // string is hit on detected bareFret
                                    if (needMute == false)
                                    { // need to compute only once
                                        fingers[0] = i;
                                        int last = current.LastIndexOf(detBareHand);
                                        if (last < 0) throw new ArgumentException("Invalid bare detection");
                                        fingers[0] += last << BarreEndShift;
                                        needMute = true;
                                    }
                                }
                            }

                            // check real usage of fingers, bring it to proper count by -1
                            if (bareFingers == 1) bareFingers = 0;
                        }

                        maxStretch2 = maxStretch - detBareHand; // max stretch is max - tempLowest
                        // Shapes spanning more than four frets above the lowest fretted fret are
                        // rejected. The score below adds weighted costs, e.g. no gaps, one mute,
                        // three fretted strings, no barre, lowest fret 1, fret span 2 and string
                        // span 4 give 100+90+20+60+120 = 390; with no fretted string detBareHand
                        // stays 9999 and adds 199980.
                        if (maxStretch2 > MAX_FINGERS) continue;

                        // general complication - sum of cost of every item
                        int complexity = gaps * 500 + mute * 100 + (fingersUsed - bareFingers) * 30 + detBareHand * 20 + maxStretch2 * 30 + stretch * 30;

                        // Fingers go in order of rising fret to the string holding that fret; when
                        // a barre took slot 0, its fret is skipped and assignment starts at finger
                        // 1.
                        List<int> sorted = new List<int>(current);
                        sorted.Sort();
                        int currentFinger = needMute ? 1 : 0;
                        bool add = true;

                        Dictionary<int, int>
                            lastFingerPositions = new Dictionary<int, int>();

                        for (int x = 0; x < sorted.Count; ++x)
                        {
                            if (sorted[x] > 0)
                            {
                                if (needMute && sorted[x] == detBareHand) continue;

                                // A fifth finger would be needed, so the shape is dropped.
                                if (currentFinger == 4) // too complex
                                {
                                    add = false;
                                    break;
                                }

                                // Searching from one past the last match sends repeated frets to
                                // successive strings, e.g. frets {-1,2,2,0,0,0} give fingers
                                // {1,2,-1,-1}.
                                int index = 0;
                                if (lastFingerPositions.ContainsKey(sorted[x]))
                                    index = lastFingerPositions[sorted[x]] + 1;

                                int lbi = current.IndexOf(sorted[x], index);

                                lastFingerPositions[sorted[x]] = lbi;
                                fingers[currentFinger++] = lbi;
                            }
                        }

                        for (int i = currentFinger; i < MAX_FINGERS; ++i)
                        {
                            fingers[i] = -1; // fill all others with empty states
                        }

                        // MinFret holds the lowest fretted fret, 9999 when every sounding string
                        // is open.
                        if (add) result.Add(new GuitarChordDescriptor() { Complexity = complexity, Notes = current.ToArray(), Fingers = fingers, MinFret = detBareHand });

                        ++choices;
                        continue; // try next one
                    }
                    else
                    {
                        // Pause this string's enumerator and start on the candidates of the next
                        // lower string.
                        stack.Push(en);
                        en = allFrets[--depth].GetEnumerator(); // up
                    }
                }
                else
                {
                    // This string's candidates are exhausted: step back to the higher string, drop
                    // its chosen fret and resume its enumerator; stepping past the last string
                    // ends the walk.
                    if (++depth == allFrets.Count) break; // goal
                    ei.Pop();
                    en = stack.Pop(); // down
                }
            }

            // Ascending by Complexity so index 0 is the easiest; List.Sort is not stable, so equal
            // scores can come in any order.
            result.Sort((a, b) => a.Complexity <= b.Complexity ? (a.Complexity != b.Complexity ? -1 : 0) : 1);

            return result;
        }

        /// <summary>
        /// Notes holds one fret per string (-1 muted, 0 open); Fingers holds up to four string
        /// indices, one per finger from the lowest fret, -1 when unused, with slot 0 possibly
        /// holding a packed barre.
        /// </summary>
        public class GuitarChordDescriptor
        {
            public int[] Notes { get; set; }
            public int[] Fingers { get; set; }

            public int MinFret { get; set; }
            public bool HasBarre
            {
                get
                {
                    // True when the packed last-string part is nonzero, that is, when the value
                    // exceeds the low four bits.
                    return Fingers[0] > BarreEndMask;
                }
            }

            public int BarreStart
            {
                get
                {
                    return Fingers[0] & BarreEndMask;
                }
            }

            public int BarreEnd
            {
                get
                {
                    return Fingers[0] >> BarreEndShift;
                }
            }

            internal int Complexity { get; set; }
        }

        /// <summary>
        /// Compares arrays by contents; the XOR hash ignores order, so {0,4,7} and {7,4,0} share a
        /// hash but remain different keys.
        /// </summary>
        private class IntArrayComparer : IEqualityComparer<int[]>
        {
            public bool Equals(int[] x, int[] y)
            {
                if (x.Length != y.Length) return false;
                for (int i = 0; i < x.Length; i++)
                {
                    if (x[i] != y[i]) return false;
                }
                return true;
            }

            public int GetHashCode(int[] obj)
            {
                int hc = 0;
                for (int i = 0; i < obj.Length; i++)
                {
                    hc = hc ^ obj[i].GetHashCode();
                }

                return hc;
            }
        }
    }
}
