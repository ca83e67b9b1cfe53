/*
 * Edits a connection's hardware asset data, such as socket type, manufacturer, CPU, memory, drives
 * and architecture. The constructor loads the stored values into the widgets right away, but only
 * when a connection exists and the context grants view rights. While loading, the CPU and memory
 * combo lists are rebuilt from the distinct values held by all connections in ConnectionManager,
 * and the architecture list is rebuilt from two fixed options. On save, every field is written
 * back from the entries, text views and spin buttons.
 */
using System;
using System.Collections.Generic;
using Client.Views.Connections.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.AssetSettings
{
    public class ConnectionAssetSettingsHardwareView : BaseConnectionSettingsView
    {
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtSocketType;
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtManufacturer;
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtModelInformation;
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtAssetTag;
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtCpu;
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtMemory;
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtSerialNumber;
        [Gtk.Builder.Object]
        private readonly Gtk.ComboBox cbCpu;
        [Gtk.Builder.Object]
        private readonly Gtk.ComboBox cbMemory;
        [Gtk.Builder.Object]
        private readonly Gtk.ComboBox cbArchitecture;
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtArchitecture;
        [Gtk.Builder.Object]
        private readonly Gtk.TextView txtMonitors;
        [Gtk.Builder.Object]
        private readonly Gtk.TextView txtDrives;
        [Gtk.Builder.Object]
        private readonly Gtk.TextView txtHardware;
        [Gtk.Builder.Object]
        private readonly Gtk.SpinButton sbSocketCount;
        [Gtk.Builder.Object]
        private readonly Gtk.SpinButton sbCPUCoreCount;
        [Gtk.Builder.Object]
        private readonly Gtk.SpinButton sbLogicalCPUCount;

        public ConnectionAssetSettingsHardwareView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            this.LoadSettings();
        }

        /// <summary>
        /// Always reports success. Without view rights LoadSettings filled nothing, so nothing is
        /// written; otherwise every field is written.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!Engine.Context.CanViewInformations)
                return true;

            connectionToSave.MetaInformation.SocketType = this.txtSocketType.Text;
            connectionToSave.MetaInformation.Manufacturer = this.txtManufacturer.Text;
            connectionToSave.MetaInformation.ModelInformation = this.txtModelInformation.Text;
            connectionToSave.MetaInformation.AssetTag = this.txtAssetTag.Text;
            connectionToSave.MetaInformation.Monitors = this.txtMonitors.Buffer.Text;
            connectionToSave.MetaInformation.Drives = this.txtDrives.Buffer.Text;
            connectionToSave.MetaInformation.Hardware = this.txtHardware.Buffer.Text;
            connectionToSave.MetaInformation.SocketCount = this.sbSocketCount.ValueAsInt;
            connectionToSave.MetaInformation.CPUCoreCount = this.sbCPUCoreCount.ValueAsInt;
            connectionToSave.MetaInformation.LogicalCPUCount = this.sbLogicalCPUCount.ValueAsInt;
            // Architecture, CPU and memory are read from the text entries, not from the active
            // rows of cbArchitecture, cbCpu or cbMemory.
            connectionToSave.MetaInformation.Architecture = this.txtArchitecture.Text;
            connectionToSave.MetaInformation.SerialNumber = this.txtSerialNumber.Text;
            connectionToSave.MetaInformation.Cpu = this.txtCpu.Text;
            connectionToSave.MetaInformation.Memory = this.txtMemory.Text;

            return true;
        }

        /// <summary>
        /// When there is no connection or no view right, every widget stays at its builder default.
        /// </summary>
        private void LoadSettings()
        {
            if (Connection == null || !Engine.Context.CanViewInformations)
                return;

            this.txtSocketType.Text = Connection.MetaInformation.SocketType ?? string.Empty;
            this.txtManufacturer.Text = Connection.MetaInformation.Manufacturer;
            this.txtModelInformation.Text = Connection.MetaInformation.ModelInformation;
            this.txtAssetTag.Text = Connection.MetaInformation.AssetTag;
            this.txtMonitors.Buffer.Text = Connection.MetaInformation.Monitors;
            this.txtDrives.Buffer.Text = Connection.MetaInformation.Drives;
            this.txtHardware.Buffer.Text = Connection.MetaInformation.Hardware;
            this.sbSocketCount.Value = Connection.MetaInformation.SocketCount;
            this.sbCPUCoreCount.Value = Connection.MetaInformation.CPUCoreCount;
            this.sbLogicalCPUCount.Value = Connection.MetaInformation.LogicalCPUCount;
            this.txtSerialNumber.Text = Connection.MetaInformation.SerialNumber;

            // CPU, memory and architecture are filled last, because their helpers also rebuild the
            // combo lists and select the stored value in them.
            FillFoundHardware();
            FillArchitecture();
        }

        private void FillArchitecture()
        {
            // The list is cleared first, so loading again does not add duplicate options.
            var store = this.cbArchitecture.Model as Gtk.ListStore;
            store?.Clear();

            foreach (string str in new[] { "32-bit", "64-bit" })
            {
                var iter = store?.AppendValues(str) ?? Gtk.TreeIter.Zero;

                // At most one of the two fixed options can match. A stored value that matches
                // neither activates no row.
                if (Connection.MetaInformation.Architecture == str)
                {
                    this.cbArchitecture.SetActiveIter(iter);
                }
            }

            // The entry is filled only while it is empty, so text already there is kept. A stored
            // value outside the two options, such as "ARM64", still appears here.
            if (string.IsNullOrEmpty(this.txtArchitecture.Text) && !string.IsNullOrEmpty(Connection.MetaInformation.Architecture))
            {
                this.txtArchitecture.Text = Connection.MetaInformation.Architecture;
            }
        }

        private void FillCpu()
        {
            // An empty or null stored CPU leaves the entry as it is instead of clearing it.
            if (!string.IsNullOrEmpty(Connection.MetaInformation.Cpu))
            {
                this.txtCpu.Text = Connection.MetaInformation.Cpu;
            }
        }

        private void FillMemory()
        {
            // Same rule as FillCpu: only a non-empty stored memory value is shown.
            if (!string.IsNullOrEmpty(Connection.MetaInformation.Memory))
            {
                this.txtMemory.Text = Connection.MetaInformation.Memory;
            }
        }

        /// <summary>
        /// Builds the CPU and memory suggestion lists from the values stored on every connection,
        /// keeping each distinct value once in first-seen order. The row equal to this connection's
        /// own value is activated. For example, if connections hold CPUs "A", "B" and "A" and this
        /// one holds "B", the list is A, B with B active.
        /// </summary>
        private void FillFoundHardware()
        {
            Connection[] connections = ConnectionManager.Connections;
            List<string> cpuOptions = new List<string>();
            List<string> memoryOptions = new List<string>();

            // Returning here skips clearing the stores, but the stored CPU and memory text is
            // still shown when the connection list is null.
            if (connections == null)
            {
                FillCpu();
                FillMemory();
                return;
            }

            var cpuStore = this.cbCpu.Model as Gtk.ListStore;
            cpuStore?.Clear();

            var memoryStore = this.cbMemory.Model as Gtk.ListStore;
            memoryStore?.Clear();

            // The entries are filled before the loop runs, so the stored text shows even when no
            // other connection offers a matching row.
            FillCpu();
            FillMemory();

            foreach (Connection connection in connections)
            {
                // Connections whose MetaInformation is not a ConnectionMetaInformation, including
                // null, add nothing.
                if (!(connection.MetaInformation is ConnectionMetaInformation connMetaInfo)) continue;

                // The list check is an exact, case-sensitive match, so "8 GB" and "8 gb" become
                // two rows.
                if (!string.IsNullOrEmpty(connMetaInfo.Cpu) && !cpuOptions.Contains(connMetaInfo.Cpu))
                {
                    var iter = cpuStore?.AppendValues(connMetaInfo.Cpu) ?? Gtk.TreeIter.Zero;

                    if (Connection.MetaInformation.Cpu == connMetaInfo.Cpu)
                    {
                        this.cbCpu.SetActiveIter(iter);
                    }

                    cpuOptions.Add(connMetaInfo.Cpu);
                }

                if (!string.IsNullOrEmpty(connMetaInfo.Memory) && !memoryOptions.Contains(connMetaInfo.Memory))
                {
                    var iter = memoryStore?.AppendValues(connMetaInfo.Memory) ?? Gtk.TreeIter.Zero;

                    if (Connection.MetaInformation.Memory == connMetaInfo.Memory)
                    {
                        this.cbMemory.SetActiveIter(iter);
                    }

                    memoryOptions.Add(connMetaInfo.Memory);
                }
            }
        }
    }
}
