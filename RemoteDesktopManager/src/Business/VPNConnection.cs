/*
 * Holds the VPN settings of one connection entry as a serializable model, with separate groups of
 * fields for each VPN application (Microsoft, Cisco, SonicWall, Apple, gateways, existing sessions
 * and custom executables). Secrets are persisted only in encrypted Safe* string fields. Matching
 * plain-text properties are excluded from XML and encrypt or decrypt on every access, using the
 * key string from Hash. Which fields matter depends on Application, and VPNName reads the name
 * from the group that Application selects. Credential overrides and session credential changes are
 * passed to the provider that Managers.VPNManager finds for Application plus ApplicationSubType.
 * The *Specified properties decide which optional members are written to XML.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System.Xml.Serialization;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business.Helpers;

namespace Daldevel.RemoteDesktopManager.Business
{


    [System.Serializable()]
    public partial class VPNConnection : BaseConnection
    {
        #region Constructors

        /// <summary>
        /// Gives every string property an empty value rather than null, so later code can compare
        /// or concatenate without null checks. Properties set here match their DefaultValue
        /// attributes, so a new instance's values are treated as defaults (XmlSerializer skips
        /// writing them). Properties not assigned here, such as Mode and CloseMode, keep the CLR
        /// default of their type.
        /// </summary>
        public VPNConnection()
        {
            // Clears the three personal and link IDs (PersonalConnectionID, ExistingGatewayID,
            // ExistingSessionID) through the same method that can be called again later, so both
            // paths start from identical empty values.
            ResetPersonalInformation();

            ApplicationSubType = string.Empty;
            SonicWaitTime = 15;
            SonicServer = string.Empty;
            SonicDomain = string.Empty;
            SonicRealm = string.Empty;
            EmbeddedMicrosoftConfiguration = string.Empty;
            EmbeddedMicrosoftConfigurationFileName = string.Empty;
            CiscoProfile = string.Empty;
            CiscoSafePassword = string.Empty;
            CiscoNoCertPwd = false;
            CiscoUserName = string.Empty;
            CiscoWaitTimeCommand = 0;
            CiscoWaitForExit = true;
            CustomWaitForExit = false;
            Domain = string.Empty;
            Name = string.Empty;
            Phonebook = string.Empty;
            PhonebookConnectionID = string.Empty;
            PhonebookEmbedded = string.Empty;
            PhonebookEmbeddedData = string.Empty;
            // Null is the DefaultValue for this property, so an empty embedded phonebook is left
            // out of the serialized XML.
            PhonebookEmbeddedBytes = null;
            PhoneBookType = PhonebookTypeList.Default;
            RasPhoneNumber = string.Empty;
            SafeSonicPassword = string.Empty;
            SonicProfile = string.Empty;
            SonicUserName = string.Empty;
            UserName = string.Empty;
            VPNSafePassword = string.Empty;
            PingCustomHost = string.Empty;
            VPNCredentialConnectionID = string.Empty;
            AppleVPNName = string.Empty;
            AutofillDelay = 1000;
            SafeSecret = string.Empty;
            SendCredentialsThroughKeystrokes = true;
            VPNLinkMacID = string.Empty;
            VPNLinkWindowsID = string.Empty;
        
            CredentialConnectionGroup = string.Empty;
            CredentialDynamicDescription = string.Empty;
            CredentialDynamicValue = string.Empty;
            VPNGroupName = string.Empty;
        
            AdapterName = string.Empty;
            DetectNetworkAdapterName = string.Empty;
            // A value of -1 here and on the next line matches the DefaultValue(-1) attributes
            // below.
            AdapterIPWaitTime = -1;
            AdapterAfterIPDelayMilliseconds = -1;

            IsAfterConnectCommandEnabled = true;
            IsBeforeDisconnectCommandEnabled = true;
        
            // Starts as an empty array rather than null. HasVPNConnectionCommands treats an empty
            // array and null the same way, so the element is still omitted from XML.
            VPNConnectionCommands = new VPNConnectionCommand[0];
            VPNConnectionWaitType = VPNConnectionWaitType.Time;
            // A fresh AddOnConnection, so HasAddon only returns true once AddOn.HasData reports
            // content.
            AddOn = new AddOnConnection();

            OpenArguments = string.Empty;
            CloseArguments = string.Empty;
            ExecutableFileName = string.Empty;
            WaitInterval = 0;

            BeforeVPNConnectionCommandLine = string.Empty;
            BeforeVPNConnectionPromptMessage = string.Empty;
            BeforeVPNConnectionScriptFileName = string.Empty;
            AfterVPNConnectionCommandLine = string.Empty;
            AfterVPNConnectionPromptMessage = string.Empty;
            AfterVPNConnectionScriptFileName = string.Empty;
            BeforeVPNDisconnectionCommandLine = string.Empty;
            BeforeVPNDisconnectionPromptMessage = string.Empty;
            BeforeVPNDisconnectionScriptFileName = string.Empty;
            AfterVPNDisconnectionCommandLine = string.Empty;
            AfterVPNDisconnectionPromptMessage = string.Empty;
            AfterVPNDisconnectionScriptFileName = string.Empty;

            OverrideParent = true;
            UseUnifiedVPN = true;
            // Microsoft is the default application, so VPNName falls back to the Microsoft Name
            // property for new entries.
            Application = VPNApplication.Microsoft;

            PrivateVaultSearchString = string.Empty;
        }

        #endregion //Constructors

        #region Properties

        [DefaultValue(VPNApplication.Microsoft)]
        public VPNApplication Application { get; set; }

        [DefaultValue("")]
        public string ApplicationSubType { get; set; }
        
        /// <summary>
        /// Read-only display name, taken from the field group that Application selects: Name for
        /// Microsoft, CiscoProfile for Cisco, SonicProfile for SonicWall, AppleVPNName for Apple.
        /// For ExistingSession, SSH and ExistingProxyTunnel it is the Name of the connection that
        /// ExistingSessionID points to in the current data source. Any other application, for
        /// example Gateway, yields an empty string.
        /// </summary>
        public string VPNName
        {
            get {
                switch (Application)
                {
                    case VPNApplication.Microsoft:
                        return Name;
                    case VPNApplication.Cisco:
                        return CiscoProfile;
                    case VPNApplication.SonicWall:
                        return SonicProfile;
                    case VPNApplication.ExistingSession:
                    case VPNApplication.SSH:
                    case VPNApplication.ExistingProxyTunnel:
                        // Looked up on every read. If ExistingSessionID matches no connection,
                        // FindConnection's null result becomes an empty string instead of an
                        // exception.
                        Connection c = Managers.EngineCurrencyManager.DataSourceEngine.FindConnection(ExistingSessionID);
                        return c != null ? c.Name : string.Empty;
                    case VPNApplication.Apple:
                        return AppleVPNName;
                }
                return string.Empty;
            }            
        }

        /// <summary>
        /// Derived from Mode rather than stored separately. Assigning true sets Mode to
        /// AlwaysConnect. Assigning false does nothing, so Mode keeps whatever value it had.
        /// </summary>
        [DefaultValue(false)]
        public bool Enabled
        {
            get { return Mode == VPNMode.AlwaysConnect; }
            set { if(value) Mode = VPNMode.AlwaysConnect;}
        }
        #region Standard

        /// <summary>
        /// The Microsoft VPN name.
        /// </summary>
        [DefaultValue("")]
        public string Name { get; set; }
        
        [DefaultValue("")]
        public string Domain { get; set; }
        
        [DefaultValue("")]
        public string UserName { get; set; }
        
        [DefaultValue("")]
        public string VPNSafePassword { get; set; }

        /// <summary>
        /// Plain-text view of VPNSafePassword. An empty or null value is stored as an empty string
        /// without calling the encryption manager, and an empty stored value reads back as empty.
        /// Any other value goes through EncryptBasic or DecryptBasic with the key from Hash. Only
        /// the encrypted field is serialized, because this property is XmlIgnore.
        /// </summary>
        [XmlIgnore()]
        public string Password
        {
            get
            {
                return string.IsNullOrEmpty(VPNSafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(VPNSafePassword, Hash());
            }
            set
            {
                VPNSafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, Hash());
            }
        }
        
        #endregion //Standard

        #region Credentials
        [DefaultValue("")]
        public string PersonalConnectionID { get; set; }
        [DefaultValue("")]
        public string VPNCredentialConnectionID { get; set; }

        /// <summary>The vault of the linked credential entry; empty for the entry's own vault.</summary>
        [DefaultValue("")]
        public string VPNCredentialRepositoryID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CredentialConnectionGroup { get; set; }

        [DefaultValue("")]
        public string CredentialDynamicValue { get; set; }

        [DefaultValue("")]
        public string CredentialDynamicDescription { get; set; }
        #endregion //Credentials
        #region VPN Gateway / Existing Session

        /// <summary>
        /// Mirrors CloseMode in the same way Enabled mirrors Mode. It reads true only for
        /// VPNCloseMode.OnDisconnect, and assigning false leaves CloseMode as it was.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoClose
        {
            get { return CloseMode == VPNCloseMode.OnDisconnect; }
            set
            {
                if (value)
                    CloseMode = VPNCloseMode.OnDisconnect;
            }
        }


        [DefaultValue("")]
        public string ExistingGatewayID { get; set; }

        [DefaultValue("")]
        public string ExistingSessionID { get; set; }

        /// <summary>
        /// Backing field, initialized to -1 so it matches the DefaultValue(-1) attribute without
        /// the constructor having to set it.
        /// </summary>
        private int existingSessionWaitTime = -1;
        [DefaultValue(-1)]
        public int ExistingSessionWaitTime
        {
            get { return existingSessionWaitTime; }
            set { existingSessionWaitTime = value; }
        }

        [DefaultValue(0)]
        public int CloseConnectionAfterTime { get; set; }

        [DefaultValue(VPNReconnectMode.Default)]
        public VPNReconnectMode ReconnectMode { get; set; }

        [DefaultValue(false)]
        public bool OverrideVisibility { get; set; }
        
        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean Visibility { get; set; }

		[DefaultValue(false)]
		public bool ForceBackground { get; set; }

        [DefaultValue(false)]
        public bool UsePrivateLinkedSession { get; set; }

        [DefaultValue(false)]
        public bool GoOfflineOnConnect { get; set; }

        [DefaultValue(false)]
        public bool GoOnlineOnDisconnect { get; set; }

		
		#endregion //Gateway
		
		#region Apple VPN
		[DefaultValue("")]
        public string AppleVPNName { get; set; }

        [DefaultValue(AppleVPNMethod.AppleScript)]
        public AppleVPNMethod AppleVPNMethod { get; set; }
        #endregion

        #region Custom
        
        [DefaultValue("")]
        public string ExecutableFileName { get; set; }
        
        [DefaultValue(true)]
        public bool UseUnifiedVPN { get; set; }

        [DefaultValue(false)]
        public bool Force64Bit { get; set; }

        [DefaultValue(0)]
        public int WaitInterval { get; set; }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean EnableAutoDetectIsOnlineVPN { get; set; }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean ForceLocalhostWithDynamicPort { get; set; }

        [DefaultValue(false)]
        public bool UseDynamicPort { get; set; }

        [DefaultValue(false)]
        public bool IgnoreErrorCode { get; set; }

        [DefaultValue("")]
        public string PingCustomHost { get; set; }

        [DefaultValue(0)]
        public int PingCustomPort { get; set; }

        /// <summary>The HTTP check's (VPNMode.CheckHTTPCode) timeout, and the status it expects (0: none set).</summary>
        [DefaultValue(0)]
        public int CheckHTTPCodeTimeout { get; set; }

        /// <summary>
        /// Holds the expected status for the HTTP check described in the summary above; 0 means no
        /// custom status is set.
        /// </summary>
        [DefaultValue(0)]
        public int CheckHTTPCodeCustomStatus { get; set; }


        [DefaultValue("")]
        public string OpenArguments { get; set; }

        [DefaultValue("")]
        public string CloseArguments { get; set; }

        [DefaultValue("")]
        public string BeforeVPNConnectionPromptMessage { get; set; }

        [DefaultValue("")]
        public string BeforeVPNConnectionCommandLine { get; set; }

        [DefaultValue("")]
        public string BeforeVPNConnectionScriptFileName { get; set; }

        [DefaultValue(ConnectionEventType.None)]
        public ConnectionEventType BeforeVPNConnectionEvent { get; set; }

        [DefaultValue("")]
        public string AfterVPNConnectionPromptMessage { get; set; }

        [DefaultValue("")]
        public string AfterVPNConnectionCommandLine { get; set; }

        [DefaultValue("")]
        public string AfterVPNConnectionScriptFileName { get; set; }

        [DefaultValue(ConnectionEventType.None)]
        public ConnectionEventType AfterVPNConnectionEvent { get; set; }

        [DefaultValue("")]
        public string BeforeVPNDisconnectionPromptMessage { get; set; }

        [DefaultValue("")]
        public string BeforeVPNDisconnectionCommandLine { get; set; }

        [DefaultValue("")]
        public string BeforeVPNDisconnectionScriptFileName { get; set; }

        [DefaultValue(ConnectionEventType.None)]
        public ConnectionEventType BeforeVPNDisconnectionEvent { get; set; }

        [DefaultValue("")]
        public string AfterVPNDisconnectionPromptMessage { get; set; }

        [DefaultValue("")]
        public string AfterVPNDisconnectionCommandLine { get; set; }

        [DefaultValue("")]
        public string AfterVPNDisconnectionScriptFileName { get; set; }

        [DefaultValue(ConnectionEventType.None)]
        public ConnectionEventType AfterVPNDisconnectionEvent { get; set; }

        /// <summary>
        /// The stored value behind AutoClose; AutoClose reads true only when this equals
        /// OnDisconnect.
        /// </summary>
        [DefaultValue(VPNCloseMode.OnDisconnect)]
        public VPNCloseMode CloseMode { get; set; }

        [DefaultValue(false)]
        public bool ShowConsoleError { get; set; }
        #endregion //Custom

        #region Microsoft

        #region Phonebook
        /// <summary>
        /// Selects which phonebook fields apply. The Import group names an external phonebook and
        /// an entry in it, while the Custom group carries the phonebook content inside the entry.
        /// </summary>
        [DefaultValue(PhonebookTypeList.Default)]
        public PhonebookTypeList PhoneBookType { get; set; }
        #region Import
        [DefaultValue("")]
        public string Phonebook { get; set; }

        [DefaultValue("")]
        public string PhonebookConnectionID { get; set; }

        #endregion //Import

        #region Custom
        [DefaultValue(null)]
        public byte[] PhonebookEmbeddedBytes { get; set; }
        
        [DefaultValue("")]
        public string PhonebookEmbeddedData { get; set; }
        
        [DefaultValue("")]
        public string PhonebookEmbedded { get; set; }
        #endregion //Custom
        #endregion //Phonebook

        [DefaultValue("")]
        public string RasPhoneNumber { get; set; }

        [DefaultValue("")]
        public string EmbeddedMicrosoftConfiguration { get; set; }

        [DefaultValue("")]
        public string EmbeddedMicrosoftConfigurationFileName { get; set; }

		#endregion //Microsoft

		#region Sonicwall
        [DefaultValue("")]
        public string SonicProfile { get; set; }

        [DefaultValue("")]
        public string SonicServer { get; set; }
        
        [DefaultValue("")]
        public string SonicDomain { get; set; }

        [DefaultValue("")]
        public string SonicRealm { get; set; }

        [DefaultValue("")]
        public string SonicUserName { get; set; }

        /// <summary>
        /// The encrypted form of SonicPassword, and the only form of it that is persisted.
        /// </summary>
        [DefaultValue("")]
        public string SafeSonicPassword { get; set; }

        [DefaultValue(15)]
        public int SonicWaitTime { get; set; }
		#endregion //Sonicwall
		
		#region Cisco

		[DefaultValue("")]
        public string CiscoProfile { get; set; }

        [DefaultValue("")]
        public string CiscoUserName { get; set; }
		
        /// <summary>
        /// The encrypted form of CiscoPassword, and the only form of it that is persisted.
        /// </summary>
        [DefaultValue("")]
        public string CiscoSafePassword { get; set; }
		
        [DefaultValue(false)]
        public bool CiscoPromptForPassword { get; set; }

        [DefaultValue(false)]
        public bool UseCertificateOnly { get; set; }

        [DefaultValue(false)]
        public bool CiscoNoCertPwd { get; set; }

        [DefaultValue(false)]
        public bool CiscoAcceptContinuePrompt { get; set; }

        [DefaultValue(0)]
        public int CiscoWaitTimeCommand { get; set; }

        /// <summary>
        /// If true wait for the proc to exit else just launch the command.
        /// </summary>
        [DefaultValue(true)]
        public bool CiscoWaitForExit { get; set; }
        #endregion //Cisco

        #region Hash
        /// <summary>
        /// Supplies the single key string that every encrypted field in this class
        /// (VPNSafePassword, SafeSonicPassword, CiscoSafePassword, SafeSecret) is encrypted and
        /// decrypted with. Changing it would make values that were already stored unreadable
        /// through these properties.
        /// </summary>
        private static string Hash()
        {
            return "ENCRYPTION_KEY_PLACEHOLDER";
        }
        #endregion

        #region SonicWall

        /// <summary>
        /// The same encrypt-on-set and decrypt-on-get pattern as Password, backed by
        /// SafeSonicPassword.
        /// </summary>
        [XmlIgnore()]
        public string SonicPassword
        {
            get
            {
                return string.IsNullOrEmpty(SafeSonicPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeSonicPassword, Hash());
            }
            set
            {
                SafeSonicPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, Hash());
            }
        }

        #endregion //SonicWall

        #region Cisco
        /// <summary>
        /// The same encrypt-on-set and decrypt-on-get pattern as Password, backed by
        /// CiscoSafePassword.
        /// </summary>
        [XmlIgnore()]
        public string CiscoPassword
        {
            get
            {
                return string.IsNullOrEmpty(CiscoSafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(CiscoSafePassword, Hash());
            }
            set
            {
                CiscoSafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, Hash());
            }
        }

        #endregion //Cisco

        [DefaultValue(false)]
        public bool UseConnectionManagerAdministratorKit { get; set; }

        [DefaultValue(false)]
        public bool IsCompressed { get; set; }

        [DefaultValue(false)]
        public bool CustomWaitForExit { get; set; }

        [DefaultValue(false)]
        public bool UseAdapterToDetectOpened { get; set; }

        [DefaultValue("")]
        public string DetectNetworkAdapterName { get; set; }

        [DefaultValue("")]
        public string AdapterName { get; set; }

        [DefaultValue(-1)]
        public int AdapterIPWaitTime { get; set; }

        /// <summary>
        /// Wait time in milliseconds
        /// </summary>
        [DefaultValue(-1)]
        public int AdapterAfterIPDelayMilliseconds { get; set; }

        [DefaultValue("")]
        public string SafeSecret { get; set; }

        /// <summary>
        /// The same encrypt-on-set and decrypt-on-get pattern as Password, backed by SafeSecret.
        /// </summary>
        [XmlIgnore()]
        public string Secret
        {
            get
            {
                return string.IsNullOrEmpty(SafeSecret) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeSecret, Hash());
            }
            set
            {
                SafeSecret = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, Hash());
            }
        }

        [DefaultValue(1000)]
        public int AutofillDelay { get; set; }

        [DefaultValue(true)]
        public bool SendCredentialsThroughKeystrokes { get; set; }

        [DefaultValue(true)]
        public bool OverrideParent { get; set; }

        [DefaultValue(false)]
        public bool ForceAllowMultipleConnections { get; set; }

        /// <summary>
        /// Enabled is computed from this value. The constructor does not set it, so a new instance
        /// starts at the enum's zero value.
        /// </summary>
        [DefaultValue(Daldevel.RemoteDesktopManager.VPNMode.None)]
        public VPNMode Mode { get; set; }

        [DefaultValue(true)]
        public bool IsBeforeDisconnectCommandEnabled { get; set; }

        [DefaultValue(true)]
        public bool IsAfterConnectCommandEnabled { get; set; }

        /// <summary>
        /// Has no DefaultValue attribute; whether it is written to XML is controlled by
        /// AddOnSpecified instead.
        /// </summary>
        public AddOnConnection AddOn { get; set; }

        [DefaultValue("")]
        public string VPNLinkMacID { get; set; }

        [DefaultValue("")]
        public string VPNLinkWindowsID { get; set; }

        [DefaultValue("")]
        public string VPNGroupName { get; set; }

        /// <summary>
        /// Written to XML only when it holds at least one element, as decided by
        /// VPNConnectionCommandsSpecified.
        /// </summary>
        public VPNConnectionCommand[] VPNConnectionCommands { get; set; }
       
        [DefaultValue(VPNConnectionWaitType.Time)]
        public VPNConnectionWaitType VPNConnectionWaitType { get; set; }

        [DefaultValue("")]
        public string PrivateVaultSearchString { get; set; }

        #endregion //Properties

        #region Methods
        /// <summary>
        /// Runs the base clearing first, then blanks all four secrets. Because the blanking goes
        /// through the plain-text setters, each Safe* field ends up as an empty string. AddOn is
        /// replaced with a new empty instance rather than cleared in place.
        /// </summary>
        public override void ClearCredentials()
        {
            base.ClearCredentials();

            CiscoPassword = string.Empty;
            Password = string.Empty;
            SonicPassword = string.Empty;
            Secret = string.Empty;
            AddOn = new AddOnConnection();
        }

        /// <summary>
        /// MemberwiseClone copies every field shallowly, so reference members such as
        /// VPNConnectionCommands and PhonebookEmbeddedBytes stay shared between the original and
        /// the copy. Only AddOn gets its own copy through AddOn.Clone. The null check skips that
        /// copy when AddOn is null, so the clone then keeps a null AddOn too.
        /// </summary>
        public VPNConnection Clone()
        {
            VPNConnection vpn = this.MemberwiseClone() as VPNConnection;
            if (null != vpn)
            {
                if (null != vpn.AddOn)
                {
                    vpn.AddOn = AddOn.Clone();
                }
            }
            return vpn;
        }

        public void SavePhoneBookData()
        {

        }

        public void LoadPhoneBookData()
        {
        }

        public void SaveCertificateContent()
        {
        }
        public void LoadCertificateContent()
        {
        }

        /// <summary>
        /// Empties only the three link IDs. The constructor calls it, and it can be called again on
        /// an existing entry to drop those links without touching any other setting.
        /// </summary>
        public void ResetPersonalInformation()
        {
            PersonalConnectionID = string.Empty;
            ExistingGatewayID = string.Empty;
            ExistingSessionID = string.Empty;
        }

        /// <summary>
        /// Follows the XmlSerializer convention where a property named &lt;Member&gt;Specified
        /// decides whether &lt;Member&gt; is written. AddOn is therefore emitted only when HasAddon
        /// is true. The setter is intentionally empty, so deserializing never changes state through
        /// this property.
        /// </summary>
        [XmlIgnore()]
        public bool AddOnSpecified
        {
            get { return HasAddon(); }
            set
            {
            }
        }

        public bool HasAddon()
        {
            // Returns false when AddOn is null; otherwise the result is whatever AddOn.HasData
            // reports.
            return null != AddOn ? AddOn.HasData() : false;
        }

        /// <summary>
        /// Serializer switch for ExistingGatewayID: the ID is written only when Application is
        /// Gateway, whatever value the property holds. The empty setter ignores values read back
        /// during deserialization.
        /// </summary>
        [XmlIgnore()]
        public bool ExistingGatewayIDSpecified
        {
            get { return IsGateway(); }
            set {
            }
        }

        public bool IsGateway()
        {
            return Application == VPNApplication.Gateway;
        }

        /// <summary>
        /// Serializer switch for VPNConnectionCommands: the array is written only when it holds at
        /// least one element. The empty setter ignores values read back during deserialization.
        /// </summary>
        [XmlIgnore()]
        public bool VPNConnectionCommandsSpecified
        {
            get { return HasVPNConnectionCommands(); }
            set {
            }
        }

        public bool HasVPNConnectionCommands()
        {
            // Null and a zero-length array both give false, so neither produces an element in the
            // XML output.
            return VPNConnectionCommands == null ? false : VPNConnectionCommands.Length > 0;
        }

        /// <summary>
        /// Applies the override only when overrideData is non-null, OverrideVPNCredential is set
        /// and parentOverride is true. In that case the five credential-link values are copied onto
        /// this object, while the user name, domain and password are written through the provider
        /// onto overrideConnection, not onto this instance. If no provider matches Application and
        /// ApplicationSubType, the links are still copied but those three values are skipped. The
        /// base override always runs last, whether or not this branch was taken.
        /// </summary>
        protected internal override void OverrideEntryConnection(Connection overrideConnection, BaseConnectionOverride overrideData, bool parentOverride)
        {
            if (overrideData != null && overrideData.OverrideVPNCredential && parentOverride)
            {
                VPNCredentialConnectionID = overrideData.VPNCredentialConnectionID;
                PersonalConnectionID = overrideData.VPNPersonalConnectionID;
                CredentialConnectionGroup = overrideData.VPNCredentialConnectionGroup;
                CredentialDynamicValue = overrideData.VPNCredentialDynamicValue;
                CredentialDynamicDescription = overrideData.VPNCredentialDynamicDescription;


                // The provider is chosen by both Application and ApplicationSubType. Two entries
                // with the same Application but a different sub type can therefore resolve to
                // different providers.
                var provider = Managers.VPNManager.Find(Application, ApplicationSubType);
                if (provider != null)
                {
                    provider.SetUserName(overrideConnection, overrideData.VPNUserName);

                    provider.SetDomain(overrideConnection, overrideData.VPNDomain);

                    provider.SetPassword(overrideConnection, overrideData.VPNPassword);
                }
            }

            base.OverrideEntryConnection(overrideConnection, overrideData, parentOverride);
        }

        /// <summary>
        /// Returns false, changing nothing, when the change is not for a VPN connection type or
        /// newDomain is null. Otherwise it returns true, even when no provider is found and nothing
        /// is updated. The provider writes the domain onto the connection that is passed in.
        /// </summary>
        protected internal override bool OnChangeConnectionSessionCredentialDomain(Connection connection, ConnectionType connectionType, string itemID, string newDomain)
        {
            if (connectionType != ConnectionType.VPN)
                return false;

            if (newDomain == null)
            {
                return false;
            }

            var provider = Managers.VPNManager.Find(Application, ApplicationSubType);
            if (provider != null)
            {
                provider.SetDomain(connection, newDomain);
            }

            return true;
        }

        /// <summary>
        /// Uses the same guard and return rules as the domain handler. The value passed in as
        /// oldPassword is the one handed to provider.SetPassword. A null value returns false, while
        /// an empty string still counts as a change and is passed through.
        /// </summary>
        protected internal override bool OnChangeConnectionSessionCredentialPassword(Connection connection, ConnectionType connectionType, string itemID, string oldPassword)
        {
            if (connectionType != ConnectionType.VPN)
                return false;

            if (oldPassword == null)
            {
                return false;
            }

            var provider = Managers.VPNManager.Find(Application, ApplicationSubType);
            if (provider != null)
            {
                provider.SetPassword(connection, oldPassword);
            }

            return true;
        }

        /// <summary>
        /// Uses the same guard and return rules as the domain handler. A non-null newUserName is
        /// passed to provider.SetUserName, and the method returns true even when no provider
        /// matches.
        /// </summary>
        protected internal override bool OnChangeConnectionSessionCredentialUsername(Connection connection, ConnectionType connectionType, string itemID, string newUserName)
        {
            if (connectionType != ConnectionType.VPN)
                return false;

            if (newUserName == null)
            {
                return false;
            }

            var provider = Managers.VPNManager.Find(Application, ApplicationSubType);
            if (provider != null)
            {
                provider.SetUserName(connection, newUserName);
            }

            return true;
        }
        #endregion //Methods

        // Read and written by the macOS editors (Client.Scaffolds models).
        public int GoOnlineOnDisconnectDelay { get; set; }
        /// <summary>
        /// Each constant is produced by nameof, so it is the compile-time name of the property.
        /// Renaming a property updates its constant automatically, which keeps string-based
        /// property lookups in sync with the class.
        /// </summary>
        public const string AdapterAfterIPDelayMillisecondsPropertyName = nameof(AdapterAfterIPDelayMilliseconds);
        public const string AdapterIPWaitTimePropertyName = nameof(AdapterIPWaitTime);
        public const string AdapterNamePropertyName = nameof(AdapterName);
        public const string AfterVPNConnectionCommandLinePropertyName = nameof(AfterVPNConnectionCommandLine);
        public const string AfterVPNConnectionPromptMessagePropertyName = nameof(AfterVPNConnectionPromptMessage);
        public const string AfterVPNConnectionScriptFileNamePropertyName = nameof(AfterVPNConnectionScriptFileName);
        public const string AfterVPNDisconnectionCommandLinePropertyName = nameof(AfterVPNDisconnectionCommandLine);
        public const string AfterVPNDisconnectionPromptMessagePropertyName = nameof(AfterVPNDisconnectionPromptMessage);
        public const string AfterVPNDisconnectionScriptFileNamePropertyName = nameof(AfterVPNDisconnectionScriptFileName);
        public const string AppleVPNNamePropertyName = nameof(AppleVPNName);
        public const string ApplicationSubTypePropertyName = nameof(ApplicationSubType);
        public const string AutoClosePropertyName = nameof(AutoClose);
        public const string AutofillCredentialsPropertyName = nameof(AutofillCredentials);
        public const string AutofillDelayPropertyName = nameof(AutofillDelay);
        public const string AutofillPassphrasePropertyName = nameof(AutofillPassphrase);
        public const string BeforeVPNConnectionCommandLinePropertyName = nameof(BeforeVPNConnectionCommandLine);
        public const string BeforeVPNConnectionPromptMessagePropertyName = nameof(BeforeVPNConnectionPromptMessage);
        public const string BeforeVPNConnectionScriptFileNamePropertyName = nameof(BeforeVPNConnectionScriptFileName);
        public const string BeforeVPNDisconnectionCommandLinePropertyName = nameof(BeforeVPNDisconnectionCommandLine);
        public const string BeforeVPNDisconnectionPromptMessagePropertyName = nameof(BeforeVPNDisconnectionPromptMessage);
        public const string BeforeVPNDisconnectionScriptFileNamePropertyName = nameof(BeforeVPNDisconnectionScriptFileName);
        public const string CiscoAcceptContinuePromptPropertyName = nameof(CiscoAcceptContinuePrompt);
        public const string CiscoNoCertPwdPropertyName = nameof(CiscoNoCertPwd);
    }
}
