/*
 * Drives a connection-editor panel where the user picks a VPN link connection for Mac and one for
 * Windows. Both popups list the available connections whose VPN application is not Link. Choices
 * are kept as connection ID strings in Editor.DataSource, and SaveToConnection copies them onto
 * the connection. AwakeFromNib must run first: it builds both menus, points both popups at
 * setVPNLink:, and selects the stored IDs. The browse buttons open a picker dialog instead, store
 * its first pick, and then resync the popup.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace SessionLogs
{
    [Panel(typeof(VpnLinkSettingsPanel))]
    [Register("VPNLinkVPNSettingsViewController")]
    public sealed class VpnLinkSettingsViewController : ConnectionSettingsController
    {
    	/// <summary>
    	/// Filled on the first read of _VPNConnectionsProperty and reused afterwards. Popup item
    	/// indexes therefore stay equal to array indexes.
    	/// </summary>
    	private Connection[] _vpnConnections;
    	
    	#region Constructors

        // Called when created from unmanaged code
        public VpnLinkSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public VpnLinkSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public VpnLinkSettingsViewController(EditorContext context) : base(context, "VPNLinkVPNSettingsViewController", NSBundle.MainBundle)
        {
            
        }

        #endregion

        public override NSView EmptySettingsView
        {
        	get
        	{
                // A new view is built on each read. The label is centred vertically: (120 - 16) /
                // 2 = 52. The flexible margins and width keep it centred when the container
                // resizes.
                var noOptionView = new GatewayViewBase() { Frame = new CoreGraphics.CGRect(0, 0, 200, 120) };
                noOptionView.AwakeFromNib();
                
                var lbl = new NSTextField() { BackgroundColor = NSColor.Clear, Bordered = false, StringValue = Captions.lblNoAdditionalSettingsRequired, Alignment = NSTextAlignment.Center, Editable = false, Selectable = false };
                lbl.Frame = new CoreGraphics.CGRect(0, 52, 200, 16);
                lbl.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin;

        		noOptionView.AddSubview(lbl);
        		
        		return noOptionView;
        	}
        }
        
        public override NSView View
        {
        	get
        	{
        		return Context;
        	}
        }

        //strongly typed view accessor
        public new VPNLinkVPNSettingsView Context
        {
            get
            {
                // The cast throws if the base context is any other view type.
                return (VPNLinkVPNSettingsView)base.Context;
            }
        }
        
       	private Connection[] _VPNConnectionsProperty
        {
            get
            {
                if (_vpnConnections == null)
                {
                	// Connections that themselves use Link are left out, so a link never offers
                	// another Link connection.
                	_vpnConnections = ConnectionRegistry.AvailableConnections
                											.Where(i => i.VPN.Application != VPNApplication.Link)
                											.ToArray();
                }
                
                return _vpnConnections;
            }
        }
        
        public override void AwakeFromNib()
        {
        	base.AwakeFromNib();
        	
        	var pupMacMenu = new NSMenu();
			var pupWinMenu = new NSMenu();
        	
        	// With no candidates, a single blank item keeps each popup non-empty. That item is not
        	// a ConnectionMenuItem, so SetVPNLink ignores it.
        	if (_VPNConnectionsProperty.Any())
        	{
	        	foreach (var i in _VPNConnectionsProperty)
		        {
					pupMacMenu.AddItem(new ConnectionMenuItem(i));
					pupWinMenu.AddItem(new ConnectionMenuItem(i));
		        }
        	}
        	else
        	{
				pupMacMenu.AddItem(new NSMenuItem() { Title = string.Empty });
				pupWinMenu.AddItem(new NSMenuItem() { Title = string.Empty });
        	}
        	
        	pupMac.Menu = pupMacMenu;
        	pupWindows.Menu = pupWinMenu;

            // One selector serves both popups, and SetVPNLink tells them apart by the popup passed
            // to it.
            var action = new ObjCRuntime.Selector("setVPNLink:");
        	
        	pupMac.Action = action;
        	pupMac.Target = this;

        	pupWindows.Action = action;
        	pupWindows.Target = this;
			
        	// This runs after the menus are assigned, so the indexes it selects exist.
        	SetPupValue(pupMac);
        	SetPupValue(pupWindows);
        }
        
        public override void SaveToConnection(Connection connection)
        {
        	connection.VPN.VPNLinkMacID = Editor.DataSource.VPNLinkMacID;
        	connection.VPN.VPNLinkWindowsID = Editor.DataSource.VPNLinkWindowsID;
        }

        public override void ClearSettings()
        {
        	Editor.DataSource.VPNLinkMacID = string.Empty;
        	Editor.DataSource.VPNLinkWindowsID = string.Empty;
        }
        
        private void SetPupValue(NSPopUpButton pupButton)
        {
        	var value = string.Empty;
        	
        	if (pupButton == pupMac)
        	{
        		value = Editor.DataSource.VPNLinkMacID;
        	}
        	else if (pupButton == pupWindows)
        	{
        		value = Editor.DataSource.VPNLinkWindowsID;
        	}

        	// The ID must match the stored string exactly, including case. With no match, the
        	// popup keeps its current selection.
        	var connection = _VPNConnectionsProperty.FirstOrDefault(i => i.ID.ToString() == value);
			
			if (connection != null)
			{
				// The array index doubles as the menu index because AwakeFromNib added one item
				// per array element, in order.
				pupButton.SelectItem(Array.IndexOf(_VPNConnectionsProperty, connection));
			}
        }

        [Export("setVPNLink:")]
        private void SetVPNLink(NSPopUpButton pupButton)
        {
        	// Only items that carry an ID change the stored value.
        	var vpnMenuItem = pupButton.SelectedItem as ConnectionMenuItem;
        	
        	if (vpnMenuItem != null)
        	{
        		if (pupButton == pupMac)
        		{
        			Editor.DataSource.VPNLinkMacID = vpnMenuItem.Value;
        		}
        		else if (pupButton == pupWindows)
        		{
        			Editor.DataSource.VPNLinkWindowsID = vpnMenuItem.Value;
        		}
        	}
        }

        private void BrowseVPNLink(NSPopUpButton pupButton)
        {
        	var dialog = new ConnectionPickerDialog();
        	dialog.SetConnections(_VPNConnectionsProperty);

        	// A cancel or an empty selection leaves the stored IDs untouched. Otherwise only the
        	// first selected connection is used.
        	if (DialogPresenter.ShowDialog(dialog) == DialogResult.Cancel || ArrayUtils.IsNullOrEmpty(dialog.SelectedItems))
        	{
        		return;
        	}

        	if (pupButton == pupMac)
        	{
        		Editor.DataSource.VPNLinkMacID = ((Connection)dialog.SelectedItems[0].Tag).ID.ToString();
        	}
        	else if (pupButton == pupWindows)
        	{
        		Editor.DataSource.VPNLinkWindowsID = ((Connection)dialog.SelectedItems[0].Tag).ID.ToString();
        	}

        	// Resyncs the popup so it shows the connection just picked in the dialog.
        	SetPupValue(pupButton);
        }

        [Outlet]
        private NSPopUpButton pupMac { get; set; }

        [Outlet]
        private NSPopUpButton pupWindows { get; set; }
        
        [Action("butBrowseMacClick:")]
        private void BrowseMacVPNLink(Foundation.NSObject sender)
        {
            BrowseVPNLink(pupMac);
        }
        
        [Action("butBrowseWindowsClick:")]
        private void BrowseWindowsVPNLink(Foundation.NSObject sender)
        {
            BrowseVPNLink(pupWindows);
        }

        /// <summary>
        /// Disposes each outlet that is set and clears it, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.pupMac != null) {
                this.pupMac.Dispose ();
                this.pupMac = null;
            }
            if (this.pupWindows != null) {
                this.pupWindows.Dispose ();
                this.pupWindows = null;
            }
        }

        /// <summary>
        /// Carries the connection ID as a string in Value, which SetVPNLink copies into the data
        /// source.
        /// </summary>
        private sealed class ConnectionMenuItem : NSMenuItem
        {
            public ConnectionMenuItem(Connection connection)
		    {
                Title = connection.Name;
                Image = IconConverter.ToNSImage(connection.SmallImage);
                Value = connection.ID.ToString();
			}
			
			public string Value { get; set; }
        }
    }
}
