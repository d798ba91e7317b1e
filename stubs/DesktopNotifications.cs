// Stand-in for the DesktopNotifications compat layer and for Windows' COM activation of toasts.
// Once an activator is registered, each line read from standard input is the arguments string of
// a clicked toast (its launch or an action's arguments, as the toast's XML has them) and is handed
// to a new activator's OnActivated with the registered AUMID. An exception from it is printed, as
// COM would return a failure, and reading goes on.
using System;
using System.Threading;
using Windows.UI.Notifications;

namespace DesktopNotifications
{
    public interface INotificationActivationCallback
    {
    }

    public sealed class NotificationUserInput
    {
    }

    public abstract class NotificationActivator : INotificationActivationCallback
    {
        public abstract void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId);
    }

    public static class DesktopNotificationManagerCompat
    {
        private static string _appUserModelId;

        public static void RegisterAumidAndComServer(string appUserModelId, Guid activatorGuid, string arguments)
        {
            _appUserModelId = appUserModelId;
        }

        public static void RegisterActivator<T>(Guid activatorGuid) where T : NotificationActivator, new()
        {
            new Thread(() =>
            {
                string arguments;
                while ((arguments = Console.In.ReadLine()) != null)
                {
                    try
                    {
                        new T().OnActivated(arguments, new NotificationUserInput(), _appUserModelId);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine($"activation failed: {e}");
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public static ToastNotifier CreateToastNotifier() => new ToastNotifier();
    }
}
