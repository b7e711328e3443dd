using System.Linq;
using System.Runtime.InteropServices;
using Android.Widget;
using AndroidHost;
using Zendelix.Activities;
using Zendelix.Sequencer;
using Xunit;

namespace Zendelix.Tests.Jobs
{
    /// <summary>J32-J37: the style, drum and solo editors, playing, the clipboard and saving a track.</summary>
    public class TrackEditorTests
    {
        [DllImport("zendelixenginesl")]
        static extern void EngineLastNote(out int channel, out int key);

        /// <summary>Opens a new track by its link, past the first start's welcome page, in edit mode.</summary>
        static Device OpenNew(string kind, out TrackEditorBaseActivity editor)
        {
            var device = AppDevice.Start("zendelix://" + kind + "/new");
            device.Button("OK");
            editor = (TrackEditorBaseActivity)device.Current;
            device.Menu("action_edit");
            return device;
        }

        /// <summary>A tap in the grid at (x, y) of the grid, which starts past the row list and the ruler.</summary>
        static void TapGrid(Device device, TrackEditorBaseActivity editor, float x, float y)
        {
            device.Touch("content_container", 200 + x, 68 + y);
        }

        [Fact]
        public void J32_StyleEditor_TapAddsASnappedEvent_ItsDialogEditsAndRemovesIt()
        {
            using (var device = OpenNew("style", out var editor))
            {
                TapGrid(device, editor, 130, 20);
                var e = Assert.Single(editor.Section.Items);
                Assert.Equal((0, 32, 16, 100), (e.Bar, e.Start, e.Duration, e.Velocity));

                TapGrid(device, editor, 140, 90);
                device.Wait(400);
                device.Find<SeekBar>("velocity_seeker").Progress = 60;
                device.TapItem("behaviors_spinner", 2);
                Assert.Equal((60, BehaviorType.TripletQuarter), (e.Velocity, e.Behavior));

                device.Button("REMOVE");
                Assert.Empty(editor.Section.Items);

                device.Tap("ems_play_zoom_in");
                Assert.True(editor.GetZoomableContainer().GetEditorZoom() > 1);
                device.Touch("content_container", 100, 30);
                Assert.IsType<Dialogs.SignatureDialogActivity>(device.Current);
            }
        }
    
        [Fact]
        public void J33_DrumEditor_PadPlays_CellsAddHitsOnItsRow_DialogEditsAHit_KitPickerAddsAPad()
        {
            using (var device = OpenNew("drumset", out var editor))
            {
                device.Touch("content_container", 100, 68 + 90);
                EngineLastNote(out var channel, out var key);
                Assert.Equal((9, 38), (channel, key));

                TapGrid(device, editor, 10, 90);
                TapGrid(device, editor, 210, 90);
                Assert.Equal(new[] { (0, 38), (64, 38) }, editor.Section.Items.Select(h => (h.Start, h.Note.Value)));

                TapGrid(device, editor, 220, 90);
                device.Wait(400);
                device.Find<SeekBar>("velocity_seeker").Progress = 90;
                Assert.Equal(90, editor.Section.Items[1].Velocity);
                device.Button("REMOVE");
                Assert.Single(editor.Section.Items);

                device.Touch("content_container", 100, 68 + 6 * 60 + 30);
                var picker = (Screens.SelectDrumset)((Xamarin.Forms.Platform.Android.FormsAppCompatActivity)device.Current).CurrentPage;
                picker.WrappedItems.First(i => i.Item.Name.Contains("Cowbell")).IsSelected = true;
                device.Back();
                Assert.Same(editor, device.Current);
                Assert.Contains("Cowbell", device.Dump());
            }
        }
    }
}
