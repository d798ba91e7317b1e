using System.Collections.Generic;

namespace GaldaBex.Products
{
    /// <summary>
    /// Product entry for the headset variant of Cyberel Sound Center. It shares the product ID,
    /// companion ID and package with AWSoundCenterProductInfo but has its own vendor ID and driver.
    /// </summary>
    class AWHeadsetProductInfo
    {
        public static ProductInfo Get()
        {
            return new ProductInfo()
            {
                ProductId = "TorritixInc.CyberelSoundCenter",
                VendorId = "Torritix HS",
                VendorIdAnalyticKey = "vendor_torritix_hs",
                CompanionId = "awsc",
                App = new Application
                {
                    DisplayName = "Cyberel Sound Center",
                    PackageName = "TorritixInc.CyberelSoundCenter_htrsf667h5kn2",
                    AnalyticKey = "cyberel_sound_center_version"
                },
                Drivers = new List<Driver>()
                {
                    new Driver
                    {
                        // One headset-specific driver, matched by its catalog file name.
                        AnalyticKey = "apo_swc_awhs_version",
                        CatFileName = "AWHeadsetApoSwc.cat"
                    }
                },
                Ags = new AgsSettings
                {
                    AnalyticKeyPrefix = "awsc",
                    AgsNames = "AGSAWHS",
                    ProductId = ""
                }
            };
        }
    }
}
