namespace GaldaBex.Toasts
{
    using Microsoft.Win32;
    using GaldaBex.Utils;
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Windows.Data.Json;

    /// <summary>
    /// Queues toasts and shows at most one per timer tick, using a named mutex and a shared history
    /// file so several processes show each toast ID only once.
    /// </summary>
    internal sealed class ToastScheduler : IDisposable
    {
        private AppContext _appCtx;
        private ConcurrentQueue<ToastData> _toastQueue;
        private Timer _timer;
        private ToastNotificationCreator _notifCreator;
        private readonly TimeSpan _period;
        private readonly TimeSpan _startDelay;

        /// <summary>
        /// The history is a JSON array of toast IDs, compared case-insensitively; the file is
        /// shared by every process using this folder.
        /// </summary>
        private string _notificationHistoryFile => _appCtx.SharedDataFolderPath + @"/notif_history";
        /// <summary>
        /// The same fixed name is used in every process, so all of them serialize on one
        /// system-wide mutex.
        /// </summary>
        private string _historyFileMutexName = @"{78D6B18F-53E1-4326-A495-D489FF2F3E1E}";

        public ToastScheduler(AppContext appCtx, ToastNotificationCreator notifCreator)
        {
            _appCtx = appCtx;
            _notifCreator = notifCreator;
            _toastQueue = new ConcurrentQueue<ToastData>();
            // One toast at most per minute, after a 5 second start delay.
            _period = new TimeSpan(0, 1, 0);
            _startDelay = new TimeSpan(0, 0, 5);
        }

        public void Dispose()
        {
            Stop();
        }

        public void Start()
        {
            _timer = new Timer(OnSchedulerTimer,
                               null,
                               _startDelay,
                               _period);
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
        }

        public void Stop()
        {
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            _timer?.Dispose();
            _timer = null;
        }

        public bool Schedule(ToastData toastData)
        {
            return ConcurrentEnqueue(toastData);
        }

        /// <summary>
        /// Every process is supposed to call this function simultaneously. So it needs treatment for multiple processes.
        /// Other CyreLin client processes will show or do nothing with the given toast data.
        /// </summary>
        /// <param name="toastData"></param>
        /// <returns>
        /// Returns true if it has succesfully enqueued the toast data, false otherwise
        /// </returns>
        private bool ConcurrentEnqueue(ToastData toastData)
        {
            // Waits without a timeout, so scheduling blocks until any process holding the history
            // lock releases it.
            using (var mtx = new Mutex(false, _historyFileMutexName))
            {
                if (SimplyWaitOne(mtx, Timeout.InfiniteTimeSpan))
                {
                    bool enqueued = false;
                    // The history check and the enqueue happen under the lock; IgnoreHistory
                    // toasts are queued even if already shown.
                    if (toastData.IgnoreHistory || !HasShown(toastData))
                    {
                        _toastQueue.Enqueue(toastData);
                        enqueued = true;
                    }
                    mtx.ReleaseMutex();
                    return enqueued;
                }
                return false;
            }
        }

        private void Pause()
        {
            _timer?.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        private void Resume()
        {
            _timer?.Change(_startDelay, _period);
        }

        /// <summary>
        /// Locking stops the timer and unlocking restarts it with the start delay, so no toast is
        /// shown while the session is locked.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock)
            {
                Pause();
            }

            if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                Resume();
            }
        }

        private void OnSchedulerTimer(object state)
        {
            // An empty queue returns before the full-screen check, so that check only runs when
            // there is work.
            if (_toastQueue.Count == 0)
            {
                return;
            }

            if (!CanShowToast())
            {
                return;
            }

            // Another timer callback may have emptied the queue since the count check, so the
            // dequeue can still fail.
            if (!_toastQueue.TryDequeue(out ToastData td))
            {
                return;
            }

            // A toast that could not be consumed goes to the back of the queue, so one toast that
            // keeps failing does not block the others.
            if (!ConcurrentShowToast(td))
            {
                _toastQueue.Enqueue(td);
            }
        }

        /// <summary>
        /// Every process is supposed to call this function simultaneously. So it needs treatment for multiple processes.
        /// Other CyreLin client processes will show or do nothing with the given toast data.
        /// Also, this wrapper decouples file dependencies to the inner function from OnTimer.
        /// This function takes a toast data whether it has shown or not yet, it will just ignore if it has shown.
        /// </summary>
        /// <param name="toastData"></param>
        /// <returns>
        /// Returns true if it has successfully consumed the toast data, false otherwise
        /// </returns>
        private bool ConcurrentShowToast(ToastData toastData)
        {
            using (var mtx = new Mutex(false, _historyFileMutexName))
            {
                // A zero timeout means the lock is never waited for: if another process holds it,
                // this tick gives up and the toast is queued again.
                if (!SimplyWaitOne(mtx, TimeSpan.Zero))
                {
                    return false;
                }

                // A toast already in the history counts as consumed without being shown, so it
                // leaves the queue.
                bool showed = !toastData.IgnoreHistory && HasShown(toastData);
                if (!showed && _notifCreator.ShowToast(toastData))
                {
                    // History is only written after a successful show, so a failed show leaves the
                    // ID free to try again.
                    RememberShown(toastData);
                    showed = true;
                }
                mtx.ReleaseMutex();
                return showed;
            }
        }

        // Treat even when user has forgotten to release mutex explicitly
        private bool SimplyWaitOne(Mutex mtx, TimeSpan timeout)
        {
            try
            {
                return mtx.WaitOne(timeout);
            }
            catch (AbandonedMutexException)
            {
                // Treats an abandoned mutex as acquired, since this thread now owns it; callers
                // still release it.
                return true; // Just imagine something is locking it when its owner has been terminated by sigint, etc
            }
        }

        /// <summary>
        /// Criteria as of now:
        /// Screen Not Locked
        /// Fullscreen Not Foreground
        /// </summary>
        private bool CanShowToast()
        {
            if (WindowUtils.IsForegroundFullScreen())
            {
                return false;
            }
            return true;
        }

        private void RememberShown(ToastData toastData)
        {
            // A missing, unreadable or malformed file reads as an empty array, and the rewrite
            // below replaces it with this one ID.
            if (!JsonArray.TryParse(ReadTextFile(_notificationHistoryFile), out JsonArray history))
            {
                history = new JsonArray();
            }
            bool alreadyAdded = history
                .Where(jv => jv.ValueType == JsonValueType.String)
                .Select(jv => jv.GetString())
                .Any(tid => tid.Equals(toastData.ID, StringComparison.OrdinalIgnoreCase));

            if (alreadyAdded)
            {
                return;
            }
            history.Add(JsonValue.CreateStringValue(toastData.ID));
            // Creates the shared folder on first use, so the write does not fail on a missing
            // directory.
            Directory.CreateDirectory(Path.GetDirectoryName(_notificationHistoryFile));
            File.WriteAllText(_notificationHistoryFile, history.Stringify());
        }

        private bool HasShown(ToastData toastData)
        {
            if (!JsonArray.TryParse(ReadTextFile(_notificationHistoryFile), out JsonArray history))
            {
                return false;
            }

            return history
                .Where(jv => jv.ValueType == JsonValueType.String)
                .Select(jv => jv.GetString())
                .Any(s => s.Equals(toastData.ID, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Any read error yields an empty string, which fails to parse and so means no history.
        /// </summary>
        private static string ReadTextFile(string filePath)
        {
            try
            {
                return File.ReadAllText(filePath);
            }

            catch (Exception)
            {
                return "";
            }
        }
    }
}
