/*
 * Creates or removes a per-user Start menu shortcut that launches the app with its companion ID.
 * Creation first removes a copy under the legacy folder, then keeps an existing shortcut as it is.
 * Otherwise it writes a new link that carries the app user model ID and the toast activator CLSID.
 */
using ShellLinkPlus;
using System;
using System.IO;

namespace GaldaBex.Utils
{
    static class StartMenuShortcutUtils
    {
        public static bool CreateStartMenuShortcut(string companionId, string appExePath, string shortcutName, string iconPath, string appUserModelID, Guid activatorGuid)
        {
            DeleteLegacyShortcut(shortcutName);

            string shortcutPath = GetShortcutPath(shortcutName);
            // An existing shortcut counts as success and is not rewritten, so changed arguments,
            // icon or IDs do not reach it.
            if (File.Exists(shortcutPath))
            {
                return true;
            }

            string shortcutDir = Path.GetDirectoryName(shortcutPath);
            if (!Directory.Exists(shortcutDir))
            {
                Directory.CreateDirectory(shortcutDir);
            }

            try
            {
                using (ShellLink shortcut = new ShellLink())
                {
                    shortcut.TargetPath = appExePath;
                    // For companionId "abc" the arguments are "/app abc /dialog".
                    shortcut.Arguments = $"/app {companionId} /dialog";
                    shortcut.AppUserModelID = appUserModelID;
                    // Format "B" writes the GUID in braces, e.g.
                    // "{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}".
                    shortcut.AppUserModelToastActivatorCLSID = activatorGuid.ToString("B");
                    shortcut.IconLocation = iconPath;
                    shortcut.Save(shortcutPath);
                    return true;
                }
            }
            catch
            {
                // Any failure while building or saving the link is reported only as false.
                return false;
            }
        }

        public static void DeleteStartMenuShortcut(string shortcutName)
        {
            // File.Delete does not throw when the file itself is absent.
            File.Delete(GetShortcutPath(shortcutName));
        }

        private static string GetShortcutPath(string shortcutName)
        {
            // Start menu Programs folder of the current user; a per-user folder where there is no
            // Start menu.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
            // GetFolderPath returns an empty string when the folder does not exist, which triggers
            // the LocalApplicationData\Programs fallback.
            if (path == "")
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs");
            }
            return Path.Combine(path, shortcutName + ".lnk");
        }

        private static void DeleteLegacyShortcut(string shortcutName)
        {
            // Try to delete shortcut in the legacy folder
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "MisaLin");
            string fullPath = Path.Combine(path, shortcutName + ".lnk");
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }
    }
}
