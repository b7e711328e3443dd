/*
 * Checks the core services without a device: song creation, chord naming and parsing, scale chord
 * listing, MIDI export and the JSON round trip of a song. Each test resolves its services from the
 * shared container, which CoreServices.Start resets and rewires over a new data folder.
 */
using System.IO;
using System.Linq;
using NAudio.Midi;
using Xunit;
using Zendelix.Midi;
using Zendelix.Sequencer;
using Zendelix.Services;

namespace Zendelix.Tests.Core
{
    public class CoreRulesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a freshly reset container
        /// and data folder rather than sharing state with the one before.
        /// </summary>
        readonly Container _container = CoreServices.Start();

        [Fact]
        public async System.Threading.Tasks.Task NewSongHasAMainTrackOfChordsFromOneScale()
        {
            // CreateSong is awaited because it is asynchronous; the song it answers should already
            // hold one four-bar main section with four chord items and some accompaniment.
            var song = await _container.Resolve<SongService>().CreateSong();

            var section = Assert.Single(song.Main.Sections);
            Assert.Equal(4, section.Bars);
            Assert.Equal(4, section.Items.Count);
            Assert.NotEmpty(song.Accompaniment);
            var scale = _container.Resolve<ScaleService>().DetectScale(song);
            // Every chord in the new section must fit the scale detected from the song itself; the
            // chord text is the failure message, so a failing run names the chord that fell
            // outside.
            Assert.All(section.Items, e => Assert.True(scale.Contains(e.Chord.Formula), e.Chord.ToString()));
        }

        [Fact]
        public void ChordServiceNamesAndParsesChords()
        {
            var chords = _container.Resolve<ChordService>();

            // A name with a root and a quality may match several chord definitions, so the minor
            // chord on A is looked for among the results rather than taken as the only one.
            var parsed = chords.FindChordsByName("Am");
            Assert.Contains(parsed, c => c.Id == chords.Minor.Id && c.Root.Equals(Semitone.A));
            Assert.Equal(chords.Major.Id, Assert.Single(chords.FindChordsByName("F#")).Id);
            // H is not a root name the parser knows, so nothing is found.
            Assert.Empty(chords.FindChordsByName("H7"));
            // Reducing modulo 12 drops the octave: the minor chord on A gives the pitch classes 9,
            // 0 and 4, that is A, C and E.
            Assert.Equal(new[] { 9, 0, 4 }, chords.ToFormula(chords.Minor, Semitone.A).Select(n => n % 12));
        }

        [Fact]
        public void ScaleServiceListsTheChordsOfAScale()
        {
            var scales = _container.Resolve<ScaleService>();
            var cMajor = scales.FormatScale(scales.Major, Semitone.C);

            var chords = scales.ListScaleChords(cMajor, ChordsTypes.Common);

            // The formula closes on the octave, so C major lists eight names, with C both first
            // and last.
            Assert.Equal(new[] { "C", "D", "E", "F", "G", "A", "B", "C" }, cMajor.Formula.Select(s => s.Name));
            // A degree can carry several chord types; grouping by position and taking the first
            // name gives one label per degree, upper case for the major degrees, lower case for
            // the minor ones and a diminished mark on the seventh.
            var firstChordPerDegree = chords.GroupBy(c => c.RelativePosition).Select(g => g.First().RelativeName).ToArray();
            Assert.Equal(new[] { "Ⅰ", "ⅱ", "ⅲ", "Ⅳ", "Ⅴ", "ⅵ", "ⅶ|°" }, firstChordPerDegree);
            // Positions count from 1 at the tonic, so position 2 is the chord on D.
            var dMinor = chords.First(c => c.RelativePosition == 2);
            Assert.Equal(Semitone.D, dMinor.Root);
        }

        [Fact]
        public void SavedSongExportsAsAMidiFileWithTempoSignatureAndChordNotes()
        {
            var song = new Song();
            song.Main.Tempo = 90;
            song.Main.Numerator = 3;
            song.Main.Denumerator = 4;
            var chords = _container.Resolve<ChordService>();
            song.Main.Sections[0].Bars = 1;
            // Three quarter notes fill the one 3/4 bar, so the G major chord lasts the whole bar.
            song.Main.Sections[0].AddEvent(new Event(0, Event.QuarterNoteInt * 3) { Chord = chords.Major.ToEventChord(Semitone.G) });
            song.AddOrReplaceAccompaniment(new Track { Type = TrackType.Default, Sections = { new Section { Bars = 1 } } });
            song.Accompaniment[0].Sections[0].AddEvent(new Event(0, Event.QuarterNoteInt) { Note = 0, Octave = 4, Velocity = 80 });

            var events = _container.Resolve<MidiService>().SaveSong(song);
            var file = Path.GetTempFileName();
            using (var stream = File.Create(file))
                MidiFile.Export(stream, events);
            var midi = new MidiFile(file, false);

            var all = Enumerable.Range(0, midi.Tracks).SelectMany(t => midi.Events[t]).ToList();
            // MIDI tempo is in microseconds per quarter note: 60,000,000 divided by 90 bpm gives
            // 666,666 after integer division.
            Assert.Equal(60000000 / 90, all.OfType<TempoEvent>().Single().MicrosecondsPerQuarterNote);
            var signature = all.OfType<TimeSignatureEvent>().Single();
            Assert.Equal(3, signature.Numerator);
            // A MIDI time signature stores its denominator as a power of two, so 2 stands for the
            // quarter note of 3/4.
            Assert.Equal(2, signature.Denominator);
            // Note-on events with velocity 0 act as note-offs, so only the sounding ones are kept;
            // pitch class 7 is G, the chord's root.
            var pitches = all.OfType<NoteOnEvent>().Where(n => n.Velocity > 0).Select(n => n.NoteNumber % 12).Distinct();
            Assert.Contains(7, pitches);
        }

        [Fact]
        public void SongSurvivesAJsonRoundTrip()
        {
            var serializer = _container.Resolve<ISerializer>();
            var chords = _container.Resolve<ChordService>();
            var song = new Song { Name = "Round trip", KeyTone = Semitone.EFlat, KeyTypeId = ScaleService.MajorId };
            song.Main.Tempo = 132;
            song.Main.Sections[0].Bars = 2;
            // The third argument is the bar, so this item sits in the second of the two bars, and
            // it also carries a lyric text.
            song.Main.Sections[0].AddEvent(new Event(0, 128, 1) { Chord = chords.Minor7.ToEventChord(Semitone.C), Text = "la" });

            // The song goes through the registered serializer's string form and back, so every
            // field checked below must survive both directions.
            var copy = serializer.FromString<Song>(serializer.ToString(song));

            Assert.Equal("Round trip", copy.Name);
            Assert.Equal(Semitone.EFlat, copy.KeyTone);
            Assert.Equal(132, copy.Main.Tempo);
            var item = Assert.Single(copy.Main.Sections[0].Items);
            Assert.Equal(1, item.Bar);
            Assert.Equal("la", item.Text);
            Assert.Equal(chords.Minor7.Id, item.Chord.Id);
            Assert.Equal(Semitone.C, item.Chord.Root);
        }
    }
}
