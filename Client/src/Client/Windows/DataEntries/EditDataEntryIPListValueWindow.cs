/*
 * Edits one IP list item in a modal dialog. The constructor copies the item's ten text fields into
 * entries and a text view. Once the name and host are filled, OnOk builds a new item from the
 * current widget text, responds Ok and hides the dialog. Callers read the result from IPListItem
 * after an Ok response, and this dialog does not write to the item it was given.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;

using Daldevel.RemoteDesktopManager.Properties;
namespace Client.Windows.DataEntries
{
    public class EditDataEntryIPListValueWindow : BaseModalDialog
    {
        #region Builder

        [UI] private readonly Entry txtName = default;
        [UI] private readonly Entry txtHost = default;
        [UI] private readonly TextView txtDescription = default;
        [UI] private readonly Entry txtIpRange = default;
        [UI] private readonly Entry txtSubnet = default;
        [UI] private readonly Entry txtVlanId = default;
        [UI] private readonly Entry txtGateway = default;
        [UI] private readonly Entry txtFireWall = default;
        [UI] private readonly Entry txtDhcpServer = default;
        [UI] private readonly Entry txtDhcpRange = default;

        #endregion

        public EditDataEntryIPListValueWindow(DataEntryIPListItem ipListItem) : this(ipListItem,
            BuilderHelper.CreateBuilder())
        {
        }

        private EditDataEntryIPListValueWindow(DataEntryIPListItem ipListItem, Builder builder) : base(builder
            .GetRawOwnedObject("EditDataEntryIPListValueWindow"))
        {
            builder.Autoconnect(this);

            this.Translate();

            this.txtName.Text = ipListItem.Name;
            this.txtHost.Text = ipListItem.Host;
            this.txtDescription.Buffer.Text = ipListItem.Description;
            this.txtIpRange.Text = ipListItem.IPRange;
            this.txtSubnet.Text = ipListItem.Subnet;
            this.txtVlanId.Text = ipListItem.VlanID;
            this.txtGateway.Text = ipListItem.Gateway;
            this.txtFireWall.Text = ipListItem.FirewallZone;
            this.txtDhcpServer.Text = ipListItem.DHCPServer;
            this.txtDhcpRange.Text = ipListItem.DHCPRange;
        }

        /// <summary>
        /// View mode locks only the name, host and description. The other seven fields stay
        /// editable whatever the value.
        /// </summary>
        public bool IsViewMode
        {
            set
            {
                this.txtName.IsEditable = !value;
                this.txtHost.IsEditable = !value;
                this.txtDescription.Editable = !value;
            }
        }

        /// <summary>
        /// Stays null until OnOk accepts the input, so it is only meaningful after an Ok response.
        /// </summary>
        public DataEntryIPListItem IPListItem { get; private set; }

        #region Members

        /// <summary>
        /// Only the name and host are required. A null or empty value in either shows an error and
        /// keeps the dialog open, while the description and network fields may be left blank.
        /// </summary>
        private bool CanSave()
        {
            if (string.IsNullOrEmpty(txtHost.Text) || string.IsNullOrEmpty(txtName.Text))
            {
                UIService.ShowErrorMessage(MsgResources.PleaseEnterTheNameAndValue);
                return false;
            }

            return true;
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (!CanSave())
            {
                return;
            }

            // A fresh item is built instead of updating the one passed to the constructor, so
            // dismissing the dialog leaves that item untouched.
            this.IPListItem = new DataEntryIPListItem
            {
                Name = this.txtName.Text,
                Host = this.txtHost.Text,
                Description = this.txtDescription.Buffer.Text,
                IPRange = this.txtIpRange.Text,
                Subnet = this.txtSubnet.Text,
                VlanID = this.txtVlanId.Text,
                Gateway = this.txtGateway.Text,
                FirewallZone = this.txtFireWall.Text,
                DHCPServer = this.txtDhcpServer.Text,
                DHCPRange = this.txtDhcpRange.Text
            };

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
