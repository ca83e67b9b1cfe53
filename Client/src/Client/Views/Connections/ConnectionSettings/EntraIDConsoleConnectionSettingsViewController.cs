/*
 * Lets the user pick the Entra ID tenant for a console connection. The tenant name appears in a
 * read-only field bound to the connection model, and a clear button empties the tenant. A load
 * button signs in through EntraIDManager, lists the organizations the account can see and stores
 * the chosen one's ID and name. The OK check refuses to save while no tenant ID is set, and the
 * clear button is shown only when a tenant ID exists.
 */
using System;
using AppKit;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using System.Windows.Forms;
using Microsoft.Graph.Models;
using System.Linq;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(EntraIDConsoleConnectionTypeDescriptor))]
    public class EntraIDConsoleConnectionSettingsViewController : BaseSettingsViewController
    {
        public EntraIDConsoleConnectionSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        public EntraIDConsoleConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public EntraIDConsoleConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {
        }

        public EntraIDConsoleConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, string nibName, NSBundle bundle) : base(engine, descriptor, nibName, bundle)
        {
        }

        public override void LoadView()
        {
            base.LoadView();

            UIGrid uiGrid = new UIGrid(Class.Name);

            var uibox0 = uiGrid.CreateBox();

            // The field is disabled so the tenant can only change through the load and clear
            // buttons; its value binding shows the model's tenant name.
            UITextFieldCell tenantField = new UITextFieldCell(300f)
            {
                Enabled = false,
                RightPadding = 1f
            };
            tenantField.NativeTextField.Bind("value", this, "self.connectionModel.entraIDConsole.tenantName", null);

            // Kept in a field, unlike the load button, because Clear and Load toggle its
            // visibility after the view is built.
            clearBtn = new UIButtonCell(NSImage.ImageNamed(NSImageName.RemoveTemplate), true)
            {
                RightPadding = 1f
            };

            EventSubscriptionHandler.RegisterEventHandler(Clear,
                 handler => clearBtn.Activated += handler,
                 handler => clearBtn.Activated -= handler);

            UIButtonCell loadBtn = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);

            EventSubscriptionHandler.RegisterEventHandler(ClickLoad,
                handler => loadBtn.Activated += handler,
                handler => loadBtn.Activated -= handler);

            uibox0.CreateStandardRow(new UILabelCell(UIResources.lblTenant, 200f, true), tenantField, clearBtn, loadBtn);

            uiGrid.EmbedUnder(View, null, null);

            // Visibility follows the tenant ID, not the displayed name.
            clearBtn.Visible = !string.IsNullOrEmpty(ConnectionModel.Connection.EntraIDConsole.TenantID);
        }

        public override bool OnBeforeOKClick()
        {
            if (string.IsNullOrEmpty(ConnectionModel.Connection.EntraIDConsole.TenantID))
            {
                UIManager.ShowErrorMessage(MsgResources.TheTenantIsRequired);
                return false;
            }

            return true;
        }

        void Clear(object sender, EventArgs e)
        {
            // Both ID and name are emptied together, so the bound field goes blank and
            // OnBeforeOKClick blocks saving until a tenant is loaded again.
            ConnectionModel.EntraIDConsole.TenantID = ConnectionModel.EntraIDConsole.TenantName = string.Empty;
            clearBtn.Visible = false;
        }

        void ClickLoad(object sender, EventArgs e)
        {
            Load();
        }

        async void Load()
        {
            // Signs in against the "common" authority; the canceled flag is not used, and a null
            // client ends the load without a message.
            var (client, canceled) = EntraIDManager.CreateClient("common");

            if (client == null) // not logged in and some error happend
                return;

            var (success, organizationCollection) = await EntraIDManager.HandleRequestError(client, async () => await client.Graph.Organization.GetAsync());
            // A failed request, a null collection or a null Value all become an empty array, so
            // the single length check below reports every one of these cases with one message.
            var organizations = (success ? organizationCollection?.Value?.ToArray() : null) ?? Array.Empty<Organization>();

            if (organizations.Length < 1)
            {
                UIManager.ShowErrorMessage(MsgResources.FailedToLoadAnyTenants);
                return;
            }

            var organizationName = string.Empty;
            var organizationID = string.Empty;

            const string tenantNameTag = "name";
            const string tenantIDTag = "id";

            // Example: a single organization is taken directly with no dialog; with three, the
            // user picks a row from a two-column list of display name and ID.
            if (organizations.Length == 1)
            {
                organizationName = organizations[0].DisplayName;
                organizationID = organizations[0].Id;
            }
            else
            {
                // The dialog's choice leaves through the captured organizationName and
                // organizationID locals, which are read after Invoke returns.
                ThreadManager.Invoke(() =>
                {
                    var table = new DataTable();
                    table.Columns.Add(new DataColumn(tenantNameTag));
                    table.Columns.Add(new DataColumn(tenantIDTag));

                    ColumnBinding[] bindings = [
                            new() { Name = tenantNameTag, HeaderText = UIResources.lblDisplayName, DataPropertyName = tenantNameTag, Width = 300 },
                            new() { Name = tenantIDTag, HeaderText = UIResources.lblTenantID, DataPropertyName = tenantIDTag, Width = 500 }];

                    var selectTenantController = new SelectFromListViewController(Engine, table, bindings, false);

                    foreach (var entry in organizations)
                    {
                        table.Rows.Add(new[] { entry.DisplayName, entry.Id });
                    }

                    if (selectTenantController.ShowDialog() == DialogResult.OK)
                    {
                        organizationName = selectTenantController.ListModel.CurrentRow[tenantNameTag].ToString();
                        organizationID = selectTenantController.ListModel.CurrentRow[tenantIDTag].ToString();
                    }
                });
            }

            // An empty ID here means the dialog was dismissed without OK or the chosen
            // organization had no ID, so the current tenant is left unchanged.
            if (string.IsNullOrEmpty(organizationID))
            {
                return;
            }

            ConnectionModel.EntraIDConsole.TenantID = organizationID;
            ConnectionModel.EntraIDConsole.TenantName = organizationName;
            clearBtn.Visible = !string.IsNullOrEmpty(ConnectionModel.Connection.EntraIDConsole.TenantID);
        }

        #region Members

        private UIButtonCell clearBtn;

        #endregion
    }
}
