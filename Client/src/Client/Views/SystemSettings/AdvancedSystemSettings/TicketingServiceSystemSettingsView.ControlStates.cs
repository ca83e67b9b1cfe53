using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;

namespace Client.Views.SystemSettings.AdvancedSystemSettings
{
    public partial class TicketingServiceSystemSettingsView
    {
        /// <summary>
        /// The ticketing rows show only for a chosen service type; the filter can be cleared only
        /// while one is set.
        /// </summary>
        private void SetControlStates()
        {
            sgTicketing.Widgets.ForEach(UpdateWidgetVisibility);
            butClear.Sensitive = !string.IsNullOrEmpty(ticketID);
        }
    }
}
