namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define the option related to powering a server before opening a connection
    /// </summary>
    public enum BeforeConnectionPowerOnMode
    {
        None,
        WakeOnLan
    }
}
