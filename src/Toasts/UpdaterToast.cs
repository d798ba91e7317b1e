/*
 * Checks every product on a timer for a newer app or driver version and queues at most one update
 * toast per tick. OnSchedulerTimer walks GetAvailableUpdates lazily, so UpdateFromProduct runs
 * product by product only until ToastScheduler.Schedule accepts one. A product yields an update
 * only when one of its drivers is installed and either the app or that driver is behind its
 * offered version. The toast ID embeds both offered versions, so a toast already recorded as shown
 * is refused and the next product is tried, while a newer version gets a fresh ID.
 */
namespace GaldaBex.Toasts
{
    using GaldaBex.Products;
    using GaldaBex.Resources;
    using GaldaBex.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Monitors available updates and composes toast notification for it.
    /// </summary>
    internal sealed class UpdaterToast : IDisposable
    {
        private readonly AppContext _appCtx;
        private Timer _schedulerTimer;
        private readonly ToastScheduler _toastScheduler;
        private readonly AppUpdater _appUpdater;
        private readonly DriverUpdater _driverUpdater;
        private readonly PackageInfo _pkgInfo;

        public UpdaterToast(AppContext appCtx, ToastScheduler toastScheduler, AppUpdater appUpdater, DriverUpdater driverUpdater, PackageInfo pkgInfo)
        {
            _appCtx = appCtx;
            _toastScheduler = toastScheduler;
            _appUpdater = appUpdater;
            _driverUpdater = driverUpdater;
            _pkgInfo = pkgInfo;
        }

        public void Dispose()
        {
            _schedulerTimer?.Dispose();
        }

        public void Start()
        {
            TimeSpan period = GetSchedulerPeriod();
            // The first check runs immediately and then repeats every period.
            _schedulerTimer = new Timer(OnSchedulerTimer, null, TimeSpan.Zero, period);
        }

        private TimeSpan GetSchedulerPeriod()
        {
            // Only the exact, case-sensitive value TRUE gives one minute; anything else gives 24
            // hours.
            string fastHeartbeat = Environment.GetEnvironmentVariable("CYRELIN_FAST_HEARTBEAT");
            if (fastHeartbeat != null && fastHeartbeat == "TRUE")
            {
                return new TimeSpan(0, 1, 0);
            }

            // Default to daily notification polling
            return new TimeSpan(24, 0, 0);
        }

        private void OnSchedulerTimer(object state)
        {
            // An exception that escapes a timer callback ends the process, so a failed poll is
            // given up and the next tick tries again.
            try
            {
                var availableUpdates = GetAvailableUpdates();
                foreach (var update in availableUpdates)
                {
                    // Schedule returns false when this ID is already in the shared history file,
                    // so the loop moves on to the next product instead of stopping.
                    if (ShowToast(_appCtx, update))
                    {
                        break;  // Shows only one toast
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private IEnumerable<UpdateDetails> GetAvailableUpdates()
        {
            return _appCtx.ProductInfoList.Select(p => UpdateFromProduct(p)).Where(u => u != null);
        }

        private UpdateDetails UpdateFromProduct(ProductInfo p)
        {
            // A version of 0.0, the default Version, counts as not installed, so an absent app
            // never reports an app update.
            Version currentAppVersion = _pkgInfo.GetPackageVersion(p.App.PackageName);
            Version updatedAppVersion = VersionEx.ConvertStringToVersion(_appUpdater.GetUpdateVersion(p.ProductId));
            var appUpdate = new
            {
                HasUpdate = currentAppVersion > new Version() && currentAppVersion < updatedAppVersion,
                UpdateVersion = updatedAppVersion
            };
            // This takes the first driver, in Drivers order, whose installed version exceeds 0.0.
            // Later drivers are not checked, and their versions never reach the toast.
            var driverUpdate = p.Drivers.Select(d =>
            {
                Version currentDriverVersion = VersionInfo.GetDriverVersion(d.CatFileName);
                Version updatedDriverVersion = VersionEx.ConvertStringToVersion(_driverUpdater.GetUpdateVersion(d.CatFileName));
                return new
                {
                    HasUpdate = (currentDriverVersion > new Version() && currentDriverVersion < updatedDriverVersion),
                    UpdateVersion = updatedDriverVersion,
                    IsInstalled = (currentDriverVersion > new Version())
                };
            }).Where(up => up.IsInstalled).FirstOrDefault();
            // Without an installed driver the product is skipped, even when the app itself is
            // outdated. Example: app 1.2 installed with 1.3 offered, and driver 2.0 installed with
            // 2.0 offered, gives an update carrying app 1.3 and driver 2.0.
            if (driverUpdate == null || (!appUpdate.HasUpdate && !driverUpdate.HasUpdate))
            {
                return null;
            }
            return new UpdateDetails
            {
                Product = p,
                UpdatedAppVersion = appUpdate.UpdateVersion,
                UpdatedDriverVersion = driverUpdate.UpdateVersion
            };
        }

        private bool ShowToast(AppContext appCtx, UpdateDetails update)
        {
            ToastData toastData = GetToastData(appCtx, update);
            return _toastScheduler.Schedule(toastData);
        }

        private static ToastData GetToastData(AppContext appCtx, UpdateDetails update)
        {
            string buttonName = "show_updates";
            // Escaping turns spaces into %20, giving
            // /app%20{CompanionId}%20/dialog%20/product%20{ProductId}. The same URL serves both
            // the button and a click on the toast body.
            string escapedParams = Uri.EscapeUriString(
                                           $"/app {appCtx.CompanionId} " +
                                           $"/dialog " +
                                           $"/product {update.Product.ProductId}");
            Uri buttonUrl = new Uri($"nhnotif:{escapedParams}");
            // The ID, for example update_available_{ProductId}_App1.3_Drv2.0, is the history key.
            // AnalyticID stays constant, so every update toast reports under one name.
            return new ToastData
            {
                ID = $"update_available_{update.Product.ProductId}_App{update.UpdatedAppVersion}_Drv{update.UpdatedDriverVersion}",
                Title = Resources.UpdaterToastMessage,
                LogoPath = appCtx.LogoPath,
                ActionButtonText = Resources.ShowUpdate,
                DismissText = Resources.SkipThisVersion,
                LaunchActionURL = buttonUrl,
                ActionButtonURL = buttonUrl,
                LaunchActionID = buttonName,
                ActionButtonID = buttonName,
                AnalyticID = "update_available"
            };
        }

        /// <summary>
        /// Carries one product together with its offered app and driver versions, both of which go
        /// into the toast ID.
        /// </summary>
        private class UpdateDetails
        {
            public ProductInfo Product;
            public Version UpdatedAppVersion;
            public Version UpdatedDriverVersion;
        }
    }
}
