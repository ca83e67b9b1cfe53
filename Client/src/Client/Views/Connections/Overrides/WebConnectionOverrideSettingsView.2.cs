/*
 * Edits the web browser override: a checkbox deciding whether the browser application is
 * overridden, and a combo box of browser applications. The constructor loads the given override
 * into both controls at once. Saving copies the checkbox and the selection back, and
 * SetWidgetSensitivity enables the other widgets only while the checkbox is checked.
 */
using Client.Utils;

using System;

using Client.Windows;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

using Gtk;

namespace Client.Views.Connections.Overrides
{
    [OverrideSettingsViewForTypeDescriptor(typeof(WebBrowserConnectionTypeDescriptor))]
    public sealed partial class WebConnectionOverrideSettingsView : BaseConnectionOverrideView
    {
        #region Fields

        [Builder.Object] private readonly ComboBox    cbWebBrowser;
        [Builder.Object] private readonly CheckButton chkOverrideMore;

        #endregion

        #region Constructors

        public WebConnectionOverrideSettingsView(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode) 
            : base(connection, connectionOverride, overrideMode)
        {
            LoadConnectionInControls(connectionOverride);
            SetControlStates(this, System.EventArgs.Empty);
        }

        #endregion

        #region Methods

        public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            this.chkOverrideMore.Active = connectionOverride.OverrideWebBrowserApplication;
            (this.cbWebBrowser.Model as ListStore)?.Clear();
            // The store is cleared before filling so repeated loads do not duplicate rows;
            // ChromeApp and EdgeApp are never offered.
            this.cbWebBrowser.PopulateLocalized(application => application == connectionOverride.WebBrowserApplication,
                                                excludedValues: new[] {WebBrowserApplication.ChromeApp, WebBrowserApplication.EdgeApp});

            return true;
        }

        public override bool SaveConnectionFromControls(BaseConnectionOverride newConnectionOverride)
        {
            newConnectionOverride.OverrideWebBrowserApplication = this.chkOverrideMore.Active;
            // The selected browser is saved even when the override checkbox is unchecked.
            newConnectionOverride.WebBrowserApplication = this.cbWebBrowser.GetSelectedValue<WebBrowserApplication>();
            return true;
        }
        /// <summary>
        /// The override checkbox itself always stays sensitive, and any other widget is enabled
        /// only while it is checked.
        /// </summary>
        private void SetWidgetSensitivity(Widget widget) => widget.Sensitive = widget == this.chkOverrideMore || this.chkOverrideMore.Active;
        #endregion
    }
}
