/*
 * Keeps the registry of scale templates loaded at construction and turns them into concrete,
 * spelled scales on a chosen root, then relates chords to those scales. FormatScale does the core
 * work; most other methods find a template by id, re-root it through FormatScale, or through
 * SimplifyScale, which keeps the spelling with fewer accidentals, and read the resulting Formula
 * array. Chord work goes through the injected ChordService: chords per scale degree, secondary
 * dominant, subdominant and leading-tone sets, parsing degree text such as "I IV V7", and degree
 * labels built by PrepareRelativeName. PopularScales and _scaleSemitones are filled on first use
 * and not rebuilt if the scales list changes later.
 */
using System.Collections.Generic;
using Zendelix.Sequencer;
using Zendelix.Services;
using System;
using System.Text.RegularExpressions;
using System.Linq;
using Zendelix.Services.Scales;

namespace Zendelix.Services
{
    public partial class ScaleService
    {
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 AeolianId = 3;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 DorianId = 110;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 LydianId = 260;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 NaturalMinorId = 445;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 HarmonicMinorId = 172;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 MajorId = 268;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 MelodicMinorAscId = 388;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 MelodicMinorDescId = 389;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 LocrianId = 243;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 MinorPentatonicId = 415;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 MixolydianId = 434;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 PentatonicMajorId = 468;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 PentatonicMinorId = 478;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 PentatonicBluesId = 467;
        /// <summary>
        /// Integere Id
        /// </summary>
        public const Int32 PhrygianId = 498;

        /// <summary>
        /// Read by ToDegreeString: NashvilleNumber gives plain digits, and any other value gives
        /// Unicode Roman numerals. Because it is static, the choice is shared by every ScaleService
        /// instance.
        /// </summary>
        public static ScaleDegreeNotation ScaleDegreeNotation { get; set; }

        private List<Scale> allScales;

        /// <summary>
        /// Builds a new array on each read by looking up every id in CommonScalesIds. An id with no
        /// matching scale adds a null entry, because FindById returns null for it.
        /// </summary>
        public Scale[] CommonScales
        {
            get
            {
                List<Scale> scales = new List<Scale>();
                foreach (int id in CommonScalesIds)
                {
                    scales.Add(FindById(id));
                }
                return scales.ToArray();
            }
        }

        private List<Scale> scales = new List<Scale>();
        /// <summary>
        /// Returns the live list filled by InitScales in the constructor, so changes made through
        /// it affect every lookup below; getList hands out a copy instead.
        /// </summary>
        public IList<Scale> Scales
        {
            get
            {
                return scales;
            }
        }

        private List<Scale> popularScales;
        /// <summary>
        /// Built once, on first read, from PopularScalesIds and then cached. An unknown id stores a
        /// null entry, and later changes to scales are not reflected.
        /// </summary>
        public IList<Scale> PopularScales
        {
            get
            {
                if (popularScales != null)
                {
                    return popularScales;
                }
                popularScales = new List<Scale>();
                foreach (int id in PopularScalesIds)
                {
                    popularScales.Add(FindById(id));
                }
                return popularScales;
            }
        }

        public Boolean OnlyPopularScales {get; set; }

        /// <summary>
        /// These named scales each run a fresh linear search through scales on every read and
        /// return null if that id is absent.
        /// </summary>
        public Scale Dorian
        {
            get
            {
                return FindById(DorianId);
            }
        }

        public Scale Phrygian
        {
            get
            {
                return FindById(PhrygianId);
            }
        }

        public Scale Major
        {
            get
            {
                return FindById(MajorId);
            }
        }

        public Scale Lydian
        {
            get
            {
                return FindById(LydianId);
            }
        }

        public Scale Mixolydian
        {
            get
            {
                return FindById(MixolydianId);
            }
        }

        public Scale Locrian
        {
            get
            {
                return FindById(LocrianId);
            }
        }

        public Scale PentatonicMajor
        {
            get
            {
                return FindById(PentatonicMajorId);
            }
        }

        public Scale MelodicMinorAsc
        {
            get
            {
                return FindById(MelodicMinorAscId);
            }
        }

