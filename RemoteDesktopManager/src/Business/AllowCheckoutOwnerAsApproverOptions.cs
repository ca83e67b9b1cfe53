namespace Daldevel.RemoteDesktopManager
{
    public enum AllowCheckoutOwnerAsApproverOptions
    {
        Default,
        EnabledByDefault,
    }
}
