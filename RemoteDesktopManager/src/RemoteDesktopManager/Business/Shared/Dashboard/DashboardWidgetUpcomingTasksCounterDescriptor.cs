/*
 * Produces the card counting upcoming tasks from the widget data. It returns null when
 * registration is not ready or the count is hidden, and otherwise attaches the upcoming tasks
 * status class for any count. IsSupported excludes hub and personal hub data sources. GetSvgData
 * is overridden so that the icon is drawn in the theme's orange instead of the default counter
 * color.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetUpcomingTasksCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetUpcomingTasksCounterDescriptor()
        {
            this.Definition = new DashboardWidgetUpcomingTasksCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.UpcomingTasksCount;
            if (!RegistrationManager.IsReady(data.Engine) || !this.CanShowWidget(count))
            {
                return null;
            }

            return this.CreateDashboardInfoCard(count, DashboardWidgetCoreDescriptor.StatusType_HasUpcomingTasks);
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine cEngine && !cEngine.DataSource.IsHub && !cEngine.DataSource.IsHubPersonal;
        }

        protected override string GetSvgData()
        {
            // The icon is looked up by the same definition SVG name as other counters, but with
            // the theme orange and an extra argument for the image resources to apply.
            return ImageResources.GetSvgRaw(this.Definition.SvgName, ImagePaletteManager.ToHexColor(ThemeManager.ColorOrange), "Upcoming");
        }
    }
}
