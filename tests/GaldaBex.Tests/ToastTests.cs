/*
 * Exercises the toast pieces one by one: EULAToast queuing, ToastScheduler history across apps,
 * ToastNotificationCreator's XML, ToastNotificationActivator's handling of activation arguments,
 * and the pipe-separated action-argument format. Shown toasts and tracked events are checked
 * through ConsoleOutput. A line starting with "toast: " carries the toast XML, and lines starting
 * with "analytics: " carry the events. The argument format joins toast id, action id, URL, app id
 * and analytics id with "|". Both the five-field Toasts.ToastActionArgs and the four-field
 * Toast.ToastActionArgs are covered.
 */
using GaldaBex.Toasts;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using AppContext = GaldaBex.Toasts.AppContext;

namespace GaldaBex.Tests
{
    public class ToastTests : AppTest
    {
        /// <summary>
        /// Single throws unless exactly one toast line was printed. The text after the prefix must
        /// be well-formed XML.
        /// </summary>
        private static XElement ShownToast(ConsoleOutput output) =>
            XElement.Parse(output.Lines.Single(l => l.StartsWith("toast: ")).Substring("toast: ".Length));

        [Fact]
        public void EulaToast_IsQueuedOncePerApp_AndNeverWhereAVendorAccepted()
        {
            var awsc = new AppContext("awsc");
            ToastScheduler scheduler = NewScheduler(awsc);
            new EULAToast(awsc, scheduler).Show();
            // A second EULAToast for the same app, built with a fresh AppContext, adds nothing, so
            // the one-per-app rule is not tied to the context instance.
            new EULAToast(new AppContext("awsc"), scheduler).Show();
            ToastData toast = Assert.Single(Queued(scheduler));
            Assert.Equal(("eula_update", "Read more", "Dismiss", awsc.EulaUrl, true),
                         (toast.ID, toast.ActionButtonText, toast.DismissText, toast.ActionButtonURL, toast.IgnoreHistory));
            Assert.Contains("Cyberel Sound Center", toast.Message);

            // For obnenex, Show queues nothing at all.
            var obnenex = new AppContext("obnenex");
            scheduler = NewScheduler(obnenex);
            new EULAToast(obnenex, scheduler).Show();
            Assert.Empty(Queued(scheduler));
        }

        [Fact]
        public void Scheduler_ShowsAToastOnce_AcrossApps_UnlessItIgnoresHistory()
        {
            var awsc = new AppContext("awsc");
            using (var output = new ConsoleOutput())
            using (ToastScheduler scheduler = NewScheduler(awsc))
            {
                // Start is called before Schedule, and Schedule returns true when it accepts the
                // toast.
                scheduler.Start();
                Assert.True(scheduler.Schedule(new ToastData
                {
                    ID = "news_1", AnalyticID = "news", Title = "Title", Message = "Body", LogoPath = awsc.LogoPath,
                    ActionButtonID = "open", ActionButtonText = "Open", ActionButtonURL = new Uri("https://news.example/1"),
                    LaunchActionID = "launch", DismissText = "Later"
                }));
                // The test waits for the notification_shown event, which is printed once the toast
                // has been shown.
                WaitFor(() => output.Lines.Contains("analytics: notification_shown news"));

                XElement toast = ShownToast(output);
                // The launch field order is toast id, action id, URL, app id and analytics id. The
                // URL is empty here, giving "news_1|launch||awsc|news".
                Assert.Equal("news_1|launch||awsc|news", (string)toast.Attribute("launch"));
                Assert.Equal(new[] { "Title", "Body" }, toast.Descendants("text").Select(t => t.Value));
                // Each button's content text is joined with its arguments for comparison. The
                // dismiss button uses action id Dismiss and an empty URL.
                Assert.Equal(new[] { "Open|news_1|open|https://news.example/1|awsc|news", "Later|news_1|Dismiss||awsc|news" },
                             toast.Descendants("action").Select(a => a.Attribute("content").Value + "|" + a.Attribute("arguments").Value));
            }
            // After the scheduler is disposed, a shortcut named after CompanionAppName must exist
            // under Home/Programs. It must carry the activator GUID in braced "B" form and the
            // AppUserModelID.
            string shortcut = File.ReadAllText(Path.Combine(Home, "Programs", awsc.CompanionAppName + ".lnk"));
            Assert.Contains(awsc.ToastActivatorGuid.ToString("B"), shortcut);
            Assert.Contains("AppUserModelID=" + awsc.AppUserModelID, shortcut);

            ToastScheduler other = NewScheduler(new AppContext("sonicstudio"));
            // History is shared across apps and matches IDs regardless of case, so sonicstudio
            // refuses NEWS_1 after awsc showed news_1. IgnoreHistory skips that check.
            Assert.False(other.Schedule(new ToastData { ID = "NEWS_1" }));
            Assert.True(other.Schedule(new ToastData { ID = "news_1", IgnoreHistory = true }));
        }

