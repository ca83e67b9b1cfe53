using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A user's or a vault's override of an entry's settings (credentials, gateway, VPN, tool,
    /// private key, screen, resources): each Override flag says which group replaces the entry's.
    /// </summary>
    public partial class BaseConnectionOverride
    {
        public Guid ConnectionID { get; set; }

        /// <summary>The vault of the overridden entry.</summary>
        public string RepositoryID { get; set; }

        /// <summary>True when no group is overridden, so the override changes nothing.</summary>
        public bool IsEmpty => !(this.OverrideCredential || this.OverrideCustomFields || this.OverrideGateway || this.OverrideJump
            || this.OverrideKeyboardHook || this.OverridePrinters || this.OverridePrivateKey || this.OverrideResources
            || this.OverrideScreenSize || this.OverrideToolCredential || this.OverrideVPNCredential || this.OverrideWebBrowserApplication
            || this.OverrideCyberArkPrivilegedAccount || this.OverrideCyberArkJumpConnectionID
            || this.OverrideRemoteSound || this.OverridePorts || this.OverrideLocation || this.OverrideClipboard || this.OverrideSmartCards);

        public DateTime CreationDateTime { get; set; }

        public DateTime ModifiedDateTime { get; set; }

        public int CustomHeight { get; set; }

        public int CustomWidth { get; set; }

        public DisplayMonitor DisplayMonitor { get; set; }

        public PrivateKeyType PrivateKeyType { get; set; }

        public string[] RedirectedDrives { get; set; }

        public string[] RedirectedDrivesMac { get; set; }

        public WebBrowserApplication WebBrowserApplication { get; set; }

        public WebBrowserSubApplication WebBrowserSubApplication { get; set; }

        public string CreatedBy { get; set; }

        public string CredentialConnectionGroup { get; set; }

        public string CredentialConnectionID { get; set; }

        public string CredentialDynamicDescription { get; set; }

        public string CredentialDynamicValue { get; set; }

        public string CustomField1Value { get; set; }

        public string CustomField2Value { get; set; }

        public string CustomField3Value { get; set; }

        public string CustomField4Value { get; set; }

        public string CustomField5Value { get; set; }

        public string CustomField1Title { get; set; }

        public string CustomField2Title { get; set; }

        public string CustomField3Title { get; set; }

        public string CustomField4Title { get; set; }

        public string CustomField5Title { get; set; }

        /// <summary>The custom fields beyond the first five.</summary>
        public CustomFieldEntity[] CustomFieldEntities { get; set; } = [];

        public string Domain { get; set; }

        public string GatewayCredentialConnectionGroup { get; set; }

        public string GatewayCredentialConnectionID { get; set; }

        public string GatewayCredentialDynamicDescription { get; set; }

        public string GatewayCredentialDynamicValue { get; set; }

        public string GatewayDomain { get; set; }

        public string GatewayPassword { get; set; }

        public string GatewayPersonalConnectionID { get; set; }

        public string GatewayUserName { get; set; }

        public string ModifiedBy { get; set; }

        public string Password { get; set; }

        public string PersonalCredentialConnectionID { get; set; }

        public string PamCredentialId { get; set; }

        public string PamCredentialName { get; set; }

        public string PamCredentialVaultId { get; set; }

        public string PrivateKeyConnectionID { get; set; }

        public string PrivateKeyData { get; set; }

        public string PrivateKeyFileName { get; set; }

        public string PrivateKeyOverrideUsername { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public string ToolCredentialConnectionGroup { get; set; }

        public string ToolCredentialConnectionID { get; set; }

        public string ToolCredentialDynamicDescription { get; set; }

        public string ToolCredentialDynamicValue { get; set; }

        public string ToolDomain { get; set; }

        public string ToolPassword { get; set; }

        public string ToolPersonalConnectionID { get; set; }

        public string ToolUserName { get; set; }

        public string UserName { get; set; }

        public string VPNCredentialConnectionGroup { get; set; }

        public string VPNCredentialConnectionID { get; set; }

        public string VPNCredentialDynamicDescription { get; set; }

        public string VPNCredentialDynamicValue { get; set; }

        public string VPNDomain { get; set; }

        public string VPNPassword { get; set; }

        public string VPNPersonalConnectionID { get; set; }

        public string VPNUserName { get; set; }

        public bool CustomField1Hidden { get; set; }

        public bool CustomField2Hidden { get; set; }

        public bool CustomField3Hidden { get; set; }

        public bool CustomField4Hidden { get; set; }

        public bool CustomField5Hidden { get; set; }

        public bool OverrideCredential { get; set; }

        public bool OverrideCustomFields { get; set; }

        public bool OverrideDisplay { get; set; }

        public bool OverrideGateway { get; set; }

        public bool OverrideJump { get; set; }

        public bool OverrideKeyboardHook { get; set; }

        public bool OverridePrinters { get; set; }

        public bool OverridePrivateKey { get; set; }

        public bool OverrideResources { get; set; }

        public bool OverrideScreenSize { get; set; }

        public bool OverrideToolCredential { get; set; }

        public bool OverrideVPNCredential { get; set; }

        public bool OverrideWebBrowserApplication { get; set; }

        public bool PrivateKeyPromptForPassPhrase { get; set; }

        public bool RedirectDrivesMac { get; set; }

        public bool RedirectHomeMac { get; set; }

        public bool RedirectRootMac { get; set; }

        public bool UsesHardDrives { get; set; }

        public bool UsesPrinters { get; set; }

        public CredentialsConnection Credentials { get; set; }

        /// <summary>
        /// The credential entry the override points to, when it has one.
        /// </summary>
        public Connection CredentialsConnection { get; set; }

        public ConnectionDisplayMode Display { get; set; }

        public JumpConnection Jump { get; set; } = new JumpConnection();

        public KeyboardHook KeyboardHook { get; set; }

        public DefaultBoolean PinEmbeddedMode { get; set; }

        public RDPScreenSizingMode RDPScreenSizingMode { get; set; }

        public ScreenSize ScreenSize { get; set; }

        /// <summary>
        /// Keeps the identity and creation stamp of the override this one replaces (none when
        /// previous is null), so an edited override stays the same record.
        /// </summary>
        /// <summary>
        /// A copy with its own drive lists, credentials and jump settings, so that it can be tagged
        /// with another entry's ID without touching this one.
        /// </summary>
        public BaseConnectionOverride Clone()
        {
            var copy = (BaseConnectionOverride)MemberwiseClone();
            copy.RedirectedDrives = (string[])RedirectedDrives?.Clone();
            copy.RedirectedDrivesMac = (string[])RedirectedDrivesMac?.Clone();
            copy.Credentials = Credentials?.Clone();
            copy.Jump = Jump?.Clone();
            return copy;
        }

        public void AssignProperties(BaseConnectionOverride previous)
        {
            if (previous == null)
                return;

            ConnectionID = previous.ConnectionID;
            RepositoryID = previous.RepositoryID;
            CreatedBy = previous.CreatedBy;
            CreationDateTime = previous.CreationDateTime;
        }
    }
}
