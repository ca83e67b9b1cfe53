namespace Daldevel.RemoteDesktopManager
{
    public enum SnmpPrivacyProtocol
    {
        None,
    }
}
