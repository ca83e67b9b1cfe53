using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A session opened through a gateway, as its token describes it.</summary>
    public class DaldevelGatewaySession
    {
        public Guid ID { get; set; }

        public Guid GatewayID { get; set; }

        public Daldevel.Gateway.Client.Model.ApplicationProtocol Protocol { get; set; }

        public Daldevel.Hub.Clients.DaldevelGatewaySessionType Type { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public string[] AlternateHosts { get; set; } = [];
    }
}
