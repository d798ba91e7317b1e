/*
 * Asks the Updater base for the newest offered version among update entries whose cat_file matches
 * the given file name.
 */
using GaldaBex.Boundaries;

namespace GaldaBex
{
    class DriverUpdater : Updater
    {
        public DriverUpdater(HttpClient httpClient) : base(httpClient)
        {
        }

        public string GetUpdateVersion(string catFileName) => GetNewestVersion("cat_file", catFileName);
    }
}
