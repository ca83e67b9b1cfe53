/*
 * Subscription filter with a single NumberOfDays setting, whose declared default for serializers
 * and designers is null.
 */
using Daldevel.RemoteDesktopManager.Business.Entities.Database.SubscriptionFilter;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ExpiringNotificationFilter : ISubscriptionFilter
    {
        public ExpiringNotificationFilter()
        {
        }

        [System.ComponentModel.DefaultValue(null)]
        public ExpiresInDays NumberOfDays { get; set; }
    }
}
