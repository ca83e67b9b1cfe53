/*
 * Produces the card counting vaults from the widget data. GenerateCounter returns null for private
 * or global engines, for data sources without repository support, when the count is hidden, or
 * when the usage profile disables the dashboard. These checks run in that order and stop at the
 * first failure. IsSupported applies the profile and repository checks but not the private or
 * global ones.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetVaultsCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetVaultsCounterDescriptor()
        {
            this.Definition = new DashboardWidgetVaultsCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.VaultCount;
            if (data.Engine.IsPrivate || data.Engine.IsGlobal || !RepositoryManager.IsSupported(data.Engine.DataSource) || !this.CanShowWidget(count) || !UsageProfileManager.CurrentUsageProfile(data.Engine.DataSource).DashboardEnabled)
            {
                return null;
            }

            return this.CreateDashboardInfoCard(count);
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine cEngine && UsageProfileManager.CurrentUsageProfile(cEngine.DataSource).DashboardEnabled && RepositoryManager.IsSupported(cEngine.DataSource);
        }
    }
}
