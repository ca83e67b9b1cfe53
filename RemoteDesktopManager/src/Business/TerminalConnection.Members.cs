using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class TerminalConnection
    {
        /// <summary>The smart card PIN, kept like Password: only SafeSmartcardPin, encrypted with the class key, is serialized.</summary>
        [XmlIgnore]
        public string SmartcardPin
        {
            get => string.IsNullOrEmpty(SafeSmartcardPin) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeSmartcardPin, GetCipherKey());
            set => SafeSmartcardPin = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, GetCipherKey());
        }

        [DefaultValue("")]
        public string SafeSmartcardPin { get; set; } = string.Empty;

        public int VerboseLevel { get; set; }

        /// <summary>The SSH algorithms turned on or off against the defaults, "name=True;name=False" (DaldevelTerminalManager.SshAlgorithmString).</summary>
        public string SshAlgorithmCipherList { get; set; }
        public string SshAlgorithmHostKeyList { get; set; }
        public string SshAlgorithmKexList { get; set; }
        public string SshAlgorithmMacList { get; set; }

        /// <summary>Which SSH algorithms the entry uses: the published defaults (Default) or its own lists above (Custom).</summary>
        public TerminalAlgorithmSupportMode AlgorithmSupportMode { get; set; }

        /// <summary>The SFTP pane's settings: folders in a tree, hidden files, the folder it opens in (empty: the home folder).</summary>
        public bool ShowFilesInTreeView { get; set; }

        public bool ShowHiddenFiles { get; set; }

        /// <summary>The SFTP pane starts hidden beside the terminal.</summary>
        public bool StartSFTPMinimized { get; set; }

        [DefaultValue("")]
        public string SFTPStartingLocation { get; set; } = string.Empty;

        /// <summary>Default follows the global terminal option (DaldevelTerminalManager.SetTerminalBoldText).</summary>
        [DefaultValue(TerminalBoldText.Default)]
        public TerminalBoldText BoldText { get; set; } = TerminalBoldText.Default;

        /// <summary>The file-transfer (SFTP) session's verbosity level.</summary>
        public int VerboseSFTP { get; set; }

        public bool SkipEnvironmentVariableSetup { get; set; }

        public int Rows { get; set; }

        public int Columns { get; set; }

        public SSHGateway[] SSHGateways { get; set; } = Array.Empty<SSHGateway>();

        [DefaultValue("")]
        public string PreConnectionBlob { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Account { get; set; } = string.Empty;

        public DefaultBoolean IgnoreSubstituteCharacter { get; set; }

        public DefaultBoolean Compression { get; set; }

        public bool UseSftpForFileTransfer { get; set; }

        public TerminalMacro[] AfterConnectTerminalMacros { get; set; } = Array.Empty<TerminalMacro>();

        [DefaultValue("")]
        public string SSHGatewayPublicKeyComment { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SafeSSHGatewayPublicKeyValue { get; set; } = string.Empty;

        /// <summary>The SSH gateway's public key, kept like SmartcardPin: only SafeSSHGatewayPublicKeyValue is serialized.</summary>
        [XmlIgnore]
        public string SSHGatewayPublicKeyValue
        {
            get => string.IsNullOrEmpty(SafeSSHGatewayPublicKeyValue) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeSSHGatewayPublicKeyValue, GetCipherKey());
            set => SafeSSHGatewayPublicKeyValue = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, GetCipherKey());
        }

        /// <summary>The text that finds the SSH gateway's credential in the private vault.</summary>
        [DefaultValue("")]
        public string SSHGatewayPrivateVaultString { get; set; } = string.Empty;

        /// <summary>Whether the tab takes the title the server sets for the terminal window.</summary>
        public bool UseServerWindowTitle { get; set; }

        [DefaultValue("")]
        public string SafePublicKeyValue { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PublicKeyComment { get; set; } = string.Empty;

        /// <summary>The public key, kept like SSHGatewayPublicKeyValue: only SafePublicKeyValue is serialized.</summary>
        [XmlIgnore]
        public string PublicKeyValue
        {
            get => string.IsNullOrEmpty(SafePublicKeyValue) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePublicKeyValue, GetCipherKey());
            set => SafePublicKeyValue = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, GetCipherKey());
        }

        public DataPrivateKey ToPrivateKey() => this.GetPrivateKey();

        // Read and written by the macOS editors (Client.Scaffolds models).
        public bool AcceptResizeRequestsFromServer { get; set; }
        public string Answerback { get; set; }
        public int RemoteMonitoringInterval { get; set; }

        // The session log's file name, and the SFTP log of the same session.
        public string LogFilename { get; set; }

        public bool LogToFileSFTP { get; set; }

        public string LogPathSFTP { get; set; }

        // Where the session log goes: its default place, a file of its own, or a pop-up prompt.
        public TerminalLogPathType LogPathType { get; set; }

        // Used when MinimumDiffieHellmanKeySizeMode is Custom.
        public int MinimumDiffieHellmanKeySizeValue { get; set; }

        // Milliseconds between pasted lines.
        public int PasteDelay { get; set; }

        /// <summary>Sends an empty password instead of prompting for one.</summary>
        public bool SendEmptyPassword { get; set; }

        /// <summary>The server's prompt text that asks for the one-time password.</summary>
        public string ExpectedOTPPrompt { get; set; } = string.Empty;

        // Writes the session log into the terminal itself instead of a file.
        public bool LogToTerminal { get; set; }

        public bool TCPDisableNagle { get; set; }

        // While true and OverrideTerminalName is empty, the session reports the default terminal type.
        [DefaultValue(true)]
        public bool UseDefaultOverrideTerminalName { get; set; } = true;

        public DefaultBoolean RemoteMonitoring { get; set; }

        [DefaultValue("")]
        public string SFTPStartingSearchLocation { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ZmodemDownloadDirectory { get; set; } = string.Empty;

        public TerminalMinimumDiffieHellmanKeySizeMode MinimumDiffieHellmanKeySizeMode { get; set; }

        // How the session reaches its SSH gateways: its own chain (SSHGateways) or a linked SSH gateway entry.
        public SSHGatewayMode SSHGatewayMode { get; set; }

        // The ID of the SSH gateway entry the session goes through in Linked mode.
        [DefaultValue("")]
        public string LinkedSSHGateway { get; set; } = string.Empty;

        // Default keeps the session's own size; Custom uses Columns and Rows.
        public TerminalSize TerminalSize { get; set; }

        // The return key sends a new line instead of a carriage return.
        public bool SendTelnetNewLine { get; set; }

        // The certificate that goes with the private key: none, pasted data or a file.
        public PrivateKeyCertificateType PrivateKeyCertificateType { get; set; }

        [DefaultValue("")]
        public string PrivateKeyCertificateFileName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PrivateKeyCertificateData { get; set; } = string.Empty;
    }
}
