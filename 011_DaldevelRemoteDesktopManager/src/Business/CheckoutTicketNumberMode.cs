namespace Daldevel.RemoteDesktopManager.Business
{
    public enum CheckoutTicketNumberMode
    {
        Default,
        Disabled,
        Required,
    }
}
