/*
 * Describes one host and port that a Sophos VPN entry can connect to, with its own retry and proxy
 * settings, and gives it a host:port text for display.
 */
namespace RemoteDesktopManager.AddOn
{
    public class SophosVPNConnection
    {
        /// <summary>
        /// The empty constructor lets the XML serializer create each item of
        /// SophosVPNConfiguration.HostConfigurations.
        /// </summary>
        public SophosVPNConnection()
        {

        }

        public SophosVPNConnection(string host, int port)
        {
            this.Host = host;
            this.Port = port;
        }

        #region Properties

        public bool AllowFloat
        {
            get; set;
        }
        
        public int ConnectRetry { get; set; }

        public int ConnectRetryMax { get; set; }

        public string Host { get; set; }

        public string HttpProxyHost { get; set; }

        public int HttpProxyHostPort { get; set; }

        public bool HttpProxyRetry { get; set; }

        public int HttpProxyTimeout { get; set; }

        /// <summary>
        /// Same text as ToString; for example, host "gw1" and port 443 give "gw1:443". Having only
        /// a getter, it is not written to XML.
        /// </summary>
        public string Label { get { return this.Host + ":" + this.Port.ToString(); } }

        public int LPort { get; set; }

        public bool NoBind { get; set; }

        public int Port { get; set; }

        public string Proto { get; set; }

        public string SocksProxyHost { get; set; }

        public int SocksProxyHostPort { get; set; }

        public bool SocksProxyRetry { get; set; }

        #endregion

        #region Methods

        public override string ToString()
        {
            return this.Host + ":" + this.Port.ToString();
        } 
        #endregion
    }
}
