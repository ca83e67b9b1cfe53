using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPAMCheckoutsCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetPAMCheckoutsCounterDefinition()
            : base(DashboardWidgetType.Counter, title: UIResources.gbPamCheckouts, svgName: SvgNames.PrivilegedAccount, defaultVisibility: DashboardWidgetVisibility.OnlyWhenNotZero)
        {
        }
    }
}
