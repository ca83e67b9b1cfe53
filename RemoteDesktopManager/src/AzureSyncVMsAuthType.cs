namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How the Azure virtual machines synchronizer signs in.
    /// </summary>
    public enum AzureSyncVMsAuthType
    {
        Client,
        EntraID,
    }
}
