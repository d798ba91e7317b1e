// Stand-in for the Windows toast platform (WinRT Windows.UI.Notifications): there is no Action
// Center here, so ToastNotifier.Show writes the toast's XML as one line to standard output, and
// toasts are always enabled.
using System;
using Windows.Data.Xml.Dom;

namespace Windows.UI.Notifications
{
    public enum NotificationSetting
    {
        Enabled
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }
    }

    public sealed class ToastNotifier
    {
        internal ToastNotifier()
        {
        }

        public NotificationSetting Setting => NotificationSetting.Enabled;

        public void Show(ToastNotification notification)
        {
            Console.WriteLine("toast: " + notification.Content.GetXml());
        }
    }
}
