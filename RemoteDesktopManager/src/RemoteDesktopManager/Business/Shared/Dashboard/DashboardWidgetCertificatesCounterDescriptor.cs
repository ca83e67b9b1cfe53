/*
 * Produces the dashboard card counting certificates, read from the engine's own statistics rather
 * than from the widget data counts. GenerateCounter repeats the dashboard-enabled profile check
 * from IsSupported and also refuses global engines, returning null in those cases.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetCertificatesCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetCertificatesCounterDescriptor()
        {
            this.Definition = new DashboardWidgetCertificatesCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.Engine.Stats.CertificateCount;
            // Short-circuit order matters here: a global engine returns null before the widget
            // manager or the usage profile is consulted.
            if (data.Engine.IsGlobal || !this.CanShowWidget(count) || !UsageProfileManager.CurrentUsageProfile(data.Engine.DataSource).DashboardEnabled)
            {
                return null;
            }

            return this.CreateDashboardInfoCard(count);
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine cEngine && UsageProfileManager.CurrentUsageProfile(cEngine.DataSource).DashboardEnabled;
        }
    }
}
