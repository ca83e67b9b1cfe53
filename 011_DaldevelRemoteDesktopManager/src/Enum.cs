using System;
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Default comes first (value 0), so an unset setting selects it rather than a specific API
    /// version.
    /// </summary>
    public enum CyberArkApiVersion
    {
        Default,
        V9,
        V10
    }

    public enum CyberArkAuthenticationMode
    {
        CyberArk,
        Windows,
        Ldap,
        Radius
    }

    public enum CyberArkDomainField
    {
        Default,
        Address,
        Domain,
        LogonDomain,
        Custom
    }

    public enum CyberArkDomainSearchMethod
    {
        Default,
        None,
        Field
    }

    public enum IntelAMTAuthMethodType
    {
        Default,
        Digest,
        Kerberos
    }

    public enum IntelAMTKVMRedirectionType
    {
        Default,
        NoRedirection,
        TCPRedirection,
        TLSRedirection
    }

    /// <summary>
    /// These are explicit byte codes rather than a sequence, so the declaration order does not
    /// match the numbers. Reset is 0x10 and PowerUp is 0x11.
    /// </summary>
    public enum IntelAMTPowerCommand : byte
    {
        PowerUp = 0x11,
        PowerCycle = 0x13,
        PowerDown = 0x12,
        Reset = 0x10
    }

    public enum IntelAMTWebSecurityType
    {
        Default,
        Http,
        Https
    }

    public enum ConnectionTreeMode
    {
        Default,
        PrivateVault,
        Favorites
    }

    public enum ConnectionViewMode
    {
        EntryList,
        Custom,
        Running,
        Favorites,
        PrivateVault
    }

    public enum ConnectionWatch
    {
        Inherited,
        None,
        All,
        Self
    }

    /// <summary>
    /// The values are implicit, so renaming is harmless but reordering changes what stored numbers
    /// mean.
    /// </summary>
    [ProductFeatureTarget]
    public enum ContactConnectionType
    {
        Default,
        Employee,
        Customer,
        Company,
        Supplier,
        Familly,
        Support
    }

    public enum ContactMode
    {
        Default,
        Link
    }

    /// <summary>
    /// CustomField1 is 0, so the number is one less than the field's suffix.
    /// </summary>
    public enum CustomFields
    {
        CustomField1,
        CustomField2,
        CustomField3,
        CustomField4,
        CustomField5
    }

    [ProductFeatureTarget]
    public enum CustomInstallerStatus
    {
        Created,
        InProgress,
        Fail,
        Success
    }

    public enum CustomReportScriptMode
    {
        PowerShell,
        Link
    }

    public enum CustomReportToolType
    {
        ConnectionList,
        CustomConnectionList,
        Log
    }

    public enum BRAROVANAuthicationMode
    {
        Database,
        Domain,
        Custom,
        LocalMachine
    }

    public enum DamewareAuthentificationMode
    {
        ProprietaryChallengeResponse,
        NTChallengeResponse,
        EncryptedWindowsLogon,
        SmartCardLogon,
        Default
    }

    public enum DashboardTileStyle
    {
        DarkBlue,
        Blue,
        DarkGreen,
        Orange,
        Red,
        Yellow
    }

    public enum DataEntryAction
    {
        Default,
        View,
        OpenUrlDefault,
        OpenUrlExternal,
        OpenUrlEmbedded,
        CopyPassword,
        ViewDashboard,
        Edit
    }

    public enum DataEntryCategory
    {
        General,
        Other
    }

    [ProductFeatureTarget]
    public enum DataEntryConnectionType
    {
        Default,
        Credential,
        CreditCard,
        Alarm,
        BankInfo,
        TravelInfo,
        Custom,
        AddOn,
        Serial,
        EmailAccount,
        SecureNote,
        Web,
        Passport,
        SafetyDeposit,
        Wallet,
        Wifi,
        ApplicationSendKey,
        DriverLicense,
        SocialSecurityNumber,
        Membership,
        DoorEntryCode
    }

    public enum DataEntryLoginType
    {
        Username,
        Email,
        UsernameOrEmail,
        Number,
        WindowsUserName,
        Other
    }

    public enum DataEntryTemplateGroup
    {
        Social,
        Banking,
        Email,
        Media,
        Business,
        Store
    }

    [ProductFeatureTarget]
    public enum DataEntryWalletType
    {
        DriverLicense,
        SocialSecurityNumber,
        Membership
    }

    public enum DataReportParamDataType
    {
        Unused,
        Text,
        Secured,
        Integer,
        Numeric,
        Date,
        DateTime,
        Guid
    }

    [ProductFeatureTarget]
    public enum DateTimeFormatMode
    {
        Default,
        US,
        Custom
    }

    /// <summary>
    /// The values are bit flags, so any set of days fits in one value. For example, Monday | Friday
    /// = 17, and all seven days = 127.
    /// </summary>
    [ProductFeatureTarget]
    [Flags]
    public enum Days
    {
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64
    }

    /// <summary>
    /// Each level is its own bit, and they are combined with bitwise OR. A new level must take the
    /// next unused power of two, 65536.
    /// </summary>
    [Flags]
    public enum DebugLevel
    {
        Debug = 1,
        ShowLogSilent = 2,
        StopWatch = 4,
        ProfileManager = 8,
        HttpBrowserLinker = 16,
        ChannelListener = 32,
        ConnectionCache = 64,
        OfflineMode = 128,
        LoadConnectionsDetailed = 256,
        OfflineSecurity = 512,
        JumpAgent = 1024,
        Embedded32 = 2048,
        DaldevelOnlineDrive = 4096,
        ActiveDirectory = 8192,
        Documentation = 16384,
        NativeMessaging = 32768
    }

    /// <summary>
    /// This is a three-state boolean where Default (0) means the value is not set locally, as
    /// distinct from False.
    /// </summary>
    [ProductFeatureTarget]
    public enum DefaultBoolean
    {
        Default,
        True,
        False
    }

    /// <summary>
    /// Each member names a setting whose enum value can fall back to a default. The order is
    /// implicit, so add new members at the end.
    /// </summary>
    public enum DefaultEnumPropertyKind
    {
        AutoUpdateType,
        DataSourceLocation,
        DefaultTabSelectedOnStart,
        DefaultTabSelectedOnConnection,
        DefaultTabSelectedOnItemSelect,
        DefaultConnectAction,
        RepositoryLocation,
        WindowsUITheme,
        RDPClientSpec,
        PowerShellMode,
        OfflineEngineType,
        DefaultDisplayMonitor,
        DefaultUndockedMonitor,
        DefaultCredentialEntryAction,
        DefaultGroupEntryAction,
        RDPScreenSizingMode
    }

    public enum DescriptionMode
    {
        Text,
        RTF,
        Url,
        Html
    }

    public enum DirectoryServicesResultStatus
    {
        Unknown,
        Ok,
        NullParams,
        PrincipalNotFound,
        PrincipalServerDownException,
        DirectoryServicesCOMException
    }

    public enum DoubleClickActions
    {
        SelectTemplate,
        SelectSubConnection
    }

    public enum DuoAuthenticationStatus
    {
        Allow,
        Deny,
        Waiting
    }

    public enum DuoAuthenticationStatusAttempt
    {
        Calling,
        Answered,
        Pushed,
        PushFailed,
        Timeout,
        Fraud,
        Allow,
        Bypass,
        Deny,
        LockedOut,
        Sent
    }

    public enum DuoAuthenticatorFactor
    {
        Auto,
        Push,
        Passcode,
        Sms,
        Phone
    }

    /// <summary>
    /// None is 0, so a zero value means no capability is available.
    /// </summary>
    [ProductFeatureTarget]
    public enum DuoCapability
    {
        None,
        Push,
        Phone,
        Sms
    }

    public enum DuoEnrollStatus
    {
        Success,
        Invalid,
        Waiting
    }

    public enum DuoPreAuthResult
    {
        Auth,
        Allow,
        Deny,
        Enroll
    }

    [ProductFeatureTarget]
    public enum DuoStatus
    {
        OK,
        InvalidOrMissingParameters,
        InvalidOrMissingParametersOrUsernameAlreadyExists,
        AuthorizationAndOrDateHeadersWereMissingOrInvalid,
        Error
    }

    public enum DuplicateEntryReportComparisonType
    {
        Name,
        ConnectionTypeAndHost,
        Percentage
    }

    [ProductFeatureTarget]
    public enum EventSubscriptionType
    {
        Connection,
        DataSourceSettings,
        Group,
        Todo,
        User,
        Role,
        UserLockedOut,
        ConnectionOpened,
        Repository,
        EntryExpiring
    }

    public enum ExecuteActionLogMode
    {
        LogSilent,
        LogDebug
    }

    public enum ExecuteMacroScriptMode
    {
        Default,
        InPreviousWindow,
        InTabPage,
        ExecuteAgainstOpened
    }

    public enum ExportDocumentResult
    {
        Canceled,
        Skipped,
        Saved
    }

    public enum ExtensionStatus
    {
        NotInstalled,
        Installed,
        OutOfDate
    }

    public enum FileViewStyle
    {
        ThumbNails,
        LargeIcons,
        SmallIcons,
        List,
        Details
    }

    [ProductFeatureTarget]
    public enum Gender
    {
        Unspecified,
        Male,
        Female
    }

    /// <summary>
    /// Allowed and Denied each come in single-address and masked forms. Reordering swaps the
    /// meaning of stored values.
    /// </summary>
    [ProductFeatureTarget]
    public enum InvalidIpFormat
    {
        AllowedSingle,
        AllowedMasked,
        DeniedSingle,
        DeniedMasked
    }
}
