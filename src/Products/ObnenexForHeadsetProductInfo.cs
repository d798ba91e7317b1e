using System.Collections.Generic;

namespace GaldaBex.Products
{
    /// <summary>
    /// Product entry for Obnenex for Headset. It shares the companion ID "obnenex" with the
    /// Obnenex entries but has its own product ID and package.
    /// </summary>
    class ObnenexForHeadsetProductInfo
    {
        public static ProductInfo Get()
        {
            return new ProductInfo()
            {
                ProductId = "MisaLin.ObnenexforHeadset",
                VendorId = "PELRAVEL HS",
                VendorIdAnalyticKey = "vendor_pelravel_hs",
                CompanionId = "obnenex",
                App = new Application
                {
                    DisplayName = "Obnenex for Headset",
                    PackageName = "MisaLin.ObnenexforHeadset_w2gh52qy24etm",
                    AnalyticKey = "obnenex_for_headset_version"
                },
                Drivers = new List<Driver>()
                {
                    new Driver
                    {
                        // One headset-specific driver, matched by its catalog file name.
                        AnalyticKey = "apo_swc_nhs_version",
                        CatFileName = "ObnenexHSApoSwc.cat"
                    }
                },
                Ags = new AgsSettings
                {
                    AnalyticKeyPrefix = "obnenex_for_headset",
                    AgsNames = "AGSNHS",
                    ProductId = ""
                }
            };
        }
    }
}
