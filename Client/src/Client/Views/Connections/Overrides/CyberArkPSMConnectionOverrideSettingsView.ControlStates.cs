using System;

namespace Client.Views.Connections.Overrides
{
    public sealed partial class CyberArkPSMConnectionOverrideSettingsView
    {
        /// <summary>
        /// Each group's widgets are editable only while its override is checked.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            Array.ForEach(sgPrivilegedAccount.Widgets, SetPrivilegedAccountWidgetSensitive);
            Array.ForEach(sgPSMServer.Widgets, SetPSMServerWidgetSensitive);
        }
    }
}
