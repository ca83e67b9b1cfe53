/*
 * Carries the settings for checking whether a host answers: how to probe it, how many packets, the
 * timeout, the port for a port scan, and a slot for the resolved address. The host-and-port
 * constructor runs the host-only constructor first and then switches the method to PortScan. A
 * port therefore means a port scan unless Method is set again afterwards.
 */
using Daldevel.RemoteDesktopManager;
using System.Net;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class IsOnlineParameter
    {
        PingConnectionMethod method;
        string host;

        int packetCount;
        int pingTimeout;
        int port;

        /// <summary>
        /// Stays null until a caller stores the lookup result.
        /// </summary>
        IPAddress resolvedHostIP = null;

        public IsOnlineParameter(string host, int port): this(host)
        {
            this.Port = port;
            this.Method = PingConnectionMethod.PortScan;
        }

        public IsOnlineParameter(string host)
        {
            this.Host = host;
            this.PacketCount = 3;
            // The timeout is copied from the options once, at construction, so later option
            // changes don't reach an existing instance.
            this.PingTimeout = Kernel.OptionService.PingTimeout;
            this.Method = PingConnectionMethod.Ping; 
        }

        public string Host
        {
            get => host;

            set => host = value;
        }

        public PingConnectionMethod Method
        {
            get
            {
                // Default is resolved on every read, to the option's method, or to Ping when the
                // option is Default too.
                if (this.method == PingConnectionMethod.Default)
                {
                    return Kernel.OptionService.PingConnectionMethod == PingConnectionMethod.Default ? PingConnectionMethod.Ping : Kernel.OptionService.PingConnectionMethod;
                }
                return method;
            }
            set => method = value;
        }

        public int PacketCount
        {
            get => packetCount;

            set => packetCount = value;
        }

        public int PingTimeout
        {
            get => pingTimeout;

            set => pingTimeout = value;
        }

        public int Port
        {
            get => port;

            set => port = value;
        }

        public IPAddress ResolvedHostIP
        {
            get => resolvedHostIP;

            set => resolvedHostIP = value;
        }
    }
}
