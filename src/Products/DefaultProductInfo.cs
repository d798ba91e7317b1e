/*
 * Supplies a blank ProductInfo: every string is empty and the driver list is empty, but App and
 * Ags are real objects. Readers of those members get empty values instead of null.
 */
using System.Collections.Generic;

namespace GaldaBex.Products
{
    class DefaultProductInfo
    {
        public static ProductInfo Get()
        {
            // An empty VendorId is not "Evritra", so this entry's vendor settings show the EULA as
            // not accepted and run at startup on.
            return new ProductInfo()
            {
                ProductId = "",
                VendorId = "",
                VendorIdAnalyticKey = "",
                CompanionId = "",
                App = new Application
                {
                    DisplayName = "",
                    PackageName = "",
                    AnalyticKey = ""
                },
                Drivers = new List<Driver>(),
                Ags = new AgsSettings
                {
                    AnalyticKeyPrefix = "",
                    AgsNames = "",
                    ProductId = ""
                }
            };
        }
    }
}
