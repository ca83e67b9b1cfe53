namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How an entry names a Windows VPN: one already defined in Windows, found by its name, or one given by its server
    /// address.
    /// </summary>
    public enum MicrosoftVPNType
    {
        Predefined,
        Custom
    }
}
