using GaldaBex.Products;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Resources;

namespace GaldaBex.Toasts
{
    /// <summary>
    /// The companion app chosen on the command line: what its resources and the known products
    /// say of it, and where its files are kept.
    /// </summary>
    public class AppContext
    {
        /// <summary>
        /// Each companion ID with the resources of its app.
        /// </summary>
        internal static readonly Dictionary<string, ResourceManager> AppResources = new Dictionary<string, ResourceManager>
        {
            { "awsc", Resources.Apps.AWSC.AWSC.ResourceManager },
            { "obnenex", Resources.Apps.Obnenex.Obnenex.ResourceManager },
            { "sonicstudio", Resources.Apps.SonicStudio.SonicStudio.ResourceManager },
        };

        public AppContext(string companionId)
        {
            ResourceManager resources = AppResources[companionId];
            CompanionId = companionId;
            DisplayName = resources.GetString("DisplayName");
            EulaUrl = new Uri(resources.GetString("EulaUrl"));
            SupportUI = bool.Parse(resources.GetString("SupportUI"));
            ToastActivatorGuid = Guid.Parse(resources.GetString("ToastActivatorGuid"));
            CompanionAppName = resources.GetString("ExeName");
            AppUserModelID = "GaldaBex." + CompanionAppName;
            ProductInfoList = KnownProducts.KnownProductList.Where(p => p.CompanionId == companionId).ToList();
            VendorIds = ProductInfoList.Select(p => p.VendorId).ToList();

            // One folder for all three apps, which holds the toast history, and one for each app.
            SharedDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GaldaBex");
            DataFolderPath = Path.Combine(SharedDataFolderPath, companionId);
            Directory.CreateDirectory(DataFolderPath);

            // The toast and the shortcut take their art from files.
            LogoPath = Path.Combine(DataFolderPath, "Logo.png");
            ((Bitmap)resources.GetObject("Logo")).Save(LogoPath, ImageFormat.Png);
            IconPath = Path.Combine(DataFolderPath, "Icon.ico");
            using (FileStream iconFile = File.Create(IconPath))
            {
                ((Icon)resources.GetObject("Icon")).Save(iconFile);
            }
        }

        public string CompanionId { get; }
        public string DisplayName { get; }
        public Uri EulaUrl { get; }
        public bool SupportUI { get; }
        public Guid ToastActivatorGuid { get; }
        public string CompanionAppName { get; }
        public string AppUserModelID { get; }
        public List<ProductInfo> ProductInfoList { get; }
        public List<string> VendorIds { get; }
        public string DataFolderPath { get; }
        public string SharedDataFolderPath { get; }
        public string LogoPath { get; }
        public string IconPath { get; }
    }
}
