/*
 * Runs the built program as a separate mono process and reads its standard output. Starting with
 * /app awsc must print a toast line carrying the EULA launch arguments while the process keeps
 * running. An unknown or missing app id must print one line that lists the known ids, and the
 * process must exit with a nonzero code. Start points both feed variables at an unused local port,
 * so the child never reaches a real server.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace GaldaBex.Tests
{
    public class StartTests : AppTest
    {
        private Process Start(string arguments)
        {
            // UseShellExecute must be false for the stream redirection and for the
            // EnvironmentVariables overrides to take effect. The child otherwise inherits this
            // process's environment.
            var startInfo = new ProcessStartInfo("mono", $"\"{typeof(Program).Assembly.Location}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // The feeds point at a port where nothing listens.
            string nowhere = $"http://127.0.0.1:{FreePort()}/";
            startInfo.EnvironmentVariables["CYRELIN_NOTIFICATION_SOURCE_URL"] = nowhere;
            startInfo.EnvironmentVariables["CYRELIN_UPDATE_SOURCE_URL"] = nowhere;
            return Process.Start(startInfo);
        }

        [Fact]
        public void Start_ShowsTheEulaToast()
        {
            using (Process companion = Start("/app awsc"))
            {
                try
                {
                    // Reading runs on a separate task so that a child that never prints a toast
                    // fails after 60 seconds instead of hanging the test. If the stream ends
                    // first, line is null and the next assertion fails.
                    var firstToast = Task.Run(() =>
                    {
                        string line;
                        while ((line = companion.StandardOutput.ReadLine()) != null && !line.StartsWith("toast:"))
                        {
                        }
                        return line;
                    });
                    Assert.True(firstToast.Wait(TimeSpan.FromSeconds(60)), "no toast");
                    string line = firstToast.Result;
                    Assert.Contains("launch=\"eula_update|open_eula_page|https://eula.example/awsc|awsc|eula_update\"", line);
                    Assert.False(companion.HasExited);
                }
                finally
                {
                    // The companion is expected to keep running, so it is killed in finally even
                    // when an assertion fails.
                    companion.Kill();
                }
            }
        }

        [Fact]
        public void Start_WithoutAKnownApp_NamesTheIdsAndFails()
        {
            // Three cases: an unknown id, /app with no value after it, and no arguments at all.
            foreach (string arguments in new[] { "/app nosuch", "/app", "" })
            {
                using (Process companion = Start(arguments))
                {
                    // ReadToEnd comes before WaitForExit so a full output pipe cannot stall the
                    // child. Empty lines are removed so a trailing newline does not count, leaving
                    // exactly one line.
                    string[] output = companion.StandardOutput.ReadToEnd().Split('\n').Where(l => l != "").ToArray();
                    companion.WaitForExit();
                    Assert.Contains("awsc, obnenex, sonicstudio", Assert.Single(output));
                    Assert.NotEqual(0, companion.ExitCode);
                }
            }
        }
    }
}
