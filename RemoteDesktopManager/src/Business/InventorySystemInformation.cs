using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One inventory of a computer: what each inventory command read (system, operating system, BIOS, devices, programs,
    /// services, ...), kept in the entry's inventory history and shown by the inventory report. The summary values
    /// (computer name, operating system, memory, serial number, first network address) are read from those parts.
    /// </summary>
    [Serializable]
    public class InventorySystemInformation
    {
        public RemoteBios Bios { get; set; }

        public RemoteCDRom[] CDRoms { get; set; }

        [DefaultValue(null)]
        public string DeviceType { get; set; }

        public RemoteDevice Devices { get; set; }

        public RemoteAccount[] LocalAccounts { get; set; }

        public RemoteLogicalDisk[] LogicalDrives { get; set; }

        public RemoteMemory[] Memory { get; set; }

        public RemoteMonitor[] Monitors { get; set; }

        public RemoteMotherboard[] Motherboards { get; set; }

        public RemoteNetworkAdapter[] NetworkAdapters { get; set; }

        public RemoteOperatingSystem OperatingSystem { get; set; }

        public RemotePrinter[] Printers { get; set; }

        public RemoteProcessor[] Processors { get; set; }

        public RemoteProgram[] Products { get; set; }

        public RemoteQuickFixEngineering[] QuickFixEngineerings { get; set; }

        public RemoteService[] Services { get; set; }

        public RemoteShare[] Shares { get; set; }

        public RemoteSound[] SoundDevice { get; set; }

        public RemoteStartUp[] StartUps { get; set; }

        public RemoteComputerSystem System { get; set; }

        public RemoteTimeZone TimeZone { get; set; }

        public RemoteVideo[] Videos { get; set; }

        /// <summary>The computer's name, as its operating system reports it.</summary>
        [XmlIgnore]
        public string ComputerName => OperatingSystem?.CSName;

        [XmlIgnore]
        public string Hostname => ComputerName;

        /// <summary>The address the computer was reached at.</summary>
        [DefaultValue(null)]
        public string IPAddress { get; set; }

        /// <summary>The MAC address of the first network adapter that has one.</summary>
        [XmlIgnore]
        public string MACAddress => NetworkAdapters?.Select(a => a.MACAddress).FirstOrDefault(m => !string.IsNullOrEmpty(m));

        [XmlIgnore]
        public string OSName => OperatingSystem?.Name;

        [XmlIgnore]
        public string SerialNumber => Bios?.SerialNumber;

        /// <summary>The memory the operating system sees, in kilobytes.</summary>
        [XmlIgnore]
        public ulong TotalPhysicalMemory => OperatingSystem?.TotalVisibleMemorySize ?? 0;

        /// <summary>
        /// Takes the results of the inventory commands of the batch; a part whose command was not run (or gave nothing)
        /// is left empty.
        /// </summary>
        public void Fill(InventoryBatchStatus status)
        {
            if (status == null)
            {
                return;
            }

            Bios = status.BiosStatus?.GetResult<RemoteBios>();
            CDRoms = status.CDRomStatus?.GetResult<RemoteCDRom[]>();
            Devices = status.DeviceStatus?.GetResult<RemoteDevice>();
            LocalAccounts = status.AccountStatus?.GetResult<RemoteAccount[]>();
            LogicalDrives = status.LogicalDiskStatus?.GetResult<RemoteLogicalDisk[]>();
            Memory = status.MemoryStatus?.GetResult<RemoteMemory[]>();
            Monitors = status.MonitorStatus?.GetResult<RemoteMonitor[]>();
            Motherboards = status.MotherboardStatus?.GetResult<RemoteMotherboard[]>();
            NetworkAdapters = status.NetworkStatus?.GetResult<RemoteNetworkAdapter[]>();
            OperatingSystem = status.OperatingSystemStatus?.GetResult<RemoteOperatingSystem>();
            Printers = status.PrinterStatus?.GetResult<RemotePrinter[]>();
            Processors = status.ProcessorStatus?.GetResult<RemoteProcessor[]>();
            Products = status.ProgramStatus?.GetResult<RemoteProgram[]>();
            QuickFixEngineerings = status.HotFixStatus?.GetResult<RemoteQuickFixEngineering[]>();
            Services = status.ServiceStatus?.GetResult<RemoteService[]>();
            Shares = status.ShareStatus?.GetResult<RemoteShare[]>();
            SoundDevice = status.SoundStatus?.GetResult<RemoteSound[]>();
            StartUps = status.StartUpStatus?.GetResult<RemoteStartUp[]>();
            System = status.ComputerStatus?.GetResult<RemoteComputerSystem>();
            TimeZone = status.TimeZoneStatus?.GetResult<RemoteTimeZone>();
            Videos = status.VideoStatus?.GetResult<RemoteVideo[]>();
        }
    }
}
