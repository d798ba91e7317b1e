using DesktopNotifications;
using GaldaBex.Utils;
using System;
using System.Diagnostics;
using System.Threading;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace GaldaBex.Toasts
{
    /// <summary>
    /// Builds and shows a Windows toast from ToastData. First it ensures a Start menu shortcut
    /// carrying the AUMID and activator GUID, then it checks the notifier's setting. Next it
    /// serializes each action as ToastActionArgs into the toast XML and records the toast in
    /// analytics. Exceptions are not caught and reach the caller. On every exit, when the app has
    /// no UI support, the shortcut is removed again.
    /// </summary>
    class ToastNotificationCreator
    {
        Analytics _analytics;
        AppContext _appContext;

        public ToastNotificationCreator(AppContext appContext, Analytics analytics)
        {
            this._analytics = analytics;
            _appContext = appContext;
        }

        public bool ShowToast(ToastData toastData)
        {
            try
            {
                // ShowToast stops with false if the shortcut cannot be created. The shortcut ties
                // the AUMID and the activator GUID registered in
                // ToastNotificationActivator.Register to this executable.
                bool isOK = StartMenuShortcutUtils.CreateStartMenuShortcut(
                            _appContext.CompanionId,
                            Process.GetCurrentProcess().MainModule.FileName, // Executable
                            _appContext.CompanionAppName, // Shortcut to create
                            _appContext.IconPath,  // Icon path
                            _appContext.AppUserModelID,
                            _appContext.ToastActivatorGuid);

                if (!isOK)
                {
                    return false;
                }

                // This wait of 4000 ms delays every toast by at least four seconds, placed between
                // shortcut creation and the notifier.
                Thread.Sleep(4000); // We have to wait a bit after the creation of the shortcut

                var notifier = DesktopNotificationManagerCompat.CreateToastNotifier();

                var setting = SafeGetSetting(notifier);
                // The toast is shown only while notifications are enabled. SafeGetSetting reports
                // Enabled when reading the setting throws, so a failed read still lets the toast
                // through.
                if (setting != NotificationSetting.Enabled)
                {
                    return false;
                }

                // All three action strings share the toast ID, companion ID and analytic ID. The
                // dismiss action has a null URL, so its URL segment is empty and OnActivated opens
                // nothing for it.
                var dismissAction = new ToastActionArgs(toastData.ID, ToastWellKnownAction.Dismiss.ToString(), null, _appContext.CompanionId, toastData.AnalyticID);
                var launchAction = new ToastActionArgs(toastData.ID, toastData.LaunchActionID, toastData.LaunchActionURL, _appContext.CompanionId, toastData.AnalyticID);
                var buttonAction = new ToastActionArgs(toastData.ID, toastData.ActionButtonID, toastData.ActionButtonURL, _appContext.CompanionId, toastData.AnalyticID);

                // An empty or null button text drops the button. The dismiss text and the image
                // are dropped for whitespace too, so a text of only spaces still gets an action
                // button but no dismiss button.
                string actionButton = string.IsNullOrEmpty(toastData.ActionButtonText) ?
                    "" : $@"<action
					            content='{XMLUtils.Escape(toastData.ActionButtonText)}'
                                arguments='{XMLUtils.Escape(buttonAction.ToString())}'
                                activationType='foreground'/>";
                string dismissButton = string.IsNullOrWhiteSpace(toastData.DismissText) ?
                    "" : $@"<action
                                content='{XMLUtils.Escape(toastData.DismissText)}'
                                arguments='{XMLUtils.Escape(dismissAction.ToString())}'
                                activationType='background'/>";
                string imageElem = string.IsNullOrWhiteSpace(toastData.ImagePath) ?
                    "" : $@"<image src='{XMLUtils.Escape(toastData.ImagePath)}'/>";

                // The launch attribute carries the launch action, so clicking the toast body is
                // handled like the action button, with its own action ID and URL.
                string toastXml = $@"<toast scenario='reminder' activationType='foreground' launch='{XMLUtils.Escape(launchAction.ToString())}'>
                        <visual>
                            <binding template='ToastGeneric'>
                                <text>{XMLUtils.Escape(toastData.Title)}</text>
                                <text>{XMLUtils.Escape(toastData.Message)}</text>
                                <image placement='appLogoOverride' src='{XMLUtils.Escape(toastData.LogoPath)}'/>
                                {imageElem}

                            </binding>
                        </visual>
                        <actions>

				            {actionButton}

                            {dismissButton}

                        </actions>
                    </toast>";

                XmlDocument doc = new XmlDocument();
                // LoadXml throws on malformed XML. The exception leaves ShowToast after the
                // finally block has run.
                doc.LoadXml(toastXml);

                var toast = new ToastNotification(doc);

                notifier.Show(toast);

                // The shown event is recorded only after notifier.Show returns. No shown event is
                // recorded when ShowToast returns false or throws.
                _analytics.TrackNotificationShown(toastData.AnalyticID);

                return true;
            }
            finally
            {
                // This runs after every exit, including a false return or an exception. Apps
                // without UI support keep the shortcut only while the toast is being shown.
                if (!_appContext.SupportUI)
                {
                    StartMenuShortcutUtils.DeleteStartMenuShortcut(_appContext.CompanionAppName); // To be restored when needed
                }
            }
        }

        static NotificationSetting SafeGetSetting(ToastNotifier notifier)
        {
            try
            {
                return notifier.Setting;
            }
            catch (Exception)
            {
                return NotificationSetting.Enabled;
            }
        }
    }
}
