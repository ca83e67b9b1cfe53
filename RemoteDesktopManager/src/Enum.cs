/*
 * Defines numeric codes for many settings and results, covering CyberArk and Intel AMT options,
 * tree and view modes, contacts, data entries, Duo outcomes, macro and export results. Days and
 * DebugLevel are [Flags] enums, whose values combine with bitwise OR. Most other enums number
 * their members implicitly from 0, so a member's number is its position. Aliases written with =
 * reuse an existing number. A member declared after a trailing alias continues from that alias's
 * number and collides with an earlier member.
 */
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
        V10,
        V9_10,
        CyberArkAim,
        CyberArkPrivileged,
        Version_10,
        RestV10,
        RestV9,
        Invalid,
        V96,
        Auto,
        Latest,
        CyberArkPrivilegeVault,
        PrivilegeCloud,
        CyberArkPrivilegeCloud,
        PrivilegeCloudShared,
        WebServices,
        Latest1000691,
        Legacy,
        Version9,
    }

    public enum CyberArkAuthenticationMode
    {
        /// <summary>
        /// CyberArk is 0, so a zero value means CyberArk authentication. Password, the last
        /// implicit member, is 15.
        /// </summary>
        CyberArk,
        Windows,
        Ldap,
        Radius,
        CyberArkSso,
        WebAccess,
        Certificate,
        AWSIAMRole,
        WindowsNT,
        SAML,
        PKI,
        Invalid,
        Push,
        Sql,
        Native,
        Password,
        /// <summary>
        /// These three aliases reuse 0, 2 and 3. A member added after RADIUS would take 4, the
        /// value of CyberArkSso, so new modes belong before Cyberark.
        /// </summary>
        Cyberark = CyberArk,
        LDAP = Ldap,
        RADIUS = Radius,
    }

    public enum CyberArkDomainField
    {
        Default,
        Address,
        Domain,
        LogonDomain,
        Custom,
        Name,
        UserDefinedCustomField,
        RemoteMachine,
        CustomField,
        CustomField4,
        Invalid,
        OtherFieldName,
    }

    public enum CyberArkDomainSearchMethod
    {
        Default,
        /// <summary>
        /// None is 1, distinct from Default at 0, so a zero value is Default, not None.
        /// </summary>
        None,
        Field,
        Name,
        Connector,
        Disable,
        OtherField,
        ByCustomField,
        Invalid,
        SamAccountType,
        Custom,
        UsingCustomCode,
        CyberArkDomainField,
        CustomFields,
    }

    public enum IntelAMTAuthMethodType
    {
        /// <summary>
        /// Default is 0, so a zero value selects neither Digest (1) nor Kerberos (2).
        /// </summary>
        Default,
        Digest,
        Kerberos
    }

    public enum IntelAMTKVMRedirectionType
    {
        /// <summary>
        /// Default is 0 and NoRedirection is 1, so a zero value is not the same as choosing no
        /// redirection.
        /// </summary>
        Default,
        NoRedirection,
        TCPRedirection,
        TLSRedirection,
        Direct,
        SecureUsb,
        WebSocket,
        RFBOverTLS,
    }

    /// <summary>
    /// These are explicit byte codes rather than a sequence, so the declaration order does not
    /// match the numbers. Reset is 0x10 and PowerUp is 0x11.
    /// </summary>
    public enum IntelAMTPowerCommand : byte
    {
        /// <summary>
        /// The underlying type is byte, so a new code above 255 will not compile. Casting a member
        /// to int gives its code unchanged, for example PowerDown gives 0x12.
        /// </summary>
        PowerUp = 0x11,
        PowerCycle = 0x13,
        PowerDown = 0x12,
        Reset = 0x10
    }

    public enum IntelAMTWebSecurityType
    {
        /// <summary>
        /// Default is 0, so a zero value selects neither Http (1) nor Https (2).
        /// </summary>
        Default,
        Http,
        Https
    }

    public enum ConnectionTreeMode
    {
        /// <summary>
        /// The Favorite alias at the end shares 2 with Favorites. A member added after it would
        /// take 3, the value of Normal.
        /// </summary>
        Default,
        PrivateVault,
        Favorites,
        Normal,
        Vault,
        Connection,
        Private,
        ConnectionSelection,
        FavoriteCustomFolder,
        Global,
        File,
        PAM,
        SelectDirectory,
        Candidate,
        Lazy,
        Personal,
        SingleSelect,
        PasswordList,
        PrivateVaultPasswordList,
        AddSavedSessionSelector,
        Favorite = Favorites,
    }

    public enum ConnectionViewMode
    {
        /// <summary>
        /// EntryList is 0 and Default is 10, so a zero value of this type means EntryList.
        /// </summary>
        EntryList,
        Custom,
        Running,
        Favorites,
        PrivateVault,
        Private,
        All,
        Global,
        FilteredView,
        Folder,
        Default,
        Group,
        List,
        Raw,
        Normal,
        Search,
        ConnectionPicker,
        Vault,
        Standard,
        PrivateConnection,
        GlobalVault,
        SystemVault,
        Credential,
        PowerShell,
        Tree,
        Dashboard,
        RawConnectionList,
        AllSessions,
        None,
        ConnectionTree,
        Directory,
        Disabled,
        Folders,
        Chronological,
        Full,
        General,
        DataSource,
        Mixed,
        Unknown,
        Name,
        /// <summary>
        /// Favorite and CustomFolder both reuse 3, the value of Favorites, so all three names
        /// compare equal. A member added after them would take 4, the same as PrivateVault.
        /// </summary>
        Favorite = Favorites,
        CustomFolder = Favorites,
    }

    public enum ConnectionWatch
    {
        /// <summary>
        /// Inherited is 0, so a zero value means Inherited rather than None (1).
        /// </summary>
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
        /// <summary>
        /// Customer is 2 and Company is 3 here, while GroupConnectionType gives Customer 7, so
        /// numbers are not shared between the two enums.
        /// </summary>
        Default,
        Employee,
        Customer,
        Company,
        Supplier,
        Familly,
        Support,
        Standard,
        Remote,
        Site,
        Team,
        None,
        PresenceTeam,
        ContactOrAll,
        Web,
        WindowsRDP,
        Document,
        Image,
        Video,
        Generic,
        RDP,
        Contact,
    }

    public enum ContactMode
    {
        Default,
        Link,
        Dynamic,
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
        CustomField5,
        Custom1,
        /// <summary>
        /// Count is 6, the number of members before it including Custom1. It keeps matching that
        /// count only while new members are added above it.
        /// </summary>
        Count,
    }

    [ProductFeatureTarget]
    public enum CustomInstallerStatus
    {
        /// <summary>
        /// Created is 0, so a zero value reads as Created. Fail is 2 and Success is 3.
        /// </summary>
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
        /// <summary>
        /// Default is the last member, 4, so a zero value means ProprietaryChallengeResponse.
        /// </summary>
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
        /// <summary>
        /// The three OpenUrl members (2 to 4) have no match in GroupEntryAction. As a result
        /// CopyPassword is 5 here but 2 there, so values cannot be cast between the two enums.
        /// </summary>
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
        Other,
        Misc,
        Emergency,
        Credentials,
        Identity,
        Any,
        None,
        Web,
        Personal,
        Bank,
        Account,
        Security,
        Miscellaneous,
        Common,
        IT,
        Network,
        Internet,
        HasValue,
        Value,
        ItAssetManagement,
        /// <summary>
        /// This alias differs from ItAssetManagement only in letter case and shares its 20.
        /// </summary>
        ITAssetManagement = ItAssetManagement,
    }

    [ProductFeatureTarget]
    public enum DataEntryConnectionType
    {
        /// <summary>
        /// Default is 0 and Credential is 1. WalletSocialSecurity, the last implicit member, is
        /// 125.
        /// </summary>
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
        DoorEntryCode,
        None,
        SerialNumber,
        Login,
        Bank,
        Account,
        Other,
        DoorCode,
        FireArm,
        IPList,
        ITAsset,
        InsuranceNumber,
        Vehicle,
        WebLogin,
        Software,
        RemoteDesktop,
        OTP,
        WebCredentials,
        Server,
        Computer,
        Browser,
        Email,
        Router,
        BankCard,
        ApplicationAutomation,
        SafeDeposit,
        SendKeys,
        SendKey,
        Inherit,
        DoorAccess,
        LinkedConnection,
        LinkedSendKeys,
        AlarmInformation,
        OtherInformation,
        ApplicationEmbedded,
        WebBrowser,
        WalletKir,
        WalletOnePassword,
        WalletGeneric,
        RTF,
        SerialKey,
        OnlineWebPage,
        HealthInsurance,
        SoftwareLicense,
        Ssn,
        WifiPassword,
        DatabaseConnection,
        Command,
        Script,
        Url,
        SSH,
        Note,
        File,
        LoginAccount,
        PassKey,
        KeyPair,
        KBDLayout,
        FormFiller,
        CommandCopy,
        ShellExecution,
        URLCopy,
        KeeperRecord,
        BitwardenItem,
        KeeperFile,
        OnePassWordFile,
        OnePassWordSshKey,
        Executable,
        ExecutableWithDPISettings,
        ExecutableWithAdministratorOptions,
        OfflineDataEntry,
        TeleportOffline,
        SocialSecurity,
        Browsing,
        Password,
        LoginValue,
        PrivateKey,
        CryptoKey,
        AdvancedCredentials,
        Template,
        AlarmSettings,
        Standard,
        GenericUserPass,
        Simple,
        BitcoinWallet,
        Notes,
        WebSite,
        WirelessNetwork,
        EmailMessage,
        LoginWebpage,
        Secret,
        TravelInformation,
        OneLine,
        BitcoinCold,
        EmailSendEmail,
        DaldevelDataSource,
        WebPassword,
        WiFiSetting,
        License,
        DataEntry,
        MacKeyChain,
        OnePasswordGeneric,
        Empty,
        Json,
        TravelInsurance,
        DriverLicence,
        WalletSocialSecurity,
        /// <summary>
        /// The four aliases reuse 105, 1, 10 and 26. A member added after Others would take 27, the
        /// value of DoorCode, so new kinds belong before Website.
        /// </summary>
        Website = WebSite,
        Credentials = Credential,
        SecureNotes = SecureNote,
        Others = Other,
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
        /// <summary>
        /// DriverLicense is 0 here but 17 in DataEntryConnectionType, so wallet values cannot stand
        /// in for connection types of the same name.
        /// </summary>
        DriverLicense,
        SocialSecurityNumber,
        Membership,
        Kir,
        OnePassword,
        Generic,
    }

    public enum DataReportParamDataType
    {
        /// <summary>
        /// Unused is 0, so a zero value means Unused rather than Text (1).
        /// </summary>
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
        /// <summary>
        /// Each weekday is one bit, so a day is tested with a bitwise AND, for example (value &amp;
        /// Days.Friday) != 0.
        /// </summary>
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64,
        /// <summary>
        /// None and Never are bits of their own, not 0. A value of 0 therefore matches no member,
        /// and None can combine with days, for example Monday | None gives 129.
        /// </summary>
        None = 128,
        Never = 256,
    }

    /// <summary>
    /// Each level is its own bit, and they are combined with bitwise OR. A new level must take the
    /// next unused power of two, 65536.
    /// </summary>
    [Flags]
    public enum DebugLevel
    {
        /// <summary>
        /// Debug through NativeMessaging are the powers of two from 1 to 32768, one bit each,
        /// sixteen levels in all.
        /// </summary>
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
        NativeMessaging = 32768,
        Error = 65536,
        Off = 65537,
        Critical = 65538,
        Warning = 65539,
        Low = 65540,
        All = 65541,
        Info = 65542,
        DataSourceCPU = 65543,
        DataSource = 65544,
        Database = 65545,
        Verbose = 65546,
        Detail = 65547,
        High = 65548,
        Default = 65549,
        SlowProcess = 65550,
        Authentication = 65551,
        Debug_1 = 65552,
        Information = 65553,
        BrarovanSdk = 65554,
        _A = 65555,
        WebRequest = 65556,
        WebApi = 65557,
        Application_NetworkTraffic = 65558,
        Basic = 65559,
        BrowserExtension = 65560,
        Normal = 65561,
        Medium = 65562,
        Trace = 65563,
        Middle = 65564,
        Max = 65565,
        Standard = 65566,
        Plugin = 65567,
        Profiler = 65568,
        Silent = 65569,
        Offline = 65570,
        Connection = 65571,
        Server = 65572,
        Context = 65573,
        TreeView = 65574,
        Diagnostic = 65575,
        Full = 65576,
        ApiCallTrace = 65577,
        ApiIndepthTrace = 65578,
        DebugDbLevel = 65579,
        None = 65580,
        Profiling = 65581,
        File = 65582,
        Fatal = 65583,
        EnableAll = 65584,
        Another = 65585,
    }

    /// <summary>
    /// This is a three-state boolean where Default (0) means the value is not set locally, as
    /// distinct from False.
    /// </summary>
    [ProductFeatureTarget]
    public enum DefaultBoolean
    {
        /// <summary>
        /// False is 2, not 0, so a bool cannot be mapped here by its number: true would become 1
        /// (True), but false would become 0 (Default).
        /// </summary>
        Default,
        True,
        False,
        /// <summary>
        /// Unspecified, Null, DefaultConstant, DataSource, Inherited and Auto all share 0. Yes and
        /// Enabled share 1, and No shares 2. Because these values are explicit, their order below
        /// has no effect.
        /// </summary>
        Unspecified = Default,
        Null = Default,
        DefaultConstant = Default,
        Yes = True,
        No = False,
        DataSource = Default,
        Inherited = Default,
        Auto = Default,
        Enabled = True,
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
        Html,
        None,
        RichText,
        /// <summary>
        /// Rtf reuses 1, the value of RTF, while RichText is a separate member with the value 5.
        /// </summary>
        Rtf = RTF,
    }

    public enum DirectoryServicesResultStatus
    {
        /// <summary>
        /// Unknown is 0 and Ok is 1, so a zero value reads as Unknown rather than Ok.
        /// </summary>
        Unknown,
        Ok,
        NullParams,
        PrincipalNotFound,
        PrincipalServerDownException,
        DirectoryServicesCOMException
    }

    public enum DoubleClickActions
    {
        /// <summary>
        /// SelectTemplate is 0, so a zero value means SelectTemplate. Connect is 9.
        /// </summary>
        SelectTemplate,
        SelectSubConnection,
        ReconnectWithSelectedTemplate,
        ReconnectWithForm,
        defaut,
        templates,
        PromptForConnection,
        LaunchInternalConnection,
        Browse,
        Connect,
        OpenSubConnection,
        OpenDefaultTemplate,
        SelectOpenInSubConnection,
        OpenUsingTemplate,
    }

    public enum DuoAuthenticationStatus
    {
        /// <summary>
        /// Allow is 0 and Deny is 1, so a zero value of this type compares equal to Allow.
        /// </summary>
        Allow,
        Deny,
        Waiting,
        Pending,
        WaitingForAnswer,
        Authenticated,
        Exception,
    }

    public enum DuoAuthenticationStatusAttempt
    {
        Calling,
        Answered,
        Pushed,
        PushFailed,
        Timeout,
        Fraud,
        /// <summary>
        /// Allow is 6 and Deny is 8 here, while DuoAuthenticationStatus uses 0 and 1, so numbers do
        /// not carry over between the two enums.
        /// </summary>
        Allow,
        Bypass,
        Deny,
        LockedOut,
        Sent,
        ExceedTries,
        InvalidTXID,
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
        Sms,
        Call,
        Passcode,
        Null,
        /// <summary>
        /// These aliases share 1, 2 and 3 with Push, Phone and Sms, so parsing the exact name
        /// "push" or "sms" gives the same value as the capitalized member. Null (6) is a separate
        /// member from None (0).
        /// </summary>
        push = Push,
        phone = Phone,
        SMS = Sms,
        sms = Sms,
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
        Error,
        Success,
        /// <summary>
        /// Ok reuses 0 with OK, while Success is a separate member with the value 5, so a check
        /// against OK does not match Success.
        /// </summary>
        Ok = OK,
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
        /// <summary>
        /// LogSilent is 0, so a zero value means LogSilent. Log, the last member, is 5.
        /// </summary>
        LogSilent,
        LogDebug,
        ErrorHandling,
        Debug,
        LogSilentErrorWithoutErrorHandling,
        Log,
    }

    public enum ExecuteMacroScriptMode
    {
        /// <summary>
        /// Default is 0 and Native, the last member, is 28.
        /// </summary>
        Default,
        InPreviousWindow,
        InTabPage,
        ExecuteAgainstOpened,
        Embedded,
        AsEmbeddedPanel,
        ScriptWindow,
        EmbeddedTerminal,
        CurrentTabPage,
        UserAction,
        ConnectionAndTerminal,
        Execute,
        ForceExecuteInDesktopWindow,
        ExecuteInConnection,
        ExistingWindowIfAvailable,
        NewConnectionTab,
        Pick,
        Edit,
        Login,
        CurrentInterface,
        CurrentTab,
        PreviousWindow,
        ExecuteMacro,
        ExecuteScripInCurrentTab,
        UI,
        Shared,
        ExecuteWaitingForSessionConnect,
        ConnectTool,
        Native,
    }

    public enum ExportDocumentResult
    {
        /// <summary>
        /// Canceled (0) and Cancel (6) are distinct members, as are Saved (2) and Success (4), and
        /// FailedUnknown (3), Failure (7) and Failed (8). A check against one of these names does
        /// not match the others.
        /// </summary>
        Canceled,
        Skipped,
        Saved,
        FailedUnknown,
        Success,
        NotSupported,
        Cancel,
        Failure,
        Failed,
    }

    public enum ExtensionStatus
    {
        /// <summary>
        /// NotInstalled is 0, so a zero value means not installed. None is 3.
        /// </summary>
        NotInstalled,
        Installed,
        OutOfDate,
        None,
        Obsolete,
        Updated,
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
        Female,
        /// <summary>
        /// None reuses 0, the value of Unspecified, so the two compare equal.
        /// </summary>
        None = Unspecified,
    }

    /// <summary>
    /// Allowed and Denied each come in single-address and masked forms. Reordering swaps the
    /// meaning of stored values.
    /// </summary>
    [ProductFeatureTarget]
    public enum InvalidIpFormat
    {
        /// <summary>
        /// AllowedSingle is 0, so a zero value of this type means an allowed single address.
        /// </summary>
        AllowedSingle,
        AllowedMasked,
        DeniedSingle,
        DeniedMasked
    }
}
