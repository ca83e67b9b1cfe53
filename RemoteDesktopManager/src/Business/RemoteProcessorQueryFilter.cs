/*
 * Processor query filter that defines no conditions of its own; it only keeps unrecognized XML
 * elements in UnknownProperties.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    public class RemoteProcessorQueryFilter
    {
        #region Properties
        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }        
        #endregion
    }
}
