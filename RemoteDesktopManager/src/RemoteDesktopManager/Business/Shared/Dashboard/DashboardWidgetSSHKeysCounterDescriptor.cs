/*
 * Produces the card counting SSH keys from the engine statistics rather than the widget data
 * counts. GenerateCounter rejects global engines first, then applies the visibility rule. It then
 * rechecks that the usage profile enables the dashboard, the same test IsSupported makes. The card
 * has no status class and uses the default counter color.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetSSHKeysCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetSSHKeysCounterDescriptor()
        {
            this.Definition = new DashboardWidgetSSHKeysCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.Engine.Stats.SSHKeyCount;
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
