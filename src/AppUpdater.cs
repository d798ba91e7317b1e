/*
 * Asks the Updater base for the newest offered version among update entries whose product_id
 * matches the given id.
 */
using GaldaBex.Boundaries;

namespace GaldaBex
{
    class AppUpdater : Updater
    {
        public AppUpdater(HttpClient httpClient) : base(httpClient)
        {
        }

        public string GetUpdateVersion(string productId) => GetNewestVersion("product_id", productId);
    }
}
