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

        public bool OptimizeForXRDP { get; set; }

        public bool EnableMstscCredentialParsing { get; set; }

        /// <summary>The entry's authentication package list; None follows the option.</summary>
        [DefaultValue(RDPAuthenticationPackage.None)]
        public RDPAuthenticationPackage RdpAuthenticationPackage { get; set; } = RDPAuthenticationPackage.None;

        /// <summary>The TCP acknowledgement timeout; 0 follows the option.</summary>
        public int TcpAcknowledgementTimeout { get; set; }

        /// <summary>The SSPI module of the session; None follows the option.</summary>
        public SspiModuleType SspiModuleType { get; set; }
        /// <summary>The entry's connection timeout; 0 uses the option (RDPTcpAcknowledgementTimeout).</summary>
    }
}
