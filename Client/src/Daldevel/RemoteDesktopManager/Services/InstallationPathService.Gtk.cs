using System;
using System.IO;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The installation path service's Linux piece (the shared part is the macOS program's
    /// InstallationPathService.cs): an application is the program of that name on the PATH.
    /// </summary>
    public partial class InstallationPathService
    {
        /// <summary>
        /// The program's full path, or null when no folder of the PATH holds it.
        /// </summary>
        public string GetFullPathForApplication(string applicationName)
        {
            if (string.IsNullOrEmpty(applicationName))
            {
                return null;
            }

            if (Path.IsPathRooted(applicationName))
            {
                return File.Exists(applicationName) ? applicationName : null;
            }

            return (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
                .Select(folder => Path.Combine(folder, applicationName))
                .FirstOrDefault(File.Exists);
        }
    }
}
