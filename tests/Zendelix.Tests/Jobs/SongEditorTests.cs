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
        static Device Start()
        {
            var device = AppDevice.Start();
            Assert.True(device.RunUntil(() => device.Current is ContentPageActivity));
            device.Button("OK");
            Assert.True(device.RunUntil(() => device.Current is HomeActivity));
            return device;
        }

        /// <summary>Opens a new song with the list's +.</summary>
        static SongEditorActivity NewSong(Device device)
        {
            device.Tap("fabAdd");
            device.RunUntil(() => device.Current is SongEditorActivity);
            return Assert.IsType<SongEditorActivity>(device.Current);
        }

        /// <summary>A user signed up on the backend; returns the session token.</summary>
        static string SignUp(string name)
        {
            AppDevice.Call(HttpMethod.Post, "/api/v1/auth/signup", "{\"email\":\"" + name + "@example.com\",\"username\":\"" + name + "\",\"password\":\"secret1\"}");
            var profile = AppDevice.Call(HttpMethod.Post, "/api/v1/auth/zendelixuser", "{\"userName\":\"" + name + "\",\"tokenSecret\":\"secret1\"}");
            return (string)JsonNode.Parse(profile)["token"];
        }

        static string NewName(string prefix) => prefix + System.Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>Signs the app in as a new user through its own service client.</summary>
        static string SignIn(Device device)
        {
            var name = NewName("me");
            SignUp(name);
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
            return (string)JsonNode.Parse(AppDevice.Call(HttpMethod.Post, "/api/v1/songs", json, token ?? SignUp(NewName("u"))))["id"];
        }

        /// <summary>Taps the card of the list that shows that name.</summary>
        static void TapCard(Device device, string name)
        {
            var list = device.Find<RecyclerView>("listView");
            Assert.True(device.RunUntil(() => list.Holders.Any(h => Texts(h.ItemView).Contains(name))), device.Dump());
            device.Tap(list.Holders.First(h => Texts(h.ItemView).Contains(name)).ItemView.FindViewById(Resource.Id.ItemInfoContainer));
        }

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
                var chords = song.Main.Sections[0].Items.Select(e => e.Chord).ToList();
                Assert.Equal(4, chords.Count);
                Assert.All(chords, c => Assert.NotNull(c.Relative));
                Assert.Equal(new[] { TrackType.Default, TrackType.Drumset }, song.Accompaniment.Select(t => t.Type));
                Assert.Equal("SAVE", device.Find<Button>("centerButton").Text);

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
                PublishSong(mine, SignIn(device));
                device.Find<Android.Support.V4.Widget.SwipeRefreshLayout>("swipe_layout").Pull();
                TapCard(device, name);
                Assert.True(device.RunUntil(() => device.Current is SongEditorActivity), device.Dump());
                var editor = Assert.IsType<SongEditorActivity>(device.Current);

                Assert.Equal(name, editor.Title);
                Assert.Equal(new[] { "Edit", "Info (0)" }, Enumerable.Range(0, editor.SupportActionBar.TabCount).Select(i => editor.SupportActionBar.GetTabAt(i).Text));
                Assert.Equal("EDIT", device.Find<Button>("centerButton").Text);
                Assert.Equal(1, (int)JsonNode.Parse(AppDevice.Call(HttpMethod.Get, "/api/v1/songs/" + id))["views"]);
                Assert.DoesNotContain(device.Dump().Split('\n'), l => l.Contains("action_song_remove"));

                device.Back();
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

                device.Find<SeekBar>("ems_slider").DragTo(1000);
                Assert.Equal(2 * editor.Song.Main.Tempo, editor.Song.PlayerSettings.Tempo);

                Assert.True(player.IsLoop);
                device.Tap("ems_play_play");
                Assert.True(device.RunUntil(() => cursor.CurrBar == 3), device.Dump());
                Assert.True(device.RunUntil(() => cursor.CurrBar == 0));
                Assert.True(device.RunUntil(() => cursor.CurrBar == 1));
                Assert.Equal(PlayerState.Playing, player.State);

                device.Tap("ems_play_play");
                Assert.Equal(PlayerState.Paused, player.State);
                device.Wait(1500);
                Assert.Equal(1, cursor.CurrBar);
                device.Tap("ems_play_backward");
                Assert.True(device.RunUntil(() => player.State == PlayerState.Stopped));
                Assert.Equal(0, cursor.CurrBar);

                device.Tap("ems_play_repeat");
                Assert.False(player.IsLoop);
                var states = new List<PlayerState>();
                player.StateChanged += (o, e) => states.Add(player.State);
                device.Tap("ems_play_play");
                Assert.True(device.RunUntil(() => player.State == PlayerState.Stopped));
                Assert.Equal(new[] { PlayerState.Playing, PlayerState.Stopped }, states);

                editor.Song.Accompaniment.Clear();
                device.Tap("ems_play_play");
                Assert.Equal(PlayerState.Stopped, player.State);
            }
        }
    }
}
