namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The credentials a CyberArk entry signs in with: a user name and password given here, the
    /// user's own account (My account settings), or an AAM credential or connection.
    /// </summary>
    public enum CyberArkAuthenticationCredentialMode
    {
        UserNamePassword,
        MyAccount,
        AAMCredential,
        AAMConnection,
    }
}
