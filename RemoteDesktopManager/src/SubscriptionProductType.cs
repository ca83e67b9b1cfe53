namespace Daldevel.RemoteDesktopManager
{
    public enum SubscriptionProductType
    {
        Basic,
        Enterprise,
        Premium,
        Professional,
        Standard,
    }
}
