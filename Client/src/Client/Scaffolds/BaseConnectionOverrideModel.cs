using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using System.Linq;
using Foundation;

namespace Client.Scaffolds
{
    /// <summary>
    /// Key-value observable view of an entry's local override (BaseConnectionOverride), for the override tabs.
    /// </summary>
    public class BaseConnectionOverrideModel : NSObject
    {
        private JumpConnectionModel jump;

        public BaseConnectionOverrideModel(BaseConnectionOverride connectionOverride)
        {
            BaseConnectionOverride = connectionOverride;
        }

        public BaseConnectionOverride BaseConnectionOverride { get; }

        private NSArray availableDisplayModes;

        [Export("availableDisplayModes")]
        public NSArray AvailableDisplayModes => availableDisplayModes ??= UIHelper.GetEnumValues<ConnectionDisplayMode>();

        /// <summary>
        /// The choice of AvailableDisplayModes the override imposes, or null when it keeps the entry's own (Default).
        /// </summary>
        [Export("DisplayModeValue")]
        public EnumValueModel DisplayModeValue
        {
            get => BaseConnectionOverride.Display == ConnectionDisplayMode.Default ? null : AvailableDisplayModes.ToManagedArray<EnumValueModel>().FirstOrDefault(mode => mode.Value == (int)BaseConnectionOverride.Display);
            set
            {
                WillChangeValue("DisplayModeValue");
                BaseConnectionOverride.Display = value == null ? ConnectionDisplayMode.Default : (ConnectionDisplayMode)value.Value;
                DidChangeValue("DisplayModeValue");
            }
        }

        private NSArray availableScreenSizes;

        [Export("availableScreenSizes")]
        public NSArray AvailableScreenSizes => availableScreenSizes ??= UIHelper.GetEnumValues<Daldevel.Hub.Interoperability.Common.ScreenSize>();

        /// <summary>
        /// The choice of AvailableScreenSizes that holds the override's ScreenSize; a null choice stores Default.
        /// </summary>
        [Export("ScreenSizeValue")]
        public EnumValueModel ScreenSizeValue
        {
            get => AvailableScreenSizes.ToManagedArray<EnumValueModel>().FirstOrDefault(size => size.Value == (int)BaseConnectionOverride.ScreenSize);
            set
            {
                WillChangeValue("ScreenSizeValue");
                BaseConnectionOverride.ScreenSize = value == null ? Daldevel.Hub.Interoperability.Common.ScreenSize.Default : (Daldevel.Hub.Interoperability.Common.ScreenSize)value.Value;
                DidChangeValue("ScreenSizeValue");
            }
        }

        /// <summary>
        /// The redirected folders as the drives sheet's array controller edits them (a mutable array of paths); the
        /// override keeps them as a string array.
        /// </summary>
        [Export("redirectedDrivesMac")]
        public NSMutableArray RedirectedDrivesMac
        {
            get
            {
                var drives = new NSMutableArray();
                foreach (var drive in BaseConnectionOverride.RedirectedDrivesMac ?? System.Array.Empty<string>())
                    drives.Add(new NSString(drive));
                return drives;
            }
            set
            {
                WillChangeValue("redirectedDrivesMac");
                BaseConnectionOverride.RedirectedDrivesMac = value == null ? null : NSArray.FromArray<NSString>(value).Select(drive => drive.ToString()).ToArray();
                DidChangeValue("redirectedDrivesMac");
            }
        }

        /// <summary>
        /// Ends the editing of the override (the override pages call it on OK). Every setter of this model writes
        /// straight to the override, so nothing is pending and the commit succeeds.
        /// </summary>
        public bool CommitChanges()
        {
            return true;
        }

        /// <summary>
        /// The override's jump settings (created empty on first use).
        /// </summary>
        [Export("jump")]
        public JumpConnectionModel Jump => jump ??= new JumpConnectionModel(BaseConnectionOverride.Jump ??= new JumpConnection());

