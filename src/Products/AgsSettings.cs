/*
 * Holds per-app settings as three internal strings: AnalyticKeyPrefix, AgsNames and ProductId.
 */
namespace GaldaBex.Products
{
    class AgsSettings
    {
        internal string AnalyticKeyPrefix { get; set; }
        internal string AgsNames { get; set; }
        internal string ProductId { get; set; }
    }
}
