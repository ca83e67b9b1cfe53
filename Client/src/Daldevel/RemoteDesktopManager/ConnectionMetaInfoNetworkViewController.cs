/*
 * Builds the network tab for a connection's meta information. A general box holds host, MAC, IP,
 * domain, operating system and virtual machine fields, and a titled advanced box holds IP range,
 * firewall zone, subnet, DHCP server, DHCP range, VLAN ID and gateway. Each control is tied to a
 * key path under self.connectionModel.metaInformation through Cocoa bindings and is enabled while
 * self.isEditable is true. The combo box choices come from two exported list properties. The host
 * button writes a host chosen through the UI service into the machine name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using StaticResources = Daldevel.RemoteDesktopManager.Properties.StaticResources;

namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionMetaInfoNetworkViewController : BaseConnectionMetaInfoController
    {
        private const float BUTTON_WIDTH = 20.0F;
        private const int LABEL_WIDTH = 100;
        private const int TEXTFIELD_WIDTH = 170;

        /// <summary>
        /// The text fields share these options so that each keystroke reaches the model. The combo
        /// boxes and the check box are bound without them and keep AppKit's default update
        /// behavior.
        /// </summary>
        private readonly BindingOptions continuous = new BindingOptions()
        {
            ContinuouslyUpdatesValue = true
        };

        /// <summary>
        /// Cache for VirtualMachineTypes; it stays null until the first read.
        /// </summary>
        private string[] virtualMachineTypes;

        /// <summary>
        /// As in the location tab, a passed model is used only when the base constructor left
        /// ConnectionModel null.
        /// </summary>
        public ConnectionMetaInfoNetworkViewController(ConnectionEngine engine, ConnectionModel model = null)
            : base(engine)
        {
            if (model != null && ConnectionModel == null)
            {
                ConnectionModel = model;
            }
        }

        /// <summary>
        /// Supplies the list for the OS combo box. It is read from OSManager on every get and is
        /// not cached.
        /// </summary>
        [Export("operatingSystems")]
        private string[] OperatingSystems => OSManager.OSList;

        /// <summary>
        /// Builds the names of the VirtualMachineType values once, skipping Unknown so it is never
        /// offered, and returns the cached array on every later read.
        /// </summary>
        [Export("virtualMachineTypes")]
        private string[] VirtualMachineTypes
        {
            get
            {
                if (virtualMachineTypes == null)
                {
                    var types = new List<string>();
                    // Enum.GetValues returns the values sorted by numeric value, so the list
                    // follows that order rather than the order of declaration.
                    foreach (VirtualMachineType type in Enum.GetValues(typeof(VirtualMachineType)))
                    {
                        if (type == VirtualMachineType.Unknown)
                        {
                            continue;
                        }

                        types.Add(type.ToString());
                    }

                    virtualMachineTypes = types.ToArray();
                }

                return virtualMachineTypes;
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            var uiGrid = new UIGrid.UIGrid(Class.Name);

            BuildGeneralBox(uiGrid.CreateBox(false));

            BuildAdvancedBox(uiGrid.CreateBox(UIResources.lblAdvanced));

            // Passing null places the grid with no view above it, whereas the contact dialog
            // anchors its grid under a header.
            uiGrid.EmbedUnder(View, null);
        }

        private void BuildAdvancedBox(UIBox advancedBox)
        {
            var preferredRange = new UITextFieldCell(TEXTFIELD_WIDTH);
            // Key paths are plain strings resolved at runtime. A misspelt key is not caught at
            // compile time and shows up only when the binding is made or used.
            preferredRange.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.networkIPRange", continuous);
            preferredRange.NativeTextField.Bind("enabled", this, "self.isEditable");

            var firewallZone = new UITextFieldCell(TEXTFIELD_WIDTH);
            firewallZone.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.networkFirewallZone", continuous);
            firewallZone.NativeTextField.Bind("enabled", this, "self.isEditable");

            advancedBox.CreateStandardRow(
                new UILabelCell(UIResources.lblIPRange, LABEL_WIDTH, true),
                preferredRange,
                new UILabelCell(UIResources.lblFirewallZone, LABEL_WIDTH, true),
                firewallZone);

            var sub = new UITextFieldCell(TEXTFIELD_WIDTH);
            sub.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.networkSubnet", continuous);
            sub.NativeTextField.Bind("enabled", this, "self.isEditable");

            var dhcp = new UITextFieldCell(TEXTFIELD_WIDTH);
            dhcp.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.networkDHCPServer", continuous);
            dhcp.NativeTextField.Bind("enabled", this, "self.isEditable");

            advancedBox.CreateStandardRow(
                new UILabelCell(UIResources.lblSubnet, LABEL_WIDTH, true),
                sub,
                new UILabelCell(UIResources.lblDHCPServer, LABEL_WIDTH, true),
                dhcp);

            var vlan = new UITextFieldCell(TEXTFIELD_WIDTH);
            vlan.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.networkVLANID", continuous);
            vlan.NativeTextField.Bind("enabled", this, "self.isEditable");

            var dhcpRange = new UITextFieldCell(TEXTFIELD_WIDTH);
            dhcpRange.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.networkDHCPRange", continuous);
            dhcpRange.NativeTextField.Bind("enabled", this, "self.isEditable");

            advancedBox.CreateStandardRow(
                new UILabelCell(UIResources.lblVlanID, LABEL_WIDTH, true),
                vlan,
                new UILabelCell(UIResources.lblDHCPRange, LABEL_WIDTH, true),
                dhcpRange);

            var gateway = new UITextFieldCell(TEXTFIELD_WIDTH);
            gateway.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.networkGateway", continuous);
            gateway.NativeTextField.Bind("enabled", this, "self.isEditable");

            advancedBox.CreateStandardRow(
                new UILabelCell(UIResources.lblGateway, LABEL_WIDTH, true),
                gateway);
        }

        private void BuildGeneralBox(UIBox mainBox)
        {
            var host = new UITextFieldCell(150)
            {
                RightPadding = 1
            };
            host.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.machineName", continuous);
            host.NativeTextField.Bind("enabled", this, "self.isEditable");

            var selectHostButtons = new UIButtonCell(NSImage.ImageNamed(NSImageName.AddTemplate), false);
            selectHostButtons.NativeButton.Bind("enabled", this, "self.isEditable");
            // The handler is registered with both its subscribe and its unsubscribe action, so it
            // can also be removed later.
            EventSubscriptionHandler.RegisterEventHandler(Selecthost, handler => selectHostButtons.NativeButton.Activated += handler,
                                                          handler => selectHostButtons.NativeButton.Activated -= handler);

            var mac = new UITextFieldCell(TEXTFIELD_WIDTH);
            mac.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.mAC", continuous);
            mac.NativeTextField.Bind("enabled", this, "self.isEditable");

            mainBox.CreateStandardRow(
                new UILabelCell(UIResources.lblHost, LABEL_WIDTH, true),
                host,
                selectHostButtons,
                new UILabelCell(StaticResources.MAC, LABEL_WIDTH, true),
                mac);

            var ip = new UITextFieldCell(TEXTFIELD_WIDTH);
            ip.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.iP", continuous);
            ip.NativeTextField.Bind("enabled", this, "self.isEditable");

            var domain = new UITextFieldCell(TEXTFIELD_WIDTH);
            domain.NativeTextField.Bind("value", this, "self.connectionModel.metaInformation.domain", continuous);
            domain.NativeTextField.Bind("enabled", this, "self.isEditable");

            mainBox.CreateStandardRow(
                new UILabelCell(StaticResources.IP, LABEL_WIDTH, true),
                ip,
                new UILabelCell(UIResources.lblDomain, LABEL_WIDTH, true),
                domain);

            var os = new UIComboBoxCell(TEXTFIELD_WIDTH);
            os.NativeComboBox.Bind("contentValues", this, "self.operatingSystems");
            // The combo box lists OSManager's names, but its value binding also accepts typed
            // text, so the stored OS need not be one of them.
            os.NativeComboBox.Bind("value", this, "self.connectionModel.metaInformation.oS");
            os.NativeComboBox.Bind("enabled", this, "self.isEditable");

            mainBox.CreateStandardRow(
                new UILabelCell(UIResources.lblOS, LABEL_WIDTH, true),
                os);

            // An empty row separates the OS field from the virtual machine settings.
            mainBox.CreateStandardRow(
                new UISpaceCell());

            var isVirtualMachine = new UICheckBoxCell(UIResources.lblIsVirtualMachine);
            isVirtualMachine.NativeButton.Bind("value", this, "self.connectionModel.metaInformation.isVirtualMachine");
            isVirtualMachine.NativeButton.Bind("enabled", this, "self.isEditable");

            mainBox.CreateCheckboxRow(
                isVirtualMachine);

            var virtualName = new UIComboBoxCell(TEXTFIELD_WIDTH);
            virtualName.NativeComboBox.Bind("value", this, "self.connectionModel.metaInformation.virtualMachineName");
            virtualName.NativeComboBox.Bind("enabled", this, "self.isEditable");
            // AppKit combines the enabled and enabled2 bindings with AND. The server combo box is
            // therefore usable only when the tab is editable and the virtual machine box is
            // checked. Unchecking the box disables the field without clearing its value.
            virtualName.NativeComboBox.Bind("enabled2", this, "self.connectionModel.metaInformation.isVirtualMachine");

            mainBox.CreateStandardRow(
                new UILabelCell(UIResources.lblServer, LABEL_WIDTH, true),
                virtualName);

            var virtualType = new UIComboBoxCell(TEXTFIELD_WIDTH);
            virtualType.NativeComboBox.Bind("contentValues", this, "self.virtualMachineTypes");
            virtualType.NativeComboBox.Bind("value", this, "self.connectionModel.metaInformation.virtualMachineType");
            virtualType.NativeComboBox.Bind("enabled", this, "self.isEditable");
            // This field needs the same two conditions as the server field before it is enabled.
            virtualType.NativeComboBox.Bind("enabled2", this, "self.connectionModel.metaInformation.isVirtualMachine");

            mainBox.CreateStandardRow(
                new UILabelCell(UIResources.lblType, LABEL_WIDTH, true),
                virtualType);
        }

        private void Selecthost(object sender, EventArgs e)
        {
            // SelectHost is called with null. A null or empty result leaves the machine name
            // unchanged; any other value is written straight to the model property rather than
            // through a binding.
            var resultHost = Kernel.UIService.SelectHost(null);
            if (!string.IsNullOrEmpty(resultHost))
            {
                ConnectionModel.MetaInformation.MachineName = resultHost;
            }
        }
    }
}
