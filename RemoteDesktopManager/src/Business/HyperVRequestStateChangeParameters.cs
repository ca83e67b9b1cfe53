/*
 * Asks for a virtual machine, identified by element name, to change state. Both enums are kept out
 * of XML and written through integer mirrors: HyperVVersionAsInt32, and RequestedStateAsUInt16,
 * which uses the enum's value as an unsigned 16-bit number.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class HyperVRequestStateChangeParameters
    {
        public HyperVRequestStateChangeParameters()
        {
            HyperVVersion = HyperVVersion.Default;
            MachineElementName = string.Empty;
            // Disabled is the starting state here, and the DefaultValue on RequestedStateAsUInt16
            // uses the same member, so an unchanged request omits the RequestedState element.
            RequestedState = HyperVRequestedState.Disabled;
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
        [DefaultValue((ushort)HyperVRequestedState.Disabled)]
        public ushort RequestedStateAsUInt16
        {
            get
            {
                return (ushort)RequestedState;
            }
            set
            {
                // The cast stores any 16-bit number read from XML as it is.
                RequestedState = (HyperVRequestedState)value;
            }
        }
    }
}
