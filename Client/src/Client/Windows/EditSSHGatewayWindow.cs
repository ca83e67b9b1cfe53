/*
 * Lets the user edit one SSH gateway in a modal dialog. An SSHGatewayConfigurationView is placed
 * in a panel from the builder layout. The constructor wires the builder widgets, creates the view
 * for the given connection and fills it from the passed gateway. OnOk keeps the dialog open until
 * the view accepts its controls. The caller then reads the edited gateway through GetSSHGateway,
 * which carries over the loaded ID or creates a new one.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;

using Client.Views;
using Client.Helpers;
using Object = Gtk.Builder.ObjectAttribute;

namespace Client.Windows
{
    public class EditSSHGatewayWindow : BaseModalDialog
    {
        [Object] private readonly Gtk.Button butOk = null;
        [Object] private readonly Gtk.Box boxTerminalAlgorithmSupportPanel = null;

        private readonly Connection loadedConnection;
        private readonly SSHGateway sshGateway;
        private readonly SSHGatewayConfigurationView sshGatewayConfigurationView;

        public EditSSHGatewayWindow(SSHGateway sshGateway, Connection connection) : this(sshGateway, connection, BuilderHelper.CreateBuilder())
        {
        }

        private EditSSHGatewayWindow(SSHGateway sshGateway, Connection connection, Gtk.Builder builder) : base(builder.GetRawOwnedObject("EditSSHGatewayWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            loadedConnection = connection;
            this.sshGateway = sshGateway;
            
            // Autoconnect has to run first, because boxTerminalAlgorithmSupportPanel is null until
            // the builder fills it.
            sshGatewayConfigurationView = new SSHGatewayConfigurationView(Engine, loadedConnection);
            boxTerminalAlgorithmSupportPanel.Add(sshGatewayConfigurationView);

            LoadSSHGateway();
        }

        public SSHGateway GetSSHGateway()
        {
            var sshGateway = sshGatewayConfigurationView.SaveConfiguration();
            
            // A missing gateway, or one with an empty ID, gets a fresh GUID. Otherwise the loaded
            // ID is copied, so the returned object keeps the identity of the gateway that was
            // edited.
            if (this.sshGateway == null || String.IsNullOrEmpty(this.sshGateway.ID))
            {
                sshGateway.ID = Guid.NewGuid().ToString();
            }
            else
            {
                sshGateway.ID = this.sshGateway.ID;
            }
            
            return sshGateway;
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (!sshGatewayConfigurationView.CanSaveFromControls())
            {
                return;
            }

            Respond(Gtk.ResponseType.Ok);
        }

        private void LoadSSHGateway()
        {
            sshGatewayConfigurationView.LoadConfiguration(sshGateway, loadedConnection);
        }
    }
}
