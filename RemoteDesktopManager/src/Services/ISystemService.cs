using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISystemService : IService
    {
        bool AllowInternetAccess { get; }

        string AssemblyCompany { get; }

        string AssemblyVersion { get; }

        int CurrentMemoryUsage { get; }

        string DotNetRunTime { get; }

        bool IsDevelopmentComputer { get; }

        bool IsInternetConnected { get; }

        /// <summary>
        /// True when the machine's graphics can render with Metal (the macOS session views' preferred renderer).
        /// </summary>
        bool MetalSupported { get; }

        bool IsSupportedOS { get; }

        string OSInfo { get; }

        /// <summary>
        /// Returns the System.Diagnostics Process object, not an id.
        /// </summary>
        Process Process { get; }

        string RunningArchitectureBit { get; }
        string AssemblyCopyright { get; }
        string AssemblyExecutingDirectory { get; }
        string DistributionID { get; }
        string DistributionRelease { get; }
    }
}
