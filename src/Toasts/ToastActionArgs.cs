using System;

namespace GaldaBex.Toasts
{
    /// <summary>
    /// Carries a toast action as one '|'-joined string. The string goes into the toast XML and
    /// comes back through OnActivated.
    /// </summary>
    public class ToastActionArgs
    {
        public ToastActionArgs(string toastId, string actionId, Uri url, string appId, string analyticsId)
        {
            ToastID = toastId;
            ActionID = actionId;
            URL = url;
            AppId = appId;
            AnalyticsId = analyticsId;
        }

        public string ToastID { get; }
        public string ActionID { get; }
        public Uri URL { get; }
        public string AppId { get; }
        public string AnalyticsId { get; }

        public override string ToString()
        {
            // The fields are written in the order toast, action, URL, app, analytics. A null URL
            // becomes an empty segment. The string round-trips through Parse only if no part
            // contains '|'.
            return ToastID + '|' + ActionID + '|' + URL?.AbsoluteUri + '|' + AppId + '|' + AnalyticsId;
        }

        public static ToastActionArgs Parse(string stringArgs)
        {
            if (string.IsNullOrWhiteSpace(stringArgs))
            {
                return null;
            }
            // Split always yields at least one element, so the toast ID is never null. Empty
            // segments come back as "", not null.
            string[] args = stringArgs.Split('|');

            string toastId = GetArg(args, 0);
            if (toastId == null)
            {
                return null;
            }

            string actionId = GetArg(args, 1);
            // Missing segments return null: fewer than two segments means no action, and fewer
            // than four means no app ID. Either way the result is null.
            if (actionId == null)
            {
                return null;
            }

            string url = GetArg(args, 2);
            // Uri.IsWellFormedUriString is false for an empty or relative URL, so "a|b||c" parses
            // with a null URL.
            Uri uri = Uri.IsWellFormedUriString(url, UriKind.Absolute) ? new Uri(url) : null;

            string appId = GetArg(args, 3);
            if (appId == null)
            {
                return null;
            }

            // A fifth segment that is absent falls back to the toast ID. For "t|a||app" the
            // analytics ID is "t".
            string analyticsId = GetArg(args, 4) ?? toastId;

            return new ToastActionArgs(toastId, actionId, uri, appId, analyticsId);
        }

        /// <summary>
        /// The parameter order differs from the five-argument constructor: action ID comes first,
        /// then toast ID.
        /// </summary>
        public ToastActionArgs(string actionId, string toastId, string analyticsId, Uri url)
        {
            ActionID = actionId;
            ToastID = toastId;
            URL = url;
            AppId = AppId;
            AnalyticsId = analyticsId;
        }

        static string GetArg(string[] args, int idx)
        {
            if (args.Length <= idx )
            {
                return null;
            }

            return args[idx];
        }
    }
}
