/*
 * Produces the card counting entries nearing expiry from the widget data. It returns null when
 * registration is not ready or the widget manager hides the count, and it defines no engine
 * support check of its own.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetExpiringEntriesCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetExpiringEntriesCounterDescriptor()
        {
            this.Definition = new DashboardWidgetExpiringEntriesCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.ExpiringConnectionsCount;
            if (!RegistrationManager.IsReady(data.Engine) || !this.CanShowWidget(count))
            {
                return null;
            }

            // Only a positive count marks the card as expiring. For example, 5 gets the expiring
            // class and 0 gets none.
            string className = count > 0 ? DashboardWidgetCoreDescriptor.StatusType_HasExpiring : string.Empty;
            return this.CreateDashboardInfoCard(count, className);
        }
    }
}
