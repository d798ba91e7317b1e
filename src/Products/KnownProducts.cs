using System.Collections.Generic;

namespace GaldaBex.Products
{
    class KnownProducts
    {
        /// <summary>
        /// Six Obnenex entries differ only by vendor, and because equality compares ProductId only
        /// they are all equal to one another.
        /// </summary>
        public static readonly List<ProductInfo> KnownProductList = new List<ProductInfo>
        {
            Obnenex3ProductInfo.Get("PELRAVEL"),
            Obnenex3ProductInfo.Get("RalviLio"),
            Obnenex3ProductInfo.Get("Gigabyte"),
            Obnenex3ProductInfo.Get("Zenvalio"),
            Obnenex3ProductInfo.Get("Dalravia"),
            Obnenex3ProductInfo.Get("Evritra"),
            ObnenexForHeadsetProductInfo.Get(),
            AWSoundCenterProductInfo.Get(),
            AWHeadsetProductInfo.Get(),
            SonicStudio3ProductInfo.Get(),
        };
    }
}
