namespace Daldevel.RemoteDesktopManager
{
    public enum AzureSyncVMsHostType
    {
        PrivateIP,
        VMName,
    }
}
