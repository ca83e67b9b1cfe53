/*
 * Edits a VPN setting that points at another saved gateway entry. Connections builds, once, a list
 * of ConnectionModel wrappers for the other Gateway-type entries. ExistingGateway maps between
 * that list and the ID string in ConnectionModel.VPN.ExistingGatewayID, raising key-value change
 * notices so bound controls follow. The browse action offers the same list in a selection sheet
 * and writes the pick back through that property. Advanced settings live in a child controller
 * that AdvancedView creates lazily and that SaveConnectionFromControls also saves through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ExistingGatewaySettingsViewController"), EditorForTypeDescriptor(typeof(ExistingGatewayVPNTypeDescriptor))]
    public partial class ExistingGatewaySettingsViewController : VPNSettingsViewController
    {
        /// <summary>
        /// Both are created together on the first read of AdvancedView and stay null until then.
        /// </summary>
        NSView _AdvancedView;
        AdvancedVPNSettingsViewController _AdvancedVPNSettingsViewController;
        /// <summary>
        /// Filled on the first read of Connections; later changes to the connection service are not
        /// reflected.
        /// </summary>
        NSArray _Connections = null;

        #region client lifecycle

        public ExistingGatewaySettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ExistingGatewaySettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public ExistingGatewaySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "ExistingGatewaySettingsViewController", NSBundle.MainBundle)
        {
        }

        [Action("butBrowseClick:")]
        private void butBrowseClick(NSObject sender)
        {
            // The picker takes plain Connection objects, so the wrapped models are unwrapped
            // first.
            var nodes = Connections.ToManagedArray<ConnectionModel>();

            List<Connection> tempList = new List<Connection>();
            foreach (var vrow in nodes)
            {
                tempList.Add(vrow.Connection);
            }

            var vc = new SelectEntryViewController();

            vc.LoadConnectionList(tempList.ToArray());
            // Only an OK result with at least one selection changes the gateway; when several are
            // selected, the first one wins.
            if (DialogHelper.RunSheetForController(vc) == DialogResult.OK && !ArrayUtils.IsNullOrEmpty(vc.SelectedNodes))
            {
                ExistingGateway = new ConnectionModel(vc.SelectedNodes[0].Tag as Connection);
            }
        }

        #endregion



        public override NSView AdvancedView
        {
            get
            {
                if (_AdvancedView == null)
                {
                    _AdvancedVPNSettingsViewController = new AdvancedVPNSettingsViewController(ConnectionTypeDescriptor);
                    // The binding ties the child's models to this controller's, so replacing the
                    // model here also updates the advanced panel.
                    _AdvancedVPNSettingsViewController.Bind("ConnectionModel", this, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);
                    _AdvancedVPNSettingsViewController.Bind("CredentialModel", this, "CredentialModel", ObjectHelper.NSDictionaryEmpty);

                    _AdvancedView = _AdvancedVPNSettingsViewController.View;
                }
                return _AdvancedView;
            }
        }

        [Export("connections")]
        public NSArray Connections
        {
            get
            {
                if (_Connections == null)
                {
                    _Connections = GetConnections();
                }
                return _Connections;
            }
        }

        [Export("existingGateway")]
        public ConnectionModel ExistingGateway
        {
            get
            {
                // With no gateway stored yet, a read defaults to the first candidate and stores
                // its ID through the setter, so the read itself raises a change notice.
                if (string.IsNullOrEmpty(ConnectionModel.VPN.ExistingGatewayID))
                {
                    if (Connections.Count > 0)
                    {
                        ExistingGateway = Connections.GetItem<ConnectionModel>(0);
                    }
                }

                // Linear search by ID string. An ID that matches no candidate, including one that
                // is set but no longer qualifies, yields null and does not fall back to the first
                // entry.
                for (nuint i = 0; i < Connections.Count; i++)
                {
                    if (Connections.GetItem<ConnectionModel>(i).Connection.ID.ToString() == ConnectionModel.VPN.ExistingGatewayID)
                    {
                        return Connections.GetItem<ConnectionModel>(i);
                    }
                }

                return null;
            }
            set
            {
                // The will/did change calls bracket the write so bindings on "existingGateway"
                // refresh; removing them leaves the bound controls stale.
                WillChangeValue("existingGateway");

                if (value == null)
                {
                    ConnectionModel.VPN.ExistingGatewayID = string.Empty;
                }
                else
                {
                    ConnectionModel.VPN.ExistingGatewayID = value.Connection.ID.ToString();
                }

                DidChangeValue("existingGateway");
            }
        }

        public override NSView SettingsView
        {
            get
            {
                return View;
            }
        }

        public new ExistingGatewaySettingsView View
        {
            get
            {
                return (ExistingGatewaySettingsView)base.View;
            }
        }

        public override void SaveConnectionFromControls(Connection connection)
        {
            connection.VPN.ExistingGatewayID = ConnectionModel.Connection.VPN.ExistingGatewayID;            
            // AdvancedView must have been read before this call, because only that getter creates
            // the advanced controller.
            _AdvancedVPNSettingsViewController.SaveConnectionFromControls(connection);
        }

        public override void SetToDefault()
        {
            // Cleared without change notices; the next read of ExistingGateway then falls back to
            // the first candidate.
            ConnectionModel.VPN.ExistingGatewayID = string.Empty;
        }

        private NSArray GetConnections()
        {
            var connections = Kernel.ConnectionService.Connections;
            var connectionsModel = new NSMutableArray();
            foreach (var connection in connections)
            {
                // The entry being edited is skipped so it cannot name itself as its own gateway.
                if (connection.ID == ConnectionModel.Connection.ID)
                    continue;

                // Only gateway entries qualify as gateways.
                if (connection.ConnectionType != ConnectionType.Gateway)
                    continue;
                
                connectionsModel.Add(new ConnectionModel(connection));
            }

            return connectionsModel;
        }
    }
}
