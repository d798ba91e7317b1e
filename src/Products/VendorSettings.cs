/*
 * Holds two per-vendor flags: whether the EULA was already accepted and whether to run at startup.
 */
namespace GaldaBex.Products
{
    class VendorSettings
    {
        internal bool EulaAlreadyAccepted { get; set; }
        internal bool RunAtStartup { get; set; }
    }
}
