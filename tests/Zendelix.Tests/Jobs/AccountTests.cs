/*
 * Drives the app on a simulated device through account journeys: email and social login, automatic
 * login, registration, logout, viewing and editing profiles, following, and the activity feed.
 * Each test first creates users and data directly on the in-process backend through
 * AppDevice.Call. It then starts the app with Home, works through drawer rows, popups and lists,
 * and checks both the screen and the backend's stored records. Backend records are read under a
 * lock on BackendServer.Data. Session state is read from the container's Profile. The view-tree
 * helpers All, Shows and Row find list rows by their text, and RunUntil waits for asynchronous
 * work before each check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidHost;
using Zendelix.Activities;
using Zendelix.Backend;
using Zendelix.Dialogs;
using Zendelix.Engine;
using Zendelix.Fragments;
using Zendelix.Services;
using Xunit;

namespace Zendelix.Tests.Jobs
{
    /// <summary>J38 to J44: log in, register, log out, profiles, edit profile, follow, activity feed.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Every user made by User signs up with this password, so any test can log in as any of
        /// them; other test classes can reach it because it is internal.
        /// </summary>
        internal const string Password = "secret1";
        // Rows of the home drawer.
        const int LoginRow = 0, YourSongsRow = 10, YourFollowersRow = 14, SettingsRow = 29, LogoutRow = 31;

        /// <summary>
        /// Expression-bodied, so the container is asked again on every read and each check sees the
        /// Profile the app holds at that moment.
        /// </summary>
        static Profile Profile => Container.Instance.Resolve<Profile>();

        /// <summary>A user signed up and logged in on the backend, as on another device: id, name and token.</summary>
        internal static (string Id, string Name, string Token) User(string prefix)
        {
            // Six hex digits from a new GUID keep names distinct among tests sharing one backend;
            // prefix "bob" yields "bob" followed by six hex characters.
            var name = prefix + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The name doubles as username and as the local part of the email; the signup response
            // is ignored because the next call returns the profile.
            AppDevice.Call(HttpMethod.Post, "/api/v1/auth/signup", $"{{\"email\":\"{name}@example.com\",\"username\":\"{name}\",\"password\":\"{Password}\"}}");
            // The login call's JSON supplies the id and token that tests use for direct backend
            // calls made as this user.
            var profile = JsonNode.Parse(AppDevice.Call(HttpMethod.Post, "/api/v1/auth/zendelixuser", $"{{\"userName\":\"{name}\",\"tokenSecret\":\"{Password}\"}}"));
            return ((string)profile["id"], name, (string)profile["token"]);
        }

        /// <summary>The app started on its home screen, past the welcome page of a first start.</summary>
        static Device Home(string folder = null)
        {
            // A null folder leaves the choice to AppDevice; passing the same folder to two starts
            // lets the second one see what the first stored, which J38 and J44 rely on.
            var device = AppDevice.Start(dataFolder: folder);
            // The welcome page shows as ContentPageActivity; OK dismisses it, and when the app
            // opens anywhere else nothing is tapped.
            if (device.Current is ContentPageActivity) device.Button("OK");
            return device;
        }

        /// <summary>Types the name and password into the open login popup and taps Login.</summary>
        static void Login(Device device, string name, string password)
        {
            device.Type("edit_username", name);
            device.Type("edit_password", password);
            device.Tap("b_login");
            // Stops on either outcome: success authenticates Profile, failure raises an
            // AlertDialog. Without the dialog condition, a wrong password would wait until
            // RunUntil gives up. The result is not asserted here; callers check it.
            device.RunUntil(() => Profile.IsAuthenticated || device.TopDialog is AlertDialog);
            // Lets UI work posted after the login finishes before callers read the screen.
            device.Settle();
        }

        static void SignIn(Device device, string name)
        {
            // Row 0 of the drawer opens the login popup while logged out; Login then fills it in.
            device.TapItem("leftDrawer", LoginRow);
            Login(device, name, Password);
            Assert.True(Profile.IsAuthenticated);
        }

        /// <summary>
        /// Depth-first walk that yields the view itself and then each child's subtree in child
        /// order.
        /// </summary>
        static IEnumerable<View> All(View v) =>
            new[] { v }.Concat(v is ViewGroup g ? Enumerable.Range(0, g.ChildCount).SelectMany(i => All(g.GetChildAt(i))) : Enumerable.Empty<View>());

        /// <summary>
        /// Needs an exact match of a TextView's text; a row that only contains the text as part of
        /// a longer string does not count.
        /// </summary>
        static bool Shows(View view, string text) => All(view).Any(v => (v as TextView)?.Text == text);

        /// <summary>The row of a list on screen that shows the text, or null.</summary>
        static View Row(Device device, string text) =>
            device.Windows.SelectMany(All).OfType<Android.Support.V7.Widget.RecyclerView>().Where(r => r.IsShown)
                .SelectMany(r => r.Holders).Select(h => h.ItemView).FirstOrDefault(v => Shows(v, text));

        /// <summary>
        /// Fails with the missing text in the message if RunUntil gives up.
        /// </summary>
        static void WaitForRow(Device device, string text) => Assert.True(device.RunUntil(() => Row(device, text) != null), "no row " + text);

        /// <summary>Opens a profile the way a user does from the home list: the avatar on the card of that user's song.</summary>
        static void OpenProfileFromCard(Device device, string songName)
        {
            WaitForRow(device, songName);
            // Taps the avatar inside the song's card, not the card itself.
            device.Tap(Row(device, songName).FindViewById(Resource.Id.Avatar));
            // Also waits until the activity has its User, so the field checks that follow run
            // against a loaded profile.
            Assert.True(device.RunUntil(() => device.Current is ProfileActivity && ((ProfileActivity)device.Current).User != null));
            device.Settle();
        }

        /// <summary>
        /// device.Find throws ArgumentException when no view has the id, as several tests below
        /// rely on, so a missing field fails here.
        /// </summary>
        static string Text(Device device, string id) => device.Find<TextView>(id).Text;

        /// <summary>
        /// Reads the user record under the same BackendServer.Data lock that every backend read in
        /// these tests takes.
        /// </summary>
        static User Stored(string id) { lock (BackendServer.Data) return BackendServer.Data.FindUser(id); }

        /// <summary>
        /// A wrong password shows the generic service error and leaves the user logged out. The
        /// right one logs in, stores this device's Firebase token on the user, shows the name in
        /// the drawer and closes the popup.
        /// </summary>
        [Fact]
        public void J38_EmailLogin_SignsInAndRegistersTheDevice_AWrongPasswordKeepsThePopup()
        {
            var bob = User("bob");
            using (var device = Home())
            {
                device.TapItem("leftDrawer", LoginRow);
                Login(device, bob.Name, "wrong1");
                Assert.Equal(Application.Context.GetString(Resource.String.generic_service_error), ((AlertDialog)device.TopDialog).Message);
                device.Button("OK");
                Assert.False(Profile.IsAuthenticated);

                Login(device, bob.Name, Password);
                // The device token reaches the backend after the login itself, so the test waits
                // for it rather than checking at once.
                Assert.True(device.RunUntil(() => Stored(bob.Id).DeviceToken != null));
                Assert.Equal(Firebase.Iid.FirebaseInstanceId.Instance.Token, Stored(bob.Id).DeviceToken);
                Assert.Equal(bob.Name, Text(device, "userName"));
                // The login button is gone, so the popup has closed.
                Assert.Throws<ArgumentException>(() => device.Find("b_login"));
            }
        }

        [Fact]
        public void J38_SocialSignIns_ACancelChangesNothing_AHandedTokenSignsIn()
        {
            var key = Guid.NewGuid().ToString("N").Substring(0, 6);
            // Each entry names the login button, the provider kind and a Hand action that gives
            // the host's provider stub a token, or clears it when given null; Twitter is handed as
            // a stored account with token and secret.
            var providers = new (string Button, string Kind, Action<string> Hand)[]
            {
                ("b_facebook", "facebook", t => Xamarin.Facebook.Login.LoginManager.HostToken = t),
                ("b_google_plus", "google", t => Android.Gms.Auth.Api.Auth.HostIdToken = t),
                ("b_twitter", "twitter", t => { if (t == null) Xamarin.Auth.Authenticator.HostAccounts.Remove("Twitter"); else Xamarin.Auth.Authenticator.HostAccounts["Twitter"] = new Dictionary<string, string> { ["oauth_token"] = t, ["oauth_token_secret"] = "s" }; })
            };
            using (var device = Home())
            {
                try
                {
                    foreach (var p in providers)
                    {
                        device.TapItem("leftDrawer", LoginRow);
                        // With no token handed, the tap must change nothing: the user stays logged
                        // out and the popup stays open.
                        device.Tap(p.Button);
                        Assert.False(Profile.IsAuthenticated);
                        // Throws if the popup closed, so this proves it is still there.
                        device.Find("b_login");

                        p.Hand(p.Kind + key);
                        device.Tap(p.Button);
                        Assert.True(device.RunUntil(() => Profile.IsAuthenticated));
                        lock (BackendServer.Data)
                            Assert.Equal(p.Kind + ":" + p.Kind + key, BackendServer.Data.FindUser(Profile.Id).SocialKey);
                        device.Settle();
                        Assert.Equal(Profile.Username, Text(device, "userName"));
                        // Logs out so the next provider starts from a logged-out drawer.
                        device.TapItem("leftDrawer", LogoutRow);
                    }
                }
                finally
                {
                    // The hosts' tokens are static, so they are cleared even on failure to keep
                    // later tests from starting with a handed token.
                    foreach (var p in providers) p.Hand(null);
                }
            }
        }

        [Fact]
        public void J38_AutoLoginBroadcastAndLoginLink_LogInWithTheStoredCredentials()
        {
            var bob = User("bob");
            var folder = AppDevice.NewDataFolder();
            // Stores the user's name and password under RegisterData.Key in the app's settings,
            // where the automatic login reads them.
            void Remember() => Container.Instance.Resolve<ISettingsManager>().SetObject(RegisterData.Key, new RegisterData { Username = bob.Name, Password = Password });
            using (var device = Home(folder))
            {
                Remember();
                // The broadcast alone does not log in, as the next asserts show.
                device.App.SendBroadcast(new Intent("com.zendelix.android.AutoLoginAction").PutExtra("autoLogin", true));
                device.Settle();
                Assert.False(Profile.IsAuthenticated);

                // The login runs when the screen comes back to the front.
                device.TapItem("leftDrawer", SettingsRow);
                // Returning to the home screen brings it back to the front, which runs the login.
                device.Back();
                Assert.True(device.RunUntil(() => Profile.IsAuthenticated));
                device.Settle();
                Assert.Equal(bob.Name, Text(device, "userName"));

                device.TapItem("leftDrawer", LogoutRow);
                // Credentials are stored again after logout, before the second start reads them.
                Remember();
            }
            // A second start through the login link, reusing the data folder so the stored
            // credentials are there; it must log in as bob without any taps.
            using (var device = AppDevice.Start("zendelix://login/x", folder, false))
            {
                Assert.True(device.RunUntil(() => Profile.IsAuthenticated));
                Assert.Equal(bob.Id, Profile.Id);
            }
        }

        [Fact]
        public void J39_Register_RefusesBadFields_CreatesTheUserAndPrefillsTheNextLogin()
        {
            var name = "eve" + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var device = Home())
            {
                device.TapItem("leftDrawer", LoginRow);
                device.Tap("b_register");
                // Each row makes exactly one field invalid, and all three fields are retyped on
                // every pass. Each pass expects its own error message and focus back on the bad
                // field.
                foreach (var (email, user, password, message, field) in new[]
                {
                    ("a@", name, Password, Resource.String.emailIsIncorrect, "r_email_email"),
                    (name + "@example.com", "e v", Password, Resource.String.usernameFormatIncorrect, "r_email_username"),
                    (name + "@example.com", name, "12345", Resource.String.passwordRequirments, "r_email_password")
                })
                {
                    device.Type("r_email_email", email);
                    device.Type("r_email_username", user);
                    device.Type("r_email_password", password);
                    device.Tap("r_email_join");
                    Assert.Equal(Application.Context.GetString(message), ((AlertDialog)device.TopDialog).Message);
                    device.Button("OK");
                    Assert.True(device.Find(field).IsFocused);
                }

                // After the loop the email and username still hold the valid values of the last
                // row and only the password is "12345", so retyping the password alone makes the
                // form valid.
                device.Type("r_email_password", Password);
                device.Tap("r_email_join");
                // Success is recognised by the dialog's title, not its message.
                Assert.True(device.RunUntil(() => (device.TopDialog as AlertDialog)?.TitleText == Application.Context.GetString(Resource.String.registrationCompleted)));
                lock (BackendServer.Data) Assert.Equal(name + "@example.com", BackendServer.Data.FindByName(name).Email);
                device.Button("OK");

                device.TapItem("leftDrawer", LoginRow);
                // After registration, the login popup opens with the new name and password already
                // filled in.
                Assert.Equal(name, Text(device, "edit_username"));
                Assert.Equal(Password, Text(device, "edit_password"));
            }
        }

        [Fact]
        public void J40_Logout_ClearsTheStoredSessionAndTheDrawerAsksToLogIn()
        {
            var bob = User("bob");
            using (var device = Home())
            {
                SignIn(device, bob.Name);
                device.TapItem("leftDrawer", LogoutRow);

                // Reads the Profile the app keeps under "profile" in settings; logout must clear
                // its token, id and pro expiry.
                var stored = Container.Instance.Resolve<ISettingsManager>().GetObject<Profile>("profile");
                Assert.Null(stored.Token);
                Assert.Null(stored.Id);
                Assert.Null(stored.ProExpiration);
                Assert.Equal(Application.Context.GetString(Resource.String.Login), Text(device, "title"));
                // The user name is no longer in the drawer; its title asks to log in instead.
                Assert.Throws<ArgumentException>(() => device.Find("userName"));

                // A logged-out user opening Your songs gets the login popup.
                device.TapItem("leftDrawer", YourSongsRow);
                device.Find("b_login");
            }
        }

        [Fact]
        public void J41_Profiles_ShowTheUserTheirSongsAndFollowers_OwnProfileOffersChanges()
        {
            var alice = User("alice");
            var carol = User("carol");
            var bob = User("bob");
            var song = "Song of " + alice.Name;
            // Alice's first and last name become the profile title "Alice Smith" checked below.
            AppDevice.Call(HttpMethod.Put, "/api/v1/users/" + alice.Id, "{\"firstName\":\"Alice\",\"lastName\":\"Smith\",\"website\":\"http://alice.example\"}", alice.Token);
            AppDevice.Call(HttpMethod.Post, "/api/v1/songs", "{\"name\":\"" + song + "\"}", alice.Token);
            // Carol follows Alice, so Alice's profile shows exactly one follower and carol in the
            // followers tab.
            AppDevice.Call(HttpMethod.Post, "/api/v1/links/" + alice.Id, "{}", carol.Token);
            using (var device = Home())
            {
                SignIn(device, bob.Name);
                OpenProfileFromCard(device, song);
                var profile = (ProfileActivity)device.Current;
                Assert.Equal("Alice Smith", profile.Title);
                Assert.Equal(alice.Name, Text(device, "txtUserName"));
                Assert.Equal("http://alice.example", Text(device, "txtWebSite"));
                // The count text is not pluralised by number; one follower reads "1 followers".
                Assert.Equal("1 followers", Text(device, "txtCntFollowers"));
                Assert.Equal(3, profile.SupportActionBar.TabCount);
                // Someone else's profile has no change button.
                Assert.Throws<ArgumentException>(() => device.Find("btnChangeProfile"));
                WaitForRow(device, song);

                device.TapItem("tabs", 2);
                WaitForRow(device, carol.Name);

                device.Back();
                // While logged in, the drawer's login row opens the user's own profile, which
                // offers changes instead of a follow button.
                device.TapItem("leftDrawer", LoginRow);
                Assert.True(device.RunUntil(() => (device.Current as ProfileActivity)?.User != null));
                device.Settle();
                Assert.Equal(bob.Name, Text(device, "txtUserName"));
                Assert.Equal("CHANGE PROFILE", Text(device, "btnChangeProfile"));
                Assert.Throws<ArgumentException>(() => device.Find("btnFollow"));
            }
        }

        [Fact]
        public void J42_EditProfile_PutsTheChanges_UploadsTheAvatarPickedFromTheGallery()
        {
            var bob = User("bob");
            // The picture goes in a folder beside a new data folder, kept apart from the app's own
            // data.
            var picture = Path.Combine(AppDevice.NewDataFolder() + "-pictures", "me.png");
            Directory.CreateDirectory(Path.GetDirectoryName(picture));
            File.WriteAllBytes(picture, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            var uri = "content://media/external/images/media/" + bob.Id;
            // Maps the gallery URI to the file in the content resolver's table, so reading the
            // picked URI returns this picture; the entry is removed after the device closes.
            lock (ContentResolver.Files) ContentResolver.Files[uri] = picture;
            using (var device = Home())
            {
                SignIn(device, bob.Name);
                device.TapItem("leftDrawer", LoginRow);
                Assert.True(device.RunUntil(() => (device.Current as ProfileActivity)?.User != null));
                device.Settle();
                device.Tap("btnChangeProfile");
                Assert.IsType<ProfileSettingsDialogActivity>(device.Current);

                // Choose from gallery; the gallery answers with the picture.
                device.Tap("avatar_container");
                device.TapItem("dialog", 1);
                // Answers the gallery request that is waiting for a result with the picture's URI.
                ActivityManager.AnswerPending(Result.Ok, new Intent().SetData(Android.Net.Uri.Parse(uri)));
                var avatar = device.Find<Views.AvatarView>("avatar");
                Assert.True(device.RunUntil(() => avatar.AvatarUrl != null));
                // Downloads the uploaded avatar and compares it byte for byte with the file.
                Assert.Equal(File.ReadAllBytes(picture), new HttpClient().GetByteArrayAsync(avatar.AvatarUrl).Result);

                device.Type("firstName", "Bob");
                device.Type("website", "example.com");
                // This menu item saves the profile; the test then waits for the return to
                // ProfileActivity.
                device.Menu("zendelix_upload_pro_log_menu_action");
                Assert.True(device.RunUntil(() => device.Current is ProfileActivity));
                device.Settle();
                Assert.Equal("http://example.com", Text(device, "txtWebSite"));
                Assert.Equal("Bob", device.Current.Title);
                var stored = Stored(bob.Id);
                // The backend holds the first name, the website with its scheme added, and the
                // same avatar URL the dialog showed.
                Assert.Equal(("Bob", "http://example.com", avatar.AvatarUrl), (stored.FirstName, stored.Website, stored.Picture));
            }
            // Runs only when the test gets this far; a failed assert above leaves the mapping in
            // place.
            lock (ContentResolver.Files) ContentResolver.Files.Remove(uri);
        }

        [Fact]
        public void J43_FollowAndUnfollow_FromAProfileAndAFollowerRow_YourFollowersListsThem()
        {
            var alice = User("alice");
            var carol = User("carol");
            var bob = User("bob");
            var song = "Song of " + alice.Name;
            AppDevice.Call(HttpMethod.Post, "/api/v1/songs", "{\"name\":\"" + song + "\"}", alice.Token);
            AppDevice.Call(HttpMethod.Post, "/api/v1/links/" + alice.Id, "{}", carol.Token);
            // Alice follows bob, so bob's own followers list must show her at the end.
            AppDevice.Call(HttpMethod.Post, "/api/v1/links/" + bob.Id, "{}", alice.Token);
            // Links holds follow pairs as (follower, followed).
            bool Follows(string from, string to) { lock (BackendServer.Data) return BackendServer.Data.Links.Contains((from, to)); }
            using (var device = Home())
            {
                SignIn(device, bob.Name);
                OpenProfileFromCard(device, song);

                device.Tap("btnFollow");
                // Alice's count goes from 1 (carol) to 2, and the button turns into unfollow.
                Assert.True(device.RunUntil(() => Follows(bob.Id, alice.Id) && Text(device, "txtCntFollowers") == "2 followers"));
                Assert.Equal(Application.Context.GetString(Resource.String.unfollow), Text(device, "btnFollow"));

                device.TapItem("tabs", 2);
                WaitForRow(device, bob.Name);
                WaitForRow(device, carol.Name);
                // Follows carol from her row in Alice's followers tab, without opening her
                // profile.
                device.Tap(Row(device, carol.Name).FindViewById(Resource.Id.btnFollow));
                Assert.True(device.RunUntil(() => Follows(bob.Id, carol.Id)));

                // The same button now unfollows Alice, and her count drops back to 1.
                device.Tap("btnFollow");
                Assert.True(device.RunUntil(() => !Follows(bob.Id, alice.Id) && Text(device, "txtCntFollowers") == "1 followers"));

                device.Back();
                device.TapItem("leftDrawer", YourFollowersRow);
                WaitForRow(device, alice.Name);
            }
        }

        /// <summary>The unread count that the bell of the home list shows.</summary>
        static int Bell(Device device) => (int)typeof(SongsListFragment).GetField("_notifCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(((Android.Support.V4.App.FragmentActivity)device.Current).SupportFragmentManager.Fragments.OfType<SongsListFragment>().Single());

        [Fact]
        public void J44_ActivityFeed_CountsUnreadEvents_ATapReadsOne_ReadAllClearsThem()
        {
            var alice = User("alice");
            var carol = User("carol");
            var bob = User("bob");
            // Gives bob three unread events: Alice's vote on his song and the two follows made by
            // Alice and carol.
            var song = JsonNode.Parse(AppDevice.Call(HttpMethod.Post, "/api/v1/songs", "{\"name\":\"Song of " + bob.Name + "\"}", bob.Token));
            AppDevice.Call(HttpMethod.Post, "/api/v1/songs/voteup/" + (string)song["id"], null, alice.Token);
            AppDevice.Call(HttpMethod.Post, "/api/v1/links/" + bob.Id, "{}", alice.Token);
            AppDevice.Call(HttpMethod.Post, "/api/v1/links/" + bob.Id, "{}", carol.Token);
            // Unread counts bob's events that have no ViewedAt.
            int Unread() { lock (BackendServer.Data) return BackendServer.Data.Events.Count(e => e.UserId == bob.Id && e.ViewedAt == null); }
            var folder = AppDevice.NewDataFolder();
            // Signs in on one start, then starts again on the same folder so the home list loads
            // with the stored session and fetches the count.
            using (var device = Home(folder))
                SignIn(device, bob.Name);

            using (var device = AppDevice.Start(dataFolder: folder, withBank: false))
            {
                Assert.True(device.RunUntil(() => Bell(device) == 3));

                device.Menu("notifications");
                Assert.IsType<EventsListDialogActivity>(device.Current);
                var follow = alice.Name + " follows you";
                WaitForRow(device, follow);
                // Row positions are taken from the list's holders, so the follow event is tapped
                // wherever it appears.
                var rows = device.Find<Android.Support.V7.Widget.RecyclerView>("listView").Holders.Select(h => h.ItemView).ToList();
                device.TapItem("listView", rows.FindIndex(v => Shows(v, follow)));
                // Tapping the event marks it read (unread 3 to 2) and opens the profile of the
                // user who followed.
                Assert.True(device.RunUntil(() => Unread() == 2 && device.Current is ProfileActivity));
                Assert.Equal(alice.Name, device.Current.Title);
                device.Back();
                // A read event's row is drawn at half opacity.
                Assert.True(device.RunUntil(() => Row(device, follow).Alpha == 0.5f));

                device.Back();
                Assert.True(device.RunUntil(() => Bell(device) == 2));

                device.Menu("notifications");
                WaitForRow(device, follow);
                // Marks all events read, taking the unread count and then the bell to zero.
                device.Menu("actionCheck");
                Assert.True(device.RunUntil(() => Unread() == 0));
                device.Back();
                Assert.True(device.RunUntil(() => Bell(device) == 0));
            }
        }
    }
}
