/*
 * Builds one SyncProxmoxConnectionSettingsViewModel per view, fills it from the connection being
 * edited, and shows it through an AvaloniaWidget sized to fill the view. The view model is created
 * and loaded before the widget is constructed around it. On save the same view model is first
 * checked with CanSave and, only if that passes, written into the target connection using the sync
 * type and sub type that connection already holds. Disposing releases the widget before the base
 * view.
 */
using Client.Utils;
using Client.Views.Controls;
using Cl = Client;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// Avalonia-backed GTK editor for <see cref="ProxmoxSyncDescriptor"/> connections,
    /// backed by <see cref="SyncProxmoxConnectionSettingsViewModel"/>.
    /// </summary>
    [EditorForTypeDescriptor(typeof(ProxmoxSyncDescriptor), null)]
    public sealed class SyncProxmoxConnectionSettingsAvaloniaView : BaseConnectionSettingsView
    {
        private readonly AvaloniaWidget<SyncProxmoxConnectionSettingsViewModel> avaloniaWidget;
        /// <summary>
        /// Kept directly rather than read through the widget, so saving uses the exact instance
        /// that was loaded in the constructor.
        /// </summary>
        private readonly SyncProxmoxConnectionSettingsViewModel viewModel;

        public SyncProxmoxConnectionSettingsAvaloniaView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode = ConnectionEditMode.EditConnection)
            : base(engine, connection, connectionEditMode)
        {
            Hexpand = true;
            HexpandSet = true;
            Vexpand = true;
            VexpandSet = true;
            Expand = true;
            Valign = Align.Fill;

            viewModel = new SyncProxmoxConnectionSettingsViewModel();
            // This loads the constructor's connection, which may differ from the connection later
            // passed to SaveInConnection.
            viewModel.LoadConnectionInControls(engine, connection);

            avaloniaWidget = new AvaloniaWidget<SyncProxmoxConnectionSettingsViewModel>(engine, viewModel)
            {
                Hexpand = true,
                HexpandSet = true,
                Vexpand = true,
                VexpandSet = true,
                Expand = true,
                Valign = Align.Fill,
            };
            Add(avaloniaWidget);
            ShowAll();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The && short-circuits, so when CanSave returns false SaveConnectionFromControls is
            // never called and false is returned; the type arguments come from the target
            // connection's Sync rather than from the loaded one.
            return viewModel.CanSave() && viewModel.SaveConnectionFromControls(connectionToSave, connectionToSave.Sync.SyncType, connectionToSave.Sync.ConnectionSubType);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.avaloniaWidget?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
