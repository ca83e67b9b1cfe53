namespace Daldevel.RemoteDesktopManager.Business
{
    public enum VPNCloseMode
    {
        None,
        ApplicationGroupName,
        Ignore,
        KeepOriginal,
        Never,
        No,
        OnConnectionCloseOnly,
        OnDisconnect,
        VPNDisconnect,
    }
}
