using Foundation;

namespace Client.Scaffolds
{
	public partial class CredentialsConnectionModel
	{
		// The choice lists the editor offers, each built on first read and kept (see the Available... properties).
		private NSArray availableBitWardenHostsModes;
		private NSArray availableCyberArkAimCertificateModes;
		private NSArray availableCyberArkApiVersions;
		private NSArray availableCyberArkAuthenticationModes;
		private NSArray availableCyberArkDomainFields;
		private NSArray availableCyberArkDomainSearchMethods;
		private NSArray availableGenericDefaultBoolean;
		private NSArray availableHashAlgorithm;
		private NSArray availableKeePassMethods;
		private NSArray availableKeePassModes;
		private NSArray availableKeePassNameFilteringModes;
		private NSArray availableKeeperLoginTypes;
		private NSArray availableOTPCodeSize;
		private NSArray availableOnePasswordModeTypes;
		private NSArray availableOnePasswordWebEndpoints;
		private NSArray availableOnePasswordWebHostMode;
		private NSArray availablePMProTokens;
		private NSArray availablePassPortalHostModes;
		private NSArray availablePasswordListSortPriority;
		private NSArray availablePasswordStateApiModes;
		private NSArray availablePleasantPasswordServerCredentialSearchModes;
		private NSArray availableSecretServerCredentialModes;

		private bool isMyDefaultPrivateKeyMode;

		private bool isMyPersonalCredential;

		private bool isMyPrivilegedCredential;

		[Export("isMyPrivilegedCredential")]
		public bool IsMyPrivilegedCredential
		{
			get => isMyPrivilegedCredential;
			set
			{
				WillChangeValue("isMyPrivilegedCredential");
				isMyPrivilegedCredential = value;
				DidChangeValue("isMyPrivilegedCredential");
			}
		}

		/// <summary>The wrapped credentials: the same object as _credentialsConnection.</summary>
		private Daldevel.RemoteDesktopManager.Business.CredentialsConnection credentialsConnection => _credentialsConnection;

		private Daldevel.RemoteDesktopManager.Business.CredentialsConnection connection => _credentialsConnection;

		private Daldevel.RemoteDesktopManager.Business.CredentialsConnection _credsConnection => _credentialsConnection;

		[Foundation.Export("authAnvilPasswordServerCertificatePathMac")]
		public string AuthAnvilPasswordServerCertificatePathMac
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.AuthAnvilPasswordServerCertificatePathMac ?? string.Empty;
			set
			{
				if (_credentialsConnection.AuthAnvilPasswordServerCertificatePathMac != value)
				{
					WillChangeValue("authAnvilPasswordServerCertificatePathMac");
					_credentialsConnection.AuthAnvilPasswordServerCertificatePathMac = value;
					DidChangeValue("authAnvilPasswordServerCertificatePathMac");
					OnPropertyChanged("AuthAnvilPasswordServerCertificatePathMac");
				}
			}
		}

