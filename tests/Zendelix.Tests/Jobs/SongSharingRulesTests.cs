/*
 * Checks when DataStorageManager saves a song and where the song goes. A free user's private save
 * and a signed-out save are stopped by a dialog, and an offline save goes to local storage. Online
 * saves are refused until the local songs have been synchronized to the backend. Listed asks the
 * backend's song search whether a name is stored there; the first two tests call it after the
 * device has closed.
 */
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Net;
using Xunit;
using Zendelix.Activities;
using Zendelix.Helpers;
using static Zendelix.Tests.Jobs.SongSharingTests;

namespace Zendelix.Tests.Jobs
{
    /// <summary>J25's rules: where DataStorageManager saves, and when a save is refused.</summary>
    public class SongSharingRulesTests
    {
        /// <summary>
        /// Spaces in the name become %20 in the query, and the check passes if the response text
        /// contains the name.
        /// </summary>
        static bool Listed(string name) => AppDevice.Call(HttpMethod.Get, "/api/v1/songs?name=" + name.Replace(" ", "%20")).Contains(name);

        [Fact]
        public void FreeUserPrivateSave_ShowsTheFullVersionDialogAndSavesNothing()
        {
            using (var device = Start(SignUp("bob")))
            {
                OpenSaveDialog(device, "Private song");
                device.Tap("song_private_value");
                device.Menu("action_save_song");

                Assert.Equal("Zendelix Pro", device.TopDialog.TitleText);
                // The private switch is turned back off, and the save dialog stays current.
                Assert.False(device.Find<Android.Support.V7.Widget.SwitchCompat>("song_private_value").Checked);
                Assert.IsType<Dialogs.SaveSongDialogActivity>(device.Current);
            }
            Assert.False(Listed("Private song"));
        }

        [Fact]
        public void SignedOutSave_AsksToLogIn()
        {
            using (var device = Start(null))
            {
                OpenSaveDialog(device, "Anonymous song");
                device.Menu("action_save_song");

                // The login dialog may appear later, so the device runs until its title reads
                // Login; the next line then looks up its login button.
                Assert.True(device.RunUntil(() => device.TopDialog?.TitleText == "Login"));
                device.Find("b_login");
            }
            Assert.False(Listed("Anonymous song"));
        }

        [Fact]
        public void OfflineSaveGoesToSQLite_OnlineSavesWaitForItsSync()
        {
            var bob = SignUp("bob");
            using (var device = Start(bob))
            {
                try
                {
                    // The finally block sets Online back, so a failed assertion here still leaves
                    // later steps and tests online.
                    ConnectivityManager.Online = false;
                    OpenSaveDialog(device, "Offline song");
                    Save(device);
                    // The song is stored under the user's id in local storage and titles the
                    // editor, while the server's list for the user stays empty.
                    var local = LocalStorage.Instance.GetSongsDto(true, (string)bob["id"]).Single();
                    Assert.Equal("Offline song", local.Name);
                    Assert.Equal("Offline song", device.Current.Title);
                    Assert.Empty(MySongs(bob));
                }
                finally { ConnectivityManager.Online = true; }

                // Online again, with the local song not yet synchronized: the save is refused.
                var song = ((SongEditorActivity)device.Current).Song;
                var saved = 0;
                // The callback counts completed saves. It stays at 0 through the end because
                // neither refused save calls it.
                DataStorageManager.SaveSong(song, (n, r, s, l) => saved++, device.Current);
                Assert.Equal("Saving is not possible while data is synchronizing.", ((AlertDialog)device.TopDialog).Message);
                device.Button("OK");

                // While the synchronization runs, saving is refused too; afterwards it goes to the server.
                var sync = DataStorageManager.TrySyncLocalItems();
                // Synchronization is already reported active when TrySyncLocalItems returns its
                // task, before the test waits on it.
                Assert.True(DataStorageManager.IsSynchronizationActive);
                DataStorageManager.SaveSong(song, (n, r, s, l) => saved++, device.Current);
                Assert.Equal("Saving is not possible while data is synchronizing.", ((AlertDialog)device.TopDialog).Message);
                device.Button("OK");
                Assert.True(device.RunUntil(() => sync.IsCompleted));
                Assert.True(sync.Result);
                // Once the sync has succeeded, local storage holds no songs and the server has the
                // one offline song.
                Assert.False(LocalStorage.Instance.HasSongs);
                Assert.Equal("Offline song", (string)MySongs(bob).Single()["name"]);
                Assert.Equal(0, saved);
            }
        }
    }
}
