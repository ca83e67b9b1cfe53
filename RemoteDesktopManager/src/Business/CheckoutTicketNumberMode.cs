namespace Daldevel.RemoteDesktopManager
{
    public enum CheckoutTicketNumberMode
    {
        Default,
        Disabled,
        Required,
    }
}
