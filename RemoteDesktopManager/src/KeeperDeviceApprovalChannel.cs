namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a new device is approved at Keeper (the Keeper SDK's DeviceApprovalChannel, under names
    /// the front end translates).
    /// </summary>
    public enum KeeperDeviceApprovalChannel
    {
        Email,
        KeeperPush,
        TwoFactorAuth,
    }
}
