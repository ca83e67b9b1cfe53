using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credential entry settings its callers use that the class's first part doesn't hold: the accounts and options of each credential provider.
    /// </summary>
    public partial class CredentialsConnection
    {
        [DefaultValue("")]
        public string DaldevelHubVaultID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PublicKey { get; set; } = string.Empty;

        public bool AllowOTPRetrieval { get; set; }

        public bool DaldevelHubPersonalAlwaysPromptWithList { get; set; }

        public bool CanCopyPassword { get; set; } = true;

        public bool AzureKeyVaultAlwaysPromptWithList { get; set; }

        public SecretServerCredentialMethod SecretServerCredentialMethod { get; set; }

        [DefaultValue("")]
        public string DaldevelHubPersonalServer { get; set; } = string.Empty;

        public bool KasperskyAlwaysPromptWithList { get; set; }

        public bool HuduAlwaysPromptPasswordWithList { get; set; }

        [DefaultValue("")]
        public string AzureKeyVaultSecretName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string HashiCorpVaultSecretPath { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DaldevelHubPersonalEntryID { get; set; } = string.Empty;

        /// <summary>The name of the Hub entry picked (shown beside DaldevelHubPersonalEntryID).</summary>
        [DefaultValue("")]
        public string DaldevelHubPersonalEntryName { get; set; } = string.Empty;

        public bool CentrifyAlwaysPromptWithList { get; set; }

        public KeeperPrivateKeyType KeeperPrivateKeyType { get; set; }

        public CyberArkRSASecurIDCredentialSource CyberArkRSASecurIDCredentialSource { get; set; }

        public bool CyberArkAlwaysPromptWithList { get; set; }

        [DefaultValue("")]
        public string KeeperPrivateKeyCustomFieldName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string KeeperDomainCustomFieldName { get; set; } = string.Empty;

        public bool DropBoxAlwaysPromptWithList { get; set; }

        public bool CyteniaAlwaysPromptWithList { get; set; }

        [XmlIgnore]
        public string AzureKeyVaultClientSecret
        {
            get => string.IsNullOrEmpty(this.SafeAzureKeyVaultClientSecret) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeAzureKeyVaultClientSecret, passphrase);
            set => this.SafeAzureKeyVaultClientSecret = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeAzureKeyVaultClientSecret { get; set; } = string.Empty;

        public bool ITPortalAlwaysPromptPasswordWithList { get; set; }

        [DefaultValue("")]
        public string OnePasswordWebPasswordField { get; set; } = string.Empty;

        [DefaultValue("")]
        public string OnePasswordWebUsernameField { get; set; } = string.Empty;

        public bool KeeperAlwaysPromptWithList { get; set; }

        public KeeperLoginType KeeperLoginType { get; set; }

        public bool ITGlueAlwaysPromptPasswordWithList { get; set; }

        [DefaultValue("")]
        public string HashiCorpVaultGeneratedMountPoint { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DPSFilter { get; set; } = string.Empty;

        public bool DPSPamAlwaysPromptWithList { get; set; }

        [DefaultValue("")]
        public string DpsPamCredentialID { get; set; } = string.Empty;

        public bool SecretServerUseMyAccountSettings { get; set; }

        public SecretServerTwoFactorMode SecretServerTwoFactorMode { get; set; }

        public bool SecretServerUseWindowsAuthentication { get; set; }

        public bool SecretServerAlwaysAskPassword { get; set; }

        [DefaultValue("")]
        public string CyberArkRSASecurIDUserVaultSearchString { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CyberArkRSASecurIDConnectionID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CyberArkAccountID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CyberArkAAMConnectionID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DaldevelHubPersonalUsername { get; set; } = string.Empty;

        public bool DaldevelHubPersonalUseMyAccountSettings { get; set; }

        [DefaultValue("")]
        public string AzureKeyVaultClientID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string AzureKeyVaultURL { get; set; } = string.Empty;

        public bool AzureKeyVaultUseMyAccountSettings { get; set; }

        [DefaultValue("")]
        public string SecretServerSlug { get; set; } = string.Empty;

        [XmlIgnore]
        public string ITPortalApiKey
        {
            get => string.IsNullOrEmpty(this.SafeITPortalApiKey) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeITPortalApiKey, passphrase);
            set => this.SafeITPortalApiKey = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeITPortalApiKey { get; set; } = string.Empty;

        [DefaultValue("")]
        public string OnePasswordWebDomainField { get; set; } = string.Empty;

        [DefaultValue("")]
        public string KeeperAccountId { get; set; } = string.Empty;

        public ITGlueRegion ITGlueRegion { get; set; }

        [DefaultValue("")]
        public string ITGlueOrganizationID { get; set; } = string.Empty;

        [XmlIgnore]
        public string ITGlueApiKey
        {
            get => string.IsNullOrEmpty(this.SafeITGlueApiKey) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeITGlueApiKey, passphrase);
            set => this.SafeITGlueApiKey = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeITGlueApiKey { get; set; } = string.Empty;

        [XmlIgnore]
        public string HuduApiKey
        {
            get => string.IsNullOrEmpty(this.SafeHuduApiKey) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeHuduApiKey, passphrase);
            set => this.SafeHuduApiKey = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeHuduApiKey { get; set; } = string.Empty;

        [DefaultValue("")]
        public string HuduServer { get; set; } = string.Empty;

        public HashiCorpVaultEngineType HashiCorpVaultEngineType { get; set; }

        public bool HashiCorpVaultAlwaysPromptWithList { get; set; }

        public DPSMethod DPSMethod { get; set; }

        public DpsNameFilteringMode DPSNameFilteringMode { get; set; }

        public DefaultBoolean DPSNameFilteringCaseSensitive { get; set; }

        public CredentialVaultMode CredentialVaultMode { get; set; }

        [DefaultValue("")]
        public string CentrifyAccountID { get; set; } = string.Empty;

        public bool BeyondTrustPasswordSafeAlwaysAskPassword { get; set; }

        public bool BeyondTrustPasswordSafeAlwaysPromptWithList { get; set; }

        [XmlIgnore]
        public string ClientSecret
        {
            get => string.IsNullOrEmpty(this.SafeClientSecret) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeClientSecret, passphrase);
            set => this.SafeClientSecret = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeClientSecret { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ClientID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string TenantID { get; set; } = string.Empty;

        public bool CyberArkAppendRSASecurIDCodeToPassword { get; set; }

        public bool LastPassUseMyAccountSettings { get; set; }

        [DefaultValue("")]
        public string DropBoxAccountName { get; set; } = string.Empty;

        public bool DropBoxUseMyAccountSettings { get; set; }

        [DefaultValue("")]
        public string CyteniaAccountID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CyteniaAccountName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string AzureKeyVaultUsername { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SecretServerFolderID { get; set; } = string.Empty;

        public SecretServerAuthenticationMode SecretServerAuthenticationMode { get; set; }

        [XmlIgnore]
        public string SecretServerPassword
        {
            get => string.IsNullOrEmpty(this.SafeSecretServerPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeSecretServerPassword, passphrase);
            set => this.SafeSecretServerPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeSecretServerPassword { get; set; } = string.Empty;

        public bool PassPortalUseMyAccountSettings { get; set; }

        public bool SecretServerSearchIsExactMatch { get; set; }

        [DefaultValue("")]
        public string KasperskyCredentialID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string KasperskyAccountID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string KasperskyAccountName { get; set; } = string.Empty;

        /// <summary>
        /// The sign-in is confirmed by a push to the authenticator app rather than a typed code.
        /// </summary>
        public bool IsAuthenticatorPush { get; set; }

        public bool KasperskyAlwaysPromptForMasterPassword { get; set; }

        public bool KasperskyAlwaysPromptForPassword { get; set; }

        [DefaultValue("")]
        public string ITPortalAccountID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ITPortalHost { get; set; } = string.Empty;

        [DefaultValue("")]
        public string OnePasswordVaultID { get; set; } = string.Empty;

        public bool KeepMyPersonalCredentialInMemory { get; set; }

        public bool KeeperAlwaysPromptForPassword { get; set; }

        public KeeperDomainType KeeperDomainType { get; set; }

        [DefaultValue("")]
        public string KeeperUsername { get; set; } = string.Empty;

        public KeePassMode KeePassMode { get; set; }

        public bool KeepassOpenFromUrl { get; set; }

        [DefaultValue("")]
        public string ITGluePasswordID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ITGlueOrganizationName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string HuduPasswordID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string HuduCompanyID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string HashiCorpVaultNamespace { get; set; } = string.Empty;

        [DefaultValue("")]
        public string HashiCorpVaultServer { get; set; } = string.Empty;

        public HashiCorpVaultAuthenticationMethod HashiCorpVaultAuthenticationMethod { get; set; }

        [DefaultValue("")]
        public string DropBoxId { get; set; } = string.Empty;

        public bool DPSUsePreAuthenticationProxy { get; set; }

        public bool DPSUsePreAuthenticatedUserForBRAROVANConnection { get; set; }

        [DefaultValue("")]
        public string CentrifyTenantURL { get; set; } = string.Empty;

        [XmlIgnore]
        public string CentrifyPassword
        {
            get => string.IsNullOrEmpty(this.SafeCentrifyPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeCentrifyPassword, passphrase);
            set => this.SafeCentrifyPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeCentrifyPassword { get; set; } = string.Empty;

        /// <summary>The stored (encrypted) Centrify password under the name the macOS editor binds.</summary>
        [XmlIgnore]
        public string CentrifySafePassword { get => SafeCentrifyPassword; set => SafeCentrifyPassword = value; }

        [DefaultValue("")]
        public string ConnectionStringAdvancedParameters { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CentrifyUsername { get; set; } = string.Empty;

        public bool CentrifyUseMyAccountSettings { get; set; }

        [XmlIgnore]
        public string BitwardenClientSecret
        {
            get => string.IsNullOrEmpty(this.SafeBitwardenClientSecret) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeBitwardenClientSecret, passphrase);
            set => this.SafeBitwardenClientSecret = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeBitwardenClientSecret { get; set; } = string.Empty;

        [DefaultValue("")]
        public string BitwardenClientID { get; set; } = string.Empty;

        public bool BitwardenUseMyAccountSettings { get; set; }

        [DefaultValue("")]
        public string BeyondTrustPasswordSafeEntryId { get; set; } = string.Empty;

        /// <summary>The name of the managed account picked (shown beside BeyondTrustPasswordSafeEntryId).</summary>
        [DefaultValue("")]
        public string BeyondTrustPasswordSafeEntryName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string BeyondTrustPasswordSafeEntryRequestId { get; set; } = string.Empty;

        [XmlIgnore]
        public string BeyondTrustPasswordSafeApplicationAPIKey
        {
            get => string.IsNullOrEmpty(this.SafeBeyondTrustPasswordSafeApplicationAPIKey) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeBeyondTrustPasswordSafeApplicationAPIKey, passphrase);
            set => this.SafeBeyondTrustPasswordSafeApplicationAPIKey = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeBeyondTrustPasswordSafeApplicationAPIKey { get; set; } = string.Empty;

        [DefaultValue("")]
        public string BeyondTrustPasswordSafeHost { get; set; } = string.Empty;

        [XmlIgnore]
        public string BeyondTrustPasswordSafePassword
        {
            get => string.IsNullOrEmpty(this.SafeBeyondTrustPasswordSafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeBeyondTrustPasswordSafePassword, passphrase);
            set => this.SafeBeyondTrustPasswordSafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeBeyondTrustPasswordSafePassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string BeyondTrustPasswordSafeDomain { get; set; } = string.Empty;

        [DefaultValue("")]
        public string BeyondTrustPasswordSafeUsername { get; set; } = string.Empty;

        public bool BeyondTrustPasswordSafeUseMyAccountSettings { get; set; }

        [DefaultValue("")]
        public string AzureKeyVaultTenantID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CyberArkTicketingSystem { get; set; } = string.Empty;

        public bool CyberArkAskForTicket { get; set; }

        public bool CyberArkAskForReason { get; set; }

        public bool OneIdentitySafeguardAlwaysPromptWithList { get; set; }

        [XmlIgnore]
        public string PasskeyPrivateKey
        {
            get => string.IsNullOrEmpty(this.SafePasskeyPrivateKey) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafePasskeyPrivateKey, passphrase);
            set => this.SafePasskeyPrivateKey = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafePasskeyPrivateKey { get; set; } = string.Empty;

        public PublicKeyCredentialType PasskeyCredentialType { get; set; }

        [DefaultValue("")]
        public string PasskeyUserHandle { get; set; } = string.Empty;

        public PasskeyOtherUI PasskeyOtherUI { get; set; }

        [DefaultValue("")]
        public string PasskeyRpID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PasskeyID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CyteniaWorkspace { get; set; } = string.Empty;

        public bool PsonoAlwaysPromptWithList { get; set; }

        public bool ProtonPassAlwaysPromptWithList { get; set; }

        public bool PasswordDepotAlwaysPromptWithList { get; set; }

        [DefaultValue("")]
        public string PassPortalPasswordFolderID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PassPortalDuoMFABypassCode { get; set; } = string.Empty;

        [XmlIgnore]
        public string KasperskyMasterPassword
        {
            get => string.IsNullOrEmpty(this.SafeKasperskyMasterPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeKasperskyMasterPassword, passphrase);
            set => this.SafeKasperskyMasterPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeKasperskyMasterPassword { get; set; } = string.Empty;

        [XmlIgnore]
        public string KasperskyPassword
        {
            get => string.IsNullOrEmpty(this.SafeKasperskyPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeKasperskyPassword, passphrase);
            set => this.SafeKasperskyPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeKasperskyPassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string KasperskyEmail { get; set; } = string.Empty;

        public bool KasperskyUseMyAccountSettings { get; set; }

        [DefaultValue("")]
        public string ITPortalAccountName { get; set; } = string.Empty;

        public bool RSASecurIDUseMyAccountSettings { get; set; }

        [XmlIgnore]
        public string RSASecurIDPin
        {
            get => string.IsNullOrEmpty(this.SafeRSASecurIDPin) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeRSASecurIDPin, passphrase);
            set => this.SafeRSASecurIDPin = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeRSASecurIDPin { get; set; } = string.Empty;

        [DefaultValue("")]
        public string RSASecurIDUsername { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PleasantPasswordServerSpecificFolderID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PleasantPasswordServerSpecificEntryID { get; set; } = string.Empty;

        public PleasantPasswordServerCredentialSearchMode PleasantPasswordServerCredentialSearchMode { get; set; }

        public bool PasswordstateGetDomainFromGenericFields { get; set; }

        [XmlIgnore]
        public string OnePasswordServiceAccountToken
        {
            get => string.IsNullOrEmpty(this.SafeOnePasswordServiceAccountToken) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeOnePasswordServiceAccountToken, passphrase);
            set => this.SafeOnePasswordServiceAccountToken = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeOnePasswordServiceAccountToken { get; set; } = string.Empty;

        public OnePasswordLoginMethod OnePasswordLoginMethod { get; set; }

        public bool OnePasswordUseMyAccountSettings { get; set; }

        [XmlIgnore]
        public string KeeperPassword
        {
            get => string.IsNullOrEmpty(this.SafeKeeperPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeKeeperPassword, passphrase);
            set => this.SafeKeeperPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeKeeperPassword { get; set; } = string.Empty;

        public bool KeeperUseMyAccountSettings { get; set; }

        [DefaultValue("")]
        public string KeeperEnterpriseDomain { get; set; } = string.Empty;

        public bool KeeperUseAlternatePassword { get; set; }

        public KeeperRegion KeeperRegion { get; set; }

        /// <summary>Whether the device name sent to Keeper describes this machine, user and entry.</summary>
        public bool KeeperEnableExtendedDeviceInformation { get; set; }

        public bool KeePassAlwaysAskPassword { get; set; }

        [XmlIgnore]
        public string KeepassServerPassword
        {
            get => string.IsNullOrEmpty(this.SafeKeepassServerPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeKeepassServerPassword, passphrase);
            set => this.SafeKeepassServerPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeKeepassServerPassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string KeepassServerUsername { get; set; } = string.Empty;

        [XmlIgnore]
        public string KeePassPassword
        {
            get => string.IsNullOrEmpty(this.SafeKeePassPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeKeePassPassword, passphrase);
            set => this.SafeKeePassPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeKeePassPassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string KeepassKeyfile { get; set; } = string.Empty;

        public bool KeePassUseMyAccountSettings { get; set; }

        [DefaultValue("")]
        public string ITGluePasswordName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string HuduPasswordName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string HuduCompanyName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string HashiCorpVaultMountPoint { get; set; } = string.Empty;

        public bool HashiCorpVaultAlwaysAskPassword { get; set; }

        [XmlIgnore]
        public string HashiCorpVaultPassword
        {
            get => string.IsNullOrEmpty(this.SafeHashiCorpVaultPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeHashiCorpVaultPassword, passphrase);
            set => this.SafeHashiCorpVaultPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeHashiCorpVaultPassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string HashiCorpVaultUsername { get; set; } = string.Empty;

        [XmlIgnore]
        public string HashiCorpVaultToken
        {
            get => string.IsNullOrEmpty(this.SafeHashiCorpVaultToken) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeHashiCorpVaultToken, passphrase);
            set => this.SafeHashiCorpVaultToken = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeHashiCorpVaultToken { get; set; } = string.Empty;

        public bool HashiCorpVaultUseMyAccountSettings { get; set; }

        [DefaultValue("")]
        public string DropBoxName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CyberArkMFADelimiter { get; set; } = string.Empty;

        public bool CyberArkAimPromptForReason { get; set; }

        [DefaultValue("")]
        public string CyberArkAimApplicationName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CyberArkAimCertificateThumbprint { get; set; } = string.Empty;

        public CyberArkAimCertificateMode CyberArkAimCertificateMode { get; set; }

        public bool DPSPamUseMyAccountSettings { get; set; }

        [XmlIgnore]
        public string APIKey
        {
            get => string.IsNullOrEmpty(this.SafeAPIKey) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeAPIKey, passphrase);
            set => this.SafeAPIKey = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, passphrase);
        }

        [DefaultValue("")]
        public string SafeAPIKey { get; set; } = string.Empty;

        [DefaultValue("")]
        public string APIID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string KeeperAccountName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DpsPamServer { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DpsPamCredentialName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DaldevelHubVaultName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DaldevelHubSafeMasterKey { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DaldevelHubCredentialID { get; set; } = string.Empty;

        public DataPrivateKey ToPrivateKey() => this.ToDataPrivateKey();

        public void SetPrivateKey(DataPrivateKey privateKey) => this.CopyDataPrivateKey(privateKey);

        public DataConnectionString ToConnectionString() => this.ToDataConnectionString();

        public void SetConnectionString(DataConnectionString connectionString) => this.CopyDataConnectionString(connectionString);

        // Read and written by the macOS editors (Client.Scaffolds models).
        public string APIUrl { get; set; }
        public string CentrifyAccountName { get; set; }
        public string TopicusSafeApplicationID { get; set; }
        public string TopicusServerUrl { get; set; }
        public int OTPCounter { get; set; }
        public bool TopicusAlwaysPromptWithList { get; set; }
        public string TopicusApplicationID { get; set; }
        public string TopicusRecordHref { get; set; }
        public string TopicusRecordName { get; set; }

        [DefaultValue("")]
        public string DPSClientCertificateThumbprint { get; set; } = string.Empty;

        public ClientCertificateAuthentication DPSClientCertificateAuthentication { get; set; }

        // Resolves through the open password server data source when one is open.
        public bool DPSUseActiveDatasource { get; set; }
    }
}
