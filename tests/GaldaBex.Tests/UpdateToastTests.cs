/*
 * Tests UpdaterToast against a local update feed. The constructor serves /updates with app and
 * driver entries and points CYRELIN_UPDATE_SOURCE_URL at it. It also wires AppUpdater and
 * DriverUpdater over one HttpClient. Install fakes the installed app package and driver through
 * INSTALLED_PACKAGES, which the package stub reads, and CYRELIN_DRIVER_VERSIONS. xUnit builds a
 * fresh instance for each test, so every test gets its own server, scheduler and updater. Dispose
 * tears them down in order.
 */
using GaldaBex.Boundaries;
using GaldaBex.Toasts;
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;
using AppContext = GaldaBex.Toasts.AppContext;

namespace GaldaBex.Tests
{
    public class UpdateToastTests : AppTest
    {
        private const string Offered = "update_available_TorritixInc.CyberelSoundCenter_App2.0.0.0_Drv4.1.0.0";
        private readonly TestServer _server;
        private readonly AppContext _awsc = new AppContext("awsc");
        private readonly ToastScheduler _scheduler;
        private readonly UpdaterToast _updaterToast;

        public UpdateToastTests()
        {
            _server = new TestServer(new Dictionary<string, byte[]>
            {
                ["/updates"] = Encoding.UTF8.GetBytes(@"[
                    { ""product_id"": ""TorritixInc.CyberelSoundCenter"", ""version"": ""2.0.0.0"" },
                    { ""product_id"": ""torritixinc.cyberelsoundcenter"", ""version"": ""1.5"" },
                    { ""cat_file"": ""MisaLinNhApo4Swc.cat"", ""version"": ""4.1.0.0"" },
                    { ""cat_file"": ""AWHeadsetApoSwc.cat"", ""version"": ""1.0"" },
                    ""not an entry"" ]")
            });
            Environment.SetEnvironmentVariable("CYRELIN_UPDATE_SOURCE_URL", _server.Url + "updates");
            _scheduler = NewScheduler(_awsc);
            var httpClient = new HttpClient();
            _updaterToast = new UpdaterToast(_awsc, _scheduler, new AppUpdater(httpClient), new DriverUpdater(httpClient), new PackageInfo());
        }

        private static void Install(string appVersion, string driverVersion)
        {
            // The package family name must match exactly for the stub to find it. A null version
            // leaves the variable empty, so nothing counts as installed.
            Environment.SetEnvironmentVariable("INSTALLED_PACKAGES", appVersion == null ? "" : "TorritixInc.CyberelSoundCenter_htrsf667h5kn2=" + appVersion);
            Environment.SetEnvironmentVariable("CYRELIN_DRIVER_VERSIONS", driverVersion == null ? "" : "MisaLinNhApo4Swc.cat=" + driverVersion);
        }

        [Fact]
        public void UpdaterToast_SchedulesOneToastForTheNewestOfferedVersions()
        {
            Install("1.0.0.0", "4.0.0.0");
            _updaterToast.Start();
            WaitFor(() => Queued(_scheduler).Length > 0);
            ToastData toast = Assert.Single(Queued(_scheduler));
            Assert.Equal(Offered, toast.ID);
            // OriginalString keeps the exact text, in which the spaces between /app awsc /dialog
            // /product and the product id appear as %20.
            Assert.Equal("nhnotif:/app%20awsc%20/dialog%20/product%20TorritixInc.CyberelSoundCenter", toast.ActionButtonURL.OriginalString);
        }

        [Theory]
        [InlineData("1.0.0.0", "4.1.0.0", Offered)] // the app alone is older
        [InlineData("2.0.0.0", "4.0.0.0", Offered)] // the driver alone is older
        [InlineData("2.0.0.0", "4.1.0.0", null)] // nothing newer is offered
        [InlineData("1.0.0.0", null, null)] // no driver is installed
        [InlineData(null, null, null)] // nothing is installed
        public void UpdaterToast_ShowsAnUpdateOnlyForAnInstalledDriverAndSomethingNewer(string appVersion, string driverVersion, string expectedId)
        {
            Install(appVersion, driverVersion);
            Poll(_updaterToast);
            Assert.Equal(expectedId == null ? new string[0] : new[] { expectedId }, Array.ConvertAll(Queued(_scheduler), t => t.ID));
        }

        [Fact]
        public void UpdaterToast_GivesUpAPollWhoseDownloadFails()
        {
            Install("1.0.0.0", "4.0.0.0");
            // With the server cut off, the download fails and the poll must queue nothing.
            _server.CutOff = true;
            Poll(_updaterToast);
            Assert.Empty(Queued(_scheduler));
        }

        public override void Dispose()
        {
            // The updater, which Start set polling, is disposed before the server it polls.
            _updaterToast.Dispose();
            _server.Dispose();
            base.Dispose();
        }
    }
}
