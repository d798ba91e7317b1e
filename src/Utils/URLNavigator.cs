using System;

namespace GaldaBex.Utils
{
    static class URLNavigator
    {
        /// <summary>
        /// Hands the URL to the Windows shell, which opens it in the browser.
        /// </summary>
        public static void GoTo(Uri url)
        {
            ProcessUtils.Start("explorer.exe", $"\"{url.AbsoluteUri}\"").Dispose();
        }
    }
}
