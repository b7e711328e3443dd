using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using AndroidHost;
using Xunit;
using Zendelix.Activities;
using Zendelix.Backend;
using Zendelix.Fragments;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.Views;

namespace Zendelix.Tests.Jobs
{
    /// <summary>J2-J13: deep links, the home drawer, the welcome page, drafts, the lists and their previews.</summary>
    public class BrowseTests
    {
        /// <summary>Each test starts from an empty backend, so the public charts hold only its own items.</summary>
        public BrowseTests()
        {
            // Restarting on the same port keeps the service addresses that AppDevice put in the
            // environment valid while dropping the earlier tests' users and posts.
            BackendServer.Stop();
            BackendServer.Start(AppDevice.BackendPort);
        }

        /// <summary>A user signed up and signed in at the backend, as that user's own app does.</summary>
        internal static (string Id, string Token) User(string name)
        {
            // Signs up, then logs in through the backend's login endpoint, because only the login
            // reply carries the id and token.
            AppDevice.Call(HttpMethod.Post, "/api/v1/auth/signup", Json(new { email = name + "@example.com", username = name, password = "secret1" }));
            var profile = JsonDocument.Parse(AppDevice.Call(HttpMethod.Post, "/api/v1/auth/zendelixuser", Json(new { userName = name, tokenSecret = "secret1" }))).RootElement;
            return (profile.GetProperty("id").GetString(), profile.GetProperty("token").GetString());
        }

        /// <summary>A song or track posted as its owner's app saves it; answers its id.</summary>
        internal static string Post(string token, string kind, object body) =>
            JsonDocument.Parse(AppDevice.Call(HttpMethod.Post, "/api/v1/" + kind, Json(body), token)).RootElement.GetProperty("id").GetString();

        /// <summary>
        /// Anonymous-object member names are written as they stand, so the lower-case names here
        /// are the JSON field names the backend receives.
        /// </summary>
        internal static string Json(object o) => JsonSerializer.Serialize(o);

        /// <summary>Songs "name 1".."name n", newest last, each tagged "rock" or "jazz".</summary>
        internal static List<string> Songs(string token, string name, int n) =>
            Enumerable.Range(1, n).Select(i => Post(token, "songs", new { name = name + " " + i, tags = new[] { new { name = i % 2 == 0 ? "rock" : "jazz" } } })).ToList();

        /// <summary>Starts the app and closes the welcome page of a first start.</summary>
        internal static Device Start(string link = null, string folder = null, Bundle extras = null)
        {
            // Only a start over a new data folder shows the welcome page, so OK is pressed only
            // when it is on top.
            var device = AppDevice.Start(link, folder, extras: extras);
            if (device.Current is ContentPageActivity)
                device.Button("OK");
            return device;
        }

        /// <summary>Signs in through the app's own client, as the login form does.</summary>
        internal static void SignIn(Device device, string name)
        {
            // Signing in through the resolved client changes the app's profile just as the login
            // form would; Settle then lets the screens react to the new session.
            var login = Container.Instance.Resolve<ServiceClient>().Authenticate(name, "secret1");
            Assert.True(device.RunUntil(() => login.IsCompleted));
            Assert.NotNull(login.Result);
            device.Settle();
        }

        /// <summary>The rows of the visible list once it has loaded: each card's name, "AD" for an ad cell.</summary>
        internal static List<string> Rows(Device device)
        {
            // Rows are read only after the swipe spinner stops. A cell without a Name text view is
            // an ad and reads as "AD".
            Assert.True(device.RunUntil(() => !device.Find<Android.Support.V4.Widget.SwipeRefreshLayout>("swipe_layout").Refreshing));
            return device.Find<RecyclerView>("listView").Holders.Select(h => h.ItemView.FindViewById<TextView>(Id("Name"))?.Text ?? "AD").ToList();
        }

        /// <summary>
        /// Resolves a view id from its resource name, so tests can find views by the names the
        /// layouts use.
        /// </summary>
        internal static int Id(string name) => Android.Content.Res.Resources.System.GetIdentifier(name, "id", null);

