/*
 * Extends DataQueryArguments with the Private and UseSensitiveMode flags for attachment queries;
 * both start false because the constructor sets nothing.
 */
using System;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
	[Serializable(), SmartLocalize]
	public class AttachmentQueryArguments : DataQueryArguments
    {
        public AttachmentQueryArguments()
        {
        }

        public bool Private { get; set; }
        public bool UseSensitiveMode { get; set; }
    }
}
