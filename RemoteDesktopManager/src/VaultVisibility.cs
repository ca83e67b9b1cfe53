namespace Daldevel.RemoteDesktopManager
{
    public enum VaultVisibility
    {
        Disabled,
        Public,
        PublicAllowingAccessRequests,
        Reader,
    }
}
