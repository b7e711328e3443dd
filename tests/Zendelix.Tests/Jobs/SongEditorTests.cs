using System.Linq;
using Android.App;
using AndroidHost;
using Zendelix.Activities;
using Zendelix.Sequencer;
using Zendelix.Services;
using Xunit;

namespace Zendelix.Tests.Jobs
{
    /// <summary>J14-J24: a song is created, opened, played and edited in the song editor.</summary>
    public class SongEditorTests
    {
        /// <summary>Starts the app past the welcome page and opens a new song with the list's +.</summary>
        static SongEditorActivity NewSong(Device device)
        {
            Assert.True(device.RunUntil(() => device.Current is ContentPageActivity));
            device.Button("OK");
            device.Tap("fabAdd");
            device.RunUntil(() => device.Current is SongEditorActivity);
            return Assert.IsType<SongEditorActivity>(device.Current);
        }

        [Fact]
        public void J14_PlusOpensANewSongWithScaleChordsAndAccompaniment_BackAsks()
        {
            using (var device = AppDevice.Start())
            {
                var editor = NewSong(device);
                Assert.Equal("New song", editor.Title);
                var song = editor.Song;
                var chords = song.Main.Sections[0].Items.Select(e => e.Chord).ToList();
                Assert.Equal(4, chords.Count);
                Assert.All(chords, c => Assert.NotNull(c.Relative));
                Assert.Equal(new[] { TrackType.Default, TrackType.Drumset }, song.Accompaniment.Select(t => t.Type));
                Assert.Equal("SAVE", device.Find<Android.Widget.Button>("centerButton").Text);

                device.Back();
                Assert.Equal("Leave without saving?", ((AlertDialog)device.TopDialog).Message);
                device.Button("Yes");
                Assert.IsType<HomeActivity>(device.Current);
            }
        }
    }
}