        static View Card(Device device, int row, string idName) => device.Find<RecyclerView>("listView").Holders[row].ItemView.FindViewById(Id(idName));

        static Android.Support.V4.App.Fragment Content(Device device) => ((HomeActivity)device.Current).SupportFragmentManager.FindFragmentById(Id("layoutContent"));

        /// <summary>The chords of a song's main track, in order.</summary>
        static string Chords(Song song) => string.Join(" ", song.Main.Sections.SelectMany(s => s.Items).Select(e => e.Chord?.ToString()));

        [Fact]
        public void J2_DeepLinksOpenTheirScreenOverHome_UnknownOnesLeaveHome()
        {
            var alice = User("alice12");
            var core = CoreServices.Start();
            // The song is built by the core services and posted in the app's own JSON form, so the
            // deep link opens a song the app can read.
            var song = core.Resolve<SongService>().CreateSong().Result;
            song.Name = "Linked";
            var id = JsonDocument.Parse(AppDevice.Call(HttpMethod.Post, "/api/v1/songs", core.Resolve<ISerializer>().ToString(song), alice.Token)).RootElement.GetProperty("id").GetString();
            var folder = AppDevice.NewDataFolder();
            // A first start over the folder uses up the welcome page, so the deep-link starts that
            // follow land directly on their screens.
            Start(null, folder).Dispose();
            using (var device = Start("zendelix://song/" + id, folder))
            {
                // The linked song opens over Home, so Back returns to Home, and the player starts
                // that song.
                Assert.Equal(new[] { typeof(HomeActivity), typeof(SongEditorActivity) }, ActivityManager.BackStack.Select(a => a.GetType()));
                var player = Container.Instance.Resolve<Player>();
                Assert.True(device.RunUntil(() => player.State == PlayerState.Playing && player.Song.Name == "Linked"));
            }
            // Imports a 3/4 song whose two major triads (formula 0, 4, 7) have roots 0 and 7, in
            // bars 0 and 1, and which must open as C then G.
            var imported = new { numerator = 3, denumerator = 4, tempo = 90, sections = new[] { new { type = 3, chords = new[] { new { root = 0, formula = new[] { 0, 4, 7 }, duration = 3, bar = 0 }, new { root = 7, formula = new[] { 0, 4, 7 }, duration = 3, bar = 1 } } } } };
            using (var device = Start("zendelix://song/new?d=" + Uri.EscapeDataString(Json(imported)), folder))
            {
                var main = Assert.IsType<SongEditorActivity>(device.Current).Song.Main;
                Assert.Equal(3, main.Numerator);
                Assert.Equal(new[] { "C", "G" }, main.Sections.Single().Items.Select(e => e.Chord.Root.Name));
            }
            // Codes 144 and 128 are MIDI note-on and note-off, so note 60 sounds from time 0 to
            // 500 and lands as one item in the solo track.
            var notes = new[] { new { note = 60, time = 0, code = 144 }, new { note = 60, time = 500, code = 128 } };
            using (var device = Start("zendelix://song/notes?d=" + Uri.EscapeDataString(Json(notes)), folder))
                Assert.Equal(60, Assert.IsType<SongEditorActivity>(device.Current).Song.Solo.Sections[0].Items.Single().Note);
            var track = Post(alice.Token, "tracks", Track("Style A", TrackType.Style));
            using (var device = Start("zendelix://track/" + track, folder))
                Assert.Equal("Style A", Assert.IsType<StylesEditorActivity>(device.Current).Title);

            // Without a folder this is a first start, so the welcome page is closed first; the
            // login link then shows its dialog over Home instead of opening a screen.
            using (var device = Start("zendelix://login/x"))
            {
                Assert.IsType<HomeActivity>(device.Current);
                Assert.Equal("Login", device.TopDialog.TitleText);
            }

            // The link arrives in the "Url" extra rather than as data, yet it still opens the
            // profile over Home.
            using (var device = Start(extras: Extras("Url", "zendelix://user/" + alice.Id)))
            {
                var profile = Assert.IsType<ProfileActivity>(device.Current);
                Assert.Equal("alice12", profile.User.Username);
                Assert.IsType<HomeActivity>(ActivityManager.BackStack[0]);

                // Back returns to Home, and a user link there opens the profile by username
                // instead of by id.
                device.Back();
                device.Link("user://alice12");
                Assert.Equal("alice12", Assert.IsType<ProfileActivity>(device.Current).User.Username);
            }

            // Each link the parser refuses leaves Home as the only activity.
            foreach (var link in new[] { "zendelix://song/abcde", "zendelix://track/new", "zendelix://chord/abcdefgh" })
                using (var device = Start(extras: Extras("Url", link)))
                    Assert.Equal(new[] { typeof(HomeActivity) }, ActivityManager.BackStack.Select(a => a.GetType()));
        }