        [Export("customField1Hidden")]
        public bool CustomField1Hidden
        {
            get => BaseConnectionOverride.CustomField1Hidden;
            set
            {
                WillChangeValue("customField1Hidden");
                BaseConnectionOverride.CustomField1Hidden = value;
                DidChangeValue("customField1Hidden");
            }
        }

        [Export("customField2Hidden")]
        public bool CustomField2Hidden
        {
            get => BaseConnectionOverride.CustomField2Hidden;
            set
            {
                WillChangeValue("customField2Hidden");
                BaseConnectionOverride.CustomField2Hidden = value;
                DidChangeValue("customField2Hidden");
            }
        }

        [Export("customField3Hidden")]
        public bool CustomField3Hidden
        {
            get => BaseConnectionOverride.CustomField3Hidden;
            set
            {
                WillChangeValue("customField3Hidden");
                BaseConnectionOverride.CustomField3Hidden = value;
                DidChangeValue("customField3Hidden");
            }
        }

        [Export("customField4Hidden")]
        public bool CustomField4Hidden
        {
            get => BaseConnectionOverride.CustomField4Hidden;
            set
            {
                WillChangeValue("customField4Hidden");
                BaseConnectionOverride.CustomField4Hidden = value;
                DidChangeValue("customField4Hidden");
            }
        }

        [Export("customField5Hidden")]
        public bool CustomField5Hidden
        {
            get => BaseConnectionOverride.CustomField5Hidden;
            set
            {
                WillChangeValue("customField5Hidden");
                BaseConnectionOverride.CustomField5Hidden = value;
                DidChangeValue("customField5Hidden");
            }
        }

        [Export("overrideCredential")]
        public bool OverrideCredential
        {
            get => BaseConnectionOverride.OverrideCredential;
            set
            {
                WillChangeValue("overrideCredential");
                BaseConnectionOverride.OverrideCredential = value;
                DidChangeValue("overrideCredential");
            }
        }

        [Export("overrideCustomFields")]
        public bool OverrideCustomFields
        {
            get => BaseConnectionOverride.OverrideCustomFields;
            set
            {
                WillChangeValue("overrideCustomFields");
                BaseConnectionOverride.OverrideCustomFields = value;
                DidChangeValue("overrideCustomFields");
            }
        }

        [Export("overrideGateway")]
        public bool OverrideGateway
        {
            get => BaseConnectionOverride.OverrideGateway;
            set
            {
                WillChangeValue("overrideGateway");
                BaseConnectionOverride.OverrideGateway = value;
                DidChangeValue("overrideGateway");
            }
        }

        [Export("gatewayCredentialConnectionGroup")]
        public string GatewayCredentialConnectionGroup
        {
            get => BaseConnectionOverride.GatewayCredentialConnectionGroup;
            set
            {
                WillChangeValue("gatewayCredentialConnectionGroup");
                BaseConnectionOverride.GatewayCredentialConnectionGroup = value;
                DidChangeValue("gatewayCredentialConnectionGroup");
            }
        }

        [Export("gatewayCredentialConnectionID")]
        public string GatewayCredentialConnectionID
        {
            get => BaseConnectionOverride.GatewayCredentialConnectionID;
            set
            {
                WillChangeValue("gatewayCredentialConnectionID");
                BaseConnectionOverride.GatewayCredentialConnectionID = value;
                DidChangeValue("gatewayCredentialConnectionID");
            }
        }

        [Export("gatewayCredentialDynamicDescription")]
        public string GatewayCredentialDynamicDescription
        {
            get => BaseConnectionOverride.GatewayCredentialDynamicDescription;
            set
            {
                WillChangeValue("gatewayCredentialDynamicDescription");
                BaseConnectionOverride.GatewayCredentialDynamicDescription = value;
                DidChangeValue("gatewayCredentialDynamicDescription");
            }
        }

        [Export("gatewayCredentialDynamicValue")]
        public string GatewayCredentialDynamicValue
        {
            get => BaseConnectionOverride.GatewayCredentialDynamicValue;
            set
            {
                WillChangeValue("gatewayCredentialDynamicValue");
                BaseConnectionOverride.GatewayCredentialDynamicValue = value;
                DidChangeValue("gatewayCredentialDynamicValue");
            }
        }

