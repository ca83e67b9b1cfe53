using System;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Attributes;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Interfaces;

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
