/*
 * Process helpers to relaunch the running executable with arguments, find another instance of the
 * same program that has a window, and bring same-named processes to the front.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace GaldaBex.Utils
{
    class ProcessUtils
    {
        public static Process StartMyExe(String arguments)
        {
            return Start(Assembly.GetExecutingAssembly().Location, arguments);
        }

        public static Process Start(String fileName, String arguments = "")
        {
            var pi = new ProcessStartInfo(fileName, arguments);
            var pr = new Process {StartInfo = pi};

            pr.Start();

            return pr;
        }

        public static Process GetInstanceWithWindow()
        {
            var myProcess = Process.GetCurrentProcess();

            // Matches by process name, skips the current process by Id and needs a nonzero main
            // window handle; returns null when nothing matches.
            return Process.GetProcessesByName(myProcess.ProcessName)
                .FirstOrDefault(p => p.Id != myProcess.Id && p.MainWindowHandle != IntPtr.Zero);
        }

        // bring our UI to foreground
        public static void BringAppToForeground(Process createdProcess)
        {
            try
            {
                // Every process with the same name is focused and then disposed, not only the
                // process passed in; any exception is swallowed.
                foreach (var p in Process.GetProcessesByName(createdProcess.ProcessName))
                {
                    WindowUtils.BringToForeground(p.MainWindowHandle);
                    p.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
