using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Data.Json;

namespace GaldaBex.Boundaries
{
    /// <summary>
    /// The program's HTTP boundary. An error status, no connection or a timeout doesn't throw;
    /// other failures, such as a body cut off, reach the callers' timer callbacks, which give up
    /// that poll.
    /// </summary>
    internal class HttpClient
    {
        private static readonly System.Net.Http.HttpClient _client = new System.Net.Http.HttpClient();

        /// <summary>
        /// The body parsed as a JSON array; empty when the request fails or the body is no array.
        /// </summary>
        public async Task<JsonArray> GetJsonArray(Uri uri)
        {
            try
            {
                string body = await _client.GetStringAsync(uri).ConfigureAwait(false);
                return JsonArray.TryParse(body, out JsonArray result) ? result : new JsonArray();
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return new JsonArray();
            }
        }

        /// <summary>
        /// Writes the body to the file; a failed request leaves the file as it is.
        /// </summary>
        public async Task DownloadFileAsync(Uri uri, string filePath)
        {
            try
            {
                byte[] body = await _client.GetByteArrayAsync(uri).ConfigureAwait(false);
                File.WriteAllBytes(filePath, body);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
            }
        }
    }
}
