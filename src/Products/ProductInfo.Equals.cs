/*
 * Two ProductInfo values are equal exactly when their ProductId strings match ordinally. Vendor,
 * drivers and every other field are ignored, and the hash uses the same key.
 */
namespace GaldaBex.Products
{
    public partial struct ProductInfo
    {
        public override bool Equals(object obj) => obj is ProductInfo && this == (ProductInfo)obj;
        public override int GetHashCode() => ProductId.GetHashCode();
        public static bool operator ==(ProductInfo left, ProductInfo right) => left.Equals(right);
        public static bool operator !=(ProductInfo left, ProductInfo right) => !(left == right);
        public bool Equals(ProductInfo other) => ProductId == other.ProductId;
    }
}
