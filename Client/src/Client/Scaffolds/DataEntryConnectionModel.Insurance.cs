using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	// The insurance number editor's fields (InsuranceNumberDataEntryViewController), over the entry's own.
	public partial class DataEntryConnectionModel
	{
		[Foundation.Export("insuranceCompanyOwner")]
		public string InsuranceCompanyOwner
		{
			get => baseObject == null ? null : baseObject.InsuranceCompanyOwner ?? string.Empty;
			set
			{
				if (baseObject.InsuranceCompanyOwner != value)
				{
					WillChangeValue("insuranceCompanyOwner");
					baseObject.InsuranceCompanyOwner = value;
					DidChangeValue("insuranceCompanyOwner");
					OnPropertyChanged("InsuranceCompanyOwner");
				}
			}
		}

		[Foundation.Export("insuranceCompanyOwnerLinkID")]
		public string InsuranceCompanyOwnerLinkID
		{
			get => baseObject == null ? null : baseObject.InsuranceCompanyOwnerLinkID ?? string.Empty;
			set
			{
				if (baseObject.InsuranceCompanyOwnerLinkID != value)
				{
					WillChangeValue("insuranceCompanyOwnerLinkID");
					baseObject.InsuranceCompanyOwnerLinkID = value;
					DidChangeValue("insuranceCompanyOwnerLinkID");
					OnPropertyChanged("InsuranceCompanyOwnerLinkID");
				}
			}
		}

		[Foundation.Export("insuranceAgentNameOwner")]
		public string InsuranceAgentNameOwner
		{
			get => baseObject == null ? null : baseObject.InsuranceAgentNameOwner ?? string.Empty;
			set
			{
				if (baseObject.InsuranceAgentNameOwner != value)
				{
					WillChangeValue("insuranceAgentNameOwner");
					baseObject.InsuranceAgentNameOwner = value;
					DidChangeValue("insuranceAgentNameOwner");
					OnPropertyChanged("InsuranceAgentNameOwner");
				}
			}
		}

		[Foundation.Export("insuranceAgentNameOwnerLinkID")]
		public string InsuranceAgentNameOwnerLinkID
		{
			get => baseObject == null ? null : baseObject.InsuranceAgentNameOwnerLinkID ?? string.Empty;
			set
			{
				if (baseObject.InsuranceAgentNameOwnerLinkID != value)
				{
					WillChangeValue("insuranceAgentNameOwnerLinkID");
					baseObject.InsuranceAgentNameOwnerLinkID = value;
					DidChangeValue("insuranceAgentNameOwnerLinkID");
					OnPropertyChanged("InsuranceAgentNameOwnerLinkID");
				}
			}
		}

		private Foundation.NSArray _availableInsuranceType;

		[Foundation.Export("availableInsuranceType")]
		public Foundation.NSArray AvailableInsuranceType => _availableInsuranceType ??= UIHelper.GetEnumValues<DataEntryInsuranceType>();

		/// <summary>The choice of AvailableInsuranceType that holds the stored InsuranceType; a null or unknown choice stores None.</summary>
		[Foundation.Export("selectedInsuranceType")]
		public EnumValueModel SelectedInsuranceType
		{
			get => AvailableInsuranceType.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int)baseObject.InsuranceType);
			set
			{
				WillChangeValue("selectedInsuranceType");
				baseObject.InsuranceType = value == null || !System.Enum.IsDefined(typeof(DataEntryInsuranceType), value.Value) ? DataEntryInsuranceType.None : (DataEntryInsuranceType)value.Value;
				DidChangeValue("selectedInsuranceType");
				OnPropertyChanged("SelectedInsuranceType");
			}
		}

		[Foundation.Export("insuranceNumberValue")]
		public string InsuranceNumberValue
		{
			get => baseObject == null ? null : baseObject.InsuranceNumberValue ?? string.Empty;
			set
			{
				if (baseObject.InsuranceNumberValue != value)
				{
					WillChangeValue("insuranceNumberValue");
					baseObject.InsuranceNumberValue = value;
					DidChangeValue("insuranceNumberValue");
					OnPropertyChanged("InsuranceNumberValue");
				}
			}
		}

		[Foundation.Export("insurancePolicyHolderName")]
		public string InsurancePolicyHolderName
		{
			get => baseObject == null ? null : baseObject.InsurancePolicyHolderName ?? string.Empty;
			set
			{
				if (baseObject.InsurancePolicyHolderName != value)
				{
					WillChangeValue("insurancePolicyHolderName");
					baseObject.InsurancePolicyHolderName = value;
					DidChangeValue("insurancePolicyHolderName");
					OnPropertyChanged("InsurancePolicyHolderName");
				}
			}
		}

		[Foundation.Export("insuranceNameValue")]
		public string InsuranceNameValue
		{
			get => baseObject == null ? null : baseObject.InsuranceNameValue ?? string.Empty;
			set
			{
				if (baseObject.InsuranceNameValue != value)
				{
					WillChangeValue("insuranceNameValue");
					baseObject.InsuranceNameValue = value;
					DidChangeValue("insuranceNameValue");
					OnPropertyChanged("InsuranceNameValue");
				}
			}
		}

		[Foundation.Export("insuranceDeliveryDate")]
		public Foundation.NSDate InsuranceDeliveryDate
		{
			get => baseObject?.InsuranceDeliveryDate?.ToNSDate();
			set
			{
				var date = value?.ToDateTime();
				if (baseObject.InsuranceDeliveryDate != date)
				{
					WillChangeValue("insuranceDeliveryDate");
					baseObject.InsuranceDeliveryDate = date;
					DidChangeValue("insuranceDeliveryDate");
					OnPropertyChanged("InsuranceDeliveryDate");
				}
			}
		}

		[Foundation.Export("insuranceEndDate")]
		public Foundation.NSDate InsuranceEndDate
		{
			get => baseObject?.InsuranceEndDate?.ToNSDate();
			set
			{
				var date = value?.ToDateTime();
				if (baseObject.InsuranceEndDate != date)
				{
					WillChangeValue("insuranceEndDate");
					baseObject.InsuranceEndDate = date;
					DidChangeValue("insuranceEndDate");
					OnPropertyChanged("InsuranceEndDate");
				}
			}
		}

		[Foundation.Export("insuranceCoverageAmount")]
		public string InsuranceCoverageAmount
		{
			get => baseObject == null ? null : baseObject.InsuranceCoverageAmount ?? string.Empty;
			set
			{
				if (baseObject.InsuranceCoverageAmount != value)
				{
					WillChangeValue("insuranceCoverageAmount");
					baseObject.InsuranceCoverageAmount = value;
					DidChangeValue("insuranceCoverageAmount");
					OnPropertyChanged("InsuranceCoverageAmount");
				}
			}
		}
	}
}
