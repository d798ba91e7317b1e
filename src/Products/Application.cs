namespace GaldaBex.Products
{
    /// <summary>
    /// The app package of a product.
    /// </summary>
    class Application
    {
        internal string DisplayName { get; set; }
        internal string PackageName { get; set; }
        internal string AnalyticKey { get; set; }
    }
}
