/*
 * Holds the parameters for listing target computers, which is only a Hyper-V version. The enum
 * itself is kept out of XML and is written through HyperVVersionAsInt32 as its underlying integer.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class HyperVGetTargetComputersParameters
    {
        public HyperVGetTargetComputersParameters()
        {
            HyperVVersion = HyperVVersion.Default;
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
                // The cast keeps whatever integer arrives, including a value with no named
                // HyperVVersion member.
                HyperVVersion = (HyperVVersion)value;
            }
        }
    }
}
