/*
 * XML-serializable filter carrying a list of names. Names stays null until assigned, because the
 * constructor sets nothing.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	[XmlSerializerAssembly("Core.XmlSerializers")]
	public class RemoteServiceQueryFilter
	{
		public RemoteServiceQueryFilter()
		{
		}

		public string[] Names { get; set; }
	}
}
