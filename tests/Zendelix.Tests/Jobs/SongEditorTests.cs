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

        /// <summary>Another user's published song of one C major bar, made while the app runs; returns its id.</summary>
        static string PublishSong(string name)
        {
            var song = new Song(name);
            song.Main.Sections[0].AddEvent(new Event(0, 128) { Chord = Container.Instance.Resolve<ChordService>().Major.ToEventChord(Semitone.C) });
            var json = Container.Instance.Resolve<ISerializer>().ToString(song);
            return (string)JsonNode.Parse(AppDevice.Call(HttpMethod.Post, "/api/v1/songs", json, SignUp("u" + System.Guid.NewGuid().ToString("N").Substring(0, 8))))["id"];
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
                var name = "Tune " + System.Guid.NewGuid().ToString("N").Substring(0, 6);
                var id = PublishSong(name);
                device.Find<Android.Support.V4.Widget.SwipeRefreshLayout>("swipe_layout").Pull();
                TapCard(device, name);
                Assert.True(device.RunUntil(() => device.Current is SongEditorActivity), device.Dump());
                var editor = Assert.IsType<SongEditorActivity>(device.Current);

                Assert.Equal(name, editor.Title);
                Assert.Equal(new[] { "Edit", "Info (0)" }, Enumerable.Range(0, editor.SupportActionBar.TabCount).Select(i => editor.SupportActionBar.GetTabAt(i).Text));
                Assert.Equal("EDIT", device.Find<Button>("centerButton").Text);
                Assert.Equal(1, (int)JsonNode.Parse(AppDevice.Call(HttpMethod.Get, "/api/v1/songs/" + id))["views"]);
            }
        }
    }
}
