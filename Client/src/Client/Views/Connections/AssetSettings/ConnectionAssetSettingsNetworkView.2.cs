/*
 * Edits a connection's network asset data: host name, IP, domain, MAC, operating system and
 * virtual machine details. The constructor copies the connection's host for MAC discovery, loads
 * MetaInformation into the widgets and enables the VM combos only when the VM check box is set.
 * The OS combo lists OSManager.OSList. The VM name and type combos list values gathered from all
 * connections, and the type combo starts with every VirtualMachineType except None. Before writing
 * back, saving checks the template's mandatory IP, machine name and MAC properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Models;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using TreeModel = Gtk.TreeModel;

namespace Client.Views.Connections.AssetSettings
{
    public class ConnectionAssetSettingsNetworkView : BaseConnectionSettingsView
    {
        #region Fields

        [Builder.Object] readonly Button butDiscover;
        [Builder.Object] readonly Entry txtHostName;
        [Builder.Object] readonly Entry txtIP;
        [Builder.Object] readonly Entry txtDomain;
        [Builder.Object] readonly Entry txtMAC;
        [Builder.Object] readonly Entry txtOS;
        [Builder.Object] readonly Entry txtVirtualMachineName;
        [Builder.Object] readonly Entry txtVirtualMachineType;
        [Builder.Object] readonly ComboBox cbOS;
        [Builder.Object] readonly ComboBox cbVirtualMachineName;
        [Builder.Object] readonly ComboBox cbVirtualMachineType;
        [Builder.Object] readonly CheckButton chkIsVirtualMachine;
        #endregion

        #region Constructors

        public ConnectionAssetSettingsNetworkView(Connection connection) : base(connection, ConnectionEditMode.None)
        {
            // OnDiscoverMAC reads this property, and callers may replace it through its public
            // setter.
            this.Host = Connection.Host;
            LoadSettings();
            SetControlStates();
        }

        #endregion

        public string Host { get; set; }

        #region Base Class Overrides

        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (connectionToSave == null || !Engine.Context.CanViewInformations)
            {
                return false;
            }

            // The mandatory checks apply except when copying, or when creating or editing a
            // template from a connection. A failed check returns false before any field is
            // written.
            if (ConnectionEditMode != ConnectionEditMode.Copy
                && ConnectionEditMode != ConnectionEditMode.EditTemplateFromConnection
                && ConnectionEditMode != ConnectionEditMode.CreateTemplateFromConnection
                && !VerifyMandatoryProperties(connectionToSave.Template.MandatoryProperties))
            {
                return false;
            }

            connectionToSave.MetaInformation.MachineName = txtHostName.Text;
            connectionToSave.MetaInformation.IP = txtIP.Text;
            connectionToSave.MetaInformation.Domain = txtDomain.Text;
            connectionToSave.MetaInformation.MAC = txtMAC.Text;
            connectionToSave.MetaInformation.IsVirtualMachine = chkIsVirtualMachine.Active;
            connectionToSave.MetaInformation.OS = txtOS.Text;
            // VM name and type are saved only while the VM box is checked. Unchecking it stores
            // empty strings, which replaces the earlier values.
            connectionToSave.MetaInformation.VirtualMachineName = chkIsVirtualMachine.Active ? txtVirtualMachineName.Text : string.Empty;
            connectionToSave.MetaInformation.VirtualMachineType = chkIsVirtualMachine.Active ? txtVirtualMachineType.Text : string.Empty;
            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Without a connection or view rights, every widget keeps its builder default.
        /// </summary>
        private void LoadSettings()
        {
            if (Connection == null || !Engine.Context.CanViewInformations)
            {
                return;
            }

            txtHostName.Text = Connection.MetaInformation.MachineName;
            txtIP.Text = Connection.MetaInformation.IP;
            txtDomain.Text = Connection.MetaInformation.Domain;
            txtMAC.Text = Connection.MetaInformation.MAC;
            chkIsVirtualMachine.Active = Connection.MetaInformation.IsVirtualMachine;
            FillOS();
            FillFoundVirtualMachine();
        }

        /// <summary>
        /// Lists every known OS and activates the row equal to the stored OS. The stored value is
        /// also copied into txtOS when that entry is empty, so a value absent from OSList still
        /// appears.
        /// </summary>
        private void FillOS()
        {           
            (cbOS.Model as ListStore)?.Clear();

            foreach (var item in OSManager.OSList)
            {
                var iter = (cbOS.Model as ListStore)?.AppendValues(item) ?? Gtk.TreeIter.Zero;
                if (Connection.MetaInformation.OS == item)
                {
                    cbOS.SetActiveIter(iter);
                }
            }

            if (string.IsNullOrEmpty(txtOS.Text) && !string.IsNullOrEmpty(Connection.MetaInformation.OS))
            {
                txtOS.Text = Connection.MetaInformation.OS;
            }
        }

        private void FillVirtualMachineName()
        {
            if (!string.IsNullOrEmpty(Connection.MetaInformation.VirtualMachineName))
            {
                txtVirtualMachineName.Text = Connection.MetaInformation.VirtualMachineName;
            }
        }

        /// <summary>
        /// Each enum name except None is appended to the combo and recorded in typeList.
        /// FillFoundVirtualMachine then uses typeList to avoid adding the same name twice. For
        /// example, a connection whose type is already an enum name adds no row, while an unlisted
        /// string adds one row after the enum names.
        /// </summary>
        private void FillVirtualMachineType(List<string> typeList)
        {
            (cbVirtualMachineType.Model as ListStore)?.Clear();

            var list = Enum.GetValues(typeof(VirtualMachineType));

            foreach (VirtualMachineType item in list)
            {
                if (item != VirtualMachineType.None)
                {
                    var iter = (cbVirtualMachineType.Model as ListStore)?.AppendValues(item.ToString()) ?? Gtk.TreeIter.Zero;
                    typeList.Add(item.ToString());
                    if (Connection.MetaInformation.VirtualMachineType == item.ToString())
                    {
                        cbVirtualMachineType.SetActiveIter(iter);
                    }
                }
            }

            if (string.IsNullOrEmpty(txtVirtualMachineType.Text) && !string.IsNullOrEmpty(Connection.MetaInformation.VirtualMachineType))
            {
                txtVirtualMachineType.Text = Connection.MetaInformation.VirtualMachineType;
            }
        }

        /// <summary>
        /// Combines this connection's own VM values with the distinct, non-empty VM names and types
        /// of all connections, activating the rows that equal this connection's values. With a null
        /// connection list it returns before touching either combo or entry.
        /// </summary>
        private void FillFoundVirtualMachine()
        {
            var connections = ConnectionManager.Connections;
            var virtualMachineList = new List<string>();
            var virtualMachineTypeList = new List<string>();

            if (connections == null)
            {
                return;
            }

            (cbVirtualMachineName.Model as ListStore)?.Clear();
            (cbVirtualMachineType.Model as ListStore)?.Clear();

            FillVirtualMachineName();
            FillVirtualMachineType(virtualMachineTypeList);

            foreach (var connection in connections)
            {
                var informations = connection.MetaInformation;
                if (informations == null)
                {
                    continue;
                }

                // virtualMachineList starts empty, so the name combo holds only names found on
                // connections, in first-seen order.
                if (!string.IsNullOrEmpty(informations.VirtualMachineName)
                    && !virtualMachineList.Contains(informations.VirtualMachineName))
                {
                    var iter = (cbVirtualMachineName.Model as ListStore)?.AppendValues(informations.VirtualMachineName) ??
                               Gtk.TreeIter.Zero;
                    if (Connection.MetaInformation.VirtualMachineName == informations.VirtualMachineName)
                    {
                        cbVirtualMachineName.SetActiveIter(iter);
                    }

                    virtualMachineList.Add(informations.VirtualMachineName);
                }

                if (!string.IsNullOrEmpty(informations.VirtualMachineType)
                    && !virtualMachineTypeList.Contains(informations.VirtualMachineType))
                {
                    var iter = (cbVirtualMachineType.Model as ListStore)?.AppendValues(informations.VirtualMachineType) ??
                               Gtk.TreeIter.Zero;
                    if (Connection.MetaInformation.VirtualMachineType == informations.VirtualMachineType)
                    {
                        cbVirtualMachineType.SetActiveIter(iter);
                    }
                    virtualMachineTypeList.Add(informations.VirtualMachineType);
                }
            }
        }

        /// <summary>
        /// Checks only the IP, machine name and MAC requirements against the current entry text and
        /// skips every other property kind. The first failing check returns false, and an empty
        /// array passes.
        /// </summary>
        private bool VerifyMandatoryProperties(MandatoryPropertyEntity[] properties)
        {
            foreach (var item in properties)
            {
                string value = null;

                switch (item.Property)
                {
                    case MandatoryProperty.IP:
                        value = txtIP.Text;
                        break;

                    case MandatoryProperty.MachineName:
                        value = txtHostName.Text;
                        break;

                    case MandatoryProperty.MAC:
                        value = txtMAC.Text;
                        break;

                    default:
                        continue;
                }

                if (!TemplateManager.VerifyMandatoryProperty(item, value))
                {
                    return false;
                }
            }

            return true;
        }

        private void OnIsVirtualMachine(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Asks PingManager for the MAC address of Host. An empty host or an empty result shows a
        /// message and leaves txtMAC unchanged.
        /// </summary>
        private void OnDiscoverMAC(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(Host))
            {
                UIManager.ShowMessage(MsgResources.PleaseEnterAnServerOrIPAddressInTheSessionConfiguration);
                return;
            }

            var mac = PingManager.GetMACAddress(Host);
            if (string.IsNullOrEmpty(mac))
            {
                UIManager.ShowMessage(MsgResources.UnableToDiscoverTheMACAddress);
                return;
            }

            txtMAC.Text = mac;
        }

        /// <summary>
        /// Called from the constructor and from the check box handler, so the VM combos are enabled
        /// exactly while the box is active.
        /// </summary>
        private void SetControlStates()
        {
            cbVirtualMachineName.Sensitive = cbVirtualMachineType.Sensitive = chkIsVirtualMachine.Active;
        }

        #endregion
    }
}
