/*
 * Holds one connection's credential settings as a flat XML-serializable set of plain fields: user
 * names, hosts, IDs, ports, flags and mode enums. Many secrets are stored only as ciphertext in
 * Safe-prefixed string properties and are reached through [XmlIgnore] plaintext properties. Their
 * getters decrypt and their setters encrypt through Managers.EncryptionManager with the class-wide
 * passphrase, so for those secrets XmlSerializer writes only the ciphertext. The constructor seeds
 * values that match the DefaultValue attributes, so an element XmlSerializer skips on write comes
 * back as the same value on read. A few getters derive values (the effective host sources, a
 * display label, an empty-credentials test), Clone and the Data* methods copy state in and out,
 * and the overrides plug into the base connection's credential-override and default-credential
 * flow.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.Xml.Serialization;
    using System.Linq;
    [System.SerializableAttribute()]
    public partial class CredentialsConnection : BaseConnection
    {
        /// <summary>
        /// Raw value last assigned to HostCredentialSource. The property's getter can report
        /// MyAccountSettings while this field still holds Default, so code in this class that needs
        /// the effective source should read the property, not this field.
        /// </summary>
        private CredentialHostResolvingSource hostCredentialSource;
        /// <summary>
        /// Raw value last assigned to HostSource. The property's getter ignores it entirely while
        /// UseMyAccountSettingsForHost is true, so a value stored here only becomes visible once
        /// that flag is false.
        /// </summary>
        private CredentialHostResolvingSource hostSource;

        /// <summary>
        /// Key string passed to every EncryptBasic and DecryptBasic call in this class. It is
        /// static and fixed, so all instances encrypt with the same key, and every Safe-prefixed
        /// value is tied to it. If this return value changed, ciphertext saved earlier would no
        /// longer decrypt to its original text through the plaintext getters.
        /// </summary>
        private static string passphrase
        {
            get
            {
                return "<passphrase>";
            }
        }

        /// <summary>
        /// XmlSerializer calls this parameterless constructor and then assigns only the elements
        /// present in the document, so every value set here is what an omitted element ends up as.
        /// Each assignment mirrors the member's DefaultValue attribute, which XmlSerializer uses to
        /// skip writing a value that equals it. Changing a default means changing both places.
        /// Otherwise a saved value equal to the old attribute is skipped on write and comes back as
        /// the new constructor value.
        /// </summary>
        public CredentialsConnection()
            : base()
        {
            // Starts as true, matching its DefaultValue attribute, so a document that omits the
            // element leaves it true rather than false.
            this.CanUseInsecure = true;
            // Password is assigned through its encrypting setter, which turns an empty string into
            // an empty SafePassword without calling EncryptBasic. The other plaintext secrets
            // assigned below behave the same way.
            this.Password = string.Empty;
            this.Domain = string.Empty;
            this.UserName = string.Empty;

            this.KeepassDatabase = string.Empty;
            this.KeepassName = string.Empty;
            this.KeepassUuid = string.Empty;

            this.HubWebUrl = string.Empty;
            this.HubCredentialID = string.Empty;
            this.HubCredentialName = string.Empty;
            this.HubPassword = string.Empty;
            // Port defaults in this constructor (443 here, later 7272, 9119, 10001 and 9999) each
            // equal the number in the matching DefaultValue attribute, so a saved instance that
            // keeps them writes no element for them.
            this.HubPort = 443;
            
            this.LastPassAccountName = string.Empty;
            this.LastPassName = string.Empty;
            this.LastPassUuid = string.Empty;
            this.LastPassSafePassword = string.Empty;

            this.PasswordBoxAccountName = string.Empty;
            this.PasswordBoxName = string.Empty;
            this.PasswordBoxUuid = string.Empty;
            this.PasswordBoxSafePassword = string.Empty;

            this.OnePasswordUsername = string.Empty;
            this.OnePasswordDatabase = string.Empty;
            this.OnePasswordName = string.Empty;
            this.OnePasswordUuid = string.Empty;
            this.OnePasswordDatabaseSafePassword = string.Empty;
            this.OnePasswordSecretKey = string.Empty;
            this.OnePasswordAccountId = string.Empty;
            this.OnePasswordAccountName = string.Empty;
            this.OnePasswordWebUrl = string.Empty;
            
            this.PasswordVaultManagerName = string.Empty;
            this.PasswordVaultManagerUuid = string.Empty;

            this.PasswordSafeTitle = string.Empty;
            this.PasswordSafeGroup = string.Empty;
            this.PasswordSafeUuid = string.Empty;
            this.PasswordSafeDatabase = string.Empty;
            
            this.PMProResourceID = string.Empty;
            this.PMProAccountID = string.Empty;
            this.PMProResourceName = string.Empty;
            this.PMProAccountName = string.Empty;
            this.PMProAuthToken = string.Empty;
            this.PMProDomainOverride = string.Empty;
            this.PMProWebUrl = string.Empty;
            this.PMProPort = 7272;

            this.ConnectionSubType = string.Empty;

            this.WebFillerPort = 9999;

            this.CredentialManagerEntry = string.Empty;

            this.AuthAnvilPasswordServerWebUrl = string.Empty;
            this.AuthAnvilPasswordServerCertificatePath = string.Empty;
            this.AuthAnvilPasswordServerCertificatePathMac = string.Empty;
            this.AuthAnvilPasswordServerPassword = string.Empty;
            this.AuthAnvilPasswordServerPasswordGuid = string.Empty;
            this.AuthAnvilPasswordServerUsername = string.Empty;
            // Starts at 1 rather than 0, matching its DefaultValue attribute, so an omitted
            // element reads back as 1.
            this.AuthAnvilPasswordServerOrganizationID = 1;
            this.AuthAnvilPasswordServerCredentialName = string.Empty;
            this.AuthAnvilPasswordServerPrivateVaultKey = string.Empty;
            this.AuthAnvilPasswordServerListMode = AuthAnvilPasswordServerListMode.Public;

            this.SecretServerSecretId = string.Empty;
            this.SecretServerUsername = string.Empty;
            this.SecretServerUsernameField = string.Empty;
            this.SecretServerOrganization = string.Empty;
            this.SecretServerDomain = string.Empty;
            this.SecretServerDomainField = string.Empty;
            this.SecretServerFilter = string.Empty;
            this.SecretServerWebUrl = string.Empty;
            this.SecretServerTemplate = string.Empty;
            this.SecretServerName = string.Empty;
            this.SecretServerPrivateKeyModeUsername = string.Empty;
            this.SecretServerPrivateKeyModeDomain = string.Empty;
            this.SecretServerPrivateKeyModePassword = string.Empty;
            this.SecretServerPasswordField = string.Empty;

            this.PasswordstateWebUrl = string.Empty;
            this.PasswordstatePort = 9119;
            this.PasswordstatePasswordListName = string.Empty;
            this.PasswordstatePasswordListCustomImage = string.Empty;
            // -1 is the starting value for the numeric list and item IDs here and for the
            // PassPortal and StickyPassword IDs further down, matching the -1 in their
            // DefaultValue attributes.
            this.PasswordstatePasswordListID = -1;
            this.PasswordstatePasswordName = string.Empty;
            this.PasswordstatePasswordID = -1;
            this.PasswordstateIsSystemApiKey = false;
            // Assigned to the ciphertext field directly rather than through PasswordstateAPIKey.
            // For an empty string both routes leave the same empty value.
            this.SafePasswordstateAPIKey = string.Empty;
            this.PasswordstateUsername = string.Empty;
            this.PasswordstateDomain = string.Empty;
            this.PasswordstatePassword = string.Empty;
            this.PasswordstateAPIMode = PasswordStateApiMode.Standard;

            this.PassPortalUsername = string.Empty;
            this.PassPortalPassword = string.Empty;
            this.PassPortalOrganizationPassphrase = string.Empty;
            this.PassPortalUrl = string.Empty;
            this.PassPortalEndPoint = string.Empty;
            this.PassPortalPasswordID = -1;
            this.PassPortalPasswordClientID = -1;
            this.PassPortalPasswordUserName = string.Empty;
            this.PassPortalPasswordClientName = string.Empty;
            this.PassPortalPasswordDescription = string.Empty;
            this.PassPortalPasswordCredentialName = string.Empty;

            this.PleasantPasswordServerWebUrl = string.Empty;
            this.PleasantPasswordServerPort = 10001;
            this.PleasantPasswordServerUserName = string.Empty;
            this.PleasantPasswordServerCredentialName = string.Empty;
            this.PleasantPasswordServerCredentialID = string.Empty;
            this.SafePleasantPasswordServerPassword = string.Empty;

            this.ZohoVaultUsername = string.Empty;
            this.ZohoVaultPassword = string.Empty;
            this.ZohoVaultPassphrase = string.Empty;
            this.ZohoVaultAccountName = string.Empty;
            this.ZohoVaultAccountID = string.Empty;

            this.StickyPasswordUsername = string.Empty;
            this.StickyPasswordPassword = string.Empty;
            this.StickyPasswordAccountName = string.Empty;
            this.StickyPasswordAccountId = -1;
            this.StickyPasswordCredentialUsername = string.Empty;

            this.CustomScript = string.Empty;
            this.CustomCredentialLinkID = string.Empty;
            this.CustomScriptParameter1 = string.Empty;
            this.CustomScriptParameter2 = string.Empty;
            this.CustomScriptParameter3 = string.Empty;
            this.CustomScriptParameter4 = string.Empty;
            this.CustomScriptParameter5 = string.Empty;
           
            // Sets the ciphertext field directly. ConnectionString reads it back as empty because
            // its getter short-circuits on an empty value.
            this.SafeConnectionString = string.Empty;

            this.MatesoPasswordSafeHost = string.Empty;
            this.MatesoPasswordSafeDatabase = string.Empty;
            this.MatesoPasswordSafePassword = string.Empty;
            this.MatesoPasswordSafeUsername = string.Empty;
            this.MatesoPasswordSafeSelectedPassword = string.Empty;
            this.MatesoPasswordSafeSelectedPasswordID = string.Empty;
            this.SafeMatesoPasswordSafePassword = string.Empty;

            // NoKey together with a true PrivateKeyPromptForPassPhrase and an empty passphrase
            // means that ToDataPrivateKey on a fresh instance reports that the passphrase should
            // be prompted for.
            this.PrivateKeyType = PrivateKeyType.NoKey;
            this.PrivateKeyFileName = string.Empty;
            this.PrivateKeyData = string.Empty;
            this.PrivateKeyPassPhrase = string.Empty;
            this.PrivateKeyPromptForPassPhrase = true;
            this.PrivateKeyOverrideUsername = string.Empty;
            this.SafePrivateKeyOverridePassword = string.Empty;

            this.CyberArkAimApplicationId = string.Empty;
            this.CyberArkAimUrl = string.Empty;
            this.CyberArkAimWebServiceUrl = string.Empty;
            this.CyberArkAimUsername = string.Empty;
            this.CyberArkAimSafeName = string.Empty;
            this.CyberArkAimFolder = string.Empty;
            this.CyberArkAimObject = string.Empty;
            this.CyberArkUrl = string.Empty;
            this.CyberArkUsername = string.Empty;
            this.CyberArkPassword = string.Empty;
            this.CyberArkKeywords = string.Empty;
            this.CyberArkSafeName = string.Empty;
            this.CyberArkVirtualDirectoryName = string.Empty;
            this.CyberArkDomainCustomField = string.Empty;

            this.OTPKey = string.Empty;
            // OTP settings start at a time step of 30, six-digit codes and SHA1, each matching its
            // attribute; OTPKey starts empty, so SafeOTPKey stays empty.
            this.OTPTimeStep = 30;
            this.OTPCodeSize = OTPCodeSize.Six;
            this.OTPHashAlgorithm = OTPHashAlgorithm.SHA1;
            this.OTPQRCodeAccountName = string.Empty;
            this.OTPQRCodeApplicationName = string.Empty;

            this.MnemonicPassword = string.Empty;

            // PasswordList starts as null rather than as an empty array. GetPasswordListItem and
            // CloneLocalVariables both treat null explicitly, so either state is accepted.
            this.PasswordList = null;
            this.PasswordListItemId = string.Empty;
            this.PasswordListSortPriority = PasswordListSortPriority.Default;

            this.TeamPassHost = string.Empty;
            this.TeamPassApiKey = string.Empty;
            this.TeamPassUsername = string.Empty;

            this.TrueKeyEmail = string.Empty;
            this.TrueKeyPassword = string.Empty;
            this.TrueKeyAccountTitle = string.Empty;
            this.TrueKeyAccountID = string.Empty;

            this.RoboFormEmail = string.Empty;
            this.RoboFormPassword = string.Empty;
            this.RoboFormAccountName = string.Empty;
            this.RoboFormUsernameKey = string.Empty;
            this.RoboFormDomainKey = string.Empty;
            this.RoboFormPasswordKey = string.Empty;

            this.DPSServer = string.Empty;
            this.DPSUsername = string.Empty;
            this.DPSPassword = string.Empty;
            this.DPSRepositoryID = string.Empty;
            this.DPSRepositoryName = string.Empty;
            this.DPSCredentialName = string.Empty;
            this.DPSCredentialId = string.Empty;

            this.DaldevelHubServer = string.Empty;
            this.DaldevelHubUsername = string.Empty;
            this.DaldevelHubPassword = string.Empty;
            this.DaldevelHubRepositoryName = string.Empty;
            this.DaldevelHubRepositoryID = string.Empty;
            this.DaldevelHubEntryName = string.Empty;
            this.DaldevelHubEntryID = string.Empty;

            this.BitwardenEmail = string.Empty;
            this.BitwardenPassword = string.Empty;
            this.BitwardenAccountName = string.Empty;
            this.BitwardenAccountId = string.Empty;
        }

        /// <summary>
        /// DefaultValue("") makes XmlSerializer omit this element while it holds an empty string;
        /// the constructor seeds the same empty string, so the value survives a write and read
        /// unchanged.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string AuthAnvilPasswordServerCertificatePath { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string AuthAnvilPasswordServerCertificatePathMac { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string AuthAnvilPasswordServerCredentialName { get; set; }

        /// <summary>
        /// The enum default is written as an attribute argument and also assigned in the
        /// constructor, so an instance read from a document without this element holds Public.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(AuthAnvilPasswordServerListMode.Public)]
        public AuthAnvilPasswordServerListMode AuthAnvilPasswordServerListMode { get; set; }

        [System.ComponentModel.DefaultValueAttribute(1)]
        public int AuthAnvilPasswordServerOrganizationID { get; set; }
      
        /// <summary>
        /// Plaintext view of SafeAuthAnvilPasswordServerPassword, excluded from XML so only the
        /// ciphertext is written. The getter returns an empty string for a null or empty ciphertext
        /// without calling DecryptBasic. The setter stores an empty string for null or empty input,
        /// so an unset secret round-trips as empty, not as encrypted empty text. Each read decrypts
        /// again; nothing is cached.
        /// </summary>
        [XmlIgnore()]
        public string AuthAnvilPasswordServerPassword
        {
            get
            {
                if (String.IsNullOrEmpty(SafeAuthAnvilPasswordServerPassword))
                {
                    return string.Empty;
                }
                // Decrypts with the class passphrase on every read, so callers that read this in a
                // loop pay the decryption cost each time.
                return  Managers.EncryptionManager.DecryptBasic(SafeAuthAnvilPasswordServerPassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeAuthAnvilPasswordServerPassword = string.Empty;
                }
                else
                {
                    // Non-empty input is encrypted at assignment, so the ciphertext property
                    // always holds either an empty string or EncryptBasic output produced with
                    // this class's passphrase.
                    SafeAuthAnvilPasswordServerPassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string AuthAnvilPasswordServerPasswordGuid { get; set; }
        
        /// <summary>
        /// Plaintext view of SafeAuthAnvilPasswordServerPrivateVaultKey, with the same empty-in,
        /// empty-out handling as the password above it; only the ciphertext reaches XML.
        /// </summary>
        [XmlIgnore()]
        public string AuthAnvilPasswordServerPrivateVaultKey
        {
            get
            {
                if (String.IsNullOrEmpty(SafeAuthAnvilPasswordServerPrivateVaultKey))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeAuthAnvilPasswordServerPrivateVaultKey, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeAuthAnvilPasswordServerPrivateVaultKey = string.Empty;
                }
                else
                {
                    SafeAuthAnvilPasswordServerPrivateVaultKey = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string AuthAnvilPasswordServerUsername { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string AuthAnvilPasswordServerWebUrl { get; set; }
             
        [System.ComponentModel.DefaultValueAttribute("")]
        public string BitwardenAccountId { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string BitwardenAccountName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool BitwardenAlwaysPromptForPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool BitwardenAlwaysPromptWithList { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string BitwardenEmail { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string BitwardenCustomUrl { get; set; }

        [System.ComponentModel.DefaultValueAttribute(BitwardenHostMode.Default)]
        public BitwardenHostMode BitwardenHostMode { get; set; }

        /// <summary>
        /// Plaintext view of SafeBitwardenPassword. Assigning null or an empty string clears the
        /// ciphertext rather than encrypting an empty value.
        /// </summary>
        [XmlIgnore()]
        public string BitwardenPassword
        {
            get
            {
                if (String.IsNullOrEmpty(SafeBitwardenPassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeBitwardenPassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeBitwardenPassword = string.Empty;
                }
                else
                {
                    SafeBitwardenPassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// Default true here and in the constructor, so an omitted element reads back as true.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool CanUseInsecure { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string ClearTextConnectionString { get; set; }
        
        /// <summary>
        /// Plaintext view of SafeConnectionString. CopyDataConnectionString writes through this
        /// setter, so the incoming text is encrypted, and ToDataConnectionString reads through the
        /// getter, so it hands out decrypted text.
        /// </summary>
        [XmlIgnore()]
        public string ConnectionString
        {
            get
            {
                if (String.IsNullOrEmpty(SafeConnectionString))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeConnectionString, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeConnectionString = string.Empty;
                }
                else
                {
                    SafeConnectionString = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string ConnectionSubType { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string CredentialManagerEntry { get; set; }

        /// <summary>
        /// Selects how the credential is resolved. It drives IsEmptyEmbeddedCredentials, the label
        /// from GetCredentialType and the private-key branch of CopyOverrideCredentials. Default is
        /// the embedded user name, domain and password stored on this object.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(CredentialResolverConnectionType.Default)]
        public CredentialResolverConnectionType CredentialType { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CustomCredentialLinkID { get; set; }

        [System.ComponentModel.DefaultValueAttribute(CustomCredentialMode.PowerShell)]
        public CustomCredentialMode CustomCredentialMode { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string CustomScript { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string CustomScriptParameter1 { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string CustomScriptParameter2 { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string CustomScriptParameter3 { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string CustomScriptParameter4 { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string CustomScriptParameter5 { get; set; }

        /// <summary>
        /// Plaintext view of CyberArkAimSafeApplicationId. This ciphertext field takes the Safe
        /// marker mid-name rather than as a prefix, so renaming either property must keep the pair
        /// matched.
        /// </summary>
        [XmlIgnore()]
        public string CyberArkAimApplicationId
        {
            get
            {
                if (String.IsNullOrEmpty(CyberArkAimSafeApplicationId))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(CyberArkAimSafeApplicationId, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    CyberArkAimSafeApplicationId = string.Empty;
                }
                else
                {
                    CyberArkAimSafeApplicationId = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkAimFolder { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkAimObject { get; set; }

        /// <summary>
        /// Ciphertext behind CyberArkAimApplicationId, and the value XmlSerializer actually writes.
        /// Assigning plain text here directly would later be fed to DecryptBasic by the getter.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkAimSafeApplicationId { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkAimSafeName { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkAimUrl { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool CyberArkAimUseMyAccountSettings { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkAimUsername { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkAimWebServiceUrl { get; set; }

        [System.ComponentModel.DefaultValueAttribute(CyberArkApiVersion.Default)]
        public CyberArkApiVersion CyberArkApiVersion { get; set; }

        [System.ComponentModel.DefaultValueAttribute(CyberArkAuthenticationMode.CyberArk)]
        public CyberArkAuthenticationMode CyberArkAuthenticationMode { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkDomainCustomField { get; set; }

        [System.ComponentModel.DefaultValueAttribute(CyberArkDomainField.Default)]
        public CyberArkDomainField CyberArkDomainField { get; set; }

        [System.ComponentModel.DefaultValueAttribute(CyberArkDomainSearchMethod.Default)]
        public CyberArkDomainSearchMethod CyberArkDomainSearchMethod { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkKeywords { get; set; }

        /// <summary>
        /// Plaintext view of CyberArkSafePassword, encrypted on set and decrypted on each get, with
        /// empty or null mapped to an empty string.
        /// </summary>
        [XmlIgnore()]
        public string CyberArkPassword
        {
            get
            {
                if (String.IsNullOrEmpty(CyberArkSafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(CyberArkSafePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    CyberArkSafePassword = string.Empty;
                }
                else
                {
                    CyberArkSafePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkSafeName { get; set; }

        /// <summary>
        /// Ciphertext behind CyberArkPassword. It is serialized, and an empty string means no
        /// password is stored.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkSafePassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkUrl { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool CyberArkUseMyAccountSettings { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkUsername { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string CyberArkVirtualDirectoryName { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DashlaneAccountID { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string DashlaneAccountName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DashlaneAlwaysPromptWithList { get; set; }

        /// <summary>
        /// Plaintext view of SafeDashlanePassword, with the same empty handling as the other
        /// encrypted members.
        /// </summary>
        [XmlIgnore()]
        public string DashlanePassword
        {
            get
            {
                if (String.IsNullOrEmpty(SafeDashlanePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeDashlanePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeDashlanePassword = string.Empty;
                }
                else
                {
                    SafeDashlanePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// Plaintext view of SafeDashlaneUKI, encrypted with the same passphrase as the passwords.
        /// </summary>
        [XmlIgnore()]
        public string DashlaneUKI
        {
            get
            {
                if (String.IsNullOrEmpty(SafeDashlaneUKI))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeDashlaneUKI, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeDashlaneUKI = string.Empty;
                }
                else
                {
                    SafeDashlaneUKI = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DashlaneUseMyAccountSettings { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DashlaneUsername { get; set; }

        /// <summary>
        /// Data provider and source types travel together with ConnectionString through
        /// CopyDataConnectionString and ToDataConnectionString.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(ConnectionStringDataProviderType.SqlDataProvider)]
        public ConnectionStringDataProviderType DataProviderType { get; set; }

        [System.ComponentModel.DefaultValueAttribute(ConnectionStringDataSourceType.SqlDataSource)]
        public ConnectionStringDataSourceType DataSourceType { get; set; }

        /// <summary>
        /// The property initializer runs before the constructor body and sets Inherit, the same
        /// value the attribute names, so an omitted element reads back as Inherit.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(DefaultEntryAction.Inherit)]
        public DefaultEntryAction DefaultAction { get; set; } = DefaultEntryAction.Inherit;

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DaldevelHubAlwaysAskForPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DaldevelHubAlwaysPromptWithList { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DaldevelHubEntryID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DaldevelHubEntryName { get; set; }

        /// <summary>
        /// Plaintext view of DaldevelHubSafePassword, declared a few members further down.
        /// </summary>
        [XmlIgnore()]
        public string DaldevelHubPassword
        {
            get
            {
                if (String.IsNullOrEmpty(DaldevelHubSafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(DaldevelHubSafePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    DaldevelHubSafePassword = string.Empty;
                }
                else
                {
                    DaldevelHubSafePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DaldevelHubRepositoryID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DaldevelHubRepositoryName { get; set; }

        /// <summary>
        /// Ciphertext behind DaldevelHubPassword. XmlSerializer writes this value, and an empty
        /// string means none is stored.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string DaldevelHubSafePassword { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string DaldevelHubServer { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DaldevelHubUseMyAccountSettings { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DaldevelHubUsername { get; set; }
        
        /// <summary>
        /// Combined with UserName by GetCredentialType for the Default type.
        /// SetDefaultDomainCredentials writes it when a default domain is supplied.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string Domain { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DPSAlwaysAskPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DPSAlwaysPromptWithList { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DPSCredentialId { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DPSCredentialName { get; set; }

        /// <summary>
        /// Plaintext view of DPSSafePassword. Null or empty input clears it.
        /// </summary>
        [XmlIgnore()]
        public string DPSPassword
        {
            get
            {
                if (String.IsNullOrEmpty(DPSSafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(DPSSafePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    DPSSafePassword = string.Empty;
                }
                else
                {
                    DPSSafePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DPSRepositoryID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DPSRepositoryName { get; set; }

        /// <summary>
        /// Ciphertext behind DPSPassword. It is serialized as is.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string DPSSafePassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DPSServer { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DPSUseAzureADAuthentication { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DPSUseMyAccountSettings { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string DPSUsername { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DPSUseWindowsAuthentication { get; set; }
        
        /// <summary>
        /// Reports the effective host-credential source. When the stored value is Default and
        /// either UseMyAccountSettings or PMProUseMyAccountSettings is true, it returns
        /// MyAccountSettings; any other stored value is returned unchanged whatever those flags
        /// say. Example: stored Default with PMProUseMyAccountSettings true yields
        /// MyAccountSettings, while a stored non-Default value wins even with both flags true.
        /// XmlSerializer reads this getter when writing, so such an instance is saved with
        /// MyAccountSettings here, while the flags themselves are never written because their
        /// Specified properties return false.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(CredentialHostResolvingSource.Default)]
        public CredentialHostResolvingSource HostCredentialSource
        {
            get
            {
                // Only the Default value is open to substitution, so an explicit choice made
                // through the setter is never overridden by the two flags.
                if (hostCredentialSource == CredentialHostResolvingSource.Default)
                {
                    if (this.UseMyAccountSettings || this.PMProUseMyAccountSettings)
                    {
                        return CredentialHostResolvingSource.MyAccountSettings;
                    }
                }
                return hostCredentialSource;
            }
            set
            {
                this.hostCredentialSource = value;
            }
        }
        
        /// <summary>
        /// Effective host source. Unlike HostCredentialSource, it lets UseMyAccountSettingsForHost
        /// override any stored value, not only Default. With the flag true the getter returns
        /// MyAccountSettings even if hostSource holds something else, and that stored value
        /// reappears as soon as the flag is cleared.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(CredentialHostResolvingSource.Default)]
        public CredentialHostResolvingSource HostSource
        {
            get
            {
                if (this.UseMyAccountSettingsForHost)
                {
                    return CredentialHostResolvingSource.MyAccountSettings;
                }
                return this.hostSource;
            }
            set
            {
                this.hostSource = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string HubCredentialID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string HubCredentialName { get; set; }

        /// <summary>
        /// Plaintext view of HubSafePassword, with empty or null mapped to an empty string in both
        /// directions.
        /// </summary>
        [XmlIgnore()]
        public string HubPassword
        {
            get
            {
                if (String.IsNullOrEmpty(HubSafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(HubSafePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    HubSafePassword = string.Empty;
                }
                else
                {
                    HubSafePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// Port 443 here and in the constructor, so the element is written only when another port
        /// is set.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(443)]
        public int HubPort { get; set; }

        /// <summary>
        /// Ciphertext behind HubPassword, written to XML in place of the plaintext.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string HubSafePassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string HubUserName { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string HubWebUrl { get; set; }
        
        /// <summary>
        /// True only when the type is Default and UserName is null or empty; every other credential
        /// type yields false even with an empty user name. It has only a getter, so XmlSerializer,
        /// which handles read-write properties, does not write it.
        /// </summary>
        public bool IsEmptyEmbeddedCredentials
        {
            get
            {
                if (this.CredentialType == CredentialResolverConnectionType.Default)
                    return string.IsNullOrEmpty(this.UserName);
                else
                    return false;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string KeepassDatabase { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string KeepassFilter { get; set; }

        [System.ComponentModel.DefaultValueAttribute(KeePassMethod.Default)]
        public KeePassMethod KeePassMethod { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string KeepassName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(DefaultBoolean.Default)]
        public DefaultBoolean KeePassNameFilteringCaseSensitive { get; set; }

        [System.ComponentModel.DefaultValueAttribute(KeePassNameFilteringMode.Default)]
        public KeePassNameFilteringMode KeePassNameFilteringMode { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string KeepassUuid { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string LastPassAccountName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool LastPassAlwaysPromptForPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool LastPassAlwaysPromptWithList { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool LastPassForceResetPasswordOnAlwaysAsk { get; set; }

        [System.ComponentModel.DefaultValueAttribute(LastPassModeType.CredentialRedirection)]
        public LastPassModeType LastPassMode { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string LastPassName { get; set; }

        /// <summary>
        /// Plaintext view of LastPassSafePassword. ClearAllCredentials empties it through this
        /// setter, which clears the ciphertext.
        /// </summary>
        [XmlIgnore()]
        public string LastPassPassword
        {
            get
            {
                if (String.IsNullOrEmpty(LastPassSafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(LastPassSafePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    LastPassSafePassword = string.Empty;
                }
                else
                {
                    LastPassSafePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// Ciphertext behind LastPassPassword. It is serialized, and an empty string means no
        /// password is stored.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string LastPassSafePassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool LastPassTrustThisDevice { get; set; }

        [System.ComponentModel.DefaultValueAttribute(LastPassTwoFactorAuthenticationType.None)]
        public LastPassTwoFactorAuthenticationType LastPassTwoFactorAuthenticationMode { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string LastPassUuid { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool MatesoPasswordSafeAlwaysAskPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool MatesoPasswordSafeAlwaysPromptWithList { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string MatesoPasswordSafeDatabase { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string MatesoPasswordSafeHost { get; set; }

        /// <summary>
        /// Plaintext view of SafeMatesoPasswordSafePassword, declared among the Safe-prefixed
        /// members near the end of the class.
        /// </summary>
        [XmlIgnore()]
        public string MatesoPasswordSafePassword
        {
            get
            {
                if (String.IsNullOrEmpty(SafeMatesoPasswordSafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeMatesoPasswordSafePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeMatesoPasswordSafePassword = string.Empty;
                }
                else
                {
                    SafeMatesoPasswordSafePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string MatesoPasswordSafeSelectedPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string MatesoPasswordSafeSelectedPasswordID { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool MatesoPasswordSafeUseMyAccountSettings { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string MatesoPasswordSafeUsername { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string MnemonicPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string OnePasswordAccountId { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string OnePasswordAccountName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool OnePasswordAlwaysPromptForPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string OnePasswordDatabase { get; set; }

        /// <summary>
        /// Plaintext view of OnePasswordDatabaseSafePassword. ClearAllCredentials empties it
        /// through this setter.
        /// </summary>
        [XmlIgnore()]
        public string OnePasswordDatabasePassword
        {
            get
            {
                if (String.IsNullOrEmpty(OnePasswordDatabaseSafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(OnePasswordDatabaseSafePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    OnePasswordDatabaseSafePassword = string.Empty;
                }
                else
                {
                    OnePasswordDatabaseSafePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string OnePasswordDatabaseSafePassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute(OnePasswordModeType.CredentialRedirection)]
        public OnePasswordModeType OnePasswordMode { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string OnePasswordName { get; set; }

        /// <summary>
        /// Ciphertext behind OnePasswordSecretKey. It is the serialized form.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string OnePasswordSafeSecretKey { get; set; }

        /// <summary>
        /// Plaintext view of OnePasswordSafeSecretKey. Unlike the other encrypted members, its
        /// setter tests IsNullOrWhiteSpace, so input made only of spaces or tabs clears the stored
        /// key instead of being encrypted.
        /// </summary>
        [XmlIgnore()]
        public string OnePasswordSecretKey
        {
            get
            {
                if (String.IsNullOrEmpty(OnePasswordSafeSecretKey))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(OnePasswordSafeSecretKey, passphrase);
            }
            set
            {
                // A value such as "   " lands here and empties the ciphertext, so a later read
                // returns an empty string rather than the spaces.
                if (string.IsNullOrWhiteSpace(value))
                {
                    OnePasswordSafeSecretKey = string.Empty;
                }
                else
                {
                    OnePasswordSafeSecretKey = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string OnePasswordUsername { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string OnePasswordUuid { get; set; }

        [System.ComponentModel.DefaultValueAttribute(OnePasswordWebEndpoint.Default)]
        public OnePasswordWebEndpoint OnePasswordWebEndpoint { get; set; }

        [System.ComponentModel.DefaultValueAttribute(OnePasswordWebHostMode.Default)]
        public OnePasswordWebHostMode OnePasswordWebHostMode { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string OnePasswordWebUrl { get; set; }
                
        [System.ComponentModel.DefaultValueAttribute("")]
        public string OTPQRCodeAccountName { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string OTPQRCodeApplicationName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(OTPCodeSize.Six)]
        public OTPCodeSize OTPCodeSize { get; set; }

        [System.ComponentModel.DefaultValueAttribute(OTPHashAlgorithm.SHA1)]
        public OTPHashAlgorithm OTPHashAlgorithm { get; set; }

        /// <summary>
        /// Plaintext view of SafeOTPKey, the only OTP setting kept encrypted; time step, code size
        /// and hash algorithm are plain serialized values.
        /// </summary>
        [XmlIgnore()]
        public string OTPKey
        {
            get
            {
                if (String.IsNullOrEmpty(SafeOTPKey))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeOTPKey, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeOTPKey = string.Empty;
                }
                else
                {
                    SafeOTPKey = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// The time step is a plain int with 30 as both the attribute and the constructor default.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(30)]
        public int OTPTimeStep { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PassPortalEndPoint { get; set; }

        [System.ComponentModel.DefaultValueAttribute(PassPortalHostMode.Default)]
        public PassPortalHostMode PassPortalHostMode { get; set; }

        /// <summary>
        /// Plaintext view of SafePassPortalOrganizationPassphrase, encrypted with this class's own
        /// passphrase key.
        /// </summary>
        [XmlIgnore()]
        public string PassPortalOrganizationPassphrase
        {
            get
            {
                if (String.IsNullOrEmpty(SafePassPortalOrganizationPassphrase))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafePassPortalOrganizationPassphrase, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassPortalOrganizationPassphrase = string.Empty;
                }
                else
                {
                    SafePassPortalOrganizationPassphrase = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// Plaintext view of SafePassPortalPassword, with the same empty handling as the other
        /// encrypted members.
        /// </summary>
        [XmlIgnore()]
        public string PassPortalPassword
        {
            get
            {
                if (String.IsNullOrEmpty(SafePassPortalPassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafePassPortalPassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassPortalPassword = string.Empty;
                }
                else
                {
                    SafePassPortalPassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// Both PassPortal numeric IDs start at -1 here and in the constructor, so they are written
        /// only once set to another value.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int PassPortalPasswordClientID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PassPortalPasswordClientName { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PassPortalPasswordCredentialName { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PassPortalPasswordDescription { get; set; }

        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int PassPortalPasswordID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PassPortalPasswordUserName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PassPortalPromptForOrganizationPassphrase { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PassPortalPromptWithPasswordList { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PassPortalUrl { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PassPortalUsername { get; set; }

        /// <summary>
        /// Plaintext view of SafePassword, the embedded password used with UserName and Domain.
        /// ClearAllCredentials and SetDefaultPasswordCredentials both write through this setter, so
        /// either one updates the ciphertext.
        /// </summary>
        [XmlIgnore()]
        public string Password
        {
            get
            {
                if (String.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordBoxAccountName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PasswordBoxAlwaysPromptForPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PasswordBoxAlwaysPromptWithList { get; set; }

        [System.ComponentModel.DefaultValueAttribute(PasswordBoxModeType.CredentialRedirection)]
        public PasswordBoxModeType PasswordBoxMode { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordBoxName { get; set; }

        /// <summary>
        /// Plaintext view of PasswordBoxSafePassword. ClearAllCredentials empties it through this
        /// setter.
        /// </summary>
        [XmlIgnore()]
        public string PasswordBoxPassword
        {
            get
            {
                if (String.IsNullOrEmpty(PasswordBoxSafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(PasswordBoxSafePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    PasswordBoxSafePassword = string.Empty;
                }
                else
                {
                    PasswordBoxSafePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// Ciphertext behind PasswordBoxPassword. It is the serialized form.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordBoxSafePassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordBoxUuid { get; set; }

        /// <summary>
        /// Array of list items with no DefaultValue attribute. Clone replaces it with per-item
        /// copies so the original and the clone do not share items. A null array and an empty one
        /// both give GetPasswordListItem a null result for any id, and it returns the first item
        /// whose Id matches, so with duplicate ids the later ones are never found.
        /// </summary>
        public PasswordListItem[] PasswordList { get; set; }

        /// <summary>
        /// The password list's item of that id (the reveal link's parameter), or null.
        /// </summary>
        public PasswordListItem GetPasswordListItem(string id) => System.Linq.Enumerable.FirstOrDefault(PasswordList ?? new PasswordListItem[0], item => item.Id == id);
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordListItemId { get; set; }

        [System.ComponentModel.DefaultValueAttribute(PasswordListSortPriority.Default)]
        public PasswordListSortPriority PasswordListSortPriority { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordSafeDatabase { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordSafeGroup { get; set; }

        /// <summary>
        /// Excluded from XML and, unlike the encrypted secrets, has no ciphertext twin, so
        /// XmlSerializer never writes it and it exists only in memory. MemberwiseClone in Clone
        /// carries it over, and ClearAllCredentials does not reset it.
        /// </summary>
        [XmlIgnore()]
        public string PasswordSafePassPhrase { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordSafeTitle { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordSafeUuid { get; set; }

        /// <summary>
        /// Plaintext view of SafePasswordstateAPIKey. The constructor seeds the ciphertext field
        /// directly instead of going through this setter.
        /// </summary>
        [XmlIgnore()]
        public string PasswordstateAPIKey
        {
            get
            {
                if (String.IsNullOrEmpty(SafePasswordstateAPIKey))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafePasswordstateAPIKey, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePasswordstateAPIKey = string.Empty;
                }
                else
                {
                    SafePasswordstateAPIKey = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute(PasswordStateApiMode.Standard)]
        public PasswordStateApiMode PasswordstateAPIMode { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordstateDomain { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PasswordstateIsSystemApiKey { get; set; }

        /// <summary>
        /// Plaintext view of SafePasswordstatePassword, with empty or null mapped to an empty
        /// string.
        /// </summary>
        [XmlIgnore()]
        public string PasswordstatePassword
        {
            get
            {
                if (String.IsNullOrEmpty(SafePasswordstatePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafePasswordstatePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePasswordstatePassword = string.Empty;
                }
                else
                {
                    SafePasswordstatePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// Both Passwordstate numeric IDs start at -1, matching their attributes.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int PasswordstatePasswordID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordstatePasswordListCustomImage { get; set; }

        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int PasswordstatePasswordListID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordstatePasswordListName { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordstatePasswordName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(9119)]
        public int PasswordstatePort { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PasswordStateSendAPIKeyThroughHeader { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PasswordStateUseDefaultCredentials { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PasswordstateUseMyAccountSettings { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordstateUsername { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordstateWebUrl { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PasswordVaultManagerAlwaysPromptWithList { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PasswordVaultManagerAutoClose { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordVaultManagerName { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PasswordVaultManagerUuid { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PleasantPasswordServerCredentialID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PleasantPasswordServerCredentialName { get; set; }

        /// <summary>
        /// Plaintext view of SafePleasantPasswordServerPassword. ClearAllCredentials clears it
        /// together with PleasantPasswordServerUserName.
        /// </summary>
        [XmlIgnore()]
        public string PleasantPasswordServerPassword
        {
            get
            {
                if (String.IsNullOrEmpty(SafePleasantPasswordServerPassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafePleasantPasswordServerPassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePleasantPasswordServerPassword = string.Empty;
                }
                else
                {
                    SafePleasantPasswordServerPassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// The port is held as a decimal, unlike the int ports elsewhere in this class; the
        /// constructor assigns 10001.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(10001)]
        public decimal PleasantPasswordServerPort { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PleasantPasswordServerUserName { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string PleasantPasswordServerWebUrl { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PMProAccountID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PMProAccountName { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PMProAuthToken { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string PMProDomainOverride { get; set; }

        [System.ComponentModel.DefaultValueAttribute(7272)]
        public int PMProPort { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PMProResourceID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PMProResourceName { get; set; }

        /// <summary>
        /// A second flag read by HostCredentialSource: true here makes a Default host-credential
        /// source report MyAccountSettings. PMProUseMyAccountSettingsSpecified always returns
        /// false, so XmlSerializer never writes this flag.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PMProUseMyAccountSettings { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string PMProWebUrl { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PrivateKeyAutomaticallyLoadToKeyAgent { get; set; }

        /// <summary>
        /// Plaintext view of SafePrivateKeyData. It is filled from DataPrivateKey by
        /// CopyDataPrivateKey, from an override connection by CopyOverrideCredentials, and read out
        /// by ToDataPrivateKey.
        /// </summary>
        [XmlIgnore()]
        public string PrivateKeyData
        {
            get
            {
                if (String.IsNullOrEmpty(SafePrivateKeyData))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafePrivateKeyData, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePrivateKeyData = string.Empty;
                }
                else
                {
                    SafePrivateKeyData = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PrivateKeyFileName { get; set; }

        /// <summary>
        /// Plaintext view of SafePrivateKeyOverridePassword, copied in and out by the private-key
        /// mapping methods alongside PrivateKeyOverrideUsername.
        /// </summary>
        [XmlIgnore()]
        public string PrivateKeyOverridePassword
        {
            get
            {
                if (String.IsNullOrEmpty(SafePrivateKeyOverridePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafePrivateKeyOverridePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePrivateKeyOverridePassword = string.Empty;
                }
                else
                {
                    SafePrivateKeyOverridePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string PrivateKeyOverrideUsername { get; set; }

        /// <summary>
        /// Plaintext view of SafePrivateKeyPassPhrase. Whether it is empty decides whether the
        /// Data* mapping methods keep PrivateKeyPromptForPassPhrase true.
        /// </summary>
        [XmlIgnore()]
        public string PrivateKeyPassPhrase
        {
            get
            {
                if (String.IsNullOrEmpty(SafePrivateKeyPassPhrase))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafePrivateKeyPassPhrase, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePrivateKeyPassPhrase = string.Empty;
                }
                else
                {
                    SafePrivateKeyPassPhrase = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// True by default here and in the constructor. The Data* mapping methods keep it true only
        /// while no passphrase is stored, whereas CopyOverrideCredentials copies the source's flag
        /// as is.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool PrivateKeyPromptForPassPhrase { get; set; }

        [System.ComponentModel.DefaultValueAttribute(PrivateKeyType.NoKey)]
        public PrivateKeyType PrivateKeyType { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PromptForCredential { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool PromptForPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string RoboFormAccountName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool RoboFormAlwaysPromptForPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool RoboFormAlwaysPromptWithList { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string RoboFormDomainKey { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string RoboFormEmail { get; set; }

        /// <summary>
        /// Plaintext view of SafeRoboFormPassword, encrypted on set and decrypted on each get.
        /// </summary>
        [XmlIgnore()]
        public string RoboFormPassword
        {
            get
            {
                if (String.IsNullOrEmpty(SafeRoboFormPassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeRoboFormPassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeRoboFormPassword = string.Empty;
                }
                else
                {
                    SafeRoboFormPassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string RoboFormPasswordKey { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string RoboFormUsernameKey { get; set; }

        /// <summary>
        /// From here on, the Safe-prefixed members are the ciphertext halves of the plaintext
        /// properties above; these are the values XmlSerializer writes. Each holds either an empty
        /// string or EncryptBasic output under this class's passphrase, so assigning them directly
        /// is only meaningful with ciphertext produced by that same key.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeAuthAnvilPasswordServerPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeAuthAnvilPasswordServerPrivateVaultKey { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeBitwardenPassword { get; set; }

        /// <summary>
        /// Ciphertext behind ConnectionString. The constructor seeds this field directly.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeConnectionString { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeDashlanePassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeDashlaneUKI { get; set; }
     
        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeMatesoPasswordSafePassword { get; set; }

        /// <summary>
        /// Ciphertext behind OTPKey. An empty string makes OTPKey return an empty string without
        /// decrypting.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeOTPKey { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafePassPortalOrganizationPassphrase { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafePassPortalPassword { get; set; }

        /// <summary>
        /// Ciphertext behind Password. It becomes empty whenever Password is assigned null or an
        /// empty string, for example through ClearAllCredentials.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafePassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafePasswordstateAPIKey { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafePasswordstatePassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafePleasantPasswordServerPassword { get; set; }

        /// <summary>
        /// Ciphertext behind PrivateKeyData. PrivateKeyType stays a plain enum and is serialized
        /// directly.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafePrivateKeyData { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafePrivateKeyOverridePassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafePrivateKeyPassPhrase { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeRoboFormPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeSecretServerPrivateKeyModePassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeStickyPasswordPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeTrueKeyPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeZohoVaultPassphrase { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeZohoVaultPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute(SecretServerCredentialMode.Credential)]
        public SecretServerCredentialMode SecretServerCredentialMode { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerDomain { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerDomainField { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerFilter { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerName { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerOrganization { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerPasswordField { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerPrivateKeyModeDomain { get; set; }

        /// <summary>
        /// Plaintext view of SafeSecretServerPrivateKeyModePassword, paired with the plain
        /// SecretServerPrivateKeyModeUsername and SecretServerPrivateKeyModeDomain values.
        /// </summary>
        [XmlIgnore()]
        public string SecretServerPrivateKeyModePassword 
        {
            get
            {
                if (String.IsNullOrEmpty(SafeSecretServerPrivateKeyModePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeSecretServerPrivateKeyModePassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeSecretServerPrivateKeyModePassword = string.Empty;
                }
                else
                {
                    SafeSecretServerPrivateKeyModePassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerPrivateKeyModeUsername { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerSecretId { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerTemplate { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool SecretServerTrimMachineDomainAfterFirstDot { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool SecretServerUseRadiusPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerUsername { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerUsernameField { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string SecretServerWebUrl { get; set; }
        
        /// <summary>
        /// The account ID is held as a long and starts at -1 in the constructor.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public long StickyPasswordAccountId { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string StickyPasswordAccountName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool StickyPasswordAlwaysPromptForPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool StickyPasswordAlwaysPromptWithList { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string StickyPasswordCredentialUsername { get; set; }

        /// <summary>
        /// Plaintext view of SafeStickyPasswordPassword, with empty or null mapped to an empty
        /// string.
        /// </summary>
        [XmlIgnore()]
        public string StickyPasswordPassword
        {
            get
            {
                if (String.IsNullOrEmpty(SafeStickyPasswordPassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeStickyPasswordPassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeStickyPasswordPassword = string.Empty;
                }
                else
                {
                    SafeStickyPasswordPassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string StickyPasswordUsername { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string TeamPassAccount { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string TeamPassAccountID { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool TeamPassAlwaysPromptWithList { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string TeamPassApiKey { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string TeamPassHost { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool TeamPassUsePersonalCredential { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string TeamPassUsername { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string TrueKeyAccountID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string TrueKeyAccountTitle { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool TrueKeyAlwaysPromptWithList { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string TrueKeyEmail { get; set; }

        /// <summary>
        /// Plaintext view of SafeTrueKeyPassword, with the same encrypt-on-set and decrypt-on-get
        /// handling.
        /// </summary>
        [XmlIgnore()]
        public string TrueKeyPassword
        {
            get
            {
                if (String.IsNullOrEmpty(SafeTrueKeyPassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeTrueKeyPassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeTrueKeyPassword = string.Empty;
                }
                else
                {
                    SafeTrueKeyPassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// Read by HostCredentialSource: true here makes a Default host-credential source report
        /// MyAccountSettings. UseMyAccountSettingsSpecified always returns false, so XmlSerializer
        /// never writes this flag and its effect is saved only through HostCredentialSource's
        /// element.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool UseMyAccountSettings { get; set; }

        /// <summary>
        /// Read by HostSource, which reports MyAccountSettings whenever this is true, whatever
        /// hostSource holds. It is never written to XML because
        /// UseMyAccountSettingsForHostSpecified returns false.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool UseMyAccountSettingsForHost { get; set; }

        /// <summary>
        /// Embedded user name. An empty value makes IsEmptyEmbeddedCredentials true for the Default
        /// type, and GetCredentialType returns "Embedded" in that case.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string UserName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(WebBrowserApplication.Default)]
        public WebBrowserApplication WebBrowserApplication { get; set; }

        [System.ComponentModel.DefaultValueAttribute(9999)]
        public int WebFillerPort { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute("")]
        public string ZohoVaultAccountID { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string ZohoVaultAccountName { get; set; }
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ZohoVaultAlwaysPromptForPassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ZohoVaultAlwaysPromptWithList { get; set; }

        /// <summary>
        /// Plaintext view of SafeZohoVaultPassphrase, encrypted like the passwords.
        /// </summary>
        [XmlIgnore()]
        public string ZohoVaultPassphrase
        {
            get
            {
                if (String.IsNullOrEmpty(SafeZohoVaultPassphrase))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeZohoVaultPassphrase, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeZohoVaultPassphrase = string.Empty;
                }
                else
                {
                    SafeZohoVaultPassphrase = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        /// <summary>
        /// Plaintext view of SafeZohoVaultPassword, with empty or null mapped to an empty string.
        /// </summary>
        [XmlIgnore()]
        public string ZohoVaultPassword
        {
            get
            {
                if (String.IsNullOrEmpty(SafeZohoVaultPassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeZohoVaultPassword, passphrase);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeZohoVaultPassword = string.Empty;
                }
                else
                {
                    SafeZohoVaultPassword = Managers.EncryptionManager.EncryptBasic(value, passphrase);
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string ZohoVaultUsername { get; set; }

        /// <summary>
        /// Follows XmlSerializer's Specified convention: a public bool property named after a
        /// member plus "Specified" decides whether that member is written. This one always reports
        /// false, so PMProUseMyAccountSettings is never written. The empty setter discards the true
        /// XmlSerializer assigns when the element is present on read, and XmlIgnore keeps this
        /// property itself out of the output.
        /// </summary>
        [XmlIgnore()]
        public bool PMProUseMyAccountSettingsSpecified
        {
            get
            {
                return GetPMProUseMyAccountSettingsSpecified();
            }
            set { }
        }

        /// <summary>
        /// Same convention for UseMyAccountSettings: the getter's false keeps that flag out of
        /// every document XmlSerializer writes, and the setter ignores what the serializer assigns
        /// on read.
        /// </summary>
        [XmlIgnore()]
        public bool UseMyAccountSettingsSpecified
        {
            get
            {
                return GetUseMyAccountSettingsSpecified();
            }
            set { }
        }

        /// <summary>
        /// Same convention for UseMyAccountSettingsForHost, which is therefore never written.
        /// </summary>
        [XmlIgnore()]
        public bool UseMyAccountSettingsForHostSpecified
        {
            get
            {
                return GetUseMyAccountSettingsForHostSpecified();
            }
            set { }
        }
        
        /// <summary>
        /// Builds a display label for the instance's credential source. For Default it returns the
        /// user name, prefixed with the domain and a backslash when needed, or falls through to
        /// "Embedded" if the user name is empty. Five types return their enum member name, six more
        /// return fixed labels, and any other type returns "Embedded". Passing null throws when
        /// CredentialType is read.
        /// </summary>
        public static string GetCredentialType(CredentialsConnection pCredentialsConnection)
        {
            switch (pCredentialsConnection.CredentialType)
            {
                case CredentialResolverConnectionType.Default:
                    if (!string.IsNullOrEmpty(pCredentialsConnection.UserName))
                    {
                        string s = pCredentialsConnection.UserName;
                        if (!string.IsNullOrEmpty(pCredentialsConnection.UserName))
                        {
                            if ((!string.IsNullOrEmpty(pCredentialsConnection.Domain)) && (!pCredentialsConnection.UserName.Contains(@"\")))
                            {
                                s = pCredentialsConnection.Domain + @"\" + pCredentialsConnection.UserName;
                            }
                        }                        
                        return s;
                    }
                    // An empty user name for the Default type leaves the switch here and ends at
                    // the final "Embedded" return.
                    break;

                // These five share one branch that returns the enum member's own name via
                // ToString, so renaming one of those enum members also changes the label shown.
                case CredentialResolverConnectionType.KeePass:
                case CredentialResolverConnectionType.LastPass:
                case CredentialResolverConnectionType.PasswordSafe:
                case CredentialResolverConnectionType.RoboForm:
                case CredentialResolverConnectionType.PasswordBox:
                    {
                        return pCredentialsConnection.CredentialType.ToString();
                    }

                case CredentialResolverConnectionType.OnePassword:
                    {
                        return "1Password";
                    }

                case CredentialResolverConnectionType.WindowsVault:
                    {
                        return "Windows Vault";
                    }

                case CredentialResolverConnectionType.PasswordVaultManager:
                    {
                        return "Password Vault Manager";
                    }

                case CredentialResolverConnectionType.ChromePasswordManager:
                    {
                        return "Chrome Password Manager";
                    }

                case CredentialResolverConnectionType.SecretServer:
                    {
                        return "Secret Server";
                    }

                case CredentialResolverConnectionType.FirefoxPasswordManager:
                    {
                        return "Firefox Password Manager";
                    }
                // Every type not listed, PrivateKey for one, is labelled "Embedded" just like a
                // Default entry with no user name.
                default:
                    return "Embedded";
            }
            
            // Reached only through the break in the Default case, that is, for Default with a null
            // or empty user name.
            return "Embedded";
        }

        /// <summary>
        /// Runs the base clearing first, then empties only the embedded user name, password and
        /// domain, three vault passwords, the PleasantPasswordServer user name and password, and
        /// SecretServerUsername. Secrets not listed here, such as the private-key values,
        /// CyberArkPassword or PasswordSafePassPhrase, are left as they are.
        /// </summary>
        public override void ClearAllCredentials()
	    {
            // The base part runs before the local fields are cleared, so anything the base class
            // does with these values during its own clearing still sees them populated.
            base.ClearAllCredentials();
            
            this.UserName = String.Empty;
            // Assigning empty strings through the plaintext setters empties the matching
            // Safe-prefixed ciphertext, so the saved form is cleared too.
            this.Password = String.Empty;
            this.Domain = String.Empty;

            this.LastPassPassword = String.Empty;
            this.PasswordBoxPassword = String.Empty;
            this.OnePasswordDatabasePassword = String.Empty;

            this.PleasantPasswordServerUserName = String.Empty;
            this.PleasantPasswordServerPassword = String.Empty;

		    this.SecretServerUsername = String.Empty;
	    }

        /// <summary>
        /// Copies the instance with MemberwiseClone and then deep-copies PasswordList. The other
        /// members declared in this class are strings, numbers, bools and enums; strings cannot be
        /// changed in place, so sharing them does not couple the two objects. The encrypted Safe
        /// values are copied as ciphertext, without decrypting.
        /// </summary>
        public CredentialsConnection Clone()
        {
            // MemberwiseClone keeps the runtime type, so a subclass instance is cloned as that
            // subclass and the cast does not drop it.
            var result = this.MemberwiseClone() as CredentialsConnection;
            if (result != null)
                CloneLocalVariables(result);

            return result;
        }

        /// <summary>
        /// Gives the clone its own PasswordList so that replacing or modifying items on one object
        /// does not show up on the other. A null list stays null instead of becoming an empty
        /// array.
        /// </summary>
        private void CloneLocalVariables(CredentialsConnection c)
        {
            // Each item is duplicated through its own Copy method and collected into a new array
            // of the same length and order.
            c.PasswordList = (PasswordList == null) ? null : PasswordList.Select(x => x.Copy()).ToArray();
        }

        /// <summary>
        /// Backs PMProUseMyAccountSettingsSpecified and returns a constant false.
        /// </summary>
        public bool GetPMProUseMyAccountSettingsSpecified()
        {
            return false;
        }

        /// <summary>
        /// Backs UseMyAccountSettingsSpecified and returns a constant false.
        /// </summary>
        public bool GetUseMyAccountSettingsSpecified()
        {
            return false;
        }

        /// <summary>
        /// Backs UseMyAccountSettingsForHostSpecified and returns a constant false.
        /// </summary>
        public bool GetUseMyAccountSettingsForHostSpecified()
        {
            return false;
        }

        #region BCGP Mapping

        /// <summary>
        /// Loads provider type, source type and connection string from a DataConnectionString. A
        /// null argument leaves this instance unchanged.
        /// </summary>
        public void CopyDataConnectionString(DataConnectionString pDataConnectionString)
        {
            if (pDataConnectionString == null)
                return;

            this.DataProviderType = pDataConnectionString.DataProviderType;
            this.DataSourceType = pDataConnectionString.DataSourceType;
            // Goes through the encrypting setter, so the text arrives as plain text and is stored
            // as ciphertext; an empty or null value clears SafeConnectionString.
            this.ConnectionString = pDataConnectionString.ConnectionString;
        }

        /// <summary>
        /// Loads the private-key settings from a DataPrivateKey; null leaves this instance
        /// unchanged. Data, passphrase and override password pass through their encrypting setters.
        /// </summary>
        public void CopyDataPrivateKey(DataPrivateKey pDataPrivateKey)
        {
            if (pDataPrivateKey == null)
                return;

            this.PrivateKeyData = pDataPrivateKey.PrivateKeyData;
            this.PrivateKeyFileName = pDataPrivateKey.PrivateKeyFileName;
            this.PrivateKeyType = pDataPrivateKey.PrivateKeyType;
            this.PrivateKeyPassPhrase = pDataPrivateKey.PrivateKeyPassPhrase;
            this.PrivateKeyOverrideUsername = pDataPrivateKey.PrivateKeyOverrideUsername;
            this.PrivateKeyOverridePassword = pDataPrivateKey.PrivateKeyOverridePassword;
            // Prompting stays on only if the source asked for it and has no passphrase. Example: a
            // source with prompt true and a non-empty passphrase stores false here, while prompt
            // true and an empty passphrase keeps true.
            this.PrivateKeyPromptForPassPhrase = pDataPrivateKey.PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(pDataPrivateKey.PrivateKeyPassPhrase);
        }

        /// <summary>
        /// Returns a new DataConnectionString with the decrypted connection string, so the result
        /// carries plain text, not the Safe-prefixed ciphertext.
        /// </summary>
        public DataConnectionString ToDataConnectionString()
        {
            return new DataConnectionString
            {
                DataProviderType = this.DataProviderType,
                DataSourceType = this.DataSourceType,
                ConnectionString = this.ConnectionString
            };
        }

        /// <summary>
        /// Builds a DataPrivateKey with decrypted key data, passphrase and override password. It
        /// uses the same prompt rule as CopyDataPrivateKey, so exporting and then importing gives
        /// back the same prompt flag.
        /// </summary>
        public DataPrivateKey ToDataPrivateKey()
        {
            DataPrivateKey result = new DataPrivateKey();
            result.PrivateKeyData = this.PrivateKeyData;
            result.PrivateKeyFileName = this.PrivateKeyFileName;
            result.PrivateKeyType = this.PrivateKeyType;
            result.PrivateKeyPassPhrase = this.PrivateKeyPassPhrase;
            // Prompt is reported true only while no passphrase is stored. A stored passphrase
            // always turns it off in the exported copy, even if this instance's flag is true.
            result.PrivateKeyPromptForPassPhrase = this.PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(this.PrivateKeyPassPhrase);
            result.PrivateKeyOverrideUsername = this.PrivateKeyOverrideUsername;
            result.PrivateKeyOverridePassword = this.PrivateKeyOverridePassword;
            return result;
        }

        #endregion


        #region protected methods
        /// <summary>
        /// For non-private-key credentials it defers fully to the base class. For PrivateKey it
        /// first copies the override connection's private-key settings into this instance, then
        /// still runs the base logic, so both parts apply.
        /// </summary>
        protected internal override void CopyOverrideCredentials(Connection pConnection, BaseConnectionOverride pOverride, bool pCopyPassword)
        {
            // Any type other than PrivateKey returns right after the base call and never reaches
            // the private-key copy below.
            if (this.CredentialType != CredentialResolverConnectionType.PrivateKey)
            {
                base.CopyOverrideCredentials(pConnection, pOverride, pCopyPassword);
                return;
            }

            if (pOverride != null)
            {
                // Copies only when the override is enabled and the caller allows copying secrets.
                // With pCopyPassword false, none of the private-key fields, not just the
                // passphrase, are taken from the override.
                if (pOverride.OverrideCredential && pCopyPassword)
                {
                    // A null override connection skips the copy but still reaches the base call at
                    // the end.
                    Connection vCon = pOverride.CredentialsConnection;
                    if (vCon != null)
                    {
                        this.PrivateKeyType = vCon.Credentials.PrivateKeyType;
                        this.PrivateKeyData = vCon.Credentials.PrivateKeyData;
                        this.PrivateKeyFileName = vCon.Credentials.PrivateKeyFileName;
                        this.PrivateKeyPassPhrase = vCon.Credentials.PrivateKeyPassPhrase;
                        // The source's prompt flag is copied as is, without the no-passphrase rule
                        // the Data* mapping methods apply.
                        this.PrivateKeyPromptForPassPhrase = vCon.Credentials.PrivateKeyPromptForPassPhrase;
                        this.PrivateKeyOverrideUsername = vCon.Credentials.PrivateKeyOverrideUsername;
                        this.PrivateKeyOverridePassword = vCon.Credentials.PrivateKeyOverridePassword;
                    }
                }
            }

            // Runs after the private-key values are in place, so the base logic sees the
            // already-overridden key settings.
            base.CopyOverrideCredentials(pConnection, pOverride, pCopyPassword);
        }

        /// <summary>
        /// Writes the default domain only for a Credential connection and a non-null domain, and
        /// returns whether it did. An empty string counts as a value and replaces the current
        /// domain.
        /// </summary>
        protected internal override bool SetDefaultDomainCredentials(Connection pConnection, ConnectionType pConnectionType,
            string pUserName, string pDefaultDomain)
        {
            // We only want to set the default domain if the connection is a credential
            if (!(pConnectionType == ConnectionType.Credential) || (pDefaultDomain == null))
                return false;

            // Overwrites any domain already stored, so calling this replaces rather than fills in.
            this.Domain = pDefaultDomain;
            return true;
        }

        /// <summary>
        /// Writes the default password only for a Credential connection and a non-null password,
        /// returning whether it did. An empty string is accepted and clears the stored password.
        /// </summary>
        protected internal override bool SetDefaultPasswordCredentials(Connection pConnection, ConnectionType pConnectionType,
            string pUserName, string pDefaultPassword)
        {
            // We only want to set the default password if the connection is a credential
            if (!(pConnectionType == ConnectionType.Credential) || (pDefaultPassword == null))
                return false;

            // Goes through the encrypting setter, so the default lands in SafePassword as
            // ciphertext, or as an empty string for empty input.
            this.Password = pDefaultPassword;
            return true;
        }

        /// <summary>
        /// Writes the default user name only for a Credential connection and a non-null name,
        /// returning whether it did. The pUserName argument plays no part in the decision.
        /// </summary>
        protected internal override bool SetDefaultUserCredentials(Connection pConnection, ConnectionType pConnectionType,
            string pUserName, string pDefaultUser)
        {
            // We only want to set the default username if the connection is a credential
            if (!(pConnectionType == ConnectionType.Credential) || (pDefaultUser == null))
                return false;

            // Replaces any user name already stored. That can change IsEmptyEmbeddedCredentials
            // and the GetCredentialType label for a Default entry.
            this.UserName = pDefaultUser;
            return true;
        } 
        #endregion
    }
}
