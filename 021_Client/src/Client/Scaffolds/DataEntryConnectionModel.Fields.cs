using System;
using System.ComponentModel;

namespace Client.Scaffolds
{
	public partial class DataEntryConnectionModel
	{
		public DataEntryConnectionModel(IntPtr handle) : base(handle) { baseObject = new Daldevel.RemoteDesktopManager.Business.DataEntryConnection(); }

		public DataEntryConnectionModel(Daldevel.RemoteDesktopManager.Business.DataEntryConnection dataEntryConnection) { baseObject = dataEntryConnection; }

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		// The pieces of this class name the wrapped entry (baseObject) under these names too.
		public Daldevel.RemoteDesktopManager.Business.DataEntryConnection DataEntryConnection => baseObject;

		private Daldevel.RemoteDesktopManager.Business.DataEntryConnection _connection => baseObject;

		private Daldevel.RemoteDesktopManager.Business.DataEntryConnection c7fefcbe7046d61dcd505bb725d953fbd => baseObject;

		[Foundation.Export("vehicleYear")]
		public int VehicleYear
		{
			get => baseObject == null ? 0 : baseObject.VehicleYear;
			set
			{
				if (baseObject.VehicleYear != value)
				{
					WillChangeValue("vehicleYear");
					baseObject.VehicleYear = value;
					DidChangeValue("vehicleYear");
					OnPropertyChanged("VehicleYear");
				}
			}
		}

		[Foundation.Export("vehicleOwnerCustom")]
		public string VehicleOwnerCustom
		{
			get => baseObject == null ? null : baseObject.VehicleOwnerCustom ?? string.Empty;
			set
			{
				if (baseObject.VehicleOwnerCustom != value)
				{
					WillChangeValue("vehicleOwnerCustom");
					baseObject.VehicleOwnerCustom = value;
					DidChangeValue("vehicleOwnerCustom");
					OnPropertyChanged("VehicleOwnerCustom");
				}
			}
		}

		[Foundation.Export("vehicleOwnerLinkID")]
		public string VehicleOwnerLinkID
		{
			get => baseObject == null ? null : baseObject.VehicleOwnerLinkID ?? string.Empty;
			set
			{
				if (baseObject.VehicleOwnerLinkID != value)
				{
					WillChangeValue("vehicleOwnerLinkID");
					baseObject.VehicleOwnerLinkID = value;
					DidChangeValue("vehicleOwnerLinkID");
					OnPropertyChanged("VehicleOwnerLinkID");
				}
			}
		}

		[Foundation.Export("credentialConnectionID")]
		public string CredentialConnectionID
		{
			get => baseObject == null ? null : baseObject.CredentialConnectionID ?? string.Empty;
			set
			{
				if (baseObject.CredentialConnectionID != value)
				{
					WillChangeValue("credentialConnectionID");
					baseObject.CredentialConnectionID = value;
					DidChangeValue("credentialConnectionID");
					OnPropertyChanged("CredentialConnectionID");
				}
			}
		}

		[Foundation.Export("credentialConnectionGroup")]
		public string CredentialConnectionGroup
		{
			get => baseObject == null ? null : baseObject.CredentialConnectionGroup ?? string.Empty;
			set
			{
				if (baseObject.CredentialConnectionGroup != value)
				{
					WillChangeValue("credentialConnectionGroup");
					baseObject.CredentialConnectionGroup = value;
					DidChangeValue("credentialConnectionGroup");
					OnPropertyChanged("CredentialConnectionGroup");
				}
			}
		}

		[Foundation.Export("credentialDynamicDescription")]
		public string CredentialDynamicDescription
		{
			get => baseObject == null ? null : baseObject.CredentialDynamicDescription ?? string.Empty;
			set
			{
				if (baseObject.CredentialDynamicDescription != value)
				{
					WillChangeValue("credentialDynamicDescription");
					baseObject.CredentialDynamicDescription = value;
					DidChangeValue("credentialDynamicDescription");
					OnPropertyChanged("CredentialDynamicDescription");
				}
			}
		}
	}
}
