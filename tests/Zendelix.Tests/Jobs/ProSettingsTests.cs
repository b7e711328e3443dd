/*
 * Runs jobs J45 to J52 end to end on a simulated Android device. Each test starts the app, taps
 * home-drawer rows by index, and checks the resulting dialogs, outside intents, settings and
 * backend data. StartHome is the entry point for every test; given a user name, it signs up
 * through the backend API and logs in through the drawer before returning. The internal static
 * helpers are shared with ProSettingsRulesTests. Store and network behaviour are steered through
 * static switches, InAppBillingImplementation.Paid and ConnectivityManager.Online, which the tests
 * reset in finally blocks.
 */
using System;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Widget;
using AndroidHost;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Zendelix.Dialogs;
using Zendelix.Engine;
using Zendelix.Helpers;
using Zendelix.Services;
using Xunit;

namespace Zendelix.Tests.Jobs
{
    /// <summary>J45 to J52: Pro, settings, the rater, outside links and offline sync, from the start.</summary>
    public class ProSettingsTests
    {
        // Rows of the home drawer.
        internal const int LoginRow = 0, GetPro = 16, Faq = 17, Community = 18, Suggest = 19, TellFriends = 21,
            Chordiq = 23, Piano = 24, Facebook = 26, Twitter = 27, SettingsRow = 29;

        /// <summary>Starts the app past the welcome page; with a name, that user signs up on the site and logs in through the login popup.</summary>
        internal static Device StartHome(string user = null, string dataFolder = null)
        {
            // Signs up before the app starts so the account exists when the login form is
            // submitted.
            if (user != null)
                AppDevice.Call(HttpMethod.Post, "/api/v1/auth/signup", "{\"email\":\"" + user + "@mail.example\",\"username\":\"" + user + "\",\"password\":\"secret1\"}");
            // A data folder used before has the bank on its card already.
            var device = AppDevice.Start(dataFolder: dataFolder, withBank: dataFolder == null || !System.IO.Directory.Exists(dataFolder));
            // The welcome page, when it is shown, is dismissed with OK.
            if (device.Current is ContentPageActivity)
                device.Button("OK");
            if (user != null)
            {
                // The login row opens the login popup, filled with the signed-up name and
                // password.
                device.TapItem("leftDrawer", LoginRow);
                device.Type("edit_username", user);
                device.Type("edit_password", "secret1");
                device.Tap("b_login");
                // Logging in syncs what was saved off line; nothing was.
                Assert.True(device.RunUntil(() => Container.Instance.Resolve<Profile>().IsAuthenticated && !DataStorageManager.IsSynchronizationActive));
            }
            return device;
        }

        /// <summary>
        /// "u" plus ten hex characters of a new GUID gives an eleven-character name, so accounts
        /// from other runs do not clash.
        /// </summary>
        internal static string NewUser() => "u" + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>Taps the drawer rows and returns the intents they sent out of the app.</summary>
        static Intent[] Sent(Device device, params int[] rows)
        {
            foreach (var row in rows)
                device.TapItem("leftDrawer", row);
            // Returns a copy, taken under the lock, of every intent recorded so far. Callers
            // filter or take Single on it.
            lock (ActivityManager.OutsideIntents) return ActivityManager.OutsideIntents.ToArray();
        }

        static Device OpenGetPro()
        {
            var device = StartHome(NewUser());
            device.TapItem("leftDrawer", GetPro);
            // Waits until the subscription dialog is current and the store's three products fill
            // the list.
            Assert.True(device.RunUntil(() => device.Current is SubscriptionDialogActivity && device.Find<ListView>("zendelix_manage_subscription_products").Adapter.Count == 3));
            return device;
        }

        static string Plan(Device device) => device.Find<TextView>("zendelix_manage_subscription_curr_plan").Text;

