using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Read-only environment facts about the running process, OS and assembly.
    /// </summary>
    public interface ISystemService : IService
    {
        bool AllowInternetAccess { get; }

        string AssemblyCompany { get; }

        string AssemblyVersion { get; }

        int CurrentMemoryUsage { get; }

        string DotNetRunTime { get; }

        bool IsDevelopmentComputer { get; }

        bool IsInternetConnected { get; }

        bool IsSupportedOS { get; }

        string OSInfo { get; }

        Process Process { get; }

        string RunningArchitectureBit { get; }
        string AssemblyCopyright { get; }
        string AssemblyExecutingDirectory { get; }
        string DistributionID { get; }
        string DistributionRelease { get; }
    }
}
