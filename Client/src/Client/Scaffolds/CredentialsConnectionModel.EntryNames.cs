namespace Client.Scaffolds
{
	public partial class CredentialsConnectionModel
	{
		[Foundation.Export("daldevelHubPersonalEntryName")]
		public string DaldevelHubPersonalEntryName
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.DaldevelHubPersonalEntryName ?? string.Empty;
			set
			{
				if (_credentialsConnection.DaldevelHubPersonalEntryName != value)
				{
					WillChangeValue("daldevelHubPersonalEntryName");
					_credentialsConnection.DaldevelHubPersonalEntryName = value;
					DidChangeValue("daldevelHubPersonalEntryName");
					OnPropertyChanged("DaldevelHubPersonalEntryName");
				}
			}
		}

		[Foundation.Export("beyondTrustPasswordSafeEntryName")]
		public string BeyondTrustPasswordSafeEntryName
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.BeyondTrustPasswordSafeEntryName ?? string.Empty;
			set
			{
				if (_credentialsConnection.BeyondTrustPasswordSafeEntryName != value)
				{
					WillChangeValue("beyondTrustPasswordSafeEntryName");
					_credentialsConnection.BeyondTrustPasswordSafeEntryName = value;
					DidChangeValue("beyondTrustPasswordSafeEntryName");
					OnPropertyChanged("BeyondTrustPasswordSafeEntryName");
				}
			}
		}
	}
}
