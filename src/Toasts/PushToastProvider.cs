/*
 * Polls the push notification source on a timer and queues the toasts that apply to this
 * installation. Each tick downloads the list and keeps entries that share at least one vendor id
 * with the app context. It then keeps those whose date window covers today and hands each one to
 * the ToastScheduler as ToastData. Stop expects Start to have run first; Dispose releases the
 * timer if it is still held.
 */
namespace GaldaBex.Toasts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    internal sealed class PushToastProvider : IDisposable
    {
        private AppContext _appCtx;
        private PushToastDownloader _downloader;
        private Timer _schedulerTimer;
        private ToastScheduler _toastScheduler;

        public PushToastProvider(AppContext appCtx, PushToastDownloader downloader, ToastScheduler toastScheduler)
        {
            _appCtx = appCtx;
            _downloader = downloader;
            _toastScheduler = toastScheduler;
        }

        public void Start()
        {
            TimeSpan period = GetSchedulerPeriod();
            // A zero due time runs the first poll at once on a thread-pool thread, then repeats it
            // every period.
            _schedulerTimer = new Timer(OnSchedulerTimer, null, TimeSpan.Zero, period);
        }

        private TimeSpan GetSchedulerPeriod()
        {
            string fastHeartbeat = Environment.GetEnvironmentVariable("CYRELIN_FAST_HEARTBEAT");
            // Only the exact, case-sensitive value TRUE selects the one-minute period; any other
            // value, including lowercase true, gets 24 hours.
            if (fastHeartbeat != null && fastHeartbeat == "TRUE")
            {
                return new TimeSpan(0, 1, 0);
            }

            // Default to daily notification polling
            return new TimeSpan(24, 0, 0);
        }

        public void Stop()
        {
            _schedulerTimer.Dispose();
            _schedulerTimer = null;
        }

        public void Dispose()
        {
            _schedulerTimer?.Dispose();
        }

        private void OnSchedulerTimer(object state) 
        {
            // Blocks the timer thread until the download finishes. An exception that escapes a
            // timer callback ends the process, so a failed poll is given up and the next tick
            // tries again.
            try
            {
                var list = _downloader.GetToastDataAsync().Result;
                foreach (var pushToast in FilterToastsByVendor(list))
                {
                    if (IsTimely(pushToast))
                    {
                        ShowPushToast(pushToast);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Vendor ids match case-insensitively, and a toast with an empty vendor list never passes.
        /// </summary>
        private IEnumerable<PushToastData> FilterToastsByVendor(IEnumerable<PushToastData> pushToasts)
        {
            return pushToasts.Where(td =>
                _appCtx.VendorIds.Intersect(td.TargetVendors, StringComparer.OrdinalIgnoreCase).Any()
            );
        }

        private void ShowPushToast(PushToastData pushToastData)
        {
            // Format N gives the 32 hex digits without hyphens. This string becomes the
            // scheduler's history key, so a UUID already recorded as shown is not queued again.
            string toastHash = pushToastData.UUID.ToString("N").ToLowerInvariant();
            ToastData toastData = new ToastData
            {
                ID = toastHash,
                AnalyticID = toastHash,
                Title = pushToastData.Title,
                Message = pushToastData.Body,
                ActionButtonText = pushToastData.ButtonText,
                ActionButtonURL = pushToastData.Url,
                LaunchActionURL = pushToastData.Url,
                LogoPath = _appCtx.LogoPath,
                ImagePath = pushToastData.ImagePath,
                ActionButtonID = "push_notification_button",
                LaunchActionID = "push_notification_launch",
                DismissText = null
            };
            // The returned flag is ignored, so a toast the scheduler rejects as already shown is
            // simply dropped.
            _toastScheduler.Schedule(toastData);
        }

        /// <summary>
        /// This compares against midnight today. A StartDate of today at 09:00 is therefore not yet
        /// timely today, while an EndDate of today at 09:00 still is.
        /// </summary>
        private static bool IsTimely(PushToastData selectedPushToast)
        {
            DateTime now = DateTime.Today;
            return selectedPushToast.StartDate <= now && selectedPushToast.EndDate >= now;
        }
    }
}
