/*
 * A visibility flag for a tool identified by ID, with both values stored as XML attributes and
 * unknown elements kept.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [Serializable]
    public class OptionSessionTool
    {
        /// <summary>
        /// These match the DefaultValue attributes, so a new object and one read without attributes
        /// agree.
        /// </summary>
        public OptionSessionTool()
        {
            this.ID = string.Empty;
            Visible = true;
        }

        [XmlAttribute]
        [DefaultValue("")]
        public string ID { get; set; }

        [XmlAnyElement] public System.Xml.XmlElement[] UnknownProperties { get; set; }

        [DefaultValue(true)]
        [XmlAttribute]
        public bool Visible { get; set; }
    }
}
