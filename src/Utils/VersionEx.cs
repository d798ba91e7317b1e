/*
 * Parses version text and returns an empty Version (0.0) instead of null when the text is null or
 * malformed.
 */
using System;

namespace GaldaBex.Utils
{
    class VersionEx
    {
        public static Version ConvertStringToVersion(string versionStr)
        {
            if (Version.TryParse(versionStr, out var res))
            {
                return res;
            }
            return new Version();
        }
    }
}
