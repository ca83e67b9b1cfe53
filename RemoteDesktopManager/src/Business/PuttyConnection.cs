/*
 * Holds the settings of one connection run through a Putty tool, and is stored with XmlSerializer.
 * Plain properties are written directly. DefaultValue attributes let the serializer leave out
 * values equal to the ones the constructor assigns, and the three *Specified properties decide
 * whether the array members are written at all. Every password, passphrase and private-key-data
 * property is marked XmlIgnore: it encrypts into a matching Safe* string when set and decrypts
 * from it when read, using the key from MasterPasswordValue. The OnSet* overrides take values
 * pushed for Putty connections, and the credential-mode methods copy gateway and key settings to
 * and from CredentialModeInfo and DataPrivateKey objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Connection to a Telnet or SSH server through the Putty program.
    /// </summary>
    [Serializable]
    public partial class PuttyConnection : BaseConnection
    {
        /// <summary>
        /// Wherever a property here carries a DefaultValue attribute, the value assigned here
        /// matches it (FontSize gets 10.0F against DefaultValue(10)). Because XmlSerializer leaves
        /// out members equal to their DefaultValue, an element missing from saved XML reads back as
        /// the value a new object already holds. Properties not assigned here keep the language
        /// defaults (null, 0, false, first enum member).
        /// </summary>
        public PuttyConnection()
        {
            UseSession = true;
            // This must run before the PortFowarding assignment below, because that setter reads
            // PortFowardingList.Count and would throw a NullReferenceException on a null list.
            PortFowardingList = new List<string>();
            SessionLoginName = string.Empty;
            SessionHost = string.Empty;
            SafePassword = string.Empty;
            SafeSessionPassword = string.Empty;
            // With an empty string the setter adds nothing, so the list stays empty. This line
            // only documents the starting state.
            PortFowarding = string.Empty;
            Other = string.Empty;
            LoginName = string.Empty;
            Host = string.Empty;
            Domain = string.Empty;
            AlwaysAskForPassword = false;
            ScriptingDelay = 500;
            // Empty arrays rather than null make IsScriptingSpecified and IsScriptingMoreSpecified
            // false, so a new object writes no Scripting or ScriptingMore elements.
            Scripting = new string[0];
            ScriptingMore = new string[0];
            CustomSessionName = string.Empty;
            SessionData = null;
            UseEmbeddedSession = false;
            CloseWindowOnDisconnect = true;
            ExitCommandOnDisconnect = true;
            MinimumDiffieHellmanKeySize = 1024;
            SafeProxyPassword = string.Empty;
            ProxyUserName = string.Empty;
            ProxyDomain = string.Empty;
            ProxyUrl = string.Empty;
            ProxyPort = 3128;
            ProxyType = TelnetProxyType.Socks4;
            ProxyAuthentication = ProxyAuthenticationType.Basic;
            ProxyBypassOnLocal = false;
            TelnetEncoding = string.Empty;
            AutoWrap = TelnetAutoWrapMode.On;
            BackspaceWrap = TelnetAutoWrapMode.On;
            TerminalName = "xterm";
            NewLineSequence = TelnetNewLineSequence.CR;
            CursorKeyMode = TelnetCursorKeyMode.Normal;
            BackspaceSequence = TelnetBackspaceSequence.Backspace;
            HomeEndKeysMode = TelnetHomeEndKeysMode.Standard;
            FunctionKeysMode = TelnetFunctionKeysMode.CommonExtended;
            FontName = "Courier New";
            FontSize = 10.0F;
            LoginIdString = "login:";
            PasswordIdString = "password:";
            ColorBackground = TelnetColors.Black;
            ColorForeground = TelnetColors.LightGray;
            ColorBold = TelnetColors.LightGray;
            ColorSingleUnderline = TelnetColors.LightGray;
            ColorDoubleUnderline = TelnetColors.LightGray;
            ColorScheme = TelnetColorScheme.Color;
            HistoryMaxLength = 256;
            RecordingMode = TelnetRecordingMode.NoRecording;
            RecordingFileName = string.Empty;
            ShowRibbonRecordingButton = true;
            Timeout = 60;
            SshLocalPort = 3390;
            SshLocalIp = "127.0.0.1";
            SshRemotePort = 3389;
            SshRemoteHost = string.Empty;
            SshEncryptionAlgorithms = "Any";
            SshEncryptionModes = "Any";
            SshKeyExchangeAlgorithms = "Any";
            SshAuthenticationMethods = "Any";
            SshHostKeyAlgorithms = "Any";
            SshMacAlgorithms = "Any";
            SshPreferredHostKeyAlgorithm = "RSA";
            SshArgumentsMac = string.Empty;

            ProxyCredentialConnectionID = string.Empty;
            PrivateKeyType = PrivateKeyType.NoKey;
            PrivateKeyFileName = string.Empty;
            // Assigning empty strings to the encrypted-backed properties takes their empty branch,
            // which sets the Safe* field to empty without any call into EncryptionManager.
            PrivateKeyData = string.Empty;
            PrivateKeyPassPhrase  = string.Empty;
            PrivateKeyPromptForPassPhrase = true;

            UseSSHGateway = false;
            SSHGatewayHost = string.Empty;
            SSHGatewayPort = 0;
            SSHGatewayUsername = string.Empty;
            SSHGatewayPassword = string.Empty;
            SSHGatewayCredentialSource = ToolCredentialSource.Custom;
            SSHGatewayCredentialConnectionID = string.Empty;
            SSHGatewayCredentialDynamicValue = string.Empty;
            SSHGatewayCredentialDynamicDescription = string.Empty;
            SSHGatewayCredentialConnectionGroup = string.Empty;
            SSHGatewayPrivateKeyType = PrivateKeyType.NoKey;
            SSHGatewayPrivateKeyFileName = string.Empty;
            SSHGatewayPrivateKeyData = string.Empty;
            SSHGatewayPrivateKeyPassPhrase = string.Empty;
            SSHGatewayPrivateKeyConnectionID = string.Empty;

            ScriptingEnterAfterCommand = true;
        }

        /// <summary>
        /// Should the Putty tool ask for a password when connectiong even when
        /// it has one stored in its database?
        /// </summary>
        [DefaultValue(false)]
        public bool AlwaysAskForPassword { get; set; }

        [DefaultValue(PuttyApplication.Putty)]
        public PuttyApplication Application { get; set; }
        [DefaultValue(TelnetAutoWrapMode.On)]
        public TelnetAutoWrapMode AutoWrap { get; set; }
        [DefaultValue(TelnetBackspaceSequence.Backspace)]
        public TelnetBackspaceSequence BackspaceSequence { get; set; }
        [DefaultValue(TelnetAutoWrapMode.On)]
        public TelnetAutoWrapMode BackspaceWrap { get; set; }

        /// <summary>
        /// Cached value of the SessionHost.
        /// </summary>
        /// <remarks>This field should not be part of the serialized data.</remarks>
        [XmlIgnore]
        public string CachedSessionHost { get; set; }

        /// <summary>
        /// Should we close the Putty window when the connection is closed or
        /// should we keep it opened until it is closed by the user?
        /// </summary>
        [DefaultValue(true)]
        public bool CloseWindowOnDisconnect { get; set; }

        [DefaultValue(TelnetColors.Black)]
        public TelnetColors ColorBackground { get; set; }
        [DefaultValue(TelnetColors.LightGray)]
        public TelnetColors ColorBold { get; set; }
        [DefaultValue(TelnetColors.LightGray)]
        public TelnetColors ColorDoubleUnderline { get; set; }
        [DefaultValue(TelnetColors.LightGray)]
        public TelnetColors ColorForeground { get; set; }
        [DefaultValue(TelnetColorScheme.Color)]
        public TelnetColorScheme ColorScheme { get; set; }
        [DefaultValue(TelnetColors.LightGray)]
        public TelnetColors ColorSingleUnderline { get; set; }
        [DefaultValue(TelnetCursorKeyMode.Normal)]
        public TelnetCursorKeyMode CursorKeyMode { get; set; }

        [DefaultValue("")]
        public string CustomSessionName { get; set; }
        [DefaultValue("")]
        public string Domain { get; set; }
        [DefaultValue(false)]
        public bool EnhancedShortcuts { get; set; }
        /// <summary>
        /// Put "exit" in the terminal command list when the connection is closed.
        /// </summary>
        [DefaultValue(true)]
        public bool ExitCommandOnDisconnect { get; set; }
        [DefaultValue("Courier New")]
        public string FontName { get; set; }
        [DefaultValue(10)]
        public float FontSize { get; set; }
        [DefaultValue(false)]
        public bool ForceNonDestructiveBackspace { get; set; }
        /// <summary>
        /// Start Putty in full screen mode.
        /// </summary>
        [DefaultValue(false)]
        public bool FullScreen { get; set; }
        [DefaultValue(TelnetFunctionKeysMode.CommonExtended)]
        public TelnetFunctionKeysMode FunctionKeysMode { get; set; }

        /// <summary>
        /// The maximum number of lines to keep in the history buffer.
        /// </summary>
        [DefaultValue(256)]
        public int HistoryMaxLength { get; set; }
        [DefaultValue(TelnetHomeEndKeysMode.Standard)]
        public TelnetHomeEndKeysMode HomeEndKeysMode { get; set; }
        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue(false)]
        public bool IgnoreCursorKeyModeChange { get; set; }
        [DefaultValue(false)]
        public bool IgnoreSubstituteCharacter { get; set; }
        /// <summary>
        /// When enabled, this parameter indicates that carriage return should be
        /// inserted automatically after line feed.
        /// </summary>
        [DefaultValue(false)]
        public bool ImplicitCarriageReturnInLineFeed { get; set; }
        [DefaultValue(InternetProtocol.Default)]
        public InternetProtocol InternetProtocol { get; set; }
        /// <summary>
        /// The time in between two keep-alive packets.
        /// </summary>
        [DefaultValue(0)]
        public int KeepAliveInterval { get; set; }

        [DefaultValue(false)]
        public bool LocalEcho { get; set; }
        [DefaultValue("login:")]
        public string LoginIdString { get; set; }
        [DefaultValue("")]
        public string LoginName { get; set; }

        [DefaultValue(1024)]
        public int MinimumDiffieHellmanKeySize { get; set; }

        [DefaultValue(TelnetNewLineSequence.CR)]
        public TelnetNewLineSequence NewLineSequence { get; set; }

        [DefaultValue("")]
        public string Other { get; set; }

        /// <summary>
        /// Only SafePassword reaches the XML, because this property is XmlIgnore. The getter
        /// decrypts again on every read and the setter encrypts on every write, so a caller reading
        /// it in a loop pays for one decryption per read.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                // Empty or null storage maps to an empty string, so the getter never returns null.
                // For example, after Password = null, SafePassword is "" and Password reads back
                // "".
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafePassword, MasterPasswordValue());
            }
            set
            {
                // Null and empty inputs both clear the stored value instead of encrypting, so
                // DecryptBasic is never handed an empty string by this class.
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = Managers.EncryptionManager.EncryptBasic(value, MasterPasswordValue());
                }
            }
        }
        [DefaultValue("password:")]
        public string PasswordIdString { get; set; }
        [DefaultValue(0)]
        public int Port { get; set; }

        /// <summary>
        /// Activation flag for the portable mode of putty called portapty.
        /// </summary>
        [DefaultValue(false)]
        public bool PortableMode { get; set; }

        /// <summary>
        /// Port Fowarding descriptions
        /// </summary>
        [DefaultValue("")]
        public string PortFowarding
        {
            get
            {
                if(PortFowardingList.Count == 0)
                    return string.Empty;

                return PortFowardingList[0];
            }
            set
            {
                // Existing rules are never replaced or removed through this setter. Use
                // PortFowardingArray or the list itself to change them.
                if(PortFowardingList.Count == 0)
                {
                    if(!string.IsNullOrEmpty(value))
                        PortFowardingList.Add(value);
                }
            }
        }
        /// <summary>
        /// Serialized form of PortFowardingList. The getter builds a new array on each call, so
        /// changing the returned array does not change the list. Whether XmlSerializer writes it is
        /// decided by PortFowardingArraySpecified.
        /// </summary>
        public string[] PortFowardingArray
        {
            get { return PortFowardingList.ToArray(); }
            set
            {
                // The list is cleared first, so an assignment replaces every rule. A null or empty
                // array leaves the list empty rather than null, which keeps PortFowarding and
                // IsPortFowardingArraySpecified from throwing.
                PortFowardingList.Clear();
                if(!ArrayUtils.IsNullOrEmpty(value))
                    PortFowardingList.AddRange(value);
            }
        }
        /// <summary>
        /// In-memory list of the port Fowarding rules, serialized in the XML
        /// Format through PortFowardingArray.
        /// </summary>
        [XmlIgnore]
        public List<string> PortFowardingList { get; set; }
        /// <summary>
        /// Same encrypted-backing scheme as Password, stored in SafePrivateKeyData. An empty or
        /// null value clears that field and is read back as an empty string.
        /// </summary>
        [XmlIgnore]
        public string PrivateKeyData
        {
            get
            {
                if (string.IsNullOrEmpty(SafePrivateKeyData))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafePrivateKeyData, MasterPasswordValue());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePrivateKeyData = string.Empty;
                }
                else
                {
                    SafePrivateKeyData = Managers.EncryptionManager.EncryptBasic(value, MasterPasswordValue());
                }
            }
        }
        [DefaultValue("")]
        public string PrivateKeyFileName { get; set; }
        /// <summary>
        /// Stored encrypted in SafePrivateKeyPassPhrase. GetPrivateKey and
        /// LoadCredentialModePrivateKey rely on an empty result here to decide the prompt flag.
        /// </summary>
        [XmlIgnore]
        public string PrivateKeyPassPhrase
        {
            get
            {
                if (string.IsNullOrEmpty(SafePrivateKeyPassPhrase))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafePrivateKeyPassPhrase, MasterPasswordValue());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePrivateKeyPassPhrase = string.Empty;
                }
                else
                {
                    SafePrivateKeyPassPhrase = Managers.EncryptionManager.EncryptBasic(value, MasterPasswordValue());
                }
            }
        }
        [DefaultValue(true)]
        public bool PrivateKeyPromptForPassPhrase { get; set; }

        [DefaultValue(PrivateKeyType.NoKey)]
        public PrivateKeyType PrivateKeyType { get; set; }
        [DefaultValue(PuttyProtocolType.Default)]
        public PuttyProtocolType ProtocolType { get; set; }
        [DefaultValue(ProxyAuthenticationType.Basic)]
        public ProxyAuthenticationType ProxyAuthentication { get; set; }
        [DefaultValue(false)]
        public bool ProxyBypassOnLocal { get; set; }

        [DefaultValue("")]
        public string ProxyCredentialConnectionID { get; set; }

        [DefaultValue("")]
        public string ProxyDomain { get; set; }

        /// <summary>
        /// Stored encrypted in SafeProxyPassword, with the same empty and null mapping as Password.
        /// </summary>
        [XmlIgnore]
        public string ProxyPassword
        {
            get
            {
                if (string.IsNullOrEmpty(SafeProxyPassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafeProxyPassword, MasterPasswordValue());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeProxyPassword = string.Empty;
                }
                else
                {
                    SafeProxyPassword = Managers.EncryptionManager.EncryptBasic(value, MasterPasswordValue());
                }
            }
        }

        [DefaultValue(3128)]
        public int ProxyPort { get; set; }

        [DefaultValue(TelnetProxyType.Socks4)]
        public TelnetProxyType ProxyType { get; set; }

        [DefaultValue("")]
        public string ProxyUrl { get; set; }
        [DefaultValue("")]
        public string ProxyUserName { get; set; }

        [DefaultValue("")]
        public string RecordingFileName { get; set; }

        [DefaultValue(TelnetRecordingMode.NoRecording)]
        public TelnetRecordingMode RecordingMode { get; set; }

        /// <summary>
        /// The encrypted value of the password.
        /// </summary>
        [DefaultValue("")]
        public string SafePassword { get; set; }

        /// <summary>
        /// We store here the encrypted data of the private key.
        /// </summary>
        [DefaultValue("")]
        public string SafePrivateKeyData { get; set; }

        /// <summary>
        /// We store here the encrypted value of the passphrase.
        /// </summary>
        [DefaultValue("")]
        public string SafePrivateKeyPassPhrase { get; set; }
        /// <summary>
        /// The encrypted value of the proxy password.
        /// </summary>
        [DefaultValue("")]
        public string SafeProxyPassword { get; set; }
        /// <summary>
        /// The encrypted value of the session password.
        /// </summary>
        [DefaultValue("")]
        public string SafeSessionPassword { get; set; }

        /// <summary>
        /// The encrypted value of the gateway password.
        /// </summary>
        [DefaultValue("")]
        public string SafeSSHGatewayPassword { get; set; }

        /// <summary>
        /// We store here the encrypted data of the private key.
        /// </summary>
        [DefaultValue("")]
        public string SafeSSHGatewayPrivateKeyData { get; set; }

        /// <summary>
        /// We store here the encrypted value of the passphrase.
        /// </summary>
        [DefaultValue("")]
        public string SafeSSHGatewayPrivateKeyPassPhrase { get; set; }

        /// <summary>
        /// List of all commands used for automatic scripting.
        /// </summary>
        public string[] Scripting { get; set; }
        [DefaultValue(500)]
        public int ScriptingDelay { get; set; }
        [DefaultValue(true)]
        public bool ScriptingEnterAfterCommand { get; set; }
        /// <summary>
        /// Written to XML only when non-empty, through ScriptingMoreSpecified.
        /// </summary>
        public string[] ScriptingMore { get; set; }

        /// <summary>
        /// Containt the actual exported session from Putty in binary format.
        /// </summary>
        [DefaultValue(null)]
        public byte[] SessionData { get; set; }
        [DefaultValue("")]
        public string SessionHost { get; set; }
        [DefaultValue("")]
        public string SessionLoginName { get; set; }

        /// <summary>
        /// The name of the session from the list of all putty session's name.
        /// </summary>
        [DefaultValue("")]
        public string SessionName { get; set; }

        /// <summary>
        /// Stored encrypted in SafeSessionPassword. When UseSession is true, OnSetPassword writes
        /// this and Password together.
        /// </summary>
        [XmlIgnore]
        public string SessionPassword
        {
            get
            {
                if (string.IsNullOrEmpty(SafeSessionPassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafeSessionPassword, MasterPasswordValue());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeSessionPassword = string.Empty;
                }
                else
                {
                    SafeSessionPassword = Managers.EncryptionManager.EncryptBasic(value, MasterPasswordValue());
                }
            }
        }
        [DefaultValue(0)]
        public int SessionPort { get; set; }
        [DefaultValue(false)]
        public bool ShowDebug { get; set; }
        [DefaultValue(true)]
        public bool ShowRibbonRecordingButton { get; set; }
        [DefaultValue(0)]
        public int SockPort { get; set; }
        [DefaultValue(0)]
        public int Speed { get; set; }
        [DefaultValue(false)]
        public bool SshAgentForwardingMac { get; set; }

        [DefaultValue("")]
        public string SshArgumentsMac { get; set; }

        [DefaultValue("Any")]
        public string SshAuthenticationMethods { get; set; }

        [DefaultValue("Any")]
        public string SshEncryptionAlgorithms { get; set; }

        [DefaultValue("Any")]
        public string SshEncryptionModes { get; set; }

        [DefaultValue("")]
        public string SSHGatewayCredentialConnectionGroup { get; set; }

        [DefaultValue("")]
        public string SSHGatewayCredentialConnectionID { get; set; }

        [DefaultValue("")]
        public string SSHGatewayCredentialDynamicDescription { get; set; }

        [DefaultValue("")]
        public string SSHGatewayCredentialDynamicValue { get; set; }

        [DefaultValue(ToolCredentialSource.Custom)]
        public ToolCredentialSource SSHGatewayCredentialSource { get; set; }

        [DefaultValue("")]
        public string SSHGatewayHost { get; set; }

        /// <summary>
        /// Stored encrypted in SafeSSHGatewayPassword. PopulateCredentialMode reads it in clear
        /// form, and LoadCredentialMode writes it back through this setter.
        /// </summary>
        [XmlIgnore]
        public string SSHGatewayPassword
        {
            get
            {
                if (string.IsNullOrEmpty(SafeSSHGatewayPassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafeSSHGatewayPassword, MasterPasswordValue());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeSSHGatewayPassword = string.Empty;
                }
                else
                {
                    SafeSSHGatewayPassword = Managers.EncryptionManager.EncryptBasic(value, MasterPasswordValue());
                }
            }
        }

        [DefaultValue(0)]
        public int SSHGatewayPort { get; set; }

        [DefaultValue("")]
        public string SSHGatewayPrivateKeyConnectionID { get; set; }
        /// <summary>
        /// Stored encrypted in SafeSSHGatewayPrivateKeyData. PopulateCredentialModePrivateKey is
        /// the method in this class that reads it.
        /// </summary>
        [XmlIgnore]
        public string SSHGatewayPrivateKeyData
        {
            get
            {
                if (string.IsNullOrEmpty(SafeSSHGatewayPrivateKeyData))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafeSSHGatewayPrivateKeyData, MasterPasswordValue());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeSSHGatewayPrivateKeyData = string.Empty;
                }
                else
                {
                    SafeSSHGatewayPrivateKeyData = Managers.EncryptionManager.EncryptBasic(value, MasterPasswordValue());
                }
            }
        }
        [DefaultValue("")]
        public string SSHGatewayPrivateKeyFileName { get; set; }
        /// <summary>
        /// Stored encrypted in SafeSSHGatewayPrivateKeyPassPhrase, with the same empty and null
        /// mapping as the other secret properties.
        /// </summary>
        [XmlIgnore]
        public string SSHGatewayPrivateKeyPassPhrase
        {
            get
            {
                if (string.IsNullOrEmpty(SafeSSHGatewayPrivateKeyPassPhrase))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafeSSHGatewayPrivateKeyPassPhrase, MasterPasswordValue());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeSSHGatewayPrivateKeyPassPhrase = string.Empty;
                }
                else
                {
                    SafeSSHGatewayPrivateKeyPassPhrase = Managers.EncryptionManager.EncryptBasic(value, MasterPasswordValue());
                }
            }
        }

        [DefaultValue(PrivateKeyType.NoKey)]
        public PrivateKeyType SSHGatewayPrivateKeyType { get; set; }

        [DefaultValue(false)]
        public bool SSHGatewayPromptForCredentials { get; set; }

        [DefaultValue("")]
        public string SSHGatewayUsername { get; set; }

        [DefaultValue("Any")]
        public string SshHostKeyAlgorithms { get; set; }

        [DefaultValue("Any")]
        public string SshKeyExchangeAlgorithms { get; set; }

        [DefaultValue("127.0.0.1")]
        public string SshLocalIp { get; set; }

        [DefaultValue(3390)]
        public int SshLocalPort { get; set; }

        [DefaultValue("Any")]
        public string SshMacAlgorithms { get; set; }

        [DefaultValue("RSA")]
        public string SshPreferredHostKeyAlgorithm { get; set; }

        [DefaultValue("")]
        public string SshRemoteHost { get; set; }

        [DefaultValue(3389)]
        public int SshRemotePort { get; set; }

        [DefaultValue("")]
        public string TelnetEncoding { get; set; }
        [DefaultValue("xterm")]
        public string TerminalName { get; set; }

        /// <summary>
        /// The time to wait for a connection over the telnet protocol.
        /// </summary>
        [DefaultValue(60)]
        public int Timeout { get; set; }

        [DefaultValue(false)]
        public bool UseEmbeddedSession { get; set; }

        [DefaultValue(false)]
        public bool UseProxy { get; set; }
        [DefaultValue(true)]
        public bool UseSession { get; set; }

        [DefaultValue(false)]
        public bool UseSSHGateway { get; set; }

        /// <summary>
        /// Flag that indicate that the system proxy has to be used.
        /// </summary>
        [DefaultValue(false)]
        public bool UseSystemProxy { get; set; }

        [DefaultValue(false)]
        public bool Verbose { get; set; }

        #region Public Methods

        /// <summary>
        /// Clears the base login name and both login fields held here: the direct LoginName and the
        /// SessionLoginName used when UseSession is set.
        /// </summary>
        public override void ClearLoginName()
        {
            base.ClearLoginName();
            LoginName = string.Empty;
            SessionLoginName = string.Empty;
        }

        /// <summary>
        /// Clears both the direct and the session password through their setters. The empty value
        /// takes the setter branch that empties SafePassword and SafeSessionPassword without
        /// encrypting.
        /// </summary>
        public override void ClearPassword()
        {
            Password = string.Empty;
            SessionPassword = string.Empty;
        }

        /// <summary>
        /// Returns a shallow copy. Strings and value fields are copied as they are, the Scripting,
        /// ScriptingMore and SessionData arrays stay shared between original and copy, and only the
        /// port-forwarding list is replaced with its own instance.
        /// </summary>
        public PuttyConnection Clone()
        {
            PuttyConnection result = this.MemberwiseClone() as PuttyConnection;
            if (result != null)
            {
                // Without this step both objects would hold the same List, and adding a rule to
                // the copy would also add it to the original.
                result.PortFowardingList = CloneList();
            }

            return result;
        }

        /// <summary>
        /// Packs the gateway credential settings into a new CredentialModeInfo. The password is
        /// read through SSHGatewayPassword, so the object carries the decrypted value. The source
        /// enum is converted with ToCredentialSource, the counterpart of the ToToolCredentialSource
        /// conversion used in LoadCredentialMode.
        /// </summary>
        public CredentialModeInfo PopulateCredentialMode()
        {
            var c = new CredentialModeInfo()
            {
                Password = SSHGatewayPassword,
                UserName = SSHGatewayUsername,
                CredentialSource = SSHGatewayCredentialSource.ToCredentialSource(),
                PromptForCredentials = SSHGatewayPromptForCredentials,
                CredentialDynamicValue = SSHGatewayCredentialDynamicValue,
                CredentialConnectionID = SSHGatewayCredentialConnectionID,
                CredentialDynamicDescription = SSHGatewayCredentialDynamicDescription,
                CredentialConnectionGroup = SSHGatewayCredentialConnectionGroup
            };

            return c;
        }

        /// <summary>
        /// Packs the gateway key settings into a new DataPrivateKey, with key data and passphrase
        /// decrypted by their getters. PrivateKeyPromptForPassPhrase is not assigned here, unlike
        /// in GetPrivateKey.
        /// </summary>
        public DataPrivateKey PopulateCredentialModePrivateKey()
        {
            return new DataPrivateKey()
            {
                PrivateKeyData = SSHGatewayPrivateKeyData,
                PrivateKeyFileName = SSHGatewayPrivateKeyFileName,
                PrivateKeyType = SSHGatewayPrivateKeyType,
                PrivateKeyPassPhrase = SSHGatewayPrivateKeyPassPhrase
            };
        }

        /// <summary>
        /// Load the current connection object with a credential mode object.
        /// </summary>
        public void LoadCredentialMode(CredentialModeInfo c)
        {
            // A null argument leaves every gateway setting untouched instead of clearing it.
            if (c == null) return;

            SSHGatewayCredentialSource = c.CredentialSource.ToToolCredentialSource();
            SSHGatewayUsername = c.UserName;
            // Goes through the encrypting setter, so the clear password ends up only in
            // SafeSSHGatewayPassword. A null or empty password clears it.
            SSHGatewayPassword = c.Password;
            SSHGatewayPromptForCredentials = c.PromptForCredentials;
            SSHGatewayCredentialDynamicValue = c.CredentialDynamicValue;
            SSHGatewayCredentialConnectionID = c.CredentialConnectionID;
            SSHGatewayCredentialDynamicDescription = c.CredentialDynamicDescription;
            SSHGatewayCredentialConnectionGroup = c.CredentialConnectionGroup;
        }

        /// <summary>
        /// Load the current connection object with a private key object.
        /// </summary>
        public void LoadCredentialModePrivateKey(DataPrivateKey dpk)
        {
            // A null argument leaves the key settings unchanged. The values are written to the
            // connection's own PrivateKey* properties, not to the SSHGateway* ones that
            // PopulateCredentialModePrivateKey reads.
            if (dpk == null) return;

            // Key data and passphrase pass through their encrypting setters, so only
            // SafePrivateKeyData and SafePrivateKeyPassPhrase hold the result.
            PrivateKeyData = dpk.PrivateKeyData;
            PrivateKeyFileName = dpk.PrivateKeyFileName;
            PrivateKeyType = dpk.PrivateKeyType;
            PrivateKeyPassPhrase = dpk.PrivateKeyPassPhrase;
            // Prompting stays on only when the source asks for it and supplies no passphrase. For
            // example, a flag of true with passphrase "" gives true, while a flag of true with any
            // non-empty passphrase gives false.
            PrivateKeyPromptForPassPhrase = dpk.PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(dpk.PrivateKeyPassPhrase);
        }

        /// <summary>
        /// Return a flag indicating if the Port Forward List contains something
        /// to be serialized.
        /// </summary>
        public bool IsPortFowardingArraySpecified()
        {
            // Backs PortFowardingArraySpecified, so the array element is left out of the XML when
            // the list has no rules. Throws if PortFowardingList has been set to null.
            return !ArrayUtils.IsNullOrEmpty(PortFowardingList);
        }

        /// <summary>
        /// Return a flag indicating if the Script List contains something to be
        /// serialized.
        /// </summary>
        public bool IsScriptingSpecified()
        {
            // Backs ScriptingSpecified. With the constructor's empty array this returns false and
            // no Scripting element is written.
            return !ArrayUtils.IsNullOrEmpty(Scripting);
        }

        /// <summary>
        /// Return a flag indicating if the Scripting More List contains
        /// something to be serialized.
        /// </summary>
        public bool IsScriptingMoreSpecified()
        {
            // Backs ScriptingMoreSpecified, in the same way as IsScriptingSpecified.
            return !ArrayUtils.IsNullOrEmpty(ScriptingMore);
        }

        /// <summary>
        /// Builds a new DataPrivateKey from the connection's own key settings, with data and
        /// passphrase decrypted. It mirrors LoadCredentialModePrivateKey, so loading its result
        /// back keeps the same values.
        /// </summary>
        public DataPrivateKey GetPrivateKey()
        {
            DataPrivateKey result = new DataPrivateKey();
            result.PrivateKeyData = PrivateKeyData;
            result.PrivateKeyFileName = PrivateKeyFileName;
            result.PrivateKeyType = PrivateKeyType;
            result.PrivateKeyPassPhrase = PrivateKeyPassPhrase;
            // With PrivateKeyPromptForPassPhrase true and no stored passphrase the result is true.
            // Once a passphrase is stored, the result is false whatever the flag says.
            result.PrivateKeyPromptForPassPhrase = PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(PrivateKeyPassPhrase); //not displaying prompt since connection is saved
   
            return result;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Accepts the domain only for Putty connections and only when it is not null. An empty
        /// string is accepted and stored. Returning false tells the caller the value was not taken.
        /// </summary>
        protected internal override bool OnSetDomain(Connection sender, ConnectionType connectionType, string tunnelID, string domain)
        {
            if ((connectionType != ConnectionType.Putty) || (domain == null))
            {
                return false;
            }

            Domain = domain;

            return true;
        }

        /// <summary>
        /// Same gate as OnSetDomain. When UseSession is true the password goes to both
        /// SessionPassword and Password, so both encrypted fields are updated. Otherwise only
        /// Password changes. An empty string passes the gate and clears the stored values.
        /// </summary>
        protected internal override bool OnSetPassword(Connection sender, ConnectionType connectionType, string tunnelID, string password)
        {
            if ((connectionType != ConnectionType.Putty) || (password == null))
            {
                return false;
            }

            // Both branches set Password, so after a successful call Password always equals the
            // supplied value. The session copy is refreshed only in session mode.
            if (UseSession)
            {
                SessionPassword = password;
                Password = password;
            }
            else
            {
                Password = password;
            }
            return true;
        }

        /// <summary>
        /// Mirrors OnSetPassword for login names: in session mode both SessionLoginName and
        /// LoginName are set, otherwise only LoginName. It returns false for other connection types
        /// or a null name.
        /// </summary>
        protected internal override bool OnSetLoginName(Connection sender, ConnectionType connectionType, string tunnelID, string loginName)
        {
            if ((connectionType != ConnectionType.Putty) || (loginName == null))
            {
                return false;
            }

            if (UseSession)
            {
                SessionLoginName = loginName;
                LoginName = loginName;
            }
            else
            {
                LoginName = loginName;
            }

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Every EncryptBasic and DecryptBasic call in this class takes its key from this one
        /// resource. As a result, each Safe* value is read back with the same key it was written
        /// with.
        /// </summary>
        private static string MasterPasswordValue()
        {
            return Properties.Resources.KeyAccessToSecretValuesMain;
        }

        /// <summary>
        /// Copies each rule into a fresh List. The strings themselves can be shared, because .NET
        /// strings are immutable.
        /// </summary>
        private List<string> CloneList()
        {
            List<string> result = new List<string>();

            foreach (string s in PortFowardingList)
            {
                result.Add(s);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Follows the XmlSerializer convention: a public bool named &lt;member&gt;Specified
        /// decides whether that member is written. XmlIgnore keeps this flag out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool PortFowardingArraySpecified
        {
            get { return IsPortFowardingArraySpecified(); }
            // The serializer may assign this flag while reading XML. The empty setter discards
            // that value, so the flag is always recomputed from the list.
            set { }
        }

        /// <summary>
        /// Decides whether Scripting is written. Its empty setter discards any value the serializer
        /// assigns.
        /// </summary>
        [XmlIgnore]
        public bool ScriptingSpecified
        {
            get { return IsScriptingSpecified(); }
            set { }
        }

        /// <summary>
        /// Decides whether ScriptingMore is written, with the same discarding setter as the other
        /// two *Specified flags.
        /// </summary>
        [XmlIgnore]
        public bool ScriptingMoreSpecified
        {
            get { return IsScriptingMoreSpecified(); }
            set { }
        }
    }
}