        /// <summary>
        /// The expected row titles in order; the drawer positions tapped below are indexes into
        /// this list, for example 3 "What is new", 8 "Top melodies" and 10 the collection's
        /// "Songs".
        /// </summary>
        static readonly string[] DrawerRows =
        {
            "Login", "Songs", "Top songs", "What is new", "Most downloaded", "Recently liked", "Tracks", "Tracks", "Top melodies",
            "Your collection", "Songs", "Tracks", "Top melodies", "", "Your followers", "", "Get Pro", "Frequent questions",
            "Community", "Suggest a feature", "", "Tell your friends", "Our apps", "Chordiq", "Piano", "Follow us", "Facebook",
            "Twitter", "", "Settings", "", "Logout"
        };

        [Fact]
        public void J3_DrawerRowsOpenTheirScreens_TheSelectedListSurvivesRotation_TheLoginRowShowsTheUser()
        {
            User("alice12");
            using (var device = Start())
            {
                var drawer = device.Find<ListView>("leftDrawer");
                Assert.Equal(DrawerRows, Enumerable.Range(0, drawer.ChildCount).Select(i => drawer.GetChildAt(i).FindViewById<TextView>(Id("title")).Text));
                // The charts open on the Top songs list before any row is tapped.
                Assert.Equal(SongsListMode.Top, Assert.IsType<SongsListFragment>(Content(device)).Mode);

                device.TapItem("leftDrawer", 3);
                Assert.Equal(SongsListMode.Recent, Assert.IsType<SongsListFragment>(Content(device)).Mode);
                device.TapItem("leftDrawer", 8);
                Assert.Equal(TrackType.Melody, Assert.IsType<TracksListFragment>(Content(device)).Type);
                // The questions row opens a page outside the app and leaves the checked row at 8,
                // on the melodies list.
                device.TapItem("leftDrawer", 17);
                Assert.StartsWith("http://blog.musicapp.example/faq/", ActivityManager.OutsideIntents.Last().DataString);
                Assert.Equal(8, device.Find<ListView>("leftDrawer").CheckedItemPosition);

                // Both a rotation and a recreate must restore the melodies list and its checked
                // drawer row.
                device.Rotate();
                Assert.Equal(TrackType.Melody, Assert.IsType<TracksListFragment>(Content(device)).Type);
                device.Current.Recreate();
                device.Settle();
                Assert.Equal(TrackType.Melody, Assert.IsType<TracksListFragment>(Content(device)).Type);
                Assert.Equal(8, device.Find<ListView>("leftDrawer").CheckedItemPosition);

                SignIn(device, "alice12");
                // After sign-in the drawer's first row shows the username instead of a login
                // prompt.
                Assert.Equal("alice12", device.Find<ListView>("leftDrawer").GetChildAt(0).FindViewById<TextView>(Id("userName")).Text);
            }
        }

