/*
 * XML-serializable request to rename a Hyper-V snapshot. It carries the machine, the current
 * snapshot, the new name and a requested state. Both enums are stored as numbers through shadow
 * properties whose DefaultValue lets XmlSerializer drop them when they match.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	[XmlSerializerAssembly("Core.XmlSerializers")]
	public class HyperVSnapshotRenameParameters
	{
		public HyperVSnapshotRenameParameters()
		{
			this.HyperVVersion = HyperVVersion.Default;
			this.MachineElementName = string.Empty;
			this.NewSnapshotName = string.Empty;
			this.RequestedState = HyperVRequestedState.Suspended;
			this.Snapshot = string.Empty;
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

		[DefaultValue("")]
		public string NewSnapshotName { get; set; }

		[XmlIgnore]
		public HyperVRequestedState RequestedState { get; set; }

		/// <summary>
		/// Casting the ushort back to the enum does not validate it, so unknown numbers are kept
		/// as-is rather than rejected.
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
