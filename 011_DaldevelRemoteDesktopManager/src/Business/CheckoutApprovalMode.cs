namespace Daldevel.RemoteDesktopManager.Business
{
    public enum CheckoutApprovalMode
    {
        Default,
        Disabled,
        NoApproval,
        Required,
    }
}
