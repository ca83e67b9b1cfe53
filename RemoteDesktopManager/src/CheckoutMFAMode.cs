namespace Daldevel.RemoteDesktopManager
{
    public enum CheckoutMFAMode
    {
        Default,
        Disabled,
        Required,
    }
}
