namespace Daldevel.RemoteDesktopManager
{
    public enum CheckoutApprovalMode
    {
        Default,
        Disabled,
        NoApproval,
        Required,
    }
}
