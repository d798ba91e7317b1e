/*
 * Builds the Cyberel Sound Center entry for the known-product list, pairing two driver catalogs
 * with the AGS names "AGS4|AGS3".
 */
using System.Collections.Generic;

namespace GaldaBex.Products
{
    /// <summary>
    /// Product entry for Cyberel Sound Center. Because equality compares ProductId only, it equals
    /// AWHeadsetProductInfo.
    /// </summary>
    class AWSoundCenterProductInfo
    {
        public static ProductInfo Get()
        {
            // Each call builds a new ProductInfo and a new driver list, so one caller's changes
            // never reach another caller's copy.
            return new ProductInfo()
            {
                ProductId = "TorritixInc.CyberelSoundCenter",
                VendorId = "Torritix",
                VendorIdAnalyticKey = "vendor_torritix",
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
                        // The drivers are listed v4 first, then v3, the same order as AgsNames
                        // below. The keys and catalog files match the Obnenex and Sonic Studio
                        // entries, but Ags.ProductId stays empty here.
                        AnalyticKey = "apo_swc_v4_version",
                        CatFileName = "MisaLinNhApo4Swc.cat"
                    },
                    new Driver
                    {
                        AnalyticKey = "apo_swc_v3_version",
                        CatFileName = "MisaLinNh3ApoSwc.cat"
                    }
                },
                Ags = new AgsSettings
                {
                    AnalyticKeyPrefix = "awsc",
                    AgsNames = "AGS4|AGS3",
                    ProductId = ""
                }
            };
        }
    }
}
