namespace GaldaBex.Products
{
    /// <summary>
    /// A driver of a product, matched by its catalog file name.
    /// </summary>
    class Driver
    {
        internal string AnalyticKey { get; set; }
        internal string CatFileName { get; set; }
    }
}
