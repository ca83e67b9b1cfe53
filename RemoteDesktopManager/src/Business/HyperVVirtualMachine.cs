using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A virtual machine of a Hyper-V host, with the properties Hyper-V's WMI provider reports for it and the
    /// address it was resolved to. The ...AsInt32 properties are the states as numbers.
    /// </summary>
    [Serializable]
    public class HyperVVirtualMachine
    {
        public string Name { get; set; }
        public string ElementName { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string CreationClassName { get; set; }
        public string NameFormat { get; set; }
        public string PrimaryOwnerName { get; set; }
        public string PrimaryOwnerContact { get; set; }
        public string Roles { get; set; }
        public string Status { get; set; }
        public string StatusDescriptions { get; set; }
        public string IdentifyingDescriptions { get; set; }
        public string OtherIdentifyingInfo { get; set; }
        public string OtherDedicatedDescriptions { get; set; }
        public string OtherEnabledState { get; set; }
        public string ResolvedIp { get; set; }
        public bool IsVirtual { get; set; }

        public string AssignedMemory { get; set; }
        public string MemoryDemand { get; set; }
        public string CPUUsage { get; set; }
        public string VCPUUsage { get; set; }

        public ushort Dedicated { get; set; }
        public ushort EnabledDefault { get; set; }
        public ushort PowerManagementCapabilities { get; set; }
        public ushort ResetCapability { get; set; }
        public uint ProcessID { get; set; }
        public ulong OnTimeInMilliseconds { get; set; }

        public DateTime InstallDate { get; set; }
        public DateTime TimeOfLastStateChange { get; set; }
        public DateTime TimeOfLastConfigurationChange { get; set; }

        public HyperVEnabledState EnabledState { get; set; }
        public HyperVHealthState HealthState { get; set; }

        public int EnabledStateAsInt32 { get => (int)EnabledState; set => EnabledState = (HyperVEnabledState)value; }
        public int HealthStateAsInt32 { get => (int)HealthState; set => HealthState = (HyperVHealthState)value; }
        public int RequestedStateAsInt32 { get; set; }

        /// <summary>
        /// How long the machine has been on (days, hours, minutes, seconds).
        /// </summary>
        public string Uptime => TimeSpan.FromMilliseconds(OnTimeInMilliseconds).ToString(@"d\.hh\:mm\:ss");
    }
}
