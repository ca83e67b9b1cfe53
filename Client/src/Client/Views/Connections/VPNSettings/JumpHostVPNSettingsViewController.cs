/*
 * Edits the jump-host VPN settings of a connection: the jump type, the existing RDP entry used as
 * the jump host, a filter limiting that list to entries marked as jump hosts, and a search string
 * for the private-vault-search type. The controls bind to this controller and its connection
 * model. Two observers refresh the candidate list when the jump type or the filter changes, and
 * they also switch which rows are visible. The selected jump host is kept only as the
 * ExistingSessionID string in the VPN model, and the exported availableConnections and connection
 * properties translate it to and from ConnectionModel objects for the popup. The advanced view is
 * built lazily by a separate controller that shares the enabled flag and model through bindings.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Client.Scaffolds;
using Daldevel.UIGrid;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Linq;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Client.Views.Connections.VPNSettings
{
    [EditorForTypeDescriptor(typeof(JumpHostVPNTypeDescriptor))]
    public class JumpHostVPNSettingsViewController : Daldevel.RemoteDesktopManager.VPNSettingsViewController
    {
        [Export("availableConnections")]
        ConnectionModel[] AvailableConnections
        {
            get
            {
                // Built on first read, so bindings and BrowseConnection get a list even before any
                // observer has fired.
                if (availableConnections == null)
                    RefreshAvailableConnections();

                return availableConnections;
            }
            set
            {
                WillChangeValue("availableConnections");
                availableConnections = value;
                DidChangeValue("availableConnections");
            }
        }

        [Export("connection")]
        ConnectionModel Connection
        {
            // Parses the stored ID string to a Guid and returns the matching candidate, or null
            // when the stored jump host is not in the current list.
            get => AvailableConnections.FirstOrDefault(c => c.Connection.ID == ConnectionModel.VPN.ExistingSessionID.ToGuid());
            set
            {
                // A null selection stores Guid.Empty as the session ID.
                SetConnectionID(value?.Connection.ID ?? Guid.Empty);
            }
        }

        public JumpHostVPNSettingsViewController(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {
        }

        #region View Definition

        /// <summary>
        /// Created on first access by CreateAdvancedVPNView, which also creates the controller that
        /// SaveConnectionFromControls forwards to.
        /// </summary>
        public override NSView AdvancedView
        {
            get
            {
                if (advancedView == null)
                    CreateAdvancedVPNView();

                return advancedView;
            }
        }

        public override NSView SettingsView => View;

        public override void LoadView()
        {
            base.LoadView();

            // The first argument is true when the connection itself or its legacy parent is
            // private; ParentLegacy may be null, and a null parent counts as not private.
            ConnectionModel.VPN.UpdateInfo(ConnectionModel?.Connection != null && (ConnectionModel.Connection.IsPrivate || ConnectionModel.Connection.TempConnectionData.ParentLegacy?.IsPrivate == true), Engine.Context.IsUserVaultSupported);

            UIGrid uiGrid = new UIGrid(Class.Name);

            UIBox uibox0 = uiGrid.CreateBox();

            #region Jump Type

            UIPopUpButtonCell jumpTypeCell = new UIPopUpButtonCell(200f);
            jumpTypeCell.NativeButton.Bind("content", this, "self.connectionModel.VPN.availableJumpTypes", null);
            jumpTypeCell.NativeButton.Bind("contentValues", this, "self.connectionModel.VPN.availableJumpTypes.text", null);
            jumpTypeCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.VPN.jumpType", null);
            jumpTypeCell.NativeButton.Bind("enabled", this, "self.vpnEnabled", null);

            uibox0.CreateStandardRow(new UISpaceCell(124f), jumpTypeCell);

            #endregion

            #region Connection Combo

            var connectionCell = new UIPopUpButtonCell(420f)
            {
                RightPadding = 1f,
            };
            connectionCell.NativeButton.Bind("content", this, "self.availableConnections", null);
            // NullPlaceholder supplies the text shown for a candidate whose fullName is null.
            connectionCell.NativeButton.Bind("contentValues", this, "self.availableConnections.fullName", new BindingOptions { NullPlaceholder = " " });
            connectionCell.NativeButton.Bind("selectedObject", this, "self.connection", null);
            connectionCell.NativeButton.Bind("enabled", this, "self.vpnEnabled", null);

            UIButtonCell browseConnectionButtonCell = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), false);
            browseConnectionButtonCell.NativeButton.Bind("enabled", this, "self.vpnEnabled", null);

            EventSubscriptionHandler.RegisterEventHandler(BrowseConnection,
                handler => browseConnectionButtonCell.NativeButton.Activated += handler,
                handler => browseConnectionButtonCell.NativeButton.Activated -= handler);

            var connectionRow = uibox0.CreateStandardRow(new UISpaceCell(124f), connectionCell, browseConnectionButtonCell);

            #endregion

            UICheckBoxCell jumpHostOnlyCheckbox = new UICheckBoxCell(UIResources.lblFilterJumpHostOnly);
            jumpHostOnlyCheckbox.NativeButton.Bind("value", this, "self.connectionModel.VPN.jumpFilterIsJumpHost", null);
            jumpHostOnlyCheckbox.NativeButton.Bind("enabled", this, "self.vpnEnabled", null);

            var checkboxRow = uibox0.CreateCheckboxRow(new UISpaceCell(124f), jumpHostOnlyCheckbox);

            // Grouped so JumpTypeChanged can show or hide the connection popup and the filter
            // checkbox together.
            connectionRows = new[] { connectionRow, checkboxRow };


            #region Jump Name Search

            UITextFieldCell jumpNameSearchField = new UITextFieldCell(420f);
            jumpNameSearchField.NativeTextField.Bind("value", this, "self.connectionModel.VPN.jumpPrivateVaultSearchString", new BindingOptions { ContinuouslyUpdatesValue = true });
            jumpNameSearchField.NativeTextField.Bind("enabled", this, "self.vpnEnabled", null);

            findByNameRow = uibox0.CreateStandardRow(new UISpaceCell(124f), jumpNameSearchField);

            #endregion


            #region Embed

            // The minimum size is measured before embedding; only its width is used, while the
            // height is fixed at 116.
            CGSize size = uiGrid.GetMinimumSize(false);

            uiGrid.EmbedUnder(View, null, null);

            View.PreferredSize = new CGSize(size.Width, 116);

            #endregion

            #region Register Event Handlers

            // Registered last because the Initial option makes JumpTypeChanged run at once, and it
            // needs connectionRows and findByNameRow to exist already.
            ObservingHandler.StartObserving(this, "self.connectionModel.VPN.jumpFilterIsJumpHost", NSKeyValueObservingOptions.New, FilterIsJumpHostChanged);
            ObservingHandler.StartObserving(this, "self.connectionModel.VPN.jumpType", NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Initial, JumpTypeChanged);

            #endregion
        }

        #endregion

        public override void SaveConnectionFromControls(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            // Jump type is read from the entry's VPN settings, which the popup sets through the VPN
            // model, like the other fields.
            connection.VPN.JumpType = ConnectionModel.Connection.VPN.JumpType;
            connection.VPN.ExistingSessionID = ConnectionModel.VPN.ExistingSessionID;
            connection.VPN.JumpFilterIsJumpHost = ConnectionModel.VPN.JumpFilterIsJumpHost;
            connection.VPN.JumpPrivateVaultSearchString = ConnectionModel.VPN.JumpPrivateVaultSearchString;

            advancedVPNSettingsViewController.SaveConnectionFromControls(connection);
        }

        public override void SetToDefault()
        {
            ConnectionModel.VPN.SetJumpType(JumpType.ExistingSession);
            ConnectionModel.VPN.ExistingSessionID = string.Empty;
            ConnectionModel.VPN.JumpFilterIsJumpHost = true;
            ConnectionModel.VPN.JumpPrivateVaultSearchString = string.Empty;
        }

        void BrowseConnection(object sender, EventArgs args)
        {
            // Offers the same filtered candidates as the popup; a null result, meaning nothing was
            // chosen, leaves the setting unchanged.
            var connection = UIService.ShowSelectEntry(Engine, AvailableConnections.Select(c => c.Connection).ToArray());

            if (connection != null)
                SetConnectionID(connection.ID);
        }

        void CreateAdvancedVPNView()
        {
            advancedVPNSettingsViewController = new Daldevel.RemoteDesktopManager.AdvancedVPNSettingsViewController(Engine, ConnectionTypeDescriptor);

            // These bindings keep the advanced controller's vpnEnabled and connectionModel in step
            // with this controller's.
            advancedVPNSettingsViewController.Bind("vpnEnabled".ToNSString(), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
            advancedVPNSettingsViewController.Bind("connectionModel".ToNSString(), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);

            advancedView = advancedVPNSettingsViewController.View;
        }

        void FilterIsJumpHostChanged() => RefreshAvailableConnections();

        void JumpTypeChanged()
        {
            // Example: ExistingSession or PrivateVault shows the connection and checkbox rows and
            // hides the search row; PrivateVaultSearch shows only the search row; any other type
            // hides both.
            connectionRows?.ForEach(row => row.Visible = ConnectionModel.Connection.VPN.JumpType is JumpType.ExistingSession or JumpType.PrivateVault);

            findByNameRow.Visible = ConnectionModel.Connection.VPN.JumpType == JumpType.PrivateVaultSearch;
            RefreshAvailableConnections();
        }

        void RefreshAvailableConnections()
        {
            // The private vault type draws candidates from the private vault engine; every other
            // type draws from the data source engine.
            var connections = ConnectionModel.Connection.VPN.JumpType == JumpType.PrivateVault
                ? EngineCurrencyManager.PrivateVaultEngine.Connections
                : EngineCurrencyManager.DataSourceEngine.Connections;

            // exclude connection itself (if exists) as well as non RDP connections. Only jump hosts are kept when the filter is on or the model is not set
            connections = connections.Where(c => c.ConnectionType == ConnectionType.RDPConfigured && (ConnectionModel?.Connection == null || c.ID != ConnectionModel.Connection.ID) && ((!ConnectionModel?.VPN?.JumpFilterIsJumpHost ?? false) || c.MetaInformation.IsJumpHost)).ToArray();

            // The kept entries are RDP entries other than this connection; with the jump-host
            // filter on, an entry not marked as a jump host is also dropped, while with it off
            // every such RDP entry stays. Assigning through the property raises change
            // notifications so the bound popup reloads its items.
            AvailableConnections = connections.Select(c => new ConnectionModel(Engine, c)).ToArray();

            // The selected connection is no longer available, we clear the setting
            if (AvailableConnections.All(c => c.ID != ConnectionModel.VPN.ExistingSessionID))
            {
                // Setting Connection to null goes through SetConnectionID, so the stored session
                // ID is replaced and the popup is notified.
                Connection = null;
            }
        }

        void SetConnectionID(Guid id)
        {
            // The change is announced under "connection" because that exported property derives
            // its value from ExistingSessionID.
            WillChangeValue("connection");
            ConnectionModel.VPN.ExistingSessionID = id.ToString();
            DidChangeValue("connection");
        }

        #region members

        NSView advancedView;
        Daldevel.RemoteDesktopManager.AdvancedVPNSettingsViewController advancedVPNSettingsViewController;
        private ConnectionModel[] availableConnections;
        private UIRow[] connectionRows;
        private UIRow findByNameRow;

        #endregion
    }
}