        [Export("gatewayDomain")]
        public string GatewayDomain
        {
            get => BaseConnectionOverride.GatewayDomain;
            set
            {
                WillChangeValue("gatewayDomain");
                BaseConnectionOverride.GatewayDomain = value;
                DidChangeValue("gatewayDomain");
            }
        }

        [Export("gatewayPassword")]
        public string GatewayPassword
        {
            get => BaseConnectionOverride.GatewayPassword;
            set
            {
                WillChangeValue("gatewayPassword");
                BaseConnectionOverride.GatewayPassword = value;
                DidChangeValue("gatewayPassword");
            }
        }

        [Export("gatewayPersonalConnectionID")]
        public string GatewayPersonalConnectionID
        {
            get => BaseConnectionOverride.GatewayPersonalConnectionID;
            set
            {
                WillChangeValue("gatewayPersonalConnectionID");
                BaseConnectionOverride.GatewayPersonalConnectionID = value;
                DidChangeValue("gatewayPersonalConnectionID");
            }
        }

        [Export("gatewayUserName")]
        public string GatewayUserName
        {
            get => BaseConnectionOverride.GatewayUserName;
            set
            {
                WillChangeValue("gatewayUserName");
                BaseConnectionOverride.GatewayUserName = value;
                DidChangeValue("gatewayUserName");
            }
        }

        [Export("overrideJump")]
        public bool OverrideJump
        {
            get => BaseConnectionOverride.OverrideJump;
            set
            {
                WillChangeValue("overrideJump");
                BaseConnectionOverride.OverrideJump = value;
                DidChangeValue("overrideJump");
            }
        }

        [Export("overrideKeyboardHook")]
        public bool OverrideKeyboardHook
        {
            get => BaseConnectionOverride.OverrideKeyboardHook;
            set
            {
                WillChangeValue("overrideKeyboardHook");
                BaseConnectionOverride.OverrideKeyboardHook = value;
                DidChangeValue("overrideKeyboardHook");
            }
        }

        [Export("overridePrinters")]
        public bool OverridePrinters
        {
            get => BaseConnectionOverride.OverridePrinters;
            set
            {
                WillChangeValue("overridePrinters");
                BaseConnectionOverride.OverridePrinters = value;
                DidChangeValue("overridePrinters");
            }
        }

        [Export("OverridePrivateKey")]
        public bool OverridePrivateKey
        {
            get => BaseConnectionOverride.OverridePrivateKey;
            set
            {
                WillChangeValue("OverridePrivateKey");
                BaseConnectionOverride.OverridePrivateKey = value;
                DidChangeValue("OverridePrivateKey");
            }
        }

        [Export("overrideResources")]
        public bool OverrideResources
        {
            get => BaseConnectionOverride.OverrideResources;
            set
            {
                WillChangeValue("overrideResources");
                BaseConnectionOverride.OverrideResources = value;
                DidChangeValue("overrideResources");
            }
        }

        [Export("overrideScreenSize")]
        public bool OverrideScreenSize
        {
            get => BaseConnectionOverride.OverrideScreenSize;
            set
            {
                WillChangeValue("overrideScreenSize");
                BaseConnectionOverride.OverrideScreenSize = value;
                DidChangeValue("overrideScreenSize");
            }
        }

        [Export("overrideToolCredential")]
        public bool OverrideToolCredential
        {
            get => BaseConnectionOverride.OverrideToolCredential;
            set
            {
                WillChangeValue("overrideToolCredential");
                BaseConnectionOverride.OverrideToolCredential = value;
                DidChangeValue("overrideToolCredential");
            }
        }

        [Export("overrideVPNCredential")]
        public bool OverrideVPNCredential
        {
            get => BaseConnectionOverride.OverrideVPNCredential;
            set
            {
                WillChangeValue("overrideVPNCredential");
                BaseConnectionOverride.OverrideVPNCredential = value;
                DidChangeValue("overrideVPNCredential");
            }
        }

