namespace Client.Scaffolds
{
	// The insurance number editor's contact fields (InsuranceNumberDataEntryViewController), over the entry's own.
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
	}
}
