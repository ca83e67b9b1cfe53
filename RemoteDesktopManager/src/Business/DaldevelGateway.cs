using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A gateway sessions are tunnelled through: its address, ports, key and the gateways of its farm.</summary>
    public class DaldevelGateway
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Host { get; set; }

        public string TcpHostname { get; set; }

        public int? RdpPort { get; set; }

        public bool IsDefault { get; set; }

        public bool ForceIpAddress { get; set; }

        public int ExpirationInMinutes { get; set; }

        public int HealthCheckInternalMinutes { get; set; }

        public Guid? FarmId { get; set; }

        public Guid? LicenseID { get; set; }

        public Guid? PublicKeyId { get; set; }

        public string KdcServerUrl { get; set; }

        public string KerberosRealm { get; set; }

        public DaldevelGateway[] Members { get; set; } = [];

        public DaldevelGatewaySecurity Security { get; set; } = new DaldevelGatewaySecurity();

        /// <summary>A member-by-member copy (the VPN page lists the default gateway again under the default ID).</summary>
        public DaldevelGateway Clone() => (DaldevelGateway)MemberwiseClone();
    }
}
