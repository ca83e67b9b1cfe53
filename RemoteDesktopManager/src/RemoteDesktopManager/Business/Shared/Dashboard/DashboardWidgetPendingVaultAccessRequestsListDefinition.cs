using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPendingVaultAccessRequestsListDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetPendingVaultAccessRequestsListDefinition()
            : base(DashboardWidgetType.List, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
