using GaldaBex.Toasts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using AppContext = GaldaBex.Toasts.AppContext;

// The tests share standard output and environment variables, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GaldaBex.Tests
{
    /// <summary>
    /// Each test gets a new user data folder, which holds the apps' data folders, the toast
    /// history and the shortcuts.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly string Home = Path.Combine(Path.GetTempPath(), "galdabex-tests", Path.GetRandomFileName());

        protected AppTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
        }

        public virtual void Dispose()
        {
            if (Directory.Exists(Home))
            {
                Directory.Delete(Home, true);
            }
        }

        internal static ToastScheduler NewScheduler(AppContext appContext) =>
            new ToastScheduler(appContext, new ToastNotificationCreator(appContext, new Analytics()));

        internal static ToastData[] Queued(ToastScheduler scheduler) =>
            ((ConcurrentQueue<ToastData>)typeof(ToastScheduler).GetField("_toastQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scheduler)).ToArray();

        /// <summary>
        /// One poll of a push toast provider or an update toast, on this thread, as its timer runs it.
        /// </summary>
        internal static void Poll(object poller) =>
            poller.GetType().GetMethod("OnSchedulerTimer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(poller, new object[] { null });

        internal static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(100))
            {
                Assert.True(DateTime.Now < end, "timed out");
            }
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// Serves files from memory on 127.0.0.1 and records the paths and queries asked for. With
    /// CutOff, each body is cut off one byte short, as a dropped connection leaves it.
    /// </summary>
    sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly string Url = $"http://127.0.0.1:{AppTest.FreePort()}/";
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        public bool CutOff;

        public TestServer(Dictionary<string, byte[]> files)
        {
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context = await _listener.GetContextAsync();
                    Requests.Enqueue(context.Request.Url.PathAndQuery);
                    if (files.TryGetValue(context.Request.Url.AbsolutePath, out byte[] body))
                    {
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length - (CutOff ? 1 : 0));
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    if (CutOff)
                    {
                        context.Response.Abort();
                    }
                    else
                    {
                        context.Response.Close();
                    }
                }
            });
        }

        public void Dispose() => _listener.Close();
    }

    /// <summary>
    /// Captures standard output, where the toast and analytics stand-ins write.
    /// </summary>
    sealed class ConsoleOutput : IDisposable
    {
        private readonly TextWriter _original = Console.Out;
        private readonly StringWriter _text = new StringWriter();
        private readonly TextWriter _writer;

        public ConsoleOutput()
        {
            _writer = TextWriter.Synchronized(_text);
            Console.SetOut(_writer);
        }

        public string[] Lines
        {
            get
            {
                lock (_writer)
                {
                    return _text.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
        }

        public void Dispose() => Console.SetOut(_original);
    }
}
