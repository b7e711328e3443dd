/*
 * Checks song editor rules on a simulated device: chord events are removed and re-added through
 * the editor toolbox, and Roman-numeral relatives typed into the toolbox become chords. Other
 * tests check that relative names are recomputed after a key change, that sections keep their
 * order on a track, and that guitar fingerings fit a chord. The first two tests drive a device
 * from Start and a song from NewSong, both imported from SongEditorTests. The rest resolve
 * services from CoreServices.Start or build model objects directly.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Zendelix.Renderers;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.Views;
using Xunit;
using static Zendelix.Tests.Jobs.SongEditorTests;

namespace Zendelix.Tests.Jobs
{
    /// <summary>Rules beside J14-J24: chord entry, relatives parsing, scale chords after a key change, sections on a track.</summary>
    public class SongEditorRulesTests
    {
        [Fact]
        public void ChordEntry_RemoveEmptiesASlot_ATapOnItsEmptyLaneAddsAWholeBarChord()
        {
            using (var device = Start())
            {
                var editor = NewSong(device);
                var items = editor.Song.Main.Sections[0].Items;
                var container = (CEditorContainer)editor.GetZoomableContainer();
                device.Menu("action_mode_edit");
                var removed = items[0];

                // Taps the one shown renderer whose element is the toolbox remove button. The
                // removed first item leaves the list, and the toolbox selection moves to the item
                // that is now first.
                device.Tap(All(editor.Window.DecorView).OfType<Renderer>().Single(r => r.IsShown && r.Element is EditorToolbox.RemoveButton));
                Assert.DoesNotContain(removed, items);
                Assert.Same(items[0], container.Toolbox.CEditorEvent.Event);

                var bar = container.PlatformEditorEngine.TrackView.TrackSections[0].SectionBars[0].Frame;
                // The y point is the bar's bottom edge less the ruler offset and half an event
                // height, which is the middle of the bar's now empty event lane. Touching 5 points
                // in from the bar's left edge gives a chord at start 0 that spans the whole bar of
                // 128.
                device.Touch(container.NativeView, bar.X + 5, bar.MaxY() - EditorEngine.BottomRullerOffset - EditorEngine.EventHeight / 2);
                var added = items.Single(e => e.Bar == 0);
                Assert.Equal((0, 128), (added.Start, added.Duration));
                Assert.Same(added, container.Toolbox.CEditorEvent.Event);
            }
        }

        [Fact]
        public void RelativesTypedInTheToolboxBecomeBarsInTheSongKey_TextWithoutChordsAddsNone()
        {
            using (var device = Start())
            {
                var editor = NewSong(device);
                var song = editor.Song;
                (song.KeyTone, song.KeyTypeId) = (Semitone.C, ScaleService.MajorId);
                var container = (CEditorContainer)editor.GetZoomableContainer();
                device.Menu("action_mode_edit");
                var input = All(container.Toolbox.RelativesInput.NativeView).OfType<EditText>().Single();
                var add = All(container.Toolbox.ToolboxAddRelativesButton.NativeView).OfType<ImageButton>().Single();

                // Commas and spaces separate the tokens, "4" is read like IV, "vi7" keeps its
                // seventh as ⅵ|7 and the unknown "q" is dropped. Four chords in C major are
                // appended from bar 4 on, each a whole bar, and the input is cleared.
                input.Text = "I, 4 vi7 q V";
                device.Tap(add);
                var added = song.Main.Sections[0].Items.Where(e => e.Bar >= 4).OrderBy(e => e.Bar).ToList();
                Assert.Equal(new[] { "C", "F", "A", "G" }, added.Select(e => e.Chord.Root.NameShort));
                Assert.Equal(new[] { "Ⅰ", "Ⅳ", "ⅵ|7", "Ⅴ" }, added.Select(e => e.Chord.Relative.Name));
                Assert.All(added, e => Assert.Equal(128, e.Duration));
                Assert.Equal("", input.Text);

                Android.Widget.Toast.Shown.Clear();
                input.Text = "hello";
                device.Tap(add);
                // Bars is still 8 from the four bars added above, so text without a chord adds no
                // bar and only shows a toast.
                Assert.Equal(8, song.Main.Sections[0].Bars);
                Assert.Contains("No chords found", Android.Widget.Toast.Shown);
            }
        }

        [Fact]
        public void ScaleChordsFollowANewKey()
        {
            var container = CoreServices.Start();
            var chords = container.Resolve<ChordService>();
            var song = new Song("Keys") { KeyTone = Semitone.C, KeyTypeId = ScaleService.MajorId };
            // Adds C, F, D minor and A minor, each at start 0 for 128, with the running item count
            // as the third argument.
            foreach (var (chord, root) in new[] { (chords.Major, Semitone.C), (chords.Major, Semitone.F), (chords.Minor, Semitone.D), (chords.Minor, Semitone.A) })
                song.Main.Sections[0].AddEvent(new Event(0, 128, song.Main.Sections[0].Items.Count) { Chord = chord.ToEventChord(root) });
            var songs = container.Resolve<SongService>();

            songs.CalculateScaleChordsForSong(song, true);
            Assert.Equal(new[] { "Ⅰ", "Ⅳ", "ⅱ", "ⅵ" }, song.Main.Sections[0].Items.Select(e => e.Chord.Relative.Name));

            // Only the key tone changes, and recalculating names each chord against F major: C
            // goes from Ⅰ to Ⅴ and A minor from ⅵ to ⅲ.
            song.KeyTone = Semitone.F;
            songs.CalculateScaleChordsForSong(song, true);
            Assert.Equal(new[] { "Ⅴ", "Ⅰ", "ⅵ", "ⅲ" }, song.Main.Sections[0].Items.Select(e => e.Chord.Relative.Name));
        }

        [Fact]
        public void SectionsAreAddedAndMovedOnATrack()
        {
            var track = new Track(TrackType.Default, 4, 4);
            var (a, b, c, d) = (new Section { Type = SectionType.A }, new Section { Type = SectionType.Main }, new Section { Type = SectionType.Outro }, new Section { Type = SectionType.Intro });
            foreach (var s in new[] { a, b, c }) track.AddItem(s);
            var heard = new List<string>();
            // The listeners attach after the first three sections are added, so only the later add
            // and the moves are heard.
            track.ItemAdded += (s, e) => heard.Add("+" + ((Section)s).Type);
            track.ItemRemoved += (s, e) => heard.Add("-" + ((Section)s).Type);

            track.AddItem(d, 1);
            Assert.Equal(new[] { a, d, b, c }, track.Sections);
            // Moving the last section to index 0 gives c, a, d, b, and the move is heard as a
            // removal followed by an add.
            track.Move(3, 0);
            Assert.Equal(new[] { c, a, d, b }, track.Sections);
            // A target index past the end puts the section last instead of failing.
            track.Move(0, 10);
            Assert.Equal(new[] { a, d, b, c }, track.Sections);
            // MoveUp on the first section and MoveDown on the last change nothing and raise no
            // event, as the heard list confirms.
            track.MoveUp(0);
            track.MoveDown(3);
            Assert.Equal(new[] { a, d, b, c }, track.Sections);
            Assert.Equal(new[] { "+Intro", "-Outro", "+Outro", "-Outro", "+Outro" }, heard);
        }

        [Fact]
        public void GuitarShapesOfAChordSoundItsNotes_AChosenShapeStaysTheDefault()
        {
            var container = CoreServices.Start();
            var formula = container.Resolve<ChordService>().Major.ToEventChord(Semitone.C).Formula;
            var guitar = container.Resolve<GuitarChordsService>();

            var shapes = guitar.GetAllChordFingerings(formula);
            Assert.True(shapes.Count >= 3);
            // For each shape, every string with a fret of 0 or more must sound tuning plus fret,
            // modulo 12, as 0, 4 or 7. Strings with negative values are skipped.
            Assert.All(shapes, f => Assert.All(f.Notes.Select((fret, s) => (fret, s)).Where(n => n.fret >= 0),
                n => Assert.Contains((guitar.Tuning[n.s] + n.fret) % 12, new[] { 0, 4, 7 })));
            // With no default set, GetChordFingering returns the first shape in the list.
            Assert.Equal(shapes[0].Notes, guitar.GetChordFingering(formula).Notes);

            guitar.SetDefaultChord(formula, 2);
            Assert.Equal(shapes[2].Notes, guitar.GetChordFingering(formula).Notes);
            // A new service built on the same settings manager still returns shape 2, so the
            // chosen default is kept in settings.
            var afterRestart = new GuitarChordsService(container.Resolve<ISettingsManager>());
            Assert.Equal(shapes[2].Notes, afterRestart.GetChordFingering(formula).Notes);

            // After a tuning change, the fingering returned must still sound only those pitch
            // classes.
            guitar.Tuning = new[] { 3, 8, 13, 18, 22, 27 };
            Assert.All(guitar.GetChordFingering(formula).Notes.Select((fret, s) => (fret, s)).Where(n => n.fret >= 0),
                n => Assert.Contains((guitar.Tuning[n.s] + n.fret) % 12, new[] { 0, 4, 7 }));
        }
    }
}
