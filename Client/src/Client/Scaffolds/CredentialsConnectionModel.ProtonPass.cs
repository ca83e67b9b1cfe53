namespace Client.Scaffolds
{
	// The Proton Pass credential editor's fields (ProtonPassCredentialSettingsViewController), over the entry's own.
	public partial class CredentialsConnectionModel
	{
		[Foundation.Export("protonPassAccountId")]
		public string ProtonPassAccountId
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.ProtonPassAccountId ?? string.Empty;
			set
			{
				if (_credentialsConnection.ProtonPassAccountId != value)
				{
					WillChangeValue("protonPassAccountId");
					_credentialsConnection.ProtonPassAccountId = value;
					DidChangeValue("protonPassAccountId");
					OnPropertyChanged("ProtonPassAccountId");
				}
			}
		}

		[Foundation.Export("protonPassAccountName")]
		public string ProtonPassAccountName
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.ProtonPassAccountName ?? string.Empty;
			set
			{
				if (_credentialsConnection.ProtonPassAccountName != value)
				{
					WillChangeValue("protonPassAccountName");
					_credentialsConnection.ProtonPassAccountName = value;
					DidChangeValue("protonPassAccountName");
					OnPropertyChanged("ProtonPassAccountName");
				}
			}
		}

		[Foundation.Export("protonPassUseMyAccountSettings")]
		public bool ProtonPassUseMyAccountSettings
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.ProtonPassUseMyAccountSettings;
			set
			{
				if (_credentialsConnection.ProtonPassUseMyAccountSettings != value)
				{
					WillChangeValue("protonPassUseMyAccountSettings");
					_credentialsConnection.ProtonPassUseMyAccountSettings = value;
					DidChangeValue("protonPassUseMyAccountSettings");
					OnPropertyChanged("ProtonPassUseMyAccountSettings");
				}
			}
		}

		[Foundation.Export("protonPassAlwaysAskPassword")]
		public bool ProtonPassAlwaysAskPassword
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.ProtonPassAlwaysAskPassword;
			set
			{
				if (_credentialsConnection.ProtonPassAlwaysAskPassword != value)
				{
					WillChangeValue("protonPassAlwaysAskPassword");
					_credentialsConnection.ProtonPassAlwaysAskPassword = value;
					DidChangeValue("protonPassAlwaysAskPassword");
					OnPropertyChanged("ProtonPassAlwaysAskPassword");
				}
			}
		}

		[Foundation.Export("protonPassUsername")]
		public string ProtonPassUsername
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.ProtonPassUsername ?? string.Empty;
			set
			{
				if (_credentialsConnection.ProtonPassUsername != value)
				{
					WillChangeValue("protonPassUsername");
					_credentialsConnection.ProtonPassUsername = value;
					DidChangeValue("protonPassUsername");
					OnPropertyChanged("ProtonPassUsername");
				}
			}
		}

		[Foundation.Export("protonPassPassword")]
		public string ProtonPassPassword
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.ProtonPassPassword ?? string.Empty;
			set
			{
				if (_credentialsConnection.ProtonPassPassword != value)
				{
					WillChangeValue("protonPassPassword");
					_credentialsConnection.ProtonPassPassword = value;
					DidChangeValue("protonPassPassword");
					OnPropertyChanged("ProtonPassPassword");
				}
			}
		}

		[Foundation.Export("protonPassExtraPassword")]
		public string ProtonPassExtraPassword
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.ProtonPassExtraPassword ?? string.Empty;
			set
			{
				if (_credentialsConnection.ProtonPassExtraPassword != value)
				{
					WillChangeValue("protonPassExtraPassword");
					_credentialsConnection.ProtonPassExtraPassword = value;
					DidChangeValue("protonPassExtraPassword");
					OnPropertyChanged("ProtonPassExtraPassword");
				}
			}
		}
	}
}
