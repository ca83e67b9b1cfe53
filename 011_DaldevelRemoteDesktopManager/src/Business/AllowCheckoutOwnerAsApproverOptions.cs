namespace Daldevel.RemoteDesktopManager.Business
{
    public enum AllowCheckoutOwnerAsApproverOptions
    {
        Default,
        EnabledByDefault,
    }
}
