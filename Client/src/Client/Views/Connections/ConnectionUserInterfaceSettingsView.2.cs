/*
 * A settings page edits a connection's tab options: its title, whether the tab stays open on
 * disconnect, and its sort priority. The constructor hands the connection to the base view in
 * Normal edit mode and then loads the widgets from it. SaveInConnection writes the widget values
 * back to whichever connection it is given and always reports success.
 */
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

#nullable disable
namespace Client.Views.Connections
{
    public class ConnectionUserInterfaceSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object]
        #pragma warning disable 169
        private readonly Frame frameTabPage;
        [Builder.Object]
        private readonly Entry txtTabTitle;
        [Builder.Object]
        private readonly CheckButton chkKeepTabOpenOnDisconnect;
        [Builder.Object]
        private readonly SpinButton spinSortPriority;
        #pragma warning restore 169
        public ConnectionUserInterfaceSettingsView(Daldevel.RemoteDesktopManager.Business.Connection connection)
          : base(connection, ConnectionEditMode.Normal, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionUserInterfaceSettingsView.cs") => this.LoadSettings();

        public override bool SaveInConnection(Daldevel.RemoteDesktopManager.Business.Connection connectionToSave)
        {
            connectionToSave.TabTitle = this.txtTabTitle.Text;
            // The check box stores only True or False, so a stored Default loads as unchecked and
            // is saved back as False.
            connectionToSave.PinEmbeddedMode = this.chkKeepTabOpenOnDisconnect.Active ? DefaultBoolean.True : DefaultBoolean.False;
            connectionToSave.SortPriority = this.spinSortPriority.ValueAsInt;
            return true;
        }

        /// <summary>
        /// This runs from the constructor, after the base constructor has set Connection and the
        /// builder fields.
        /// </summary>
        private void LoadSettings()
        {
            ((Widget)this.frameTabPage).Visible = ConnectionDefinitionService.IsSessionType(this.Connection, false) && this.Connection.ConnectionType != ConnectionType.ExecutorVault;
            this.txtTabTitle.Text = this.Connection.TabTitle;
            this.chkKeepTabOpenOnDisconnect.Active = this.Connection.PinEmbeddedMode == DefaultBoolean.True;
            this.spinSortPriority.Value = (double)this.Connection.SortPriority;
        }
    }
}
