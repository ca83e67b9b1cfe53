/*
 * Edits a connection's tab page options: the tab title, whether the tab stays open on disconnect,
 * and the sort priority. The constructor loads these values into the widgets, and SaveInConnection
 * writes them back and always returns true.
 */
using System;
using Client.Helpers;
using Client.Views;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections
{
    public class ConnectionUserInterfaceSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Frame frameTabPage;
        [Builder.Object] private readonly Entry txtTabTitle;
        [Builder.Object] private readonly CheckButton chkKeepTabOpenOnDisconnect;
        [Builder.Object] private readonly SpinButton spinSortPriority;

        public ConnectionUserInterfaceSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection, ConnectionEditMode.Create, CallerFilePath())
        {
            LoadSettings();
        }

        public override Boolean SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.TabTitle = this.txtTabTitle.Text;
            // The check box maps to True or False only, so a connection holding Default is saved
            // as False.
            connectionToSave.PinEmbeddedMode = this.chkKeepTabOpenOnDisconnect.Active ? DefaultBoolean.True : DefaultBoolean.False;
            connectionToSave.SortPriority = spinSortPriority.ValueAsInt;

            return true;
        }

        private void LoadSettings()
        {
            // The tab page frame appears only for session types other than Metasploit.
            this.frameTabPage.Visible = ConnectionDefinitionService.IsSessionType(this.Connection, false) && this.Connection.ConnectionType != ConnectionType.Metasploit;
            this.txtTabTitle.Text = this.Connection.TabTitle;
            // Only True checks the box, so both Default and False load unchecked.
            this.chkKeepTabOpenOnDisconnect.Active = this.Connection.PinEmbeddedMode == DefaultBoolean.True;
            spinSortPriority.Value = Connection.SortPriority;
        }
    }
}
