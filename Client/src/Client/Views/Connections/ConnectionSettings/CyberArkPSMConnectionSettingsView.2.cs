/*
 * Edits a CyberArk PSM connection: its host, privileged account, the CyberArk PSM connection used
 * as PSM server, and the connection component. The constructor shows a licence warning and
 * disables the settings grid when the connection type is not licensed. It then fills the server
 * combo with the CyberArk PSM connections and selects the one whose ID matches the stored jump
 * connection ID. Choosing a server reloads the component list from that server's ComponentList.
 * SaveInConnection checks the licence again and then validates the fields in a fixed order,
 * stopping at the first failure and pointing the message at the offending control.
 */
using System;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client.Helpers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;
using ComboBox = Gtk.ComboBox;

namespace Client.Views.Connections.ConnectionSettings
{
    using UIHelper = Client.Helpers.UIHelper;

    [System.ComponentModel.EditorForTypeDescriptor(typeof(CyberArkPSMConnectionTypeDescriptor))]
    public class CyberArkPSMConnectionSettingsView : BaseConnectionSettingsView
    {
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Button butHelpAction;
        [Builder.Object] private readonly ComboBox cbConnectionComponent;
        [Builder.Object] private readonly ComboBox cbPSMServer;
        [Builder.Object] private readonly Grid gridInvalidLicense;
        [Builder.Object] private readonly Grid gridSettings;
        [Builder.Object] private readonly Image imgInvalidLicense;
        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly ListStore storeConnectionComponent;
        [Builder.Object] private readonly ListStore storePSMServer;
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtPrivilegedAccount;

        public CyberArkPSMConnectionSettingsView(ConnectionEngine engine, Connection credentialConnection, ConnectionEditMode connectionEditMode) : base(engine, credentialConnection, connectionEditMode, path: BuilderHelper.GetSourceFile())
        {
            this.Translate();

            this.imgInvalidLicense.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Error).ToPixbuf();

            lblTitle.Text = RegistrationManager.GetNotLicensedWarningMessage(ProductLicense.ProductTypes.ConnectionType);

            // The help button opens the licensing module help for the CyberArk PSM product.
            butHelpAction.Clicked += (_, _) =>
            {
                RegistrationManager.ModuleHelpAction(this.Engine, Daldevel.Licensing.Enums.Product.CyberArkPSM);
            };

            this.Connection = credentialConnection;
            this.ConnectionEditMode = connectionEditMode;

            // One licence check drives both the warning grid's visibility and whether the settings
            // grid accepts input.
            var isValidLicense = RegistrationManager.IsLicensed(ProductLicense.ProductTypes.ConnectionType);

            gridInvalidLicense.Visible = !isValidLicense;
            gridSettings.Sensitive = isValidLicense;

            //Host
            txtHost.Text = this.Connection.CyberArkPSM.Host;

            txtPrivilegedAccount.Text = this.Connection.CyberArkPSM.PrivilegedAccount;

            // Servers are loaded before the component is set because the component list is filled
            // from the selected server's ComponentList.
            LoadPSMServers(this.Connection.CyberArkPSM.CyberArkJumpConnectionID);

            SetComponent(this.Connection.CyberArkPSM.Component);
        }

        private void OnPSMServerChanged(object sender, EventArgs args)
        {
            LoadComponents();
        }

        private void LoadComponents()
        {
            // With no server selected, the existing component list is left as it is.
            var jumpConnection = cbPSMServer.GetSelectedValue<Connection>();

            if (jumpConnection == null)
                return;

            // The store is cleared first so that switching servers replaces the component list
            // instead of appending to it.
            storeConnectionComponent.Clear();

            foreach (var component in jumpConnection.CyberArkPSM.ComponentList)
            {
                storeConnectionComponent.AppendValues(component);
            }
        }

        private void SetComponent(string component)
        {
            // If the list is empty, the stored component is not applied and the combo keeps no
            // selection.
            if (storeConnectionComponent.IterNChildren() <= 0)
                return;

            // Matches the stored component string against column 0 of the component store.
            cbConnectionComponent.SetValue(component, 0);
        }

        private void LoadPSMServers(string cyberArkJumpConnectionID)
        {
            UIHelper.LoadCredentialSessions(cbPSMServer, ConnectionManager.Connections.Where((c) =>
            {
                return c.ConnectionType == ConnectionType.CyberArkPSM;
            }).ToArray());

            cbPSMServer.SelectValue<Connection>((conn) =>
            {
                // The stored jump connection ID is compared with the candidate's ID string by
                // exact ordinal match, so it must have been saved in the same ToString form, as it
                // is in SaveInConnection.
                return conn.ID.ToString().Equals(cyberArkJumpConnectionID, StringComparison.Ordinal);
            });
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The licence is rechecked at save time, so an unlicensed view cannot save even though
            // it was opened.
            if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.ConnectionType, true))
            {
                return false;
            }

            // The host may be left empty only when it comes from the host repository.
            if (string.IsNullOrEmpty(txtHost.Text) && !this.UseHostRepository)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, txtHost);
                return false;
            }
            // The privileged account has no repository alternative and is always required.
            if (string.IsNullOrEmpty(txtPrivilegedAccount.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePrivilegedAccountIsRequired, txtPrivilegedAccount);
                return false;
            }

            // The selected PSM server connection acts as the gateway; saving needs one.
            var jumpConnection = cbPSMServer.GetSelectedValue<Connection>();
            if (jumpConnection == null)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheGatewayIsRequired, cbPSMServer);
                return false;
            }

            var component = cbConnectionComponent.GetSelectedValue<string>();
            if (string.IsNullOrEmpty(component))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheComponentIsRequired, cbConnectionComponent);
                return false;
            }

            connectionToSave.CyberArkPSM.Host = txtHost.Text;
            connectionToSave.CyberArkPSM.PrivilegedAccount = txtPrivilegedAccount.Text;
            // The jump connection is stored by its ID string, which the constructor later matches
            // in LoadPSMServers.
            connectionToSave.CyberArkPSM.CyberArkJumpConnectionID = jumpConnection != null ? jumpConnection.ID.ToString() : string.Empty;
            connectionToSave.CyberArkPSM.Component = component;

            return true;
        }
    }
}
