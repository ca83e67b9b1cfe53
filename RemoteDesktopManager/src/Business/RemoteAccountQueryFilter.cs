/*
 * Holds the account query options sent with an inventory command, currently a list of SIDType
 * codes plus any unrecognised XML elements.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    public class RemoteAccountQueryFilter
    {
        /// <summary>
        /// A null SIDTypes array equals its DefaultValue, so the element is omitted from serialized
        /// output.
        /// </summary>
        public RemoteAccountQueryFilter()
        {
            this.SIDTypes = null;
        }

        [DefaultValue(null)]
        public UInt16[] SIDTypes { get; set; }

        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }
    }
}
