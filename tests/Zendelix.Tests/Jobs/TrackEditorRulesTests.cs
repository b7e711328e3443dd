/*
 * Checks the track editors' event rules. In the drum set editor, taps on the grid add events that
 * snap to it and take over the last chosen settings, including triplet positions. On the model,
 * Section.CopyEvents places copied events relative to a target bar, start and note or octave,
 * replacing events already there. RemoveEvents reports what it removed.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Zendelix.Helpers;
using Zendelix.Sequencer;
using Xunit;
using static Zendelix.Tests.Jobs.TrackEditorTests;

namespace Zendelix.Tests.Jobs
{
    /// <summary>The track editors' rules: where a tapped event lands and what it takes over, pasting and removing events, triplets.</summary>
    public class TrackEditorRulesTests
    {
        [Fact]
        public void ATappedEventSnapsToTheGrid_TakesTheLastEventsSettings_AndATripletSnapsToItsThirds()
        {
            using (var device = OpenNew("drumset", out var editor))
            {
                // The first tap adds one event at start 32 with duration 16, velocity 100 and no
                // behavior.
                TapGrid(device, 130, 30);
                var first = Assert.Single(editor.Section.Items);
                Assert.Equal((32, 16, 100, BehaviorType.None), (first.Start, first.Duration, first.Velocity, first.Behavior.Value));

                TapGrid(device, 140, 30);
                // Velocity 70 and the quarter-triplet behavior chosen here become the settings
                // that the next new event takes over.
                device.Find<SeekBar>("velocity_seeker").Progress = 70;
                device.TapItem("behaviors_spinner", NoteBehaviorHelper.GetBehaviorIndex(BehaviorType.TripletQuarter));
                Assert.Equal("1/4 Triplet (1/6)", ((Spinner)device.Find("behaviors_spinner")).SelectedItem.ToString());
                device.Back();

                // A quarter triplet divides a 4/4 bar of 128 into sixths of 21 1/3: a tap at 92 lands on 85.
                TapGrid(device, 290, 90);
                var next = editor.Section.Items.Last();
                // The tapped row gives note 38, and duration 16 is kept from the first event.
                Assert.Equal((85, 16, 70, BehaviorType.TripletQuarter, 38), (next.Start, next.Duration, next.Velocity, next.Behavior.Value, next.Note.Value));
                // A quarter triplet's denominator is 6, a null behavior maps to spinner index 0,
                // and None has no triplet item.
                Assert.Equal(6, TripletHelper.GetTripletItem(BehaviorType.TripletQuarter).ActualDenumerator);
                Assert.Equal(0, NoteBehaviorHelper.GetBehaviorIndex(null));
                Assert.Null(TripletHelper.GetTripletItem(BehaviorType.None));
            }
        }

        [Fact]
        public void CopiedEventsKeepTheirSpacing_MoveByRowOrOctave_RollIntoLaterBars_AndReplaceWhatIsThere_RemovedOnesAreReported()
        {
            var track = new Track(TrackType.Drums, 4, 4);
            var section = new Section { Bars = 2 };
            section.Items.Add(new Event(96, 16, 1) { Note = 40 });
            var copied = new List<Event> { new Event(32, 16) { Note = 36, Velocity = 80 }, new Event(96, 16) { Note = 38 } };
            IList<Event> added = null, removed = null;
            section.ItemsAdded += (s, e) => added = e.Events;
            section.ItemsRemoved += (s, e) => removed = e.Events;

            // The arguments are target bar 1, start 96, no octave and note 40. The first copy
            // lands on 96 with note 40, a shift of +4. The second keeps its spacing of 64, so 96 +
            // 64 = 160 rolls into bar 2 at 32 with note 42. The event at bar 1, start 96 is
            // replaced, and bar 2 is added.
            section.CopyEvents(track, copied, 1, 96, null, 40);
            Assert.Equal(new[] { (1, 96, 40, 80), (2, 32, 42, 0) }, section.Items.Select(e => (e.Bar, e.Start, e.Note.Value, e.Velocity)));
            Assert.Equal(2, added.Count);
            Assert.Equal(3, section.Bars);
            // The events in the source list are left unchanged at bar 0, start 32.
            Assert.Equal((0, 32), (copied[0].Bar, copied[0].Start));

            var styles = new Section { Bars = 1 };
            // With octave 5 and no note, the octaves move from 3 and 4 to 5 and 6 while the notes
            // stay. Starts 64 and 80 fit in the one bar, so Bars stays 1.
            styles.CopyEvents(track, new[] { new Event(0, 16) { Octave = 3, Note = 0 }, new Event(16, 16) { Octave = 4, Note = 2 } }, 0, 64, 5, null);
            Assert.Equal(new[] { (64, 5, 0), (80, 6, 2) }, styles.Items.Select(e => (e.Start, e.Octave.Value, e.Note.Value)));
            Assert.Equal(1, styles.Bars);

            var gone = section.Items[0];
            // Removing the event at bar 1 raises ItemsRemoved with exactly that event and leaves
            // only the one with note 42.
            section.RemoveEvents(new[] { gone });
            Assert.Same(gone, Assert.Single(removed));
            Assert.Equal(42, Assert.Single(section.Items).Note);
        }
    }
}
