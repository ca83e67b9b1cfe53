/*
 * Edits the ordered list of SSH gateways that a VPN connection goes through, backed by a GTK
 * ListStore whose rows hold the host, the port and the SSHGateway itself. Add and Edit open an
 * EditSSHGatewayWindow and write the returned gateway into a row, Delete asks for confirmation,
 * and Move Up and Move Down reorder rows. Each of these actions, and each selection change, calls
 * SetControlStates so that only the buttons that apply are enabled. SaveInConnection copies the
 * rows into the connection in display order.
 */
using Gtk;
using System;
using System.Collections.Generic;
using Client.Manager;
using Client.Utils;
using Client.Views.Connections.VPNSettings;
using Client.Windows;
using Daldevel.Extensions.Linux;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{

	[EditorForTypeDescriptor(typeof(SSHGatewayVPNTypeDescriptor))]
	public class SSHGatewayVPNSettingsView : BaseVPNSettingsView
    {
		/// <summary>
		/// Column index of the SSHGateway object in each store row; columns 0 and 1 hold the host
		/// and port shown in the list.
		/// </summary>
		const int SSH_GATEWAY_VALUE = 2;
		[Builder.Object] readonly Frame frmSSHGatewayList;
		[Builder.Object] readonly Button butEditSSHGateway;
		[Builder.Object] readonly Button butDeleteSSHGateway;
		[Builder.Object] readonly Button butMoveUpSSHGateway;
		[Builder.Object] readonly Button butMoveDownSSHGateway;
		[Builder.Object] readonly TreeView tvSSHGateway;
		[Builder.Object] readonly ListStore storeTvSSHGateway;

		public SSHGatewayVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : 
			base(engine, connection, connectionEditMode)
        {
            SetControlStates();
		}

        /// <summary>
        /// Walks the store from top to bottom and collects the gateway from each row. Returning
        /// false from the callback keeps GTK's Foreach going to the end, and rows without an
        /// SSHGateway in column 2 are skipped.
        /// </summary>
        List<SSHGateway> SshGatewaysList
        {
            get
            {
                var list = new List<SSHGateway>();
                storeTvSSHGateway.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, SSH_GATEWAY_VALUE) is SSHGateway sshGateway)
                        list.Add(sshGateway);
                    
                    return false;
                });

                return list;
            }
        }

        public override bool SaveInConnection(Connection connection)
        {
            var sshGatewaysList = SshGatewaysList;
            // An empty store produces an empty array, so the connection's previous gateways are
            // replaced with none.
            connection.VPN.SSHGateways = sshGatewaysList.Count > 0 ? [.. sshGatewaysList] : [];

            return true;
        }

        void OnAddSSHGateway(object sender, EventArgs args)
        {
            // The dialog starts from a blank gateway and is disposed when the method returns; any
            // response other than OK discards it.
            using var window = new EditSSHGatewayWindow(new SSHGateway(), Connection);

            if (window.Run() != (int)ResponseType.Ok)
                return;

            var sshGateway = window.GetSSHGateway();
            storeTvSSHGateway.AppendValues(sshGateway.Host, sshGateway.Port, sshGateway);
            SetControlStates();
        }

        void OnEditSSHGateway(object sender, EventArgs args)
        {
            // Nothing happens unless the selected row holds a gateway.
            if (!tvSSHGateway.Selection.GetSelected(out var iter) || storeTvSSHGateway.GetValue(iter, SSH_GATEWAY_VALUE) is not SSHGateway sshGateway)
                return;

            using var window = new EditSSHGatewayWindow(sshGateway, Connection);

            if (window.Run() != (int)ResponseType.Ok)
                return;

            var tempSSHGateway = window.GetSSHGateway();
            // The row is overwritten with the gateway the dialog returns, which also updates its
            // displayed host and port.
            storeTvSSHGateway.SetValues(iter, tempSSHGateway.Host, tempSSHGateway.Port, tempSSHGateway);
            SetControlStates();
        }

        void OnDeleteSSHGateway(object sender, EventArgs args)
        {
            if (!tvSSHGateway.Selection.GetSelected(out var iter))
                return;

            if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != System.Windows.Forms.DialogResult.Yes)
                return;

            storeTvSSHGateway.Remove(ref iter);
            SetControlStates();
        }

        void OnMoveUpSSHGateway(object sender, EventArgs args)
        {
            if (!tvSSHGateway.Selection.GetSelected(out var iter)) 
                return;

            // IterPrevious moves the iter it is given, so a copy is used and iter stays on the
            // selected row. SetControlStates enables this button only when a previous row exists.
            // Example: with rows A, B, C and C selected, prevIter points to B and C moves before
            // it, giving A, C, B.
            var prevIter = iter;
            storeTvSSHGateway.IterPrevious(ref prevIter);
            storeTvSSHGateway.MoveBefore(iter, prevIter);
            SetControlStates();
        }

        void OnMoveDownSSHGateway(object sender, EventArgs args)
        {
            if (!tvSSHGateway.Selection.GetSelected(out var iter)) 
                return;

            // This works like moving up: with rows A, B, C and A selected, A moves after B, giving
            // B, A, C.
            var nextIter = iter;
            storeTvSSHGateway.IterNext(ref nextIter);
            storeTvSSHGateway.MoveAfter(iter, nextIter);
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

            // Edit and Delete are enabled only when the selected row carries a gateway.
            var sshGateway = tvSSHGateway.GetSelectedValue<SSHGateway>(SSH_GATEWAY_VALUE);
            butEditSSHGateway.Sensitive = sshGateway != null;
            butDeleteSSHGateway.Sensitive = sshGateway != null;

            // With no selection, every list button is disabled.
            if (!tvSSHGateway.Selection.GetSelected(out var iter))
            {
                butEditSSHGateway.Sensitive = false;
                butDeleteSSHGateway.Sensitive = false;
                butMoveUpSSHGateway.Sensitive = false;
                butMoveDownSSHGateway.Sensitive = false;
                return;
            }

            // Copies are used because IterPrevious and IterNext change their argument, and their
            // return value tells whether a neighbour exists. Example: selecting the first of three
            // rows enables Move Down only.
            var prevIter = iter;
            var nextIter = iter;
            butMoveUpSSHGateway.Sensitive = storeTvSSHGateway.IterPrevious(ref prevIter);
            butMoveDownSSHGateway.Sensitive = storeTvSSHGateway.IterNext(ref nextIter);
        }

        /// <summary>
        /// This overload has an event-handler signature and only refreshes the button states.
        /// </summary>
        void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Appends a row without opening the dialog or refreshing the button states; the port is
        /// stored in its string form.
        /// </summary>
        void AddSSHGateway(SSHGateway gateway)
        {
            storeTvSSHGateway.AppendValues(gateway.Host, gateway.Port.ToString(), gateway);
        }
    }
}
