/*
 * Serializable holder for one attachment's bytes in Data, keyed by AttachmentID and tied to the
 * entry named by ConnectionID.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
	[Serializable(), SmartLocalize]
	public class AttachmentDocument
    {
		public AttachmentDocument()
        {
        }

        public string AttachmentID { get; set; }
        public string ConnectionID { get; set; }
        public byte[] Data { get; set; }

    }
}
