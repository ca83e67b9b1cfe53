using System.Linq;
using System.Net.NetworkInformation;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The port service Kernel hands out: whether this machine listens on a port, and a free port drawn by PortManager.
    /// </summary>
    public class PortService : IPortService
    {
        public string ServiceName => "PortService";

        public bool IsPortInUse(int port) => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == port);

        /// <summary>
        /// 0 when the range holds no allowed port.
        /// </summary>
        public int RandomPort(int fromValue = 10000, int toValue = 65535, bool excludeWellKnownPorts = true, bool excludeRegisteredPorts = true, bool excludeSessionsPorts = true, int[] excludedCustomPorts = null, bool checkPortInUse = false)
        {
            return PortManager.RandomPorts(fromValue, toValue, excludeWellKnownPorts, excludeRegisteredPorts, excludeSessionsPorts, excludedCustomPorts, 1, checkPortInUse).FirstOrDefault();
        }
    }
}
