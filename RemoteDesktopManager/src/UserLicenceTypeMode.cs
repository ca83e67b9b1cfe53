namespace Daldevel.RemoteDesktopManager
{
    public enum UserLicenceTypeMode
    {
        Default,
        Auto,
        ConnectionManagement,
    }
}
