/*
 * Drives song jobs end to end against the backend and an emulated Android device. Users are made
 * through the auth API, and the app is started on a fresh data folder whose preferences already
 * hold the login reply. Taps, menus and dialogs go through Device, and results are checked both on
 * screen and through the REST API. The helpers build on each other: SignUp gives the profile,
 * Start boots with it, OpenSaveDialog and Save drive the editor, and SavedSong chains them and
 * reads the song back through MySongs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Android.App;
using AndroidHost;
using Xunit;
using Zendelix.Activities;

namespace Zendelix.Tests.Jobs
{
    /// <summary>J25-J31: save, remix, export, share, like, info and comments, delete of songs.</summary>
    public class SongSharingTests
    {
        /// <summary>A user signed up on the backend, as the site makes one; returns the login reply (the app's Profile).</summary>
        internal static JsonObject SignUp(string name)
        {
            // Six hex digits of a new GUID are appended, so "bob" becomes "bob" plus something
            // like "3f9a1c". Repeated runs and tests then never sign up the same name twice.
            name += Guid.NewGuid().ToString("N").Substring(0, 6);
            // The signup reply is ignored. The second call logs in with the same password, and its
            // object carries the id and token that MySongs and the voting calls read.
            AppDevice.Call(HttpMethod.Post, "/api/v1/auth/signup", "{\"email\":\"" + name + "@mail.example\",\"username\":\"" + name + "\",\"password\":\"secret1\"}");
            return JsonNode.Parse(AppDevice.Call(HttpMethod.Post, "/api/v1/auth/zendelixuser", "{\"userName\":\"" + name + "\",\"tokenSecret\":\"secret1\"}")).AsObject();
        }

        /// <summary>Starts the app with the user's profile stored as the app keeps it after a login (no user: signed out).</summary>
        internal static Device Start(JsonObject profile)
        {
            // Each start gets its own folder, so preferences, cache and exported files never carry
            // over from one device to the next.
            var folder = AppDevice.NewDataFolder();
            Directory.CreateDirectory(Path.Combine(folder, "shared_prefs"));
            // With the tutorial marked as shown, the app opens on home rather than the welcome
            // page, which the home-list helpers such as Card rely on.
            var prefs = new JsonObject { ["tutorial.shown"] = "True" };
            // With a null profile the key is left out entirely, which starts the app signed out.
            if (profile != null) prefs["profile"] = profile.ToJsonString();
            // The preferences must be on disk before AppDevice.Start, because the app reads them
            // while it starts.
            File.WriteAllText(Path.Combine(folder, "shared_prefs", "com.zendelix.android_preferences.xml"), prefs.ToJsonString());
            return AppDevice.Start(dataFolder: folder);
        }

        /// <summary>From home: + opens a new song, SAVE its dialog, where the name is typed.</summary>
        internal static void OpenSaveDialog(Device device, string name)
        {
            device.Tap("fabAdd");
            // The RunUntil result is not asserted here, so a failed navigation shows up at the
            // next tap instead.
            device.RunUntil(() => device.Current is SongEditorActivity);
            device.Tap("centerButton");
            device.Type("song_name_value", name);
        }

        /// <summary>Saves from the save dialog, back to the editor once the save is done.</summary>
        internal static void Save(Device device)
        {
            device.Menu("action_save_song");
            // The RunUntil result is asserted, so a save that never returns to the editor fails at
            // this point and not later in the test.
            Assert.True(device.RunUntil(() => device.Current is SongEditorActivity));
        }

        /// <summary>The user saves a new song through the app; returns the song as the backend lists it.</summary>
        internal static JsonObject SavedSong(JsonObject user, string name)
        {
            // The device is disposed before the backend is queried, so the result depends only on
            // what the save posted.
            using (var device = Start(user))
            {
                OpenSaveDialog(device, name);
                Save(device);
            }
            // Single fails the test if the user has no song with that name or more than one.
            return MySongs(user).Single(s => (string)s["name"] == name).AsObject();
        }

        /// <summary>A view of the home list's card of the song with that name.</summary>
        internal static Android.Views.View Card(Device device, string name, int id) =>
            device.Find<Android.Support.V7.Widget.RecyclerView>("listView").Holders.Select(h => h.ItemView)
                .First(v => v.FindViewById<Android.Widget.TextView>(Resource.Id.Name)?.Text == name).FindViewById(id);

        /// <summary>Opens the song of the home list with that name in the song editor.</summary>
        internal static void Open(Device device, string name)
        {
            // The card's info area opens the song, unlike its Share and Like buttons, which act in
            // place on the home list.
            device.Tap(Card(device, name, Resource.Id.ItemInfoContainer));
            Assert.True(device.RunUntil(() => device.Current is SongEditorActivity));
        }

        /// <summary>
        /// The user's own songs, read with that user's id in the query and their token on the call;
        /// the result is parsed as a JSON array.
        /// </summary>
        internal static JsonArray MySongs(JsonObject user) =>
            JsonNode.Parse(AppDevice.Call(HttpMethod.Get, "/api/v1/mysongs?userId=" + user["id"], null, (string)user["token"])).AsArray();

        [Fact]
        public void J25_SaveNewSong_PostsItAndOffersSharing()
        {
            var bob = SignUp("bob");
            using (var device = Start(bob))
            {
                OpenSaveDialog(device, "Ab");
                device.Menu("action_save_song");
                // "Ab" has two letters and is rejected. The save dialog stays open, so the name
                // can be retyped below.
                Assert.Equal("The name is too short.", ((AlertDialog)device.TopDialog).Message);
                device.Button("OK");

                device.Type("song_name_value", "My song");
                device.Type("song_tags_value", "rock jazz pop");
                Save(device);

                // Single also proves that the first save made exactly one song on the backend.
                Assert.Equal("My song", (string)MySongs(bob).Single()["name"]);
                Assert.Equal("My song", device.Current.Title);
                Assert.Equal("Share", device.TopDialog.TitleText);

                // Back closes the Share dialog that the save opened, which leaves the editor free
                // for a second save.
                device.Back();
                device.Tap("centerButton");
                device.Type("song_name_value", "My song v2");
                Save(device);
                // Saving again under a new name updates the same song and raises its version to 2;
                // Single shows that no second song was made.
                var saved = MySongs(bob).Single();
                Assert.Equal("My song v2", (string)saved["name"]);
                Assert.Equal(2, (int)saved["version"]);
                device.TapItem("tabs", 1);
                Assert.Equal(2, device.Find<Android.Views.ViewGroup>("tagsLayout").ChildCount);
            }
        }

        [Fact]
        public void J26_RemixSomeoneElsesSong()
        {
            var bob = SignUp("bob");
            var song = SavedSong(bob, "Remixed song");
            using (var device = Start(SignUp("alice")))
            {
                // Alice doesn't own the song, so the center button offers EDIT instead of SAVE.
                Open(device, "Remixed song");
                Assert.Equal("EDIT", device.Find<Android.Widget.Button>("centerButton").Text);
                device.Tap("centerButton");
                // Leaving edit mode turns the center button into SAVE REMIX, because the song
                // belongs to someone else.
                device.Menu("action_mode_save");
                var center = device.Find<Android.Widget.Button>("centerButton");
                Assert.Equal("SAVE REMIX", center.Text);
                device.Tap(center);

                // Once the remix is saved it is Alice's own song, so the button reads SAVE and the
                // remove item is shown.
                Assert.True(device.RunUntil(() => center.Text == "SAVE"));
                Assert.True(device.Current.OptionsMenu.FindItem(Resource.Id.action_song_remove).IsVisible);
            }
            // The original song is read without a token; its remixes counter shows the single
            // remix.
            var root = JsonNode.Parse(AppDevice.Call(HttpMethod.Get, "/api/v1/songs/" + song["id"]));
            Assert.Equal(1, (int)root["remixes"]);
        }

        [Fact]
        public void J27_ExportMidiNeedsPro_Mp3IsShared_RingtoneAsksPermissions()
        {
            using (var device = Start(SignUp("bob")))
            {
                OpenSaveDialog(device, "Ring song");
                Save(device);
                device.Back();
                // The cache folder inside this device's data folder, where the exports are checked
                // for.
                var cache = Path.Combine(device.DataFolder, "cache");

                device.Menu("action_export_song");
                device.TapItem("dialog", 0);
                Assert.Equal("Zendelix Pro", device.TopDialog.TitleText);
                device.Button("Cancel");
                // Cancelling the Pro offer must leave no MIDI file behind.
                Assert.False(File.Exists(Path.Combine(cache, "progression.mid")));

                device.Menu("action_export_song");
                device.TapItem("dialog", 1);
                // The MP3 share leaves the app through a chooser intent. Rendering can take a
                // while, so the wait is up to 30000 ms.
                Assert.True(device.RunUntil(() => ActivityManager.OutsideIntents.Count > 0, 30000));
                var share = ActivityManager.OutsideIntents.Last().ChosenIntent;
                Assert.Equal("audio/mpeg3", share.Type);
                var stream = (Android.Net.Uri)share.GetParcelableExtra(Android.Content.Intent.ExtraStream);
                Assert.True(File.Exists(Path.Combine(cache, "zendelix_song.mp3")));
                using (var mp3 = device.App.ContentResolver.OpenInputStream(stream))
                    Assert.InRange(mp3.Length / 417 * 1152 / 44100.0, 7, 9);   // frames of 4 bars of 4/4 at 120 bpm

                // With both permissions refused, the ringtone item first sends the user to the
                // system's write-settings screen.
                ActivityManager.NotGranted.UnionWith(new[] { Android.Manifest.Permission.WriteSettings, Android.Manifest.Permission.WriteExternalStorage });
                device.Menu("action_export_song");
                device.TapItem("dialog", 2);
                Assert.Equal(Android.Provider.Settings.ActionManageWriteSettings, ActivityManager.OutsideIntents.Last().Action);
                // Once write settings is granted, the next attempt sets the ringtone, and the only
                // runtime permission the app asks for is external storage.
                ActivityManager.NotGranted.Remove(Android.Manifest.Permission.WriteSettings);
                device.Menu("action_export_song");
                device.TapItem("dialog", 2);
                Assert.True(device.RunUntil(() => Android.Media.RingtoneManager.GetActualDefaultRingtoneUri(device.App, Android.Media.RingtoneType.Ringtone) != null, 30000));
                Assert.Equal(new[] { Android.Manifest.Permission.WriteExternalStorage }, ActivityManager.PermissionsAsked);
                // The last row of the emulated external audio table is the entry that the ringtone
                // export added.
                var ringtone = Android.Content.ContentResolver.Tables[Android.Provider.MediaStore.Audio.Media.ExternalContentUri.ToString()].Last();
                Assert.Equal("Ring song", (string)ringtone.Get("title"));
                Assert.Equal("Zendelix Generated", (string)ringtone.Get("artist"));
                Assert.True(File.Exists((string)ringtone.Get("_data")));
            }
        }

        [Fact]
        public void J28_ShareCarriesTheSongLink()
        {
            var bob = SignUp("bob");
            var song = SavedSong(bob, "Shared song");
            using (var device = Start(SignUp("alice")))
            {
                // The card's Share button works straight from the home list. The text is the song
                // name, " by ", the owner's username, ", from #Zendelix", a newline, and the
                // backend URL plus "/songs/" plus the song's url field.
                device.Tap(Card(device, "Shared song", Resource.Id.Share));

                var text = ActivityManager.OutsideIntents.Last().ChosenIntent.GetStringExtra(Android.Content.Intent.ExtraText);
                Assert.Equal("Shared song by " + bob["username"] + ", from #Zendelix\n" + AppDevice.BackendUrl + "/songs/" + song["url"], text);
            }
        }

        [Fact]
        public void J29_LikeTogglesTheVote_AnErrorPutsItBack()
        {
            var song = SavedSong(SignUp("bob"), "Liked song");
            var alice = SignUp("alice");
            using (var device = Start(alice))
            {
                var likes = (Android.Widget.TextView)Card(device, "Liked song", Resource.Id.Likes);
                var like = (Android.Widget.ImageButton)Card(device, "Liked song", Resource.Id.Like);
                // The unliked drawable is kept so that later checks can compare the very same
                // object.
                var unliked = like.Drawable;
                device.Tap(like);
                Assert.True(device.RunUntil(() => likes.Text == "1 likes"));
                // Read with Alice's token, hasMyVote proves that the tap reached the server and
                // was not only shown on screen.
                Assert.True((bool)JsonNode.Parse(AppDevice.Call(HttpMethod.Get, "/api/v1/songs/" + song["id"], null, (string)alice["token"]))["hasMyVote"]);
                device.Tap(like);
                Assert.True(device.RunUntil(() => likes.Text == "0 likes"));
                // Assert.Same shows that unliking brings back the original drawable object, not
                // just an equal image.
                Assert.Same(unliked, like.Drawable);

                // Liked meanwhile on another device of hers: the server refuses a second like.
                AppDevice.Call(HttpMethod.Post, "/api/v1/songs/voteup/" + song["id"], null, (string)alice["token"]);
                // This tap finds the server already holding her vote. The app shows the like at
                // first, then undoes it when the call fails, which is why the test waits for the
                // drawable to switch back.
                device.Tap(like);
                Assert.True(device.RunUntil(() => like.Drawable == unliked));
                Assert.Equal("0 likes", likes.Text);
            }
        }

        [Fact]
        public void J30_InfoTabShowsCommentsAndPostsOne()
        {
            var bob = SignUp("bob");
            var song = SavedSong(bob, "Commented song");
            foreach (var text in new[] { "first", "second" })
                AppDevice.Call(HttpMethod.Post, "/api/v1/comments/song/" + song["id"], "{\"text\":\"" + text + "\"}", (string)bob["token"]);
            using (var device = Start(SignUp("alice")))
            {
                Open(device, "Commented song");
                var bar = ((Android.Support.V7.App.AppCompatActivity)device.Current).SupportActionBar;
                // The Info tab's title carries the comment count, here 2 from the comments posted
                // above.
                Assert.Equal("Info (2)", bar.GetTabAt(1).Text);
                device.TapItem("tabs", 1);
                Assert.Equal((string)bob["username"], device.Find<Android.Widget.TextView>("authorLabel").Text);
                // The first commentBody that Find reaches is expected to be the later comment,
                // "second"; after sending, it is "nice".
                Assert.Equal("second", device.Find<Android.Widget.TextView>("commentBody").Text);

                device.Type("myCommentBox", "nice");
                device.Tap("myCommentSendBtn");

                Assert.True(device.RunUntil(() => device.Find<Android.Widget.TextView>("commentBody").Text == "nice"));
                // The comment box is emptied after a successful send, and the tab count rises to
                // 3.
                Assert.Equal("", device.Find<Android.Widget.TextView>("myCommentBox").Text);
                Assert.Equal("Info (3)", bar.GetTabAt(1).Text);
            }
            // The backend's comment counter confirms that the app's post arrived.
            Assert.Equal(3, (int)JsonNode.Parse(AppDevice.Call(HttpMethod.Get, "/api/v1/songs/" + song["id"]))["comments"]);
        }

        [Fact]
        public void J31_OwnerDeletesASong_OthersSeeNoDelete()
        {
            var bob = SignUp("bob");
            SavedSong(bob, "Deleted song");
            using (var device = Start(SignUp("alice")))
            {
                Open(device, "Deleted song");
                // Alice isn't the owner, so the remove item stays hidden in her editor.
                Assert.False(device.Current.OptionsMenu.FindItem(Resource.Id.action_song_remove).IsVisible);
            }
            using (var device = Start(bob))
            {
                Open(device, "Deleted song");
                device.Menu("action_song_remove");
                device.Button("Yes");

                // Confirming with Yes deletes the song and sends the app back to home.
                Assert.True(device.RunUntil(() => device.Current is HomeActivity));
                Assert.Empty(MySongs(bob));
                // The home list refreshes on its own schedule, so the test waits until no holder
                // shows the deleted song's name.
                Assert.True(device.RunUntil(() => !device.Find<Android.Support.V7.Widget.RecyclerView>("listView").Holders
                    .Any(h => h.ItemView.FindViewById<Android.Widget.TextView>(Resource.Id.Name)?.Text == "Deleted song")));
            }
        }
    }
}
