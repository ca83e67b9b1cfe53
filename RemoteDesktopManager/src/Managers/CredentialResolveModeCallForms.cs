namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// CredentialTypeManager.ToCredentialResolveMode in the extension form the front end writes
    /// (<c>resolve.ToCredentialResolveMode()</c>).
    /// </summary>
    public static class CredentialResolveModeCallForms
    {
        extension(bool resolve)
        {
            public CredentialResolveMode ToCredentialResolveMode() => CredentialTypeManager.ToCredentialResolveMode(resolve);
        }
    }
}
