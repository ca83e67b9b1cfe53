namespace RemoteDesktopManager.AddOn.OpenVPNAddOn
{
    /// <summary>
    /// One remote host and port, with its per-host OpenVPN options.
    /// </summary>
    public class OpenVPNConnection
    {
        /// <summary>
        /// Empty constructor
        /// </summary>
        public OpenVPNConnection()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="host">Host</param>
        /// <param name="port">Port</param>
        public OpenVPNConnection(string host, int port)
        {
            this.Host = host;
            this.Port = port;
        }

        /// <summary>
        /// Connection label
        /// </summary>
        public string Label
        {
            get
            {
                // Shows host and port, so host "vpn" with port 1194 gives "vpn:1194"; a null host
                // gives ":1194".
                return this.Host + ":" + this.Port;
            }
        }

        /// <summary>
        /// Set OpenVPN's --allow-float protocol flag (for peer to peer only)
        /// </summary>
        public bool AllowFloat
        {
            get;
            set;
        }

        /// <summary>
        /// Remote host
        /// </summary>
        public string Host
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --connect-retry parameter
        /// </summary>
        public int ConnectRetry
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --connect-retry-max parameter
        /// </summary>
        public int ConnectRetryMax
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --http-proxy parameter
        /// </summary>
        public string HttpProxyHost
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --http-proxy parameter
        /// </summary>
        public int HttpProxyHostPort
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --http-proxy-retry parameter
        /// </summary>
        public bool HttpProxyRetry
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --http-proxy-timeout parameter
        /// </summary>
        public int HttpProxyTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --lport parameter
        /// </summary>
        public int LPort
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --nobind protocol flag
        /// </summary>
        public bool NoBind
        {
            get;
            set;
        }

        /// <summary>
        /// Remote port
        /// </summary>
        public int Port
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --proto parameter
        /// </summary>
        public string Proto
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --socks-proxy parameter
        /// </summary>
        public string SocksProxyHost
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --socks-proxy parameter
        /// </summary>
        public int SocksProxyHostPort
        {
            get;
            set;
        }

        /// <summary>
        /// Set OpenVPN's --socks-proxy parameter
        /// </summary>
        public bool SocksProxyRetry
        {
            get;
            set;
        }
    }
}
