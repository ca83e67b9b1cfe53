namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// HyperVResourceType.
    /// </summary>
    public enum HyperVResourceType : ushort
    {
        /// <summary>
        /// Other.
        /// </summary>
        Other = 1,
        /// <summary>
        /// Computer System.
        /// </summary>
        ComputerSystem = 2,
        /// <summary>
        /// Processor.
        /// </summary>
        Processor = 3,
        /// <summary>
        /// Memory.
        /// </summary>
        Memory = 4,
        /// <summary>
        /// IDE Controller.
        /// </summary>
        IDEController = 5,
        /// <summary>
        /// Parallel SCSI HBA.
        /// </summary>
        ParallelSCSIHBA = 6,
        /// <summary>
        /// FC HBA.
        /// </summary>
        FCHBA = 7,
        /// <summary>
        /// iSCSI HBA.
        /// </summary>
        iSCSIHBA = 8,
        /// <summary>
        /// IB HCA.
        /// </summary>
        IBHCA = 9,
        /// <summary>
        /// Ethernet Adapter.
        /// </summary>
        EthernetAdapter = 10,
        /// <summary>
        /// Other Network Adapter.
        /// </summary>
        OtherNetworkAdapter = 11,
        /// <summary>
        /// IO Slot.
        /// </summary>
        IOSlot = 12,
        /// <summary>
        /// IO Device.
        /// </summary>
        IODevice = 13,
        /// <summary>
        /// Floppy Drive.
        /// </summary>
        FloppyDrive = 14,
        /// <summary>
        /// CD Drive.
        /// </summary>
        CDDrive = 15,
        /// <summary>
        /// DVD Drive.
        /// </summary>
        DVDdrive = 16,
        /// <summary>
        /// Serial port.
        /// </summary>
        Serialport = 17,
        /// <summary>
        /// Parallel port.
        /// </summary>
        Parallelport = 18,
        /// <summary>
        /// USB Controller.
        /// </summary>
        USBController = 19,
        /// <summary>
        /// Graphics Controller.
        /// </summary>
        GraphicsController = 20,
        /// <summary>
        /// Storage Extent.
        /// </summary>
        StorageExtent = 21,
        /// <summary>
        /// Disk.
        /// </summary>
        Disk = 22,
        /// <summary>
        /// Tape.
        /// </summary>
        Tape = 23,
        /// <summary>
        /// Other Storage Device.
        /// </summary>
        OtherStorageDevice = 24,
        /// <summary>
        /// Firewire Controller.
        /// </summary>
        FirewireController = 25,
        /// <summary>
        /// Partitionable Unit.
        /// </summary>
        PartitionableUnit = 26,
        /// <summary>
        /// Base Partitionable Unit.
        /// </summary>
        BasePartitionableUnit = 27,
        /// <summary>
        /// Power Supply.
        /// </summary>
        PowerSupply = 28,
        /// <summary>
        /// Cooling Device.
        /// </summary>
        CoolingDevice = 29,
        /// <summary>
        /// Diskette Controller.
        /// </summary>
        DisketteController = 1,
    }
}