        [Fact]
        public void J4_WelcomeOpensOnTheFirstStartOnly_NeverForASignedInUser()
        {
            User("alice12");
            var folder = AppDevice.NewDataFolder();
            // A new folder means a first start, so the welcome page is on top until OK.
            using (var device = AppDevice.Start(dataFolder: folder))
            {
                var page = Assert.IsType<ContentPageActivity>(device.Current);
                Assert.IsType<Welcome>(page.CurrentPage);
                device.Button("OK");
                Assert.IsType<HomeActivity>(device.Current);
                SignIn(device, "alice12");
            }
            using (var device = AppDevice.Start(dataFolder: folder))
            {
                Assert.IsType<HomeActivity>(device.Current);
                // The data a signed-in user's earlier app left, without the flag.
                Container.Instance.Resolve<ISettingsManager>().SetString("tutorial.shown", "False");
            }
            using (var device = AppDevice.Start(dataFolder: folder))
            {
                Assert.IsType<HomeActivity>(device.Current);
                // Even with the flag false, a signed-in user goes to Home, and the flag is set
                // true again.
                Assert.Equal("True", Container.Instance.Resolve<ISettingsManager>().GetString("tutorial.shown"));
            }
        }

        [Fact]
        public void J5_AnEditorLeftWithoutBackLeavesADraft_TheNextStartOffersIt_OnceOnly()
        {
            var folder = AppDevice.NewDataFolder();
            string chords;
            using (var device = Start(null, folder))
            {
                // Opens a new song editor and remembers its chords; disposing the device ends the
                // process without Back, which is what leaves a draft.
                device.Tap("fabAdd");
                chords = Chords(Assert.IsType<SongEditorActivity>(device.Current).Song);
            }
            using (var device = AppDevice.Start(dataFolder: folder))
            {
                Assert.Equal("Continue from the autosaved song?", ((AlertDialog)device.TopDialog).Message);
                // The draft is already gone from the settings while the question is shown, which
                // is why it is offered only once.
                Assert.Null(Container.Instance.Resolve<ISettingsManager>().GetObject<Song>("draft_song"));
                device.Button("Yes");
                Assert.Equal(chords, Chords(Assert.IsType<SongEditorActivity>(device.Current).Song));
                // Back from the restored editor raises a dialog, and Yes to it returns to Home.
                device.Back();
                device.Button("Yes");
                Assert.IsType<HomeActivity>(device.Current);
            }
            using (var device = AppDevice.Start(dataFolder: folder))
            {
                Assert.IsType<HomeActivity>(device.Current);
                // The third start finds no draft, so no dialog is shown.
                Assert.Null(device.TopDialog);
            }
        }

        [Fact]
        public void J6_ChartsListTheBackendsSongsInTheirModeWithAnAdAfterEvery10_ScrollingLoadsTheNextPage()
        {
            var alice = User("alice12");
            var ids = Songs(alice.Token, "Song", 29);
            // One like lifts song 1 to the head of Top, and one view of song 5 makes it the most
            // downloaded.
            AppDevice.Call(HttpMethod.Post, "/api/v1/songs/voteup/" + ids[0], null, User("bob12").Token);
            AppDevice.Call(HttpMethod.Post, "/api/v1/songs/" + ids[4] + "/view");
            using (var device = Start())
            {
                // Top order is song 1, then 29 down to 2, with ads after the 10th and 20th songs.
                // The first page shows 27 rows, 25 songs and two ads, and two scrolls load the
                // rest.
                var top = new[] { "Song 1" }.Concat(Enumerable.Range(2, 28).Reverse().Select(i => "Song " + i)).ToList();
                top.Insert(10, "AD");
                top.Insert(21, "AD");
                Assert.Equal(top.Take(27), Rows(device));
                device.Scroll("listView");
                device.Scroll("listView");
                Assert.Equal(top, Rows(device));

                device.TapItem("leftDrawer", 5);
                // Recently liked holds only the liked song, Most downloaded starts with the viewed
                // one, and What is new lists the newest first.
                Assert.Equal(new[] { "Song 1" }, Rows(device));
                device.TapItem("leftDrawer", 4);
                Assert.Equal("Song 5", Rows(device)[0]);
                device.TapItem("leftDrawer", 3);
                Assert.Equal(new[] { "Song 29", "Song 28" }, Rows(device).Take(2));
            }
        }

