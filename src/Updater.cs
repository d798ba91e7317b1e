using GaldaBex.Boundaries;
using GaldaBex.Utils;
using System;
using System.Linq;
using Windows.Data.Json;

namespace GaldaBex
{
    /// <summary>
    /// Asks the update server what it offers: a JSON array of entries such as
    /// {"product_id": "...", "version": "2.0.0.0"} for apps and {"cat_file": "...", "version": "4.1"}
    /// for drivers.
    /// </summary>
    abstract class Updater
    {
        private readonly HttpClient _httpClient;

        protected Updater(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// The newest version offered by the entries whose key has this value, regardless of case;
        /// null when none is offered.
        /// </summary>
        protected string GetNewestVersion(string key, string value)
        {
            return _httpClient.GetJsonArray(GetSourceUrl()).Result
                .Where(jv => jv.ValueType == JsonValueType.Object)
                .Select(jv => jv.GetObject())
                .Where(jo => string.Equals(jo.GetStringFromJson(key), value, StringComparison.OrdinalIgnoreCase))
                .Select(jo => jo.GetStringFromJson("version"))
                .Where(version => version != null)
                .OrderByDescending(VersionEx.ConvertStringToVersion)
                .FirstOrDefault();
        }

        private static Uri GetSourceUrl()
        {
            string updateUrl = Environment.GetEnvironmentVariable("CYRELIN_UPDATE_SOURCE_URL");
            if (updateUrl != null && Uri.TryCreate(updateUrl, UriKind.Absolute, out Uri updateUri))
            {
                return updateUri;
            }
            // Default to production url
            return new Uri("https://updates.example/api/v1/companion/updates");
        }
    }
}
