/*
 * Serializable criteria for picking attachments by the ConnectionID they belong to and a
 * PrivateSubType value; both start null.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
	[Serializable(), SmartLocalize]
	public class AttachmentFilter
    {
        public AttachmentFilter()
	    {
            
	    }     

        public string ConnectionID { get; set; }
        public string PrivateSubType {get; set;}
    }
}
