/*
 * Produces the card counting pending vault access requests from the widget data, returning null
 * unless registration is ready and the count may be shown. It shares the pending status class with
 * the access request counter. The widget is offered only when the engine is a ConnectionEngine
 * whose data source reports vault access request support.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPendingVaultAccessRequestsCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetPendingVaultAccessRequestsCounterDescriptor()
        {
            this.Definition = new DashboardWidgetPendingVaultAccessRequestsCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.VaultAccessRequestsCount;
            if (!RegistrationManager.IsReady(data.Engine) || !this.CanShowWidget(count))
            {
                return null;
            }

            return this.CreateDashboardInfoCard(count, DashboardWidgetCoreDescriptor.StatusType_IsPending);
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine cEngine && cEngine.DataSource.IsVaultAccessRequestSupported;
        }
    }
}
