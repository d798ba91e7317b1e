/*
 * Fetches a JSON array of push notifications from a configurable endpoint and turns each
 * well-formed object into PushToastData, downloading any image to a local temp file.
 * GetToastDataAsync builds the request URL through GetSourceUrl, then maps each object through
 * ToastDataFromJson, which drops entries whose uuid or dates come back null or whose title is
 * blank. ToastDataFromJson blocks on GetImageFromJsonAsync for the image. The returned sequence is
 * lazy, so mapping and image downloads happen only when the caller enumerates it, and OrderBy
 * pulls in every entry before it yields the first. The cache of image paths is shared across polls
 * for the life of the instance.
 */
namespace GaldaBex.Toasts
{
    using GaldaBex.Boundaries;
    using GaldaBex.Utils;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Windows.Data.Json;

    /// <summary>
    /// Checks for the cms data and maps to toast data
    /// </summary>
    internal class PushToastDownloader
    {
        private HttpClient _httpClient;
        private readonly ConcurrentDictionary<Uri, string> _imagePaths = new ConcurrentDictionary<Uri, string>();

        public PushToastDownloader(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IEnumerable<PushToastData>> GetToastDataAsync()
        {
            Uri sourceUrl = GetSourceUrl();
            // Setting Query replaces any query string the source URL already carries with the
            // fixed locale parameter.
            UriBuilder builder = new UriBuilder(sourceUrl)
            {
                Query = "locale=en-US"
            };
            // Array items that are not objects are skipped and null mappings are filtered out, and
            // the rest sort by start date ascending; none of this runs until the result is
            // enumerated.
            return (await _httpClient.GetJsonArray(new Uri(builder.ToString())).ConfigureAwait(false))
                .Where(jv => jv.ValueType == JsonValueType.Object)
                .Select(jv => jv.GetObject())
                .Select(jo => ToastDataFromJson(jo))
                .Where(td => td != null)
                .OrderBy(st => st.StartDate);
        }

        /// <summary>
        /// The environment variable is used only when it is set to an absolute URI; an unset or
        /// malformed value falls back to the built-in endpoint.
        /// </summary>
        private static Uri GetSourceUrl()
        {
            string cyreLinNotificationUrl =
                Environment.GetEnvironmentVariable("CYRELIN_NOTIFICATION_SOURCE_URL");
            Uri cyreLinNotificationUri;
            if (cyreLinNotificationUrl != null &&
                Uri.TryCreate(cyreLinNotificationUrl, UriKind.Absolute, out cyreLinNotificationUri))
            {
                return cyreLinNotificationUri;
            }
            // Default to production url
            return new Uri("https://notifications.example/api/v1/companion/notifications");
        }

        private PushToastData ToastDataFromJson(JsonObject jo)
        {
            var uuid = jo.GetGuidFromJson("uuid");
            if (uuid == null)
            {
                return null;
            }

            var start_date = jo.GetDateTimeFromJson("start_date");
            if (start_date == null)
            {
                return null;
            }

            var end_date = jo.GetDateTimeFromJson("end_date");
            if (end_date == null)
            {
                return null;
            }

            string title = jo.GetStringFromJson("title");
            if (string.IsNullOrWhiteSpace(title))
            {
                return null;
            }

            var vendors = jo.GetStringArrayFromJson("vendors");
            CultureInfo locale = jo.GetCultureInfoFromJson("locale");
            string body = jo.GetStringFromJson("body");
            // This blocks on the download, so each entry with an image costs one synchronous fetch
            // while the sequence is being enumerated. A failed download surfaces as an
            // AggregateException to whoever enumerates it.
            string image_path = GetImageFromJsonAsync(jo, "image_url").Result;
            Uri url = jo.GetUriFromJson("url");
            string button_text = jo.GetStringFromJson("button_text");
            return new PushToastData
            {
                UUID = uuid.Value,
                Locale = locale,
                StartDate = start_date.Value,
                EndDate = end_date.Value,
                Title = title,
                Body = body,
                ImagePath = image_path,
                ButtonText = button_text,
                Url = url,
                TargetVendors = vendors.ToList()
            };
        }

        /// <summary>
        /// When the field yields no URI, this returns null without downloading anything. Otherwise
        /// it returns the cached temp path once the file has been written.
        /// </summary>
        private async Task<string> GetImageFromJsonAsync(JsonObject jo, string name)
        {
            Uri imageUri = jo.GetUriFromJson(name);
            if (imageUri == null)
            {
                return null;
            }
            // The image goes to a temp file, the same one for its URL on every poll, so polls
            // leave no new files behind; its path is what the toast gets.
            string localPath = _imagePaths.GetOrAdd(imageUri, uri => Path.GetTempFileName());
            await _httpClient.DownloadFileAsync(imageUri, localPath).ConfigureAwait(false);
            return localPath;
        }

    }
}
