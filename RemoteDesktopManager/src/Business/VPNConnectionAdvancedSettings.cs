namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Carries the VPN detection, ping and HTTP check options between the dialog and the entry's VPN settings.
    /// </summary>
    [Serializable]
    public class VPNConnectionAdvancedSettings
    {
        public VPNConnectionAdvancedSettings()
        {
        }

        public string DetectNetworkAdapterName { get; set; }

        public string PingCustomHost { get; set; }

        public int PingCustomPort { get; set; }

        public int CheckHTTPCodeTimeout { get; set; }

        public int CheckHTTPCodeCustomStatus { get; set; }

        /// <summary>
        /// A null connection leaves this object unchanged. A non-null connection with a null VPN
        /// throws.
        /// </summary>
        public void LoadFromConnection(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            this.DetectNetworkAdapterName = connection.VPN.DetectNetworkAdapterName;
            this.PingCustomHost = connection.VPN.PingCustomHost;
            this.PingCustomPort = connection.VPN.PingCustomPort;
            this.CheckHTTPCodeTimeout = connection.VPN.CheckHTTPCodeTimeout;
            this.CheckHTTPCodeCustomStatus = connection.VPN.CheckHTTPCodeCustomStatus;
        }

        /// <summary>
        /// Overwrites all these VPN fields on the connection, including with null or zero values.
        /// </summary>
        public void SaveToConnection(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.DetectNetworkAdapterName = this.DetectNetworkAdapterName;
            connection.VPN.PingCustomHost = this.PingCustomHost;
            connection.VPN.PingCustomPort = this.PingCustomPort;
            connection.VPN.CheckHTTPCodeTimeout = this.CheckHTTPCodeTimeout;
            connection.VPN.CheckHTTPCodeCustomStatus = this.CheckHTTPCodeCustomStatus;
        }
    }
}
