/*
 * Holds the parameters for creating a snapshot of the virtual machine with the given element name,
 * carrying a Hyper-V version and a requested state. Both enums are written to XML as numbers
 * through HyperVVersionAsInt32 and RequestedStateAsUInt16, while the serializer ignores the enum
 * properties themselves.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class HyperVSnapshotCreateParameters
    {
        public HyperVSnapshotCreateParameters()
        {
            HyperVVersion = HyperVVersion.Default;
            MachineElementName = string.Empty;
            // Suspended matches the DefaultValue on RequestedStateAsUInt16, so a request left at
            // Suspended writes no RequestedState element.
            RequestedState = HyperVRequestedState.Suspended;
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

        [DefaultValue("")]
        public string MachineElementName
        {
            get;
            set;
        }



        [XmlIgnore]
        public HyperVRequestedState RequestedState
        {
            get;
            set;
        }

        [XmlElement("RequestedState")]
        [DefaultValue((ushort)HyperVRequestedState.Suspended)]
        public ushort RequestedStateAsUInt16
        {
            get
            {
                return (ushort)RequestedState;
            }
            set
            {
                RequestedState = (HyperVRequestedState)value;
            }
        }
    }
}