        [Fact]
        public void J45_GetPro_ListsTheStoreProductsByPrice_AnUnpaidPurchaseLeavesTheFreePlan()
        {
            using (var device = OpenGetPro())
            {
                var products = (Adapters.SubscriptionProductsAdapter)device.Find<ListView>("zendelix_manage_subscription_products").Adapter;
                // The products are listed by ascending price.
                Assert.Equal(new[] { "$4.99", "$9.98", "$14.97" }, products.Items.Select(p => p.FormattedPrice));
                Assert.Equal("Free", Plan(device));

                // Paid is not set, so the store reports no payment and the plan stays Free.
                device.TapItem("zendelix_manage_subscription_products", 0);
                device.Wait(300);
                Assert.Equal("Free", Plan(device));
                Assert.False(BaseBarActivity.HasSubscription);
            }
        }

        [Fact]
        public void J45_APurchaseTheStoreAnswersPaid_IsRefusedByTheBackend_TheFreePlanStays()
        {
            using (var device = OpenGetPro())
            {
                // The store now answers purchased for the six-month product. The finally block
                // resets Paid so later tests see the default store.
                InAppBillingImplementation.Paid = new InAppBillingPurchase { Id = "order1", ProductId = AbstractPaymentService.SixMonthsSubscription, PurchaseToken = "token1", Payload = "apppayload", State = PurchaseState.Purchased };
                try
                {
                    device.TapItem("zendelix_manage_subscription_products", 0);
                    device.Wait(1000);
                }
                finally { InAppBillingImplementation.Paid = null; }
                // The backend refused the purchase, so the plan stays Free and no Pro expiration
                // is set.
                Assert.Equal("Free", Plan(device));
                Assert.Null(Container.Instance.Resolve<Profile>().ProExpiration);
            }
        }

        /// <summary>The native engine the player plays through; a new one after each re-initialisation.</summary>
        static object Engine()
        {
            // Reads private instance fields by reflection: "sequencer" on the resolved Player,
            // then "_engine" on that sequencer.
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var sequencer = typeof(Helper.PlatformPlayer).GetField("sequencer", flags).GetValue(Container.Instance.Resolve<Player>());
            return sequencer.GetType().GetField("_engine", flags).GetValue(sequencer);
        }

        [Fact]
        public void J46_EachSettingIsSaved_ShownAgainAfterARestart_ANewSampleRateReinitialisesThePlayer()
        {
            // One fresh folder is used for both starts, so the second start reads what the first
            // saved and skips copying the bank.
            var folder = AppDevice.NewDataFolder();
            using (var device = StartHome(dataFolder: folder))
            {
                var engine = Engine();
                device.TapItem("leftDrawer", SettingsRow);
                // Position 1 of the notation spinner is Italian, as the check after the restart
                // shows.
                device.TapItem("spnNot", 1);
                var related = device.Find<Spinner>("spnRelated");
                Assert.Equal(new[] { "Off", "Related", "Chord type" }, Enumerable.Range(0, related.Count).Select(i => related.GetItemAtPosition(i).ToString()));
                // Position 2 is "Chord type", which loads as PrimaryChordType.
                device.TapItem("spnRelated", 2);
                // Position 1 of the sample rate spinner is saved as 22050.
                device.TapItem("spnSampleRate", 1);
                device.Find<SeekBar>("sbReverb").DragTo(70);
                // Seek position 64 is displayed as 96, and 96 is the buffer size loaded after the
                // restart.
                device.Find<SeekBar>("sbBufferSize").DragTo(64);
                Assert.Equal("96", device.Find<TextView>("tvBufferSize").Text);
                // Leaving the page saves the settings, and the changed sample rate replaces the
                // engine.
                device.Back();
                Assert.NotEqual(engine, Engine());
            }
            using (var device = StartHome(dataFolder: folder))
            {
                var settings = Container.Instance.Resolve<Settings>();
                Assert.Equal((Notation.Italian, RelatedChordsMode.PrimaryChordType, 22050, 70, 96), (settings.Notation, settings.RelatedChordsMode, settings.SampleRate, settings.ReverbLevel, settings.BufferSize));
                var engine = Engine();
                device.TapItem("leftDrawer", SettingsRow);
                Assert.StartsWith("Italian: Do, Re, Mi", device.Find<Spinner>("spnNot").SelectedItem.ToString());
                Assert.Equal(1, device.Find<Spinner>("spnSampleRate").SelectedItemPosition);
                Assert.Equal(2, device.Find<Spinner>("spnRelated").SelectedItemPosition);
                Assert.Equal("70", device.Find<TextView>("tvReverbValue").Text);
                device.Back();
                // Nothing was changed on this visit, so leaving keeps the same engine.
                Assert.Equal(engine, Engine());
            }
        }

