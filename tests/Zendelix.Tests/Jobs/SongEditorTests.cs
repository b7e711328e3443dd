/*
 * Exercises the song editor on a simulated device: new songs, opening published songs, transport
 * and tempo, chord and lyric editing, the signature dialog, sections, the mixer, the style
 * library, instrument and drum pickers, full screen, and pro-only chord diagrams. Start brings the
 * app to HomeActivity past the welcome page, and NewSong opens an editor through the list's plus
 * button. Songs and tracks are published directly to the backend through AppDevice.Call,
 * serialized with the app's ISerializer and signed with tokens from SignUp. Tests then tap, drag
 * and use menus, and check the Song held by the editor and the Player resolved from the container.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using AndroidHost;
using Zendelix.Activities;
using Zendelix.Sequencer;
using Zendelix.Engine;
using Zendelix.Views;
using Zendelix.Services;
using Xunit;

namespace Zendelix.Tests.Jobs
{
    /// <summary>J14-J24: a song is created, opened, played and edited in the song editor.</summary>
    public class SongEditorTests
    {
        /// <summary>Starts the app and leaves the welcome page for the home list.</summary>
        internal static Device Start()
        {
            // Unlike a start that tolerates any first screen, this requires the welcome page and
            // fails if it does not appear.
            var device = AppDevice.Start();
            Assert.True(device.RunUntil(() => device.Current is ContentPageActivity));
            device.Button("OK");
            Assert.True(device.RunUntil(() => device.Current is HomeActivity));
            return device;
        }

        /// <summary>Opens a new song with the list's +.</summary>
        internal static SongEditorActivity NewSong(Device device)
        {
            device.Tap("fabAdd");
            // The wait's result is not checked; the IsType on the next line fails if the editor
            // never opened.
            device.RunUntil(() => device.Current is SongEditorActivity);
            return Assert.IsType<SongEditorActivity>(device.Current);
        }

        /// <summary>A user signed up on the backend; returns the session token.</summary>
        static string SignUp(string name)
        {
            // Uses the same password as AccountTests.Password, written out here.
            AppDevice.Call(HttpMethod.Post, "/api/v1/auth/signup", "{\"email\":\"" + name + "@example.com\",\"username\":\"" + name + "\",\"password\":\"secret1\"}");
            var profile = AppDevice.Call(HttpMethod.Post, "/api/v1/auth/zendelixuser", "{\"userName\":\"" + name + "\",\"tokenSecret\":\"secret1\"}");
            return (string)JsonNode.Parse(profile)["token"];
        }

        /// <summary>
        /// Eight hex digits of a new GUID keep names from colliding among tests.
        /// </summary>
        static string NewName(string prefix) => prefix + System.Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>Signs the app in as a new user through its own service client.</summary>
        static string SignIn(Device device)
        {
            var name = NewName("me");
            SignUp(name);
            // Logs in through the app's service client rather than the login popup, then waits on
            // the device loop until the task completes.
            var signIn = Container.Instance.Resolve<ServiceClient>().Authenticate(name, "secret1");
            Assert.True(device.RunUntil(() => signIn.IsCompleted));
            return signIn.Result.Token;
        }

        /// <summary>A published song of one C major bar, by the token's user (a new user without one); returns its id.</summary>
        static string PublishSong(string name, string token = null)
        {
            var song = new Song(name);
            song.Main.Sections[0].AddEvent(new Event(0, 128) { Chord = Container.Instance.Resolve<ChordService>().Major.ToEventChord(Semitone.C) });
            var json = Container.Instance.Resolve<ISerializer>().ToString(song);
            // Without a token the song is published by a newly signed-up user, so it belongs to
            // someone other than the app's user.
            return (string)JsonNode.Parse(AppDevice.Call(HttpMethod.Post, "/api/v1/songs", json, token ?? SignUp(NewName("u"))))["id"];
        }

        /// <summary>The card of the list that shows that name, once it is there.</summary>
        static View Card(Device device, string name)
        {
            var list = device.Find<RecyclerView>("listView");
            // Waits until a card shows the name, and fails with the device's view dump when none
            // does.
            Assert.True(device.RunUntil(() => list.Holders.Any(h => Texts(h.ItemView).Contains(name))), device.Dump());
            return list.Holders.First(h => Texts(h.ItemView).Contains(name)).ItemView;
        }

        /// <summary>
        /// Taps the card's info area, which opens the song.
        /// </summary>
        static void TapCard(Device device, string name) => device.Tap(Card(device, name).FindViewById(Resource.Id.ItemInfoContainer));

        /// <summary>
        /// Yields the view and then each child's subtree, depth first; internal so other tests can
        /// reuse it.
        /// </summary>
        internal static IEnumerable<View> All(View view) => new[] { view }.Concat(view is ViewGroup g ? Enumerable.Range(0, g.ChildCount).SelectMany(i => All(g.GetChildAt(i))) : Enumerable.Empty<View>());

        /// <summary>
        /// Collects only leaf views: each TextView leaf gives its text, any other leaf gives null,
        /// and groups add nothing of their own.
        /// </summary>
        static IEnumerable<string> Texts(View view) => view is ViewGroup g
            ? Enumerable.Range(0, g.ChildCount).SelectMany(i => Texts(g.GetChildAt(i))) : new[] { (view as TextView)?.Text };

        [Fact]
        public void J14_PlusOpensANewSongWithScaleChordsAndAccompaniment_BackAsks()
        {
            using (var device = Start())
            {
                var editor = NewSong(device);
                Assert.Equal("New song", editor.Title);
                var song = editor.Song;
                // A new song has four scale chords in its first section, each set relative to the
                // key, and a default and a drum track in that order.
                var chords = song.Main.Sections[0].Items.Select(e => e.Chord).ToList();
                Assert.Equal(4, chords.Count);
                Assert.All(chords, c => Assert.NotNull(c.Relative));
                Assert.Equal(new[] { TrackType.Default, TrackType.Drumset }, song.Accompaniment.Select(t => t.Type));
                Assert.Equal("SAVE", device.Find<Button>("centerButton").Text);

                // Back from an unsaved new song asks before leaving; Yes returns to the home list.
                device.Back();
                Assert.Equal("Leave without saving?", ((AlertDialog)device.TopDialog).Message);
                device.Button("Yes");
                Assert.IsType<HomeActivity>(device.Current);
            }
        }

        [Fact]
        public void J15_ASongFromTheListOpensWithItsTabs_RemixForOthers_ViewCounted()
        {
            using (var device = Start())
            {
                var name = NewName("Tune ");
                var id = PublishSong(name);
                var mine = NewName("Mine ");
                // This song is published with the app user's token, so the app treats it as the
                // user's own.
                PublishSong(mine, SignIn(device));
                // Pull-to-refresh reloads the list so both newly published songs appear.
                device.Find<Android.Support.V4.Widget.SwipeRefreshLayout>("swipe_layout").Pull();
                TapCard(device, name);
                Assert.True(device.RunUntil(() => device.Current is SongEditorActivity), device.Dump());
                var editor = Assert.IsType<SongEditorActivity>(device.Current);

                Assert.Equal(name, editor.Title);
                // Another user's song opens with the Edit and Info tabs, an EDIT button and no
                // remove action, and opening it counts one view on the backend.
                Assert.Equal(new[] { "Edit", "Info (0)" }, Enumerable.Range(0, editor.SupportActionBar.TabCount).Select(i => editor.SupportActionBar.GetTabAt(i).Text));
                Assert.Equal("EDIT", device.Find<Button>("centerButton").Text);
                Assert.Equal(1, (int)JsonNode.Parse(AppDevice.Call(HttpMethod.Get, "/api/v1/songs/" + id))["views"]);
                Assert.DoesNotContain(device.Dump().Split('\n'), l => l.Contains("action_song_remove"));

                device.Back();
                // The user's own song offers SAVE and the remove action instead.
                TapCard(device, mine);
                Assert.True(device.RunUntil(() => device.Current is SongEditorActivity), device.Dump());
                Assert.Equal("SAVE", device.Find<Button>("centerButton").Text);
                Assert.Contains(device.Dump().Split('\n'), l => l.Contains("action_song_remove"));
            }
        }

        [Fact]
        public void J16_TransportDrivesPlayerAndCursor_TempoSlider_NothingToPlayIsRefused()
        {
            using (var device = Start())
            {
                var editor = NewSong(device);
                var player = Container.Instance.Resolve<Player>();
                var cursor = ((CEditorContainer)editor.GetZoomableContainer()).PlayingPosition;

                // Dragging to 1000 sets the player tempo to twice the song's main tempo, as
                // asserted.
                device.Find<SeekBar>("ems_slider").DragTo(1000);
                Assert.Equal(2 * editor.Song.Main.Tempo, editor.Song.PlayerSettings.Tempo);

                Assert.True(player.IsLoop);
                device.Tap("ems_play_play");
                // With looping on, the cursor reaches bar 3, wraps to 0 and moves on to 1, so
                // playback ran through the end and started over.
                Assert.True(device.RunUntil(() => cursor.CurrBar == 3), device.Dump());
                Assert.True(device.RunUntil(() => cursor.CurrBar == 0));
                Assert.True(device.RunUntil(() => cursor.CurrBar == 1));
                Assert.Equal(PlayerState.Playing, player.State);

                device.Tap("ems_play_play");
                Assert.Equal(PlayerState.Paused, player.State);
                // Paused for 1.5 seconds, the cursor must still be on bar 1.
                device.Wait(1500);
                Assert.Equal(1, cursor.CurrBar);
                // Backward stops the player and returns the cursor to bar 0.
                device.Tap("ems_play_backward");
                Assert.True(device.RunUntil(() => player.State == PlayerState.Stopped));
                Assert.Equal(0, cursor.CurrBar);

                // With repeat turned off, one play runs to the end and stops by itself, and only
                // two state changes are seen.
                device.Tap("ems_play_repeat");
                Assert.False(player.IsLoop);
                var states = new List<PlayerState>();
                player.StateChanged += (o, e) => states.Add(player.State);
                device.Tap("ems_play_play");
                Assert.True(device.RunUntil(() => player.State == PlayerState.Stopped));
                Assert.Equal(new[] { PlayerState.Playing, PlayerState.Stopped }, states);

                // With no accompaniment there is nothing to play, so the tap leaves the player
                // stopped.
                editor.Song.Accompaniment.Clear();
                device.Tap("ems_play_play");
                Assert.Equal(PlayerState.Stopped, player.State);
            }
        }

        [Fact]
        public void J17_ChordAndLyricWrittenIntoTheSong_CopyPasteDelete()
        {
            using (var device = Start())
            {
                var editor = NewSong(device);
                var items = editor.Song.Main.Sections[0].Items;
                var container = (CEditorContainer)editor.GetZoomableContainer();
                device.Menu("action_mode_edit");
                var engine = container.PlatformEditorEngine;
                var first = engine.FindItemViewByEvent(items[0]);
                // Touching the middle of the first chord's frame selects it in the toolbox.
                device.Touch(container.NativeView, first.Frame.MidX(), first.Frame.MidY());
                Assert.Same(first, container.Toolbox.CEditorEvent);

                device.Button("Chords");
                device.Button("C");
                // If the toolbox carries an accidental, its button is tapped so the root is plain
                // C before the chord is built.
                if (container.Toolbox.Root.Accidental != null) device.Button(container.Toolbox.Root.Accidental == AccidentalType.Flat ? "b" : "#");
                // Taps the shown chord button that is currently selected.
                device.Tap(All(editor.Window.DecorView).OfType<Renderers.Renderer>().Single(r => r.IsShown && r.Element is EditorToolbox.ChordButton b && b.Selected));
                device.Button("m");
                device.Button("m7");
                var lyric = All(editor.Window.DecorView).OfType<EditText>().First(e => e.IsShown);
                lyric.RequestFocus();
                lyric.Text = "hello";
                // Tapping the built chord writes Cm7 and the lyric into the first item and moves
                // the selection on to the second.
                device.Button("Cm7");
                Assert.Equal("Cm7", first.Title + first.SuperScript);
                Assert.Equal("hello", items[0].Text);
                Assert.Same(items[1], container.Toolbox.CEditorEvent.Event);

                var second = engine.FindItemViewByEvent(items[1]);
                // Dragging from the first item to the second selects both for copying.
                device.Drag("editorContainerScroller", first.Frame.MidX(), first.Frame.MidY(), second.Frame.MidX(), second.Frame.MidY());
                device.Menu("copyChords");
                var last = engine.FindItemViewByEvent(items[3]);
                device.Drag("editorContainerScroller", last.Frame.MidX(), last.Frame.MidY(), last.Frame.MidX(), last.Frame.MidY());
                // Pasting the pair at the last item puts copies on bars 3 and 4: the original bars
                // 0 to 3 become 0 to 4, and bar 3 now carries the copied lyric "hello".
                device.Menu("pasteChords");
                Assert.Equal(new[] { 0, 1, 2, 3, 4 }, items.Select(e => e.Bar).OrderBy(b => b));
                Assert.Equal("hello", items.Single(e => e.Bar == 3).Text);

                // Selecting bars 0 and 1 again and deleting them leaves bars 2, 3 and 4.
                device.Drag("editorContainerScroller", first.Frame.MidX(), first.Frame.MidY(), second.Frame.MidX(), second.Frame.MidY());
                device.Menu("deleteChords");
                Assert.Equal(new[] { 2, 3, 4 }, items.Select(e => e.Bar).OrderBy(b => b));
            }
        }

        [Fact]
        public void J18_SignatureDialogWritesMeterTempoKeyAndLyrics_ScaleChordsFollowTheKey()
        {
            using (var device = Start())
            {
                var editor = NewSong(device);
                var song = editor.Song;
                var container = (CEditorContainer)editor.GetZoomableContainer();
                device.Menu("action_mode_edit");
                // The lyrics input is visible before the dialog; after lyrics are switched off its
                // height is 0.
                Assert.True(container.Toolbox.LyricsInput.NativeView.Height > 0);
                device.Tap(All(container.Toolbox.ToolboxSettingsButton.NativeView).OfType<ImageButton>().Single());
                Assert.IsType<Dialogs.SignatureDialogActivity>(device.Current);

                // The second meter entry gives 3/4, and ten taps of "-" leave the tempo at the 110
                // asserted below.
                device.TapItem("signature_spinner", 1);
                for (var i = 0; i < 10; i++) device.Button("-");
                device.TapItem("root_spinner", System.Array.FindIndex(Semitone.Values, t => t.NameShort == "D"));
                device.TapItem("scale_spinner", System.Array.FindIndex(Container.Instance.Resolve<ScaleService>().CommonScales, c => c.Name == "Dorian"));
                device.Tap("lyrics_switch");
                device.Menu("action_signature");

                Assert.Same(editor, device.Current);
                Assert.Equal((3, 4, 110), (song.Main.Numerator, song.Main.Denumerator, song.Main.Tempo.Value));
                Assert.Equal(("D", "Dorian"), (song.KeyTone.NameShort, Container.Instance.Resolve<ScaleService>().FindById(song.KeyTypeId.Value).Name));
                Assert.False(song.HasLyrics);
                var first = container.PlatformEditorEngine.FindItemViewByEvent(song.Main.Sections[0].Items[0]);
                device.Touch(container.NativeView, first.Frame.MidX(), first.Frame.MidY());
                var labels = All(editor.Window.DecorView).OfType<TextView>().Where(v => v.IsShown).Select(v => v.Text).ToList();
                // With D Dorian as the key, the toolbox offers that scale's seven chords.
                Assert.All(new[] { "Dm", "Em", "F", "G", "Am", "B°", "C" }, c => Assert.Contains(c, labels));
                Assert.Equal(0, container.Toolbox.LyricsInput.NativeView.Height);
            }
        }

        [Fact]
        public void J19_SectionsAddedSizedReorderedAndDeleted_TheEditorShowsTheNewOrder()
        {
            using (var device = Start())
            {
                var editor = NewSong(device);
                var sections = editor.Song.Main.Sections;
                device.Tap("sectionButton");
                Assert.IsType<SectionsEditorActivity>(device.Current);

                device.Menu("menu_add");
                // Picks Outro by its position among the dialog's items.
                device.TapItem("dialog", System.Array.IndexOf(((AlertDialog)device.TopDialog).Items, "Outro"));
                var list = device.Find<ListView>("base_list");
                // Two "+" taps on the new Outro row (row 1) give it the 3 bars asserted below.
                for (var i = 0; i < 2; i++) device.Tap(All(list.GetChildAt(1)).OfType<Button>().Single(b => b.Text == "+"));
                // Dropping row 1 on row 0 moves Outro first.
                device.Drop("base_list", 1, 0);
                Assert.Equal(new[] { "Outro", "Default" }, All(list).Where(v => v.Id == Resource.Id.name).Select(v => ((TextView)v).Text));
                device.Back();

                // The editor's track view must follow the new order and sizes once the sections
                // screen is closed.
                var shown = ((CEditorContainer)editor.GetZoomableContainer()).PlatformEditorEngine.TrackView.TrackSections;
                Assert.Equal(new[] { (SectionType.Outro, 3), (SectionType.Default, 4) }, shown.Select(v => (v.Section.Type, v.SectionBars.Count)));

                device.Tap("sectionButton");
                // Deletes the first row, the Outro, leaving only the default section in the song
                // and in the editor.
                device.LongPressItem("base_list", 0);
                device.Menu("menu_item_delete");
                device.Back();
                Assert.Equal(SectionType.Default, sections.Single().Type);
                Assert.Single(((CEditorContainer)editor.GetZoomableContainer()).PlatformEditorEngine.TrackView.TrackSections);
            }
        }

        [Fact]
        public void J20_MixerVolumeSoloMuteRemoveRename_RowActionsByTrackType_AddNewOpensItsEditor()
        {
            using (var device = Start())
            {
                var editor = NewSong(device);
                var song = editor.Song;
                var (style, drums) = (song.Accompaniment[0], song.Accompaniment[1]);
                device.Tap("mixerButton");
                var list = device.Find<ListView>("stylesMixerList");
                // Row fetches a view inside a visible list row by position. Row 1 is the style
                // track and row 2 the drum track, as the checks on style and drums show.
                View Row(int n, int id) => list.GetChildAt(n).FindViewById(id);

                ((SeekBar)Row(2, Resource.Id.volume)).DragTo(64);
                device.Tap(Row(1, Resource.Id.stkSolo));
                device.Tap(Row(2, Resource.Id.stkMute));
                // Volume 64 on the 0 to 127 slider is stored as 64/127, compared to three
                // decimals.
                Assert.Equal(64 / 127f, drums.Volume, 3);
                Assert.Same(style, song.PlayerSettings.Solo);
                Assert.Equal(new[] { drums }, song.PlayerSettings.Muted);

                // Actions opens the row's action mode, collects the ids of its visible items and
                // closes it with Back.
                int[] Actions(int row)
                {
                    device.LongPressItem("stylesMixerList", row);
                    var menu = ((Android.Support.V7.App.AppCompatActivity)device.Current).CurrentActionMode.Menu;
                    var shown = Enumerable.Range(0, menu.Size()).Select(menu.GetItem).Where(i => i.IsVisible).Select(i => i.ItemId).ToArray();
                    device.Back();
                    return shown;
                }
                Assert.Equal(new[] { Resource.Id.styleNameItem, Resource.Id.styleChangeItem }, Actions(0));
                Assert.Equal(new[] { Resource.Id.styleNameItem, Resource.Id.styleRemoveItem, Resource.Id.styleExchangeItem, Resource.Id.styleChangeItem }, Actions(1));
                Assert.Equal(new[] { Resource.Id.styleNameItem, Resource.Id.styleRemoveItem, Resource.Id.styleExchangeItem }, Actions(2));
                var instrument = style.Instrument;
                // The change item opens the instrument picker; backing out of it returns to the
                // mixer with the instrument unchanged.
                device.LongPressItem("stylesMixerList", 1);
                device.Menu("styleChangeItem");
                device.Back();
                Assert.IsType<Dialogs.StylesMixerDialogActivity>(device.Current);
                Assert.Equal(instrument, style.Instrument);

                device.LongPressItem("stylesMixerList", 2);
                device.Menu("styleNameItem");
                device.Type("styleName", "Beat");
                device.Button("OK");
                Assert.Equal("Beat", drums.Name);
                Assert.Equal("Beat", ((TextView)Row(2, Resource.Id.txtTrackName)).Text);

                device.LongPressItem("stylesMixerList", 1);
                device.Menu("styleRemoveItem");
                // Removing the style row leaves only the drum track.
                Assert.Equal(new[] { drums }, song.Accompaniment);
                device.Back();
                device.Tap("ems_play_play");
                Assert.True(device.RunUntil(() => Container.Instance.Resolve<Player>().State == PlayerState.Playing));
                // Reads the MIDI file the player wrote to the cache folder; NAudio numbers
                // channels from 1, so 1 is subtracted before comparing with the track's channel.
                var played = new NAudio.Midi.MidiFile(System.IO.Path.Combine(editor.CacheDir.AbsolutePath, "temp.mid"), false).Events;
                Assert.DoesNotContain(played.SelectMany(t => t).OfType<NAudio.Midi.NoteOnEvent>(), n => n.Channel - 1 == style.Channel);
                device.Tap("ems_play_backward");

                device.Tap("mixerButton");
                device.Tap("addNewButton");
                // Dialog item 1 adds a new style track and opens its editor.
                device.TapItem("dialog", 1);
                var styleEditor = Assert.IsType<StylesEditorActivity>(device.Current);
                Assert.Equal(TrackType.Style, styleEditor.Track.Type);
                // Ordering by t != drums puts drums first, so the accompaniment must be exactly
                // drums and the new track.
                Assert.Equal(new[] { drums, styleEditor.Track }, song.Accompaniment.OrderBy(t => t != drums));

                // Channel 9, counted from zero, is the General MIDI percussion channel; adding
                // eight more style tracks must never give one of them that channel.
                for (int i = 0; i < 8; i++)
                    song.AddOrReplaceAccompaniment(new Track(TrackType.Style, 4, 4));
                Assert.DoesNotContain(song.Accompaniment, t => t.Type != TrackType.Drumset && t.Channel == 9);
            }
        }

        [Fact]
        public void J21_ALibraryStylePreviewedWithTheSongThenAddedAndReplacingARow()
        {
            using (var device = Start())
            {
                var editor = NewSong(device);
                var song = editor.Song;
                // These changes must carry into the preview, which plays the song with the library
                // style added.
                song.Main.Numerator = 3;
                song.Solo.Volume = 0.5f;
                var name = NewName("Groove ");
                var style = new Track(TrackType.Style, 4, 4) { Name = name, Tempo = 100 };
                style.Sections.Add(new Section { Bars = 1 });
                style.Sections[0].AddEvent(new Event(0, 128) { Note = 0, Octave = 4, Velocity = 90 });
                // Publishes the style as another user so it appears in the library.
                AppDevice.Call(HttpMethod.Post, "/api/v1/tracks", Container.Instance.Resolve<ISerializer>().ToString(style), SignUp(NewName("u")));

                device.Tap("mixerButton");
                device.Tap("addExistingButton");
                Assert.IsType<Dialogs.TrackSelectorDialogActivity>(device.Current);
                var player = Container.Instance.Resolve<Player>();
                // The preview plays a song that has the style with the editor's meter and solo
                // volume, while the editor's own song stays without it.
                device.Tap(Card(device, name).FindViewById(Resource.Id.PlayPreview));
                Assert.True(device.RunUntil(() => player.State == PlayerState.Playing));
                Assert.Contains(player.Song.Accompaniment, t => t.Name == name);
                Assert.Equal(3, player.Song.Main.Numerator);
                Assert.Equal(0.5f, player.Song.Solo.Volume, 0.01f);
                Assert.DoesNotContain(song.Accompaniment, t => t.Name == name);

                // Select adds the style to the song with its one event, and the mixer lists it.
                device.Tap(Card(device, name).FindViewById(Resource.Id.Select));
                Assert.IsType<Dialogs.StylesMixerDialogActivity>(device.Current);
                Assert.Contains(song.Accompaniment, t => t.Name == name && t.Sections[0].Items.Count == 1);
                Assert.Contains(name, Texts(device.Find("stylesMixerList")));

                var count = song.Accompaniment.Count;
                // Exchange on row 1 replaces the first accompaniment track, so the count stays the
                // same and the new style sits at index 0.
                device.LongPressItem("stylesMixerList", 1);
                device.Menu("styleExchangeItem");
                device.Tap(Card(device, name).FindViewById(Resource.Id.Select));
                Assert.Equal(count, song.Accompaniment.Count);
                Assert.Equal(name, song.Accompaniment[0].Name);
            }
        }

        [Fact]
        public void J22_AnInstrumentSearchedAndPicked_ADrumKitChosen()
        {
            using (var device = Start())
            {
                var editor = NewSong(device);
                var style = editor.Song.Accompaniment[0];
                device.Tap("mixerButton");
                device.LongPressItem("stylesMixerList", 1);
                device.Menu("styleChangeItem");
                Assert.IsType<SelectInstrumentActivity>(device.Current);

                device.Type("forms", "viol");
                // After filtering for "viol", item 1 is the instrument that the assert expects to
                // be the violin.
                device.TapItem("forms", 1);
                Assert.IsType<Dialogs.StylesMixerDialogActivity>(device.Current);
                Assert.Equal("Violin", Container.Instance.Resolve<InstrumentsService>().Instruments[style.Instrument]);
                Assert.Contains("Violin", Texts(device.Find("stylesMixerList")));

                var list = device.Find<ListView>("stylesMixerList");
                // The details button of row 2, the drum track, leads through "Add..." to the drum
                // kit picker.
                device.Tap(list.GetChildAt(2).FindViewById(Resource.Id.btnTrackDetailsItem));
                device.Button("Add...");
                Assert.IsType<SelectDrumsetActivity>(device.Current);
                device.Type("forms", "cowbell");
                device.TapItem("forms", 0);
                // The picked cowbell is added to the user's drum kit as key 56, and the drum
                // editor then shows it.
                Assert.Contains(56, Container.Instance.Resolve<InstrumentsService>().UserSelectedDrumskit);
                device.Back();
                var drums = Assert.IsType<DrumsEditorActivity>(device.Current);
                Assert.Contains("Cowbell", Texts(drums.Window.DecorView));
            }
        }

        [Fact]
        public void J23_DoubleTapTogglesFullScreen_TheHintShowsOnTheFirstFiveOnly()
        {
            using (var device = Start())
            {
                var editor = NewSong(device);
                var view = ((CEditorContainer)editor.GetZoomableContainer()).NativeView;
                // Clears the shared toast record so only this test's toasts are counted.
                lock (Toast.Shown) Toast.Shown.Clear();
                // Two touches at one point form a double tap. Odd passes hide the action bar and
                // menu, even passes show them. The twelve passes enter full screen six times but
                // show the hint only five times.
                for (var i = 1; i <= 12; i++)
                {
                    device.Touch(view, 50, 50);
                    device.Touch(view, 50, 50);
                    device.Settle();
                    Assert.Equal(i % 2 == 0, editor.SupportActionBar.IsShowing);
                    Assert.Equal(i % 2 == 0, editor.FindViewById(Resource.Id.menuContainer).IsShown);
                }
                lock (Toast.Shown) Assert.Equal(Enumerable.Repeat("Double tap to exit full screen", 5), Toast.Shown);
            }
        }

        [Fact]
        public void J24_ChordDiagramsForAFreeUser_TheFullVersionDialogAndNothingToggles()
        {
            using (var device = Start())
            {
                var editor = NewSong(device);
                // A newly signed-up user, who has no pro access.
                SignIn(device);
                foreach (var item in new[] { "action_song_edit_guitar", "action_song_edit_piano" })
                {
                    device.Menu(item);
                    var dialog = (AlertDialog)device.TopDialog;
                    Assert.Equal("Zendelix Pro", dialog.TitleText);
                    Assert.Contains("See options", dialog.ButtonTexts, System.StringComparer.OrdinalIgnoreCase);
                    device.Button("Cancel");
                    // Cancelling leaves chord diagrams off, the action bar shown and the menu item
                    // still visible.
                    Assert.Equal(ChordsMode.None, Container.Instance.Resolve<Settings>().ChordsMode);
                    Assert.True(editor.SupportActionBar.IsShowing);
                    Assert.True(editor.OptionsMenu.FindItem(Resource.Id.action_song_edit_guitar).IsVisible);
                }
            }
        }

    }
}