        /// <summary>A track of a type with one two-bar section, as the track editors save it.</summary>
        internal static object Track(string name, TrackType type) =>
            new { name, type = (int)type, numerator = 4, denumerator = 4, tempo = 100, sections = new[] { new { type = 0, bars = 2 } } };

        [Fact]
        public void J7_TracksAndMelodiesListOnlyTheirType_PlayPlaysTheTrackOverAGeneratedSong_AMelodyOpensInTheSoloEditor()
        {
            var alice = User("alice12");
            // Two styles, a melody with one note and a drumset, posted in that order, so each list
            // shows only its own type.
            Post(alice.Token, "tracks", Track("Style A", TrackType.Style));
            Post(alice.Token, "tracks", new { name = "Tune", type = (int)TrackType.Melody, numerator = 4, denumerator = 4, tempo = 100,
                sections = new[] { new { type = 0, bars = 2, items = new[] { new { bar = 0, start = 0, duration = 32, velocity = 90, note = 60 } } } } });
            Post(alice.Token, "tracks", Track("Style B", TrackType.Style));
            Post(alice.Token, "tracks", Track("Beat", TrackType.Drumset));
            using (var device = Start())
            {
                device.TapItem("leftDrawer", 7);
                Assert.Equal(new[] { "Style B", "Style A" }, Rows(device));
                device.TapItem("leftDrawer", 8);
                Assert.Equal(new[] { "Tune" }, Rows(device));

                var player = Container.Instance.Resolve<Player>();
                // Previewing the melody plays a generated song with the melody as its only
                // accompaniment and a main section as long as the track's two bars.
                device.Tap(Card(device, 0, "PlayPreview"));
                Assert.True(device.RunUntil(() => player.State == PlayerState.Playing));
                Assert.Equal(TrackType.Melody, player.Song.Accompaniment.Single().Type);
                Assert.Equal(2, player.Song.Main.Sections.Single().Bars);

                // The melody opens in the drums editor, and the edited track is the very object
                // held in its parent song's accompaniment.
                device.Tap(Card(device, 0, "ItemInfoContainer"));
                var editor = Assert.IsType<DrumsEditorActivity>(device.Current);
                Assert.Equal(60, editor.Track.Sections[0].Items.Single().Note);
                Assert.Same(editor.Track, editor.ParentSong.Accompaniment.Single());
                device.Back();
                Assert.Equal(new[] { "Tune" }, Rows(device));

                // Adding from the melodies list opens an empty melody; Back with Yes returns to
                // Home.
                device.Tap("fabAdd");
                editor = Assert.IsType<DrumsEditorActivity>(device.Current);
                Assert.Equal(TrackType.Melody, editor.Track.Type);
                Assert.Empty(editor.Track.Sections[0].Items);
                device.Back();
                device.Button("Yes");
                Assert.IsType<HomeActivity>(device.Current);
            }
        }