        [Export("overrideWebBrowserApplication")]
        public bool OverrideWebBrowserApplication
        {
            get => BaseConnectionOverride.OverrideWebBrowserApplication;
            set
            {
                WillChangeValue("overrideWebBrowserApplication");
                BaseConnectionOverride.OverrideWebBrowserApplication = value;
                DidChangeValue("overrideWebBrowserApplication");
            }
        }

        [Export("redirectDrivesMac")]
        public bool RedirectDrivesMac
        {
            get => BaseConnectionOverride.RedirectDrivesMac;
            set
            {
                WillChangeValue("redirectDrivesMac");
                BaseConnectionOverride.RedirectDrivesMac = value;
                DidChangeValue("redirectDrivesMac");
            }
        }

        [Export("redirectHomeMac")]
        public bool RedirectHomeMac
        {
            get => BaseConnectionOverride.RedirectHomeMac;
            set
            {
                WillChangeValue("redirectHomeMac");
                BaseConnectionOverride.RedirectHomeMac = value;
                DidChangeValue("redirectHomeMac");
            }
        }

        [Export("redirectRootMac")]
        public bool RedirectRootMac
        {
            get => BaseConnectionOverride.RedirectRootMac;
            set
            {
                WillChangeValue("redirectRootMac");
                BaseConnectionOverride.RedirectRootMac = value;
                DidChangeValue("redirectRootMac");
            }
        }

        [Export("usesHardDrives")]
        public bool UsesHardDrives
        {
            get => BaseConnectionOverride.UsesHardDrives;
            set
            {
                WillChangeValue("usesHardDrives");
                BaseConnectionOverride.UsesHardDrives = value;
                DidChangeValue("usesHardDrives");
            }
        }

        [Export("usesPrinters")]
        public bool UsesPrinters
        {
            get => BaseConnectionOverride.UsesPrinters;
            set
            {
                WillChangeValue("usesPrinters");
                BaseConnectionOverride.UsesPrinters = value;
                DidChangeValue("usesPrinters");
            }
        }
    

        [Export("Domain")]
        public string Domain
        {
            get => BaseConnectionOverride.Domain;
            set
            {
                WillChangeValue("Domain");
                BaseConnectionOverride.Domain = value;
                DidChangeValue("Domain");
            }
        }

        [Export("Username")]
        public string Username
        {
            get => BaseConnectionOverride.UserName;
            set
            {
                WillChangeValue("Username");
                BaseConnectionOverride.UserName = value;
                DidChangeValue("Username");
            }
        }

        [Export("Password")]
        public string Password
        {
            get => BaseConnectionOverride.Password;
            set
            {
                WillChangeValue("Password");
                BaseConnectionOverride.Password = value;
                DidChangeValue("Password");
            }
        }

        [Export("OverridePassword")]
        public bool OverridePassword
        {
            get => BaseConnectionOverride.OverrideCredential;
            set
            {
                WillChangeValue("OverridePassword");
                BaseConnectionOverride.OverrideCredential = value;
                DidChangeValue("OverridePassword");
            }
        }

        [Export("CredentialConnection")]
        public string CredentialConnection
        {
            get => BaseConnectionOverride.CredentialConnectionID;
            set
            {
                WillChangeValue("CredentialConnection");
                BaseConnectionOverride.CredentialConnectionID = value;
                DidChangeValue("CredentialConnection");
            }
        }

        [Export("PrivateKey")]
        public string PrivateKey
        {
            get => BaseConnectionOverride.PrivateKeyData;
            set
            {
                WillChangeValue("PrivateKey");
                BaseConnectionOverride.PrivateKeyData = value;
                DidChangeValue("PrivateKey");
            }
        }

        [Export("OverrideCredentialConnection")]
        public bool OverrideCredentialConnection
        {
            get => BaseConnectionOverride.OverrideCredential;
            set
            {
                WillChangeValue("OverrideCredentialConnection");
                BaseConnectionOverride.OverrideCredential = value;
                DidChangeValue("OverrideCredentialConnection");
            }
        }

