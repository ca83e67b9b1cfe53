/*
 * Produces the dashboard card counting broken entries, using the count already gathered in the
 * widget data. GenerateCounter returns null when registration is not ready or the widget manager
 * rejects the count; otherwise it builds the card through the shared base helper. The widget is
 * offered only for engines whose current usage profile enables the dashboard.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetBrokenEntriesCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetBrokenEntriesCounterDescriptor()
        {
            this.Definition = new DashboardWidgetBrokenEntriesCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.BrokenConnectionsCount;
            if (!RegistrationManager.IsReady(data.Engine) || !this.CanShowWidget(count))
            {
                return null;
            }

            // A nonzero count adds the broken status class to highlight the card. For example, 3
            // broken entries get the class and 0 gets none.
            string className = count > 0 ? DashboardWidgetCoreDescriptor.StatusType_HasBroken : String.Empty;
            return this.CreateDashboardInfoCard(count, className);
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine cEngine && UsageProfileManager.CurrentUsageProfile(cEngine.DataSource).DashboardEnabled;
        }
    }
}
