using System;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidHost;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Zendelix.Dialogs;
using Zendelix.Engine;
using Zendelix.Services;
using Xunit;
using Xunit.Abstractions;

namespace Zendelix.Tests.Jobs
{
    /// <summary>J45 to J52: Pro, settings, the rater, outside links and offline sync, from the start.</summary>
    public class ProSettingsTests
    {
        readonly ITestOutputHelper _out;
        public ProSettingsTests(ITestOutputHelper o) { _out = o; }

        // Drawer rows of HomeActivity.
        const int LoginRow = 0, GetPro = 16, Faq = 17, Community = 18, Suggest = 19, TellFriends = 21,
            Chordiq = 23, Piano = 24, Facebook = 26, Twitter = 27, SettingsRow = 29;

        /// <summary>Starts the app past the welcome page; with a name, that user signs up on the site and logs in through the login popup.</summary>
        static Device StartHome(string user = null, string dataFolder = null)
        {
            if (user != null)
                AppDevice.Call(HttpMethod.Post, "/api/v1/auth/signup", "{\"email\":\"" + user + "@mail.example\",\"username\":\"" + user + "\",\"password\":\"secret1\"}");
            // A data folder used before has the bank on its card already.
            var device = AppDevice.Start(dataFolder: dataFolder, withBank: dataFolder == null || !System.IO.Directory.Exists(dataFolder));
            if (device.Current is ContentPageActivity)
                device.Button("OK");
            if (user != null)
            {
                device.TapItem("leftDrawer", LoginRow);
                device.Type("edit_username", user);
                device.Type("edit_password", "secret1");
                device.Tap("b_login");
                Assert.True(device.RunUntil(() => Container.Instance.Resolve<Profile>().IsAuthenticated));
            }
            return device;
        }

        static string NewUser() => "u" + Guid.NewGuid().ToString("N").Substring(0, 10);

        static string Text(Device device, string id) => device.Find<TextView>(id).Text;

        [Fact]
        public void GetPro_ListsTheStoreProducts_AnUnpaidPurchaseLeavesTheFreePlan()
        {
            using (var device = StartHome(NewUser()))
            {
                device.TapItem("leftDrawer", GetPro);
                Assert.True(device.RunUntil(() => device.Current is SubscriptionDialogActivity && ((ListView)device.Find("zendelix_manage_subscription_products")).Adapter.Count == 3));
                Assert.Equal("Free", Text(device, "zendelix_manage_subscription_curr_plan"));
                var list = device.Find<ListView>("zendelix_manage_subscription_products");
                _out.WriteLine(device.Dump());

                device.TapItem("zendelix_manage_subscription_products", 0);
                device.Wait(500);
                Assert.Equal("Free", Text(device, "zendelix_manage_subscription_curr_plan"));
                Assert.False(BaseBarActivity.HasSubscription);
                _out.WriteLine(device.Dump());
            }
        }

        [Fact]
        public void APaidPurchase_IsRefusedByTheBackend_AndTheFreePlanStays()
        {
            using (var device = StartHome(NewUser()))
            {
                device.TapItem("leftDrawer", GetPro);
                Assert.True(device.RunUntil(() => device.Current is SubscriptionDialogActivity && ((ListView)device.Find("zendelix_manage_subscription_products")).Adapter.Count == 3));
                InAppBillingImplementation.Paid = new InAppBillingPurchase { Id = "order1", ProductId = AbstractPaymentService.SixMonthsSubscription, PurchaseToken = "token1", Payload = "apppayload", State = PurchaseState.Purchased };
                try
                {
                    device.TapItem("zendelix_manage_subscription_products", 0);
                    device.Wait(1000);
                }
                finally { InAppBillingImplementation.Paid = null; }
                _out.WriteLine(device.Dump());
                Assert.Equal("Free", Text(device, "zendelix_manage_subscription_curr_plan"));
                Assert.Null(Container.Instance.Resolve<Profile>().ProExpiration);
            }
        }