        [Export("PrivateKeyPassword")]
        public string PrivateKeyPassword
        {
            get => BaseConnectionOverride.PrivateKeyPassPhrase;
            set
            {
                WillChangeValue("PrivateKeyPassword");
                BaseConnectionOverride.PrivateKeyPassPhrase = value;
                DidChangeValue("PrivateKeyPassword");
            }
        }

        [Export("OverrideVPNConnection")]
        public bool OverrideVPNConnection
        {
            get => BaseConnectionOverride.OverrideVPNCredential;
            set
            {
                WillChangeValue("OverrideVPNConnection");
                BaseConnectionOverride.OverrideVPNCredential = value;
                DidChangeValue("OverrideVPNConnection");
            }
        }

        [Export("VPNConnection")]
        public string VPNConnection
        {
            get => BaseConnectionOverride.VPNCredentialConnectionID;
            set
            {
                WillChangeValue("VPNConnection");
                BaseConnectionOverride.VPNCredentialConnectionID = value;
                DidChangeValue("VPNConnection");
            }
        }

        [Export("vPNCredentialOverrideConnectionId")]
        public string VPNCredentialOverrideConnectionId
        {
            get => BaseConnectionOverride.VPNCredentialConnectionID;
            set
            {
                WillChangeValue("vPNCredentialOverrideConnectionId");
                BaseConnectionOverride.VPNCredentialConnectionID = value;
                DidChangeValue("vPNCredentialOverrideConnectionId");
            }
        }

        [Export("vPNDomain")]
        public string VPNDomain
        {
            get => BaseConnectionOverride.VPNDomain;
            set
            {
                WillChangeValue("vPNDomain");
                BaseConnectionOverride.VPNDomain = value;
                DidChangeValue("vPNDomain");
            }
        }

        [Export("vPNPassword")]
        public string VPNPassword
        {
            get => BaseConnectionOverride.VPNPassword;
            set
            {
                WillChangeValue("vPNPassword");
                BaseConnectionOverride.VPNPassword = value;
                DidChangeValue("vPNPassword");
            }
        }

        [Export("vPNUsername")]
        public string VPNUsername
        {
            get => BaseConnectionOverride.VPNUserName;
            set
            {
                WillChangeValue("vPNUsername");
                BaseConnectionOverride.VPNUserName = value;
                DidChangeValue("vPNUsername");
            }
        }

        /// <summary>
        /// The VPN credential tab's per-field override flags: the override keeps one flag for its VPN credential
        /// (source, user name, domain and password together).
        /// </summary>
        [Export("vPNCredentialResolverTypeOverridden")]
        public bool VPNCredentialResolverTypeOverridden
        {
            get => BaseConnectionOverride.OverrideVPNCredential;
            set
            {
                WillChangeValue("vPNCredentialResolverTypeOverridden");
                BaseConnectionOverride.OverrideVPNCredential = value;
                DidChangeValue("vPNCredentialResolverTypeOverridden");
            }
        }

        [Export("vPNDomainOverridden")]
        public bool VPNDomainOverridden
        {
            get => BaseConnectionOverride.OverrideVPNCredential;
            set
            {
                WillChangeValue("vPNDomainOverridden");
                BaseConnectionOverride.OverrideVPNCredential = value;
                DidChangeValue("vPNDomainOverridden");
            }
        }

        [Export("vPNPasswordOverridden")]
        public bool VPNPasswordOverridden
        {
            get => BaseConnectionOverride.OverrideVPNCredential;
            set
            {
                WillChangeValue("vPNPasswordOverridden");
                BaseConnectionOverride.OverrideVPNCredential = value;
                DidChangeValue("vPNPasswordOverridden");
            }
        }

        [Export("vPNUsernameOverridden")]
        public bool VPNUsernameOverridden
        {
            get => BaseConnectionOverride.OverrideVPNCredential;
            set
            {
                WillChangeValue("vPNUsernameOverridden");
                BaseConnectionOverride.OverrideVPNCredential = value;
                DidChangeValue("vPNUsernameOverridden");
            }
        }
    }
}