        [Fact]
        public void Creator_LeavesOutEmptyActions_AndEscapesTheXml()
        {
            var awsc = new AppContext("awsc");
            using (var output = new ConsoleOutput())
            {
                // An empty ActionButtonText and a whitespace-only DismissText both count as
                // absent, so no action elements are written at all.
                Assert.True(new ToastNotificationCreator(awsc, new Analytics()).ShowToast(new ToastData
                {
                    ID = "a'b", AnalyticID = "a'b", Title = "<Tom> & \"Jerry\"", Message = "it's", LogoPath = awsc.LogoPath,
                    ImagePath = "/tmp/a&b.png", ActionButtonText = "", DismissText = " "
                }));
                XElement toast = ShownToast(output);
                // The parsed text equals the raw strings, which shows that <, &, quotes and
                // apostrophes were escaped in the XML.
                Assert.Equal(new[] { "<Tom> & \"Jerry\"", "it's" }, toast.Descendants("text").Select(t => t.Value));
                Assert.Equal("a'b|||awsc|a'b", (string)toast.Attribute("launch"));
                // Last() picks ImagePath's element from among the toast's image elements.
                Assert.Equal("/tmp/a&b.png", (string)toast.Descendants("image").Last().Attribute("src"));
                Assert.Empty(toast.Descendants("action"));
            }
        }

        [Fact]
        public void Activator_TracksDismiss_AndOpensOtherUrlsInTheBrowser()
        {
            // A browser stand-in of the test's own, which writes down the URL it was asked to open.
            string shell = Directory.CreateDirectory(Path.Combine(Home, "shell")).FullName;
            string opened = Path.Combine(shell, "opened");
            // The fake browser is a shell script named explorer.exe placed first on PATH. It
            // writes the URL it receives into the opened file, and chmod makes it executable.
            File.WriteAllText(Path.Combine(shell, "explorer.exe"), $"#!/bin/sh\necho \"$1\" > \"{opened}\"\n");
            System.Diagnostics.Process.Start("chmod", $"+x \"{shell}/explorer.exe\"").WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", shell + ":" + path);
            // The activator is built without arguments, so its Analytics instance is registered in
            // Program.IoC beforehand.
            Program.IoC.Register(() => new Analytics());

            using (var output = new ConsoleOutput())
            {
                // Arguments that don't parse carry nothing to track or open.
                new ToastNotificationActivator().OnActivated("", null, "aumid");
                // Two fields are too few to parse, so this call tracks nothing.
                new ToastNotificationActivator().OnActivated("eula_update|dismiss", null, "aumid");
                // The five-field dismiss call yields notification_dismissed eula_update. The open
                // call yields notification_activated with the action id, and it passes the URL to
                // the browser.
                new ToastNotificationActivator().OnActivated("eula_update|dismiss||awsc|eula_update", null, "aumid");
                new ToastNotificationActivator().OnActivated("eula_update|open_eula_page|https://eula.example/awsc|awsc|eula_update", null, "aumid");
                // The browser runs as a separate process, so the test waits until the file has
                // content.
                WaitFor(() => File.Exists(opened) && File.ReadAllText(opened) != "");
                Assert.Equal(new[] { "analytics: notification_dismissed eula_update", "analytics: notification_activated eula_update open_eula_page" }, output.Lines);
                Assert.Equal("https://eula.example/awsc", File.ReadAllText(opened).Trim());
            }
            Environment.SetEnvironmentVariable("PATH", path);
        }

        [Fact]
        public void ActionArgs_BothFormats_ParseWhatTheyWrite_AndFourFieldsTakeTheToastIdForAnalytics()
        {
            var args = new Toasts.ToastActionArgs("toast", "action", new Uri("https://a.example/x?y=1"), "awsc", "analytic");
            Toasts.ToastActionArgs parsed = Toasts.ToastActionArgs.Parse(args.ToString());
            // A round trip through ToString and Parse keeps all five fields, including a URL with
            // a query string.
            Assert.Equal(("toast", "action", args.URL, "awsc", "analytic"), (parsed.ToastID, parsed.ActionID, parsed.URL, parsed.AppId, parsed.AnalyticsId));

            var older = new Toast.ToastActionArgs("toast", "action", new Uri("https://a.example/"), "awsc");
            parsed = Toasts.ToastActionArgs.Parse(older.ToString());
            // A four-field string parsed by Toasts.ToastActionArgs takes the toast id as its
            // analytics id, so "toast" appears twice.
            Assert.Equal(("toast", "action", older.URL, "awsc", "toast"), (parsed.ToastID, parsed.ActionID, parsed.URL, parsed.AppId, parsed.AnalyticsId));
            Toast.ToastActionArgs olderParsed = Toast.ToastActionArgs.Parse(older.ToString());
            Assert.Equal(("toast", "action", older.URL, "awsc"), (olderParsed.ToastID, olderParsed.ActionID, olderParsed.URL, olderParsed.AppId));

            // Three fields are too few for either format, and Parse returns null.
            Assert.Null(Toasts.ToastActionArgs.Parse("toast|action|https://a.example/"));
        }
    }
}
