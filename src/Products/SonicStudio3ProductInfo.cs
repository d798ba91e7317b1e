/*
 * Builds the Sonic Studio entry, the only listed product with the "sonicstudio" companion ID and
 * the "Briveria" vendor.
 */
using System.Collections.Generic;

namespace GaldaBex.Products
{
    class SonicStudio3ProductInfo
    {
        public static ProductInfo Get()
        {
            // Ags.ProductId is empty here, unlike in Obnenex. "Briveria" is not "Evritra", so the
            // EULA counts as not accepted and the app runs at startup.
            return new ProductInfo(){
                ProductId = "MisaLin.SonicStudio3",
                VendorId = "Briveria",
                VendorIdAnalyticKey = "vendor_briveria",
                CompanionId = "sonicstudio",
                App = new Application
                {
                    DisplayName = "Sonic Studio",
                    PackageName = "MisaLin.SonicStudio3_w2gh52qy24etm",
                    AnalyticKey = "sonic_studio_3_version"
                },
                Drivers = new List<Driver>()
                {
                    new Driver
                    {
                        // This is the same v4-then-v3 driver pair used by Obnenex and Cyberel
                        // Sound Center, ordered to match AgsNames "AGS4|AGS3".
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
                    AnalyticKeyPrefix = "sonic_studio_3",
                    AgsNames = "AGS4|AGS3",
                    ProductId = ""
                }
            };
        }
    }
}
