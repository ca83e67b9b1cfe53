namespace Daldevel.RemoteDesktopManager
{
    public enum CheckoutReasonMode
    {
        Default,
        Disabled,
        Optional,
        Required,
    }
}
