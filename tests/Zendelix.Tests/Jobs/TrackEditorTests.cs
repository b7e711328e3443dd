using System.IO;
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
        /// <summary>The editors' clipboard lives as long as the app's process.</summary>
        static TrackEditorTests()
        {
            // Without this hook, a selection copied in one test would still be on the clipboard in
            // the next device's app, which breaks checks such as the final ClipboardHasItems in
            // J36.
            Device.ProcessEnded += () =>
            {
                foreach (var mode in new[] { Enums.EditorUIMode.Solo, Enums.EditorUIMode.Drumset, Enums.EditorUIMode.Style })
                    Helpers.ClipboardProvider.Instance.ClearClipboard(mode);
            };
        }

        /// <summary>
        /// The native engine reports the MIDI channel and key of the last note it played through
        /// two out parameters.
        /// </summary>
        [DllImport("zendelixenginesl")]
        static extern void EngineLastNote(out int channel, out int key);

        /// <summary>Starts the app by a link for a user who has seen the welcome page before, signed in when a profile is given.</summary>
        static Device Start(string link, string profile = null)
        {
            var folder = AppDevice.NewDataFolder();
            // A null profile is stored as a JSON null under "profile", which starts the app signed
            // out.
            var prefs = new System.Text.Json.Nodes.JsonObject { ["tutorial.shown"] = "True", ["profile"] = profile };
            Directory.CreateDirectory(Path.Combine(folder, "shared_prefs"));
            File.WriteAllText(Path.Combine(folder, "shared_prefs", "com.zendelix.android_preferences.xml"), prefs.ToJsonString());
            return AppDevice.Start(link, folder);
        }

        /// <summary>A user signed up on the site, and the profile the app keeps after that user logs in.</summary>
        static string SignedUpProfile(string name)
        {
            AppDevice.Call(System.Net.Http.HttpMethod.Post, "/api/v1/auth/signup", "{\"email\":\"" + name + "@example.com\",\"username\":\"" + name + "\",\"password\":\"secret1\"}");
            var login = System.Text.Json.Nodes.JsonNode.Parse(AppDevice.Call(System.Net.Http.HttpMethod.Post, "/api/v1/auth/zendelixuser", "{\"userName\":\"" + name + "\",\"tokenSecret\":\"secret1\"}"));
            // The login reply may spell Id and Token with either casing, so both spellings are
            // tried before the profile is built in the shape the app stores.
            return new System.Text.Json.Nodes.JsonObject { ["Id"] = login["Id"]?.ToString() ?? login["id"]?.ToString(), ["Username"] = name, ["Token"] = login["Token"]?.ToString() ?? login["token"]?.ToString() }.ToJsonString();
        }

        /// <summary>Opens a new track by its link, in edit mode.</summary>
        internal static Device OpenNew(string kind, out TrackEditorBaseActivity editor, string profile = null)
        {
            var device = Start("zendelix://" + kind + "/new", profile);
            // The editor is captured once the link has opened it. Later asserts compare it with
            // device.Current to prove that a dialog or picker has returned to the same activity.
            device.RunUntil(() => device.Current is TrackEditorBaseActivity);
            editor = (TrackEditorBaseActivity)device.Current;
            // New tracks open in view mode; action_edit makes the grid accept taps.
            device.Menu("action_edit");
            return device;
        }

        /// <summary>A tap in the grid at (x, y) of the grid, which starts past the row list and the ruler.</summary>
        internal static void TapGrid(Device device, float x, float y)
        {
            // The offsets place (0, 0) at the grid's top-left corner, so TapGrid(device, 130, 20)
            // touches the container at (330, 88).
            device.Touch("content_container", 200 + x, 68 + y);
        }

        [Fact]
        public void J32_StyleEditor_TapAddsASnappedEvent_ItsDialogEditsAndRemovesIt()
        {
            using (var device = OpenNew("style", out var editor))
            {
                TapGrid(device, 130, 20);
                var e = Assert.Single(editor.Section.Items);
                // The tap is snapped onto the grid, which gives start 32 and duration 16 in bar 0,
                // with the default velocity of 100.
                Assert.Equal((0, 32, 16, 100), (e.Bar, e.Start, e.Duration, e.Velocity));

                // This tap lands on the event just added, so it opens that event's dialog instead
                // of adding a second one; the Assert.Empty after REMOVE confirms that no other
                // event was made.
                TapGrid(device, 140, 90);
                device.Find<SeekBar>("velocity_seeker").Progress = 60;
                device.TapItem("behaviors_spinner", 2);
                Assert.Equal((60, BehaviorType.TripletQuarter), (e.Velocity, e.Behavior));
                var octave = e.Octave;
                // The "-" button lowers the event's octave by one step.
                device.Button("-");
                Assert.Equal(octave - 1, e.Octave);

                device.Button("REMOVE");
                Assert.Empty(editor.Section.Items);

                device.Tap("ems_play_zoom_in");
                Assert.True(editor.GetZoomableContainer().GetEditorZoom() > 1);
                // A touch above the grid at x 100, left of the grid, opens the time signature
                // dialog.
                device.Touch("content_container", 100, 30);
                Assert.IsType<Dialogs.SignatureDialogActivity>(device.Current);
            }
        }

        [Fact]
        public void J33_DrumEditor_PadPlays_CellsAddHitsOnItsRow_DialogEditsAHit_KitPickerAddsAPad()
        {
            using (var device = OpenNew("drumset", out var editor))
            {
                // A touch at x 100 falls in the row list, left of the grid, and plays that row's
                // pad at y 90.
                device.Touch("content_container", 100, 68 + 90);
                EngineLastNote(out var channel, out var key);
                // The row at y 90 plays channel 9, key 38; the grid taps on the same row below add
                // hits with note 38.
                Assert.Equal((9, 38), (channel, key));

                TapGrid(device, 10, 90);
                TapGrid(device, 210, 90);
                // Taps at x 10 and x 210 snap to starts 0 and 64 on the same row.
                Assert.Equal(new[] { (0, 38), (64, 38) }, editor.Section.Items.Select(h => (h.Start, h.Note.Value)));

                // A tap at x 220 falls on the hit at start 64, so its dialog opens and edits
                // Items[1].
                TapGrid(device, 220, 90);
                device.Find<SeekBar>("velocity_seeker").Progress = 90;
                Assert.Equal(90, editor.Section.Items[1].Velocity);
                device.Button("REMOVE");
                Assert.Single(editor.Section.Items);

                // A touch further down the row list opens the drumset picker page instead of
                // playing a pad.
                device.Touch("content_container", 100, 68 + 6 * 60 + 30);
                var picker = (Screens.SelectDrumset)((Xamarin.Forms.Platform.Android.FormsAppCompatActivity)device.Current).CurrentPage;
                picker.WrappedItems.First(i => i.Item.Name.Contains("Cowbell")).IsSelected = true;
                // Back closes the picker and returns to the same editor, which now lists a Cowbell
                // row.
                device.Back();
                Assert.Same(editor, device.Current);
                Assert.Contains("Cowbell", device.Dump());
            }
        }

        /// <summary>The mixer of a new song opened by its link.</summary>
        static Device OpenMixer()
        {
            var device = Start("zendelix://song/new");
            device.RunUntil(() => device.Current is SongEditorActivity);
            device.Tap("mixerButton");
            return device;
        }

        [Fact]
        public void J34_SoloEditor_SettingsLimitNotesAndOctaves_PianoRollOpensAndCloses_ClearEmptiesTheSection()
        {
            using (var device = OpenMixer())
            {
                device.Tap("btnTrackDetailsItem");
                var editor = (DrumsEditorActivity)device.Current;
                Assert.Equal("Instrument", editor.SupportActionBar.GetTabAt(0).Text);
                device.Tap("ems_play_left");
                foreach (var note in new[] { 1, 3, 6, 8, 10 })
                    device.Touch("notes_layout", 177 + note * 63, 47);
                device.Tap("octaveItemToggle");
                device.Menu("action_done");
                var preset = editor.ParentSong.SoloPreset;
                // The notes whose value is false are the ones turned off in the settings: the five
                // touched positions 1, 3, 6, 8 and 10.
                Assert.Equal(new[] { 1, 3, 6, 8, 10 }, preset.Notes.Where(n => !n.Value).Select(n => n.Key).OrderBy(n => n));
                Assert.False(preset.Octaves[7]);
                // The dump of the screen shows the effect of the settings: the "C#" and "C6"
                // labels are gone, while "C5" remains.
                var screen = device.Dump();
                Assert.DoesNotContain("\"C#\"", screen);
                Assert.DoesNotContain("\"C6\"", screen);
                Assert.Contains("\"C5\"", screen);

                device.Menu("action_instrument");
                var piano = editor.SupportFragmentManager.Fragments.OfType<Fragments.PianoRollFragment>().Single();
                // action_instrument shows the piano roll fragment, and action_drumsettings hides
                // it again.
                Assert.True(editor.PianoMode && piano.IsVisible);
                device.Menu("action_drumsettings");
                Assert.False(editor.PianoMode || piano.IsVisible);

                TapGrid(device, 10, 30);
                Assert.NotEmpty(editor.Section.Items);
                // CLEAR empties the section in a single step, however many items it holds.
                device.Button("CLEAR");
                Assert.Empty(editor.Section.Items);
            }
        }

        [Fact]
        public void J35_PlayATrack_AndListenToItsSongFromTheEditor()
        {
            using (var device = OpenNew("style", out var editor))
            {
                var player = Services.Container.Instance.Resolve<Services.Player>();
                TapGrid(device, 10, 20);
                device.Tap("ems_play_play");
                // Playing starts asynchronously, so the test waits for the player's state to
                // change instead of reading it at once.
                Assert.True(device.RunUntil(() => player.State == Services.PlayerState.Playing));
                // The backward button stops playback.
                device.Tap("ems_play_backward");
                Assert.True(device.RunUntil(() => player.State == Services.PlayerState.Stopped));
            }

            using (var device = OpenMixer())
            {
                var mixer = device.Find<ListView>("stylesMixerList");
                // The second row of the styles mixer opens its track in the StylesEditorActivity.
                device.Tap(mixer.GetChildAt(1).FindViewById(Resource.Id.btnTrackDetailsItem));
                var editor = (StylesEditorActivity)device.Current;
                var player = Services.Container.Instance.Resolve<Services.Player>();
                device.Menu("action_listen");
                Assert.True(device.RunUntil(() => player.State == Services.PlayerState.Playing));
                // While the song is playing, the first menu item is dimmed to 0.7 alpha; stopping
                // brings it back to 1.
                Assert.Equal(0.7f, device.Find<Android.Views.ViewGroup>("menu_container").GetChildAt(0).Alpha);
                device.Menu("action_stop");
                Assert.True(device.RunUntil(() => player.State == Services.PlayerState.Stopped));
                Assert.Equal(1f, device.Find<Android.Views.ViewGroup>("menu_container").GetChildAt(0).Alpha);
                device.Back();
                // Back from the track editor returns to the styles mixer dialog that opened it.
                Assert.IsType<Dialogs.StylesMixerDialogActivity>(device.Current);
            }
        }

        /// <summary>A selection drawn in the grid from one point to another.</summary>
        static void SelectInGrid(Device device, float x1, float y1, float x2, float y2) => device.Drag("content_container", 200 + x1, 68 + y1, 200 + x2, 68 + y2);

        [Fact]
        public void J36_Clipboard_CopiesASelection_PastesItWithItsSpacing_DeletesIt()
        {
            using (var device = OpenNew("drumset", out var editor))
            {
                TapGrid(device, 10, 30);
                TapGrid(device, 110, 30);
                // The drag runs from right to left across both hits at x 10 and x 110, so the "2
                // events copied" message counts both.
                SelectInGrid(device, 190, 5, 5, 55);
                device.Menu("chords_list_action_menu_copy");
                Assert.Contains("2 events copied", device.Dump());

                // A tap on an empty cell offers a menu whose item 1 pastes at that spot. The
                // pasted hits keep their spacing of 32 and take the tapped row's note, 38, giving
                // starts 64 and 96.
                TapGrid(device, 210, 90);
                device.TapItem("dialog", 1);
                Assert.Equal(new[] { (0, 36), (32, 36), (64, 38), (96, 38) }, editor.Section.Items.Select(h => (h.Start, h.Note.Value)));

                // This selection covers only the two pasted hits, so deleting them leaves the two
                // copied originals with note 36.
                SelectInGrid(device, 390, 65, 205, 115);
                device.Menu("chords_list_action_menu_delete");
                Assert.Equal(new[] { 36, 36 }, editor.Section.Items.Select(h => h.Note.Value));

                device.Menu("action_copy");
                // After action_copy the drumset clipboard must report no items.
                Assert.False(Helpers.ClipboardProvider.Instance.ClipboardHasItems(Enums.EditorUIMode.Drumset));
            }
        }

        [Fact]
        public void J37_SaveATrack_NameIsChecked_OnlineItIsPostedThenPut_OfflineKeptLocally_PrivateNeedsTheFullVersion()
        {
            var profile = SignedUpProfile("funker");
            using (var device = OpenNew("style", out var editor, profile))
            {
                TapGrid(device, 10, 20);
                device.Button("SAVE");
                device.Type("versionName", "ab");
                device.Menu("action_upload");
                // "ab" is too short, so the app's own name_too_short text is shown and nothing is
                // uploaded.
                Assert.Equal(device.Current.GetString(Resource.String.name_too_short), ((Android.App.AlertDialog)device.TopDialog).Message);
                device.Button("OK");

                device.Type("versionName", "Funk1");
                device.Menu("action_upload");
                // The first upload posts the track and gives it an id, which is then read from the
                // backend without a token.
                Assert.True(device.RunUntil(() => device.Current == editor));
                var id = editor.Track.Id;
                Assert.Contains("\"Funk1\"", AppDevice.Call(System.Net.Http.HttpMethod.Get, "/api/v1/tracks/" + id));
                Assert.Equal("Funk1", editor.Title);

                device.Button("SAVE");
                device.Type("versionName", "Funk2");
                device.Menu("action_upload");
                Assert.True(device.RunUntil(() => device.Current == editor));
                // A second save keeps the same id, so the track is updated in place rather than
                // posted again.
                Assert.Equal(id, editor.Track.Id);
                Assert.Contains("\"Funk2\"", AppDevice.Call(System.Net.Http.HttpMethod.Get, "/api/v1/tracks/" + id));

                device.Button("SAVE");
                device.Tap("versionPrivate");
                device.Menu("action_upload");
                // Asking for a private track without the full version opens the Zendelix Pro offer
                // and leaves the private box unchecked.
                Assert.Equal("Zendelix Pro", device.TopDialog.TitleText);
                Assert.False(device.Find<CompoundButton>("versionPrivate").Checked);
            }

            // The connectivity flag is global to the emulated platform, so the finally block must
            // restore it or later tests would run offline.
            Android.Net.ConnectivityManager.Online = false;
            try
            {
                using (var device = OpenNew("drumset", out var editor, profile))
                {
                    TapGrid(device, 10, 30);
                    device.Button("SAVE");
                    device.Type("versionName", "Beat1");
                    device.Menu("action_upload");
                    Assert.True(device.RunUntil(() => device.Current == editor));
                    // Offline, the track gets no backend id and is kept in local storage, filed as
                    // a drumset and not as a style.
                    Assert.Null(editor.Track.Id);
                    Assert.True(Helpers.LocalStorage.Instance.HasDrumsets);
                    Assert.False(Helpers.LocalStorage.Instance.HasStyles);
                }
            }
            finally
            {
                Android.Net.ConnectivityManager.Online = true;
            }
        }
    }
}
