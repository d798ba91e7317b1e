/*
 * Receives toast activations through COM, which are routed to this class by its Guid. It then
 * records them in analytics and acts on the action's URL.
 */
using DesktopNotifications;
using Microsoft.MinIoC;
using GaldaBex.Utils;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NotificationActivator = DesktopNotifications.NotificationActivator;

namespace GaldaBex.Toasts
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(INotificationActivationCallback))]
    [Guid("E196FA1B-305B-474A-B5DC-FEAB7B07BF0D")]
    [ComVisible(true)]
    public class ToastNotificationActivator : NotificationActivator
    {
        public static void Register(AppContext appContext)
        {
            // The AUMID and the activator GUID are registered with the launch argument "/app "
            // plus the companion ID. They must match the values ShowToast uses when it creates the
            // Start menu shortcut.
            DesktopNotificationManagerCompat.RegisterAumidAndComServer(appContext.AppUserModelID, appContext.ToastActivatorGuid, "/app " + appContext.CompanionId);
            DesktopNotificationManagerCompat.RegisterActivator<ToastNotificationActivator>(appContext.ToastActivatorGuid);
        }

        public override void OnActivated(string invokedArgs, NotificationUserInput userInput, string appUserModelId)
        {
            // Parse returns null on malformed input, which carries no action to track or open.
            ToastActionArgs argsData = ToastActionArgs.Parse(invokedArgs);
            if (argsData == null)
            {
                return;
            }
            Analytics analytics = Program.IoC.Resolve<Analytics>();
            // ShowToast tags its dismiss button with this enum name. The match ignores case, and a
            // dismissal is only tracked, never opened.
            if (argsData.ActionID.Equals(ToastWellKnownAction.Dismiss.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                // The null-conditional calls skip tracking when no Analytics instance is resolved,
                // without stopping the toast handling.
                analytics?.TrackNotificationDismissed(argsData.AnalyticsId);
                return;
            }

            analytics?.TrackNotificationActivated(argsData.AnalyticsId, argsData.ActionID);

            if (argsData.URL != null)
            {
                // An "nhnotif" URL reopens this program with the URL's local path as its argument
                // and brings its window forward. Any other scheme goes to URLNavigator.
                if (argsData.URL.Scheme == "nhnotif")
                {
                    // The using disposes the Process object once the window is brought forward.
                    using (Process process = ProcessUtils.StartMyExe(argsData.URL.LocalPath))
                    {
                        WindowUtils.BringToForeground(process.MainWindowHandle);
                    }
                }
                else
                {
                    URLNavigator.GoTo(argsData.URL);
                }
            }
        }
    }
}
