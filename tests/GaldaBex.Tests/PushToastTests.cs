/*
 * Tests the push-toast path against a local TestServer. A JSON feed of notification entries is
 * served there, and its address is handed over through the CYRELIN_NOTIFICATION_SOURCE_URL
 * environment variable. PushToastDownloader is checked for what it fetches, drops and orders, and
 * PushToastProvider for what it passes on to a ToastScheduler. Entry builds one feed object whose
 * dates are relative to today. ServeFeed rewrites a {URL} marker to the server's own address, so
 * image links point back at the same server. Each test sets the variable before downloading,
 * because that variable is the only way the downloader is pointed at the server.
 */
using GaldaBex.Boundaries;
using GaldaBex.Toasts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using AppContext = GaldaBex.Toasts.AppContext;

namespace GaldaBex.Tests
{
    public class PushToastTests : AppTest
    {
        /// <summary>
        /// Served as /image.png. Only the identity of these bytes matters: a test compares the
        /// downloaded image file with them.
        /// </summary>
        private static readonly byte[] Image = { 137, 80, 78, 71, 1, 2, 3 };

        /// <summary>
        /// The title is pasted in as raw JSON, so callers pass a quoted string, or a bare value
        /// such as 7 to get a non-string title. The more text is appended after end_date, so it
        /// must begin with a comma. Dates use the sortable "s" format at midnight today plus the
        /// offsets. For example, -1 and 1 give an entry that runs from yesterday to tomorrow and so
        /// is live now.
        /// </summary>
        private static string Entry(string uuid, string title, string vendor, int startInDays, int endInDays, string more = "") =>
            $@"{{ ""uuid"": ""{uuid}"", ""title"": {title}, ""vendors"": [""{vendor}""], ""start_date"": ""{DateTime.Today.AddDays(startInDays):s}"", ""end_date"": ""{DateTime.Today.AddDays(endInDays):s}"" {more} }}";

        /// <summary>
        /// The feed is added to the dictionary only after the server exists, because every {URL} in
        /// it must be replaced by server.Url.
        /// </summary>
        private static TestServer ServeFeed(params string[] entries)
        {
            var files = new Dictionary<string, byte[]> { ["/image.png"] = Image };
            var server = new TestServer(files);
            files["/feed"] = Encoding.UTF8.GetBytes(("[" + string.Join(",", entries) + "]").Replace("{URL}", server.Url));
            Environment.SetEnvironmentVariable("CYRELIN_NOTIFICATION_SOURCE_URL", server.Url + "feed");
            return server;
        }

        /// <summary>
        /// Blocks on the asynchronous download and turns the result into a list, so tests can count
        /// and index it.
        /// </summary>
        private static List<PushToastData> Download() => new PushToastDownloader(new HttpClient()).GetToastDataAsync().Result.ToList();

        [Fact]
        public void Provider_SchedulesTheAppsTimelyToasts_WithTheirImages()
        {
            var awsc = new AppContext("awsc");
            ToastScheduler scheduler = NewScheduler(awsc);
            // Expected outcome: the first entry is kept even though the vendor's case differs, and
            // the second is kept because an end date of today still counts. The third ended
            // yesterday, the fourth starts tomorrow, and the fifth names another vendor, so those
            // three are dropped. "Torritix HS" is also accepted for awsc.
            using (TestServer server = ServeFeed(
                Entry("11111111-1111-1111-1111-111111111111", "\"For Torritix\"", "tORRITIX", -1, 1,
                      $@", ""body"": ""Body"", ""button_text"": ""Open"", ""url"": ""https://news.example/a"", ""image_url"": ""{{URL}}image.png"""),
                Entry("22222222-2222-2222-2222-222222222222", "\"Ends today\"", "Torritix HS", -3, 0),
                Entry("33333333-3333-3333-3333-333333333333", "\"Ended\"", "Torritix", -3, -1),
                Entry("44444444-4444-4444-4444-444444444444", "\"Not yet\"", "Torritix", 1, 3),
                Entry("55555555-5555-5555-5555-555555555555", "\"Other vendor\"", "Briveria", -1, 1)))
            using (var provider = new PushToastProvider(awsc, new PushToastDownloader(new HttpClient()), scheduler))
            {
                provider.Start();
                // The provider works in the background after Start, so the test waits until both
                // toasts are queued.
                WaitFor(() => Queued(scheduler).Length == 2);
                // The provider adds a locale query to the feed URL, and the test pins that locale
                // to en-US.
                Assert.Contains("/feed?locale=en-US", server.Requests);
            }

            ToastData[] toasts = Queued(scheduler);
            Assert.Equal(new[] { "Ends today", "For Torritix" }, toasts.Select(t => t.Title).OrderBy(t => t));
            ToastData first = toasts.Single(t => t.Title == "For Torritix");
            // The toast ID is the entry's uuid with its dashes removed:
            // 11111111-1111-1111-1111-111111111111 becomes 32 ones.
            Assert.Equal(("11111111111111111111111111111111", "Body", "Open", "https://news.example/a"),
                         (first.ID, first.Message, first.ActionButtonText, first.ActionButtonURL.AbsoluteUri));
            // The image is downloaded into a local file, and ImagePath points at that file.
            Assert.Equal(Image, File.ReadAllBytes(first.ImagePath));
        }

