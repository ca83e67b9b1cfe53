namespace Daldevel.RemoteDesktopManager.Business.Entities.Database.SubscriptionFilter
{
    /// <summary>
    /// A subscription's filter settings, stored serialized in the subscription's Filter.
    /// </summary>
    public interface ISubscriptionFilter
    {
    }
}
