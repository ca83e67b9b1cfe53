/*
 * XML-serializable request naming the Hyper-V machine whose snapshot names are wanted. The version
 * enum is written only through its int shadow property, and that element is left out when the
 * value is 0.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	[XmlSerializerAssembly("Core.XmlSerializers")]
	public class HyperVSnapshotGetNamesParameters
	{
		public HyperVSnapshotGetNamesParameters()
		{
			this.HyperVVersion = HyperVVersion.Default;
			this.MachineElementName = string.Empty;
		}

		[XmlIgnore]
		public HyperVVersion HyperVVersion { get; set; }

		[XmlElement("HyperVVersion"), DefaultValue(0)]
		public int HyperVVersionAsInt32
		{
			get => (int) this.HyperVVersion;
			set => this.HyperVVersion = (HyperVVersion) value;
		}

		[DefaultValue("")]
		public string MachineElementName { get; set; }
	}
}
