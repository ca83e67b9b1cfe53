/*
 * Lets a VPN Link connection choose one existing VPN entry for macOS and one for Windows. The
 * candidate list is built once from the current UI engine's VPNs, leaving out VPN Link entries.
 * Both pop-up menus are filled from it in the same order, and each selects its stored ID. Picks
 * made in a pop-up or through the browse dialog write the entry's ID string into
 * ConnectionModel.VPN. SaveConnectionFromControls copies both IDs onto the saved connection.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System.Linq;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    [Register("VPNLinkVPNSettingsView")]
    public class VPNLinkVPNSettingsView : BaseView
    {
        public VPNLinkVPNSettingsView(IntPtr handle) : base(handle)
        {
        }
        [Export("initWithCoder:")]
        public VPNLinkVPNSettingsView(NSCoder coder) : base(coder)
        {
        }
    }

    [EditorForTypeDescriptor(typeof(VPNLinkTypeDescriptor))]
    [Register("VPNLinkVPNSettingsViewController")]
    public class VPNLinkVPNSettingsViewController : VPNSettingsViewController
    {
        [Outlet]
        NSPopUpButton pupMac { get; set; }

        [Outlet]
        NSPopUpButton pupWindows { get; set; }

        public VPNLinkVPNSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VPNLinkVPNSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public VPNLinkVPNSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, Constants.VPNLinkVPNSettingsViewController, NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// A new view is built on each get, since it is made in code and not from a nib, and
        /// AwakeFromNib is called by hand. The 16-point label sits at y 52 in a 120-point frame,
        /// which leaves 52 points above and below. Flexible top and bottom margins keep it centered
        /// when the view is resized.
        /// </summary>
        public override NSView AdvancedView
        {
            get
            {
                BaseView v = new BaseView { Frame = new CoreGraphics.CGRect(0, 0, 200, 120) };
                v.AwakeFromNib();

                var lbl = new NSTextField
                {
                    BackgroundColor = NSColor.Clear,
                    Bordered = false,
                    StringValue = UIResources.lblNoAdditionalSettingsRequired,
                    Alignment = NSTextAlignment.Center,
                    Editable = false,
                    Selectable = false,
                    
                };
                lbl.Frame = new CoreGraphics.CGRect(0, 52, 200, 16);
                lbl.AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin);
                v.AddSubview(lbl);

                return v;
            }
        }

        public override NSView SettingsView
        {
            get { return this.View; }
        }

        public VPNLinkVPNSettingsView View
        {
            get { return (VPNLinkVPNSettingsView)base.View; }
        }

        /// <summary>
        /// Menu item that carries its connection's ID as a string in Value. SetVPNLink reads it
        /// back, and the class lets that method tell real entries from the blank placeholder.
        /// </summary>
        class VPNLinkMenuItem : NSMenuItem
        {
            public VPNLinkMenuItem(Connection vpn)
            {
                this.Title = vpn.Name;
                this.Image = (NSImage)vpn.SmallImage;
                this.Value = vpn.ID.ToString();
            }

            public string Value { get; set; }
        }

        /// <summary>
        /// Cached on first access, and its order fixes the pop-up item indices. Leaving out VPN
        /// Link entries means neither pop-up can offer a VPN Link connection, this one included.
        /// </summary>
        Connection[] vpns = null;
        Connection[] VPNs
        {
            get
            {
                if(this.vpns == null)
                {
                    this.vpns = Managers.EngineCurrencyManager.CurrentUIEngine.VPNs
                        .Where(r => r.VPN.Application != VPNApplication.VPNLink)
                        .ToArray();
                }
                return this.vpns;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            var menuMac	= new NSMenu();
            var menuWindows	= new NSMenu();

            // Each menu gets its own item instances, because an NSMenuItem can belong to only one
            // menu. With no candidates, each menu gets one blank plain NSMenuItem. SetVPNLink
            // ignores that item because it is not a VPNLinkMenuItem.
            if (this.VPNs.Any())
            {
                foreach (var vpn in this.VPNs)
                {
                    menuMac.AddItem(new VPNLinkMenuItem(vpn));
                    menuWindows.AddItem(new VPNLinkMenuItem(vpn));
                }
            }
            else
            {
                menuMac.AddItem(new NSMenuItem { Title = string.Empty });
                menuWindows.AddItem(new NSMenuItem { Title = string.Empty });
            }

            this.pupMac.Menu	= menuMac;
            this.pupWindows.Menu	= menuWindows;

            // Both pop-ups send the exported "setVPNLink:" action to this controller, which tells
            // them apart by sender.
            var selVPNLinkChanged = new ObjCRuntime.Selector("setVPNLink:");
            this.pupMac.Action	    = selVPNLinkChanged;
            this.pupMac.Target	    = this;
            this.pupWindows.Action	= selVPNLinkChanged;
            this.pupWindows.Target	= this;

            // Shows the stored choices. This must come after the menus are assigned, because it
            // selects by index.
            SetSelectedVPN(this.pupMac);
            SetSelectedVPN(this.pupWindows);
        }

        /// <summary>
        /// Copies only the two VPN Link IDs, which the pop-ups and the browse dialog have already
        /// written to the model.
        /// </summary>
        public override void SaveConnectionFromControls(Connection connection)
        {
            connection.VPN.VPNLinkMacID = this.ConnectionModel.VPN.VPNLinkMacID;
            connection.VPN.VPNLinkWindowsID = this.ConnectionModel.VPN.VPNLinkWindowsID;
        }

        public override void SetToDefault()
        {
            this.ConnectionModel.VPN.VPNLinkMacID = string.Empty;
            this.ConnectionModel.VPN.VPNLinkWindowsID = string.Empty;
        }

        /// <summary>
        /// Maps the pop-up to its stored ID and finds that entry's index in VPNs. The index equals
        /// the menu index because both menus were filled in VPNs order. For example, an ID matching
        /// the third VPN selects item 2. An empty or unknown ID leaves the current selection as it
        /// is.
        /// </summary>
        void SetSelectedVPN (NSPopUpButton sender)
        {
            var selectedVPNGuid = string.Empty;
            if (sender == this.pupMac)
            {
                selectedVPNGuid = this.ConnectionModel.VPN.VPNLinkMacID;
            }
            else if (sender == this.pupWindows)
            {
                selectedVPNGuid = this.ConnectionModel.VPN.VPNLinkWindowsID;
            }

            var selectedVPN = VPNs.FirstOrDefault(vpn => vpn.ID.ToString() == selectedVPNGuid);
            if(selectedVPN != null)
            {
                sender.SelectItem(Array.IndexOf<Connection>(this.VPNs, selectedVPN));
            }
        }

        [Export("setVPNLink:")]
        void SetVPNLink (NSPopUpButton sender)
        {
            // The as-cast yields null for the blank placeholder item, so choosing it changes
            // nothing.
            var selected = sender.SelectedItem as VPNLinkMenuItem;

            if (selected != null)
            {
                if(sender == this.pupMac)
                {
                    ConnectionModel.VPN.VPNLinkMacID = selected.Value;
                }
                else if(sender == this.pupWindows)
                {
                    ConnectionModel.VPN.VPNLinkWindowsID = selected.Value;
                }
            }
        }

        [Action("butBrowseMacClick:")]
        void ButBrowseMacClick (NSObject sender)
        {
            Browse(this.pupMac);
        }

        [Action("butBrowseWindowsClick:")]
        void ButBrowseWindowsClick (NSObject sender)
        {
            Browse(this.pupWindows);
        }

        /// <summary>
        /// The dialog lists the same candidates as the pop-ups. The first selected node's Tag is
        /// read as the chosen Connection.
        /// </summary>
        void Browse(NSPopUpButton sender)
        {
            SelectEntryViewController dialog = new SelectEntryViewController();
            dialog.LoadConnectionList(VPNs);

            // Any result other than Cancel counts, as long as at least one node is selected.
            // Otherwise both IDs stay unchanged.
            if (DialogHelper.RunSheetForController(dialog) != DialogResult.Cancel && !ArrayUtils.IsNullOrEmpty(dialog.SelectedNodes))
            {
                if (sender == this.pupMac)
                {
                    ConnectionModel.VPN.VPNLinkMacID = ((Connection)dialog.SelectedNodes[0].Tag).ID.ToString();
                }
                else if (sender == this.pupWindows)
                {
                    ConnectionModel.VPN.VPNLinkWindowsID = ((Connection)dialog.SelectedNodes[0].Tag).ID.ToString();
                }

                // Writing the model does not move the pop-up, so the selection is synced from the
                // new ID here.
                this.SetSelectedVPN(sender);
            }
        }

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
