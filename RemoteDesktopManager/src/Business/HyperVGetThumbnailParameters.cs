/*
 * Holds the parameters for requesting a virtual machine thumbnail: the machine's element name, the
 * Hyper-V version, and the image size, which defaults to 320 by 240. The version enum is written
 * to XML as an integer through HyperVVersionAsInt32. Each member's DefaultValue matches its
 * constructor value, so untouched members are omitted.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class HyperVGetThumbnailParameters
    {
        /// <summary>
        /// These constants feed both the constructor and the DefaultValue attributes. Changing one
        /// changes both the starting size and which sizes are left out of the XML.
        /// </summary>
        private const int DefaultHeight = 240;
        private const int DefaultWidth = 320;

        public HyperVGetThumbnailParameters()
        {
            Height = DefaultHeight;
            HyperVVersion = HyperVVersion.Default;
            MachineElementName = string.Empty;
            Width = DefaultWidth;
        }

        [DefaultValue(HyperVGetThumbnailParameters.DefaultHeight)]
        public int Height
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

        [DefaultValue("")]
        public string MachineElementName
        {
            get;
            set;
        }

        [DefaultValue(HyperVGetThumbnailParameters.DefaultWidth)]
        public int Width
        {
            get;
            set;
        }
    }
}
