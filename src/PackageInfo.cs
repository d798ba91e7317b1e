using System;
using System.Linq;
using Windows.Management.Deployment;

namespace GaldaBex
{
    class PackageInfo
    {
        /// <summary>
        /// The version of the package installed for the current user; 0.0 when none is.
        /// </summary>
        public Version GetPackageVersion(string packageFamilyName)
        {
            var package = new PackageManager().FindPackagesForUser("", packageFamilyName).FirstOrDefault();
            if (package == null)
            {
                return new Version();
            }
            var version = package.Id.Version;
            return new Version(version.Major, version.Minor, version.Build, version.Revision);
        }
    }
}
