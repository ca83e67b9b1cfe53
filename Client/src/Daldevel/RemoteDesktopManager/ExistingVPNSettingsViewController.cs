/*
 * An editor for VPN entries that reuse another existing connection as their link, covering
 * existing-session, existing-SSH and existing-proxy-tunnel types. It lists candidate connections
 * from the current UI engine, filtered by the selected VPN application, and exposes the chosen one
 * through the KVO key existingSession. That key is stored as the chosen connection's ID string on
 * the model's VPN object, and setting it also derives isSSH. The advanced tab's controller is
 * built lazily on the first read of AdvancedView. Saving copies the link and gateway options and
 * then delegates to that controller.
 */
using System;
using AppKit;
using Foundation;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(ExistingSessionVPNTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(ExistingSSHVPNTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(ExistingProxyTunnelVPNTypeDescriptor))]
    public partial class ExistingVPNSettingsViewController : VPNSettingsViewController
    {
        /// <summary>
        /// Null until AdvancedView is first read.
        /// </summary>
        private AdvancedVPNSettingsViewController _advancedVpnSettingsViewController;
        private NSView _advancedView;
        /// <summary>
        /// Filled on the first read of Connections and not rebuilt afterwards, so later changes in
        /// the engine's connection list are not reflected.
        /// </summary>
        private NSArray _connections;
        private bool _isSSH = false;
        private bool _usePrivateVault = false;

        public ExistingVPNSettingsViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ExistingVPNSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public ExistingVPNSettingsViewController(IConnectionTypeDescriptor descriptor) :
            base(descriptor, $"{nameof(ExistingVPNSettingsViewController)}", NSBundle.MainBundle)
        {
        }

        public override NSView AdvancedView
        {
            get
            {
                // Lazy creation: the advanced controller and its view are built on first access.
                if (this._advancedView == null)
                {
                    InitializeAdvancedVpnViewController();
                }
                return this._advancedView;
            }
        }

        [Export("connections")]
        public NSArray Connections
        {
            get
            {
                if (this._connections == null)
                {
                    this._connections = LoadConnections();
                }

                return this._connections;
            }
        }


        [Export("existingSession")]
        public ConnectionModel ExistingSession
        {
            get
            {
                // With no stored ID, the first candidate becomes the default by going through the
                // setter, which writes its ID and raises existingSession change notices; with an
                // empty list nothing is chosen.
                if (string.IsNullOrEmpty(this.ConnectionModel.VPN.ExistingSessionID))
                {
                    if (this.Connections.Count > 0)
                    {
                        this.ExistingSession = Connections.GetItem<ConnectionModel>(0);
                    }
                }

                // Linear scan comparing each candidate's ID string with the stored one; for
                // example, stored ID X with candidates [A, X] returns the second item.
                for (nuint i = 0; i < Connections.Count; i++)
                {
                    if (Connections.GetItem<ConnectionModel>(i).Connection.ID.ToString() == (this.ConnectionModel.VPN.ExistingSessionID))
                    {
                        return Connections.GetItem<ConnectionModel>(i);
                    }
                }

                // Reached when the stored ID names no listed candidate, or the list is empty.
                return null;
            }

            set
            {
                this.WillChangeValue("existingSession");

                // Clearing the selection stores an empty ID and turns SSH mode off.
                if (value == null)
                {
                    this.ConnectionModel.VPN.ExistingSessionID = string.Empty;
                    this.IsSSH = false;
                }
                else
                {
                    this.ConnectionModel.VPN.ExistingSessionID = value.Connection.ID.ToString();
                    // SSH mode is on for an SSH tunnel, or for a VPN entry whose application is
                    // ExistingSSHExternalBrowser.
                    this.IsSSH = value.Connection != null && (value.Connection.ConnectionType == ConnectionType.SSHTunnel || (value.Connection.ConnectionType == ConnectionType.VPN && value.Connection.VPN.Application == VPNApplication.ExistingSSHExternalBrowser));
                }

                this.DidChangeValue("existingSession");
            }
        }

        [Export("isSSH")]
        public bool IsSSH
        {
            get
            {
                return this._isSSH;
            }

            set
            {
                this.WillChangeValue("isSSH");
                this._isSSH = value;
                this.DidChangeValue("isSSH");
            }
        }

        public override NSView SettingsView
        {
            get { return this.View; }
        }

        [Export("usePrivateVault")]
        public bool UsePrivateVault
        {
            get
            {
                return this._usePrivateVault;
            }

            set
            {
                this.WillChangeValue("usePrivateVault");
                this._usePrivateVault = value;
                this.DidChangeValue("usePrivateVault");
            }
        }

        public ExistingVPNSettingsView View
        {
            get
            {
                return (ExistingVPNSettingsView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            // Reading ExistingSession here may assign the first candidate as a default; IsSSH is
            // then set with the same rule the setter uses. Each read rescans Connections.
            base.AwakeFromNib();

            // Bind the existing session to the Connection ID when initializing the model 

            if (ExistingSession != null)
            {

                // Force SSH option if required

                if (ExistingSession.Connection.ConnectionType == ConnectionType.SSHTunnel || (ExistingSession.Connection.ConnectionType == ConnectionType.VPN && ExistingSession.Connection.VPN.Application == VPNApplication.ExistingSSHExternalBrowser))
                {
                    this.IsSSH = true;
                }
                else
                {
                    this.IsSSH = false;
                }
            }
            else
            {
                this.IsSSH = false;
            }
        }

        public override void SaveConnectionFromControls(Connection connection)
        {
            connection.VPN.ExistingSessionID = this.ConnectionModel.VPN.ExistingSessionID;
            connection.VPN.UseOverSecureGateway = this.ConnectionModel.VPN.UseOverSecureGateway;
            connection.VPN.UseDynamicPort = this.ConnectionModel.VPN.UseDynamicPort;
            // ForceLocalhostWithDynamicPort and Visibility are read from the wrapped Connection's
            // VPN object, unlike the other fields, which come from the model's VPN object.
            connection.VPN.ForceLocalhostWithDynamicPort = this.ConnectionModel.Connection.VPN.ForceLocalhostWithDynamicPort;
            connection.VPN.OverrideVisibility = this.ConnectionModel.VPN.OverrideVisibility;
            connection.VPN.Visibility = this.ConnectionModel.Connection.VPN.Visibility;
            connection.VPN.ForceAllowMultipleConnections = this.ConnectionModel.VPN.ForceAllowMultipleConnections;
            

            // The advanced controller exists only after AdvancedView has been read, so saving
            // depends on that tab having been requested first.
            _advancedVpnSettingsViewController.SaveConnectionFromControls(connection);
        }

        public override void SetToDefault()
        {
            // Only the linked session ID is reset; the gateway, port and visibility options keep
            // their values.
            this.ConnectionModel.VPN.ExistingSessionID = string.Empty;
        }

        private void InitializeAdvancedVpnViewController()
        {
            _advancedVpnSettingsViewController = new AdvancedVPNSettingsViewController(this.ConnectionTypeDescriptor);
            _advancedVpnSettingsViewController.Bind("ConnectionModel".ToNSString(), this, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);
            _advancedVpnSettingsViewController.Bind("VPNPassword".ToNSString(), this, "VPNPassword", ObjectHelper.NSDictionaryEmpty);

            this._advancedView = _advancedVpnSettingsViewController.View;
        }

        private NSArray ConvertConnectionsListToArray()
        {
            var result = new NSMutableArray();

            // Walks the current UI engine's connections, including sub-connections.
            foreach (var connection in EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections)
            {
                // An entry cannot link to itself.
                if (connection.ID == this.ConnectionModel.Connection.ID)
                {
                    continue;
                }

                // Only connections that VPNManager accepts as linkable pass this step.
                if (!VPNManager.IsLinkableVPN(connection))
                {
                    continue;
                }

                // For ExistingSSH, a connection is skipped only when it is none of the four listed
                // types and its VPN application is not ExistingSSH. For example, a Terminal
                // connection whose VPN application is something else is dropped.
                if (Application == VPNApplication.ExistingSSH)
                {
                    if (connection.ConnectionType != ConnectionType.WebBrowser
                        && connection.ConnectionType != ConnectionType.SSHShell
                        && connection.ConnectionType != ConnectionType.SSHTunnel
                        && connection.ConnectionType != ConnectionType.VPN
                        && connection.VPN.Application != VPNApplication.ExistingSSH)
                    {
                        continue;
                    }
                }

                // For ExistingProxyTunnel, only Terminal connections are kept.
                if (Application == VPNApplication.ExistingProxyTunnel && connection.ConnectionType != ConnectionType.Terminal)
                {
                    continue;
                }

                // Each kept connection is wrapped in a new ConnectionModel. ExistingSession's ID
                // scan compares against these wrappers.
                result.Add(new ConnectionModel(connection));
            }

            return result;
        }

        private NSArray LoadConnections()
        {
            return ConvertConnectionsListToArray();
        }
    }
}