        [Fact]
        public void Provider_GivesUpAPollWhoseFeedDownloadFails()
        {
            var awsc = new AppContext("awsc");
            ToastScheduler scheduler = NewScheduler(awsc);
            using (TestServer server = ServeFeed(Entry("11111111-1111-1111-1111-111111111111", "\"A\"", "Torritix", -1, 1)))
            {
                // With CutOff set the feed download fails, and the poll must then queue nothing.
                server.CutOff = true;
                Poll(new PushToastProvider(awsc, new PushToastDownloader(new HttpClient()), scheduler));
            }
            Assert.Empty(Queued(scheduler));
        }

        [Fact]
        public void Downloader_DropsEntriesWithoutUuidDatesOrTitle_AndOrdersByStartDate()
        {
            // Expected survivors: the entry with a bad uuid, the blank title, the numeric title 7,
            // the entry without dates and the bare 42 are all dropped. Of the rest, Older (start
            // -2) sorts before Newer (start -1).
            using (ServeFeed(
                Entry("11111111-1111-1111-1111-111111111111", "\"Newer\"", "Torritix", -1, 1),
                Entry("not-a-uuid", "\"Bad uuid\"", "Torritix", -1, 1),
                Entry("22222222-2222-2222-2222-222222222222", "\" \"", "Torritix", -1, 1),
                Entry("33333333-3333-3333-3333-333333333333", "7", "Torritix", -1, 1),
                @"{ ""uuid"": ""44444444-4444-4444-4444-444444444444"", ""title"": ""No dates"" }",
                "42",
                Entry("55555555-5555-5555-5555-555555555555", "\"Older\"", "Torritix", -2, 1)))
            {
                Assert.Equal(new[] { "Older", "Newer" }, Download().Select(t => t.Title));
            }
        }

        [Fact]
        public void Downloader_GivesNothing_ForAnUnreachableFeedOrABodyThatIsNoArray()
        {
            // Nothing listens on the free port, so the connection fails, and an empty result is
            // expected rather than an exception.
            Environment.SetEnvironmentVariable("CYRELIN_NOTIFICATION_SOURCE_URL", $"http://127.0.0.1:{FreePort()}/feed");
            Assert.Empty(Download());

            var files = new Dictionary<string, byte[]> { ["/feed"] = Encoding.UTF8.GetBytes("{\"uuid\": 1}") };
            using (var server = new TestServer(files))
            {
                Environment.SetEnvironmentVariable("CYRELIN_NOTIFICATION_SOURCE_URL", server.Url + "feed");
                // A body that is a JSON object rather than an array also gives an empty result.
                Assert.Empty(Download());

                // An image that can't be had leaves its temp file empty.
                files["/feed"] = Encoding.UTF8.GetBytes("[" + Entry("11111111-1111-1111-1111-111111111111", "\"A\"", "Torritix", -1, 1, $@", ""image_url"": ""{server.Url}missing.png""") + "]");
                Assert.Equal(0, new FileInfo(Download().Single().ImagePath).Length);
            }
        }
    }
}
