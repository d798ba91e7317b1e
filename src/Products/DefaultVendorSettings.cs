namespace GaldaBex.Products
{
    class DefaultVendorSettings
    {
        /// <summary>
        /// Only "Evritra" counts as having accepted the EULA, and it is also the only vendor that
        /// does not run at startup. The match is case-sensitive.
        /// </summary>
        public static VendorSettings GetVendorSettings(string vendorId)
		{
			VendorSettings vendorSettings = new VendorSettings()
			{
				EulaAlreadyAccepted = (vendorId == "Evritra"),
				RunAtStartup = (vendorId != "Evritra"),
			};
			return vendorSettings;
		}
    }
}
