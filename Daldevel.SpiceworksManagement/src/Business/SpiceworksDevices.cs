using System;
using System.Xml.Serialization;

namespace Daldevel.SpiceworksManagement.Business
{
	/// <summary>
	/// The device list of the Spiceworks API: a "records" element holding one "record" per device.
	/// </summary>
	[XmlRoot(ElementName = "records")]
	public class SpiceworksDevices
	{
		private SpiceworksDevice[] _deviceList = Array.Empty<SpiceworksDevice>();

		/// <summary>
		/// Empty, not null, when the list holds no device: the serializer sets null then.
		/// </summary>
		[XmlElement("record")]
		public SpiceworksDevice[] SpiceworksDeviceList
		{
			get { return _deviceList; }
			set { _deviceList = value ?? Array.Empty<SpiceworksDevice>(); }
		}
	}
}
