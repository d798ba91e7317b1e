// Stand-in for ShellLinkPlus (Windows shell links): there is no Windows shell here, so Save writes
// the link's fields as text to the given path.
using System;
using System.IO;

namespace ShellLinkPlus
{
    public sealed class ShellLink : IDisposable
    {
        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string AppUserModelID { get; set; }
        public string AppUserModelToastActivatorCLSID { get; set; }
        public string IconLocation { get; set; }

        public void Save(string path)
        {
            File.WriteAllLines(path, new[]
            {
                $"TargetPath={TargetPath}",
                $"Arguments={Arguments}",
                $"AppUserModelID={AppUserModelID}",
                $"AppUserModelToastActivatorCLSID={AppUserModelToastActivatorCLSID}",
                $"IconLocation={IconLocation}"
            });
        }

        public void Dispose()
        {
        }
    }
}
