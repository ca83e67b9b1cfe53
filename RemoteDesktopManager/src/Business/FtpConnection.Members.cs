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

        /// <summary>
        /// The SCP settings of an FTP entry that becomes an SCP entry (the SCP page and view migrate one): the settings
        /// both kinds hold; the proxy type (another enum) keeps SCP's default.
        /// </summary>
        public ScpConnection ToScpConnection()
        {
            return new ScpConnection
            {
                AllowCopy = AllowCopy,
                AlwaysAskForPassword = AlwaysAskForPassword,
                Anonymous = Anonymous,
                CertificatePath = CertificatePath,
                ProxyUrl = ProxyUrl,
                ClearCommandChannel = ClearCommandChannel,
                Directory = Directory,
                Host = Host,
                LocalPath = LocalPath,
                LogPath = LogPath,
                LogToFile = LogToFile,
                OtherParams = OtherParams,
                PassiveMode = PassiveMode,
                Password = Password,
                Port = Port,
                PrivateKeyData = PrivateKeyData,
                PrivateKeyFileName = PrivateKeyFileName,
                PrivateKeyOverridePassword = PrivateKeyOverridePassword,
                PrivateKeyOverrideUsername = PrivateKeyOverrideUsername,
                PrivateKeyPassPhrase = PrivateKeyPassPhrase,
                PrivateKeyPromptForPassPhrase = PrivateKeyPromptForPassPhrase,
                PrivateKeyType = PrivateKeyType,
                ProxyAuthentication = ProxyAuthentication,
                ProxyBypassOnLocal = ProxyBypassOnLocal,
                ProxyDomain = ProxyDomain,
                ProxyPassword = ProxyPassword,
                ProxyPort = ProxyPort,
                ProxyUserName = ProxyUserName,
                SecureTransfers = SecureTransfers,
                ShowFilesInTreeView = ShowFilesInTreeView,
                ShowHiddenFiles = ShowHiddenFiles,
                ShowLocalFiles = ShowLocalFiles,
                UseProxy = UseProxy,
                UserName = UserName,
                UseSshAuthenticationAgent = UseSshAuthenticationAgent,
                VerboseLevel = VerboseLevel,
                ExpectedOTPPrompt = ExpectedOTPPrompt,
                ShowLogs = CommandReplyLogEnabled,
            };
        }
    }
}
