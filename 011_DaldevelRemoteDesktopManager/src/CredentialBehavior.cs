using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialEntryAction
    {
        Default,
        View,
        CopyPassword,
        ViewDashboard,
        Edit,
        ViewPassword
    }

    public enum CredentialCategory
    {
        General,
        External
    }

    public enum CredentialCopyOptionMode
    {
        Default,
        All,
        SingleAction,
        DualAction
    }

    public enum CredentialHostResolvingSource
    {
        Default,
        Root,
        MyAccountSettings,
        Reference
    }

    [ProductFeatureTarget]
    public enum CredentialInheritedMode
    {
        Default,
        Parent,
        Folder
    }

    /// <summary>
    /// Default is 0, so an unset credential setting reads as Default rather than None.
    /// </summary>
    [ProductFeatureTarget]
    public enum CredentialMode
    {
        Default,
        None,
        SameAsManagement,
        SessionCredentials,
        PromptForCredentials,
        CustomCredentials,
        CredentialRepository,
        MyPersonalCredentials
    }

    public enum CredentialResolveMode
    {
        NotResolve,
        Resolve,
        ResolveSilently
    }

    /// <summary>
    /// The values are implicit, so a new provider must be appended after KeeperEnterprise.
    /// Inserting one earlier would shift every stored value.
    /// </summary>
    [ProductFeatureTarget]
    public enum CredentialResolverConnectionType
    {
        Default,
        KeePass,
        LastPass,
        PasswordSafe,
        OnePassword,
        RoboForm,
        ChromePasswordManager,
        FirefoxPasswordManager,
        WindowsVault,
        PasswordVaultManager,
        AddOn,
        SecretServer,
        DataVault,
        ConnectionString,
        PrivateKey,
        Passwordstate,
        PleasantPasswordServer,
        AuthAnvilPasswordServer,
        ManagedEngine,
        AppleKeychain,
        CyberArk,
        PMPro,
        DPS,
        PasswordBox,
        PassPortal,
        OTP,
        OneTimeCodeList,
        Custom,
        LAPS,
        Dashlane,
        TeamPass,
        TrueKey,
        StickyPassword,
        Hub,
        OnePasswordTeam,
        ZohoPassword,
        BeyondTrustPasswordSafe,
        SecurityPattern,
        CyberArkAim,
        PasswordList,
        TPAM,
        AzureVault,
        Bitwarden,
        MatesoPasswordSafe,
        HashiCorpVault,
        KeeperEnterprise
    }

    /// <summary>
    /// The order sets the stored numbers, with SessionSpecific as 0. Add new modes at the end only.
    /// </summary>
    [ProductFeatureTarget]
    public enum CredentialSourceMode
    {
        SessionSpecific,
        CredentialEntry,
        Embedded,
        Parent,
        Inherited,
        MyDefault,
        Personal,
        None,
        Prompt,
        CurrentSession,
        SameAsManagement,
        PrivateVaultSearch,
        SpecifyAtExecution
    }

    public enum CustomCredentialMode
    {
        PowerShell,
        Link
    }
}
