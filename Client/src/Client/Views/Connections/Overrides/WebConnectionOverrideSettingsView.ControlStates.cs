using System;

namespace Client.Views.Connections.Overrides
{
    public sealed partial class WebConnectionOverrideSettingsView
    {
        /// <summary>
        /// The browser choice is editable only while the override is checked.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetWidgetSensitivity(chkOverrideMore);
            SetWidgetSensitivity(cbWebBrowser);
        }
    }
}
