using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Metal;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The system service Kernel hands out: the application's assembly attributes, the process, the OS and the
    /// network's reachability.
    /// </summary>
    public class SystemService : ISystemService
    {
        private static Assembly Application => Assembly.GetEntryAssembly() ?? typeof(SystemService).Assembly;

        public string ServiceName => "SystemService";

        /// <summary>
        /// With the internet check turned off in the options, access is allowed without looking at the network.
        /// </summary>
        public bool AllowInternetAccess => OptionManager.Options.DisableInternetCheck || IsInternetConnected;

        public string AssemblyCompany => Application.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty;

        public string AssemblyCopyright => Application.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;

        public string AssemblyExecutingDirectory => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public string AssemblyVersion => Application.GetName().Version?.ToString() ?? string.Empty;

        /// <summary>
        /// The process's working set, in megabytes.
        /// </summary>
        public int CurrentMemoryUsage
        {
            get
            {
                using var process = Process.GetCurrentProcess();
                return (int)(process.WorkingSet64 / (1024 * 1024));
            }
        }

        public string DistributionID => ReadOsRelease("ID");

        public string DistributionRelease => ReadOsRelease("VERSION_ID");

        public string DotNetRunTime => RuntimeInformation.FrameworkDescription;

        /// <summary>
        /// No setting of this build marks a development computer.
        /// </summary>
        public bool IsDevelopmentComputer => false;

        /// <summary>
        /// A network interface other than loopback or a tunnel is up and has a gateway.
        /// </summary>
        public bool IsInternetConnected
        {
            get
            {
                try
                {
                    return NetworkInterface.GetIsNetworkAvailable() && NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                        n.OperationalStatus == OperationalStatus.Up &&
                        n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                        n.NetworkInterfaceType != NetworkInterfaceType.Tunnel &&
                        n.GetIPProperties().GatewayAddresses.Count > 0);
                }
                catch (NetworkInformationException)
                {
                    return false;
                }
            }
        }

        public bool IsSupportedOS => OperatingSystem.IsMacOS();

        public bool MetalSupported => MTLDevice.SystemDefault != null;

        public string OSInfo => RuntimeInformation.OSDescription;

        public Process Process => Process.GetCurrentProcess();

        public string RunningArchitectureBit => Environment.Is64BitProcess ? "64-bit" : "32-bit";

        /// <summary>
        /// A value of the Linux distribution's os-release file; empty where the system has none.
        /// </summary>
        private static string ReadOsRelease(string key)
        {
            const string path = "/etc/os-release";
            if (!File.Exists(path))
            {
                return string.Empty;
            }

            var line = File.ReadLines(path).FirstOrDefault(l => l.StartsWith(key + "=", StringComparison.Ordinal));
            return line == null ? string.Empty : line.Substring(key.Length + 1).Trim('"');
        }
    }
}
