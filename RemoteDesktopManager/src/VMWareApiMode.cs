namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which VMware API a synchronizer talks to.
    /// </summary>
    public enum VMWareApiMode
    {
        Rest,
        Soap,
    }
}
