using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// The accounts of the personal credential providers ("my account settings"): where each
	/// provider's settings are kept, and its user, secrets and options. Secrets are kept encrypted in
	/// their Safe* property, as in the rest of the class.
	/// </summary>
	public partial class DataSourceUserSettings
	{
		public MyAccountSettingsSaveLocation AzureSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation AzureKeyVaultSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation BeyondTrustPasswordSafeSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation BitwardenSaveLocation { get; set; }

		public BitwardenAuthenticationMode BitwardenAuthenticationMode { get; set; }

		public MyAccountSettingsSaveLocation CentrifySaveLocation { get; set; }

		public MyAccountSettingsSaveLocation CyberArkSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation CyberArkAimSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation CyberArkPSMServerSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation DPSPamSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation DPSSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation DashlaneSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation DropBoxSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation GoogleDriveSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation HashiCorpVaultSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation HubPamSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation HubPersonalSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation HubSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation KasperskySaveLocation { get; set; }

		public MyAccountSettingsSaveLocation KeePassSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation KeeperSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation LastPassSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation OneIdentitySafeguardSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation OnePasswordSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation PMProSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation PassPortalSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation PasswordstateSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation PleasantPasswordServerSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation RSASecurIDSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation SecretServerSaveLocation { get; set; }

		public MyAccountSettingsSaveLocation TeamPassSaveLocation { get; set; }

		[DefaultValue("")]
		public string AzureKeyVaultClientID { get; set; } = string.Empty;

		[DefaultValue("")]
		public string BeyondTrustPasswordSafeDomain { get; set; } = string.Empty;

		[DefaultValue("")]
		public string BeyondTrustPasswordSafeUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string BitwardenClientID { get; set; } = string.Empty;

		[DefaultValue("")]
		public string BitwardenUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string CyberArkPSMServerDomain { get; set; } = string.Empty;

		[DefaultValue("")]
		public string CyberArkPSMServerUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string OneDriveUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string CentrifyUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string CyberArkAimApplicationID { get; set; } = string.Empty;

		[DefaultValue("")]
		public string CyberArkAimCertificateThumbprint { get; set; } = string.Empty;

		[DefaultValue("")]
		public string CyberArkRSASecurIDConnectionID { get; set; } = string.Empty;

		[DefaultValue("")]
		public string CyberArkRSASecurIDUserVaultSearchString { get; set; } = string.Empty;

		[DefaultValue("")]
		public string DashlaneUsername { get; set; } = string.Empty;

		/// <summary>The device key (UKI) this computer is registered with at Dashlane.</summary>
		[DefaultValue("")]
		public string DashlaneUki { get; set; } = string.Empty;

		[DefaultValue("")]
		public string KasperskyEmail { get; set; } = string.Empty;

		[DefaultValue("")]
		public string DropBoxUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string HubPamUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string HubPersonalUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string KeePassFilename { get; set; } = string.Empty;

		[DefaultValue("")]
		public string KeePassKeyfile { get; set; } = string.Empty;

		[DefaultValue("")]
		public string KeePassServerUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string KeeperUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string LastPassUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string PassPortalUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string RSASecurIDUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string SecretServerDomain { get; set; } = string.Empty;

		[DefaultValue("")]
		public string SecurityProviderName { get; set; } = string.Empty;

		[DefaultValue("")]
		public string SecurityProviderSettings { get; set; } = string.Empty;

		[DefaultValue("")]
		public string ServiceNowUsername { get; set; } = string.Empty;

		public bool BeyondTrustPasswordSafeKeepPasswordInMemory { get; set; }

		public bool BitwardenKeepPasswordInMemory { get; set; }

		public bool CentrifyKeepPasswordInMemory { get; set; }

		public bool HashiCorpVaultKeepPasswordInMemory { get; set; }

		public bool CyberArkAlwaysAskPassword { get; set; }

		public bool CyberArkAppendRSASecurIDCodeToPassword { get; set; }

		public bool DashlaneKeepPasswordInMemory { get; set; }

		public bool IsModifiedOffline { get; set; }

		public bool KeePassOpenFromUrl { get; set; }

		public bool LastPassKeepPasswordInMemory { get; set; }

		public bool PassPortalKeepPasswordInMemory { get; set; }

		public bool SecretServerKeepPasswordInMemory { get; set; }

		public bool ServiceNowAssignedToMe { get; set; }

		public MyAccountSettingsSaveLocation ServiceNowSaveLocation { get; set; }

		public TicketingServiceFilterModes ServiceNowFilterMode { get; set; }

		public bool AzureUseInteractiveAuthentication { get; set; }

		public bool AzureUseAzCliAuthentication { get; set; }

		public bool AzureUsePowerShellAuthentication { get; set; }

		[DefaultValue("")]
		public string AzureLoginHint { get; set; } = string.Empty;

		[XmlIgnore]
		public string AzureKeyVaultClientSecret
		{
			get => Decrypt(this.SafeAzureKeyVaultClientSecret);
			set => this.SafeAzureKeyVaultClientSecret = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeAzureKeyVaultClientSecret { get; set; } = string.Empty;

		[XmlIgnore]
		public string BeyondTrustPasswordSafePassword
		{
			get => Decrypt(this.SafeBeyondTrustPasswordSafePassword);
			set => this.SafeBeyondTrustPasswordSafePassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeBeyondTrustPasswordSafePassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string BitwardenClientSecret
		{
			get => Decrypt(this.SafeBitwardenClientSecret);
			set => this.SafeBitwardenClientSecret = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeBitwardenClientSecret { get; set; } = string.Empty;

		[XmlIgnore]
		public string BitwardenPassword
		{
			get => Decrypt(this.SafeBitwardenPassword);
			set => this.SafeBitwardenPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeBitwardenPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string CyberArkPSMServerPassword
		{
			get => Decrypt(this.SafeCyberArkPSMServerPassword);
			set => this.SafeCyberArkPSMServerPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeCyberArkPSMServerPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string OneDriveRefreshToken
		{
			get => Decrypt(this.SafeOneDriveRefreshToken);
			set => this.SafeOneDriveRefreshToken = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeOneDriveRefreshToken { get; set; } = string.Empty;

		[XmlIgnore]
		public string CentrifyPassword
		{
			get => Decrypt(this.SafeCentrifyPassword);
			set => this.SafeCentrifyPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeCentrifyPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string DashlanePassword
		{
			get => Decrypt(this.SafeDashlanePassword);
			set => this.SafeDashlanePassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeDashlanePassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string DPSPassword
		{
			get => Decrypt(this.SafeDPSPassword);
			set => this.SafeDPSPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeDPSPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string KasperskyPassword
		{
			get => Decrypt(this.SafeKasperskyPassword);
			set => this.SafeKasperskyPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeKasperskyPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string KasperskyMasterPassword
		{
			get => Decrypt(this.SafeKasperskyMasterPassword);
			set => this.SafeKasperskyMasterPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeKasperskyMasterPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string KeePassPassword
		{
			get => Decrypt(this.SafeKeePassPassword);
			set => this.SafeKeePassPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeKeePassPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string KeePassServerPassword
		{
			get => Decrypt(this.SafeKeePassServerPassword);
			set => this.SafeKeePassServerPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeKeePassServerPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string KeeperPassword
		{
			get => Decrypt(this.SafeKeeperPassword);
			set => this.SafeKeeperPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeKeeperPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string LastPassPassword
		{
			get => Decrypt(this.SafeLastPassPassword);
			set => this.SafeLastPassPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeLastPassPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string PassPortalPassword
		{
			get => Decrypt(this.SafePassPortalPassword);
			set => this.SafePassPortalPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafePassPortalPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string RSASecurIDPin
		{
			get => Decrypt(this.SafeRSASecurIDPin);
			set => this.SafeRSASecurIDPin = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeRSASecurIDPin { get; set; } = string.Empty;

		[XmlIgnore]
		public string SecretServerPassword
		{
			get => Decrypt(this.SafeSecretServerPassword);
			set => this.SafeSecretServerPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeSecretServerPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string ServiceNowPassword
		{
			get => Decrypt(this.SafeServiceNowPassword);
			set => this.SafeServiceNowPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeServiceNowPassword { get; set; } = string.Empty;

		public CyberArkRSASecurIDCredentialSource CyberArkRSASecurIDCredentialSource { get; set; }

		public SELROVIAConnection[] SELROVIAConnectionArray { get; set; }

		public TwoFactorInfo TwoFactorInfo { get; set; } = new TwoFactorInfo();

		public CyberArkAimCertificateMode CyberArkAimCertificateMode { get; set; }

		[DefaultValue("")]
		public string DPSPamUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string DPSUsername { get; set; } = string.Empty;

		public bool DPSUseWindowsAuthentication { get; set; }

		public bool DPSPamUseWindowsAuthentication { get; set; }

		/// <summary>
		/// Where the providers whose own location is Default (or UseGlobal) keep their settings.
		/// </summary>
		public MyAccountSettingsSaveLocation GlobalSaveLocation { get; set; }

		public HashiCorpVaultAuthenticationMethod HashiCorpVaultAuthenticationMethod { get; set; }

		[DefaultValue("")]
		public string HashiCorpVaultMountPoint { get; set; } = string.Empty;

		[XmlIgnore]
		public string HashiCorpVaultPassword
		{
			get => Decrypt(this.SafeHashiCorpVaultPassword);
			set => this.SafeHashiCorpVaultPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeHashiCorpVaultPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string HashiCorpVaultToken
		{
			get => Decrypt(this.SafeHashiCorpVaultToken);
			set => this.SafeHashiCorpVaultToken = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeHashiCorpVaultToken { get; set; } = string.Empty;

		[DefaultValue("")]
		public string HashiCorpVaultUsername { get; set; } = string.Empty;

		[DefaultValue("")]
		public string HubUsername { get; set; } = string.Empty;

		public bool OnePasswordKeepPasswordInMemory { get; set; }

		public OnePasswordLoginMethod OnePasswordLoginMethod { get; set; }

		[XmlIgnore]
		public string OnePasswordPassword
		{
			get => Decrypt(this.SafeOnePasswordPassword);
			set => this.SafeOnePasswordPassword = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeOnePasswordPassword { get; set; } = string.Empty;

		[XmlIgnore]
		public string OnePasswordSecretKey
		{
			get => Decrypt(this.SafeOnePasswordSecretKey);
			set => this.SafeOnePasswordSecretKey = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeOnePasswordSecretKey { get; set; } = string.Empty;

		[XmlIgnore]
		public string OnePasswordServiceAccountToken
		{
			get => Decrypt(this.SafeOnePasswordServiceAccountToken);
			set => this.SafeOnePasswordServiceAccountToken = Encrypt(value);
		}

		[DefaultValue("")]
		public string SafeOnePasswordServiceAccountToken { get; set; } = string.Empty;

		[DefaultValue("")]
		public string OnePasswordUsername { get; set; } = string.Empty;

		public string ToXml()
		{
			return Managers.SerializationManager.SaveObjectToString(this);
		}

		private static string Decrypt(string value)
		{
			return string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.DecryptBasic(value, GetSalt());
		}

		private static string Encrypt(string value)
		{
			return string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, GetSalt());
		}
	}
}
