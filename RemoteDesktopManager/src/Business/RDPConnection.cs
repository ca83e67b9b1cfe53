/*
 * Holds the full set of Remote Desktop connection settings as a serializable object layered on
 * BaseConnection. Each value the constructor assigns equals the property's DefaultValue attribute,
 * and XmlSerializer uses those attributes to leave unchanged values out of the XML. Passwords are
 * stored only as encrypted strings (SafePassword, GatewaySafePassword). The Password and
 * GatewayPassword wrappers encrypt on set and decrypt on get with one fixed key, and they are
 * excluded from XML. The overridden base hooks clear credentials, copy settings from a connection
 * override, and route legacy gateway form data into gateway fields, deferring to BaseConnection
 * for everything else.
 */
using System;
using System.ComponentModel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public partial class RDPConnection : BaseConnection
    {
        /// <summary>
        /// Parallel lookup tables with 23 entries each: an index i pairs HorzRes[i] with
        /// VertRes[i]. For example, index 2 gives 640 by 480 and index 19 gives 3840 by 2400. The
        /// first two and last three entries are zero in both arrays.
        /// </summary>
        public readonly static int[] VertRes = { 0, 0, 480, 600, 768, 864, 800, 1024, 900, 1050, 1024, 1200, 1280, 1050, 1200, 1200, 1536, 2048, 2400, 2400, 0, 0, 0 };
        public readonly static int[] HorzRes = { 0, 0, 640, 800, 1024, 1152, 1280, 1280, 1440, 1400, 1600, 1600, 1600, 1680, 1900, 1920, 2048, 2560, 3200, 3840, 0, 0, 0 };

        /// <summary>
        /// DefaultValue attributes assign nothing, so this constructor is what gives a new object
        /// those values. If a value set here drifts from its attribute, a property equal to the
        /// attribute is omitted on save and comes back on load as the constructor's value.
        /// Properties not set here or by an initializer start at their type's zero value: false, 0,
        /// or null for strings and arrays.
        /// </summary>
        public RDPConnection()
            : base()
        {
            BarPinned = true;
            GatewayUsageMethod = RDPGatewayUsageMethod.ProxyModeDetect;
            GatewayCredentialsSource = RDPGatewayCredentialsSource.AskMeLater;
            GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.Default;
            VideoPlaybackMode = RDPVideoPlaybackMode.Disabled;
            AudioQualityMode = RDPAudioQualityMode.Dynamic;
            Compression = true;
            CompressionLevel = CompressionLevel.Default;

            // Empty strings equal the DefaultValue("") attributes, so a freshly built connection
            // writes none of these string elements.
            GatewayHostname = string.Empty;
            GatewaySafePassword = string.Empty;
            GatewayDomain = string.Empty;
            GatewayUserName = string.Empty;

            GatewayCredentialConnectionGroup = string.Empty;
            GatewayCredentialDynamicValue = string.Empty;
            GatewayCredentialDynamicDescription = string.Empty;

            GatewayAccessToken = string.Empty;

            Domain = string.Empty;
            UserName = string.Empty;
            SafePassword = string.Empty;
            Winposstr = string.Empty;

            RemoteApplicationProgram = string.Empty;
            RemoteApplicationCmdLine = string.Empty;

            GatewayCredentialConnectionID = string.Empty;
            GatewayCredentialInheritedMode = CredentialInheritedMode.Default;

            GatewayPersonalConnectionID = string.Empty;
            GatewayPrivateVaultSearchString = string.Empty;

            HyperVInstanceID = string.Empty;

            AzureInstanceID = 0;
            AzureRoleName = string.Empty;

            RDPType = RDPType.Normal;
            Version = RDPVersion.Default;
            ScreenSizingMode = RDPScreenSizingMode.Default;

            LoadBalanceInfo = string.Empty;

            AlternateFullAddress = string.Empty;

            WorkspaceId = string.Empty;

            KeyboardLayoutStr = string.Empty;
            KeyboardLayoutText = string.Empty;

            MinInputSendInterval = 100;

            BandWidthAutoDetect = true;
            EnableCredSSPSupport = DefaultBoolean.Default;

            RDPLogOffWhenDisconnecting = DefaultBoolean.Default;

            AccomodateWindowChromeMac = true;
            WindowsKeyPassthroughMac = true;
            WindowsKeyCutPasteMac = true;
            EngineMac = RDPEngineMac.Default;
            RenderingEngineMac = RenderingEngine.Default;
            FreeRDPCodecLevel = FreeRDPCodecLevel.Default;
            FreeRDPGatewayTransport = FreeRDPGatewayTransport.Default;

            AfterLoginProgram = string.Empty;
            AfterLoginDelay = 500;

            PreResolveHostname = DefaultBoolean.Default;

            ShadowSessionID = -1;

            AutoReconnectionAttempts = 5;

            FrameBufferRedirection = true;

            TlsSecurity = true;

            AlternateKeyMask = RDPKeyMask.Alternate;
            CommandKeyMask = RDPKeyMask.Windows;
            ControlKeyMask = RDPKeyMask.Control;
            ShiftKeyMask = RDPKeyMask.Shift;

            DesktopScalingLevel = 100;
            DeviceScalingLevel = 100;
        }

        [DefaultValue(true)]
        public bool AccomodateWindowChromeMac { get; set; }

        [DefaultValue(500)]
        public int AfterLoginDelay { get; set; }

        [DefaultValue("")]
        public string AfterLoginProgram { get; set; }

        [DefaultValue(false)]
        public bool AllowBackgroundInput { get; set; }

        [DefaultValue("")]
        public string AlternateFullAddress { get; set; }

        [DefaultValue(RDPKeyMask.Alternate)]
        public RDPKeyMask AlternateKeyMask { get; set; }

        [DefaultValue(false)]
        public bool AlwaysSendVirtualKeyCodes { get; set; }

        [DefaultValue(RDPApplicationExternal.Default)]
        public RDPApplicationExternal ApplicationExternalExternal { get; set; }

        [DefaultValue(false)]
        public bool AudioCaptureRedirectionMode { get; set; }

        [DefaultValue(RDPAudioQualityMode.Dynamic)]
        public RDPAudioQualityMode AudioQualityMode { get; set; }

        [DefaultValue(5)]
        public int AutoReconnectionAttempts { get; set; }

        [DefaultValue(0)]
        public int AzureInstanceID { get; set; }

        [DefaultValue("")]
        public string AzureRoleName { get; set; }

        [DefaultValue(true)]
        public bool BandWidthAutoDetect { get; set; }

        [DefaultValue(true)]
        public bool BarPinned { get; set; }

        [DefaultValue(false)]
        public bool Centered { get; set; }

        [DefaultValue(RDPClientSpec.Default)]
        public RDPClientSpec ClientSpec { get; set; }

        [DefaultValue(RDPKeyMask.Windows)]
        public RDPKeyMask CommandKeyMask { get; set; }

        [DefaultValue(true)]
        public bool Compression { get; set; }

        [DefaultValue(CompressionLevel.Default)]
        public CompressionLevel CompressionLevel { get; set; }

        [DefaultValue(RDPNetworkConnectionType.Default)]
        public RDPNetworkConnectionType ConnectionType { get; set; }

        [DefaultValue(RDPKeyMask.Control)]
        public RDPKeyMask ControlKeyMask { get; set; }

        [DefaultValue(0)]
        public int CustomHeight { get; set; }

        [DefaultValue(0)]
        public int CustomWidth { get; set; }

        [DefaultValue(100)]
        public int DesktopScalingLevel { get; set; }

        [DefaultValue(100)]
        public int DeviceScalingLevel { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean EnableCredSSPSupport { get; set; }

        [DefaultValue(false)]
        public bool EnableSuperPan { get; set; }

        [DefaultValue(RDPEngineMac.Default)]
        public RDPEngineMac EngineMac { get; set; }

        [DefaultValue(true)]
        public bool FrameBufferRedirection { get; set; }

        [DefaultValue(FreeRDPCodecLevel.Default)]
        public FreeRDPCodecLevel FreeRDPCodecLevel { get; set; }

        [DefaultValue(FreeRDPGatewayTransport.Default)]
        public FreeRDPGatewayTransport FreeRDPGatewayTransport { get; set; }

        [DefaultValue("")]
        public string GatewayAccessToken { get; set; }

        [DefaultValue("")]
        public string GatewayCredentialConnectionGroup { get; set; }

        [DefaultValue("")]
        public string GatewayCredentialConnectionID { get; set; }

        [DefaultValue("")]
        public string GatewayCredentialDynamicDescription { get; set; }

        [DefaultValue("")]
        public string GatewayCredentialDynamicValue { get; set; }

        [DefaultValue(CredentialInheritedMode.Default)]
        public CredentialInheritedMode GatewayCredentialInheritedMode { get; set; }

        [DefaultValue(RDPGatewayCredentialsSource.AskMeLater)]
        public RDPGatewayCredentialsSource GatewayCredentialsSource { get; set; }

        [DefaultValue("")]
        public string GatewayDomain { get; set; }

        [DefaultValue("")]
        public string GatewayHostname { get; set; }

        /// <summary>
        /// Excluded from XML so only the encrypted GatewaySafePassword is persisted; this property
        /// is just a decrypting view over it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string GatewayPassword
        {
            get
            {
                // An empty stored value short-circuits to an empty string, so DecryptBasic is
                // never called on null or "".
                if (string.IsNullOrEmpty(GatewaySafePassword))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(GatewaySafePassword, GetEncryptionKey());
            }
            set
            {
                // Null or empty input is stored as "" instead of being encrypted, which keeps the
                // getter's empty check valid: setting "" and reading back gives "".
                if (string.IsNullOrEmpty(value))
                    GatewaySafePassword = string.Empty;
                else
                    GatewaySafePassword = Managers.EncryptionManager.EncryptBasic(value, GetEncryptionKey());
            }
        }

        [DefaultValue("")]
        public string GatewayPersonalConnectionID { get; set; }

        [DefaultValue("")]
        public string GatewayPrivateVaultSearchString { get; set; }

        [DefaultValue(RDPGatewayProfileUsageMethod.Default)]
        public RDPGatewayProfileUsageMethod GatewayProfileUsageMethod { get; set; }

        /// <summary>
        /// GatewayPassword passes whatever is stored here to DecryptBasic, so only values produced
        /// by EncryptBasic with this class's key belong here.
        /// </summary>
        [DefaultValue("")]
        public string GatewaySafePassword { get; set; }

        [DefaultValue(RDPGatewayUsageMethod.ProxyModeDetect)]
        public RDPGatewayUsageMethod GatewayUsageMethod { get; set; }

        [DefaultValue("")]
        public string GatewayUserName { get; set; }

        /// <summary>
        /// Read-only and derived from GatewayUserName and GatewayDomain; with no setter,
        /// XmlSerializer does not write it.
        /// </summary>
        public string GatewayUserNameFull
        {
            get
            {
                // A null or empty name is returned as is, so null stays null and the domain is
                // never added on its own.
                if (string.IsNullOrEmpty(GatewayUserName))
                    return GatewayUserName;

                string result = GatewayUserName;

                // Only a backslash counts as an existing domain part. "OTHER\jdoe" is returned
                // unchanged and GatewayDomain is ignored. "jdoe" with domain "CORP" becomes
                // StringUtils.EnsureTraillingSlash("CORP") + "jdoe".
                if (!result.Contains("\\"))
                {
                    if (!string.IsNullOrEmpty(GatewayDomain))
                        result = StringUtils.EnsureTraillingSlash(GatewayDomain) + result;
                }

                // Trimming happens after joining, so it removes leading spaces of the domain and
                // trailing spaces of the name.
                return result.Trim();
            }
        }

        [DefaultValue("")]
        public string HyperVInstanceID { get; set; }

        [DefaultValue(false)]
        public bool InvertHungarianCharactersMac { get; set; }

        [DefaultValue(false)]
        public bool IsShadowSession { get; set; }

        [DefaultValue(0)]
        public int KeepAliveInterval { get; set; }

        [DefaultValue("")]
        public string KeyboardLayoutStr { get; set; }

        [DefaultValue("")]
        public string KeyboardLayoutText { get; set; }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean LoadAddOnsMode { get; set; }

        [DefaultValue("")]
        public string LoadBalanceInfo { get; set; }

        [DefaultValue(100)]
        public int MinInputSendInterval { get; set; }

        [DefaultValue(0)]
        public int MinutesToIdleTimeout { get; set; }

        [DefaultValue(false)]
        public bool MultiMonitors { get; set; }

        [DefaultValue(false)]
        public bool NetworkAutoDetect { get; set; }

        [DefaultValue(false)]
        public bool NetworkLevelAuthentication { get; set; }

        /// <summary>
        /// Same scheme as GatewayPassword, over SafePassword and with the same key.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(SafePassword, GetEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    SafePassword = string.Empty;
                else
                    SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetEncryptionKey());
            }
        }

        [DefaultValue(false)]
        public bool PingForGateway { get; set; }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean PreResolveHostname { get; set; }

        [DefaultValue(false)]
        public bool PromptCredentialOnce { get; set; }

        [DefaultValue(false)]
        public bool PromptForCredsOnClient { get; set; }

        [DefaultValue(false)]
        public bool PublicMode { get; set; }

        [DefaultValue(RDPLogOffMethod.Default)]
        public RDPLogOffMethod RDPLogOffMethod { get; set; }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean RDPLogOffWhenDisconnecting { get; set; }

        /// <summary>Whether the session is drawn at the display's full (Retina) resolution; Default follows the option.</summary>
        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean OptimizeForRetinaDisplays { get; set; }

        [DefaultValue(RDPType.Normal)]
        public RDPType RDPType { get; set; }

        [DefaultValue(false)]
        public bool RedirectDirectX { get; set; }

        [DefaultValue(false)]
        public bool RedirectDrivesMac { get; set; }

        /// <summary>
        /// These arrays carry no DefaultValue and the constructor does not set them, so they start
        /// as null. CloneRDP shares them between original and copy.
        /// </summary>
        public string[] RedirectedDrives { get; set; }
        public string[] RedirectedDrivesAndroid { get; set; }
        public string[] RedirectedDrivesIOS { get; set; }
        public string[] RedirectedDrivesMac { get; set; }

        [DefaultValue(false)]
        public bool RedirectHomeMac { get; set; }

        [DefaultValue(false)]
        public bool RedirectRootMac { get; set; }

        [DefaultValue(false)]
        public bool RemoteApp { get; set; }

        [DefaultValue("")]
        public string RemoteApplicationCmdLine { get; set; }

        [DefaultValue("")]
        public string RemoteApplicationProgram { get; set; }

        [DefaultValue(RenderingEngine.Default)]
        public RenderingEngine RenderingEngineMac { get; set; }

        [DefaultValue(false)]
        public bool RestrictedAdminMode { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue(RDPScreenSizingMode.Default)]
        public RDPScreenSizingMode ScreenSizingMode { get; set; }

        [DefaultValue(false)]
        public bool SendInputAsUnicode { get; set; }

        [DefaultValue(false)]
        public bool SendNumLockAfterConnect { get; set; }

        [DefaultValue(false)]
        public bool ShadowSessionControl { get; set; }

        [DefaultValue(-1)]
        public int ShadowSessionID { get; set; }

        [DefaultValue(RDPKeyMask.Shift)]
        public RDPKeyMask ShiftKeyMask { get; set; }

        /// <summary>
        /// Derived from ScreenSizingMode: true only when it is FitToWindow, false for every other
        /// mode.
        /// </summary>
        [DefaultValue(true)]
        public bool SmartSizingStreched
        {
            get { return (ScreenSizingMode == RDPScreenSizingMode.FitToWindow); }
            // The empty setter makes the property read/write for serializers but discards any
            // assigned value, leaving ScreenSizingMode as the only source.
            set { }
        }

        [DefaultValue(true)]
        public bool TlsSecurity { get; set; }

        [DefaultValue(false)]
        public bool UseEnhancedSessionMode { get; set; }

        [DefaultValue(false)]
        public bool UseRedirectionServerName { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// Same joining rules as GatewayUserNameFull, applied to UserName and Domain.
        /// </summary>
        public string UserNameFull
        {
            get
            {
                if (string.IsNullOrEmpty(UserName))
                    return UserName;

                string result = UserName;

                if (!result.Contains("\\"))
                {
                    if (!string.IsNullOrEmpty(Domain))
                        result = StringUtils.EnsureTraillingSlash(Domain) + result;
                }

                return result.Trim();
            }
        }

        [DefaultValue(false)]
        public bool UseWinposstr { get; set; }

        [DefaultValue(RDPVersion.Default)]
        public RDPVersion Version { get; set; }

        [DefaultValue(RDPVideoPlaybackMode.Disabled)]
        public RDPVideoPlaybackMode VideoPlaybackMode { get; set; }

        [DefaultValue(true)]
        public bool WindowsKeyCutPasteMac { get; set; }

        [DefaultValue(true)]
        public bool WindowsKeyPassthroughMac { get; set; }

        [DefaultValue("")]
        public string Winposstr { get; set; }

        [DefaultValue("")]
        public string WorkspaceId { get; set; }

        /// <summary>The session's zoom, in percent (100: none); the GTK session menu offers smart sizing only at 100.</summary>
        [DefaultValue(100)]
        public int ZoomLevel { get; set; } = 100;

        /// <summary>
        /// After the base reset, clears the gateway credential identity. Assigning "" through
        /// GatewayPassword empties GatewaySafePassword. GatewayPersonalConnectionID, the group and
        /// dynamic fields, and GatewayAccessToken are not touched here.
        /// </summary>
        public override void InitCredentialsConnection()
        {
            base.InitCredentialsConnection();
            GatewayCredentialConnectionID = string.Empty;
            GatewayDomain = string.Empty;
            GatewayUserName = string.Empty;
            GatewayPassword = string.Empty;
            GatewayPrivateVaultSearchString = string.Empty;
        }

        /// <summary>
        /// The base reset runs first; assigning "" through Password then empties SafePassword.
        /// </summary>
        public override void InitCredentialsPasswordConnection()
        {
            base.InitCredentialsPasswordConnection();
            this.Password = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the RedirectedDrives arrays are shared with the
        /// original, while reassigning a string on either object leaves the other alone. The
        /// as-cast cannot yield null because the clone has the same runtime type.
        /// </summary>
        public RDPConnection CloneRDP()
        {
            RDPConnection conn = this.MemberwiseClone() as RDPConnection;
            return conn;
        }

        /// <summary>
        /// Always false, so SmartSizingStrechedSpecified is false and XmlSerializer never writes
        /// SmartSizingStreched.
        /// </summary>
        public bool IsSmartSizingStrechedSpecified()
        {
            return false;
        }

        /// <summary>
        /// Copies the enabled parts of the override into this connection, then always hands the
        /// same arguments to the base implementation.
        /// </summary>
        protected internal override void ApplyConnectionOverrideSettings(Connection connection, BaseConnectionOverride connectionOverride, bool useGatewayAsCredentials)
        {
            // With a null override nothing here changes, but the base is still called with null.
            if (connectionOverride != null)
            {
                // The password is replaced only when the override enables credentials and the
                // caller passes useGatewayAsCredentials. Going through Password re-encrypts it,
                // and an empty override password clears SafePassword.
                if (connectionOverride.OverrideCredential && useGatewayAsCredentials)
                {
                    this.Password = connectionOverride.Password;
                }

                // Both dimensions are copied as given, zeros included.
                if (connectionOverride.OverrideScreenSize)
                {
                    CustomHeight = connectionOverride.CustomHeight;
                    CustomWidth = connectionOverride.CustomWidth;
                }

                // The gateway identity and credentials are copied as one set, empty values
                // included, so an override can blank them. GatewayHostname, GatewayAccessToken and
                // the usage methods are not overridden.
                if (connectionOverride.OverrideGateway)
                {
                    GatewayCredentialConnectionID = connectionOverride.GatewayCredentialConnectionID;
                    GatewayPersonalConnectionID = connectionOverride.GatewayPersonalConnectionID;
                    GatewayCredentialConnectionGroup = connectionOverride.GatewayCredentialConnectionGroup;
                    GatewayCredentialDynamicValue = connectionOverride.GatewayCredentialDynamicValue;
                    GatewayCredentialDynamicDescription = connectionOverride.GatewayCredentialDynamicDescription;

                    GatewayUserName = connectionOverride.GatewayUserName;
                    GatewayDomain = connectionOverride.GatewayDomain;
                    // The setter encrypts the override's password with this class's key before
                    // storing it in GatewaySafePassword.
                    GatewayPassword = connectionOverride.GatewayPassword;
                }
            }

            // The base runs last, so any member it also assigns ends with the base's value.
            base.ApplyConnectionOverrideSettings(connection, connectionOverride, useGatewayAsCredentials);
        }

        /// <summary>
        /// For Gateway form data, the value lands in GatewayDomain and true is returned to report
        /// it handled, without looking at formKey. Every other connection type goes to the base.
        /// </summary>
        protected internal override bool LegacyConvertForm(Connection connection, ConnectionType connectionType, string formKey, string data)
        {
            switch (connectionType)
            {
                case Daldevel.RemoteDesktopManager.ConnectionType.Gateway:
                    GatewayDomain = data;
                    return true;
            }

            return base.LegacyConvertForm(connection, connectionType, formKey, data);
        }

        /// <summary>
        /// Gateway data goes through the GatewayPassword setter, so the legacy plain text is stored
        /// encrypted.
        /// </summary>
        protected internal override bool LegacyConvertFormPassword(Connection connection, ConnectionType connectionType, string formKey, string data)
        {
            switch (connectionType)
            {
                case Daldevel.RemoteDesktopManager.ConnectionType.Gateway:
                    GatewayPassword = data;
                    return true;
            }

            return base.LegacyConvertFormPassword(connection, connectionType, formKey, data);
        }

        /// <summary>
        /// Gateway data becomes GatewayUserName; other types are left to the base.
        /// </summary>
        protected internal override bool LegacyConvertFormUsername(Connection connection, ConnectionType connectionType, string formKey, string data)
        {
            switch (connectionType)
            {
                case Daldevel.RemoteDesktopManager.ConnectionType.Gateway:
                    GatewayUserName = data;
                    return true;
            }

            return base.LegacyConvertFormUsername(connection, connectionType, formKey, data);
        }

        /// <summary>
        /// The one fixed key used by both Password and GatewayPassword. Stored values decrypt with
        /// the key they were encrypted with only while this value stays the same.
        /// </summary>
        private static string GetEncryptionKey()
        {
            return "<RDP_ENCRYPTION_KEY>";
        }

        /// <summary>
        /// XmlSerializer reads a member named XxxSpecified to decide whether to write Xxx.
        /// XmlIgnore keeps this flag itself out of the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool SmartSizingStrechedSpecified
        {
            get { return IsSmartSizingStrechedSpecified(); }
            // Any value XmlSerializer assigns while reading is dropped; the getter keeps reporting
            // false.
            set { }
        }
    }
}
