/*
 * A dialog for editing RDP session settings on several connections at once. The view is built in
 * batch mode from the first connection, so the array must not be empty, and saving writes the
 * view's values into each selected connection in turn.
 */
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Connections;
using Client.Views.Connections.ConnectionSettings;

namespace Client.Windows.BatchEdit
{
    public class BatchEditRDPSessionTypeSettingsWindow : BaseModalDialog
    {
        private readonly Connection[] connections;

        private readonly BaseConnectionSettingsView settingsView;

        public BatchEditRDPSessionTypeSettingsWindow(ConnectionEngine engine, Connection[] connections) : base(engine)
        {
            this.connections = connections;
            this.settingsView = new ConnectionSettingsAvaloniaView<RDPConnectionSettingsViewModel>(engine, connections[0], ConnectionEditMode.Batch);

            this.ContentArea.PackStart(this.settingsView, true, true, 0);
            this.ContentArea.ShowAll();
        }

        private void OnSave(object sender, EventArgs args)
        {
            // The loop stops at the first connection whose save fails: connections before it keep
            // the new values, and the dialog stays open without a response.
            foreach (var connection in this.connections)
            {
                if (!this.settingsView.SaveInConnection(connection))
                {
                    return;
                }
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Cancel only hides the dialog and sends no response.
            this.Hide();
        }
    }
}
