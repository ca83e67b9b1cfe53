namespace Daldevel.RemoteDesktopManager.Business
{
    public enum CheckoutReasonMode
    {
        Default,
        Disabled,
        Optional,
        Required,
    }
}