		[Foundation.Export("authAnvilPasswordServerCredentialName")]
		public string AuthAnvilPasswordServerCredentialName
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.AuthAnvilPasswordServerCredentialName ?? string.Empty;
			set
			{
				if (_credentialsConnection.AuthAnvilPasswordServerCredentialName != value)
				{
					WillChangeValue("authAnvilPasswordServerCredentialName");
					_credentialsConnection.AuthAnvilPasswordServerCredentialName = value;
					DidChangeValue("authAnvilPasswordServerCredentialName");
					OnPropertyChanged("AuthAnvilPasswordServerCredentialName");
				}
			}
		}

		[Foundation.Export("authAnvilPasswordServerOrganizationID")]
		public int AuthAnvilPasswordServerOrganizationID
		{
			get => _credentialsConnection == null ? default(int) : _credentialsConnection.AuthAnvilPasswordServerOrganizationID;
			set
			{
				if (_credentialsConnection.AuthAnvilPasswordServerOrganizationID != value)
				{
					WillChangeValue("authAnvilPasswordServerOrganizationID");
					_credentialsConnection.AuthAnvilPasswordServerOrganizationID = value;
					DidChangeValue("authAnvilPasswordServerOrganizationID");
					OnPropertyChanged("AuthAnvilPasswordServerOrganizationID");
				}
			}
		}

		[Foundation.Export("authAnvilPasswordServerPassword")]
		public string AuthAnvilPasswordServerPassword
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.AuthAnvilPasswordServerPassword ?? string.Empty;
			set
			{
				if (_credentialsConnection.AuthAnvilPasswordServerPassword != value)
				{
					WillChangeValue("authAnvilPasswordServerPassword");
					_credentialsConnection.AuthAnvilPasswordServerPassword = value;
					DidChangeValue("authAnvilPasswordServerPassword");
					OnPropertyChanged("AuthAnvilPasswordServerPassword");
				}
			}
		}

		[Foundation.Export("authAnvilPasswordServerPasswordGuid")]
		public string AuthAnvilPasswordServerPasswordGuid
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.AuthAnvilPasswordServerPasswordGuid ?? string.Empty;
			set
			{
				if (_credentialsConnection.AuthAnvilPasswordServerPasswordGuid != value)
				{
					WillChangeValue("authAnvilPasswordServerPasswordGuid");
					_credentialsConnection.AuthAnvilPasswordServerPasswordGuid = value;
					DidChangeValue("authAnvilPasswordServerPasswordGuid");
					OnPropertyChanged("AuthAnvilPasswordServerPasswordGuid");
				}
			}
		}

		[Foundation.Export("authAnvilPasswordServerPrivateVaultKey")]
		public string AuthAnvilPasswordServerPrivateVaultKey
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.AuthAnvilPasswordServerPrivateVaultKey ?? string.Empty;
			set
			{
				if (_credentialsConnection.AuthAnvilPasswordServerPrivateVaultKey != value)
				{
					WillChangeValue("authAnvilPasswordServerPrivateVaultKey");
					_credentialsConnection.AuthAnvilPasswordServerPrivateVaultKey = value;
					DidChangeValue("authAnvilPasswordServerPrivateVaultKey");
					OnPropertyChanged("AuthAnvilPasswordServerPrivateVaultKey");
				}
			}
		}

		[Foundation.Export("authAnvilPasswordServerUsername")]
		public string AuthAnvilPasswordServerUsername
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.AuthAnvilPasswordServerUsername ?? string.Empty;
			set
			{
				if (_credentialsConnection.AuthAnvilPasswordServerUsername != value)
				{
					WillChangeValue("authAnvilPasswordServerUsername");
					_credentialsConnection.AuthAnvilPasswordServerUsername = value;
					DidChangeValue("authAnvilPasswordServerUsername");
					OnPropertyChanged("AuthAnvilPasswordServerUsername");
				}
			}
		}

		[Foundation.Export("authAnvilPasswordServerWebUrl")]
		public string AuthAnvilPasswordServerWebUrl
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.AuthAnvilPasswordServerWebUrl ?? string.Empty;
			set
			{
				if (_credentialsConnection.AuthAnvilPasswordServerWebUrl != value)
				{
					WillChangeValue("authAnvilPasswordServerWebUrl");
					_credentialsConnection.AuthAnvilPasswordServerWebUrl = value;
					DidChangeValue("authAnvilPasswordServerWebUrl");
					OnPropertyChanged("AuthAnvilPasswordServerWebUrl");
				}
			}
		}

		[Foundation.Export("beyondTrustPasswordSafeApplicationAPIKey")]
		public string BeyondTrustPasswordSafeApplicationAPIKey
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.BeyondTrustPasswordSafeApplicationAPIKey ?? string.Empty;
			set
			{
				if (_credentialsConnection.BeyondTrustPasswordSafeApplicationAPIKey != value)
				{
					WillChangeValue("beyondTrustPasswordSafeApplicationAPIKey");
					_credentialsConnection.BeyondTrustPasswordSafeApplicationAPIKey = value;
					DidChangeValue("beyondTrustPasswordSafeApplicationAPIKey");
					OnPropertyChanged("BeyondTrustPasswordSafeApplicationAPIKey");
				}
			}
		}

		[Foundation.Export("beyondTrustPasswordSafeDomain")]
		public string BeyondTrustPasswordSafeDomain
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.BeyondTrustPasswordSafeDomain ?? string.Empty;
			set
			{
				if (_credentialsConnection.BeyondTrustPasswordSafeDomain != value)
				{
					WillChangeValue("beyondTrustPasswordSafeDomain");
					_credentialsConnection.BeyondTrustPasswordSafeDomain = value;
					DidChangeValue("beyondTrustPasswordSafeDomain");
					OnPropertyChanged("BeyondTrustPasswordSafeDomain");
				}
			}
		}

		[Foundation.Export("beyondTrustPasswordSafeEntryId")]
		public string BeyondTrustPasswordSafeEntryId
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.BeyondTrustPasswordSafeEntryId ?? string.Empty;
			set
			{
				if (_credentialsConnection.BeyondTrustPasswordSafeEntryId != value)
				{
					WillChangeValue("beyondTrustPasswordSafeEntryId");
					_credentialsConnection.BeyondTrustPasswordSafeEntryId = value;
					DidChangeValue("beyondTrustPasswordSafeEntryId");
					OnPropertyChanged("BeyondTrustPasswordSafeEntryId");
				}
			}
		}

		[Foundation.Export("beyondTrustPasswordSafeHost")]
		public string BeyondTrustPasswordSafeHost
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.BeyondTrustPasswordSafeHost ?? string.Empty;
			set
			{
				if (_credentialsConnection.BeyondTrustPasswordSafeHost != value)
				{
					WillChangeValue("beyondTrustPasswordSafeHost");
					_credentialsConnection.BeyondTrustPasswordSafeHost = value;
					DidChangeValue("beyondTrustPasswordSafeHost");
					OnPropertyChanged("BeyondTrustPasswordSafeHost");
				}
			}
		}

		[Foundation.Export("beyondTrustPasswordSafePassword")]
		public string BeyondTrustPasswordSafePassword
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.BeyondTrustPasswordSafePassword ?? string.Empty;
			set
			{
				if (_credentialsConnection.BeyondTrustPasswordSafePassword != value)
				{
					WillChangeValue("beyondTrustPasswordSafePassword");
					_credentialsConnection.BeyondTrustPasswordSafePassword = value;
					DidChangeValue("beyondTrustPasswordSafePassword");
					OnPropertyChanged("BeyondTrustPasswordSafePassword");
				}
			}
		}

		[Foundation.Export("beyondTrustPasswordSafeUseMyAccountSettings")]
		public bool BeyondTrustPasswordSafeUseMyAccountSettings
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.BeyondTrustPasswordSafeUseMyAccountSettings;
			set
			{
				if (_credentialsConnection.BeyondTrustPasswordSafeUseMyAccountSettings != value)
				{
					WillChangeValue("beyondTrustPasswordSafeUseMyAccountSettings");
					_credentialsConnection.BeyondTrustPasswordSafeUseMyAccountSettings = value;
					DidChangeValue("beyondTrustPasswordSafeUseMyAccountSettings");
					OnPropertyChanged("BeyondTrustPasswordSafeUseMyAccountSettings");
				}
			}
		}

		[Foundation.Export("beyondTrustPasswordSafeUsername")]
		public string BeyondTrustPasswordSafeUsername
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.BeyondTrustPasswordSafeUsername ?? string.Empty;
			set
			{
				if (_credentialsConnection.BeyondTrustPasswordSafeUsername != value)
				{
					WillChangeValue("beyondTrustPasswordSafeUsername");
					_credentialsConnection.BeyondTrustPasswordSafeUsername = value;
					DidChangeValue("beyondTrustPasswordSafeUsername");
					OnPropertyChanged("BeyondTrustPasswordSafeUsername");
				}
			}
		}

		[Foundation.Export("cyteniaAccountID")]
		public string CyteniaAccountID
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.CyteniaAccountID ?? string.Empty;
			set
			{
				if (_credentialsConnection.CyteniaAccountID != value)
				{
					WillChangeValue("cyteniaAccountID");
					_credentialsConnection.CyteniaAccountID = value;
					DidChangeValue("cyteniaAccountID");
					OnPropertyChanged("CyteniaAccountID");
				}
			}
		}

		[Foundation.Export("cyteniaAccountName")]
		public string CyteniaAccountName
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.CyteniaAccountName ?? string.Empty;
			set
			{
				if (_credentialsConnection.CyteniaAccountName != value)
				{
					WillChangeValue("cyteniaAccountName");
					_credentialsConnection.CyteniaAccountName = value;
					DidChangeValue("cyteniaAccountName");
					OnPropertyChanged("CyteniaAccountName");
				}
			}
		}

		[Foundation.Export("cyteniaAlwaysPromptWithList")]
		public bool CyteniaAlwaysPromptWithList
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.CyteniaAlwaysPromptWithList;
			set
			{
				if (_credentialsConnection.CyteniaAlwaysPromptWithList != value)
				{
					WillChangeValue("cyteniaAlwaysPromptWithList");
					_credentialsConnection.CyteniaAlwaysPromptWithList = value;
					DidChangeValue("cyteniaAlwaysPromptWithList");
					OnPropertyChanged("CyteniaAlwaysPromptWithList");
				}
			}
		}

		[Foundation.Export("cyteniaWorkspace")]
		public string CyteniaWorkspace
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.CyteniaWorkspace ?? string.Empty;
			set
			{
				if (_credentialsConnection.CyteniaWorkspace != value)
				{
					WillChangeValue("cyteniaWorkspace");
					_credentialsConnection.CyteniaWorkspace = value;
					DidChangeValue("cyteniaWorkspace");
					OnPropertyChanged("CyteniaWorkspace");
				}
			}
		}

		[Foundation.Export("dPSPamUseMyAccountSettings")]
		public bool DPSPamUseMyAccountSettings
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.DPSPamUseMyAccountSettings;
			set
			{
				if (_credentialsConnection.DPSPamUseMyAccountSettings != value)
				{
					WillChangeValue("dPSPamUseMyAccountSettings");
					_credentialsConnection.DPSPamUseMyAccountSettings = value;
					DidChangeValue("dPSPamUseMyAccountSettings");
					OnPropertyChanged("DPSPamUseMyAccountSettings");
				}
			}
		}

		[Foundation.Export("dPSUsePreAuthenticatedUserForBRAROVANConnection")]
		public bool DPSUsePreAuthenticatedUserForBRAROVANConnection
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.DPSUsePreAuthenticatedUserForBRAROVANConnection;
			set
			{
				if (_credentialsConnection.DPSUsePreAuthenticatedUserForBRAROVANConnection != value)
				{
					WillChangeValue("dPSUsePreAuthenticatedUserForBRAROVANConnection");
					_credentialsConnection.DPSUsePreAuthenticatedUserForBRAROVANConnection = value;
					DidChangeValue("dPSUsePreAuthenticatedUserForBRAROVANConnection");
					OnPropertyChanged("DPSUsePreAuthenticatedUserForBRAROVANConnection");
				}
			}
		}

		[Foundation.Export("dPSUsePreAuthenticationProxy")]
		public bool DPSUsePreAuthenticationProxy
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.DPSUsePreAuthenticationProxy;
			set
			{
				if (_credentialsConnection.DPSUsePreAuthenticationProxy != value)
				{
					WillChangeValue("dPSUsePreAuthenticationProxy");
					_credentialsConnection.DPSUsePreAuthenticationProxy = value;
					DidChangeValue("dPSUsePreAuthenticationProxy");
					OnPropertyChanged("DPSUsePreAuthenticationProxy");
				}
			}
		}

		[Foundation.Export("daldevelHubPersonalAlwaysPromptWithList")]
		public bool DaldevelHubPersonalAlwaysPromptWithList
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.DaldevelHubPersonalAlwaysPromptWithList;
			set
			{
				if (_credentialsConnection.DaldevelHubPersonalAlwaysPromptWithList != value)
				{
					WillChangeValue("daldevelHubPersonalAlwaysPromptWithList");
					_credentialsConnection.DaldevelHubPersonalAlwaysPromptWithList = value;
					DidChangeValue("daldevelHubPersonalAlwaysPromptWithList");
					OnPropertyChanged("DaldevelHubPersonalAlwaysPromptWithList");
				}
			}
		}

		[Foundation.Export("daldevelHubPersonalEntryID")]
		public string DaldevelHubPersonalEntryID
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.DaldevelHubPersonalEntryID ?? string.Empty;
			set
			{
				if (_credentialsConnection.DaldevelHubPersonalEntryID != value)
				{
					WillChangeValue("daldevelHubPersonalEntryID");
					_credentialsConnection.DaldevelHubPersonalEntryID = value;
					DidChangeValue("daldevelHubPersonalEntryID");
					OnPropertyChanged("DaldevelHubPersonalEntryID");
				}
			}
		}

		[Foundation.Export("daldevelHubPersonalServer")]
		public string DaldevelHubPersonalServer
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.DaldevelHubPersonalServer ?? string.Empty;
			set
			{
				if (_credentialsConnection.DaldevelHubPersonalServer != value)
				{
					WillChangeValue("daldevelHubPersonalServer");
					_credentialsConnection.DaldevelHubPersonalServer = value;
					DidChangeValue("daldevelHubPersonalServer");
					OnPropertyChanged("DaldevelHubPersonalServer");
				}
			}
		}

		[Foundation.Export("daldevelHubPersonalUseMyAccountSettings")]
		public bool DaldevelHubPersonalUseMyAccountSettings
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.DaldevelHubPersonalUseMyAccountSettings;
			set
			{
				if (_credentialsConnection.DaldevelHubPersonalUseMyAccountSettings != value)
				{
					WillChangeValue("daldevelHubPersonalUseMyAccountSettings");
					_credentialsConnection.DaldevelHubPersonalUseMyAccountSettings = value;
					DidChangeValue("daldevelHubPersonalUseMyAccountSettings");
					OnPropertyChanged("DaldevelHubPersonalUseMyAccountSettings");
				}
			}
		}

		[Foundation.Export("daldevelHubPersonalUsername")]
		public string DaldevelHubPersonalUsername
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.DaldevelHubPersonalUsername ?? string.Empty;
			set
			{
				if (_credentialsConnection.DaldevelHubPersonalUsername != value)
				{
					WillChangeValue("daldevelHubPersonalUsername");
					_credentialsConnection.DaldevelHubPersonalUsername = value;
					DidChangeValue("daldevelHubPersonalUsername");
					OnPropertyChanged("DaldevelHubPersonalUsername");
				}
			}
		}

		[Foundation.Export("hashiCorpVaultGeneratedMountPoint")]
		public string HashiCorpVaultGeneratedMountPoint
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.HashiCorpVaultGeneratedMountPoint ?? string.Empty;
			set
			{
				if (_credentialsConnection.HashiCorpVaultGeneratedMountPoint != value)
				{
					WillChangeValue("hashiCorpVaultGeneratedMountPoint");
					_credentialsConnection.HashiCorpVaultGeneratedMountPoint = value;
					DidChangeValue("hashiCorpVaultGeneratedMountPoint");
					OnPropertyChanged("HashiCorpVaultGeneratedMountPoint");
				}
			}
		}

		[Foundation.Export("hashiCorpVaultNamespace")]
		public string HashiCorpVaultNamespace
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.HashiCorpVaultNamespace ?? string.Empty;
			set
			{
				if (_credentialsConnection.HashiCorpVaultNamespace != value)
				{
					WillChangeValue("hashiCorpVaultNamespace");
					_credentialsConnection.HashiCorpVaultNamespace = value;
					DidChangeValue("hashiCorpVaultNamespace");
					OnPropertyChanged("HashiCorpVaultNamespace");
				}
			}
		}

		[Foundation.Export("huduAlwaysPromptPasswordWithList")]
		public bool HuduAlwaysPromptPasswordWithList
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.HuduAlwaysPromptPasswordWithList;
			set
			{
				if (_credentialsConnection.HuduAlwaysPromptPasswordWithList != value)
				{
					WillChangeValue("huduAlwaysPromptPasswordWithList");
					_credentialsConnection.HuduAlwaysPromptPasswordWithList = value;
					DidChangeValue("huduAlwaysPromptPasswordWithList");
					OnPropertyChanged("HuduAlwaysPromptPasswordWithList");
				}
			}
		}

		[Foundation.Export("huduApiKey")]
		public string HuduApiKey
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.HuduApiKey ?? string.Empty;
			set
			{
				if (_credentialsConnection.HuduApiKey != value)
				{
					WillChangeValue("huduApiKey");
					_credentialsConnection.HuduApiKey = value;
					DidChangeValue("huduApiKey");
					OnPropertyChanged("HuduApiKey");
				}
			}
		}

		[Foundation.Export("huduCompanyID")]
		public string HuduCompanyID
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.HuduCompanyID ?? string.Empty;
			set
			{
				if (_credentialsConnection.HuduCompanyID != value)
				{
					WillChangeValue("huduCompanyID");
					_credentialsConnection.HuduCompanyID = value;
					DidChangeValue("huduCompanyID");
					OnPropertyChanged("HuduCompanyID");
				}
			}
		}

		[Foundation.Export("huduCompanyName")]
		public string HuduCompanyName
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.HuduCompanyName ?? string.Empty;
			set
			{
				if (_credentialsConnection.HuduCompanyName != value)
				{
					WillChangeValue("huduCompanyName");
					_credentialsConnection.HuduCompanyName = value;
					DidChangeValue("huduCompanyName");
					OnPropertyChanged("HuduCompanyName");
				}
			}
		}

		[Foundation.Export("huduPasswordID")]
		public string HuduPasswordID
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.HuduPasswordID ?? string.Empty;
			set
			{
				if (_credentialsConnection.HuduPasswordID != value)
				{
					WillChangeValue("huduPasswordID");
					_credentialsConnection.HuduPasswordID = value;
					DidChangeValue("huduPasswordID");
					OnPropertyChanged("HuduPasswordID");
				}
			}
		}

		[Foundation.Export("huduPasswordName")]
		public string HuduPasswordName
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.HuduPasswordName ?? string.Empty;
			set
			{
				if (_credentialsConnection.HuduPasswordName != value)
				{
					WillChangeValue("huduPasswordName");
					_credentialsConnection.HuduPasswordName = value;
					DidChangeValue("huduPasswordName");
					OnPropertyChanged("HuduPasswordName");
				}
			}
		}

		[Foundation.Export("huduServer")]
		public string HuduServer
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.HuduServer ?? string.Empty;
			set
			{
				if (_credentialsConnection.HuduServer != value)
				{
					WillChangeValue("huduServer");
					_credentialsConnection.HuduServer = value;
					DidChangeValue("huduServer");
					OnPropertyChanged("HuduServer");
				}
			}
		}

		[Foundation.Export("passwordBoxAccountName")]
		public string PasswordBoxAccountName
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.PasswordBoxAccountName ?? string.Empty;
			set
			{
				if (_credentialsConnection.PasswordBoxAccountName != value)
				{
					WillChangeValue("passwordBoxAccountName");
					_credentialsConnection.PasswordBoxAccountName = value;
					DidChangeValue("passwordBoxAccountName");
					OnPropertyChanged("PasswordBoxAccountName");
				}
			}
		}

		[Foundation.Export("passwordBoxAlwaysPromptForPassword")]
		public bool PasswordBoxAlwaysPromptForPassword
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.PasswordBoxAlwaysPromptForPassword;
			set
			{
				if (_credentialsConnection.PasswordBoxAlwaysPromptForPassword != value)
				{
					WillChangeValue("passwordBoxAlwaysPromptForPassword");
					_credentialsConnection.PasswordBoxAlwaysPromptForPassword = value;
					DidChangeValue("passwordBoxAlwaysPromptForPassword");
					OnPropertyChanged("PasswordBoxAlwaysPromptForPassword");
				}
			}
		}

		[Foundation.Export("passwordBoxName")]
		public string PasswordBoxName
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.PasswordBoxName ?? string.Empty;
			set
			{
				if (_credentialsConnection.PasswordBoxName != value)
				{
					WillChangeValue("passwordBoxName");
					_credentialsConnection.PasswordBoxName = value;
					DidChangeValue("passwordBoxName");
					OnPropertyChanged("PasswordBoxName");
				}
			}
		}

		[Foundation.Export("passwordBoxPassword")]
		public string PasswordBoxPassword
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.PasswordBoxPassword ?? string.Empty;
			set
			{
				if (_credentialsConnection.PasswordBoxPassword != value)
				{
					WillChangeValue("passwordBoxPassword");
					_credentialsConnection.PasswordBoxPassword = value;
					DidChangeValue("passwordBoxPassword");
					OnPropertyChanged("PasswordBoxPassword");
				}
			}
		}

		[Foundation.Export("passwordBoxUuid")]
		public string PasswordBoxUuid
		{
			get => _credentialsConnection == null ? null : _credentialsConnection.PasswordBoxUuid ?? string.Empty;
			set
			{
				if (_credentialsConnection.PasswordBoxUuid != value)
				{
					WillChangeValue("passwordBoxUuid");
					_credentialsConnection.PasswordBoxUuid = value;
					DidChangeValue("passwordBoxUuid");
					OnPropertyChanged("PasswordBoxUuid");
				}
			}
		}

		[Foundation.Export("protonPassAlwaysPromptWithList")]
		public bool ProtonPassAlwaysPromptWithList
		{
			get => _credentialsConnection == null ? default(bool) : _credentialsConnection.ProtonPassAlwaysPromptWithList;
			set
			{
				if (_credentialsConnection.ProtonPassAlwaysPromptWithList != value)
				{
					WillChangeValue("protonPassAlwaysPromptWithList");
					_credentialsConnection.ProtonPassAlwaysPromptWithList = value;
					DidChangeValue("protonPassAlwaysPromptWithList");
					OnPropertyChanged("ProtonPassAlwaysPromptWithList");
				}
			}
		}
	}
}
