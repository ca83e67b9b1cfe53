using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings an administrator sets for a whole data source (policies, versions, offline,
    /// logs, ticketing, licenses, permissions). The web service's RDMODataSourceSettings carries the
    /// same policy fields, so this class builds on it and adds the ones only the client reads.
    /// </summary>
    [Serializable]
    public partial class DataSourceSettings : RDMODataSourceSettings, IPermissionsProvider
    {
        private DataSourceLicense[] licenses = Array.Empty<DataSourceLicense>();
        private DataSourcePermission[] permissions = Array.Empty<DataSourcePermission>();
        private ConnectionPermission[] vaultPermissions = Array.Empty<ConnectionPermission>();
        private TimeZoneInfo selectedTimeZone;

        /// <summary>
        /// The settings in use while no data source gave its own.
        /// </summary>
        public static DataSourceSettings EmptyDataSourceSettings { get; } = new DataSourceSettings();

        /// <summary>
        /// The password templates start as an empty list: the password generator and the template editor add to
        /// it and read it without checking for null.
        /// </summary>
        public DataSourceSettings()
        {
            PasswordConfigurationTemplates = new System.Collections.Generic.List<PasswordConfiguration>();
        }

        public Guid ID { get; set; }

        [DefaultValue(true)]
        public bool AllowAccessDWL { get; set; } = true;

        [DefaultValue(true)]
        public bool AllowEmbeddedCredentialSourceMode { get; set; } = true;

        public bool AllowGlobalVaultInUserVault { get; set; }

        public bool AllowSyncAllVaults { get; set; }

        public bool AllowLocalTemplates { get; set; }

        public bool AllowHostOverride { get; set; }

        [DefaultValue(true)]
        public bool AllowLocalPasswordTemplates { get; set; } = true;

        public bool AllowMacroScriptToolUsageFromPrivateVault { get; set; }

        [DefaultValue(true)]
        public bool AllowSharedPasswordTemplates { get; set; } = true;

        public DefaultBoolean AllowSubConnection { get; set; }

        public bool AllowVirtualGroups { get; set; }

        public bool AllowShortcuts { get; set; } = true;

        public DefaultBoolean AutoLockGoOfflineIfAvailable { get; set; }

        public DefaultBoolean AutoLockOnGoOffline { get; set; }

        public bool CheckMaximalVersionLinux { get; set; }

        public bool CheckMinimalVersionLinux { get; set; }

        public bool CloseCommentIsRequired { get; set; }

        public bool CloseCommentPrompt { get; set; }

        public ConnectionLogUserType ConnectionLogUserType { get; set; }

        public bool CredentialViewedCommentIsRequired { get; set; }

        public bool CredentialViewedPrompt { get; set; }

        [DefaultValue("")]
        public string CustomCallProtocolHandler { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CustomChatProtocolHandler { get; set; } = string.Empty;

        /// <summary>Phone links go through the custom call handler when one is set, else "tel:".</summary>
        [XmlIgnore]
        public bool UseCustomCallProtocolHandler => !string.IsNullOrEmpty(CustomCallProtocolHandler);

        /// <summary>Chat links go through the custom chat handler when one is set, else "callto:".</summary>
        [XmlIgnore]
        public bool UseCustomChatProtocolHandler => !string.IsNullOrEmpty(CustomChatProtocolHandler);

        [DefaultValue("")]
        public string CustomEmailProtocolHandler { get; set; } = string.Empty;

        public CyberArkDataSourceSettings CyberArk { get; set; } = new CyberArkDataSourceSettings();

        [DefaultValue("")]
        public string DefaultPasswordTemplate { get; set; } = string.Empty;

        public TwoFactorAuthenticationType DefaultTwoFactorAuthentication { get; set; }

        public bool DisableGlobalVault { get; set; }

        public bool DisableLocalFavorites { get; set; }

        public bool DisableSendMessageInDashboard { get; set; }

        public bool DisableTerminalCommandPalette { get; set; }

        [DefaultValue("")]
        public string DuoAPIHostname { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DuoIntegrationKey { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DuoSecretKey { get; set; } = string.Empty;

        public bool EnableDaldevelSend { get; set; }

        public bool FlagAsClosedAutomatically { get; set; }

        public int FlagAsClosedAutomaticallyDays { get; set; }

        public bool ForceDataSourceTwoFactor { get; set; }

        /// <summary>
        /// Passwords the data source's password policy refuses.
        /// </summary>
        public string[] ForbiddenPasswords { get; set; } = Array.Empty<string>();

        public bool ForceUserSpecificSettingsMigration { get; set; }

        public bool IsLockedDownByDefault { get; set; }

        public DataSourceLicense[] Licenses
        {
            get => this.licenses;
            set => this.licenses = value ?? Array.Empty<DataSourceLicense>();
        }

        /// <summary>
        /// Zero or less means no limit.
        /// </summary>
        public int LimitEntriesLaunchInSingleAction { get; set; }

        /// <summary>
        /// Days after which a password expires.
        /// </summary>
        public int PasswordExpirationTime { get; set; }

        public MajorVersionMismatchMode MajorVersionMismatchMode { get; set; }

        public OfflineMode OfflineMode { get; set; }

        /// <summary>
        /// In MB: larger documents are not synchronized for offline use.
        /// </summary>
        public int OfflineModeDocumentSyncMaximumFileSize { get; set; }

        /// <summary>
        /// In MB: the largest file that may be attached to an entry (the vault settings' file size).
        /// </summary>
        public int MaxFileSizeMByte { get; set; } = 50;

        [XmlIgnore]
        public long MaxFileSizeByte
        {
            get => MaxFileSizeMByte * 1024L * 1024L;
            set => MaxFileSizeMByte = (int)(value / (1024L * 1024L));
        }

        /// <summary>
        /// The same limit in KB (the stored value stays MaxFileSizeMByte).
        /// </summary>
        [XmlIgnore]
        public int MaxFileSizeKByte
        {
            get => MaxFileSizeMByte * 1024;
            set => MaxFileSizeMByte = value / 1024;
        }

        /// <summary>
        /// Days before the offline expiration from which the user is warned.
        /// </summary>
        public int OfflineModeExpirationNotification { get; set; }

        public bool OpenCommentIsRequired { get; set; }

        public bool OpenCommentPrompt { get; set; }

        public PasswordComplexityUsage PasswordComplexityUsage { get; set; }

        public PasswordPwnedUsage PasswordPwnedUsage { get; set; }

        public Daldevel.RemoteDesktopManager.PasswordStrengthCalculator PasswordStrengthMethod { get; set; }

        public DataSourcePermission[] Permissions
        {
            get => this.permissions;
            set => this.permissions = value ?? Array.Empty<DataSourcePermission>();
        }

        public PermissionSet[] PermissionSets { get; set; } = Array.Empty<PermissionSet>();

        public bool PromptForTwoFactorBeforeGoingOffline { get; set; }

        public bool PromptRefreshAllVaultsOnStartup { get; set; }

        // Vault settings: reload an entry from the data source before these actions.
        public bool RefreshBeforeCopyFromEntry { get; set; }

        public bool RefreshBeforeEditEntry { get; set; }

        public bool RefreshBeforeExecuteEntry { get; set; }

        public bool RefreshBeforeViewPassword { get; set; }

        [DefaultValue("")]
        public string PVMMaximalVersionMac { get; set; } = string.Empty;

        [DefaultValue("")]
        public string RDMMaximalVersionLinux { get; set; } = string.Empty;

        [DefaultValue("")]
        public string RDMMinimalVersionLinux { get; set; } = string.Empty;

        public SessionRecordingStorageType RecordingStorageType { get; set; }

        public SecureMessagePermission SecureMessagePermission { get; set; }

        /// <summary>
        /// Saved as its ID (SelectedTimeZoneID); the local zone while none is set or the ID is
        /// unknown on this machine.
        /// </summary>
        [XmlIgnore]
        public TimeZoneInfo SelectedTimeZone
        {
            get
            {
                if (this.selectedTimeZone == null)
                {
                    this.selectedTimeZone = string.IsNullOrEmpty(this.SelectedTimeZoneID) || !TimeZoneInfo.TryFindSystemTimeZoneById(this.SelectedTimeZoneID, out var zone) ? TimeZoneInfo.Local : zone;
                }

                return this.selectedTimeZone;
            }
            set
            {
                this.selectedTimeZone = value;
                this.SelectedTimeZoneID = value?.Id;
            }
        }

        public string SelectedTimeZoneID { get; set; }

        public SessionRecordingType SSHSessionRecordingType { get; set; }

        public SyntaxHighlightingProfile[] SyntaxHighlightingProfileArray { get; set; } = Array.Empty<SyntaxHighlightingProfile>();

        [DefaultValue("")]
        public string SyntaxhighlightingDefaultProfileID { get; set; } = string.Empty;

        public bool TicketNumberIsRequiredOnClose { get; set; }

        public bool TicketNumberIsRequiredOnCredentialViewed { get; set; }

        public bool TicketNumberIsRequiredOnOpen { get; set; }

        /// <summary>The saved filter preselected when a ticket is picked.</summary>
        [DefaultValue("")]
        public string TicketingServiceFilterID { get; set; } = string.Empty;

        public TicketingServiceFilterModes TicketingServiceFilterMode { get; set; }

        public TicketingServiceEnforcement TicketingServiceEnforcement { get; set; }

        [DefaultValue("")]
        public string TicketingServiceNowClientId { get; set; } = string.Empty;

        [DefaultValue("")]
        public string TicketingServiceNowClientSecret { get; set; } = string.Empty;

        [DefaultValue("")]
        public string TicketingServiceNowServerUri { get; set; } = string.Empty;

        [DefaultValue("")]
        public string TicketingServicePassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string TicketingServiceServerUri { get; set; } = string.Empty;

        public TicketingServiceType TicketingServiceType { get; set; }

        [DefaultValue("")]
        public string TicketingServiceUsername { get; set; } = string.Empty;

        public bool UseCustomEmailProtocolHandler { get; set; }

        public UserInfoTemplate[] UserTemplatesArray { get; set; } = Array.Empty<UserInfoTemplate>();

        public VaultAllowAccessRequestRole VaultAllowAccessRequestRole { get; set; }

        public ConnectionPermission[] VaultPermissions
        {
            get => this.vaultPermissions;
            set => this.vaultPermissions = value ?? Array.Empty<ConnectionPermission>();
        }

        public bool VersionManagementSetToAutomatic { get; set; }

        public DataSourceSettings Clone()
        {
            return SerializationManager.LoadObjectFromString<DataSourceSettings>(this.ToXml(SerializationMode.Full), true);
        }

        public PermissionDataSourceSecurityRoleInfo GetPermissions(SecurityRoleDataSourceRight right)
        {
            var permission = this.Permissions.FirstOrDefault(p => p.Right == right);
            return new PermissionDataSourceSecurityRoleInfo(right)
            {
                Override = permission?.Override ?? SecurityRoleOverride.Default,
                Roles = permission?.Roles
            };
        }

        public PermissionSecurityRoleInfo GetVaultPermissions(SecurityRoleRight right)
        {
            var roleInfo = new PermissionSecurityRoleInfo(right);
            roleInfo.FromPermission(this.VaultPermissions.FirstOrDefault(p => p.Right == right));
            return roleInfo;
        }

        /// <summary>
        /// Replaces the vault permission of the role info's right; a custom override without roles
        /// falls back to the default.
        /// </summary>
        public void SetVaultPermissions(PermissionSecurityRoleInfo roleInfo)
        {
            if (roleInfo == null)
            {
                return;
            }

            if (roleInfo.Override == SecurityRoleOverride.Custom && (roleInfo.Roles == null || roleInfo.Roles.Length == 0))
            {
                roleInfo.Override = SecurityRoleOverride.Default;
            }

            this.VaultPermissions = this.VaultPermissions.Where(p => p.Right != roleInfo.Right).Append(roleInfo.ToPermission()).ToArray();
        }

        public bool IsExcludedType(string typeID)
        {
            return this.ExcludedTypes.Contains(typeID, StringComparer.OrdinalIgnoreCase);
        }

        public DataSourceSettingsEntity ToDataSourceSettingsEntity()
        {
            return RDMSBusinessHelper.ToDataSourceSettingsEntity(this);
        }

        public TimeBasedUsageSettings ToTimeBasedUsageSettings()
        {
            return new TimeBasedUsageSettings
            {
                SelectedDayOfWeek = this.SelectedDayOfWeek,
                TimeBasedUsageDays = this.TimeBasedUsageDays,
                TimeBasedUsageEndTime = this.TimeBasedUsageEndTime,
                TimeBasedUsageHours = this.TimeBasedUsageHours,
                TimeBasedUsageStartTime = this.TimeBasedUsageStartTime
            };
        }

        public string ToXml(SerializationMode mode = SerializationMode.Default)
        {
            return SerializationManager.SaveObjectToString(this);
        }

        /// <summary>
        /// Duo two-factor needs its host, integration key and secret key.
        /// </summary>
        public bool ValidateDuoSettings()
        {
            return !string.IsNullOrWhiteSpace(this.DuoAPIHostname) && !string.IsNullOrWhiteSpace(this.DuoIntegrationKey) && !string.IsNullOrWhiteSpace(this.DuoSecretKey);
        }

        #region Settings the macOS editor reads and writes

        public AddEntryMode AddEntryMode { get; set; }

        public bool AllowAccessCliDPS { get; set; }

        public bool AllowAccessLauncher { get; set; }

        public bool AllowAccessLinuxRDM { get; set; }

        public bool AllowAccessWebDPS { get; set; }

        public bool AllowSharedTemplates { get; set; }

        public int AutoCheckInAfter { get; set; }

        /// <summary>
        /// Checked-out entries are checked in again after AutoCheckInAfter minutes.
        /// </summary>
        public bool IsAutoCheckIn { get; set; }

        public bool DisableUserVaultExport { get; set; }

        /// <summary>
        /// The default password template may not be left for a weaker one.
        /// </summary>
        public bool ForceDefaultPasswordTemplate { get; set; }

        /// <summary>
        /// Where every user's account settings are saved; Default leaves the choice to the user.
        /// </summary>
        [DefaultValue(MyAccountSettingsSaveLocation.Default)]
        public MyAccountSettingsSaveLocation ForcedMyAccountSettingsSaveLocation { get; set; } = MyAccountSettingsSaveLocation.Default;

        /// <summary>
        /// Sessions are closed after AutomaticallyCloseSessionAfter minutes only when this is set.
        /// </summary>
        public bool IsAutomaticCloseSessionAfter { get; set; }

        public int AutomaticallyCloseSessionAfter { get; set; }

        public bool LoadSessionToolInSessions { get; set; }

        /// <summary>
        /// Whether sessions load their credential entries with them.
        /// </summary>
        public bool LoadCredentialsInSessions { get; set; }

        /// <summary>
        /// Whether the port is left out of the RDP entries' host shown to users.
        /// </summary>
        public bool HidePortInRDP { get; set; }

        /// <summary>
        /// Whether the application asks for its Google Authenticator code whatever the user's own setting.
        /// </summary>
        public bool ForceApplicationGoogleAuthentification { get; set; }

        public bool DaldevelSendRequirePassphrase { get; set; }

        /// <summary>
        /// The status (and its message) every entry of the data source is given; null leaves each
        /// entry's own.
        /// </summary>
        public string ForceDefaultStatus { get; set; }

        public string ForceDefaultStatusMessage { get; set; }

        /// <summary>
        /// Shown to Linux users whose version is below the minimal (or above the maximal) version.
        /// </summary>
        [DefaultValue("")]
        public string MinimalLinuxVersionMessage { get; set; } = string.Empty;

        [DefaultValue("")]
        public string MaximalLinuxVersionMessage { get; set; } = string.Empty;

        public int CommentMinimumLength { get; set; }

        public int CustomUserPasswordMinimumLength { get; set; }

        public int CustomUserPasswordMinimumLowercase { get; set; }

        public int CustomUserPasswordMinimumNumeric { get; set; }

        public int CustomUserPasswordMinimumSymbols { get; set; }

        public int CustomUserPasswordMinimumUppercase { get; set; }

        public PasswordPwnedUsage CustomUserPasswordPwnedUsage { get; set; }

        public string CustomUserPasswordTemplateID { get; set; }

        public PasswordComplexityTemplateUsage CustomUserPasswordTemplateUsage { get; set; } = PasswordComplexityTemplateUsage.None;

        public DataSourceVariable[] DataSourceVariables { get; set; }

        public string DefaultHtmlWelcomePage { get; set; }

        /// <summary>
        /// Whether users get DefaultHtmlWelcomePage whatever their own welcome page.
        /// </summary>
        public bool ForceDefaultHtmlWelcomePage { get; set; }

        public string DefaultTemplatePath { get; set; }

        public bool DaldevelGatewayRecordingEnabled { get; set; }

        public VaultRootLabel DefaultVaultRootLabel { get; set; }

        public bool DisableAutoUpdateLinux { get; set; }

        public bool DisableDefaultTemplatesEditing { get; set; }

        public bool DisableExportVaultMenus { get; set; }

        public bool DisableWebsiteCredentialAutoFillAfterDelay { get; set; }

        public bool EnableConnectionStates { get; set; }

        public bool FlagAsClosed { get; set; }

        public ForbiddenPasswordUsage ForbiddenPasswordUsage { get; set; }

        public bool ForbiddenPasswordsCaseSensitive { get; set; }

        public string ForbiddenPasswordsCompressedString { get; set; }

        public ForbiddenPasswordVerificationMode ForbiddenPasswordsVerificationMode { get; set; }

        public string RDMInstallerPathLinux { get; set; }

        public string RecordingServerAuthenticationToken { get; set; }

        public int RecordingServerCommunicationPort { get; set; }

        public bool RecordingServerEnabled { get; set; }

        public string RecordingServerName { get; set; }

        public string RecordingStoragePath { get; set; }

        public string SafeLicenses { get; set; }

        public bool UseRoleSecurity { get; set; }

        #endregion
    }
}
