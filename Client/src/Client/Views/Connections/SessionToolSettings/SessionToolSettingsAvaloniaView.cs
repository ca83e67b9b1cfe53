/*
 * Embeds a session-tool settings view model in a Gtk container through an AvaloniaWidget that
 * expands to fill the available space. The constructor sizes and adds the widget, sets the edit
 * mode and loads the connection into the view model. SaveInConnection writes edits back through
 * the same view model, and Dispose releases the widget.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Controls;

namespace Client.Views.Connections.SessionToolSettings
{
    public sealed class SessionToolSettingsAvaloniaView<TViewModel> : BaseConnectionSettingsView
        where TViewModel : BaseSessionToolSettingsViewModel
    {
        private readonly AvaloniaWidget<TViewModel> avaloniaWidget;

        public SessionToolSettingsAvaloniaView(ConnectionEngine engine, Connection connection, TViewModel viewModel, ConnectionEditMode connectionEditMode = ConnectionEditMode.Edit)
            : base(engine, connection, connectionEditMode)
        {
            // The container and the widget both expand and fill, so the embedded view grows with
            // its parent.
            this.Hexpand = true;
            this.HexpandSet = true;
            this.Vexpand = true;
            this.VexpandSet = true;
            this.Expand = true;
            this.Valign = Gtk.Align.Fill;

            avaloniaWidget = new(engine, viewModel);
            avaloniaWidget.Hexpand = true;
            avaloniaWidget.HexpandSet = true;
            avaloniaWidget.Vexpand = true;
            avaloniaWidget.VexpandSet = true;
            avaloniaWidget.Expand = true;
            avaloniaWidget.Valign = Gtk.Align.Fill;

            this.Add(avaloniaWidget);
            this.ShowAll();

            // The edit mode is assigned before LoadConnection, so loading already sees the
            // caller's mode.
            viewModel.ConnectionEditMode = connectionEditMode;
            viewModel.LoadConnection(engine, connection);
        }

        public TViewModel ViewModel => avaloniaWidget.ViewModel;

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The connection's own tool type and subtype are passed, so saving follows the tool
            // the connection already holds.
            return ViewModel.SaveConnection(connectionToSave, connectionToSave.Tools.ConnectionType, connectionToSave.Tools.ConnectionSubType);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                avaloniaWidget?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
