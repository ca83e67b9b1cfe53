using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class ScpConnection
    {
        [DefaultValue("")]
        public string PreConnectionBlob { get; set; } = string.Empty;

        public DataPrivateKey ToPrivateKey() => this.ToDataPrivateKey();

        public void SetPrivateKey(DataPrivateKey privateKey) => this.InitializeFromPrivateKeyConnection(privateKey);

        // Read and written by the macOS editors (Client.Scaffolds models).
        public ProtocolsServerType ServerType { get; set; }
        [DefaultValue("")]
        public string Shell { get; set; } = string.Empty;
        public string SshAlgorithmCipherList { get; set; }
        public string SshAlgorithmHostKeyList { get; set; }
        public string SshAlgorithmKexList { get; set; }
        public string SshAlgorithmMacList { get; set; }
        public int Timeout { get; set; }
        public bool UseSSHGateway { get; set; }

        /// <summary>Sends an empty password instead of prompting for one.</summary>
        public bool SendEmptyPassword { get; set; }

        /// <summary>The server's prompt text that asks for the one-time password.</summary>
        public string ExpectedOTPPrompt { get; set; } = string.Empty;

        /// <summary>Which SSH algorithms an SCP session offers.</summary>
        public TerminalAlgorithmSupportMode AlgorithmSupportMode { get; set; }

        /// <summary>The SSH gateways the session goes through when UseSSHGateway is set.</summary>
        public SSHGateway[] SSHGateways { get; set; } = Array.Empty<SSHGateway>();
    }
}