        /// <summary>The native engine the player plays through; a new one after each re-initialisation.</summary>
        static object Engine()
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var sequencer = typeof(Helper.PlatformPlayer).GetField("sequencer", flags).GetValue(Container.Instance.Resolve<Player>());
            return sequencer.GetType().GetField("_engine", flags).GetValue(sequencer);
        }

        [Fact]
        public void Settings_EachChoiceIsSaved_ReopenedAfterARestart_ANewSampleRateReinitialisesThePlayer()
        {
            var folder = AppDevice.NewDataFolder();
            using (var device = StartHome(dataFolder: folder))
            {
                var engine = Engine();
                device.TapItem("leftDrawer", SettingsRow);
                device.TapItem("spnNot", 1);
                device.TapItem("spnSampleRate", 1);
                device.Find<SeekBar>("sbReverb").DragTo(70);
                device.Find<SeekBar>("sbBufferSize").DragTo(64);
                Assert.Equal("96", Text(device, "tvBufferSize"));
                device.Back();
                Assert.NotEqual(engine, Engine());
            }
            using (var device = StartHome(dataFolder: folder))
            {
                var settings = Container.Instance.Resolve<Settings>();
                Assert.Equal((Notation.Italian, 22050, 70, 96), (settings.Notation, settings.SampleRate, settings.ReverbLevel, settings.BufferSize));
                var engine = Engine();
                device.TapItem("leftDrawer", SettingsRow);
                Assert.StartsWith("Italian: Do, Re, Mi", ((Java.Lang.Object)device.Find<Spinner>("spnNot").SelectedItem).ToString());
                Assert.Equal(1, device.Find<Spinner>("spnSampleRate").SelectedItemPosition);
                Assert.Equal("70", Text(device, "tvReverbValue"));
                device.Back();
                Assert.Equal(engine, Engine());
            }
        }

        [Fact]
        public void DrawerLinks_SendTheirMailShareStoreAndBrowserIntents()
        {
            using (var device = StartHome())
            {
                foreach (var row in new[] { Faq, Community, Suggest, TellFriends, Chordiq, Piano, Facebook, Twitter })
                    device.TapItem("leftDrawer", row);
                Intent[] sent;
                lock (ActivityManager.OutsideIntents) sent = ActivityManager.OutsideIntents.ToArray();

                Assert.Equal(new[] {
                    "http://blog.musicapp.example/faq/zendelix?utm_source=zendelix-android&utm_medium=mainmenu&utm_campaign=zendelix",
                    "http://forums.zendelix.com/c/zendelix?utm_source=zendelix-android&utm_medium=link&utm_campaign=zendelix",
                    "market://details?id=com.zendelix.chordiq.android&referrer=utm_source%3Dzendelix-android",
                    "market://details?id=com.zenrerel.pianochords&referrer=utm_source%3Dzendelix-android",
                    "https://www.facebook.com/Zendelix", "https://twitter.com/zendelixapp" },
                    sent.Where(i => i.Action == Intent.ActionView).Select(i => i.DataString));
                var mail = sent[2].ChosenIntent;
                Assert.Equal((Intent.ActionSendto, "mailto:feedback@app-support.example", "Feedback: Zendelix 1.0"), (mail.Action, mail.DataString, mail.GetStringExtra(Intent.ExtraSubject)));
                Assert.StartsWith("\r\n\r\nDevice: ", mail.GetStringExtra(Intent.ExtraText));
                Assert.EndsWith("\r\nApp: Zendelix 1.0", mail.GetStringExtra(Intent.ExtraText));
                var share = sent[3].ChosenIntent;
                Assert.Equal((Intent.ActionSend, "text/plain", "Check out Zendelix", "Zendelix - Songwriting tool. Band. Social network.\r\nhttp://www.musicapp.example/app/a/"),
                    (share.Action, share.Type, share.GetStringExtra(Intent.ExtraSubject), share.GetStringExtra(Intent.ExtraText)));
                Assert.Equal("Share via", sent[3].GetStringExtra(Intent.ExtraTitle));
            }
        }
    }
}
