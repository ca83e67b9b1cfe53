namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a Proxmox synchronizer signs in.
    /// </summary>
    public enum ProxmoxAuthenticationMode
    {
        Password,
        ApiToken,
    }
}
