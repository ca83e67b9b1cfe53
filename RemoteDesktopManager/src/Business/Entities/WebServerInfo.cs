/*
 * A serializable record of server settings and capabilities with no logic of its own: the
 * constructor fills starting values, and the XML serializer reads and writes each public
 * read/write property. Exception and Failed stay out of the XML, so they exist only in the process
 * that set them.
 */
using System;
using System.Xml.Serialization;
using Daldevel.Server.ApiWrapper.Models;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Server settings and capabilities reported to clients; strings and arrays start empty so the
    /// XML has no nulls.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class WebServerInfo
    {
        /// <summary>
        /// Properties not set here keep their type defaults: Version, SystemMessage, the logos,
        /// DefaultPasswordTemplate, the date and time formats, AuthenticationsDetails and both Pam
        /// arrays start null; DefaultPageSize, TokenValidTime, InactivityTime, DatabaseVersion and
        /// LDAPSCustomPort start 0; the enums start at their zero value.
        /// </summary>
        public WebServerInfo()
        {
            this.TwoFactorDefault = TwoFactorAuthenticationType.None;
            // A zero-length array, not null, so readers can loop over it straight after
            // construction.
            this.TwoFactorAuthenticationTypes = new TwoFactorAuthenticationType[0];
            this.TwoFactorUsageType = TwoFactorUsageType.None;
            this.ServerDescription = string.Empty;
            this.Servername = string.Empty;
            // The false assignments here and below repeat the bool default.
            this.Is2FATwilioActivated = false;
            this.DomainControllerName = string.Empty;
            this.DomainName = string.Empty;
            this.AvailableAlternateTwoFactorTypes = new AlternateTwoFactorType[0];
            this.AllowBrowserExtension = false;
            // 104857600 bytes is 100 MiB (100 × 1024 × 1024).
            this.MaxUploadSizeByte = 104857600;
            // Defaults to the time zone of the machine building this object.
            this.selectedTimeZoneId = TimeZoneInfo.Local.Id;
            this.AuthenticationTrustedDomains = string.Empty;
            this.AzureADAuthenticationTrustedGroup = string.Empty;
            this.AzureADAutoCreateDomainUsersDefaultRepository = Guid.Empty;
            this.AzureADClientID = string.Empty;
            this.AzureADRedirectUri = string.Empty;
            this.AzureADResourceId = string.Empty;
            this.AzureADClientIDWeb = string.Empty;
            this.AzureADTenantID = string.Empty;
            // Assigning null repeats the reference default; the serializer writes no element for a
            // null member unless it is marked nullable.
            this.PublicKey = null;
            // Each instance gets its own capabilities object, so changing one server's
            // capabilities does not affect another.
            this.BrowserExtensionCapabilities = new BrowserExtensionCapabilities();
            this.PamEnabled = false;
            // Besides MaxUploadSizeByte, this is the only int that starts above zero.
            this.HttpRequestCache = 20;
        }

        /// <summary>
        /// The XML element names come from the property names, so renaming or retyping a property
        /// changes the XML that clients read and write.
        /// </summary>
        public AddEntryMode AddEntryMode { get; set; }
        public bool AllowBrowserExtension { get; set; }
        /// <summary>
        /// This array is not filled by the constructor, so it stays null until set.
        /// </summary>
        public AuthenticationDetails[] AuthenticationsDetails { get; set; }
        public bool DaldevelGatewayEnabled { get; set; }
        public bool EnableDaldevelSend { get; set; }
        public bool EnableEmergencyLogin { get; set; }
        public bool EnableGravatar { get; set; }
        public bool EnableInternetAccess { get; set; }
        public bool EnablePwned { get; set; }
        public bool HasLicense { get; set; }
        public bool IsExpired { get; set; }
        public bool IsLimitedMode { get; set; }
        public PamAvailableApplicationContext[] PamUsageAvailableApplications { get; set; }
        public PamUsageAvailableType[] PamUsageAvailableTypes { get; set; }
        public bool PamUsagePoliciesEnabled { get; set; }
        public string ServerLogoLarge { get; set; }
        public string ServerLogoSmall { get; set; }
        public bool SupportsDwlApiV2 { get; set; }
        public bool SupportsPartialSensitives { get; set; }
        public bool SupportsSealedEntries { get; set; }
        public bool AuthenticationMultiDomain { get; set; }
        public string AuthenticationTrustedDomains { get; set; }
        /// <summary>
        /// Several separate flags describe authentication; no code here keeps them consistent with
        /// one another or with the Azure AD fields below.
        /// </summary>
        public bool AuthenticationWithAzureAD { get; set; }
        public bool AuthenticationWithDatabase { get; set; }
        public bool AuthenticationWithDomain { get; set; }
        public bool AuthenticationWithLocalMachine { get; set; }
        public bool AuthenticationWithMembership { get; set; }
        public AlternateTwoFactorType[] AvailableAlternateTwoFactorTypes { get; set; }
        public string AzureADAuthenticationTrustedGroup { get; set; }
        public bool AzureADAutoCreateDomainUsers { get; set; }
        /// <summary>
        /// The constructor starts this at Guid.Empty, the same as the Guid default.
        /// </summary>
        public Guid AzureADAutoCreateDomainUsersDefaultRepository { get; set; }
        public bool AzureADAutoCreateReadOnlyUser { get; set; }
        public string AzureADClientID { get; set; }
        public string AzureADClientIDWeb { get; set; }
        public string AzureADRedirectUri { get; set; }
        public string AzureADResourceId { get; set; }
        public string AzureADTenantID { get; set; }
        public bool BackupEnabled { get; set; }
        /// <summary>
        /// The constructor gives this a fresh object, but a deserialized or assigned value can
        /// replace it with null.
        /// </summary>
        public BrowserExtensionCapabilities BrowserExtensionCapabilities { get; set; }

        public int DatabaseVersion { get; set; }

        public int DefaultPageSize { get; set; }
        public string DefaultPasswordTemplate { get; set; }
        public string DisplayDateFormat { get; set; }
        public string DisplayTimeFormat { get; set; }
        public string DomainControllerName { get; set; }
        public string DomainName { get; set; }
        public bool EventSubscriptionEnabled { get; set; }
        /// <summary>
        /// Exception and Failed are not serialized and only matter within the process that set
        /// them.
        /// </summary>
        [XmlIgnore]
        public Exception Exception { get; set; }

        public DateTime? ExpirationDate { get; set; }

        [XmlIgnore]
        public bool Failed { get; set; }
        public int HttpRequestCache { get; set; }

        public int InactivityTime { get; set; }
        public bool Is2FATwilioActivated { get; set; }
        public LauncherConnection LauncherConnectionMode { get; set; }

        public int LDAPSCustomPort { get; set; }

        public bool LDAPSEnable { get; set; }
        public bool LoginEmailEnabled { get; set; }
        /// <summary>
        /// Being an int, this can hold at most 2147483647 bytes, just under 2 GiB, which is about
        /// 20 times the 100 MiB default.
        /// </summary>
        public int MaxUploadSizeByte { get; set; }
        public bool PamEnabled { get; set; }
        public PasswordStrengthCalculator PasswordStrengthCalculator { get; set; }
        public bool ProxyEnabled { get; set; }

        public PublicKey PublicKey { get; set; }
        /// <summary>
        /// The lowercase name is also the XML element name, so capitalizing it changes the
        /// serialized format.
        /// </summary>
        public string selectedTimeZoneId { get; set; }
        public string ServerDescription { get; set; }
        public string Servername { get; set; }
        public bool SupportsAzureADAuthentication { get; set; }
        public bool SupportsChildGroupRename { get; set; }
        public bool SupportsEncryptedDuoFields { get; set; }
        public bool SupportsMarkAsClosedRunnings { get; set; }
        public bool SupportsNewDataSourceSettingsAPI { get; set; }
        public bool SupportsRoleAssignment { get; set; }
        public bool SupportsSecurityGroupAssignment { get; set; }
        public bool SupportsServerAdminActionsLogging { get; set; }
        public bool SupportsServerDiagnostics { get; set; }
        public bool SupportsUserLicenceTypeMode { get; set; }
        public bool SupportsUserListItem { get; set; }
        public string SystemMessage { get; set; }
        public int TokenValidTime { get; set; }
        /// <summary>
        /// Nothing here ties TwoFactorDefault to this list; both start at None and an empty array,
        /// and callers must keep them consistent.
        /// </summary>
        public TwoFactorAuthenticationType[] TwoFactorAuthenticationTypes { get; set; }
        public TwoFactorAuthenticationType TwoFactorDefault { get; set; }
        public TwoFactorUsageType TwoFactorUsageType { get; set; }
        public bool UseLegacySecurity { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// The last capability flag, like the others, is false until the server sets it.
        /// </summary>
        public bool WindowsAuthenticationEnabled { get; set; }
    }
}
