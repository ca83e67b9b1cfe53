/*
 * Builds the broken-entries dashboard card from the broken array already collected in the widget
 * data. The constructor attaches the definition that supplies the card title. GenerateList checks
 * registration, widget visibility and the dashboard setting, then turns up to 50 entries into
 * items with expanded name, open link and image. IsSupported turns the widget off on engines that
 * are not a ConnectionEngine or whose profile has the dashboard off.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Linq;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    /// <summary>
    /// Lists entries reported as broken, capped at 50 items.
    /// </summary>
    public class DashboardWidgetBrokenEntriesListDescriptor : DashboardWidgetListDescriptor
    {
        public DashboardWidgetBrokenEntriesListDescriptor()
        {
            Definition = new DashboardWidgetBrokenEntriesListDefinition();
        }

        /// <summary>
        /// Returns null when there is no broken list, registration is not ready, the widget may not
        /// be shown or the dashboard is off.
        /// </summary>
        public override DashboardEntryCard GenerateList(DashboardWidgetData data)
        {
            var brokenConnections = data.BrokenConnections;
            // The null test comes first, so Length is never read on a null array. CanShowWidget
            // gets the full count, not the capped one.
            if (brokenConnections == null || !RegistrationManager.IsReady(data.Engine) || !CanShowWidget(brokenConnections.Length) || !UsageProfileManager.CurrentUsageProfile(data.Engine.DataSource).DashboardEnabled)
            {
                return null;
            }

            // ItemsLength is derived from the whole array, so with 120 broken entries it still
            // reflects 120 while only 50 items are built.
            return new DashboardEntryCard()
            {
                DashboardWidgetID = ID,
                Title = Definition.Title,
                ItemsLength = GetXOfY(brokenConnections),
                Items = brokenConnections.Take(50).Select(x => new DashboardEntryItem()
                {
                    Title = x.GetNameExpanded(),
                    Url = ProtocolHandlerManager.GenerateUri(x, ProtocolHandlerAction.Open),
                    ImageData = HtmlExportManager.GetImageFromConnection(x)
                }).ToArray()
            };
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine engineManager &&
                UsageProfileManager.CurrentUsageProfile(engineManager.DataSource).DashboardEnabled;
        }
    }
}
