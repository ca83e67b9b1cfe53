/*
 * Holds the parameters for sampling CPU and memory use of Hyper-V virtual machines: which machines
 * to query, the Hyper-V version, and whether CPU and memory are each monitored. The nested Machine
 * type pairs an element name with a name for each entry in EnabledVirtualMachines. The version
 * enum travels as an integer through HyperVVersionAsInt32.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class HyperVGetVMResourcesUsageParameters
    {
        public HyperVGetVMResourcesUsageParameters()
        {
            EnabledVirtualMachines = null;
            HyperVVersion = HyperVVersion.Default;
            MonitorCPU = true;
            MonitorMemory = true;
        }

        /// <summary>
        /// Null by default, and a null array is left out of the XML.
        /// </summary>
        [DefaultValue(null)]
        public Machine[] EnabledVirtualMachines
        {
            get;
            set;
        }

        [XmlIgnore]
        public HyperVVersion HyperVVersion
        {
            get;
            set;
        }

        [XmlElement("HyperVVersion")]
        [DefaultValue(0)]
        public int HyperVVersionAsInt32
        {
            get
            {
                return (int)HyperVVersion;
            }
            set
            {
                HyperVVersion = (HyperVVersion)value;
            }
        }

        /// <summary>
        /// Both flags start true and match their DefaultValue, so only a false flag appears in the
        /// XML.
        /// </summary>
        [DefaultValue(true)]
        public bool MonitorCPU
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool MonitorMemory
        {
            get;
            set;
        }

        [Serializable]
        [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
        public class Machine
        {
            public Machine()
            {
                ElementName = string.Empty;
                Name = string.Empty;
            }

            /// <summary>
            /// Stores the arguments as given, with no check for null or empty strings.
            /// </summary>
            public Machine(string elementName, string name)
            {
                ElementName = elementName;
                Name = name;
            }

            [DefaultValue("")]
            public string ElementName
            {
                get;
                set;
            }

            [DefaultValue("")]
            public string Name
            {
                get;
                set;
            }
        }
    }
}
