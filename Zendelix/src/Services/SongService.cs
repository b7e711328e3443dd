/*
 * Builds and edits songs. It creates new songs from a server template, or a built-in default
 * accompaniment, plus a random chord progression. It imports songs from serialized DTOs or from
 * raw note-on and note-off events, transposes main-track chords, and works out chord names
 * relative to the song's scale. Import and CreateSong fill accompaniment through
 * FillSongWithTemplate, which falls back to GenerateDefaultStyle when the service client returns
 * no template. CalculateScaleChordsForSong uses FindUniqueChords and ScaleService to attach
 * relative descriptors to each chord event, and PrecalculateRelativeNames later fills those
 * descriptors' names from a per-call cache.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Zendelix.Services.Scales;
using EventType = Zendelix.Sequencer.EventType;
using System.Threading.Tasks;
using System.ComponentModel;
using Zendelix.Dto;
using Zendelix.Sequencer;
using static Zendelix.Services.ScaleService;
using JetBrains.Annotations;

namespace Zendelix.Services
{
    public class SongService
    {
        private readonly ILocalization _localization;
        private readonly ChordService _chordService;
        private readonly ServiceClient _serviceClient;
        private readonly ScaleService _scaleService;
        /// <summary>
        /// Shared by GenerateSongChords for the random scale, the progression template and the key
        /// root.
        /// </summary>
        private readonly Random _random = new Random();

        public SongService([NotNull] ILocalization localization,
            [NotNull] ChordService chordService,
            [NotNull] ScaleService scaleService,
            [NotNull] ServiceClient serviceClient)
        {
            _localization = localization;
            _chordService = chordService;
            _scaleService = scaleService;
            _serviceClient = serviceClient;
        }

        /// <summary>
        ///     Move all chords in song by source semitone
        /// </summary>
        /// <param name="toSemitone">Destination semitone</param>
        /// <param name="resolveAmbiguityWith"></param>
        public void Transpose(Song song, Semitone toSemitone, AccidentalType resolveAmbiguityWith)
        {
            // Works out the interval from the song's CalculatedKey to the target and passes it to
            // the integer overload, which does the transposing.
            var semitoneValue = song.CalculatedKey.CalculateWidthToSemitone(toSemitone);
            Transpose(song, semitoneValue, resolveAmbiguityWith);
        }

        /// <summary>
        /// Pairs each note-on (code 144) with the next note-off (code 128) for the same note to
        /// build solo events. The arithmetic treats Time as milliseconds: quarter128th is 60/tempo
        /// seconds per beat, in milliseconds, times 4 divided by 128, so at tempo 120 it is 500 * 4
        /// / 128 = 15.625. bar128th is the section's BarWidthIn128th times that value.
        /// </summary>
        public Song ImportMelody(int tempo, IEnumerable<MidiEventDto> events)
        {
            var song = new Song();
            song.Solo.Name = _localization.GetString("solo");
            song.KeyTone = Semitone.C;
            song.KeyTypeId = 268;
            song.Main.Denumerator = 4;
            song.Main.Numerator = 4;
            song.Main.Tempo = tempo;

            var quarter128th = 60d / song.Main.Tempo.Value * 1000 * 4 / 128;
            var bar128th = song.Main.Sections[0].BarWidthIn128th(song.Main) * quarter128th;

            // The initial bar count is the last event time divided by the bar length, rounded up.
            // With 2000 ms bars, a last event at 4500 ms gives 3 bars.
            song.Main.Sections[0].Bars = song.Solo.Sections[0].Bars = (int)Math.Ceiling(events.Max(e => e.Time) / bar128th);

            var dic = new Dictionary<int, MidiEventDto>();
            foreach (var e in events)
            {
                // Only the first note-on is kept while a note is open, so repeated note-ons for a
                // held note are ignored. Note-offs with no open note are ignored, and note-ons
                // never closed are dropped when the loop ends.
                if (e.Code == 144 && !dic.ContainsKey(e.Note))
                {
                    dic[e.Note] = e;
                }
                else if (e.Code == 128 && dic.ContainsKey(e.Note))
                {
                    var from = dic[e.Note];
                    // Bar is the whole number of bars before the note-on, while Start and Duration
                    // are counted in quarter128th units. At tempo 120 with 2000 ms bars, a note
                    // from 2250 to 2750 gives Bar 1, Start 250 / 15.625 = 16 and Duration 32. A
                    // missing velocity becomes 127.
                    var eventItem = new Event
                    {
                        Note = from.Note,
                        Velocity = from.Velocity ?? 127,
                        Bar = (int)(from.Time / bar128th),
                        Start = (int)((from.Time % bar128th) / quarter128th),
                        Duration = (int)((e.Time - from.Time) / quarter128th),
                    };

                    var soloSection = song.Solo.Sections[0];
                    // Grows the solo section when a note lands past the bars computed from the
                    // maximum time.
                    soloSection.Bars = Math.Max(soloSection.Bars, eventItem.Bar + 1);
                    song.Solo.Sections[0].AddEvent(eventItem);

                    dic.Remove(e.Note);
                }
            }

            // Keeps the main section the same length as the solo section after any growth in the
            // loop.
            song.Main.Sections[0].Bars = song.Solo.Sections[0].Bars;

            return song;
        }


        public async Task<Song> Import(string dto)
        {
            // Returns null when the string does not deserialize into a song; otherwise it goes on
            // to the DTO overload.
            var dtoSong = _serviceClient.Serializer.FromString<Dto.Import.Song>(dto);
            if (dtoSong == null)
            {
                return null;
            }

            return await Import(dtoSong);
        }

        public async Task<Song> Import(Dto.Import.Song dto)
        {
            var song = new Song();
            song.Solo.Name = _localization.GetString("solo");
            song.Main.Denumerator = dto.Denumerator;
            song.Main.Numerator = dto.Numerator;
            song.Main.Tempo = dto.Tempo;

            // The DTO's sections replace the default main sections entirely, one section per DTO
            // section.
            song.Main.Sections.Clear();

            // Read chords
            foreach (var s in dto.Sections)
            {
                var section = new Section();
                section.Type = s.Type;
                song.Main.Sections.Add(section);

                // Reset for each section, so the first chord of every section gets no suggested
                // inversion and later chords get one based on their predecessor.
                EventChord previousChord = null;

                var maxBars = 1;

                foreach (var ch in s.Chords)
                {
                    // Chords whose formula matches no known chord are skipped; when several match,
                    // the first match is used.
                    var cs = _chordService.FindChordsByFormula(ch.Formula, ch.Accidentals);
                    if (cs.Count != 0)
                    {
                        var eventItem = new Event();
                        eventItem.Bar = ch.Bar;
                        // DTO Start and Duration are multiplied by QuarterNoteInt, so the DTO
                        // counts them in quarter notes.
                        eventItem.Duration = ch.Duration * Event.QuarterNoteInt;
                        eventItem.Start = ch.Start * Event.QuarterNoteInt;
                        eventItem.Type = EventType.Chord;

                        Semitone slashSemitone = null;
                        if (ch.SlashRoot != null)
                        {
                            slashSemitone = Semitone.ParseNote(ch.SlashRoot.Value, AccidentalType.Flat);
                        }

                        var rootSemitone = Semitone.ParseNote(ch.Root, AccidentalType.Flat);

                        int? inv = null;

                        if (previousChord != null)
                        {
                            inv = cs[0].SuggestInversion(previousChord, rootSemitone, slashSemitone);
                        }

                        eventItem.Chord = cs[0].ToEventChord(rootSemitone, slashSemitone, inv);
                        section.AddEvent(eventItem);
                        previousChord = eventItem.Chord;

                        maxBars = Math.Max(eventItem.Bar, maxBars);
                    }
                }

                // maxBars starts at 1 and holds the highest bar index seen, so a section gets that
                // index plus one bars and always at least 2. Chords in bars 0 to 3 give 4 bars,
                // and a section with chords only in bar 0 gives 2.
                section.Bars = maxBars + 1;
            }

            // Scale detection runs on the imported chords before the template fill, which awaits
            // the service client and may add accompaniment tracks and change the tempo.
            CalculateScaleChordsForSong(song);

            await FillSongWithTemplate(song);

            return song;
        }

        /// <summary>
        ///     Move all chords in song by semitone value
        /// </summary>
        /// <param name="semitoneValue">Semitone value that move all chords</param>
        /// <param name="resolveAmbiguityWith"></param>
        public void Transpose(Song song, int semitoneValue, AccidentalType resolveAmbiguityWith)
        {
            // A zero shift returns before any event is touched and without raising the song's
            // state change.
            if (semitoneValue == 0)
            {
                return;
            }

            foreach (var section in song.Main.Sections)
            {
                foreach (var item in section.Items)
                {
                    var chord = item.Chord;
                    // Only main-track chord events with an Id of at least 1 are rebuilt; other
                    // events and other tracks stay as they are.
                    if (chord == null || chord.Id < 1)
                    {
                        continue;
                    }

                    var root = chord.Root.Add(semitoneValue, resolveAmbiguityWith);
                    var bass = chord.SplitBass == null ? null : chord.SplitBass.Add(semitoneValue, resolveAmbiguityWith);

                    // Each chord is rebuilt from the catalog entry for its Id with the shifted
                    // root and bass, keeping its inversion. The old Relative descriptor is then
                    // carried over, because the rebuilt chord does not have it.
                    item.Chord = _chordService.FindById(chord.Id).ToEventChord(root, bass, chord.Inversion);
                    item.Chord.Relative = chord.Relative;
                }
            }

            if (song.KeyTone != null)
            {
                // The key moves by the same interval and with the same accidental preference, so
                // it stays in step with the chords.
                song.KeyTone = song.KeyTone.Add(semitoneValue, resolveAmbiguityWith);
            }

            song.OnStateChanged(EventArgs.Empty);
        }

        public IList<UniqueChordsDescriptor> FindUniqueChords(Song song)
        {
            var uniqueNormalized = new Dictionary<String, UniqueChordsDescriptor>();

            foreach (var section in song.Main.Sections)
            {
                foreach (var item in section.Items)
                {
                    var chord = item.Chord;
                    if (chord == null)
                    {
                        continue;
                    }

                    // Chords count as the same only when Id, root, bass (written as "0" when
                    // absent) and inversion all match; the same chord in another inversion gets
                    // its own entry.
                    var key = chord.Id + chord.Root.ToString() + (chord.SplitBass == null ? "0" : chord.SplitBass.ToString()) + chord.Inversion;
                    if (uniqueNormalized.ContainsKey(key))
                    {
                        uniqueNormalized[key].Inc();
                    }
                    else
                    {
                        uniqueNormalized[key] = new UniqueChordsDescriptor(chord);
                    }
                }
            }

            return uniqueNormalized.Values.ToList();
        }

        /// <summary>
        /// Builds a one-bar fallback accompaniment. The harmony track has a bass event an octave
        /// below the default, starting at 0 with a duration of 128, plus notes 1 to 3 each struck
        /// twice, at 0 and at half-bar, an octave above the default and quieter on the second hit
        /// (55 then 40). The drumset track has note 36 on each half and note 42 on each of the four
        /// quarters.
        /// </summary>
        private void GenerateDefaultStyle(Song song)
        {
            var track = new Track
            {
                Name = _localization.GetString("section_default"),
                Instrument = 0,
                Volume = 1f,
                Type = TrackType.Default
            };

            var section = new Section
            {
                Bars = 1
            };
            track.Sections.Add(section);

            section.AddEvent(new Event(0, 128)
            {
                Bass = true,
                Note = 0,
                Octave = Sf2ChannelWorker.DefaultOctave - 1,
                Velocity = 50
            });

            for (var i = 1; i < 4; i++)
            {
                section.AddEvent(new Event(0, Event.QuarterNoteInt * 2)
                {
                    Note = i,
                    Octave = Sf2ChannelWorker.DefaultOctave + 1,
                    Velocity = 55
                });
                section.AddEvent(new Event(0, Event.QuarterNoteInt * 2)
                {
                    Note = i,
                    Start = Event.QuarterNoteInt * 2,
                    Octave = Sf2ChannelWorker.DefaultOctave + 1,
                    Velocity = 40
                });
            }

            song.AddOrReplaceAccompaniment(track, -1, true);

            var drumSet = new Track
            {
                Name = _localization.GetString("drumset"),
                Volume = 0.9f,
                Type = TrackType.Drumset
            };

            var drumSetSection = new Section
            {
                Bars = 1
            };
            drumSet.Sections.Add(drumSetSection);
            drumSetSection.AddEvent(new Event(0, Event.QuarterNoteInt * 2)
            {
                Note = 36,
                Velocity = 80
            });
            drumSetSection.AddEvent(new Event(Event.QuarterNoteInt * 2, Event.QuarterNoteInt * 2)
            {
                Note = 36,
                Velocity = 80,
            });
            for (var hh = 0; hh < 4; hh++)
            {
                drumSetSection.AddEvent(new Event(Event.QuarterNoteInt * hh, Event.QuarterNoteInt)
                {
                    Note = 42,
                    Velocity = 80
                });
            }
            song.AddOrReplaceAccompaniment(drumSet, -1, true);
        }

        /// <summary>
        /// The returned song has a random key and progression but no accompaniment.
        /// </summary>
        public Song GenerateSongChords()
        {
            var song = new Song();
            GenerateSongChords(song);
            return song;
        }

        /// <summary>
        /// Builds a non-looping song around one track, using a one-bar chord event as the template
        /// for every section. A numerator or denominator below 1 is treated as 4.
        /// </summary>
        public Song GenerateSongForTrack(Track track, EventChord chord)
        {
            var song = new Song();
            song.PlayerSettings.IsLoop = false;
            song.AddOrReplaceAccompaniment(track);

            var numerator = track.Numerator < 1 ? 4 : track.Numerator;
            var denumerator = track.Denumerator < 1 ? 4 : track.Denumerator;

            // Prepare SongSection
            var mns = song.Main;
            mns.Tempo = track.Tempo;
            mns.Numerator = numerator;
            mns.Denumerator = denumerator;
            mns.Sections.Clear();

            var proto = new Event(0, numerator * denumerator.To128th()) { Chord = chord };

            var intr = track.Sections.FirstOrDefault(t => t.Type == SectionType.Intro);
            if (intr != null)
            {
                var mnsi = new Section() { Type = intr.Type, Bars = intr.Bars };

                for (var i = 0; i < intr.Bars; i++)
                {
                    var e = proto.Copy();
                    e.Bar = i;

                    mnsi.AddEvent(e);
                }
                mns.Sections.Add(mnsi);
            }

            // Section A's Bars is the sum of the bars of every start, default and end section, but
            // chord events are added only for the bars of the first such section. A 2-bar start
            // plus a 2-bar end gives 4 bars with chords in bars 0 and 1 only.
            intr = track.Sections.FirstOrDefault(t => t.Type == SectionType.SectionStart || t.Type == SectionType.SectionEnd || t.Type == SectionType.Default);
            if (intr != null)
            {
                var bars = track.Sections.Where(ts => ts.Type == SectionType.SectionStart || ts.Type == SectionType.Default || ts.Type == SectionType.SectionEnd).Sum(ts => ts.Bars);
                var mnsa = new Section { Type = SectionType.A, Bars = bars };

                for (var i = 0; i < intr.Bars; i++)
                {
                    var e = proto.Copy();
                    e.Bar = i;

                    mnsa.AddEvent(e);
                }
                mns.Sections.Add(mnsa);
            }

            // Like the intro, only the first outro section is used and it gets one chord event per
            // bar; sections of other types add nothing.
            intr = track.Sections.FirstOrDefault(t => t.Type == SectionType.Outro);
            if (intr != null)
            {
                var mnsi = new Section() { Type = intr.Type, Bars = intr.Bars };

                for (var i = 0; i < intr.Bars; i++)
                {
                    var e = proto.Copy();
                    e.Bar = i;

                    mnsi.AddEvent(e);
                }
                mns.Sections.Add(mnsi);
            }

            return song;
        }

        /// <summary>
        /// Picks a random common scale and one of four degree templates, then writes a progression
        /// of one chord per bar into the first main section, replacing its events. Other main
        /// sections are left as they are.
        /// </summary>
        public void GenerateSongChords(Song song, bool randomScale = true)
        {
            var scales = _scaleService.CommonScales;
            var scale = scales[_random.Next(0, scales.Length)];
            var templatesInts = new int[][]
            {
                // I V vi VII
                new int[] {1, 5, 6, 7},
                new int[] {1, 3, 4, 2},
                new int[] {1, 4, 5, 1},
                // I VI ii V
                new int[] {1, 6, 2, 5},
            };

            var systemTemplate = templatesInts[_random.Next(0, templatesInts.Length)];

            if (randomScale)
            {
                var randomSemitone = Semitone.Values[_random.Next(0, Semitone.Values.Length)];

                // The first key assignment is overwritten once the scale has been simplified for
                // the random root, so the song ends up keyed to the simplified scale.
                song.KeyTypeId = scale.Id;
                song.KeyTone = randomSemitone;
                scale = _scaleService.SimplifyScale(scale, randomSemitone);

                song.KeyTypeId = scale.Id;
                song.KeyTone = scale.FormattedWithNote;
            }
            else
            {
                // Without a random scale the key is detected from the song and applied only when
                // the song has no KeyTypeId yet.
                scale = _scaleService.DetectScale(song);
                if (song.KeyTypeId == null)
                {
                    song.KeyTypeId = scale.Id;
                    song.KeyTone = scale.FormattedWithNote;
                }
            }

            song.Main.Sections[0].RemoveAll();
            EventChord previousChord = null;

            int? inversion = null;

            var bar = 0;

            // This loop runs once, so the song gets exactly one pass of the four-degree template.
            for (var i = 0; i < 1; i++)
            {
                foreach (var degree in systemTemplate)
                {
                    // Degrees are 1-based, so 1 selects index 0; the first common chord for that
                    // degree is used.
                    var chord = _scaleService.ListScaleChords(scale, ChordsTypes.Common, degree - 1)[0];

                    var root = chord.Root;

                    if (previousChord != null)
                    {
                        // The first chord gets no inversion and each later one is suggested from
                        // its predecessor.
                        inversion = chord.SuggestInversion(previousChord, root);
                    }
                    else
                    {
                        inversion = null;
                    }

                    previousChord = chord.ToEventChord(root, inversion: inversion);

                    var eventItem = new Event(0, Event.QuarterNoteInt * 4, bar)
                    {
                        Chord = previousChord
                    };

                    eventItem.Chord.Relative = new RelativeChordDescriptor
                    {
                        Name = chord.RelativeName,
                        Position = chord.RelativePosition
                    };
                    song.Main.Sections[0].AddEvent(eventItem);
                    bar += 1;
                }
            }

            // Bars equals the number of chords written, which is 4 for every template.
            song.Main.Sections[0].Bars = bar;
        }

        /// <summary>
        /// Calculate random scale by song and set random coherent scale chords to unique chords
        /// </summary>
        /// <param name="song">Song with chords</param>
        /// <param name="withoutCalculateScale">Skip calculation</param>
        public void CalculateScaleChordsForSong(Song song, bool withoutCalculateScale = false)
        {
            // Search scale
            var scale = _scaleService.DetectScale(song);
            var formula = scale.Formula;

            var unique = FindUniqueChords(song);

            Scale resultScale;
            // Find compatible scales
            if (!withoutCalculateScale)
            {
                // The first compatible scale found wins and replaces KeyTone. When none is found,
                // or the search is skipped, the detected scale is used and KeyTone is not changed.
                var found = _scaleService.FindCompatibleScalesForChords(scale, unique);
                if (found.Count > 0)
                {
                    resultScale = found[0].Scale;
                    song.KeyTone = resultScale.FormattedWithNote;
                }
                else
                {
                    resultScale = scale;
                }
            }
            else
            {
                resultScale = scale;
            }

            // The loop below reads Relative from the same unique descriptors passed here.
            _scaleService.PrepareScaleChords(resultScale, unique);

            // Reset scale for all chords
            foreach (var section in song.Main.Sections)
            {
                foreach (var item in section.Items)
                {
                    if (item.Chord == null)
                    {
                        continue;
                    }

                    // Matching uses only Id and root, so events that differ only in bass or
                    // inversion take the first matching descriptor; an event with no match has its
                    // Relative cleared.
                    var unChord = unique.FirstOrDefault(t => t.Chord.Id == item.Chord.Id && t.Chord.Root.Equals(item.Chord.Root));
                    if (unChord != null)
                    {
                        item.Chord.Relative = unChord.Relative;
                    }
                    else
                    {
                        item.Chord.Relative = null;
                    }
                }
            }
        }

        /// <summary>
        /// Fill song with considering info for song from template, if its absent, generates default accompaniment
        /// </summary>
        /// <param name="song">Song for fill</param>
        public async Task FillSongWithTemplate(Song song)
        {
            // When the service client returns no template, the song gets the built-in default
            // accompaniment. Otherwise it takes the template's tempo and each of its accompaniment
            // tracks.
            var template = await _serviceClient.GetNewSongTemplate();
            if (template == null)
            {
                GenerateDefaultStyle(song);
            }
            else
            {
                song.Main.Tempo = template.Main.Tempo;

                foreach (var t in template.Accompaniment)
                {
                    song.AddOrReplaceAccompaniment(t);
                }
            }
        }

        public async Task<Song> CreateSong()
        {
            var song = new Song();
            song.HasLyrics = true;
            song.Solo.Name = _localization.GetString("solo");

            // Accompaniment is filled before the chords are generated, and GenerateSongChords then
            // picks a random key and progression.
            await FillSongWithTemplate(song);

            GenerateSongChords(song);

            return song;
        }

        internal static void PrepareSongAfterLoad(Song song)
        {
            // The version is captured before song.Loaded() runs, and the check below uses that
            // captured value.
            var version = song.TypeVersion;

            song.Loaded();

            if (song.Solo.Name == null)
            {
                // Being static, this method resolves localization and SongService from the
                // container instead of using instance fields.
                song.Solo.Name = Container.Instance.Resolve<ILocalization>().GetString("solo");
            }

            if (version < 4)
            {
                // prev versions was w/o relative name
                // convert to relative
                Container.Instance.Resolve<SongService>().CalculateScaleChordsForSong(song);
            }
        }

        /// <summary>
        /// A null song returns at once, and chords without a Relative descriptor are skipped.
        /// </summary>
        public void PrecalculateRelativeNames(Song song)
        {
            if (song == null)
            {
                return;
            }

            var preCalculated = new Dictionary<string, string>();

            foreach (var section in song.Main.Sections)
            {
                foreach (var item in section.Items)
                {
                    var chord = item.Chord;
                    if (chord == null || chord.Relative == null)
                    {
                        continue;
                    }

                    var eChord = chord.Relative;
                    // Events with the same chord Id and the same relative accidental, position,
                    // type and scale id share one name, so PrepareRelativeName runs once per
                    // distinct combination in each call.
                    var key = chord.Id + "-" + eChord.Accidental + "-" + eChord.Position + "-" + eChord.Type + "-" + eChord.ScaleId;

                    if (preCalculated.ContainsKey(key))
                    {
                        eChord.Name = preCalculated[key];
                    }
                    else
                    {
                        var cChord = _chordService.FindById(chord.Id);
                        var name = PrepareRelativeName(eChord.Position, eChord.Accidental, cChord);
                        preCalculated[key] = name;
                        eChord.Name = preCalculated[key];
                    }
                }
            }
        }
    }
}
