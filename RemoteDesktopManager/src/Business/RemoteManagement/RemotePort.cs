/*
 * Describes one network port by number, protocol and status text for XML storage. Each property is
 * tagged with an Inventory name, and unrecognized XML elements are kept in UnknownProperties.
 */
using Daldevel.ModelGenerator.Attributes;
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.RemoteManagement
{
    [Serializable]
    [AngularModelGenerator(Excludes = new[] { 3, 2 })]
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    public class RemotePort
    {
        [DefaultValue(0)]
        [Inventory(Name = "Number")]
        public int Number { get; set; }

        [DefaultValue("")]
        [Inventory(Name = "Protocol")]
        public string Protocol { get; set; }

        [DefaultValue("")]
        [Inventory(Name = "Status")]
        public string Status { get; set; }

        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }
    }
}
