/*
 * Edits the VPN setting that routes a connection through another VPN connection that already
 * exists. The candidate list is built once from the connection service and holds the VPN
 * connections other than the one being edited. The chosen gateway is stored as an ID string on the
 * connection model, so reading it means searching the list for a matching ID. The advanced VPN
 * panel is created lazily and shares this controller's ConnectionModel and HasChanges through
 * bindings; saving copies the gateway ID and then delegates to that panel.
 */
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ExistingGatewaySettingsViewController")]
    [EditorForTypeDescriptor(typeof(ExistingGatewayVPNTypeDescriptor))]
    public partial class ExistingGatewaySettingsViewController : VPNSettingsViewController
    {

        public ExistingGatewaySettingsViewController(IntPtr handle) : base(handle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        /// <exclude />
        [Export("initWithCoder:")]
        public ExistingGatewaySettingsViewController(NSCoder coder) : base(coder)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        public ExistingGatewaySettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "ExistingGatewaySettingsView", NSBundle.MainBundle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        public new ExistingGatewaySettingsView View
        {
            get
            {
                return (ExistingGatewaySettingsView)base.View;
            }
        }

        private NSView _advancedView;
        public override NSView AdvancedView
        {
            get
            {
                // The advanced panel is built the first time it is asked for and is reused after
                // that.
                if (_advancedView == null)
                {
                    LoadViewAdvanced();
                }
                return _advancedView;
            }
        }

        public override NSView SettingsView
        {
            get
            {
                return View;
            }
        }

        [Export("connections")]
        public NSArray Connections
        {
            // The list is computed once and cached, so connections added or changed in the service
            // later do not appear in this controller.
            get { return _connections ?? (_connections = LoadConnections()); }
        }
        private NSArray _connections;

        [Export("existingGateway")]
        public ConnectionModel ExistingGateway
        {
            get
            {
                // When no gateway is chosen yet, the getter picks the first candidate and writes
                // its ID through the setter. Merely reading the property therefore stores a
                // default and raises change notifications.
                if (string.IsNullOrEmpty(ConnectionModel.VPN.ExistingGatewayID))
                {
                    if (Connections.Count > 0)
                    {
                        ExistingGateway = Connections.GetItem<ConnectionModel>(0);
                    }
                }
                // IDs are compared as strings, which matches how the setter stores them. For
                // example, a stored ID equal to the second candidate's ID.ToString() returns that
                // candidate.
                for (nuint i = 0; i < Connections.Count; i++)
                {
                    if (Connections.GetItem<ConnectionModel>(i).Connection.ID.ToString() == ConnectionModel.VPN.ExistingGatewayID)
                    {
                        return Connections.GetItem<ConnectionModel>(i);
                    }
                }
                // Reached when the list is empty or when the stored ID matches no candidate, such
                // as a gateway that is no longer a VPN connection.
                return null;
            }
            set
            {
                WillChangeValue("existingGateway");
                // Clearing the selection stores an empty string rather than null, and the getter
                // treats that as nothing chosen.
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

        #region IConnectionSettingsView
        public override void SaveConnectionFromControls(Connection connection)
        {
            connection.VPN.ExistingGatewayID = ConnectionModel.Connection.VPN.ExistingGatewayID;
            // The advanced panel then writes its own settings into the same connection.
            advancedVPNSettingsViewController.SaveConnectionFromControls(connection);
        }

        public override void SetToDefault()
        {
            // Only the gateway ID is reset, so the next read of ExistingGateway picks the first
            // candidate again.
            ConnectionModel.VPN.ExistingGatewayID = string.Empty;
        }
        #endregion

        #region Misc
        private AdvancedVPNSettingsViewController advancedVPNSettingsViewController;

        private void LoadViewAdvanced()
        {
            advancedVPNSettingsViewController = new AdvancedVPNSettingsViewController(ConnectionTypeDescriptor);
            // Binding rather than assigning keeps the child's ConnectionModel and HasChanges in
            // step with this controller's values as they change.
            advancedVPNSettingsViewController.Bind(nameof(ConnectionModel).ToNSString(), this, nameof(ConnectionModel), ObjectHelper.NSDictionaryEmpty);
            advancedVPNSettingsViewController.Bind(nameof(HasChanges).ToNSString(), this, nameof(HasChanges), ObjectHelper.NSDictionaryEmpty);
            _advancedView = advancedVPNSettingsViewController.View;
        }

        private NSArray LoadConnections()
        {
            var connections = new NSMutableArray();
            foreach (var connection in Kernel.ConnectionService.Connections)
            {
                // The connection under edit is excluded so it cannot be chosen as its own gateway.
                if (connection.ID != ConnectionModel.Connection.ID)
                {
                    if (connection.ConnectionType == ConnectionType.VPN)
                    {
                        connections.Add(new ConnectionModel(connection));
                    }
                }
            }
            return connections;
        }
        #endregion
    }
}
