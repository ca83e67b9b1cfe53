/*
 * An e-mail attachment: a file name and its raw bytes, serializable to XML.
 */
using System;
using System.Xml.Serialization;
namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOEmailAttachment
    {
        public RDMOEmailAttachment()
        {

        }

        public byte[] Bytes { get; set; }

        public string Name { get; set; }
    }
}
