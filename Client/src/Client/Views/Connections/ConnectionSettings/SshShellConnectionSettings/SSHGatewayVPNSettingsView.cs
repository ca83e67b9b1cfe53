/*
 * Settings page for an SSH gateway chain. Each row of storeTvSSHGateway holds a host, a port and
 * the SSHGateway object, and row order is the chain order. LoadInControls appends the connection's
 * gateways. The add, edit, delete and move handlers change rows through EditSSHGatewayWindow or
 * the store's move calls, and each one then calls SetControlStates so the buttons match the
 * selection and its position. SaveInConnection reads the rows back through SshGatewaysList and
 * replaces connection.VPN.SSHGateways.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Views.Connections.VPNSettings;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    [EditorForTypeDescriptor(typeof(SSHGatewayVPNTypeDescriptor))]
    public class SSHGatewayVPNSettingsView : BaseVPNSettingsView
    {
        /// <summary>
        /// Column that holds the SSHGateway object; columns 0 and 1 only display the host and port.
        /// </summary>
        private const int SSH_GATEWAY_VALUE = 2;

        [Builder.Object] private readonly Frame frmSSHGatewayList;
        [Builder.Object] private readonly Button butEditSSHGateway;
        [Builder.Object] private readonly Button butDeleteSSHGateway;
        [Builder.Object] private readonly Button butMoveUpSSHGateway;
        [Builder.Object] private readonly Button butMoveDownSSHGateway;

        [Builder.Object] private readonly TreeView tvSSHGateway;
        [Builder.Object] private readonly ListStore storeTvSSHGateway;

        public SSHGatewayVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            SetControlStates();
        }

        /// <summary>
        /// Builds a new list on each read, walking the rows from top to bottom so the saved array
        /// keeps the displayed order.
        /// </summary>
        private List<SSHGateway> SshGatewaysList
        {
            get
            {
                List<SSHGateway> list = new List<SSHGateway>();
                storeTvSSHGateway.Foreach((model, path, iter) =>
                {
                    // Rows whose object column does not hold an SSHGateway are skipped; returning
                    // false from the Foreach callback keeps the walk going in both branches.
                    if (!(model.GetValue(iter, SSH_GATEWAY_VALUE) is SSHGateway visitor))
                    {
                        return false;
                    } else
                    {
                        list.Add(visitor);
                    }
                    return false;
                });
                return list;
            }
        }
        
        public override bool SaveInConnection(Connection connection)
        {
            var sshGateways = SshGatewaysList;
            // An empty store is saved as an empty array, never as null.
            connection.VPN.SSHGateways = sshGateways.Count > 0 ? sshGateways.ToArray() : Array.Empty<SSHGateway>();
            return true;
        }

        void OnAddSSHGateway(object sender, EventArgs args)
        {
            // A fresh SSHGateway seeds the dialog, and on Ok the object returned by GetSSHGateway
            // is appended as the last hop.
            using (EditSSHGatewayWindow editSSHGatewayWindow = new EditSSHGatewayWindow(new SSHGateway(), this.Connection))
            {
                ResponseType responseType = (ResponseType) editSSHGatewayWindow.Run();
                if (responseType != ResponseType.Ok)
                {
                    return;
                }
                SSHGateway newSshGateway = editSSHGatewayWindow.GetSSHGateway();
                this.storeTvSSHGateway.AppendValues(newSshGateway.Host, newSshGateway.Port, newSshGateway);
                SetControlStates();
            }
        }

        void OnEditSSHGateway(object sender, EventArgs args)
        {
            TreeIter iter;
            // Editing needs a selected row whose object column holds an SSHGateway, and this test
            // also guards the cast below.
            if (!this.tvSSHGateway.Selection.GetSelected(out iter) || !(this.storeTvSSHGateway.GetValue(iter, SSH_GATEWAY_VALUE) is SSHGateway))
            {
                return;
            }
            using (EditSSHGatewayWindow editSSHGatewayWindow = new EditSSHGatewayWindow(
                       (SSHGateway) this.storeTvSSHGateway.GetValue(iter, SSH_GATEWAY_VALUE), this.Connection))
            {
                ResponseType responseType = (ResponseType) editSSHGatewayWindow.Run();
                if (responseType != ResponseType.Ok)
                {
                    return;
                }
                SSHGateway sshGateway = editSSHGatewayWindow.GetSSHGateway();
                // The row is overwritten at the same position, so the hop keeps its place in the
                // chain.
                this.storeTvSSHGateway.SetValues(iter, sshGateway.Host, sshGateway.Port, sshGateway);
                SetControlStates();
            }
        }

        void OnDeleteSSHGateway(object sender, EventArgs args)
        {
            // With no selection the question is never asked; otherwise only a Yes answer deletes
            // the row.
            if (!this.tvSSHGateway.Selection.GetSelected(out var iter) ||
                UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) !=
                DialogResult.Yes)
            {
                return;
            }

            this.storeTvSSHGateway.Remove(ref iter);
            SetControlStates();
        }

        void OnMoveUpSSHGateway(object sender, EventArgs args)
        {
            if (!this.tvSSHGateway.Selection.GetSelected(out var selectedSshGatewaysSourceIter))
            {
                return;
            }

            // TreeIter is a struct, so this copy can be stepped back to the previous row while the
            // original still points at the selection.
            var selectedSshGatewaysDestIter = selectedSshGatewaysSourceIter;
            this.storeTvSSHGateway.IterPrevious(ref selectedSshGatewaysDestIter);
            // Moving the selection before its predecessor swaps the two; for example, rows A, B, C
            // with C selected become A, C, B.
            this.storeTvSSHGateway.MoveBefore(selectedSshGatewaysSourceIter, selectedSshGatewaysDestIter);
            SetControlStates();
        }

        void OnMoveDownSSHGateway(object sender, EventArgs args)
        {
            if (!this.tvSSHGateway.Selection.GetSelected(out var selectedSSshGatewaysSourceIter))
            {
                return;
            }

            var iter2 = selectedSSshGatewaysSourceIter;
            this.storeTvSSHGateway.IterNext(ref iter2);
            // Moving the selection after the next row swaps it downward; rows A, B, C with A
            // selected become B, A, C.
            this.storeTvSSHGateway.MoveAfter(selectedSSshGatewaysSourceIter, iter2);
            SetControlStates();
        }

        void OnSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        void OnConnectThroughSSHToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        public override VPNApplication Application { get; }

        public override void SetControlStates()
        {
            base.SetControlStates();
            
            
            // Edit and delete are enabled first according to whether the selected row holds an
            // SSHGateway.
            SSHGateway selectedSshGateway = tvSSHGateway.GetSelectedValue<SSHGateway>(SSH_GATEWAY_VALUE);

            this.butEditSSHGateway.Sensitive = (selectedSshGateway != null);
            this.butDeleteSSHGateway.Sensitive = (selectedSshGateway != null);

            TreeIter iter;
            // With no selection, all four buttons are disabled.
            if (!this.tvSSHGateway.Selection.GetSelected(out iter))
            {
                this.butEditSSHGateway.Sensitive = false;
                this.butDeleteSSHGateway.Sensitive = false;
                this.butMoveUpSSHGateway.Sensitive = false;
                this.butMoveDownSSHGateway.Sensitive = false;
            }
            else
            {
                var iter2 = iter;
                TreeIter iter3 = iter;
                // Up is enabled when a previous row exists and Down when a next row exists; with
                // three rows, the first allows only Down, the middle allows both, and the last
                // allows only Up.
                this.butMoveUpSSHGateway.Sensitive = (this.storeTvSSHGateway.IterPrevious(ref iter2));
                this.butMoveDownSSHGateway.Sensitive = this.storeTvSSHGateway.IterNext(ref iter3);
            }
        }
        void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }
        
        
        /// <summary>
        /// Lists the entry's gateway chain in its order.
        /// </summary>
        public override void LoadInControls(Connection connection)
        {
            // A null gateway array loads as no rows.
            foreach (var gateway in connection.VPN.SSHGateways ?? Array.Empty<SSHGateway>())
                AppendSSHGatewayToStore(gateway);
        }

        private void AppendSSHGatewayToStore(SSHGateway gateway)
        {
            this.storeTvSSHGateway.AppendValues(gateway.Host, gateway.Port.ToString(), gateway);
        }
    }
}
