using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class RDPConnection
    {
        [DefaultValue("")]
        public string UserSpecifiedServerName { get; set; } = string.Empty;

        public bool IsCyberArkDynamicSession { get; set; }

        public RDPKDCDetectionMethod KDCDetectionMethod { get; set; }

        [DefaultValue("")]
        public string KDCProxyName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PreconnectionBlob { get; set; } = string.Empty;

        public bool RdpSecurity { get; set; }

        /// <summary>The entry's choice of the legacy engine on macOS; Default follows the option.</summary>
        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean UseLegacyRDPEngineMac { get; set; }

        /// <summary>The entry's connection timeout; 0 uses the option (RDPTcpAcknowledgementTimeout).</summary>
        public int TcpAcknowledgementTimeout { get; set; }
    }
}
