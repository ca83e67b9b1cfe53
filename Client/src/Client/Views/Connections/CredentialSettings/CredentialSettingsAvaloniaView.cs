/*
 * Shows a credential-settings view model, constrained to BaseCredentialResolverSettingsViewModel,
 * through an AvaloniaWidget that fills the view. The widget is created, added and shown before the
 * view model loads the connection, with the credential mode passed straight through. Saving calls
 * the view model's SaveConnection with the credential type and sub type taken from the target
 * connection's Credentials and returns its result. Disposing releases the widget first.
 */
using Client.Utils;
using Client.Views.Controls;
using Cl = Client;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.CredentialSettings
{
    public sealed class CredentialSettingsAvaloniaView<TViewModel> : BaseConnectionSettingsView where TViewModel : BaseCredentialResolverSettingsViewModel
    {
        [UI] private readonly AvaloniaWidget<TViewModel> avaloniaWidget;

        public CredentialSettingsAvaloniaView(ConnectionEngine engine, Connection connection, TViewModel viewModel, ConnectionEditMode connectionEditMode = ConnectionEditMode.EditConnection, MyAccountSettingsCredentialMode myAccountSettingsCredentialMode = MyAccountSettingsCredentialMode.Default)
            : base(engine, connection, connectionEditMode)
        {
            Hexpand = true;
            HexpandSet = true;
            Vexpand = true;
            VexpandSet = true;
            Expand = true;
            Valign = Align.Fill;
            
            avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, viewModel);
            avaloniaWidget.Hexpand = true;
            avaloniaWidget.HexpandSet = true;
            avaloniaWidget.Vexpand = true;
            avaloniaWidget.VexpandSet = true;
            avaloniaWidget.Expand = true;
            avaloniaWidget.Valign = Align.Fill;
            Add(avaloniaWidget);
            ShowAll();
            
            // The load runs after ShowAll, so the widget is already shown when the view model
            // receives the connection's values; the mode is Default unless the caller passes
            // another.
            viewModel.LoadConnection(engine, connection, myAccountSettingsCredentialMode);
        }

        public TViewModel ViewModel => avaloniaWidget.ViewModel;
        
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // There is no separate CanSave check here; success is whatever SaveConnection reports.
            return this.ViewModel.SaveConnection(connectionToSave, connectionToSave.Credentials.CredentialType, connectionToSave.Credentials.ConnectionSubType);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Null-conditional so a partly built view can still be disposed.
                this.avaloniaWidget?.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
