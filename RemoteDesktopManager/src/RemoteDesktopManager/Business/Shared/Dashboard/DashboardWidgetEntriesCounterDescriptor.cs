/*
 * Produces the card counting all entries, read from the engine statistics. It checks neither
 * registration state nor engine support and overrides no IsSupported, so only the widget manager's
 * count-based rule can suppress the card. The card carries no status class.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetEntriesCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetEntriesCounterDescriptor()
        {
            this.Definition = new DashboardWidgetEntriesCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.Engine.Stats.EntryCount;
            if (!this.CanShowWidget(count))
            {
                return null;
            }

            return this.CreateDashboardInfoCard(count);
        }
    }
}