        [Fact]
        public void J8_MyCollectionNeedsASignIn_ListsMySongsWithOfflineOnesFirst_TheHeartShowsLikedOnly()
        {
            var alice = User("alice12");
            Songs(alice.Token, "Mine", 2);
            Post(alice.Token, "tracks", Track("My tune", TrackType.Melody));
            var bob = User("bob12");
            // A song by another user, liked by the collection's owner, is the only one the
            // favourite filter should list.
            AppDevice.Call(HttpMethod.Post, "/api/v1/songs/voteup/" + Post(bob.Token, "songs", new { name = "Bobs" }), null, alice.Token);
            using (var device = Start())
            {
                // Without sign-in the collection row shows the login dialog, and the content stays
                // on Top.
                device.TapItem("leftDrawer", 10);
                Assert.Equal("Login", device.TopDialog.TitleText);
                Assert.Equal(SongsListMode.Top, Assert.IsType<SongsListFragment>(Content(device)).Mode);
                device.Back();

                SignIn(device, "alice12");
                // The online flag is shared by every test, so it is restored in finally; the song
                // saved while offline lists first, ahead of the owner's songs, newest first.
                Android.Net.ConnectivityManager.Online = false;
                try
                {
                    var save = DataStorageManager.SaveSong(new Song { Name = "Offline" }, null, device.Current);
                    Assert.True(device.RunUntil(() => save.IsCompleted));
                    device.TapItem("leftDrawer", 10);
                    Assert.Equal(new[] { "Offline", "Mine 2", "Mine 1" }, Rows(device));
                }
                finally
                {
                    Android.Net.ConnectivityManager.Online = true;
                }

                var player = Container.Instance.Resolve<Player>();
                // The second row is one of the owner's own songs, and it plays without any dialog.
                device.Tap(Card(device, 1, "PlayPreview"));
                Assert.True(device.RunUntil(() => player.State == PlayerState.Playing));
                Assert.Null(device.TopDialog);

                device.Menu("favourite");
                Assert.Equal(new[] { "Bobs" }, Rows(device));

                // Row 12 is the collection's melodies, and previewing one puts it first in the
                // player's accompaniment.
                device.TapItem("leftDrawer", 12);
                Assert.Equal(new[] { "My tune" }, Rows(device));
                device.Tap(Card(device, 0, "PlayPreview"));
                Assert.True(device.RunUntil(() => player.Song?.Accompaniment.FirstOrDefault()?.Name == "My tune" && player.State == PlayerState.Playing));
            }
        }

        [Fact]
        public void J9_SearchListsTheMatchingSongsOrTracks_NoMatchShowsTheEmptyView()
        {
            var alice = User("alice12");
            Songs(alice.Token, "Blues", 2);
            Post(alice.Token, "songs", new { name = "Waltz" });
            Post(alice.Token, "tracks", Track("Blues walk", TrackType.Melody));
            using (var device = Start())
            {
                device.Menu("search");
                // Search on the songs list sets the title and lists matching songs newest first.
                device.Search("blues");
                Assert.Equal("Search: blues", device.Current.Title);
                Assert.Equal(new[] { "Blues 2", "Blues 1" }, Rows(device));

                device.Back();
                // Searching from the melodies list matches tracks only, not the songs of the same
                // name.
                device.TapItem("leftDrawer", 8);
                device.Menu("search");
                device.Search("blues");
                Assert.Equal(new[] { "Blues walk" }, Rows(device));

                device.Back();
                device.Menu("search");
                device.Search("polka");
                // No match leaves the list empty and shows the no-items view.
                Assert.Empty(Rows(device));
                Assert.True(device.Find("no_items_container").IsShown);
            }
        }

        [Fact]
        public void J10_ATagOnACardListsTheItemsThatShareIt()
        {
            var alice = User("alice12");
            // Even-numbered songs are tagged rock, so tapping the tag on song 4 lists songs 4 and
            // 2.
            Songs(alice.Token, "Song", 4);
            using (var device = Start())
            {
                Assert.Equal("Song 4", Rows(device)[0]);
                device.Tap(Card(device, 0, "tv"));
                Assert.Equal("Search: rock", device.Current.Title);
                Assert.Equal(new[] { "Song 4", "Song 2" }, Rows(device));
            }
        }

