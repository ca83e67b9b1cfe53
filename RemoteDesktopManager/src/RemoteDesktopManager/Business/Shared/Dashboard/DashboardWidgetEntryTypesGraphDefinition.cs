namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetEntryTypesGraphDefinition : DashboardWidgetDefinition
    {
        public DashboardWidgetEntryTypesGraphDefinition()
            : base(DashboardWidgetType.Graph)
        {
        }
    }
}