        /// <summary>Makes the rater due, as more than five days and launches of this version with its actions used up do.</summary>
        internal static void RaterDue(int days = 6, int launches = 6, int actions = 0)
        {
            var prefs = Container.Instance.Resolve<ISettingsManager>();
            var version = Container.Instance.Resolve<Workspace>().AppVersion;
            // The first-launch date is stored as milliseconds that many days back. The counts are
            // stored as strings, all keyed by version.
            prefs.SetString("rater_date_firstlaunch_" + version, DateTime.Now.AddDays(-days).ToMilliseconds().ToString());
            prefs.SetString("rater_launch_count_" + version, launches.ToString());
            prefs.SetString("rater_action_count_" + version, actions.ToString());
        }

        /// <summary>What an editor runs after a save: the rater's prompt when it is due.</summary>
        internal static void AfterSave(Device device)
        {
            // Runs the rater command on the current activity, then Settle lets any prompt appear.
            Container.Instance.Resolve<Workspace>().RunCommand(new TryShowAppraterCommand(), device.Current, true);
            device.Settle();
        }

        /// <summary>
        /// Null when the top dialog is not an AlertDialog or there is none.
        /// </summary>
        internal static string Prompt(Device device) => (device.TopDialog as AlertDialog)?.Message;

        [Fact]
        public void J47_TheDueRater_AsksAfterASave_RateOpensTheStore_AndThisVersionIsNotAskedAgain()
        {
            using (var device = StartHome())
            {
                RaterDue();
                AfterSave(device);
                Assert.Equal("Do you like Zendelix?", Prompt(device));
                // "Yes!" leads to the rating question, and "Rate" sends the store intent checked
                // below.
                device.Button("Yes!");
                Assert.Equal("Would you rate Zendelix?", Prompt(device));
                device.Button("Rate");
                lock (ActivityManager.OutsideIntents)
                    Assert.Equal("market://details?id=com.zendelix.android&referrer=utm_source%3Dzendelix-android", ActivityManager.OutsideIntents.Single().DataString);

                // After rating, this version is not asked again even when the counts are due.
                RaterDue();
                AfterSave(device);
                Assert.Null(device.TopDialog);
            }
        }

        [Fact]
        public void J48_SuggestAFeature_MailsTheFeedbackAddressWithTheDiagnostics()
        {
            using (var device = StartHome())
            {
                // The Suggest row sends one chooser intent whose ChosenIntent is the mail.
                var chooser = Sent(device, Suggest).Single();
                Assert.Equal("Choose an Email client:", chooser.GetStringExtra(Intent.ExtraTitle));
                var mail = chooser.ChosenIntent;
                Assert.Equal((Intent.ActionSendto, "mailto:feedback@app-support.example", "Feedback: Zendelix 1.0"), (mail.Action, mail.DataString, mail.GetStringExtra(Intent.ExtraSubject)));
                // The body starts with two blank lines before the device details and ends with the
                // app line.
                Assert.StartsWith("\r\n\r\nDevice: ", mail.GetStringExtra(Intent.ExtraText));
                Assert.EndsWith("\r\nApp: Zendelix 1.0", mail.GetStringExtra(Intent.ExtraText));
            }
        }

