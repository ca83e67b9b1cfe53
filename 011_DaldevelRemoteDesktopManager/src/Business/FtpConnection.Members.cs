using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class FtpConnection
    {
        [DefaultValue("")]
        public string PreConnectionBlob { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ServerCommand { get; set; } = string.Empty;

        [DefaultValue("")]
        public string StartingLocation { get; set; } = string.Empty;

        public bool UseSSHGateway { get; set; }

        public SSHGateway[] SSHGateways { get; set; } = Array.Empty<SSHGateway>();

        public DefaultBoolean PreserveTimestamps { get; set; }

        public ProtocolsServerType ServerType { get; set; }

        public bool ProxyAlwaysAskForPassword { get; set; }

        public DataPrivateKey ToPrivateKey() => this.WorkingPrivateKey();

        public void SetPrivateKey(DataPrivateKey privateKey) => this.SetPrivateKeyInformations(privateKey);

        // Read and written by the macOS editors (Client.Scaffolds models).
        public string SshAlgorithmCipherList { get; set; }
        public string SshAlgorithmHostKeyList { get; set; }
        public string SshAlgorithmKexList { get; set; }
        public string SshAlgorithmMacList { get; set; }

        /// <summary>Sends an empty password instead of prompting for one.</summary>
        public bool SendEmptyPassword { get; set; }

        /// <summary>The server's prompt text that asks for the one-time password.</summary>
        public string ExpectedOTPPrompt { get; set; } = string.Empty;

        /// <summary>Which SSH algorithms an SFTP session offers.</summary>
        public TerminalAlgorithmSupportMode AlgorithmSupportMode { get; set; }
    }
}