        public Scale MelodicMinorDesc
        {
            get
            {
                return FindById(MelodicMinorDescId);
            }
        }

        public Scale NaturalMinor
        {
            get
            {
                return FindById(NaturalMinorId);
            }
        }

        public Scale WholeToneI
        {
            get
            {
                return FindById(1012);
            }
        }

        public Scale BluesHexatonic
        {
            get
            {
                return FindById(47);
            }
        }

        public Scale BluesMajor
        {
            get
            {
                return FindById(51);
            }
        }

        public Scale HarmonicMinor
        {
            get
            {
                return FindById(HarmonicMinorId);
            }
        }

        public Scale ChromaticAsc
        {
            get
            {
                return FindById(68);
            }
        }

        public Scale ChromaticDesc
        {
            get
            {
                return FindById(69);
            }
        }

        public Scale Hijaz
        {
            get
            {
                return FindById(178);
            }
        }

        /// <summary>
        /// InitScales runs here, so FindById and every lookup that depends on it work as soon as
        /// the constructor returns.
        /// </summary>
        public ScaleService(ChordService chordsService)
        {
            _chordService = chordsService;
            InitScales();
        }

        // Degrees are typed as "I IV V" (the relatives input's hint) or "i iv v": FromRomeNumber
        // lower-cases what the pattern finds.
        const RegexOptions _parseOptions = RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase;

        /// <summary>
        /// Group 1 takes a run of i, v or x letters (in either case) or a single digit, and group 2
        /// takes the rest of the token as the chord suffix: "IV7" gives "IV" and "7", and "5m"
        /// gives "5" and "m". The pattern is not anchored, so the match starts at the first such
        /// character. Because group 2 swallows the rest of the token, a token yields at most one
        /// match.
        /// </summary>
        Regex r = new Regex(@"([ivx]+|\d)(.*)", _parseOptions);

        /// <summary>
        /// Linear search by Id; returns null when no scale has that id.
        /// </summary>
        public Scale FindById(int id)
        {
            return scales.FirstOrDefault(t => t.Id == id);
        }

        /// <summary>
        /// Returns the zero-based index in scales, or -1 when the id is absent.
        /// </summary>
        public int FindScalePosition(int id)
        {
            for (int i = 0; i < scales.Count; i++)
            {
                if (scales[i].Id == id)
                {
                    return i;
                }
            }
            return -1;
        }

        public AccidentalPosition[] ToNotesOnStaff(Scale scale)
        {
            return scale.NotesOnStaff;
        }

        /// <summary>
        /// Returns null for an unknown id rather than throwing; otherwise the template is re-rooted
        /// on root.
        /// </summary>
        public Scale FormatScaleById(int scaleId, Semitone root)
        {
            Scale scale = FindById(scaleId);
            if (scale == null)
            {
                return null;
            }
            return FormatScale(scale, root);
        }

        /// <summary>
        /// Only scale.Id matters: the registered template with that id is re-rooted on every value
        /// of Semitone.Values, and the result lists the roots whose scale holds enough of the
        /// chords' total weight, sorted from best to worst.
        /// </summary>
        public List<WeightedScale> FindCompatibleScalesForChords(Scale scale, IList<UniqueChordsDescriptor> chords)
        {
            Scale found = FindById(scale.Id);
            List<WeightedScale> results = new List<WeightedScale>();
            int totalWeight = chords.Sum(t => t.Weight);
            // The threshold is 70% of the total weight, rounded: a total of 10 gives 7.
            double minWeight = Math.Round(totalWeight * 0.7F);
            foreach (Semitone semitone in Semitone.Values)
            {
                // Each root takes the spelling with fewer accidentals, so two enharmonic roots can
                // give the same scale; the check below keeps only the first scale reached for each
                // resulting root.
                Scale scaleMatching = SimplifyScale(found, semitone);

                if (!results.Any(r => r.Scale.FormattedWithNote.Equals(scaleMatching.FormattedWithNote)))
                {
                    float scaleTotalWeight = 0;
                    foreach (UniqueChordsDescriptor desc in chords)
                    {
                        if (scaleMatching.Contains(desc.Chord.Formula))
                        {
                            scaleTotalWeight += desc.Weight;
                        }
                    }
                    if (minWeight <= scaleTotalWeight)
                    {
                        // The stored weight is the covered share of the total: chords weighing 8
                        // out of 10 give 0.8.
                        results.Add(new WeightedScale(scaleMatching, scaleTotalWeight / totalWeight));
                    }
                }
            }

            results = results.OrderByDescending(t => t.Weight).ToList();

            return results;
        }

