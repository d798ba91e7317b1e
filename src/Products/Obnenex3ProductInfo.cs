using System;
using System.Collections.Generic;

namespace GaldaBex.Products
{
    class Obnenex3ProductInfo
    {
        /// <summary>
        /// VendorIdAnalyticKey is the vendor ID in lowercase with a prefix, e.g. "RalviLio" becomes
        /// "vendor_ralvilio". A null vendorId throws here.
        /// </summary>
        public static ProductInfo Get(string vendorId)
        {
            return new ProductInfo
            {
                CompanionId = "obnenex",
                ProductId = "MisaLin.Obnenex",
                VendorId = vendorId,
                VendorIdAnalyticKey = $"vendor_{vendorId.ToLowerInvariant()}",
                App = new Application
                {
                    DisplayName = "Obnenex",
                    PackageName = "MisaLin.Obnenex_w2gh52qy24etm",
                    AnalyticKey = "obnenex3_version"
                },
                Drivers = new List<Driver>()
                {
                    new Driver
                    {
                        // The same two-driver list as the Sonic Studio and Cyberel Sound Center
                        // entries.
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
                    AnalyticKeyPrefix = "obnenex3",
                    AgsNames = "AGS4|AGS3",
                    ProductId = "MisaLin.Obnenex"
                }
            };
        }
    }
}
