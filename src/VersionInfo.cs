/*
 * Asks a native library for the driver version of a catalog file. It falls back to an empty
 * Version when the name is empty, the entry point is missing or the text doesn't parse.
 */
using System;
using System.Runtime.InteropServices;
using GaldaBex.Utils;

namespace GaldaBex
{
    class VersionInfo
    {
        public static Version GetDriverVersion(string catFilename)
        {
            if (string.IsNullOrEmpty(catFilename))
            {
                return new Version();
            }

            try
            {
                // Only a missing entry point is caught here; other interop exceptions reach the
                // caller.
                return VersionEx.ConvertStringToVersion(NativeMethods.Driver_GetVersion(catFilename));
            }
            catch (EntryPointNotFoundException)
            {
                // silently fail
            }

            return new Version();
        }

        private class NativeMethods
        {
            /// <summary>
            /// Strings are marshaled as UTF-16 in both directions, using the cdecl convention.
            /// </summary>
            [DllImport("CyreLin.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.LPWStr)]
            internal static extern string Driver_GetVersion([MarshalAs(UnmanagedType.LPWStr)] string catFilename);
        }
    }
}
