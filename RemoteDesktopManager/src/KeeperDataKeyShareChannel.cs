namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a Keeper data key is shared to a new device (the Keeper SDK's DataKeyShareChannel, under
    /// names the front end translates).
    /// </summary>
    public enum KeeperDataKeyShareChannel
    {
        KeeperPush,
        AdminApproval,
    }
}
