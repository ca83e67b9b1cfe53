/*
 * Implements ISubscriptionFilter with one settable IncludeSubFolders flag and no other state or
 * behavior.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities.Database.SubscriptionFilter
{
    public class EntityFilter : ISubscriptionFilter
    {
        public EntityFilter()
        {
        }

        public bool IncludeSubFolders { get; set; }

    }
}
