/*
 * Shows a one-time EULA toast when the app has a UI and no product's vendor has accepted the EULA.
 * The toast is handed to the ToastScheduler. An empty marker file in the data folder records that
 * it was scheduled, so later runs skip it.
 */
using GaldaBex.Products;
using GaldaBex.Resources;
using System;
using System.IO;
using System.Linq;

namespace GaldaBex.Toasts
{
    class EULAToast
    {
        AppContext _appContext;
        ToastScheduler _toastScheduler;

        public EULAToast(AppContext appContext, ToastScheduler toastScheduler)
        {
            this._appContext = appContext;
            this._toastScheduler = toastScheduler;
        }

        public void Show()
        {
            // Without UI support nothing is scheduled and no marker file is written.
            if (!_appContext.SupportUI)
            {
                return;
            }

            // Show now if the EULA has not been accepted.
            bool eulaAlreadyAccepted = _appContext.ProductInfoList.Any(pi => pi.VendorSettings.EulaAlreadyAccepted);
            // An empty ProductInfoList makes Any false, so the toast is still offered.
            if (!eulaAlreadyAccepted)
            {
                // This is the Default EULA Toast here.
                ToastData toastData = GetToastData(_appContext);
                if (!HasShown(_appContext, toastData))
                {
                    _toastScheduler.Schedule(toastData);
                    // The marker is written only after Schedule returns. If Schedule throws, no
                    // marker exists and the toast is tried again on the next run.
                    RememberAsShown(_appContext, toastData);
                }
            }
        }

        static ToastData GetToastData(AppContext appContext)
        {
            string toastId = "eula_update";
            string actionId = "open_eula_page";
            string title = GaldaBex.Resources.Resources.EULAToastTitle;
            // The EULAToastMessage resource is a format string whose {0} gets the app's display
            // name.
            string message = string.Format(GaldaBex.Resources.Resources.EULAToastMessage, appContext.DisplayName);
            string actionButtonTxt = GaldaBex.Resources.Resources.EULAToastReadMore;
            // The toast body and its button both open the EULA URL with the same action ID.
            Uri destinationUrl = appContext.EulaUrl;
            string dismissTxt = GaldaBex.Resources.Resources.EULAToastDismiss;

            return new ToastData()
            {
                ID = toastId,
                AnalyticID = toastId,
                Title = title,
                LogoPath = appContext.LogoPath,
                Message = message,
                ActionButtonText = actionButtonTxt,
                DismissText = dismissTxt,
                LaunchActionURL = destinationUrl,
                ActionButtonURL = destinationUrl,
                LaunchActionID = actionId,
                ActionButtonID = actionId,
                IgnoreHistory = true
            };
        }

        static bool HasShown(AppContext appContext, ToastData toastData)
        {
            return File.Exists(GetEULACookiePath(appContext, toastData));
        }

        static void RememberAsShown(AppContext appContext, ToastData toastData)
        {
            File.Create(GetEULACookiePath(appContext, toastData)).Dispose();
        }

        static string GetEULACookiePath(AppContext appContext, ToastData toastData)
        {
            // With toast ID "eula_update" this yields DataFolderPath + "\eula_update_cookie".
            // Changing the ID makes the toast show again.
            return appContext.DataFolderPath + "\\" + toastData.ID + "_cookie";
        }
    }
}
