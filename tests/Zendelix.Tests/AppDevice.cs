using System;
using System.IO;
using System.Net.Http;
using System.Text;
using AndroidHost;
using Zendelix.Backend;
using Zendelix.Helpers;
using Zendelix.Services;

namespace Zendelix.Tests
{
    /// <summary>
    /// The app started on the stand-in device as Android starts it, each time over a new data
    /// folder, against one backend replacement for the test process. Ending a device ends the app's
    /// process: what lives in statics for that process is dropped.
    /// </summary>
    static class AppDevice
    {
        static readonly string Root = Path.Combine(AppContext.BaseDirectory, "test-data");
        static readonly string BankCopy = Path.Combine(Root, "bank.sf2");
        public static int BackendPort { get; private set; }
        public static string BackendUrl => "http://127.0.0.1:" + BackendPort;

        static AppDevice()
        {
            foreach (var earlier in Directory.Exists(Root) ? Directory.GetDirectories(Root) : new string[0])
                Directory.Delete(earlier, true);
            BackendPort = new Uri(BackendServer.Start()).Port;
            Environment.SetEnvironmentVariable("ZENDELIX_SERVICE_URL", BackendUrl);
            Environment.SetEnvironmentVariable("ZENDELIX_SF2_URL", BackendUrl + "/gs.sf2");
            Device.ProcessEnded += () =>
            {
                Container.Instance.Reset();
                CacheFactory.CleanUp();
                LocalStorage.CleanUp();
                NoteService.Notation = Notation.English;
                ScaleService.ScaleDegreeNotation = ScaleDegreeNotation.Roman;
                typeof(BaseApplication).GetField("_activityInstanceCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
            };
        }

        public static string NewDataFolder() => Path.Combine(Root, Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Starts the app; unless downloading is what a test looks at, the bank that an earlier
        /// start downloaded is on the card already, as a user may put it there.
        /// </summary>
        public static Device Start(string link = null, string dataFolder = null, bool withBank = true, Android.OS.Bundle extras = null)
        {
            dataFolder = dataFolder ?? NewDataFolder();
            // A new process has no services yet, whatever a test of the core services left.
            Container.Instance.Reset();
            if (withBank && File.Exists(BankCopy) && !File.Exists(Path.Combine(dataFolder, "sdcard", "zendelix.sf2")))
            {
                Directory.CreateDirectory(Path.Combine(dataFolder, "sdcard"));
                File.CreateSymbolicLink(Path.Combine(dataFolder, "sdcard", "zendelix.sf2"), BankCopy);
            }
            // A new process: nothing of an earlier one (or of the core tests) is registered.
            Container.Instance.Reset();
            // Each test's device is held upright, whatever an earlier test turned.
            Android.Content.Res.Resources.System.Configuration.Orientation = Android.Content.Res.Orientation.Portrait;
            var device = Device.Start(dataFolder, link, extras);
            device.RunUntil(() => !(device.Current is Activities.LoadingActivity) || device.TopDialog != null, 60000);
            var bank = Path.Combine(dataFolder, "external", "files", "data", "zendelix.sf2");
            if (!File.Exists(BankCopy) && File.Exists(bank))
                File.Copy(bank, BankCopy);
            return device;
        }

        /// <summary>A call to the backend replacement, as another user or the site would make it.</summary>
        public static string Call(HttpMethod method, string path, string json = null, string token = null)
        {
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(method, BackendUrl + path);
                if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                if (token != null) request.Headers.TryAddWithoutValidation("authorization", "SNGTV " + token);
                var response = client.SendAsync(request).GetAwaiter().GetResult();
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }
    }
}
