using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A gateway's grant for one session: the token and where the gateway listens, with the
    /// destination the session goes to.
    /// </summary>
    public class DaldevelGatewayToken
    {
        public string GatewayHost { get; set; }

        public Guid GatewayID { get; set; }

        public int GatewayPort { get; set; }

        public Uri GatewayUrl { get; set; }

        public string KdcProxyUrl { get; set; }

        public string PrimaryDestination { get; set; }

        public Guid SessionID { get; set; }

        public string Token { get; set; }
    }
}
