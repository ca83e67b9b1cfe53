using System;
using System.ComponentModel;
using System.Linq;
using Foundation;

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

		[Foundation.Export("vehicleBrand")]
		public string VehicleBrand
		{
			get => baseObject == null ? null : baseObject.VehicleBrand ?? string.Empty;
			set
			{
				if (baseObject.VehicleBrand != value)
				{
					WillChangeValue("vehicleBrand");
					baseObject.VehicleBrand = value;
					DidChangeValue("vehicleBrand");
					OnPropertyChanged("VehicleBrand");
				}
			}
		}

		[Foundation.Export("vehicleModel")]
		public string VehicleModel
		{
			get => baseObject == null ? null : baseObject.VehicleModel ?? string.Empty;
			set
			{
				if (baseObject.VehicleModel != value)
				{
					WillChangeValue("vehicleModel");
					baseObject.VehicleModel = value;
					DidChangeValue("vehicleModel");
					OnPropertyChanged("VehicleModel");
				}
			}
		}

		[Foundation.Export("vehicleColor")]
		public string VehicleColor
		{
			get => baseObject == null ? null : baseObject.VehicleColor ?? string.Empty;
			set
			{
				if (baseObject.VehicleColor != value)
				{
					WillChangeValue("vehicleColor");
					baseObject.VehicleColor = value;
					DidChangeValue("vehicleColor");
					OnPropertyChanged("VehicleColor");
				}
			}
		}

		private Foundation.NSArray _availableVehicleTypes;

		[Foundation.Export("availableVehicleTypes")]
		public Foundation.NSArray AvailableVehicleTypes => _availableVehicleTypes ??= UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.VehicleType>();

		/// <summary>The choice of AvailableVehicleTypes that holds the stored VehicleType; a null or unknown choice stores None.</summary>
		[Foundation.Export("vehicleType")]
		public EnumValueModel VehicleType
		{
			get => AvailableVehicleTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)baseObject.VehicleType);
			set
			{
				WillChangeValue("vehicleType");
				baseObject.VehicleType = value == null || !System.Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.VehicleType), value.Value) ? Daldevel.RemoteDesktopManager.VehicleType.None : (Daldevel.RemoteDesktopManager.VehicleType)value.Value;
				DidChangeValue("vehicleType");
				OnPropertyChanged("VehicleType");
			}
		}

		[Foundation.Export("vehicleLicensePlateNumber")]
		public string VehicleLicensePlateNumber
		{
			get => baseObject == null ? null : baseObject.VehicleLicensePlateNumber ?? string.Empty;
			set
			{
				if (baseObject.VehicleLicensePlateNumber != value)
				{
					WillChangeValue("vehicleLicensePlateNumber");
					baseObject.VehicleLicensePlateNumber = value;
					DidChangeValue("vehicleLicensePlateNumber");
					OnPropertyChanged("VehicleLicensePlateNumber");
				}
			}
		}

		[Foundation.Export("vehicleVINNumber")]
		public string VehicleVINNumber
		{
			get => baseObject == null ? null : baseObject.VehicleVINNumber ?? string.Empty;
			set
			{
				if (baseObject.VehicleVINNumber != value)
				{
					WillChangeValue("vehicleVINNumber");
					baseObject.VehicleVINNumber = value;
					DidChangeValue("vehicleVINNumber");
					OnPropertyChanged("VehicleVINNumber");
				}
			}
		}

		[Foundation.Export("vehicleInsuranceNumber")]
		public string VehicleInsuranceNumber
		{
			get => baseObject == null ? null : baseObject.VehicleInsuranceNumber ?? string.Empty;
			set
			{
				if (baseObject.VehicleInsuranceNumber != value)
				{
					WillChangeValue("vehicleInsuranceNumber");
					baseObject.VehicleInsuranceNumber = value;
					DidChangeValue("vehicleInsuranceNumber");
					OnPropertyChanged("VehicleInsuranceNumber");
				}
			}
		}

		[Foundation.Export("vehiclePurchaseDate")]
		public Foundation.NSDate VehiclePurchaseDate
		{
			get => baseObject?.VehiclePurchaseDate?.ToNSDate();
			set
			{
				var date = value?.ToDateTime();
				if (baseObject.VehiclePurchaseDate != date)
				{
					WillChangeValue("vehiclePurchaseDate");
					baseObject.VehiclePurchaseDate = date;
					DidChangeValue("vehiclePurchaseDate");
					OnPropertyChanged("VehiclePurchaseDate");
				}
			}
		}
	}
}
