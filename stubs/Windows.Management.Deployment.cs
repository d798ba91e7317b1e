// Stand-in for the Windows package manager (WinRT Windows.Management.Deployment and the package
// types of Windows.ApplicationModel): the packages installed for the user are those that the
// environment variable INSTALLED_PACKAGES lists, as "FamilyName=1.2.3.4;OtherFamilyName=2.0".
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel;

namespace Windows.ApplicationModel
{
    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;
    }

    public sealed class PackageId
    {
        public PackageVersion Version { get; internal set; }
    }

    public sealed class Package
    {
        public PackageId Id { get; internal set; }
    }
}

namespace Windows.Management.Deployment
{
    public sealed class PackageManager
    {
        /// <summary>
        /// This stub ignores userSecurityId and reads only INSTALLED_PACKAGES. In WinRT that
        /// argument chooses the user, and an empty string means the current user.
        /// </summary>
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            string installed = Environment.GetEnvironmentVariable("INSTALLED_PACKAGES") ?? "";
            return installed.Split(';')
                .Select(entry => entry.Split('='))
                .Where(pair => pair.Length == 2 && pair[0] == packageFamilyName && Version.TryParse(pair[1], out _))
                .Select(pair => Version.Parse(pair[1]))
                .Select(v => new Package
                {
                    Id = new PackageId
                    {
                        Version = new PackageVersion
                        {
                            Major = (ushort)v.Major,
                            Minor = (ushort)v.Minor,
                            Build = (ushort)Math.Max(v.Build, 0),
                            Revision = (ushort)Math.Max(v.Revision, 0)
                        }
                    }
                })
                .ToList();
        }
    }
}
