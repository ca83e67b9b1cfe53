/*
 * Gives the rest of the program read-only facts about the system: whether internet access is
 * allowed, the assembly and .NET versions, memory use, whether this is a development computer, the
 * running process and its architecture label. Each property except DotNetVersion reads
 * SystemService on every access, so its value is whatever the service reports at that moment.
 */
using System;
using System.Reflection;
using System.IO.Compression;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class SystemManager
    {
        internal static bool AllowInternetAccess { get { return SystemService.AllowInternetAccess; } }

        internal static string AssemblyVersion { get { return SystemService.AssemblyVersion; } }

        internal static int CurrentMemoryUsage { get { return SystemService.CurrentMemoryUsage; } }

        internal static string DotNetRunTime { get { return SystemService.DotNetRunTime; } }

        /// <summary>
        /// Reads the runtime's framework description directly instead of going through
        /// SystemService.
        /// </summary>
        internal static string DotNetVersion { get { return RuntimeInformation.FrameworkDescription; } }

        internal static bool IsDevelopmentComputer { get { return SystemService.IsDevelopmentComputer; } }

        /// <summary>
        /// The attribute makes any direct use raise a compiler warning that points callers to
        /// AllowInternetAccess.
        /// </summary>
        [Obsolete("Don't call directly, use SystemManager.AllowInternetAccess")]
        internal static bool IsInternetConnected { get { return SystemService.IsInternetConnected; } }

        internal static Process Process { get { return SystemService.Process; } }

        internal static string RunningArchitectureBit { get { return SystemService.RunningArchitectureBit; } }
    }
}