        [Fact]
        public void J49_HelpCommunityAndSocialRows_OpenTheirPages()
        {
            using (var device = StartHome())
                Assert.Equal(new[] {
                    "http://blog.musicapp.example/faq/zendelix?utm_source=zendelix-android&utm_medium=mainmenu&utm_campaign=zendelix",
                    "http://forums.zendelix.com/c/zendelix?utm_source=zendelix-android&utm_medium=link&utm_campaign=zendelix",
                    "https://www.facebook.com/Zendelix", "https://twitter.com/zendelixapp" },
                    Sent(device, Faq, Community, Facebook, Twitter).Where(i => i.Action == Intent.ActionView).Select(i => i.DataString));
        }

        [Fact]
        public void J50_TellYourFriends_SharesTheAppText()
        {
            using (var device = StartHome())
            {
                var chooser = Sent(device, TellFriends).Single();
                Assert.Equal("Share via", chooser.GetStringExtra(Intent.ExtraTitle));
                var share = chooser.ChosenIntent;
                Assert.Equal((Intent.ActionSend, "text/plain", "Check out Zendelix", "Zendelix - Songwriting tool. Band. Social network.\r\nhttp://www.musicapp.example/app/a/"),
                    (share.Action, share.Type, share.GetStringExtra(Intent.ExtraSubject), share.GetStringExtra(Intent.ExtraText)));
            }
        }

        [Fact]
        public void J51_CompanionApps_OpenTheirStorePages()
        {
            using (var device = StartHome())
                Assert.Equal(new[] {
                    "market://details?id=com.zendelix.chordiq.android&referrer=utm_source%3Dzendelix-android",
                    "market://details?id=com.zenrerel.pianochords&referrer=utm_source%3Dzendelix-android" },
                    Sent(device, Chordiq, Piano).Where(i => i.Action == Intent.ActionView).Select(i => i.DataString));
        }

        /// <summary>Saves the song as the save dialog does and waits for the answer; returns the local id it was given.</summary>
        internal static int Save(Device device, Sequencer.Song song)
        {
            // Stays -1 when the save callback never runs with an id, as when saving is refused
            // during a sync.
            var localId = -1;
            // The callback's fourth argument is the local id given to the song.
            var saving = DataStorageManager.SaveSong(song, (isNew, isRemix, saved, id) => localId = id, device.Current);
            Assert.True(device.RunUntil(() => saving.IsCompleted));
            return localId;
        }

        [Fact]
        public void J52_ASongSavedOffline_IsKeptLocally_AndPostedWhenTheNetworkComesBack()
        {
            var user = NewUser();
            using (var device = StartHome(user))
            {
                var song = Container.Instance.Resolve<SongService>().CreateSong();
                // Song creation is asynchronous, so the test waits for it before naming the
                // result.
                Assert.True(device.RunUntil(() => song.IsCompleted));
                song.Result.Name = "Offline1";
                // Goes offline only for the save. The finally block restores the network so the
                // sync below can run.
                ConnectivityManager.Online = false;
                try
                {
                    // A positive local id shows the song was kept in local storage.
                    Assert.True(Save(device, song.Result) > 0);
                    Assert.True(LocalStorage.Instance.HasSongs);
                }
                finally { ConnectivityManager.Online = true; }

                // Back online, the sync posts the local song and empties local storage.
                Assert.True(device.RunUntil(() => !LocalStorage.Instance.HasSongs && !DataStorageManager.IsSynchronizationActive));
                device.Settle();
                // The fragment matches both sync toasts, which must appear in this order.
                lock (Toast.Shown) Assert.Equal(new[] { "Synchronizing data...", "Data synchronized" }, Toast.Shown.Where(t => t.Contains("ynchroniz")));
                var profile = Container.Instance.Resolve<Profile>();
                // The backend's song list for this user now holds the song saved offline.
                Assert.Contains("\"name\":\"Offline1\"", AppDevice.Call(HttpMethod.Get, "/api/v1/mysongs?userId=" + profile.Id, token: profile.Token));
            }
        }
    }
}
