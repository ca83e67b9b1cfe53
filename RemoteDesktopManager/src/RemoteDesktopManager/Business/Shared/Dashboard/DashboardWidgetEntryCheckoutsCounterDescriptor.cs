/*
 * Produces the card counting the user's own entry checkouts from the widget data. GenerateCounter
 * calls its own IsSupported first, so an engine that is not a ConnectionEngine, or that lacks
 * connection state manager support, yields null before registration or visibility are checked. A
 * nonzero count adds the checkout status class.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetEntryCheckoutsCounterDescriptor : DashboardWidgetCounterDescriptor
    {
        public DashboardWidgetEntryCheckoutsCounterDescriptor()
        {
            this.Definition = new DashboardWidgetEntryCheckoutsCounterDefinition();
        }

        public override DashboardInfoCard GenerateCounter(DashboardWidgetData data)
        {
            int count = data.PersonalCheckoutCount;
            if (!this.IsSupported(data.Engine) ||
                !RegistrationManager.IsReady(data.Engine) ||
                !this.CanShowWidget(count))
            {
                return null;
            }

            // For example, 2 checkouts get the checkout class, and 0 leaves the card
            // unhighlighted.
            string className = count > 0 ? DashboardWidgetCoreDescriptor.StatusType_HasCkeckout : String.Empty;
            return this.CreateDashboardInfoCard(count, className);
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine cEngine && cEngine.IsConnectionStateManagerSupported;
        }
    }
}
