/*
 * Shows and edits a connection's network and machine details: host name, IP, domain, MAC, OS,
 * virtual-machine name and type, and advanced data such as subnet, VLAN, gateway and DHCP. The
 * constructor copies the connection's metadata into the widgets through LoadSettings, which also
 * builds the OS and virtual-machine combo lists. It then sets which controls are enabled and
 * restores the advanced expander from a stored option. SaveInConnection later copies the widget
 * values back into a given connection's metadata after a permission check and, outside bulk and
 * execution modes, a mandatory-field check. Loading does nothing and saving returns false when the
 * engine context cannot view informations.
 */
namespace Client.Views.Connections.AssetSettings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Client.Helpers;
    using Client.Interfaces;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Gtk;
    using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
    
    public class ConnectionAssetSettingsNetworkView : BaseConnectionSettingsView
    {

        [Builder.Object] private readonly Button butDiscover;
        [Builder.Object] private readonly Entry txtHostName;
        [Builder.Object] private readonly Entry txtIP;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtMAC;
        [Builder.Object] private readonly Entry txtOS;
        [Builder.Object] private readonly Entry txtVirtualMachineName;
        [Builder.Object] private readonly Entry txtVirtualMachineType;
        [Builder.Object] private readonly ComboBox cbOS;
        [Builder.Object] private readonly ComboBox cbVirtualMachineName;
        [Builder.Object] private readonly ComboBox cbVirtualMachineType;
        [Builder.Object] private readonly CheckButton chkIsVirtualMachine;
        [Builder.Object] private readonly Expander expNetworkAdvanced;
        [Builder.Object] private readonly Entry txtIPRange;
        [Builder.Object] private readonly Entry txtSubnet;
        [Builder.Object] private readonly Entry txtVLANID;
        [Builder.Object] private readonly Entry txtGateway;
        [Builder.Object] private readonly Entry txtFirewallZone;
        [Builder.Object] private readonly Entry txtDHCPHost;
        [Builder.Object] private readonly Entry txtDHCPRange;
        

        /// <summary>
        /// Host is captured here, before loading, and it is the value OnDiscoverMAC queries;
        /// editing txtHostName in this view does not change it.
        /// </summary>
        public ConnectionAssetSettingsNetworkView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            Host = Connection.Host;
            this.LoadSettings();
            this.SetControlStates();
            // The stored option records the collapsed state, so it is negated here;
            // SaveInConnection writes the expander state back the same way.
            expNetworkAdvanced.Expanded = !OptionManager.OptionExtension.NetworkAdvancedSettingsCollapsed;
        }
        
        public string Host { get; set; }
        
        /// <summary>
        /// Returns false and leaves the connection untouched when it is null, when the context
        /// lacks view rights, or when a mandatory IP, host or MAC check fails; the two bulk modes
        /// and ExecutionConnection skip that check. On success every field below is overwritten
        /// with the widget text, so empty boxes store empty strings.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (connectionToSave == null || !this.Engine.Context.CanViewInformations)
            {
                return false;
            }
            if (this.ConnectionEditMode != ConnectionEditMode.BulkMultipleConnections &&
                this.ConnectionEditMode != ConnectionEditMode.ExecutionBulkMultipleConnections &&
                this.ConnectionEditMode != ConnectionEditMode.ExecutionConnection &&
                !this.VerifyMandatoryProperties(connectionToSave.Template.MandatoryProperties))
            {
                return false;
            }
            
            connectionToSave.MetaInformation.MachineName = this.txtHostName.Text;
            connectionToSave.MetaInformation.IP = this.txtIP.Text;
            connectionToSave.MetaInformation.Domain = this.txtDomain.Text;
            connectionToSave.MetaInformation.MAC = this.txtMAC.Text;
            connectionToSave.MetaInformation.IsVirtualMachine = this.chkIsVirtualMachine.Active;
            connectionToSave.MetaInformation.OS = this.txtOS.Text;
            // Virtual-machine name and type are blanked when the checkbox is off, so a machine no
            // longer marked virtual keeps no name or type.
            connectionToSave.MetaInformation.VirtualMachineName = this.chkIsVirtualMachine.Active ? this.txtVirtualMachineName.Text : string.Empty;
            connectionToSave.MetaInformation.VirtualMachineType = this.chkIsVirtualMachine.Active ? this.txtVirtualMachineType.Text : string.Empty;
            connectionToSave.MetaInformation.NetworkIPRange = this.txtIPRange.Text;
            connectionToSave.MetaInformation.NetworkSubnet = this.txtSubnet.Text;
            connectionToSave.MetaInformation.NetworkVLANID = this.txtVLANID.Text;
            connectionToSave.MetaInformation.NetworkFirewallZone = this.txtFirewallZone.Text;
            connectionToSave.MetaInformation.NetworkGateway = this.txtGateway.Text;
            connectionToSave.MetaInformation.NetworkDHCPServer = this.txtDHCPHost.Text;
            connectionToSave.MetaInformation.NetworkDHCPRange = this.txtDHCPRange.Text;
            // The expander state is a global option rather than connection data, so it is saved
            // whichever connection is passed in.
            OptionManager.OptionExtension.NetworkAdvancedSettingsCollapsed = !expNetworkAdvanced.Expanded;
            
            return true;
        }

        /// <summary>
        /// Fills the widgets from this.Connection. With no connection or no view rights the widgets
        /// keep their designer defaults, and the combo lists are not built either.
        /// </summary>
        private void LoadSettings()
        {
            if (this.Connection == null)
            {
                return;
            }

            if (!this.Engine.Context.CanViewInformations)
            {
                return;
            }


            this.txtHostName.Text = this.Connection.MetaInformation.MachineName;
            this.txtIP.Text = this.Connection.MetaInformation.IP;
            this.txtDomain.Text = this.Connection.MetaInformation.Domain;
            this.txtMAC.Text = this.Connection.MetaInformation.MAC;
            this.chkIsVirtualMachine.Active = this.Connection.MetaInformation.IsVirtualMachine;
            // The checkbox is set before the lists are filled, but it is SetControlStates in the
            // constructor that applies it to the combos' sensitivity.
            this.FillOS();
            this.FillFoundVirtualMachine();
            this.txtIPRange.Text = this.Connection.MetaInformation.NetworkIPRange;
            this.txtSubnet.Text = this.Connection.MetaInformation.NetworkSubnet;
            this.txtVLANID.Text = this.Connection.MetaInformation.NetworkVLANID;
            this.txtFirewallZone.Text = this.Connection.MetaInformation.NetworkFirewallZone;
            this.txtGateway.Text = this.Connection.MetaInformation.NetworkGateway;
            this.txtDHCPHost.Text = this.Connection.MetaInformation.NetworkDHCPServer;
            this.txtDHCPRange.Text = this.Connection.MetaInformation.NetworkDHCPRange;
        }
        
        /// <summary>
        /// Rebuilds the OS combo from OSManager.OSList and selects the row equal to the stored OS.
        /// The entry is filled with the stored value only while it is still empty, which keeps an
        /// OS name that is not in the list: a stored "Custom" absent from OSList selects no row but
        /// still appears in txtOS.
        /// </summary>
        private void FillOS()
        {
            var customListStore = this.cbOS.Model as ListStore;
            customListStore?.Clear();


            foreach (var osName in OSManager.OSList)
            {
                // When the model is not a ListStore, nothing is appended and TreeIter.Zero is used
                // as the iter.
                var newIter = customListStore?.AppendValues(osName) ?? TreeIter.Zero;

                if (this.Connection.MetaInformation.OS == osName)
                {
                    this.cbOS.SetActiveIter(newIter);
                }
            }

            if (string.IsNullOrEmpty(this.txtOS.Text) && !string.IsNullOrEmpty(this.Connection.MetaInformation.OS))
            {
                this.txtOS.Text = this.Connection.MetaInformation.OS;
            }
            
            
        }
        
        /// <summary>
        /// Writes the entry only when a name is stored, so an empty stored name leaves whatever
        /// text the entry already holds.
        /// </summary>
        private void FillVirtualMachineName()
        {
            if (!string.IsNullOrEmpty(this.Connection.MetaInformation.VirtualMachineName))
            {
                this.txtVirtualMachineName.Text = this.Connection.MetaInformation.VirtualMachineName;
            }
        }

        /// <summary>
        /// Lists every VirtualMachineType value except None, by its enum name, and records each
        /// name in typeList so FillFoundVirtualMachine does not append it a second time. The stored
        /// type is selected when it equals an enum name, and it is copied into the entry when the
        /// entry is empty.
        /// </summary>
        private void FillVirtualMachineType(List<string> typeList)
        {
            var customListStore = this.cbVirtualMachineType.Model as ListStore;
            customListStore?.Clear();


            foreach (var type in (System.Enum.GetValues(typeof(VirtualMachineType)).Cast<VirtualMachineType>()))
            {
                if (type != VirtualMachineType.None)
                {
                    var newIter = customListStore?.AppendValues(type.ToString()) ?? TreeIter.Zero;
                    typeList.Add(type.ToString());
                    
                    if (this.Connection.MetaInformation.VirtualMachineType == type.ToString())
                    {
                        this.cbVirtualMachineType.SetActiveIter(newIter);
                    }
                }
            }   
            
            if (string.IsNullOrEmpty(this.txtVirtualMachineType.Text) && !string.IsNullOrEmpty(this.Connection.MetaInformation.VirtualMachineType))
            {
                this.txtVirtualMachineType.Text = this.Connection.MetaInformation.VirtualMachineType;
            }
        }

        /// <summary>
        /// Adds to the name and type combos each distinct non-empty virtual-machine name and type
        /// found in the metadata of every connection in ConnectionManager.Connections, selecting
        /// the rows that match this connection. For example, if two connections both record the
        /// name "web01", the first adds a row and nameList blocks the second. If Connections is
        /// null, the method returns before touching the combos or entries.
        /// </summary>
        private void FillFoundVirtualMachine()
        {
            var sessions = ConnectionManager.Connections;
            var nameList = new List<string>();
            var typeList = new List<string>();

            if (sessions == null)
                return;
            
            var customListStore1 = this.cbVirtualMachineName.Model as ListStore;
            customListStore1?.Clear();
            var customListStore2 = this.cbVirtualMachineType.Model as ListStore;
            customListStore2?.Clear();

            
            // FillVirtualMachineType must run before the loop because it seeds typeList with the
            // enum names, which keeps a type that matches an enum name from being listed twice.
            this.FillVirtualMachineName();
            this.FillVirtualMachineType(typeList);

            foreach (var session in sessions)
            {
                var meta = session.MetaInformation;
                
                // Connections without metadata are skipped, so the rest of the scan still runs.
                if (meta == null)
                    continue;
                
                if (!string.IsNullOrEmpty(meta.VirtualMachineName) && !nameList.Contains(meta.VirtualMachineName))
                {
                    var newIter = customListStore1?.AppendValues(meta.VirtualMachineName) ?? TreeIter.Zero;
                    if (this.Connection.MetaInformation.VirtualMachineName == meta.VirtualMachineName)
                    {
                        this.cbVirtualMachineName.SetActiveIter(newIter);
                    }
                    nameList.Add(meta.VirtualMachineName);
                }
                if (!string.IsNullOrEmpty(meta.VirtualMachineType) && !typeList.Contains(meta.VirtualMachineType))
                {
                    var newIter = customListStore2?.AppendValues(meta.VirtualMachineType) ?? TreeIter.Zero;
                    if (this.Connection.MetaInformation.VirtualMachineType == meta.VirtualMachineType)
                    {
                        this.cbVirtualMachineType.SetActiveIter(newIter);
                    }
                    typeList.Add(meta.VirtualMachineType);
                }
            }
        }
        
        /// <summary>
        /// Checks only the IP, Host and MAC properties against their text boxes and leaves the rule
        /// for each to TemplateManager. Any other property kind reaches default, where continue
        /// moves on to the next property. Returns false at the first failure and true for an empty
        /// array.
        /// </summary>
        private bool VerifyMandatoryProperties(MandatoryPropertyEntity[] properties)
        {
            foreach(var prop in properties)
            {
                string text;
                switch (prop.Property)
                {
                    case MandatoryProperty.IP:
                        text = this.txtIP.Text;
                        break;
                    case MandatoryProperty.Host:
                        text = this.txtHostName.Text;
                        break;
                    case MandatoryProperty.MAC:
                        text = this.txtMAC.Text;
                        break;
                    default:
                        continue;
                }

                if (!TemplateManager.VerifyMandatoryProperty(prop, text))
                {
                    return false;
                }
            }

            return true;
        }
        
        private void OnIsVirtualMachine(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
        
        /// <summary>
        /// Looks up the MAC for Host through PingManager and writes it into txtMAC; it reaches the
        /// connection only when SaveInConnection runs. An empty Host or an empty lookup result
        /// shows a message and leaves txtMAC unchanged.
        /// </summary>
        private void OnDiscoverMAC(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.Host))
            {
                UIManager.ShowMessage(MsgResources.PleaseEnterAnServerOrIPAddressInTheSessionConfiguration);
                return;
            }

            var MAC = PingManager.GetMACAddress(this.Host);

            if (string.IsNullOrEmpty(MAC))
            {
                UIManager.ShowMessage(MsgResources.UnableToDiscoverTheMACAddress);
                return;
            }

            this.txtMAC.Text = MAC;
        }
        
        /// <summary>
        /// Both virtual-machine combos are enabled only while the checkbox is active. This runs
        /// from the constructor and from OnIsVirtualMachine on each toggle.
        /// </summary>
        private void SetControlStates()
        {
            this.cbVirtualMachineName.Sensitive = this.cbVirtualMachineType.Sensitive = this.chkIsVirtualMachine.Active;

        }
        
    }
}
