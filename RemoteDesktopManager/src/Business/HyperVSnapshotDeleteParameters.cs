/*
 * XML-serializable request to delete a Hyper-V snapshot, naming the machine, the snapshot and the
 * state to request. Both enum properties are hidden from XmlSerializer and written through numeric
 * shadow properties, so the XML holds plain numbers.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	[XmlSerializerAssembly("Core.XmlSerializers")]
	public class HyperVSnapshotDeleteParameters
	{
		public HyperVSnapshotDeleteParameters()
		{
			this.HyperVVersion = HyperVVersion.Default;
			this.MachineElementName = string.Empty;
			this.RequestedState = HyperVRequestedState.Suspended;
			this.Snapshot = string.Empty;
		}

		[XmlIgnore]
		public HyperVVersion HyperVVersion { get; set; }

		/// <summary>
		/// Because of DefaultValue(0), XmlSerializer omits this element whenever the version
		/// converts to 0.
		/// </summary>
		[XmlElement("HyperVVersion"), DefaultValue(0)]
		public int HyperVVersionAsInt32
		{
			get => (int) this.HyperVVersion;
			set => this.HyperVVersion = (HyperVVersion) value;
		}

		[DefaultValue("")]
		public string MachineElementName { get; set; }

		[XmlIgnore]
		public HyperVRequestedState RequestedState { get; set; }

		/// <summary>
		/// XmlSerializer skips the element when the value equals 32769. Reading back casts without
		/// range checks, so a number outside the enum's named members still round-trips.
		/// </summary>
		[XmlElement("RequestedState"), DefaultValue(32769)]
		public ushort RequestedStateAsUInt16
		{
			get => (ushort) RequestedState;
			set => RequestedState = (HyperVRequestedState) value;
		}

		[DefaultValue("")]
		public string Snapshot { get; set; }
	}
}
