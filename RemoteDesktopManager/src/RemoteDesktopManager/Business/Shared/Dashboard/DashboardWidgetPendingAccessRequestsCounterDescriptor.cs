/*
 * Produces the card counting pending access requests from the widget data. Registration state and
 * the widget manager's visibility rule decide whether a card or null is returned. The pending
 * status class is attached for every count. Support depends on the temporary access manager, the
 * same check the approved requests counter uses.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPendingAccessRequestsCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetPendingAccessRequestsCounterDescriptor()
        {
            this.Definition = new DashboardWidgetPendingAccessRequestsCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.PendingAccessRequestsCount;
            if (!RegistrationManager.IsReady(data.Engine) || !this.CanShowWidget(count))
            {
                return null;
            }

            return this.CreateDashboardInfoCard(count, DashboardWidgetCoreDescriptor.StatusType_IsPending);
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine cEngine && TemporaryAccessManager.IsSupported(cEngine);
        }
    }
}
