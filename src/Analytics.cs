using System;

namespace GaldaBex
{
    /// <summary>
    /// Tracks what becomes of the toasts. The analytics service is not rebuilt here: each event is
    /// written as one line to standard output.
    /// </summary>
    class Analytics
    {
        public void TrackNotificationShown(string notificationId) => Track("notification_shown", notificationId);

        public void TrackNotificationActivated(string notificationId, string actionId) => Track("notification_activated", notificationId, actionId);

        public void TrackNotificationDismissed(string notificationId) => Track("notification_dismissed", notificationId);

        private static void Track(string eventName, params string[] values)
        {
            Console.WriteLine($"analytics: {eventName} {string.Join(" ", values)}");
        }
    }
}
