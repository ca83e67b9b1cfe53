/*
 * Produces the card counting PAM checkouts from the widget data, returning null when registration
 * is not ready or the count is hidden. The checkout status class is attached regardless of the
 * count. IsSupported defers to the PAM manager's check on the engine's data source, after
 * confirming the engine is a ConnectionEngine.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPAMCheckoutsCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetPAMCheckoutsCounterDescriptor()
        {
            this.Definition = new DashboardWidgetPAMCheckoutsCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.PAMCheckOutsCount;
            if (!RegistrationManager.IsReady(data.Engine) || !CanShowWidget(count))
            {
                return null;
            }

            return CreateDashboardInfoCard(count, DashboardWidgetCoreDescriptor.StatusType_HasCkeckout);
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine cEngine && PAMManager.IsSupported(cEngine.DataSource);
        }
    }
}
