/*
 * Edits a connection's hardware asset data, including identification fields, CPU and memory,
 * architecture, core counts and free-text lists of monitors, drives and hardware. The constructor
 * loads Connection.MetaInformation into the widgets, and SaveInConnection copies the widget values
 * back into the target's MetaInformation. While loading, the CPU and memory combos are filled with
 * the distinct values found across ConnectionManager.Connections, and the architecture combo gets
 * two fixed choices. In each combo the entry matching this connection is selected. Both loading
 * and saving are skipped when the engine context lacks view rights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.AssetSettings
{
    public class ConnectionAssetSettingsHardwareView : BaseConnectionSettingsView
    {
        #region Fields

        [Builder.Object] readonly Entry txtSocketType;
        [Builder.Object] readonly Entry txtManufacturer;
        [Builder.Object] readonly Entry txtModelInformation;
        [Builder.Object] readonly Entry txtAssetTag;
        [Builder.Object] readonly Entry txtCpu;
        [Builder.Object] readonly Entry txtMemory;
        [Builder.Object] readonly Entry txtSerialNumber;
        [Builder.Object] readonly ComboBox cbCpu;
        [Builder.Object] readonly ComboBox cbMemory;
        [Builder.Object] readonly ComboBox cbArchitecture;
        [Builder.Object] readonly Entry txtArchitecture;
        [Builder.Object] readonly TextView txtMonitors;
        [Builder.Object] readonly TextView txtDrives;
        [Builder.Object] readonly TextView txtHardware;
        [Builder.Object] readonly SpinButton sbSocketCount;
        [Builder.Object] readonly SpinButton sbCPUCoreCount;
        [Builder.Object] readonly SpinButton sbLogicalCPUCount;

        #endregion

        #region Constructors

        public ConnectionAssetSettingsHardwareView(Connection connection) : base(connection, ConnectionEditMode.None)
        {
            LoadSettings();
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Writes every field only when the user may view them; otherwise loading was skipped and
        /// the stored values are left untouched.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!Engine.Context.CanViewInformations)
            {
                return true;
            }

            connectionToSave.MetaInformation.SocketType = txtSocketType.Text;
            connectionToSave.MetaInformation.Manufacturer = txtManufacturer.Text;
            connectionToSave.MetaInformation.ModelInformation = txtModelInformation.Text;
            connectionToSave.MetaInformation.AssetTag = txtAssetTag.Text;
            connectionToSave.MetaInformation.Monitors = txtMonitors.Buffer.Text;
            connectionToSave.MetaInformation.Drives = txtDrives.Buffer.Text;
            connectionToSave.MetaInformation.Hardware = txtHardware.Buffer.Text;
            connectionToSave.MetaInformation.SocketCount = sbSocketCount.ValueAsInt;
            connectionToSave.MetaInformation.CPUCoreCount = sbCPUCoreCount.ValueAsInt;
            connectionToSave.MetaInformation.LogicalCPUCount = sbLogicalCPUCount.ValueAsInt;
            // Architecture, CPU and memory are taken from the text entries rather than from the
            // combo selections.
            connectionToSave.MetaInformation.Architecture = txtArchitecture.Text;
            connectionToSave.MetaInformation.SerialNumber = txtSerialNumber.Text;
            connectionToSave.MetaInformation.Cpu = txtCpu.Text;
            connectionToSave.MetaInformation.Memory = txtMemory.Text;
            return true;
        }

        #endregion

        #region Private Methods
        private void LoadSettings()
        {
            // With no connection or no view rights, every widget keeps its builder default.
            // SaveInConnection then skips writing because of the same rights check.
            if (Connection == null || !Engine.Context.CanViewInformations)
            {
                return;
            }

            txtSocketType.Text = Connection.MetaInformation.SocketType ?? String.Empty;
            txtManufacturer.Text = Connection.MetaInformation.Manufacturer;
            txtModelInformation.Text = Connection.MetaInformation.ModelInformation;
            txtAssetTag.Text = Connection.MetaInformation.AssetTag;
            txtMonitors.Buffer.Text = Connection.MetaInformation.Monitors;
            txtDrives.Buffer.Text = Connection.MetaInformation.Drives;
            txtHardware.Buffer.Text = Connection.MetaInformation.Hardware;
            // The integer counts are widened to the spin buttons' double Value. GTK clamps a
            // stored count that falls outside a spin button's adjustment range.
            sbSocketCount.Value = Connection.MetaInformation.SocketCount;
            sbCPUCoreCount.Value = Connection.MetaInformation.CPUCoreCount;
            sbLogicalCPUCount.Value = Connection.MetaInformation.LogicalCPUCount;
            txtSerialNumber.Text = Connection.MetaInformation.SerialNumber;

            // These helpers fill the CPU, memory and architecture entries as well as their combo
            // lists.
            FillFoundHardware();
            FillArchitecture();
        }

        /// <summary>
        /// Rebuilds the architecture list from two fixed labels and activates the one equal to the
        /// stored value. For example, a stored "64-bit" selects the second row, while any other
        /// string selects nothing. The stored value is copied into txtArchitecture only when that
        /// entry is still empty, so text already there is kept.
        /// </summary>
        private void FillArchitecture()
        {
            (cbArchitecture.Model as ListStore)?.Clear();
            var list = new[] { "32-bit", "64-bit" };

            foreach (var item in list)
            {
                // When the model is not a ListStore, nothing is appended and TreeIter.Zero is used
                // as the iter.
                var iter = (cbArchitecture.Model as ListStore)?.AppendValues(item) ?? Gtk.TreeIter.Zero;
                if (Connection.MetaInformation.Architecture == item)
                {
                    cbArchitecture.SetActiveIter(iter);
                }
            }

            if (string.IsNullOrEmpty(txtArchitecture.Text) && !string.IsNullOrEmpty(Connection.MetaInformation.Architecture))
            {
                txtArchitecture.Text = Connection.MetaInformation.Architecture;
            }
        }

        /// <summary>
        /// A null or empty stored CPU leaves the entry untouched instead of clearing it. FillMemory
        /// follows the same rule for memory.
        /// </summary>
        private void FillCpu()
        {
            if (!string.IsNullOrEmpty(Connection.MetaInformation.Cpu))
            {
                txtCpu.Text = Connection.MetaInformation.Cpu;
            }
        }

        private void FillMemory()
        {
            if (!string.IsNullOrEmpty(Connection.MetaInformation.Memory))
            {
                txtMemory.Text = Connection.MetaInformation.Memory;
            }
        }

        /// <summary>
        /// Collects every distinct, non-empty CPU and memory string across all connections into the
        /// two combos, in first-seen order, and activates the row equal to this connection's value.
        /// For example, CPUs "A", "B", "A" produce rows A and B, and if this connection's CPU is B,
        /// row B becomes active. The handled lists keep duplicates out of the combos.
        /// </summary>
        private void FillFoundHardware()
        {
            var connections = ConnectionManager.Connections;
            var handledCpuList = new List<string>();
            var handledMemoryList = new List<string>();

            // Without a connection list, this connection's own CPU and memory are still shown.
            if (connections == null)
            {
                FillCpu();
                FillMemory();
                return;
            }

            (cbCpu.Model as ListStore)?.Clear();
            (cbMemory.Model as ListStore)?.Clear();

            FillCpu();
            FillMemory();

            foreach (var connection in connections)
            {
                var informations = connection.MetaInformation;
                // Connections without meta information add nothing to either combo.
                if (informations == null)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(informations.Cpu) && !handledCpuList.Contains(informations.Cpu))
                {
                    var iter = (cbCpu.Model as ListStore)?.AppendValues(informations.Cpu) ?? Gtk.TreeIter.Zero;
                    if (Connection.MetaInformation.Cpu == informations.Cpu)
                    {
                        cbCpu.SetActiveIter(iter);
                    }

                    handledCpuList.Add(informations.Cpu);
                }
                if (!string.IsNullOrEmpty(informations.Memory) && !handledMemoryList.Contains(informations.Memory))
                {
                    var iter = (cbMemory.Model as ListStore)?.AppendValues(informations.Memory) ?? Gtk.TreeIter.Zero;
                    if (Connection.MetaInformation.Memory == informations.Memory)
                    {
                        cbMemory.SetActiveIter(iter);
                    }

                    handledMemoryList.Add(informations.Memory);
                }
            }
        }
        #endregion

    }
}
