using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPasswordAgesGraphDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetPasswordAgesGraphDefinition()
            : base(DashboardWidgetType.Graph, title: UIResources.gbPasswordAges)
        {
        }
    }
}
