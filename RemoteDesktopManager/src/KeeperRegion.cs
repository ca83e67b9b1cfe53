namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The Keeper data center a credential entry signs in to (US is the endpoint's default server).
    /// </summary>
    public enum KeeperRegion
    {
        US,
        Europe,
        Australia,
        Gov,
    }
}
