namespace Daldevel.RemoteDesktopManager.Business
{
    public enum AccountLifecyclePolicy
    {
        PolicyMode,
    }
}
