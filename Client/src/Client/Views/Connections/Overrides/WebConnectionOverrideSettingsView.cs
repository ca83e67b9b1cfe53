/*
 * Edits whether a web browser connection override replaces the browser application, and which
 * browser it uses. The constructor loads the override into the checkbox and combo box, then
 * applies widget sensitivity right away. SaveConnectionFromControls copies both values back.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Resources;
using Gtk;

// ReSharper disable InconsistentNaming

namespace Client.Views.Connections.Overrides
{
    [OverrideSettingsViewForTypeDescriptor(typeof(WebBrowserConnectionTypeDescriptor))]
    public sealed partial class WebConnectionOverrideSettingsView : BaseConnectionOverrideView
    {
        [Builder.Object] private readonly ComboBox cbWebBrowser;
        [Builder.Object] private readonly CheckButton chkOverrideMore;
        public WebConnectionOverrideSettingsView(ConnectionEngine engine, Connection connection,BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode) : base(engine, connection, connectionOverride, overrideMode, GetSourceFileName())
        {
            // Loading comes first so sensitivity is computed from the loaded checkbox state.
            LoadConnectionInControls(connectionOverride);
            SetControlStates(this, EventArgs.Empty);
        }
        public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            chkOverrideMore.Active = connectionOverride.OverrideWebBrowserApplication;
            (cbWebBrowser.Model as ListStore)?.Clear();
            // The combo's list is cleared just above so a repeated load does not append duplicate
            // rows; the stored application is preselected.
            cbWebBrowser.PopulateLocalized<WebBrowserApplication>(application => application == connectionOverride.WebBrowserApplication, new[]
            {
                WebBrowserApplication.Internal,
                WebBrowserApplication.Firefox
            });
            return true;
        }

        public override bool SaveConnectionFromControls(BaseConnectionOverride newConnectionOverride)
        {
            newConnectionOverride.OverrideWebBrowserApplication = chkOverrideMore.Active;
            newConnectionOverride.WebBrowserApplication = cbWebBrowser.GetSelectedValue<WebBrowserApplication>(-1);
            return true;
        }

        private void SetWidgetSensitivity(Widget widget)
        {
            // The override checkbox itself stays enabled; every other widget passed in is enabled
            // only while that checkbox is checked.
            widget.Sensitive = (widget == chkOverrideMore || chkOverrideMore.Active);
        }
    }
}
