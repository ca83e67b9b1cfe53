/*
 * Holds the settings of a terminal-style connection (the port-forward, SSH shell, SSH tunnel,
 * telnet and serial types listed in IsNeedToShowAlwaysAcceptFingerprintOption) as a property bag
 * shaped for XmlSerializer. The constructor sets the starting values. The DefaultValue attributes
 * let the serializer leave out values that were never changed, and the ...Specified properties
 * leave out empty arrays. Secrets are kept only as ciphertext in the Safe... properties; the
 * plaintext properties beside them are XmlIgnore wrappers that encrypt on write and decrypt on
 * read, using the key from GetCipherKey. The other methods clone the object, copy groups of
 * settings to and from theme, credential and private-key objects, and implement the base class's
 * setters for domain, user name, password and always-ask.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public partial class TerminalConnection : BaseConnection
    {
        /// <summary>
        /// Sets every starting value. This matters for XML loading: XmlSerializer builds the object
        /// through this parameterless constructor and never applies DefaultValue attributes itself.
        /// Any element left out of the file therefore keeps the value assigned here. Each
        /// assignment should match the property's DefaultValue attribute. If they differ, a value
        /// equal to the attribute is not written out, and on reload it comes back as the
        /// constructor's value.
        /// </summary>
        public TerminalConnection()
        {
            // Assigns the ciphertext property directly with an empty string, which the Password
            // getter reads as "no password" without calling the decryptor.
            SafePassword = String.Empty;
            Username = String.Empty;
            Domain = String.Empty;

            Host = String.Empty;
            HostPort = 0;

            // general
            SmartcardCertificateMethod = SmartCardCertificateMethod.CAPI;

            ShowLogs = true;
            CloseOnDisconnect = true;
            ReconnectDelay = 30;
            LogPath = String.Empty;
            TCPKeepaliveInterval = 0;
            PingCharacter = String.Empty;
            OverrideTerminalName = String.Empty;

            MaxScrollbackLines = 2000;

            Font = String.Empty;
            FontSize = 10;
            FontMac = Consts.Terminal.DefaultFont;
            FontSizeMac = 11;

            ColorDefaultForeground = Consts.SSH.DefaultForegroundColor;
            ColorDefaultBoldForeground = Consts.SSH.DefaultBoldForegroundColor;
            ColorDefaultBackground = Consts.SSH.DefaultBackgroundColor;
            ColorDefaultBoldBackground = Consts.SSH.DefaultBoldBackgroundColor;
            // The cursor text and the ANSI black entry below both take the default background
            // constant, and ANSI white takes the default foreground constant. Changing one of
            // those constants therefore moves several colours at once.
            ColorCursorText = Consts.SSH.DefaultBackgroundColor;
            ColorCursorColor = Consts.SSH.DefaultCursorColor;

            ColorANSIBlack = Consts.SSH.DefaultBackgroundColor;
            ColorANSIBlackBold = Consts.SSH.DefaultBoldBackgroundColor;
            ColorANSIRed = Consts.SSH.DefaultANSIRedColor;
            ColorANSIRedBold = Consts.SSH.DefaultANSIBoldRedColor;
            ColorANSIGreen = Consts.SSH.DefaultANSIGreenColor;
            ColorANSIGreenBold = Consts.SSH.DefaultANSIBoldGreenColor;
            ColorANSIYellow = Consts.SSH.DefaultANSIYellowColor;
            ColorANSIYellowBold = Consts.SSH.DefaultANSIBoldYellowColor;
            ColorANSIBlue = Consts.SSH.DefaultANSIBlueColor;
            ColorANSIBlueBold = Consts.SSH.DefaultANSIBoldBlueColor;
            ColorANSIMagenta = Consts.SSH.DefaultANSIMagentaColor;
            ColorANSIMagentaBold = Consts.SSH.DefaultANSIBoldMagentaColor;
            ColorANSICyan = Consts.SSH.DefaultANSICyanColor;
            ColorANSICyanBold = Consts.SSH.DefaultANSIBoldCyanColor;
            ColorANSIWhite = Consts.SSH.DefaultForegroundColor;
            ColorANSIWhiteBold = Consts.SSH.DefaultBoldForegroundColor;

            // PrivateKeyData and PrivateKeyPassPhrase below go through their encrypting setters,
            // but an empty value short-circuits to an empty ciphertext string, so no encryption
            // call happens here.
            PrivateKeyType = PrivateKeyType.NoKey;
            PrivateKeyFileName = String.Empty;
            PrivateKeyData = String.Empty;
            PrivateKeyPassPhrase = String.Empty;
            // Prompting stays on while the passphrase is empty; GetPrivateKey and SetPrivateKey
            // turn it off once a passphrase is present.
            PrivateKeyPromptForPassPhrase = true;
            PrivateKeyPassPhraseDelay = 1000;
            PasswordDelay = 1000;

            // Proxy
            SafeProxyPassword = String.Empty;
            ProxyHost = String.Empty;
            ProxyUsername = String.Empty;
            ProxyPromptForPassword = false;
            ProxyType = TelnetTerminalProxyType.None;

            ProxyTelnetCommand = String.Empty;
            ProxyDnsLookupType = TelnetTerminalDnsLookupType.Automatic;
            ProxyExcludedHosts = String.Empty;
            ProxyMode = ProxyMode.None;
            LinkedProxyID = String.Empty;

            //X11
            X11Protocol = X11AuthenticationProtocol.MITMagicCookie1;
            X11AuthorityFilePath = String.Empty;
            X11DisplayLocation = String.Empty;

            // serial
            SerialLine = String.Empty;
            SerialSpeed = 9600;
            SerialDataBits = 8;
            SerialStopBits = 1;
            SerialFlowControl = SerialFlowControlMode.Default;
            SerialParity = SerialParityMode.Default;

            // macros
            AfterConnectMacroEnterAfterCommand = true;
            AfterConnectMacroDelay = 500;
            // Empty arrays rather than null make HasAfterConnectMacros and the related checks
            // return false, so the ...Specified properties keep these arrays out of the XML.
            AfterConnectMacros = new string[0];
            AfterConnectMacrosMore = new string[0];

            BeforeDisconnectMacroEnterAfterCommand = true;
            BeforeDisconnectMacroDelay = 500;
            BeforeDisconnectMacros = new string[0];
            BeforeDisconnectMacrosMore = new string[0];

            VerbosityLevelMac = 0;
            // Clone walks PortForwards with foreach, so this array has to be non-null. Starting it
            // empty covers a freshly built object.
            PortForwards = new PortForward[0];
            DoubleClickDelimiters = String.Empty;

            SSHGatewayHost = String.Empty;
            SSHGatewayPort = 0;
            SSHGatewayUsername = String.Empty;
            // Goes through the encrypting SSHGatewayPassword setter; empty input leaves
            // SafeSSHGatewayPassword empty.
            SSHGatewayPassword = String.Empty;
            SSHGatewayCredentialSource = ToolCredentialSource.Custom;
            SSHGatewayCredentialConnectionID = String.Empty;
            SSHGatewayCredentialDynamicValue = String.Empty;
            SSHGatewayCredentialDynamicDescription = String.Empty;
            SSHGatewayCredentialConnectionGroup = String.Empty;
            SSHGatewayPrivateKeyType = PrivateKeyType.NoKey;
            SSHGatewayPrivateKeyFileName = String.Empty;
            SSHGatewayPrivateKeyData = String.Empty;
            SSHGatewayPrivateKeyPassPhrase = String.Empty;
            SSHGatewayPrivateKeyConnectionID = String.Empty;
            SSHGatewayPrivateKeyPromptForPassPhrase = true;

            RemoteCommand = String.Empty;
            ExpectedUserPrompt = String.Empty;
            ExpectedPasswordPrompt = String.Empty;

            ErrorDisplayMode = DefaultBoolean.Default;

            Engine = SSHEngine.Default;
        }

        #region XML Serialize functions       
        
        /// <summary>
        /// XmlSerializer looks for a public bool named after a member plus "Specified" and writes
        /// the member only when it is true. Here the answer is recomputed from AfterConnectMacros
        /// on every write.
        /// </summary>
        [XmlIgnore]
        public bool AfterConnectMacrosSpecified
        {
            get => HasAfterConnectMacros();
            // XmlSerializer may set a Specified property to true after reading the element. The
            // empty setter discards that, because the getter always derives the value from the
            // array.
            set
            {
            }
        }

        /// <summary>
        /// Same pattern for AfterConnectMacrosMore: written only when HasAfterConnectMacrosMore
        /// returns true.
        /// </summary>
        [XmlIgnore]
        public bool AfterConnectMacrosMoreSpecified
        {
            get => HasAfterConnectMacrosMore();
            set
            {
            }
        }

        /// <summary>
        /// Same pattern for BeforeDisconnectMacros, driven by HasBeforeDisconnectMacros.
        /// </summary>
        [XmlIgnore]
        public bool BeforeDisconnectMacrosSpecified
        {
            get => HasBeforeDisconnectMacros();
            set
            {
            }
        }

        /// <summary>
        /// Same pattern for BeforeDisconnectMacrosMore, driven by HasBeforeDisconnectMacrosMore.
        /// </summary>
        [XmlIgnore]
        public bool BeforeDisconnectMacrosMoreSpecified
        {
            get => HasBeforeDisconnectMacrosMore();
            set
            {
            }
        }

        /// <summary>
        /// Same pattern for PortForwards, driven by HasPortForwards.
        /// </summary>
        [XmlIgnore]
        public bool PortForwardsSpecified
        {
            get => HasPortForwards();
            set
            {
            }
        }

        /// <summary>
        /// With DefaultValue, XmlSerializer skips writing the property when its value equals the
        /// attribute. A delay of 500 therefore produces no element, and reloading relies on the
        /// constructor to restore 500.
        /// </summary>
        [DefaultValue(500)]
        public int AfterConnectMacroDelay { get; set; }

        [DefaultValue(true)]
        public bool AfterConnectMacroEnterAfterCommand { get; set; }

        /// <summary>
        /// Arrays carry no DefaultValue attribute; whether they are written is decided only by
        /// AfterConnectMacrosSpecified and its sibling properties.
        /// </summary>
        public string[] AfterConnectMacros { get; set; }

        public string[] AfterConnectMacrosMore { get; set; }

        [DefaultValue(false)]
        public bool AllowAgentForwarding { get; set; }

        [DefaultValue(false)]
        public bool AlwaysAcceptFingerprint { get; set; }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean AlwaysAcceptFingerprintDefaultBoolean { get; set; }

        [DefaultValue(false)]
        public bool AlwaysAskForPassword { get; set; }

        [DefaultValue(TerminalAutoWrap.Default)]
        public TerminalAutoWrap AutoWrap { get; set; }

        [DefaultValue(TerminalBackspaceKeyMode.Default)]
        public TerminalBackspaceKeyMode BackspaceKeyMode { get; set; }

        [DefaultValue(500)]
        public int BeforeDisconnectMacroDelay { get; set; }

        [DefaultValue(true)]
        public bool BeforeDisconnectMacroEnterAfterCommand { get; set; }

        public string[] BeforeDisconnectMacros { get; set; }

        public string[] BeforeDisconnectMacrosMore { get; set; }

        [DefaultValue(TerminalBellMode.Default)]
        public TerminalBellMode BellMode { get; set; }

        [DefaultValue(true)]
        public bool CloseOnDisconnect { get; set; }

        /// <summary>
        /// Colours are kept as strings in the "#RRGGBB" hex form that the attribute values use.
        /// GetColorTheme and SetColorTheme copy them as-is, without parsing.
        /// </summary>
        [DefaultValue("#000000")]
        public string ColorANSIBlack { get; set; }

        [DefaultValue("#555555")]
        public string ColorANSIBlackBold { get; set; }

        [DefaultValue("#5555FF")]
        public string ColorANSIBlue { get; set; }

        [DefaultValue("#0000BB")]
        public string ColorANSIBlueBold { get; set; }

        [DefaultValue("#00BBBB")]
        public string ColorANSICyan { get; set; }

        [DefaultValue("#55FFFF")]
        public string ColorANSICyanBold { get; set; }

        [DefaultValue("#00BB00")]
        public string ColorANSIGreen { get; set; }

        [DefaultValue("#55FF55")]
        public string ColorANSIGreenBold { get; set; }

        [DefaultValue("#BB00BB")]
        public string ColorANSIMagenta { get; set; }

        [DefaultValue("#FF55FF")]
        public string ColorANSIMagentaBold { get; set; }

        [DefaultValue("#BB0000")]
        public string ColorANSIRed { get; set; }

        [DefaultValue("#FF5555")]
        public string ColorANSIRedBold { get; set; }

        [DefaultValue("#BBBBBB")]
        public string ColorANSIWhite { get; set; }

        [DefaultValue("#FFFFFF")]
        public string ColorANSIWhiteBold { get; set; }

        [DefaultValue("#BBBB00")]
        public string ColorANSIYellow { get; set; }

        [DefaultValue("#FFFF55")]
        public string ColorANSIYellowBold { get; set; }

        [DefaultValue("#00FF00")]
        public string ColorCursorColor { get; set; }

        [DefaultValue("#000000")]
        public string ColorCursorText { get; set; }

        [DefaultValue("#000000")]
        public string ColorDefaultBackground { get; set; }

        [DefaultValue("#555555")]
        public string ColorDefaultBoldBackground { get; set; }

        [DefaultValue("#FFFFFF")]
        public string ColorDefaultBoldForeground { get; set; }

        [DefaultValue("#BBBBBB")]
        public string ColorDefaultForeground { get; set; }

        [DefaultValue(TerminalColorMode.Default)]
        public TerminalColorMode ColorMode { get; set; }

        [DefaultValue(TerminalCursorBlink.Default)]
        public TerminalCursorBlink CursorBlink { get; set; }

        [DefaultValue(TerminalCursorKeyMode.Default)]
        public TerminalCursorKeyMode CursorKeyMode { get; set; }

        [DefaultValue(TerminalCursorType.Default)]
        public TerminalCursorType CursorType { get; set; }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean DisableControlWheel { get; set; }
        
        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean DisableKeypadMode { get; set; }

        [DefaultValue(TerminalDisconnectAction.Default)]
        public TerminalDisconnectAction DisconnectAction { get; set; }

        /// <summary>
        /// Written by SetDomain when the base class pushes a domain value for a supported
        /// connection type.
        /// </summary>
        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue("")]
        public string DoubleClickDelimiters { get; set; }

        [DefaultValue(false)]
        public bool EnableLogging { get; set; }

        [DefaultValue(false)]
        public bool EnableTCPKeepalives { get; set; }
        
        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean EnableX11Forwarding { get; set; }

        [DefaultValue(TerminalEncoding.Default)]
        public TerminalEncoding Encoding { get; set; }

        [DefaultValue(SSHEngine.Default)]
        public SSHEngine Engine { get; set; }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean ErrorDisplayMode { get; set; }

        [DefaultValue("")]
        public string ExpectedPasswordPrompt { get; set; }

        [DefaultValue("")]
        public string ExpectedUserPrompt { get; set; }

        [DefaultValue("")]
        public string Font { get; set; }

        [DefaultValue(false)]
        public bool FontIsBold { get; set; }

        [DefaultValue("Menlo")]
        public string FontMac { get; set; }

        [DefaultValue(TerminalFontMode.Default)]
        public TerminalFontMode FontMode { get; set; }

        [DefaultValue(TerminalFontQuality.Default)]
        public TerminalFontQuality FontQuality { get; set; }
        [DefaultValue(10)]
        public int FontSize { get; set; }

        [DefaultValue(11)]
        public int FontSizeMac { get; set; }

        [DefaultValue(false)]
        public bool ForceNonDestructiveBackspace { get; set; }

        [DefaultValue(TerminalFunctionKeysMode.Default)]
        public TerminalFunctionKeysMode FunctionKeysMode { get; set; }

        [DefaultValue(false)]
        public bool GssApiAuthentication { get; set; }

        [DefaultValue(false)]
        public bool GssApiCredentialDelegation { get; set; }

        [DefaultValue(false)]
        public bool HideOnConnect { get; set; }

        [DefaultValue(TerminalHomeEndKeyMode.Default)]
        public TerminalHomeEndKeyMode HomeEndKeyMode { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue(0)]
        public int HostPort { get; set; }

        [DefaultValue(false)]
        public bool ImplicitCRinLF { get; set; }

        [DefaultValue(false)]
        public bool ImplicitLFinCR { get; set; }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean InteractiveAuthOnTerminal { get; set; }

        [DefaultValue(InternetProtocol.Default)]
        public InternetProtocol InternetProtocol { get; set; }

        [DefaultValue(TerminalKeypadMode.Default)]
        public TerminalKeypadMode KeypadMode { get; set; }

        [DefaultValue("")]
        public string LinkedProxyID { get; set; }

        [DefaultValue(TerminalLocalEcho.Default)]
        public TerminalLocalEcho LocalEcho { get; set; }

        [DefaultValue(false)]
        public bool LocallyManagedTCPKeepalive { get; set; }

        [DefaultValue(TerminalLogMode.Event)]
        public TerminalLogMode LogMode { get; set; }

        [DefaultValue(TerminalLogOverwriteMode.Default)]
        public TerminalLogOverwriteMode LogOverwriteMode { get; set; }

        [DefaultValue("")]
        public string LogPath { get; set; }

        [DefaultValue(2000)]
        public int MaxScrollbackLines { get; set; }

        [DefaultValue(TerminalMouseClickMode.Default)]
        public TerminalMouseClickMode MouseClickMode { get; set; }

        [DefaultValue(false)]
        public bool NoShell { get; set; }

        [DefaultValue("")]
        public string OverrideTerminalName { get; set; }

        /// <summary>
        /// XmlIgnore keeps the plaintext out of the XML; only SafePassword is serialized. Every
        /// read decrypts SafePassword again, and nothing is cached.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            // An empty or null SafePassword yields an empty string without calling DecryptBasic.
            get => (String.IsNullOrEmpty(SafePassword)) ? String.Empty : Managers.EncryptionManager.DecryptBasic(SafePassword, GetCipherKey());
            // Null and empty both become an empty SafePassword. Any other value is encrypted with
            // the fixed key from GetCipherKey.
            set => SafePassword = (String.IsNullOrEmpty(value)) ? String.Empty : Managers.EncryptionManager.EncryptBasic(value, GetCipherKey());
        }

        [DefaultValue(1000)]
        public int PasswordDelay { get; set; }

        [DefaultValue("")]
        public string PingCharacter { get; set; }

        /// <summary>
        /// Clone deep-copies this array element by element. The other arrays in the class are
        /// shared between an object and its clone.
        /// </summary>
        public PortForward[] PortForwards { get; set; }

        /// <summary>
        /// Same encrypt-on-write, decrypt-on-read wrapper as Password, backed by
        /// SafePrivateKeyData.
        /// </summary>
        [XmlIgnore]
        public string PrivateKeyData
        {
            get => (String.IsNullOrEmpty(SafePrivateKeyData)) ? String.Empty : Managers.EncryptionManager.DecryptBasic(SafePrivateKeyData, GetCipherKey());
            set => SafePrivateKeyData = (String.IsNullOrEmpty(value)) ? String.Empty : Managers.EncryptionManager.EncryptBasic(value, GetCipherKey());
        }

        [DefaultValue("")]
        public string PrivateKeyFileName { get; set; }

        /// <summary>
        /// Wrapper backed by SafePrivateKeyPassPhrase. GetPrivateKey and SetPrivateKey test its
        /// decrypted value to decide the prompt flag.
        /// </summary>
        [XmlIgnore]
        public string PrivateKeyPassPhrase
        {
            get => (String.IsNullOrEmpty(SafePrivateKeyPassPhrase)) ? String.Empty : Managers.EncryptionManager.DecryptBasic(SafePrivateKeyPassPhrase, GetCipherKey());
            set => SafePrivateKeyPassPhrase = (String.IsNullOrEmpty(value)) ? String.Empty : Managers.EncryptionManager.EncryptBasic(value, GetCipherKey());
        }

        [DefaultValue(1000)]
        public int PrivateKeyPassPhraseDelay { get; set; }

        [DefaultValue(true)]
        public bool PrivateKeyPromptForPassPhrase { get; set; }

        [DefaultValue(PrivateKeyType.NoKey)]
        public PrivateKeyType PrivateKeyType { get; set; }

        [DefaultValue(false)]
        public bool PromptForCommandLine { get; set; }

        [DefaultValue("")]
        public string ProxyCredentialConnectionID { get; set; }

        [DefaultValue(TelnetTerminalDnsLookupType.Automatic)]
        public TelnetTerminalDnsLookupType ProxyDnsLookupType { get; set; }

        [DefaultValue("")]
        public string ProxyExcludedHosts { get; set; }

        [DefaultValue("")]
        public string ProxyHost { get; set; }

        [DefaultValue(0)]
        public int ProxyHostPort { get; set; }

        [DefaultValue(false)]
        public bool ProxyLocalHostConnections { get; set; }

        [DefaultValue(ProxyMode.None)]
        public ProxyMode ProxyMode { get; set; }

        /// <summary>
        /// Wrapper backed by SafeProxyPassword, using the same empty-string short-circuit and the
        /// same key.
        /// </summary>
        [XmlIgnore]
        public string ProxyPassword
        {
            get => (String.IsNullOrEmpty(SafeProxyPassword)) ? String.Empty : Managers.EncryptionManager.DecryptBasic(SafeProxyPassword, GetCipherKey());
            set => SafeProxyPassword = (String.IsNullOrEmpty(value)) ? String.Empty : Managers.EncryptionManager.EncryptBasic(value, GetCipherKey());
        }

        [DefaultValue(false)]
        public bool ProxyPromptForPassword { get; set; }

        [DefaultValue("")]
        public string ProxyTelnetCommand { get; set; }

        [DefaultValue(TelnetTerminalProxyType.None)]
        public TelnetTerminalProxyType ProxyType { get; set; }

        [DefaultValue(false)]
        public bool ProxyUseCredentialRepository { get; set; }

        [DefaultValue("")]
        public string ProxyUsername { get; set; }


        [DefaultValue(30)]
        public int ReconnectDelay { get; set; }

        [DefaultValue("")]
        public string RemoteCommand { get; set; }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean ResetScrollOnDisplay { get; set; }

        /// <summary>
        /// The Safe... properties are the serialized ciphertext. Code that assigns them directly
        /// must supply output of EncryptBasic made with GetCipherKey; otherwise the matching
        /// plaintext getter cannot decrypt them.
        /// </summary>
        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string SafePrivateKeyData { get; set; }

        [DefaultValue("")]
        public string SafePrivateKeyPassPhrase { get; set; }

        [DefaultValue("")]
        public string SafeProxyPassword { get; set; }

        [DefaultValue("")]
        public string SafeSSHGatewayPassword { get; set; }

        [DefaultValue("")]
        public string SafeSSHGatewayPrivateKeyData { get; set; }

        [DefaultValue("")]
        public string SafeSSHGatewayPrivateKeyPassPhrase { get; set; }


        [DefaultValue(8)]
        public int SerialDataBits { get; set; }

        [DefaultValue(SerialFlowControlMode.Default)]
        public SerialFlowControlMode SerialFlowControl { get; set; }


        [DefaultValue("")]
        public string SerialLine { get; set; }
        [DefaultValue(SerialParityMode.Default)]
        public SerialParityMode SerialParity { get; set; }

        [DefaultValue(9600)]
        public int SerialSpeed { get; set; }

        [DefaultValue(1)]
        public int SerialStopBits { get; set; }

        [DefaultValue(true)]
        public bool ShowLogs { get; set; }

        [DefaultValue(false)]
        public bool SilentMode { get; set; }

        [DefaultValue(SmartCardCertificateMethod.CAPI)]
        public SmartCardCertificateMethod SmartcardCertificateMethod { get; set; }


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
        /// Wrapper backed by SafeSSHGatewayPassword. GetCredential reads through it and
        /// SetCredential writes through it, so credential objects carry plaintext.
        /// </summary>
        [XmlIgnore]
        public string SSHGatewayPassword
        {
            get => (String.IsNullOrEmpty(SafeSSHGatewayPassword)) ? String.Empty : Managers.EncryptionManager.DecryptBasic(SafeSSHGatewayPassword, GetCipherKey());
            set => SafeSSHGatewayPassword = (String.IsNullOrEmpty(value)) ? String.Empty : Managers.EncryptionManager.EncryptBasic(value, GetCipherKey());
        }

        [DefaultValue(0)]
        public int SSHGatewayPort { get; set; }

        [DefaultValue("")]
        public string SSHGatewayPrivateKeyConnectionID { get; set; }

        /// <summary>
        /// Wrapper backed by SafeSSHGatewayPrivateKeyData, read and written by GetPrivateKeyGateway
        /// and SetPrivateKeyGateway.
        /// </summary>
        [XmlIgnore]
        public string SSHGatewayPrivateKeyData
        {
            get => (String.IsNullOrEmpty(SafeSSHGatewayPrivateKeyData)) ? String.Empty : Managers.EncryptionManager.DecryptBasic(SafeSSHGatewayPrivateKeyData, GetCipherKey());
            set => SafeSSHGatewayPrivateKeyData = (String.IsNullOrEmpty(value)) ? String.Empty : Managers.EncryptionManager.EncryptBasic(value, GetCipherKey());
        }

        [DefaultValue("")]
        public string SSHGatewayPrivateKeyFileName { get; set; }

        /// <summary>
        /// Wrapper backed by SafeSSHGatewayPrivateKeyPassPhrase, with the same empty-string rule as
        /// the other encrypted properties.
        /// </summary>
        [XmlIgnore]
        public string SSHGatewayPrivateKeyPassPhrase
        {
            get => (String.IsNullOrEmpty(SafeSSHGatewayPrivateKeyPassPhrase)) ? String.Empty : Managers.EncryptionManager.DecryptBasic(SafeSSHGatewayPrivateKeyPassPhrase, GetCipherKey());
            set => SafeSSHGatewayPrivateKeyPassPhrase = (String.IsNullOrEmpty(value)) ? String.Empty : Managers.EncryptionManager.EncryptBasic(value, GetCipherKey());
        }

        [DefaultValue(true)]
        public bool SSHGatewayPrivateKeyPromptForPassPhrase { get; set; }

        [DefaultValue(PrivateKeyType.NoKey)]
        public PrivateKeyType SSHGatewayPrivateKeyType { get; set; }

        [DefaultValue(false)]
        public bool SSHGatewayPromptForCredentials { get; set; }

        [DefaultValue("")]
        public string SSHGatewayUsername { get; set; }

        [DefaultValue(0)]
        public int TCPKeepaliveInterval { get; set; }

        [DefaultValue(false)]
        public bool TryAgent { get; set; }

        [DefaultValue("")]
        public string Username { get; set; }

        [DefaultValue(false)]
        public bool UseSmartcard { get; set; }

        [DefaultValue(false)]
        public bool UseSSHGateway { get; set; }

        [DefaultValue(false)]
        public bool UseX11Forwarding { get; set; }

        [DefaultValue(false)]
        public bool Verbose { get; set; }

        [DefaultValue(0)]
        public int VerbosityLevelMac { get; set; }

        [DefaultValue("")]
        public string X11AuthorityFilePath { get; set; }

        [DefaultValue("")]
        public string X11DisplayLocation { get; set; }

        [DefaultValue(X11AuthenticationProtocol.MITMagicCookie1)]
        public X11AuthenticationProtocol X11Protocol { get; set; }

        #endregion

        /// <summary>
        /// Returns true for exactly five connection types: PortForward, SSHShell, SSHTunnel, Telnet
        /// and Serial. Besides deciding the fingerprint option, it gates SetDomain, SetPassword,
        /// SetAlwaysAskForPassword and SetUsername, so adding a type here also lets those setters
        /// accept values for it.
        /// </summary>
        public static bool IsNeedToShowAlwaysAcceptFingerprintOption(ConnectionType connectionType)
        {
            return connectionType == ConnectionType.PortForward || connectionType == ConnectionType.SSHShell || connectionType == ConnectionType.SSHTunnel || connectionType == ConnectionType.Telnet || connectionType == ConnectionType.Serial;
        }

        public TerminalConnection Clone()
        {
            // MemberwiseClone copies fields shallowly. Strings and enums are then independent, but
            // arrays such as the macro lists still point at the same instances as the original.
            var term = this.MemberwiseClone() as TerminalConnection;
            if (term != null)
            {
                // Port forwards are rebuilt so that editing one in the clone does not change the
                // original's entries.
                var forwards = new List<PortForward>();
                foreach (var forward in this.PortForwards)
                {
                    // Only these five values are carried over. Any other state a PortForward holds
                    // is not copied into the clone.
                    var clonedForward = new PortForward(forward.Source, forward.SourcePort, forward.Destination, forward.DestinationPort, forward.Mode);
                    forwards.Add(clonedForward);
                }
                // Replaces the shared array reference left by MemberwiseClone with the freshly
                // built one.
                term.PortForwards = forwards.ToArray();
            }
            return term;
        }

        /// <summary>
        /// Copies the 22 colour strings into a new theme object. Because strings are immutable,
        /// later edits to the theme and to this connection do not affect each other.
        /// </summary>
        public ConfigurationSSHConnectionColorTheme GetColorTheme()
        {
            var theme = new ConfigurationSSHConnectionColorTheme()
            {
                ColorDefaultForeground = this.ColorDefaultForeground,
                ColorDefaultBoldForeground = this.ColorDefaultBoldForeground,
                ColorDefaultBackground = this.ColorDefaultBackground,
                ColorDefaultBoldBackground = this.ColorDefaultBoldBackground,
                ColorCursorText = this.ColorCursorText,
                ColorCursorColor = this.ColorCursorColor,
                ColorANSIBlack = this.ColorANSIBlack,
                ColorANSIBlackBold = this.ColorANSIBlackBold,
                ColorANSIRed = this.ColorANSIRed,
                ColorANSIRedBold = this.ColorANSIRedBold,
                ColorANSIGreen = this.ColorANSIGreen,
                ColorANSIGreenBold = this.ColorANSIGreenBold,
                ColorANSIYellow = this.ColorANSIYellow,
                ColorANSIYellowBold = this.ColorANSIYellowBold,
                ColorANSIBlue = this.ColorANSIBlue,
                ColorANSIBlueBold = this.ColorANSIBlueBold,
                ColorANSIMagenta = this.ColorANSIMagenta,
                ColorANSIMagentaBold = this.ColorANSIMagentaBold,
                ColorANSICyan = this.ColorANSICyan,
                ColorANSICyanBold = this.ColorANSICyanBold,
                ColorANSIWhite = this.ColorANSIWhite,
                ColorANSIWhiteBold = this.ColorANSIWhiteBold
            };

            return theme;
        }

        /// <summary>
        /// Bundles the SSH gateway credential fields into a new CredentialModeInfo. The source enum
        /// is converted with ToCredentialSource, and SetCredential converts it back with
        /// ToToolCredentialSource.
        /// </summary>
        public CredentialModeInfo GetCredential()
        {
            var cred = new CredentialModeInfo()
            {
                Password = this.SSHGatewayPassword,
                UserName = this.SSHGatewayUsername,
                CredentialSource = this.SSHGatewayCredentialSource.ToCredentialSource(),
                PromptForCredentials = this.SSHGatewayPromptForCredentials,
                CredentialDynamicValue = this.SSHGatewayCredentialDynamicValue,
                CredentialConnectionID = this.SSHGatewayCredentialConnectionID,
                CredentialDynamicDescription = this.SSHGatewayCredentialDynamicDescription,
                CredentialConnectionGroup = this.SSHGatewayCredentialConnectionGroup
            };

            return cred;
        }

        /// <summary>
        /// Inverse of GetCredential. A null source leaves every gateway credential field unchanged.
        /// </summary>
        public void SetCredential(CredentialModeInfo source)
        {
            if (source == null)
                return;

            this.SSHGatewayCredentialSource = source.CredentialSource.ToToolCredentialSource();

            this.SSHGatewayUsername = source.UserName;
            // Goes through the encrypting setter, so SafeSSHGatewayPassword ends up holding
            // ciphertext. Null or empty input clears it to an empty string.
            this.SSHGatewayPassword = source.Password;
            this.SSHGatewayPromptForCredentials = source.PromptForCredentials;
            this.SSHGatewayCredentialDynamicValue = source.CredentialDynamicValue;
            this.SSHGatewayCredentialConnectionID = source.CredentialConnectionID;
            this.SSHGatewayCredentialDynamicDescription = source.CredentialDynamicDescription;
            this.SSHGatewayCredentialConnectionGroup = source.CredentialConnectionGroup;
        }

        /// <summary>
        /// Inverse of GetColorTheme, copying the same 22 colours. Unlike SetCredential and
        /// SetPrivateKey there is no null guard, so the caller must pass a non-null theme.
        /// </summary>
        public void SetColorTheme(ConfigurationSSHConnectionColorTheme source)
        {
            this.ColorDefaultForeground = source.ColorDefaultForeground;
            this.ColorDefaultBoldForeground = source.ColorDefaultBoldForeground;
            this.ColorDefaultBackground = source.ColorDefaultBackground;
            this.ColorDefaultBoldBackground = source.ColorDefaultBoldBackground;
            this.ColorCursorText = source.ColorCursorText;
            this.ColorCursorColor = source.ColorCursorColor;
            this.ColorANSIBlack = source.ColorANSIBlack;
            this.ColorANSIBlackBold = source.ColorANSIBlackBold;
            this.ColorANSIRed = source.ColorANSIRed;
            this.ColorANSIRedBold = source.ColorANSIRedBold;
            this.ColorANSIGreen = source.ColorANSIGreen;
            this.ColorANSIGreenBold = source.ColorANSIGreenBold;
            this.ColorANSIYellow = source.ColorANSIYellow;
            this.ColorANSIYellowBold = source.ColorANSIYellowBold;
            this.ColorANSIBlue = source.ColorANSIBlue;
            this.ColorANSIBlueBold = source.ColorANSIBlueBold;
            this.ColorANSIMagenta = source.ColorANSIMagenta;
            this.ColorANSIMagentaBold = source.ColorANSIMagentaBold;
            this.ColorANSICyan = source.ColorANSICyan;
            this.ColorANSICyanBold = source.ColorANSICyanBold;
            this.ColorANSIWhite = source.ColorANSIWhite;
            this.ColorANSIWhiteBold = source.ColorANSIWhiteBold;
        }

        /// <summary>
        /// Copies the main SSH key settings from pk; a null pk changes nothing. The key data and
        /// passphrase are stored through their encrypting setters.
        /// </summary>
        public void SetPrivateKey(DataPrivateKey pk)
        {
            if (pk == null)
                return;

            this.PrivateKeyData = pk.PrivateKeyData;
            this.PrivateKeyFileName = pk.PrivateKeyFileName;
            this.PrivateKeyType = pk.PrivateKeyType;
            this.PrivateKeyPassPhrase = pk.PrivateKeyPassPhrase;
            // Prompting survives only when the source asks for it and has no passphrase. For
            // example, prompt true with passphrase "x" gives false, while prompt true with an
            // empty passphrase stays true.
            this.PrivateKeyPromptForPassPhrase = pk.PrivateKeyPromptForPassPhrase && String.IsNullOrEmpty(pk.PrivateKeyPassPhrase);
        }

        /// <summary>
        /// Gateway counterpart of SetPrivateKey. It also copies PrivateKeyConnectionID and takes
        /// the prompt flag as-is, without the empty-passphrase test.
        /// </summary>
        public void SetPrivateKeyGateway(DataPrivateKey pk)
        {
            if (pk == null)
                return;

            this.SSHGatewayPrivateKeyConnectionID = pk.PrivateKeyConnectionID;
            this.SSHGatewayPrivateKeyData = pk.PrivateKeyData;
            this.SSHGatewayPrivateKeyFileName = pk.PrivateKeyFileName;
            this.SSHGatewayPrivateKeyType = pk.PrivateKeyType;
            this.SSHGatewayPrivateKeyPassPhrase = pk.PrivateKeyPassPhrase;
            this.SSHGatewayPrivateKeyPromptForPassPhrase = pk.PrivateKeyPromptForPassPhrase;
        }

        /// <summary>
        /// Backs AfterConnectMacrosSpecified by negating ArrayUtils.IsNullOrEmpty. The other Has...
        /// methods below do the same for their arrays.
        /// </summary>
        public bool HasAfterConnectMacros()
        {
            return !ArrayUtils.IsNullOrEmpty(AfterConnectMacros);
        }

        public bool HasAfterConnectMacrosMore()
        {
            return !ArrayUtils.IsNullOrEmpty(AfterConnectMacrosMore);
        }

        public bool HasBeforeDisconnectMacros()
        {
            return !ArrayUtils.IsNullOrEmpty(BeforeDisconnectMacros);
        }

        public bool HasBeforeDisconnectMacrosMore()
        {
            return !ArrayUtils.IsNullOrEmpty(BeforeDisconnectMacrosMore);
        }

        public bool HasPortForwards()
        {
            return !ArrayUtils.IsNullOrEmpty(PortForwards);
        }

        #region Protected function

        /// <summary>
        /// Builds a new DataPrivateKey on each call from the decrypted key data and passphrase, so
        /// the result holds plaintext secrets.
        /// </summary>
        public DataPrivateKey GetPrivateKey()
        {
            var pk = new DataPrivateKey();
            pk.PrivateKeyData = this.PrivateKeyData;
            pk.PrivateKeyFileName = this.PrivateKeyFileName;
            pk.PrivateKeyType = this.PrivateKeyType;
            pk.PrivateKeyPassPhrase = this.PrivateKeyPassPhrase;
            // Same rule as SetPrivateKey, so a GetPrivateKey then SetPrivateKey round trip keeps
            // the prompt flag consistent with the passphrase.
            pk.PrivateKeyPromptForPassPhrase = this.PrivateKeyPromptForPassPhrase && String.IsNullOrEmpty(this.PrivateKeyPassPhrase);

            return pk;
        }

        /// <summary>
        /// Gateway counterpart of GetPrivateKey. It includes the key's connection ID and copies the
        /// prompt flag unchanged, matching SetPrivateKeyGateway.
        /// </summary>
        public DataPrivateKey GetPrivateKeyGateway()
        {
            var pk = new DataPrivateKey()
            {
                PrivateKeyConnectionID = this.SSHGatewayPrivateKeyConnectionID,
                PrivateKeyData = this.SSHGatewayPrivateKeyData,
                PrivateKeyFileName = this.SSHGatewayPrivateKeyFileName,
                PrivateKeyType = this.SSHGatewayPrivateKeyType,
                PrivateKeyPassPhrase = this.SSHGatewayPrivateKeyPassPhrase,
                PrivateKeyPromptForPassPhrase = this.SSHGatewayPrivateKeyPromptForPassPhrase,
            };

            return pk;
        }
        

        /// <summary>
        /// Returns false, changing nothing, when the connection type is not one of the five
        /// terminal types or the value is null. An empty string is accepted and stored. It returns
        /// true only after Domain has been written.
        /// </summary>
        protected internal override bool SetDomain(Connection connection, ConnectionType connectionType, string parameterName, string parameterValue)
        {
            if (!IsNeedToShowAlwaysAcceptFingerprintOption(connectionType))
                return false;

            if (parameterValue == null)
                return false;

            this.Domain = parameterValue;
            return true;
        }

        /// <summary>
        /// Same gating as SetDomain. The value goes through the Password setter, so it is stored
        /// encrypted in SafePassword, and an empty string clears it.
        /// </summary>
        protected internal override bool SetPassword(Connection connection, ConnectionType connectionType, string parameterName, string parameterValue)
        {
            if (!IsNeedToShowAlwaysAcceptFingerprintOption(connectionType))
                return false;

            if (parameterValue == null)
                return false;

            this.Password = parameterValue;
            return true;
        }

        /// <summary>
        /// Only the connection-type gate applies here, since a bool value cannot be null.
        /// </summary>
        protected internal override bool SetAlwaysAskForPassword(Connection connection, ConnectionType connectionType, string parameterName, bool parameterValue)
        {
            if (!IsNeedToShowAlwaysAcceptFingerprintOption(connectionType))
                return false;

            this.AlwaysAskForPassword = parameterValue;
            return true;
        }

        /// <summary>
        /// Same gating and null rule as SetDomain; on success it writes Username and returns true.
        /// </summary>
        protected internal override bool SetUsername(Connection connection, ConnectionType connectionType, string parameterName, string parameterValue)
        {
            if (!IsNeedToShowAlwaysAcceptFingerprintOption(connectionType))
                return false;

            if (parameterValue == null)
                return false;

            this.Username = parameterValue;
            return true;
        }

        #endregion


        /// <summary>
        /// Supplies the single key for all six encrypted properties in this class. Changing it
        /// makes every stored Safe... value unreadable through the plaintext getters.
        /// </summary>
        private static string GetCipherKey()
        {
            return "215623b755d34bb3896b125cf5740dec";
        }
    }
}
