/*
 * Gtk editor for a CyberArk PSM connection that covers the host, the privileged account, a PSM
 * server and a component. The PSM server is chosen from the existing CyberArk PSM connections, and
 * the component comes from that server's ComponentList. The constructor shows a license banner and
 * disables the settings grid when the product is unlicensed, then fills the widgets from the
 * stored connection. Changing the server reloads the component store. SaveInConnection checks the
 * license and each required field in turn, stops at the first failure, and stores the server as
 * its ID string.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using Task = System.Threading.Tasks.Task;

// ReSharper disable AccessToDisposedClosure

namespace Client.Views.Connections.ConnectionSettings
{
    [System.ComponentModel.EditorForTypeDescriptor(typeof(CyberArkPSMConnectionTypeDescriptor))]
    public class CyberArkPSMConnectionSettingsView : BaseConnectionSettingsView
    {
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [UI] private readonly Button butHelpAction;

        [UI] private readonly ComboBox cbConnectionComponent;
        [UI] private readonly ComboBox cbPSMServer;

        [UI] private readonly Grid gridInvalidLicense;

        [UI] private readonly Grid gridSettings;

        [UI] private readonly Image imgInvalidLicense;

        [UI] private readonly Label lblTitle;

        [UI] private readonly ListStore storeConnectionComponent;
        [UI] private readonly ListStore storePSMServer;
        [UI] private readonly Entry txtHost;
        [UI] private readonly Entry txtPrivilegedAccount;

        public CyberArkPSMConnectionSettingsView(ConnectionEngine engine, Connection credentialConnection,
            ConnectionEditMode connectionEditMode)
            : base(engine, credentialConnection, connectionEditMode)
        {
            // Error icon for the unlicensed banner, converted to a Pixbuf for the Gtk image.
            this.imgInvalidLicense.Pixbuf = ImageResources
                .GetSvgLargeImage(SvgNames.Error, ImagePaletteType.ActionDelete)
                .ToPixbuf();
            this.lblTitle.Text = RegistrationManager.GetNotLicensedWarningMessage(Daldevel.Licensing.Enums.Product.CyberArkPSM);

            this.butHelpAction.Clicked += (_, _) =>
            {
                RegistrationManager.ModuleHelpAction(this.Engine, Daldevel.Licensing.Enums.Product.CyberArkPSM);
            };

            this.Connection = credentialConnection;
            this.ConnectionEditMode = connectionEditMode;

            // With showMessage false, construction raises no license dialog. The result only
            // toggles the banner and the grid's sensitivity, and the fields below are still loaded
            // either way.
            var licensed = RegistrationManager.IsLicensed(this.Engine, Daldevel.Licensing.Enums.Product.CyberArkPSM,
                showMessage: false);

            this.gridInvalidLicense.Visible = !licensed;
            this.gridSettings.Sensitive = licensed;

            this.txtHost.Text = this.Connection.CyberArkPSM.Host;
            this.txtPrivilegedAccount.Text = this.Connection.CyberArkPSM.PrivilegedAccount;

            // Servers are loaded before the component is set, because the component choices come
            // from the selected server.
            this.LoadPSMServers(this.Connection.CyberArkPSM.CyberArkJumpConnectionID);

            this.SetComponent(this.Connection.CyberArkPSM.Component);
        }

        private void OnPSMServerChanged(object sender, EventArgs args)
        {
            this.LoadComponents();
        }

        private void LoadComponents()
        {
            // With no server selected, the method returns early and leaves any existing component
            // rows as they are.
            if (WidgetUtils.GetSelectedValue<Connection>(this.cbPSMServer) is not { } connection)
                return;

            // Clearing first keeps the components of a previously selected server from mixing with
            // the new list.
            this.storeConnectionComponent.Clear();

            foreach (var component in connection.CyberArkPSM.ComponentList)
            {
                this.storeConnectionComponent.AppendValues(component);
            }
        }

        private void SetComponent(string component)
        {
            // When the store has no rows yet, the stored component is left unselected instead of
            // being passed to SelectValue.
            if (this.storeConnectionComponent.IterNChildren() <= 0)
                return;

            this.cbConnectionComponent.SelectValue(component);
        }

        private void LoadPSMServers(string cyberArkJumpConnectionID)
        {
            // Every connection of type CyberArkPSM from ConnectionManager.Connections becomes a
            // candidate PSM server.
            UIHelper.LoadCredentialSessions(this.Engine, this.cbPSMServer, ConnectionManager.Connections
                .Where(c => c.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.CyberArkPSM)
                .ToArray());

            // The saved server is found by comparing each candidate's ID, as a string, with the
            // stored CyberArkJumpConnectionID.
            this.cbPSMServer.SelectValue<Connection>((conn) => conn.ID.ToString().Equals(cyberArkJumpConnectionID));
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The license is checked first, so an unlicensed editor writes nothing to the
            // connection.
            if (RegistrationManager.IsLicensed(this.Engine, Daldevel.Licensing.Enums.Product.CyberArkPSM) == false)
                return false;

            // The host may be empty only when it comes from the host repository.
            if (string.IsNullOrEmpty(this.txtHost.Text) && this.UseHostRepository == false)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, this.txtHost);
                return false;
            }

            // The privileged account is required in every case.
            if (string.IsNullOrEmpty(this.txtPrivilegedAccount.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePrivilegedAccountIsRequired,
                    this.txtPrivilegedAccount);
                return false;
            }

            // Each failed check shows its message against the offending widget and returns false,
            // so only the first missing field is reported.
            if (this.cbPSMServer.GetSelectedValue<Connection>() is null)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheGatewayIsRequired, this.cbPSMServer);
                return false;
            }

            if (string.IsNullOrEmpty(this.cbConnectionComponent.GetSelectedValue<string>()))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheComponentIsRequired, this.cbConnectionComponent);
                return false;
            }


            connectionToSave.CyberArkPSM.Host = this.txtHost.Text;
            connectionToSave.CyberArkPSM.PrivilegedAccount = this.txtPrivilegedAccount.Text;
            // The ID is stored as a string, the same form LoadPSMServers compares against when the
            // editor is reopened.
            connectionToSave.CyberArkPSM.CyberArkJumpConnectionID =
                this.cbPSMServer.GetSelectedValue<Connection>()?.ID.ToString() ?? string.Empty;
            connectionToSave.CyberArkPSM.Component = this.cbConnectionComponent.GetSelectedValue<string>();

            return true;
        }
    }
}