        [Fact]
        public void J11_PlayOnACardPlaysTheSong_StopOrLeavingTheListEndsIt()
        {
            Songs(User("alice12").Token, "Song", 2);
            using (var device = Start())
            {
                var player = Container.Instance.Resolve<Player>();
                Rows(device);
                var play = (CircleButton)Card(device, 0, "PlayPreview");
                // A play tap starts the song and selects the button; a second tap stops it and
                // clears the selection.
                device.Tap(play);
                Assert.True(device.RunUntil(() => player.State == PlayerState.Playing));
                Assert.Equal("Song 2", player.Song.Name);
                Assert.True(play.IsSelected);

                device.Tap(play);
                Assert.True(device.RunUntil(() => player.State == PlayerState.Stopped));
                Assert.False(play.IsSelected);

                device.Tap(Card(device, 1, "PlayPreview"));
                Assert.True(device.RunUntil(() => player.State == PlayerState.Playing));
                Assert.Equal("Song 1", player.Song.Name);
                // Leaving the list for another drawer row stops playback.
                device.TapItem("leftDrawer", 3);
                Assert.True(device.RunUntil(() => player.State == PlayerState.Stopped));
            }
        }

        /// <summary>Alice's song "Root", liked and remixed by bob12, then by carol12.</summary>
        static void RootLikedAndRemixedTwice()
        {
            // Two other users each like the root song and post a remix of it, so it has two likes
            // and two remixes.
            var song = Post(User("alice12").Token, "songs", new { name = "Root" });
            foreach (var name in new[] { "bob12", "carol12" })
            {
                var user = User(name);
                AppDevice.Call(HttpMethod.Post, "/api/v1/songs/voteup/" + song, null, user.Token);
                AppDevice.Call(HttpMethod.Post, "/api/v1/songs/remix", Json(new { id = song, name = "Remix by " + name }), user.Token);
            }
        }

        [Fact]
        public void J12_RemixesListTheSongsMadeFromASong_WithoutNames_AndPlay()
        {
            RootLikedAndRemixedTwice();
            using (var device = Start())
            {
                // Row 2 is Top songs, where the liked root song leads.
                device.TapItem("leftDrawer", 2);
                Assert.Equal("Root", Rows(device)[0]);
                Assert.Equal("2 remixes", ((TextView)Card(device, 0, "Remixes")).Text);
                device.Tap(Card(device, 0, "Remixes"));
                Assert.IsType<ItemsListActivity>(device.Current);
                // Remixes list newest first, with each card's Name view hidden, and a remix can
                // still be played from its card.
                Assert.Equal(new[] { "Remix by carol12", "Remix by bob12" }, Rows(device));
                Assert.All(device.Find<RecyclerView>("listView").Holders, h => Assert.False(h.ItemView.FindViewById(Id("Name")).IsShown));

                var player = Container.Instance.Resolve<Player>();
                device.Tap(Card(device, 0, "PlayPreview"));
                Assert.True(device.RunUntil(() => player.State == PlayerState.Playing && player.Song.Name == "Remix by carol12"));
            }
        }

        [Fact]
        public void J13_LikesListTheUsersWhoLikedASong_AvatarOpensTheirProfile()
        {
            RootLikedAndRemixedTwice();
            using (var device = Start())
            {
                device.TapItem("leftDrawer", 2);
                Assert.Equal("Root", Rows(device)[0]);
                // The likes list is titled after the song and shows the voters newest first.
                device.Tap(Card(device, 0, "Likes"));
                Assert.Equal("Likes - Root", Assert.IsType<VotesListActivity>(device.Current).Title);
                var voters = device.Find<RecyclerView>("listView");
                Assert.True(device.RunUntil(() => voters.Holders.Count == 2));
                Assert.Equal(new[] { "carol12", "bob12" }, voters.Holders.Select(h => h.ItemView.FindViewById<TextView>(Id("txtUsername")).Text));

                // Tapping the second voter's avatar opens that user's profile.
                device.Tap(voters.Holders[1].ItemView.FindViewById(Id("avtFollow")));
                Assert.Equal("bob12", Assert.IsType<ProfileActivity>(device.Current).User.Username);
            }
        }

        /// <summary>
        /// Builds a Bundle with one string extra, used to hand a link to the app in its start
        /// intent.
        /// </summary>
        static Bundle Extras(string key, string value)
        {
            var extras = new Bundle();
            extras.PutString(key, value);
            return extras;
        }
    }
}
