/*
 * Win32 window helpers: one restores a minimized window and gives it focus; the other compares the
 * foreground window's rectangle with the primary screen to guess whether something is running full
 * screen.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GaldaBex.Utils
{
    class WindowUtils
    {
        private class NativeMethods
        {
            public const int SW_RESTORE = 9;

            [DllImport("User32.dll")]
            public static extern bool SetForegroundWindow(IntPtr handle);

            [DllImport("User32.dll")]
            public static extern bool ShowWindow(IntPtr handle, int nCmdShow);

            [DllImport("User32.dll")]
            public static extern bool IsIconic(IntPtr handle);

            [DllImport("User32.dll")]
            public static extern IntPtr GetForegroundWindow();

            [DllImport("User32.dll")]
            public static extern bool GetWindowRect(IntPtr handle, ref Rect rect);

            public struct Rect
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;
            }
        }

        public static void BringToForeground(IntPtr handle)
        {
            // A minimized window is restored first, so focusing it also makes it visible.
            if (NativeMethods.IsIconic(handle))
            {
                NativeMethods.ShowWindow(handle, NativeMethods.SW_RESTORE);
            }
            NativeMethods.SetForegroundWindow(handle);
        }

        // Note: This API is not 100% accurate and may classify the foreground as full screen in
        // certain configurations. It should be used sparingly to minimize the impacts
        public static bool IsForegroundFullScreen()
        {
            Screen primaryScreen = Screen.PrimaryScreen;
            NativeMethods.Rect foregroundRect = new NativeMethods.Rect();
            // The return value is ignored; if the call fails, the rectangle stays all zero and the
            // check below returns false.
            NativeMethods.GetWindowRect(NativeMethods.GetForegroundWindow(), ref foregroundRect);
            // Win32 gives edges, while Rectangle needs a size: Left 0, Top 0, Right 1920, Bottom
            // 1080 becomes width 1920 and height 1080.
            Rectangle foregroundRectangle = new Rectangle(
                foregroundRect.Left,
                foregroundRect.Top,
                foregroundRect.Right - foregroundRect.Left,
                foregroundRect.Bottom - foregroundRect.Top);
            // The window counts as full screen only when it covers all of the primary screen's
            // bounds; other monitors are ignored.
            return foregroundRectangle.Contains(primaryScreen.Bounds);
        }
    }
}
