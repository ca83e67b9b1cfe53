/*
 * Shows one IP list item for viewing or editing in a form with two tabs, General and Advanced,
 * under a header. The constructor copies the item's eleven string values into this controller's
 * fields and records whether editing is allowed. LoadView builds the tabs and binds their text
 * controls to the exported keys through Cocoa bindings, so typing writes straight back into the
 * properties. OnBeforeOKClick lets the dialog close only when name and host are not blank. The
 * passed item is read only in the constructor, and edited values stay in this controller's
 * properties.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class EditDataEntryIPListValueController : BaseViewController
    {
        /// <summary>
        /// LABEL_WIDTH sizes every label column and TEXTFIELD_WIDTH every input. TEXTVIEW_HEIGHT
        /// applies only to the multi-line description view.
        /// </summary>
        public const int LABEL_WIDTH = 100;
        public const int TEXTFIELD_WIDTH = 320;
        public const int TEXTVIEW_HEIGHT = 200;

        /// <summary>
        /// Backing fields for the exported properties below; bound controls reach them only through
        /// those properties.
        /// </summary>
        string description;
        string dHCPRange;
        string dHCPServer;
        string firewall;
        string gateway;
        string host;
        string iP;
        string iPRange;
        string name;
        string subnet;
        string vlanID;

        /// <summary>
        /// This runs before LoadView creates any binding, so no observer exists yet; writing some
        /// values to the fields directly and others through the notifying setters makes no
        /// difference here. isEditable defaults to true, so a read-only form needs an explicit
        /// false.
        /// </summary>
        public EditDataEntryIPListValueController(ConnectionEngine engine, DataEntryIPListItem dataEntry, bool isEditable = true) : base(engine)
        {
            this.name = dataEntry.Name;
            this.host = dataEntry.Host;
            this.iP = dataEntry.IP;
            this.description = dataEntry.Description;
            IPRange = dataEntry.IPRange;
            VlanID = dataEntry.VlanID;
            Subnet = dataEntry.Subnet;
            Gateway = dataEntry.Gateway;
            Firewall = dataEntry.FirewallZone;
            DHCPServer = dataEntry.DHCPServer;
            DHCPRange = dataEntry.DHCPRange;
            IsEditable = isEditable;
        }

        /// <summary>
        /// Every exported property follows the same pattern. WillChangeValue and DidChangeValue
        /// around the field write let bound controls refresh when the value is set from code. The
        /// string given to Export is the key that the Bind calls in the tab builders must use;
        /// binding a key with no matching Export raises an undefined-key error.
        /// </summary>
        [Export("dHCPRange")]
        public string DHCPRange
        {
            get { return dHCPRange; }
            set
            {
                this.WillChangeValue("dHCPRange");
                dHCPRange = value;
                this.DidChangeValue("dHCPRange");
            }
        }

        [Export("dHCPServer")]
        public string DHCPServer
        {
            get { return dHCPServer; }
            set
            {
                this.WillChangeValue("dHCPServer");
                dHCPServer = value;
                this.DidChangeValue("dHCPServer");
            }
        }

        [Export("firewall")]
        public string Firewall
        {
            get { return firewall; }
            set
            {
                this.WillChangeValue("firewall");
                firewall = value;
                this.DidChangeValue("firewall");
            }
        }

        [Export("gateway")]
        public string Gateway
        {
            get { return gateway; }
            set
            {
                this.WillChangeValue("gateway");
                gateway = value;
                this.DidChangeValue("gateway");
            }
        }

        [Export("ipDescription")]
        public string IPDescription
        {
            get { return description; }
            set
            {
                this.WillChangeValue("description");
                description = value;
                this.DidChangeValue("description");
            }
        }

        [Export("host")]
        public string Host
        {
            get { return host; }
            set
            {
                this.WillChangeValue("host");
                host = value;
                this.DidChangeValue("host");
            }
        }

        [Export("iP")]
        public string IP
        {
            get { return iP; }
            set
            {
                this.WillChangeValue("iP");
                iP = value;
                this.DidChangeValue("iP");
            }
        }

        [Export("ipName")]
        public string IPName
        {
            get { return name; }
            set
            {
                this.WillChangeValue("name");
                name = value;
                this.DidChangeValue("name");
            }
        }

        [Export("iPRange")]
        public string IPRange
        {
            get { return iPRange; }
            set
            {
                this.WillChangeValue("iPRange");
                iPRange = value;
                this.DidChangeValue("iPRange");
            }
        }

        [Export("subnet")]
        public string Subnet
        {
            get { return subnet; }
            set
            {
                this.WillChangeValue("subnet");
                subnet = value;
                this.DidChangeValue("subnet");
            }
        }

        [Export("vlanID")]
        public string VlanID
        {
            get { return vlanID; }
            set
            {
                this.WillChangeValue("vlanID");
                vlanID = value;
                this.DidChangeValue("vlanID");
            }
        }

        /// <summary>
        /// Bound to the editable state of every text control on both tabs, so this one flag turns
        /// the whole form read-only. It is set only in the constructor.
        /// </summary>
        [Export("isEditable")]
        bool IsEditable { get; set; }

        public override void LoadView()
        {
            base.LoadView();

            // Named after the runtime class name. Both tabs must be added before the minimum size
            // is measured below, or the measurement misses their rows.
            UITabView tabView = new UITabView(this.Class.Name, false);

            BuildGeneralTab(tabView);
            BuildAdvancedTab(tabView);

            HeaderView headerView = new HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Title = UIResources.lblInformation;
            headerView.Image = ImageResources.DashboardIPListLarge;
            headerView.EmbedUnder(View);

            var size = tabView.GetMinimumSize(false, false);

            // The preferred height adds a fixed 20 plus 75 points to the tab view's minimum
            // height; a tab view measuring 320 by 300 gives a preferred size of 320 by 395.
            View.PreferredSize = new CGSize(size.Width, size.Height + 20 + 75);
            // Anchored under the header, which is why the header is embedded into the view first.
            tabView.EmbedUnder(View, headerView);
        }

        /// <summary>
        /// The base check runs first, and its refusal keeps the dialog open. After that only name
        /// and host are required, and whitespace counts as empty: a name of "   " shows the error
        /// and returns false. Every other field may be left blank.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(IPName) || string.IsNullOrWhiteSpace(Host))
            {
                UIManager.ShowErrorMessage(MsgResources.PleaseEnterTheNameAndValue);
                return false;
            }

            return true;
        }

        private void BuildAdvancedTab(UITabView tabView)
        {
            // ContinuouslyUpdatesValue pushes each keystroke into the bound property instead of
            // waiting for the field to end editing, so the values read when OK is clicked include
            // text still being typed. Only the value bindings use it; the editable bindings take
            // no options.
            var options = new BindingOptions() { ContinuouslyUpdatesValue = true };
            var tab = tabView.AddTab(UIResources.lblAdvanced);
            // All seven network fields share one box. Each row pairs a label of LABEL_WIDTH with a
            // text field whose value and editable state are bound to this controller.
            var box = tab.TabGrid.CreateBox();

            var iPRangeText = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
            iPRangeText.NativeTextField.Bind("value", this, "iPRange", options);
            iPRangeText.NativeTextField.Bind("editable", this, "isEditable");
            box.CreateStandardRow(new UILabelCell(UIResources.lblIPRange, LABEL_WIDTH), iPRangeText);

            var subnetText = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
            subnetText.NativeTextField.Bind("value", this, "subnet", options);
            subnetText.NativeTextField.Bind("editable", this, "isEditable");
            box.CreateStandardRow(new UILabelCell(UIResources.lblSubnet, LABEL_WIDTH), subnetText);

            var vlanIDText = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
            vlanIDText.NativeTextField.Bind("value", this, "vlanID", options);
            vlanIDText.NativeTextField.Bind("editable", this, "isEditable");
            box.CreateStandardRow(new UILabelCell(UIResources.lblVlanID, LABEL_WIDTH), vlanIDText);

            var gatewayText = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
            gatewayText.NativeTextField.Bind("value", this, "gateway", options);
            gatewayText.NativeTextField.Bind("editable", this, "isEditable");
            box.CreateStandardRow(new UILabelCell(UIResources.lblGateway, LABEL_WIDTH), gatewayText);

            var firewallZoneText = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
            firewallZoneText.NativeTextField.Bind("value", this, "firewall", options);
            firewallZoneText.NativeTextField.Bind("editable", this, "isEditable");
            box.CreateStandardRow(new UILabelCell(UIResources.lblFirewallZone, LABEL_WIDTH), firewallZoneText);

            var dhpcServerText = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
            dhpcServerText.NativeTextField.Bind("value", this, "dHCPServer", options);
            dhpcServerText.NativeTextField.Bind("editable", this, "isEditable");
            box.CreateStandardRow(new UILabelCell(UIResources.lblDHCPServer, LABEL_WIDTH), dhpcServerText);

            var dhpcRangeText = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
            dhpcRangeText.NativeTextField.Bind("value", this, "dHCPRange", options);
            dhpcRangeText.NativeTextField.Bind("editable", this, "isEditable");
            box.CreateStandardRow(new UILabelCell(UIResources.lblDHCPRange, LABEL_WIDTH), dhpcRangeText);
        }

        private void BuildGeneralTab(UITabView tabView)
        {
            // Uses the same binding scheme as the advanced tab, except that name and description
            // bind to ipName and ipDescription. Those are the Export keys of IPName and
            // IPDescription, not the backing field names.
            var options = new BindingOptions() { ContinuouslyUpdatesValue = true };
            var tab = tabView.AddTab(UIResources.lblGeneral);
            var box = tab.TabGrid.CreateBox();

            var nameText = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
            nameText.NativeTextField.Bind("value", this, "ipName", options);
            nameText.NativeTextField.Bind("editable", this, "isEditable");
            box.CreateStandardRow(new UILabelCell(UIResources.lblName, LABEL_WIDTH), nameText);

            var hostText = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
            hostText.NativeTextField.Bind("value", this, "host", options);
            hostText.NativeTextField.Bind("editable", this, "isEditable");
            box.CreateStandardRow(new UILabelCell(UIResources.lblHost, LABEL_WIDTH), hostText);

            var iPText = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
            iPText.NativeTextField.Bind("value", this, "iP", options);
            iPText.NativeTextField.Bind("editable", this, "isEditable");
            box.CreateStandardRow(new UILabelCell(StaticResources.IP, LABEL_WIDTH), iPText);

            // The description is a multi-line text view TEXTVIEW_HEIGHT tall, so its row is built
            // with CreateRow and the cell's own minimum row height instead of a standard row
            // height.
            var descriptionTextView = new UITextViewCell(TEXTVIEW_HEIGHT, TEXTFIELD_WIDTH, false) { RightPadding = 1 };
            descriptionTextView.NativeTextView.Bind("value", this, "ipDescription", options);
            descriptionTextView.NativeTextView.Bind("editable", this, "isEditable");
            box.CreateRow(descriptionTextView.GetMinimumRowHeight(), new UILabelCell(UIResources.lblDescription, LABEL_WIDTH), descriptionTextView);
        }
    }
}
