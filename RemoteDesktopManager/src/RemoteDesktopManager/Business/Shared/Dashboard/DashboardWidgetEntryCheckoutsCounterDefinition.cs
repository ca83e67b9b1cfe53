using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetEntryCheckoutsCounterDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetEntryCheckoutsCounterDefinition()
            : base(DashboardWidgetType.Counter, title: UIResources.lblCheckedOut, svgName: SvgNames.CheckOut)
        {
        }
    }
}