        /// <summary>
        /// An explicit key on the song takes priority. Without one, the key is guessed from the
        /// first chord: major gives a major scale and minor gives a natural minor scale on that
        /// chord's root. Every other case falls back to C major.
        /// </summary>
        public Scale DetectScale(Song song)
        {
            if (song.KeyTypeId != null && song.KeyTypeId >= 0 && song.KeyTone != null)
            {
                int scaleTemplateId = song.KeyTypeId.Value;
                // KeyTypeId 0 and 1 map to the major and natural minor ids; any other value is
                // used as a scale id directly.
                switch (scaleTemplateId)
                {
                    case 0:
                        scaleTemplateId = MajorId;
                        break;
                    case 1:
                        scaleTemplateId = NaturalMinorId;
                        break;
                }
                Scale scaleTemplate = FindById(scaleTemplateId);
                // An id with no registered scale falls back to major on the same key tone.
                if (scaleTemplate == null)
                {
                    scaleTemplate = Major;
                }
                Scale scale = FormatScale(scaleTemplate, song.KeyTone);

                return scale;
            }

            EventChord firstChord = song.FirstEventChord;
            if (firstChord == null)
            {
                return FormatScaleById(MajorId, Semitone.C);
            }
            else if (firstChord.Id == _chordService.Major.Id)
            {
                return FormatScaleById(MajorId, firstChord.Root);
            }
            else if (firstChord.Id == _chordService.Minor.Id)
            {
                return FormatScaleById(NaturalMinorId, firstChord.Root);
            }
            return FormatScaleById(MajorId, Semitone.C);
        }

        /// <summary>
        /// Resolves degree chordNumber of scale into a chord. An empty suffix or "7" picks the
        /// first chord of the Common or Seventh type listed from that degree onward. Any other
        /// suffix is looked up by name, and major is used when nothing is found.
        /// </summary>
        internal ToolboxChordDescriptor ParseChordFromNumber(Scale scale, int chordNumber, String chord)
        {
            // Degree numbers are 1-based; 0 or a negative number is clamped to the first degree,
            // and the modulo wraps numbers past the formula length.
            int index = Math.Max(chordNumber - 1, 0);
            Semitone[] notes = scale.Formula;
            Semitone relativeSemitone = notes[index % notes.Length];
            String relativeName = null;
            ChordDescriptor selectedChord = null;
            if (String.IsNullOrEmpty(chord) || chord == "7")
            {
                var chordType = ChordsTypes.Common;
                if (chord == "7")
                {
                    chordType = ChordsTypes.Seventh;
                }
                // ListScaleChords scans from this degree onward, so list[0] is the first chord it
                // accepts, starting at this degree.
                List<ToolboxChordDescriptor> list = ListScaleChords(scale, chordType, index);
                if (list.Count > 0)
                {
                    selectedChord = list[0];
                    relativeName = list[0].RelativeName;
                }
            }
            else
            {
                selectedChord = _chordService.FindByName(chord);
            }
            if (selectedChord == null)
            {
                selectedChord = _chordService.Major;
            }
            return new ToolboxChordDescriptor(selectedChord, relativeName, relativeSemitone, chordNumber);
        }

