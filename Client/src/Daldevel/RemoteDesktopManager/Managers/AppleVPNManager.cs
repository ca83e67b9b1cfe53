using System;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Starts and stops a macOS VPN service of the network configuration, by its name, through the system's network
    /// connection tool (scutil --nc); neither call waits for the connection to come up or go down.
    /// </summary>
    internal static class AppleVPNManager
    {
        private const string NetworkConnectionTool = "/usr/sbin/scutil";

        public static void StartService(string serviceName)
        {
            Run("start", serviceName);
        }

        public static void StopService(string serviceName)
        {
            Run("stop", serviceName);
        }

        private static void Run(string command, string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                return;
            }

            try
            {
                var startInfo = new ProcessStartInfo(NetworkConnectionTool)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };
                startInfo.ArgumentList.Add("--nc");
                startInfo.ArgumentList.Add(command);
                startInfo.ArgumentList.Add(serviceName);

                using var process = Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
            }
        }
    }
}
