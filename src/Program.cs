using GaldaBex.Boundaries;
using GaldaBex.Toasts;
using Microsoft.MinIoC;
using System;
using AppContext = GaldaBex.Toasts.AppContext;

namespace GaldaBex
{
    static class Program
    {
        /// <summary>
        /// The container that the toast activator resolves Analytics from.
        /// </summary>
        public static Container IoC { get; } = new Container();

        /// <summary>
        /// GaldaBex.exe /app &lt;companion id&gt; [/dialog] [/product &lt;product id&gt;]. The toast
        /// button and the shortcut pass the dialog arguments; they are accepted, and no dialog is
        /// part of this program.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            int appIndex = Array.IndexOf(args, "/app");
            string companionId = appIndex >= 0 && appIndex + 1 < args.Length ? args[appIndex + 1] : null;
            if (companionId == null || !AppContext.AppResources.ContainsKey(companionId))
            {
                Console.WriteLine($"Usage: GaldaBex.exe /app <id>, where <id> is one of: {string.Join(", ", AppContext.AppResources.Keys)}");
                return 1;
            }

            var appContext = new AppContext(companionId);
            var analytics = new Analytics();
            IoC.Register(() => analytics);
            ToastNotificationActivator.Register(appContext);

            var httpClient = new HttpClient();
            using (var toastScheduler = new ToastScheduler(appContext, new ToastNotificationCreator(appContext, analytics)))
            using (var pushToastProvider = new PushToastProvider(appContext, new PushToastDownloader(httpClient), toastScheduler))
            using (var updaterToast = new UpdaterToast(appContext, toastScheduler, new AppUpdater(httpClient), new DriverUpdater(httpClient), new PackageInfo()))
            {
                toastScheduler.Start();
                new EULAToast(appContext, toastScheduler).Show();
                pushToastProvider.Start();
                updaterToast.Start();
                System.Windows.Forms.Application.Run();
            }
            return 0;
        }
    }
}
