using System;
using System.Collections.Generic;
using System.Globalization;

namespace GaldaBex.Toasts
{
    /// <summary>
    /// One entry of the notification feed; ImagePath is the downloaded image's temp file.
    /// </summary>
    internal class PushToastData
    {
        public Guid UUID;
        public CultureInfo Locale;
        public DateTime StartDate;
        public DateTime EndDate;
        public string Title;
        public string Body;
        public string ImagePath;
        public string ButtonText;
        public Uri Url;
        public List<string> TargetVendors;
    }
}