        /// <summary>
        /// Splits on commas and spaces and drops empty tokens left by repeated separators; tokens
        /// the pattern cannot match, or that fail both number readings, are skipped without error.
        /// </summary>
        public List<ToolboxChordDescriptor> ParseChords(string chords, Scale scale)
        {
            List<ToolboxChordDescriptor> descriptors = new List<ToolboxChordDescriptor>();
            foreach (String line in chords.Split(new char[] { ',', ' ' }))
            {
                if (line.Length == 0)
                {
                    continue;
                }
                MatchCollection matchs = null;
                Match match = null;
                try
                {
                    matchs = r.Matches(line);
                    if (matchs.Count != 1)
                    {
                        continue;
                    }
                    match = matchs[0];
                    // Group 1 is read as a Roman numeral first; if an ArgumentException is thrown
                    // anywhere in this block, the catch below retries the same token with
                    // FromNumber.
                    int chordNumber = RomeNumbers.FromRomeNumber(match.Groups[1].Value);
                    ToolboxChordDescriptor desc = ParseChordFromNumber(scale, chordNumber, match.Groups[2].Value);
                    descriptors.Add(desc);
                }
                catch (ArgumentException)
                {
                    try
                    {
                        // Retry with group 1 read as a decimal digit; any failure here drops the
                        // token.
                        int chordNumber = FromNumber(match.Groups[1].Value);
                        ToolboxChordDescriptor desc = ParseChordFromNumber(scale, chordNumber, match.Groups[2].Value);
                        descriptors.Add(desc);
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
            return descriptors;
        }

        /// <summary>
        /// Accepts only 1 to 7 and throws ArgumentException for anything else, including the digits
        /// 0, 8 and 9 that the pattern lets through.
        /// </summary>
        static int FromNumber(string number)
        {
            if (!int.TryParse(number, out var result))
                throw new ArgumentException("Invalid number " + number);
            if (result < 1 || result > 7)
                throw new ArgumentException("Invalid note range: " + result);
            return result;
        }

        /// <summary>
        /// Concatenates the per-type lists for every value of ChordsTypes, in enum order.
        /// </summary>
        public List<ToolboxChordDescriptor> ListScaleChords(Scale scale, Int32 position = 0)
        {
            List<ToolboxChordDescriptor> descriptors = new List<ToolboxChordDescriptor>();
            foreach (ChordsTypes type in Enum.GetValues(typeof(ChordsTypes)))
            {
                descriptors.AddRange(ListScaleChords(scale, type, position));
            }

            return descriptors;
        }

        /// <summary>
        /// For each degree from position onward, every toolbox chord of the requested types is
        /// rooted on that note and kept when the scale's Contains accepts the chord formula. When
        /// only one chord descriptor is available, it is kept on every degree without that check.
        /// </summary>
        public List<ToolboxChordDescriptor> ListScaleChords(Scale scale, ChordsTypes types, Int32 position = 0)
        {
            List<ToolboxChordDescriptor> descriptors = new List<ToolboxChordDescriptor>();

            IList<ChordDescriptor> chords = _chordService.ListToolboxDescriptors(types, null);
            Semitone[] scales = scale.Formula;
            // Stops before the last Formula entry; for scales of four or more notes that entry
            // repeats the root, so each degree is visited once.
            for (int position2 = position; position2 < scales.Length - 1; position2++)
            {
                foreach (ChordDescriptor desc in chords)
                {
                    Semitone n = scales[position2];
                    int[] formula = desc.ToFormula(n);
                    if (chords.Count == 1 || scale.Contains(formula))
                    {
                        // The degree number passed on is 1-based (position2 + 1), matching the
                        // numbers ParseChordFromNumber receives.
                        string relativeName = PrepareRelativeName(position2 + 1, null, desc);
                        ToolboxChordDescriptor cd = new ToolboxChordDescriptor(desc, relativeName, n, position2 + 1);
                        descriptors.Add(cd);
                    }
                }
            }

            return descriptors;
        }

        /// <summary>
        /// Re-roots the base scale on the entry at index 4, the fifth degree of a seven-note
        /// formula: C major (C D E F G A B C) becomes G major. Every chord that fits a degree of
        /// the new scale is then labelled from that chord but stored as the first major descriptor
        /// of the requested types. The modulo keeps the index inside formulas shorter than five
        /// entries.
        /// </summary>
        public List<ToolboxChordDescriptor> ListSecondaryDominant(Scale scale, ChordsTypes types)
        {
            List<ToolboxChordDescriptor> descriptors = new List<ToolboxChordDescriptor>();

            Semitone scaleStartOffset = scale.Formula[4 % scale.Formula.Length];

            // Circle of fifths clockwise    
            scale = FormatScale(scale.BaseScale, scaleStartOffset);

            // The first toolbox descriptor of these types for the major chord; it is the chord
            // stored in every returned entry.
            ChordDescriptor majorChord = _chordService.ListToolboxDescriptors(types, _chordService.Major).First();

            IList<ChordDescriptor> chords = _chordService.ListToolboxDescriptors(types, null);
            // Unlike ListScaleChords, this loop runs over every Formula entry, including the
            // repeated root at the end.
            for (int position = 0; position < scale.Formula.Length; position++)
            {
                foreach (ChordDescriptor desc in chords)
                {
                    Semitone n = scale.Formula[position];
                    int[] chordFormula = desc.ToFormula(n);
                    if (chords.Count == 1 || scale.Contains(chordFormula))
                    {
                        String relativeName = PrepareRelativeName(position + 1, null, desc);
                        ToolboxChordDescriptor cd = new ToolboxChordDescriptor(majorChord, relativeName, n, position + 1);
                        descriptors.Add(cd);
                    }
                }
            }
            return descriptors;
        }

        /// <summary>
        /// Works like ListSecondaryDominant but re-roots on the entry at index 3, the fourth
        /// degree: C major becomes a scale rooted on F.
        /// </summary>
        public List<ToolboxChordDescriptor> ListSecondarySubDominant(Scale scale, ChordsTypes types)
        {
            List<ToolboxChordDescriptor> descriptors = new List<ToolboxChordDescriptor>();
            Semitone scaleStartOffset = scale.Formula[3 % scale.Formula.Length];
            // Circle of fifths counter-clockwise
            scale = FormatScale(scale.BaseScale, scaleStartOffset);
            IList<ChordDescriptor> chords = _chordService.ListToolboxDescriptors(types, null);
            ChordDescriptor majorChord = _chordService.ListToolboxDescriptors(types, _chordService.Major).First();
            for (int position = 0; position < scale.Formula.Length; position++)
            {
                foreach (ChordDescriptor desc in chords)
                {
                    Semitone n = scale.Formula[position];
                    int[] chordFormula = desc.ToFormula(n);
                    if (chords.Count == 1 || scale.Contains(chordFormula))
                    {
                        String relativeName = PrepareRelativeName(position + 1, null, desc);
                        ToolboxChordDescriptor cd = new ToolboxChordDescriptor(majorChord, relativeName, n, position + 1);
                        descriptors.Add(cd);
                    }
                }
            }
            return descriptors;
        }

        /// <summary>
        /// Re-roots on the note one step above the entry at Length - 2, which for a scale with a
        /// repeated final root is its last distinct degree, and stores the first Diminished
        /// descriptor of the requested types in every entry.
        /// </summary>
        public List<ToolboxChordDescriptor> ListSecondaryLeadingToneChords(Scale scale, ChordsTypes types)
        {
            List<ToolboxChordDescriptor> descriptors = new List<ToolboxChordDescriptor>();
            Semitone scaleStartOffset = scale.Formula[scale.Formula.Length - 2].Add(1);
            scale = FormatScale(scale.BaseScale, scaleStartOffset);
            ChordDescriptor majorChord = _chordService.ListToolboxDescriptors(types, _chordService.Diminished).First();

            IList<ChordDescriptor> chords = _chordService.ListToolboxDescriptors(types, null);
            for (int position = 0; position < scale.Formula.Length; position++)
            {
                foreach (ChordDescriptor desc in chords)
                {
                    Semitone n = scale.Formula[position];
                    int[] chordFormula = desc.ToFormula(n);
                    if (chords.Count == 1 || scale.Contains(chordFormula))
                    {
                        String relativeName = PrepareRelativeName(position + 1, null, desc);
                        ToolboxChordDescriptor cd = new ToolboxChordDescriptor(majorChord, relativeName, n, position + 1);
                        descriptors.Add(cd);
                    }
                }
            }
            return descriptors;
        }

        /// <summary>
        /// Maps each root on the circle of fifths to a major or natural minor scale on that root.
        /// Only the Minor and Major modes set a cycle and a template.
        /// </summary>
        public Dictionary<Semitone, Scale> ListAllScalesForScale(ScaleStaffMode mode)
        {
            Dictionary<Semitone, Scale> scalesList = new Dictionary<Semitone, Scale>();
            int[] cycle = null;
            int template = 0;
            if (mode == ScaleStaffMode.Minor)
            {
                cycle = NoteService.minorCircleOfFifths;
                template = NaturalMinorId;
            }
            else if (mode == ScaleStaffMode.Major)
            {
                cycle = NoteService.majorCircleOfFifths;
                template = MajorId;
            }
            // The first eight entries of the cycle are spelled with sharps.
            for (int i = 0; i < 8; i++)
            {
                Semitone n = Semitone.ParseNote(cycle[i], AccidentalType.Sharp);
                Scale scale = FormatScaleById(template, n);
                scalesList[n] = scale;
            }

            // Entries from the end of the cycle back to index 5 are spelled with flats, so
            // overlapping roots are written again under their flat spelling.
            for (int i = cycle.Length - 1; i > 4; i--)
            {
                Semitone n = Semitone.ParseNote(cycle[i], AccidentalType.Flat);
                // The flat spelling of this pitch is stored as C flat rather than B.
                if (n == Semitone.B)
                {
                    n = Semitone.CFlat;
                }
                Scale scale = FormatScaleById(template, n);
                scalesList[n] = scale;
            }
            return scalesList;
        }

        /// <summary>
        /// Fills in the degree and label of each chord against scale; chords whose root is not
        /// found by FindRelativePosition keep their current Relative.
        /// </summary>
        internal void PrepareScaleChords(Scale scale, IList<UniqueChordsDescriptor> chords)
        {
            foreach (UniqueChordsDescriptor desc in chords)
            {
                FindRelativePosition(desc, scale);
                if (desc.Relative != null)
                {
                    var chordDescriptor = _chordService.FindById(desc.Chord.Id);
                    desc.Relative.Name = PrepareRelativeName(desc.Relative.Position, desc.Relative.Accidental, chordDescriptor);
                }
            }
        }

        /// <summary>
        /// First looks for the chord root among the scale's notes and records its 1-based degree;
        /// failing that, it looks for a scale note lowered by one flat. In C major a B-flat root
        /// matches B lowered, giving degree 7 with a flat. When neither pass matches, c.Relative is
        /// left as it was.
        /// </summary>
        internal void FindRelativePosition(UniqueChordsDescriptor c, Scale scale)
        {
            Semitone rootSemitone = c.Chord.Root;
            // The root also appears at the end of the formula, but this loop returns at index 0
            // first, so the tonic is degree 1.
            for (int i = 0; i < scale.Formula.Length; i++)
            {
                if (scale.Formula[i].Equals(rootSemitone))
                {
                    c.Relative = new RelativeChordDescriptor()
                    {
                        Position = i + 1
                    };
                    return;
                }
            }
            for (int i = 0; i < scale.Formula.Length; i++)
            {
                Semitone re = scale.Formula[i].Add(-1, AccidentalType.Flat);
                if (re.Equals(rootSemitone))
                {
                    c.Relative = new RelativeChordDescriptor()
                    {
                        Position = i + 1,
                        Accidental = AccidentalType.Flat
                    };
                    return;
                }
            }
        }


        /// <summary>
        /// Builds a label such as "ii|7": the degree from ToDegreeString, lower case for minor
        /// chords, an optional sharp or flat prefix, then "|" and the chord's first name with every
        /// M, m and | removed. A chord whose first name is "M" ends up with no suffix, so the label
        /// is just the degree.
        /// </summary>
        public static String PrepareRelativeName(int position, AccidentalType? accidental, ChordDescriptor chord)
        {
            var relativeName = ToDegreeString(position);
            if (chord.IsMinor)
            {
                relativeName = relativeName.ToLower();
            }
            if (accidental == AccidentalType.Sharp)
            {
                relativeName = NoteService.SHARP + relativeName;
            }
            else if (accidental == AccidentalType.Flat)
            {
                relativeName = NoteService.FLAT + relativeName;
            }
            String chordName = chord.Names[0].Replace("M", "").Replace("m", "").Replace("|", "");
            if (chordName.Length > 0)
            {
                relativeName += "|" + chordName;
            }
            return relativeName;
        }

        /// <summary>
        /// Cache of CalculateSemitoneFromInteger, keyed by scale id; each array holds 12 slots
        /// indexed by Semitone.Value.
        /// </summary>
        Dictionary<int, Semitone[]> _scaleSemitones = new Dictionary<int, Semitone[]>();
        readonly ChordService _chordService;

        /// <summary>
        /// Returns the spelling used for pitch class semitoneValue % 12, so semitoneValue must not
        /// be negative. On the first call for a scale id it walks twelve keys along the circle of
        /// fifths from that scale's start root, always using the major scale, and records each root
        /// it reaches in its pitch slot. Slots the walk never reaches stay null.
        /// </summary>
        public Semitone CalculateSemitoneFromInteger(int scaleId, int semitoneValue)
        {
            Scale scale = FindById(scaleId);
            Semitone[] existingSemitones;
            if (_scaleSemitones.TryGetValue(scaleId, out existingSemitones))
            {
                return existingSemitones[semitoneValue % 12];
            }
            else
            {
                existingSemitones = new Semitone[12];
            }
            Semitone findScaleStartSemitone = FindScaleStartSemitone(scaleId);
            if (findScaleStartSemitone == null)
            {
                findScaleStartSemitone = Semitone.C;
            }
            // Each step moves to the entry at index 4 of the current major scale, its fifth, and
            // re-roots there.
            Scale resScale = FormatScale(Major, findScaleStartSemitone);
            existingSemitones[findScaleStartSemitone.Value] = findScaleStartSemitone;
            for (int i = 1; i < 12; i++)
            {
                Semitone startOffset = resScale.Formula[4];
                resScale = FormatScale(Major, startOffset);
                existingSemitones[startOffset.Value] = startOffset;
            }
            _scaleSemitones[scaleId] = existingSemitones;
            return existingSemitones[semitoneValue % 12];
        }

        /// <summary>
        /// Computes the degree and label of targetChord within songScale through a temporary
        /// wrapper and copies the wrapper's Relative onto the chord, which can be null when the
        /// wrapper starts without one and no degree matches.
        /// </summary>
        public void FindCompatibleRelativeChord(Scale songScale, EventChord targetChord)
        {
            UniqueChordsDescriptor c = new UniqueChordsDescriptor(targetChord);
            FindRelativePosition(c, songScale);
            if (c.Relative != null)
            {
                var chord = _chordService.FindById(targetChord.Id);
                c.Relative.Name = PrepareRelativeName(c.Relative.Position, c.Relative.Accidental, chord);
            }
            targetChord.Relative = c.Relative;
        }

        /// <summary>
        /// Tries the twelve pitch values in order, spelled with sharps, and returns the first root
        /// where every note of the formatted scale passes Semitone.IsNote, or null if no root
        /// qualifies. scaleId must exist, because FormatScale is given the looked-up scale.
        /// </summary>
        public Semitone FindScaleStartSemitone(int scaleId)
        {
            Scale scale = FindById(scaleId);

            for (int i = 0; i < 12; i++)
            {
                Semitone startOff = Semitone.ParseNote(i, AccidentalType.Sharp);
                Scale testScale = FormatScale(scale, startOff);
                if (testScale.Formula.All(t => Semitone.IsNote(t)))
                {
                    return startOff;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects twelve roots for the scale by walking the circle of fifths from its start root,
        /// or from C when none is found. At each step, a root with an accidental is compared with
        /// its swapped spelling, and the spelling whose scale has fewer accidentals is kept. The
        /// returned array is always sorted.
        /// </summary>
        public Semitone[] ScaleSemitones(int scaleId, Boolean sort = false)
        {
            Scale scale = FindById(scaleId);
            Scale formatScale = FormatScale(scale, FindScaleStartSemitone(scaleId) ?? Semitone.C);
			List<Semitone> semitones = new List<Semitone>();
			semitones.Add(formatScale.FormattedWithNote);
			for (int i = 0; i < 11; i++)
			{
				// The next root is the entry at index 4, the fifth, of a major scale on the
				// current root, whatever template is being walked.
				Semitone startOffset = FormatScale(Major, formatScale.FormattedWithNote).Formula[4];
                formatScale = FormatScale(scale, startOffset);
				if (startOffset.Accidental != null)
				{
					startOffset = startOffset.SwapAccidental();
					Scale scale2 = FormatScale(scale, startOffset);
					if (formatScale.CalculateAccidentals() > scale2.CalculateAccidentals())
					{
						formatScale = scale2;
					}
				}
				semitones.Add(formatScale.FormattedWithNote);
			}
			semitones.Sort();
			return semitones.ToArray();
        }

        /// <summary>
        /// Formats the template on scaleRoot and on scaleRoot.Swap() and returns the one with fewer
        /// accidentals; a tie keeps the spelling that was passed in.
        /// </summary>
        public Scale SimplifyScale(Scale templateScale, Semitone scaleRoot)
        {
            Scale formatScale = FormatScale(templateScale, scaleRoot);
            Scale formatScale2 = FormatScale(templateScale, scaleRoot.Swap());
            Scale result;
            if (formatScale.CalculateAccidentals() > formatScale2.CalculateAccidentals())
            {
                result = formatScale2;
            } 
            else 
            {
                result = formatScale;
            }
            return result;
        }

        /// <summary>
        /// Returns a copy of scale re-rooted on semitone, with BaseScale pointing at scale and
        /// FormattedWithNote set to the root. Each later note's letter is the root's letter moved
        /// by the step stored in Notes, wrapping at seven. Its accidental then comes from
        /// NoteService.GetAccidentalForNote, using the previous note, the interval between them and
        /// the direction of the scale.
        /// </summary>
        public Scale FormatScale(Scale scale, Semitone semitone)
        {
            Scale cScale = scale.Copy();
            bool isFlat = false;
            // Scales with fewer than four notes get exactly Notes.Length formula entries; larger
            // ones get one extra entry that repeats the root, which methods above rely on when
            // they skip or read the last entry.
            if (scale.Notes.Length < 4)
            {
                isFlat = true;
            }
            cScale.BaseScale = scale;
            Semitone[] scaleFormula = new Semitone[scale.Notes.Length + (isFlat ? 0 : 1)];
            scaleFormula[0] = semitone;
            // The root's position in Semitone.Notes is found after parsing it with
            // AccidentalType.Default, so each following letter is counted from that position.
            int index = Array.IndexOf(Semitone.Notes, Semitone.ParseNote(semitone.Note, AccidentalType.Default));
            for (int j = 0; j < scale.Notes.Length; j++)
            {
                if (j > 0)
                {
                    // Letter index wraps at seven: a root at position 5 with a step of 3 lands at
                    // (5 + 3) % 7 = 1.
                    scaleFormula[j] = Semitone.Notes[(index + scale.Notes[j]) % 7];
                    AccidentalType semitoneAccidental = NoteService.GetAccidentalForNote(scaleFormula[j], scaleFormula[j - 1], scale.Intervals[j - 1], scale.IsDescending);
                    // A Default accidental from NoteService becomes null, so the letter is written
                    // without an accidental.
                    scaleFormula[j] = scaleFormula[j].ReplaceAccidental(semitoneAccidental == AccidentalType.Default ? (AccidentalType?)null : semitoneAccidental);
                }
            }
            if (!isFlat)
            {
                scaleFormula[scaleFormula.Length - 1] = semitone;
            }
            cScale.Formula = scaleFormula;
            cScale.FormattedWithNote = semitone;

            return cScale;
        }

        /// <summary>
        /// Nashville notation gives "4" for position 4; otherwise RomeNumbers gives the Unicode
        /// Roman numeral.
        /// </summary>
        public static String ToDegreeString(Int32 position)
        {
            if (ScaleDegreeNotation == ScaleDegreeNotation.NashvilleNumber)
            {
                return position.ToString();
            }
            return RomeNumbers.ToRomeNumberUnicode(position);
        }
        
        /// <summary>
        /// Returns a new list holding the same Scale objects, so adding or removing items does not
        /// touch the registry, but changes to a scale do.
        /// </summary>
        public List<Scale> getList()
        {
            return new List<Scale>(scales);
        }
    }
}
