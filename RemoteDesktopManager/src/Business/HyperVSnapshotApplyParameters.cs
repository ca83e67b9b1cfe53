/*
 * Holds the parameters for applying a snapshot, named by the Snapshot string, to the virtual
 * machine with the given element name. The Hyper-V version and requested state enums are excluded
 * from XML and carried by integer mirror properties. The requested state defaults to Suspended,
 * and the constructor and DefaultValue agree, so an unchanged state is not written.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class HyperVSnapshotApplyParameters
    {
        public HyperVSnapshotApplyParameters()
        {
            HyperVVersion = HyperVVersion.Default;
            MachineElementName = string.Empty;
            RequestedState = HyperVRequestedState.Suspended;
            Snapshot = string.Empty;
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

        /// <summary>
        /// Starts empty. An empty string equals its DefaultValue and is omitted from the XML.
        /// </summary>
        [DefaultValue("")]
        public string Snapshot
        {
            get;
            set;
        }
    }
}
