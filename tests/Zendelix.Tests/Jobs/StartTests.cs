/*
 * Checks app start on a simulated device against the test backend. A start without a bundled bank
 * downloads the sound bank into the data folder and opens the home screen, and a second start on
 * the same folder keeps that file. A start with the backend stopped waits on a Retry dialog until
 * the backend is back.
 */
using System.IO;
using System.Linq;
using Android.App;
using Zendelix.Activities;
using Zendelix.Backend;
using Xunit;

namespace Zendelix.Tests.Jobs
{
    /// <summary>J1: the launcher loads the sound bank and the engine, then the home screen opens.</summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartDownloadsTheBankAndOpensHome_SecondStartReusesIt()
        {
            var folder = AppDevice.NewDataFolder();
            var bank = Path.Combine(folder, "external", "files", "data", "zendelix.sf2");
            using (var device = AppDevice.Start(dataFolder: folder, withBank: false))
            {
                // The downloaded file must have the server's full size, and no unfinished loading
                // activity may remain on the back stack.
                Assert.Equal(BackendServer.Sf2Size, new FileInfo(bank).Length);
                Assert.Contains(ActivityManager.BackStack, a => a is HomeActivity && !a.IsFinishing);
                Assert.DoesNotContain(ActivityManager.BackStack, a => a is LoadingActivity && !a.IsFinishing);
            }
            var downloaded = File.GetLastWriteTimeUtc(bank);

            using (var device = AppDevice.Start(dataFolder: folder, withBank: false))
            {
                Assert.IsType<HomeActivity>(device.Current);
                device.Find("drawerLayout");
                device.Find("listView");
                // An unchanged write time shows that the second start reused the bank instead of
                // downloading it again.
                Assert.Equal(downloaded, File.GetLastWriteTimeUtc(bank));
            }
        }

        [Fact]
        public void WithTheBackendDown_RetryContinuesOnceItIsBack()
        {
            var port = AppDevice.BackendPort;
            BackendServer.Stop();
            try
            {
                using (var device = AppDevice.Start(withBank: false))
                {
                    Assert.IsType<LoadingActivity>(device.Current);
                    Assert.Contains("Retry", ((AlertDialog)device.TopDialog).ButtonTexts);

                    BackendServer.Start(port);
                    device.Button("Retry");
                    // Retry is pressed only after the server runs again on the same port, and the
                    // wait limit is raised to 60000.
                    Assert.True(device.RunUntil(() => ActivityManager.BackStack.Any(a => a is HomeActivity), 60000));
                }
            }
            finally
            {
                // Starts the server again even when an assertion failed, so later tests have a
                // backend.
                BackendServer.Start(port);
            }
        }
    }
}
