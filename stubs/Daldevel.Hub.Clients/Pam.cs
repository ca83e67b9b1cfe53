// Stand-in for the maker's Hub client SDK: the PAM data the Hub keeps (checkout policies, account lifecycle
// policies, password-reset schedules, JIT templates, privileged-access risks, scripts).
namespace Daldevel.Hub.Clients
{
    public class PamCheckoutPolicy
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public PamCheckoutMode CheckoutMode { get; set; }
        public CheckoutReasonMode CheckoutReasonMode { get; set; }
        public CheckoutTicketNumberMode CheckoutTicketNumberMode { get; set; }
        public CheckoutApprovalMode CheckoutApprovalMode { get; set; }
        public CheckoutMFAMode CheckoutMFAMode { get; set; }
        public AllowCheckoutOwnerAsApproverOptions AllowCheckoutOwnerAsApprover { get; set; }
        public int CheckoutTime { get; set; }
        public int MaxCheckoutTime { get; set; }
        public TriStateBoolean TerminateSessionsOnCheckIn { get; set; }
        public TriStateBoolean AllowCheckoutExtensions { get; set; }
        public CheckoutApprovalMode RequireApprovalForExtensions { get; set; }
        public int MaxExtensionTime { get; set; }
    }

    public class PamPasswordResetInfo
    {
        public DayOfWeek DayOfWeek { get; set; }
        public DayOfWeek[] DaysOfWeek { get; set; }
        public DateTime? EndDate { get; set; }
        public int EveryX { get; set; }
        public RecurrencePosition Position { get; set; }
        public RecurrenceMode RecurrenceMode { get; set; }
        public DateTime? ScheduleAtDateTime { get; set; }
        public int ScheduleFrequency { get; set; }
        public PamResetPasswordFrequencyUnit ScheduleFrequencyUnit { get; set; }
        public ResetPasswordScheduleMode ScheduleMode { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? StartDateTimeUtc { get; set; }
        public int Version { get; set; }
    }

    public class HubPamAccountLifecyclePolicy { public Guid Id { get; set; } public PamAccountLifecyclePolicy Data { get; set; } }

    public class PamAccountLifecyclePolicy
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsBuiltIn { get; set; }
        public bool IsDefault { get; set; }
        public PamCheckInActionConfiguration CheckInAction { get; set; }
        public PAMHeartbeatConfiguration Heartbeat { get; set; }
        public PamResetPasswordConfiguration ResetPassword { get; set; }
        public PamPasswordTemplateConfiguration PasswordTemplate { get; set; }
        public PamPropagationConfiguration Propagation { get; set; }
    }

    public class PamCheckInActionConfiguration { public CheckInAction[] Actions { get; set; } public CheckInActionMode Mode { get; set; } }

    public class PAMHeartbeatConfiguration
    {
        public HeartbeatScheduleMode Mode { get; set; }
        public HeartbeatFrequencyUnit FrequencyUnit { get; set; }
        public int Frequency { get; set; }
        public string ScheduleAtDateTime { get; set; }
    }

    public class PamResetPasswordConfiguration
    {
        public ResetPasswordScheduleMode ScheduleMode { get; set; }
        public PamResetPasswordFrequencyUnit ScheduleFrequencyUnit { get; set; }
        public int ScheduleFrequency { get; set; }
        public string ScheduleAtDateTime { get; set; }
        public PamPasswordResetInfo PasswordResetInfo { get; set; }
    }

    public class PamPasswordTemplateConfiguration { public PasswordTemplateMode Mode { get; set; } public string TemplateID { get; set; } }

    public class PamPropagationConfiguration { public PropagationResolutionMode ResolutionMode { get; set; } public ICollection<Guid> ScriptConfigurationIds { get; set; } = new List<Guid>(); }

    public class HubPamPrivilegedAccessRisk { public Guid Id { get; set; } public string Data { get; set; } public HubPamPrivilegedAccessRiskMetadata Metadata { get; set; } = new(); }

    public class HubPamPrivilegedAccessRiskMetadata { public string Name { get; set; } public PamConnectionType ProviderType { get; set; } public bool IsActive { get; set; } public bool IsBuiltIn { get; set; } }

    public class HubPamSshJitTemplate { public Guid Id { get; set; } public string Data { get; set; } public PamSshJitTemplateMetadata Metadata { get; set; } = new(); }

    public class PamSshJitTemplateMetadata { public string Name { get; set; } public bool IsDefault { get; set; } }

    public class HubScriptInfo { public Guid Id { get; set; } public string Data { get; set; } }

    /// <summary>What an account discovery scan looks for; the domain containers are kept encrypted.</summary>
    public class PAMAccountDiscoveryConfiguration
    {
        public List<string> Groups { get; set; }
        public List<string> Roles { get; set; }
        public AzureSearchMode AzureSearchMode { get; set; }
        public AWSCredentialMode AwsCredentialMode { get; set; }
        public List<string> EncryptedDomainContainers { get; set; }
        public bool IgnoreSystemUsers { get; set; }
    }

    public enum AzureSearchMode { All }

    public enum AWSCredentialMode { Iam }

    public class HubPamAnyIdentityTemplate { public Guid Id { get; set; } public string Name { get; set; } public string Data { get; set; } }

    public class HubPamScriptTemplate { public Guid Id { get; set; } public string Name { get; set; } public string Data { get; set; } }

    /// <summary>The PAM part of an entry's metadata.</summary>
    public class PamEntryMetadata
    {
        public Guid? AnyIdentityTemplateId { get; set; }
        public int PamType { get; set; }
    }

    public enum TriStateBoolean { Off, On, Mandatory }
    public enum PamCheckoutMode { Default, Never, MandatoryOnElevationOnly }
    public enum CheckoutReasonMode { Default, Disabled, Optional, Required }
    public enum CheckoutTicketNumberMode { Default, Disabled, Required }
    public enum CheckoutApprovalMode { Default, Disabled, NoApproval, Required }
    public enum CheckoutMFAMode { Default, Disabled, Required }
    public enum AllowCheckoutOwnerAsApproverOptions { Default, EnabledByDefault }
    public enum DayOfWeek { Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday }
    public enum RecurrencePosition { First, Second, Third, Fourth, Last }
    public enum RecurrenceMode { None, Hourly, EveryXDay, EveryWeekDay, EveryXWeek, EveryXWeekOnSelectedDays, EveryXMonthOnDay, EveryXMonthOnDayOfWeek, EveryXYearOnMonthDay, EveryXYearOnDayOfWeekMonth }
    public enum PamResetPasswordFrequencyUnit { Days, Hours, Minutes, Months, Weeks }
    public enum ResetPasswordScheduleMode { Default, Disabled, Custom }
    public enum HeartbeatScheduleMode { Default, Disabled, Custom }
    public enum HeartbeatFrequencyUnit { Day, Hour, Minute }
    public enum CheckInAction { ResetPassword, TerminateSessions }
    public enum CheckInActionMode { Default, Custom }
    public enum PasswordTemplateMode { Default, Custom }
    public enum PropagationResolutionMode { Default, Custom }

    public enum PamConnectionType
    {
        None, Unknown, Account, Active_Directory, ActiveDirectory, ActiveDirectoryAccount, All, AnyIdentity, AwsIam, AzureAccount,
        AzureAD, AzureAd, AzureAD_Account, AzureADUser, BeyondTrust, Certificate, checkoutPasswordDefault, CiscoHost,
        CiscoPasswordManager, ClientCertificate, Credential, Credentials, Custom, CyberArk, Delinea, DomainUser, Folder, Gateway,
        GenericAccount, Google_Account, Group, HubCredential, HubProvider, JumpBox, LocalUser, ManagedWindowsAccount, MongoDB,
        MsSql, MySql, MySqlUser, Okta_Account, OnePassword_Account, Oracle, OracleUser, PamActiveDirectory, PamAzureEntraId,
        PAMJustConnect, PamPasswordVaultGroup, PAMRoot, PasswordDefault, PostgreSQL, ProxyMacroCommand, RemoteSession, SqlServer,
        Ssh, SshConfig, SshKey, Standalone, TLSCertificate, UsernameSshKey, UsernameSshPassword, Vault, VaultFolder,
        WindowsDomainAdmin, WindowsLocalAccount, WindowsPam,
    }
}
