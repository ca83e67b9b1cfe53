namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which Bitwarden credentials a folder list is read with.
    /// </summary>
    public enum BitwardenCredentialMode
    {
    }
}
