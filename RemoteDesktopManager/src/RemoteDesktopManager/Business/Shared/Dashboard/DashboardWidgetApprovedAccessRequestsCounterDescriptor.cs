/*
 * Builds the dashboard counter card for approved access requests, using the count already gathered
 * in the widget data. The constructor installs the definition that supplies the card's title, icon
 * and link. GenerateCounter returns null, meaning no card, when registration is not ready or the
 * widget manager hides this count. IsSupported offers the widget only when the temporary access
 * manager supports the engine.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetApprovedAccessRequestsCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetApprovedAccessRequestsCounterDescriptor()
        {
            this.Definition = new DashboardWidgetApprovedAccessRequestsCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.ApprovedAccessRequestsCount;
            if (!RegistrationManager.IsReady(data.Engine) || !this.CanShowWidget(count))
            {
                return null;
            }
            
            // The approved status class is attached whatever the count, including zero.
            return this.CreateDashboardInfoCard(count, DashboardWidgetCoreDescriptor.StatusType_IsApproved);
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine cEngine && TemporaryAccessManager.IsSupported(cEngine);
        }
    }
}
