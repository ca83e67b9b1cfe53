namespace Daldevel.RemoteDesktopManager
{
    public enum KeeperPrivateKeyType
    {
        None,
        CustomField,
        Retrieve,
        UsePrivateKeyCredential,
    }
}
