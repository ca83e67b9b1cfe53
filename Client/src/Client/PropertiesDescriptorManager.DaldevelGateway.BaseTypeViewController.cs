/*
 * Edits the gateway used by a VPN connection setting, in a view loaded from the
 * "DaldevelGatewayVPNSettingsView" nib. After the nib loads, the first tab gets a gateway popup
 * and a health check button, and the second tab gets the view of a child advanced settings
 * controller. The popup's items are fetched from the data source once and cached. The choice is
 * kept as a GatewayModel and is written as a gateway ID string onto the connection's VPN settings
 * when OK passes the base checks. An empty string stands for no gateway.
 */
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Properties;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.UIGrid;

namespace Client
{
    [EditorForTypeDescriptor(typeof(DaldevelGatewayVPNTypeDescriptor))]
    [Register("DaldevelGatewayVPNSettingsViewController")]
	/// <summary>
	/// Provides the view's functionalities
	/// </summary>
	public partial class DaldevelGatewayVPNSettingsViewController : VPNSettingsViewController
    {
        /// <summary>
        /// Child controller whose view fills the second tab; the field keeps it referenced while
        /// its view is shown.
        /// </summary>
        private AdvancedVPNSettingsViewController advancedVPNSettingsViewController;
        /// <summary>
        /// Kept in a field so Release can unsubscribe the same handler it added.
        /// </summary>
        private UIButtonCell butCheckHealth;
        /// <summary>
        /// Cached gateway list; null means it has not been fetched yet.
        /// </summary>
        private NSArray availableDaldevelGateways = null;
		/// <summary>
		/// Constructor to create the controller from the gui
		/// </summary>
		/// <param name="handle"></param>
		public DaldevelGatewayVPNSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle) { }
        /// <summary>
        /// Constructor used when unarchiving via nib files
        /// </summary>
        /// <param name="coder">Decoded from nib file</param>
        [Export("initWithCoder:")]
        public DaldevelGatewayVPNSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Uses the current UI engine and loads the named nib from the main bundle.
        /// </summary>
        public DaldevelGatewayVPNSettingsViewController(IConnectionTypeDescriptor descriptor) : base(EngineCurrencyManager.CurrentUIEngine, descriptor, "DaldevelGatewayVPNSettingsView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Tab 1 holds the advanced view and tab 0 the settings grid, so both properties depend on
        /// the tab order in the nib.
        /// </summary>
        public override NSView AdvancedView => tvVPN.Items[1].View;

        public override NSView SettingsView => tvVPN.Items[0].View;

        public new DaldevelGatewayVPNSettingsView View => (DaldevelGatewayVPNSettingsView)base.View;

        [Export("availableDaldevelGateways")] NSArray AvailableDaldevelGateways
        {
            get
            {
                // The list is built on the first read, which comes from the popup binding, and is
                // then reused for the life of the controller.
                if (availableDaldevelGateways == null)
                {
                    availableDaldevelGateways = GetDaldevelGateways();
                }
                return availableDaldevelGateways;
            }
        }

        [Outlet]
        NSTabView tvVPN { get; set; }

        /// <summary>
        /// Set through the popup's selectedObject binding to one of the GatewayModel items in the
        /// cached list.
        /// </summary>
        [Export("selectedGateway")] GatewayModel SelectedGateway { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            UIGrid grid = new UIGrid(this.Class.Name);

            UIBox boxIntegratedSecurity = grid.CreateBox(false);

            UIPopUpButtonCell pp = new UIPopUpButtonCell(200);
            // All three bindings use the cached list; the name key comes from GatewayModel's
            // exported Name.
            pp.NativeButton.Bind(new NSString("content"), this, "self.availableDaldevelGateways", null);
            pp.NativeButton.Bind(new NSString("contentValues"), this, "self.availableDaldevelGateways.name", null);
            pp.NativeButton.Bind(new NSString("selectedObject"), this, "self.selectedGateway", null);

            boxIntegratedSecurity.CreateStandardRow(new UILabelCell(StaticResources.DaldevelGateway, 200, true), pp);

            butCheckHealth = new UIButtonCell(UIResources.lblCheckHealth, 150, false);
            butCheckHealth.NativeButton.Activated += butCheckHealth_Activated;
            boxIntegratedSecurity.CreateStandardRow(new UISpaceCell(200), butCheckHealth);

            grid.EmbedUnder(tvVPN.Items[0].View);

            CreateAdvancedVPNView();
        }

        public override bool OnBeforeOKClick()
        {
            // A false result from the base leaves the connection untouched and stops the OK.
            if (!base.OnBeforeOKClick()) return false;

            SaveConnectionFromControls(ConnectionModel.Connection);

            return true;
        }

        public override bool Release()
        {
            if (!base.Release()) return false;

            // The handler is removed only when the base release succeeds.
            butCheckHealth.NativeButton.Activated -= butCheckHealth_Activated;

            return true;
        }

        public override void SaveConnectionFromControls(Connection connection)
        {
            // Both no selection and the placeholder entry store an empty ID, the same value
            // SetToDefault writes.
            if (SelectedGateway == null || SelectedGateway.Gateway == null)
            {
                ConnectionModel.Connection.VPN.DaldevelGatewayID = string.Empty;
            }
            else
            {
                ConnectionModel.Connection.VPN.DaldevelGatewayID = SelectedGateway.GatewayID;
            }
        }

        public override void SetToDefault()
        {
            ConnectionModel.Connection.VPN.DaldevelGatewayID = string.Empty;
        }

        /// <summary>
        /// Wraps a gateway as an NSObject so bindings can read its exported name. A null gateway is
        /// the placeholder entry that has an empty ID and shows the "no gateway available" text.
        /// </summary>
        private class GatewayModel : NSObject
        {
            public GatewayModel()
            {
                Gateway = null;
            }

            public GatewayModel(DaldevelGateway gateway)
            {
                Gateway = gateway;
            }

            public DaldevelGateway Gateway { get; }

            public string GatewayID => Gateway != null ? Gateway.ID.ToString() : string.Empty;

            [Export("name")]
            private string Name => Gateway != null ? Gateway.Name : UIResources.lblNoGatewayAvailable;
        }

        void butCheckHealth_Activated(object sender, System.EventArgs e)
        {
            // Nothing to check when no real gateway is selected.
            if (SelectedGateway == null || SelectedGateway.Gateway == null)
            {
                return;
            }

            var gateway = SelectedGateway.Gateway;

            try
            {
                // For the default entry this sends the reserved default ID rather than the
                // original gateway's ID.
                var health = ConnectionManager.DataSource.DaldevelGateway.CheckHealth(gateway.ID);

                if (health?.Up == true)
                {
                    UIService.ShowMessage(MsgResources.ConnectionSuccessful);
                }
                else
                {
                    // Shows the message returned by the check when there is one, otherwise a
                    // not-found message that includes the gateway ID.
                    UIService.ShowErrorMessage(!string.IsNullOrEmpty(health?.Message) ? health.Message : string.Format(MsgResources.GatewayIdXNotFound, gateway.ID.ToString()));
                }
            }
            catch (System.Exception ex)
            {
                // The exception is logged first and then shown, falling back to the same not-found
                // text when it has no message.
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                UIManager.ShowErrorMessage(!string.IsNullOrEmpty(ex.Message) ? ex.Message : string.Format(MsgResources.GatewayIdXNotFound, gateway.ID));
            }
        }

        void CreateAdvancedVPNView()
        {
            advancedVPNSettingsViewController = new AdvancedVPNSettingsViewController(Engine, ConnectionTypeDescriptor);
            // The child follows this controller's vpnEnabled and connectionModel values through
            // bindings.
            advancedVPNSettingsViewController.Bind(new NSString("vpnEnabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
            advancedVPNSettingsViewController.Bind(new NSString("connectionModel"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
            tvVPN.Items[1].View = advancedVPNSettingsViewController.View;
        }

        NSArray GetDaldevelGateways()
        {
            // An unsupported data source yields an empty array with no placeholder, so the popup
            // has no items.
            if (!ConnectionManager.DataSource.DaldevelGateway.IsSupported)
            {
                return new NSArray();
            }

            // Copied into a List so the default entry can be inserted at the front.
            var gateways = ConnectionManager.DataSource.DaldevelGateway.GetGateways().ToArray().ToList();
            var defaultGateway = gateways.FirstOrDefault(p => p != null && p.IsDefault == true);

            if (defaultGateway != null)
            {
                // The clone gets the reserved default ID and a label made of the default text
                // followed by the gateway's name in parentheses, and is placed at index 0. The
                // original stays in the list under its own ID. For example, gateways A and B, with
                // B marked default, become Default (B), A, B.
                defaultGateway = defaultGateway.Clone();
                defaultGateway.ID = Daldevel.RemoteDesktopManager.Business.DataSources.DaldevelGatewaySubDataSource.DEFAULT_GATEWAY_ID;
                defaultGateway.Name = $"{UIResources.lblDefault} ({defaultGateway.Name})";
                gateways.Insert(0, defaultGateway);
            }

            var items = new System.Collections.Generic.List<GatewayModel>();
            foreach (var gateway in gateways) { items.Add(new GatewayModel(gateway)); }
            // An empty result gets one placeholder item, so the popup shows the "no gateway"
            // entry.
            if (items.Count < 1)
            {
                items.Add(new GatewayModel());
            }

            return NSArray.FromNSObjects(items.ToArray());
        }

        void ReleaseDesignerOutlets()
        {
            if (tvVPN != null)
            {
                tvVPN.Dispose();
                tvVPN = null;
            }
        }

        /// <summary>
        /// True when the model's ID equals the gateway ID currently stored on the connection's VPN
        /// settings.
        /// </summary>
        private bool cps(GatewayModel d)
        {
            return d.GatewayID == ConnectionModel.VPN.DaldevelGatewayID;
        }
    }
}
