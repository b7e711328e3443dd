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
            BackendServer.Stop();
            BackendServer.Start(AppDevice.BackendPort);
        }

        /// <summary>A user signed up and signed in at the backend, as that user's own app does.</summary>
        internal static (string Id, string Token) User(string name)
        {
            AppDevice.Call(HttpMethod.Post, "/api/v1/auth/signup", Json(new { email = name + "@example.com", username = name, password = "secret1" }));
            var profile = JsonDocument.Parse(AppDevice.Call(HttpMethod.Post, "/api/v1/auth/zendelixuser", Json(new { userName = name, tokenSecret = "secret1" }))).RootElement;
            return (profile.GetProperty("id").GetString(), profile.GetProperty("token").GetString());
        }

        /// <summary>A song or track posted as its owner's app saves it; answers its id.</summary>
        internal static string Post(string token, string kind, object body) =>
            JsonDocument.Parse(AppDevice.Call(HttpMethod.Post, "/api/v1/" + kind, Json(body), token)).RootElement.GetProperty("id").GetString();

        internal static string Json(object o) => JsonSerializer.Serialize(o);

        /// <summary>Songs "name 1".."name n", newest last, each tagged "rock" or "jazz".</summary>
        internal static List<string> Songs(string token, string name, int n) =>
            Enumerable.Range(1, n).Select(i => Post(token, "songs", new { name = name + " " + i, tags = new[] { new { name = i % 2 == 0 ? "rock" : "jazz" } } })).ToList();

        /// <summary>Starts the app and closes the welcome page of a first start.</summary>
        internal static Device Start(string link = null, string folder = null, Bundle extras = null)
        {
            var device = AppDevice.Start(link, folder, extras: extras);
            if (device.Current is ContentPageActivity)
                device.Button("OK");
            return device;
        }

        /// <summary>Signs in through the app's own client, as the login form does.</summary>
        internal static void SignIn(Device device, string name)
        {
            var login = Container.Instance.Resolve<ServiceClient>().Authenticate(name, "secret1");
            Assert.True(device.RunUntil(() => login.IsCompleted));
            Assert.NotNull(login.Result);
            device.Settle();
        }

        /// <summary>The rows of the visible list: each card's name, "AD" for an ad cell.</summary>
        internal static List<string> Rows(Device device) =>
            device.Find<RecyclerView>("listView").Holders.Select(h => h.ItemView.FindViewById<TextView>(Id("Name"))?.Text ?? "AD").ToList();

        internal static int Id(string name) => Android.Content.Res.Resources.System.GetIdentifier(name, "id", null);

        static View Card(Device device, int row, string idName) => device.Find<RecyclerView>("listView").Holders[row].ItemView.FindViewById(Id(idName));

        static Android.Support.V4.App.Fragment Content(Device device) => ((HomeActivity)device.Current).SupportFragmentManager.FindFragmentById(Id("layoutContent"));

        [Fact]
        public void J2_DeepLinksOpenTheirScreenOverHome_UnknownOnesLeaveHome()
        {
            var alice = User("alice12");
            using (var device = Start("zendelix://login/x"))
            {
                Assert.IsType<HomeActivity>(device.Current);
                Assert.Equal("Login", device.TopDialog.TitleText);
            }

            using (var device = Start(extras: Extras("Url", "zendelix://user/" + alice.Id)))
            {
                var profile = Assert.IsType<ProfileActivity>(device.Current);
                Assert.Equal("alice12", profile.User.Username);
                Assert.IsType<HomeActivity>(ActivityManager.BackStack[0]);

                device.Back();
                device.Link("user://alice12");
                Assert.Equal("alice12", Assert.IsType<ProfileActivity>(device.Current).User.Username);
            }

            foreach (var link in new[] { "zendelix://song/abcde", "zendelix://track/new", "zendelix://chord/abcdefgh" })
                using (var device = Start(extras: Extras("Url", link)))
                    Assert.Equal(new[] { typeof(HomeActivity) }, ActivityManager.BackStack.Select(a => a.GetType()));
        }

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
                Assert.Equal(SongsListMode.Top, Assert.IsType<SongsListFragment>(Content(device)).Mode);

                device.TapItem("leftDrawer", 3);
                Assert.Equal(SongsListMode.Recent, Assert.IsType<SongsListFragment>(Content(device)).Mode);
                device.TapItem("leftDrawer", 8);
                Assert.Equal(TrackType.Melody, Assert.IsType<TracksListFragment>(Content(device)).Type);
                device.TapItem("leftDrawer", 17);
                Assert.StartsWith("http://blog.musicapp.example/faq/", ActivityManager.OutsideIntents.Last().DataString);
                Assert.Equal(8, device.Find<ListView>("leftDrawer").CheckedItemPosition);

                device.Rotate();
                Assert.Equal(TrackType.Melody, Assert.IsType<TracksListFragment>(Content(device)).Type);
                device.Current.Recreate();
                device.Settle();
                Assert.Equal(TrackType.Melody, Assert.IsType<TracksListFragment>(Content(device)).Type);
                Assert.Equal(8, device.Find<ListView>("leftDrawer").CheckedItemPosition);

                SignIn(device, "alice12");
                Assert.Equal("alice12", device.Find<ListView>("leftDrawer").GetChildAt(0).FindViewById<TextView>(Id("userName")).Text);
            }
        }

        [Fact]
        public void J4_WelcomeOpensOnTheFirstStartOnly_NeverForASignedInUser()
        {
            User("alice12");
            var folder = AppDevice.NewDataFolder();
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
                Assert.Equal("True", Container.Instance.Resolve<ISettingsManager>().GetString("tutorial.shown"));
            }
        }

        static Bundle Extras(string key, string value)
        {
            var extras = new Bundle();
            extras.PutString(key, value);
            return extras;
        }
    }
}
