namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which of the user's own credentials (My account settings) an entry editor is showing.
    /// </summary>
    public enum MyAccountSettingsCredentialMode
    {
        None,
        Default,
        Personal,
        Privileged,
        Shared,
        Imported,
        DefaultPrivateKey,
        CredentialView,
        PrivilegedAccountView,
        Disable,
    }
}
