/*
 * Edits a VPN link setting that points at two other VPN connections, one for Mac and one for
 * Windows. The current engine's VPN connections, minus NetworkManagerConnect ones, are read once
 * and cached. AwakeFromNib fills both pop-ups from that list and routes them to setVPNLink:, which
 * stores the chosen connection ID in VPNLinkMacID or VPNLinkWindowsID. Browse buttons offer the
 * same choice through a picker sheet and then resync the pop-up. SaveConnectionFromControls copies
 * both IDs from the model to the target connection.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.Resources.Utils;
using Client.Controls;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.UIGrid;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("VPNLinkVPNSettingsView")]
    public class VPNLinkVPNSettingsView : BaseView
    {
        #region Constructors

        public VPNLinkVPNSettingsView(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public VPNLinkVPNSettingsView(NSCoder coder) : base(coder) { }

        #endregion
    }

    [Register("VPNLinkVPNSettingsViewController")]
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors.VPNLinkTypeDescriptor))]
    public class VPNLinkVPNSettingsViewController : VPNSettingsViewController
    {
        /// <summary>
        /// Carries the connection ID as a string so setVPNLink: can store it without looking the
        /// connection up again.
        /// </summary>
        class ConnectionMenuItem : NSMenuItem
        {
            public ConnectionMenuItem(Connection connection)
            {
                this.Title = connection.Name;
                this.Image = connection.SmallImage.ToNSImage();
                this.Value = connection.ID.ToString();
            }

            public string Value { get; set; }
        }

        /// <summary>
        /// Backing cache for Connections; it stays null until the first read.
        /// </summary>
        Connection[] m_connections;

        public VPNLinkVPNSettingsViewController(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public VPNLinkVPNSettingsViewController(NSCoder coder) : base(coder) { }
        public VPNLinkVPNSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, Constants.VPNLinkVPNSettingsViewController, NSBundle.MainBundle) { }

        /// <summary>
        /// Each read builds a new 200x120 view holding a borderless, non-editable, centred label.
        /// The label sits at y 52 with height 16, so its middle is at 60, half of 120. The
        /// autoresizing mask widens it and keeps it vertically centred as the view grows.
        /// </summary>
        public override NSView AdvancedView
        {
            get
            {
                BaseView view = new BaseView();
                view.Frame = new CGRect(0, 0, 200, 120);
                view.AwakeFromNib();
                NSTextField desc = new NSTextField() { BackgroundColor = NSColor.Clear, Bordered = false, StringValue = Daldevel.RemoteDesktopManager.Properties.UIResources.lblNoAdditionalSettingsRequired, Alignment = NSTextAlignment.Center, Editable = false, Selectable = false };
                desc.Frame = new CGRect(0, 52, 200, 16);
                desc.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin;
                view.AddSubview(desc);

                return view;
            }
        }

        /// <summary>
        /// The nib-loaded view itself serves as the settings page.
        /// </summary>
        public override NSView SettingsView
        {
            get { return this.View; }
        }

        public new VPNLinkVPNSettingsView View
        {
            get { return (VPNLinkVPNSettingsView)base.View; }
        }

        Connection[] Connections
        {
            get
            {
                if (m_connections == null)
                {
                    // Filtered once and cached, so this controller never sees later changes to the
                    // engine's VPN list. The array order also sets each item's index in both
                    // pop-ups.
                    m_connections = EngineCurrencyManager.CurrentUIEngine.VPNs.Where(vpnConnection => (vpnConnection.VPN.Application != VPNApplication.NetworkManagerConnect)).ToArray();
                }
                return m_connections;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            NSMenu menuMac = new NSMenu();
            NSMenu menuWindow = new NSMenu();

            // With no connections, each pop-up gets one blank plain NSMenuItem; setVPNLink:
            // ignores it because it is not a ConnectionMenuItem.
            if (Connections.Any())
            {
                // Separate item instances are created per menu because an NSMenuItem can belong to
                // only one menu.
                foreach (Connection connection in Connections)
                {
                    menuMac.AddItem(new ConnectionMenuItem(connection));
                    menuWindow.AddItem(new ConnectionMenuItem(connection));
                }
            }
            else
            {
                menuMac.AddItem(new NSMenuItem() { Title = string.Empty });
                menuWindow.AddItem(new NSMenuItem() { Title = string.Empty });
            }

            this.pupMac.Menu = menuMac;
            this.pupWindows.Menu = menuWindow;

            // Both pop-ups share one selector; setVPNLink: tells them apart by comparing the
            // sender with the outlets.
            var s1 = new Selector("setVPNLink:");
            this.pupMac.Action = s1;
            this.pupMac.Target = this;

            this.pupWindows.Action = s1;
            this.pupWindows.Target = this;

            // Runs after the menus are assigned, so stored IDs can be mapped to item indices.
            SelectVpnConnection(pupMac);
			SelectVpnConnection(pupWindows);
		}


		/// <summary>
		/// Writes only the two link IDs to the target connection, taken from the model rather than
		/// from the pop-ups.
		/// </summary>
		public override void SaveConnectionFromControls(Connection connection)
        {
            connection.VPN.VPNLinkMacID = ConnectionModel.VPN.VPNLinkMacID;
            connection.VPN.VPNLinkWindowsID = ConnectionModel.VPN.VPNLinkWindowsID;
        }

        public override void SetToDefault()
        {
            ConnectionModel.VPN.VPNLinkMacID = string.Empty;
            ConnectionModel.VPN.VPNLinkWindowsID = string.Empty;
        }

        /// <summary>
        /// Maps the model's ID for this button to the index of the matching connection. Items were
        /// added in Connections order, so a match at Connections[2] selects the third item. Without
        /// a match the pop-up keeps its current selection. A button that is neither outlet is
        /// compared against an empty ID.
        /// </summary>
        void SelectVpnConnection(NSPopUpButton button)
        {
            string connectionIdString = string.Empty;

            if (button == pupMac)
			{
				connectionIdString = ConnectionModel.VPN.VPNLinkMacID;
			}
			else if (button == pupWindows)
			{
				connectionIdString = ConnectionModel.VPN.VPNLinkWindowsID;
            }

            var connection = Connections.FirstOrDefault(vpnConnection => (vpnConnection.ID.ToString() == connectionIdString));
            if (connection != null)
            {
                button.SelectItem(Array.IndexOf(Connections, connection));
            }

		}

        #region Actions

        [Export("setVPNLink:")]
		void setVPNLink(NSPopUpButton button)
		{
			// The cast yields null for the blank placeholder item, so nothing is written then.
			ConnectionMenuItem selectedItem = button.SelectedItem as ConnectionMenuItem;

            if (selectedItem != null)
            {
                if (button == pupMac)
				{
					ConnectionModel.VPN.VPNLinkMacID = selectedItem.Value;
				}
				else if (button == pupWindows)
				{
					ConnectionModel.VPN.VPNLinkWindowsID = selectedItem.Value;
				}
            }
		}

		/// <summary>
		/// Shows an entry picker over the same cached list. On any result other than Cancel with at
		/// least one selected node, the first node's Tag is taken as the Connection and its ID is
		/// stored for the given button.
		/// </summary>
		private void SelectConnection(NSPopUpButton button)
        {
			var template = new SelectEntryViewController();
			template.LoadConnectionList(Connections);

            if ((DialogHelper.RunSheetForController(template) != System.Windows.Forms.DialogResult.Cancel) && (!ArrayUtils.IsNullOrEmpty(template.SelectedNodes)))
            {
                if (button == pupMac)
				{
					ConnectionModel.VPN.VPNLinkMacID = ((Connection)template.SelectedNodes[0].Tag).ID.ToString();
				}
				else if (button == pupWindows)
				{
					ConnectionModel.VPN.VPNLinkWindowsID = ((Connection)template.SelectedNodes[0].Tag).ID.ToString();
				}

				// Writing the model does not move the pop-up, so the matching item is selected
				// here.
				SelectVpnConnection(button);
            }
        }

        [Outlet]
        AppKit.NSPopUpButton pupMac { get; set; }

        [Outlet]
        AppKit.NSPopUpButton pupWindows { get; set; }


        /// <summary>
        /// Each browse button routes to SelectConnection with its own pop-up, which decides which
        /// model ID is written.
        /// </summary>
        [Action("butBrowseMacClick:")]
        void butBrowseMacClick(NSObject sender)
        {
            SelectConnection(pupMac);
        }

        [Action("butBrowseWindowsClick:")]
        void butBrowseWindowsClick(NSObject sender)
        {
            SelectConnection(pupWindows);
        }


        #endregion

        /// <summary>
        /// Disposes each pop-up outlet and nulls it; the null checks make repeated calls harmless.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pupMac != null)
            {
                pupMac.Dispose();
                pupMac = null;
            }

            if (pupWindows != null)
            {
                pupWindows.Dispose();
                pupWindows = null;
            }
        }
    }
}
