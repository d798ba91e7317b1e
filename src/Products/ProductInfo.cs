/*
 * Holds one product's identifiers, app, drivers and AGS settings as a value type whose equality is
 * by ProductId.
 */
using System;
using System.Collections.Generic;

namespace GaldaBex.Products
{
    public partial struct ProductInfo : IEquatable<ProductInfo>
    {
        internal string CompanionId { get; set; }
        internal string ProductId { get; set; }
        internal string VendorId { get; set; }
        internal string VendorIdAnalyticKey { get; set; }

        internal Application App { get; set; }
        internal List<Driver> Drivers { get; set; }
        internal AgsSettings Ags { get; set; }

        /// <summary>
        /// This is computed from VendorId on every read and never cached, so a changed VendorId
        /// shows at once.
        /// </summary>
        internal VendorSettings VendorSettings => DefaultVendorSettings.GetVendorSettings(VendorId);
    }
}
