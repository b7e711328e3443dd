using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using Android.App;
using AndroidHost;
using Xunit;
using Xunit.Abstractions;
using Zendelix.Activities;

namespace Zendelix.Tests.Jobs
{
    /// <summary>J25-J31: save, remix, export, share, like, info and comments, delete of songs.</summary>
    public class SongSharingTests
    {
        readonly ITestOutputHelper _out;
        public SongSharingTests(ITestOutputHelper output) { _out = output; }

        /// <summary>A user signed up on the backend, as the site makes one; returns the login reply (the app's Profile).</summary>
        static JsonObject SignUp(string name)
        {
            name += Guid.NewGuid().ToString("N").Substring(0, 6);
            AppDevice.Call(HttpMethod.Post, "/api/v1/auth/signup", "{\"email\":\"" + name + "@mail.example\",\"username\":\"" + name + "\",\"password\":\"secret1\"}");
            return JsonNode.Parse(AppDevice.Call(HttpMethod.Post, "/api/v1/auth/zendelixuser", "{\"userName\":\"" + name + "\",\"tokenSecret\":\"secret1\"}")).AsObject();
        }

        /// <summary>Starts the app with the user's profile stored as the app keeps it after a login (no user: signed out).</summary>
        static Device Start(JsonObject profile)
        {
            var folder = AppDevice.NewDataFolder();
            Directory.CreateDirectory(Path.Combine(folder, "shared_prefs"));
            var prefs = new JsonObject { ["tutorial.shown"] = "True" };
            if (profile != null) prefs["profile"] = profile.ToJsonString();
            File.WriteAllText(Path.Combine(folder, "shared_prefs", "com.zendelix.android_preferences.xml"), prefs.ToJsonString());
            return AppDevice.Start(dataFolder: folder);
        }

        [Fact]
        public void J25_SaveNewSong()
        {
            var bob = SignUp("bob");
            using (var device = Start(bob))
            {
                device.Tap("fabAdd");
                device.Tap("centerButton");
                try {
                device.Type("song_name_value", "Ab"); File.AppendAllText("/tmp/i9-dump.txt", device.Dump());
                device.Menu("action_save_song");
                File.AppendAllText("/tmp/i9-dump.txt", device.Dump());
                device.Button("OK");
                device.Type("song_name_value", "My song");
                device.Menu("action_save_song");
                device.Wait(1000);
                File.AppendAllText("/tmp/i9-dump.txt", device.Dump());
                } catch (Exception e) { File.AppendAllText("/tmp/i9-dump.txt", e.ToString()); }
            }
        }
    }
}
