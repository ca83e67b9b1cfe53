/*
 * Reports resource use for one virtual machine: assigned memory and memory demand in megabytes,
 * CPU and virtual CPU percentages, plus the machine's element name and name. The measurements are
 * nullable floats that start as null and stay unset until a value is assigned.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class HyperVGetVMResourcesUsageResult
    {
        public HyperVGetVMResourcesUsageResult()
        {
            AssignedMemoryMB = null;
            CPUUsagePct = null;
            MachineElementName = string.Empty;
            MachineName = string.Empty;
            MemoryDemandMB = null;
            VCPUUsagePct = null;
        }

        [DefaultValue(null)]
        public float? AssignedMemoryMB
        {
            get;
            set;
        }

        [DefaultValue(null)]
        public float? CPUUsagePct
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string MachineElementName
        {
            get;
            set;
        }

        /// <summary>
        /// Marked XmlIgnore, so the name is not transported; after deserialization it keeps the
        /// empty string from the constructor.
        /// </summary>
        [XmlIgnore]
        public string MachineName
        {
            get;
            set;
        }

        [DefaultValue(null)]
        public float? MemoryDemandMB
        {
            get;
            set;
        }

        [DefaultValue(null)]
        public float? VCPUUsagePct
        {
            get;
            set;
        }
    }
}
