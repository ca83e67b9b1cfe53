/*
 * Holds one data-entry record (credentials, web login settings, cards, bank, email, passport,
 * software licence, wallet, wifi and secure-note data) as an XML-serializable object whose secret
 * values are persisted only in encrypted form. Each secret has a public plaintext property marked
 * XmlIgnore that encrypts into, or decrypts from, a serialized companion string with a fixed
 * passphrase from cipherPassphrase. The record's kinds live in an ordered list of
 * DataEntryConnectionTypeInfo; the first entry is treated as the primary type, and a Custom
 * entry's Data string carries serialized extra values. Interface members, browser-extension
 * metadata and the expiry checks are computed from these stored fields on each read, while UrlMain
 * is cached until Url changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public partial class DataEntryConnection : BaseConnection, IDataEntryConnectionBase
    {
        /// <summary>
        /// Raw stored delay; the public property replaces any value of zero or below with 100 when
        /// read.
        /// </summary>
        private int applicationSendKeyDelay;

        /// <summary>
        /// Lazily created by the ConnectionTypes getter; stays null until first accessed, which
        /// lets ConnectionTypeInfos return an empty array without allocating.
        /// </summary>
        private List<DataEntryConnectionTypeInfo> connectionTypes;

        /// <summary>
        /// Lazily created by CustomAutoFillHtmlItemsList; DeepClone and CleanComplexMemberLists
        /// replace or null it.
        /// </summary>
        private List<WebCustomAutoFillHtmlItem> customAutoFillHtmlItemsList;

        /// <summary>
        /// Always holds text already passed through StringUtils.ReplaceXmlLine by the
        /// SoftwareSerials setter.
        /// </summary>
        private string softwareSerials;

        /// <summary>
        /// Cache for UrlMain; null means not yet computed, and the Url setter resets it to null so
        /// the next read recomputes.
        /// </summary>
        private string urlMain;

        /// <summary>
        /// Initialised so Url never starts as null, even before the constructor body runs.
        /// </summary>
        private string url = string.Empty;

        /// <summary>
        /// Assigns the same values that the DefaultValue attributes declare. XmlSerializer leaves
        /// out any value equal to its DefaultValue when writing and does not assign it when
        /// reading, so an omitted property keeps whatever this constructor set; if the two
        /// disagreed, a loaded record would differ from the saved one.
        /// </summary>
        public DataEntryConnection()
        {
            // Assigning string.Empty to an encrypted property stores an empty companion string
            // without calling EncryptionManager.
            Password = string.Empty;
            CreditCardNumber = string.Empty;
            CreditCardSecurity = string.Empty;
            CreditCardOwner = string.Empty;
            CreditCardType = string.Empty;
            CreditCardExpirationMonth = string.Empty;
            CreditCardExpirationYear = string.Empty;
            UnsafeCreditCardPin = string.Empty;
            CreditCardPin = string.Empty;
            CreditCardPassword = string.Empty;
            CreditCardVerifiedBy = string.Empty;
            CreditCardSecureCode = string.Empty;
            CreditCardValidFromMonth = string.Empty;
            CreditCardValidFromYear = string.Empty;
            CreditCardIssuingBank = string.Empty;
            CreditCardCustomerServicePhone = string.Empty;
            CreditCardInternationalServicePhone = string.Empty;
            Domain = string.Empty;
            UserName = string.Empty;
            Mapping = string.Empty;
            Url = string.Empty;
            EnableWebBrowserExtension = true;
            Host = string.Empty;
            Employee = string.Empty;
            SecureNoteRtf = string.Empty;
            PasswordHtmlElementName = string.Empty;
            UsernameHtmlElementName = string.Empty;
            SubmitHtmlElementName = string.Empty;
            DomainHtmlElementName = string.Empty;
            BrowserApplication = WebBrowserApplication.Default;
            WebBrowserApplication = WebBrowserApplication.Default;
            BrowserSubApplication = WebBrowserSubApplication.Default;
            WebBrowserSubApplication = WebBrowserSubApplication.Default;
            AutoFillLogin = true;
            AutoFillDelay = 100;
            AutoSubmit = true;
            WebDomain = string.Empty;
            WebUserName = string.Empty;
            WebEnableWebBrowserExtension = true;
            WebPasswordHtmlElementName = string.Empty;
            WebOTPHtmlElementName = string.Empty;
            WebUsernameHtmlElementName = string.Empty;
            WebSubmitHtmlElementName = string.Empty; 
            WebDomainHtmlElementName = string.Empty;
            DomainControlId = string.Empty;
            BrowserExtensionLinkerCompareTypeAccount = BrowserExtensionLinkerCompareType.Default;
            BrowserExtensionLinkerCompareTypeWeb = BrowserExtensionLinkerCompareType.Default;
            OnlySendPasswordInPasswordField = true;
            CustomJavaScript = string.Empty;
            FormId = string.Empty;
            SubmitControlId = string.Empty;
            ShowFavicon = true;
            ShowToolbar = true;
            CredentialConnectionGroup = string.Empty;
            CredentialDynamicDescription = string.Empty;
            CredentialDynamicValue = string.Empty;
            PrivateVaultSearchString = string.Empty;
            BankAccountNumber = string.Empty;
            BankAccountAddress = string.Empty;
            BankContact = string.Empty;
            BankName = string.Empty;
            BankPhone = string.Empty;
            BankRoutingNumber = string.Empty;
            BankPin = string.Empty;
            BankAccountType = string.Empty;
            BankBranch = string.Empty;
            BankSWIFT = string.Empty;
            BankAccountOwner = string.Empty;
            ApplicationSendKeyPath = string.Empty;
            ApplicationSendKeyWindowTitle = string.Empty;
            ApplicationSendKeyUsername = string.Empty;
            ApplicationSendKeyPassword = string.Empty;
            // Also sets the backing field, so the getter's fallback to 100 is only reached after a
            // later assignment of zero or a negative number.
            ApplicationSendKeyDelay = 100;
            SendKeyCredentialConnectionID = string.Empty;
            SendKeyPersonalConnectionID = string.Empty;
            SendKeyCredentialConnectionGroup = string.Empty;
            SendKeyCredentialDynamicDescription = string.Empty;
            SendKeyCredentialDynamicValue = string.Empty;
            EmailYourName = string.Empty;
            Email = string.Empty;
            EmailPOP3HostName = string.Empty;
            EmailPOP3UserName = string.Empty;
            EmailPOP3Password = string.Empty;
            EmailPOP3Authentication = EmailAuthenticationType.Password;
            EmailPOP3Port = 110;
            EmailIMAPHostName = string.Empty;
            EmailIMAPUserName = string.Empty;
            EmailIMAPPassword = string.Empty;
            EmailIMAPAuthentication = EmailAuthenticationType.Password;
            EmailIMAPPort = 143;
            EmailSMTPHostName = string.Empty;
            EmailSMTPUserName = string.Empty;
            EmailSMTPPassword = string.Empty;
            EmailSMTPAuthentication = EmailAuthenticationType.Password;
            EmailSMTPPort = 25;
            CredentialConnectionID = string.Empty;
            PersonalConnectionID = string.Empty;
            PassportCountryCode = string.Empty;
            PassportGender = Gender.Male;
            PassportNumber = string.Empty;
            PassportLastName = string.Empty;
            PassportFirstName = string.Empty;
            PassportMiddleName = string.Empty;
            WebRegularExpression = string.Empty;
            RegularExpression = string.Empty;
            SoftwareEmail = string.Empty;
            SoftwareLanguage = string.Empty;
            SoftwareUserName = string.Empty;
            SoftwareSerials = string.Empty;
            Software = string.Empty;
            SoftwareVersion = string.Empty;
            SoftwareBuild = string.Empty;
            SoftwareManufacturer = string.Empty;
            SoftwareSupplier = string.Empty;
            SoftwareLicenseCount = 1;
            SecurityQuestion1 = string.Empty;
            SecurityQuestion2 = string.Empty;
            SecurityQuestion3 = string.Empty;
            SecurityQuestion4 = string.Empty;
            SecurityQuestion5 = string.Empty;
            SecurityAnswer1 = string.Empty;
            SecurityAnswer2 = string.Empty;
            SecurityAnswer3 = string.Empty;
            SecurityAnswer4 = string.Empty;
            SecurityAnswer5 = string.Empty;
            WalletType = DataEntryWalletType.DriverLicense;
            WalletDriverLicense = string.Empty;
            WalletMembership = string.Empty;
            WalletSocialSecurityNumber = string.Empty;
            WifiBaseStationName = string.Empty;
            WifiBaseStationPassword = string.Empty;
            WifiServerIpAddress = string.Empty;
            WifiAirPortId = string.Empty;
            WifiNetworkName = string.Empty;
            WifiWirelessSecurity = WifiSecurity.None;
            WifiWirelessNetworkPassword = string.Empty;
            WifiAttachedStoragePassword = string.Empty;
            WifiSupportPhoneNumber = string.Empty;
            WebOTPKey = string.Empty;
            WebOTPTimeStep = 30;
            WebOTPCodeSize = OTPCodeSize.Six;
            WebOTPHashAlgorithm = OTPHashAlgorithm.SHA1;
            OTPCredentialId = string.Empty;
            OTPPrivateVaultSearchString = string.Empty;
            SecureNoteType = SecureNoteType.Markdown;
            DelayedRefreshTime = 0;
            DownloadUrl = string.Empty;
            SoftwareLicensePortal = string.Empty;
            Urls = string.Empty;
            ZoomFactor = 100;
        }
        
		#region Serialized properties

		/// <summary>
		/// Reading gives at least 1: a stored 250 reads as 250, while a stored 0 or -5 reads as
		/// 100, the same as the default.
		/// </summary>
		[DefaultValue(100)]
        public int ApplicationSendKeyDelay
        {
            get
            {
                return applicationSendKeyDelay > 0 ? applicationSendKeyDelay : 100;
            }
            set { applicationSendKeyDelay = value; }
        }

        [DefaultValue("")]
        public string ApplicationSendKeyPassword { get; set; }

        [DefaultValue("")]
        public string ApplicationSendKeyPath { get; set; }

        [DefaultValue("")]
        public string ApplicationSendKeyUsername { get; set; }

        [DefaultValue("")]
        public string ApplicationSendKeyWindowTitle { get; set; }

        [DefaultValue(WebBrowserAuthenticationMode.Form)]
        public WebBrowserAuthenticationMode AuthenticationMode { get; set; }

        [DefaultValue(100)]
        public int AutoFillDelay { get; set; }

        [DefaultValue(true)]
        public bool AutoFillLogin { get; set; }

        [DefaultValue(false)]
        public bool AutomaticRefresh { get; set; }

        [DefaultValue(0)]
        public int AutomaticRefreshTime { get; set; }

        [DefaultValue(true)]
        public bool AutoSubmit { get; set; }

        [DefaultValue("")]
        public string BankAccountAddress { get; set; }

        [DefaultValue("")]
        public string BankAccountNumber { get; set; }

        [DefaultValue("")]
        public string BankAccountOwner { get; set; }

        [DefaultValue("")]
        public string BankAccountType { get; set; }

        [DefaultValue("")]
        public string BankBranch { get; set; }

        [DefaultValue("")]
        public string BankContact { get; set; }

        [DefaultValue("")]
        public string BankName { get; set; }

        [DefaultValue("")]
        public string BankPhone { get; set; }

        /// <summary>
        /// XmlIgnore keeps the plaintext out of the XML; only SafeBankPin is written. Like every
        /// encrypted property below, an empty or null value maps to an empty stored string and
        /// back, and each read decrypts again.
        /// </summary>
        [XmlIgnore]
        public string BankPin
        {
            get { return string.IsNullOrEmpty(SafeBankPin) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeBankPin, cipherPassphrase()); }
            set { SafeBankPin = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue("")]
        public string BankRoutingNumber { get; set; }

        [DefaultValue("")]
        public string BankSWIFT { get; set; }

        [DefaultValue(WebBrowserApplication.Default)]
        public WebBrowserApplication BrowserApplication { get; set; }

        [DefaultValue(BrowserExtensionLinkerCompareType.Default)]
        public BrowserExtensionLinkerCompareType BrowserExtensionLinkerCompareTypeAccount { get; set; }

        [DefaultValue(BrowserExtensionLinkerCompareType.Default)]
        public BrowserExtensionLinkerCompareType BrowserExtensionLinkerCompareTypeWeb { get; set; }

        [DefaultValue(WebBrowserSubApplication.Default)]
        public WebBrowserSubApplication BrowserSubApplication { get; set; }

        /// <summary>
        /// Depends only on EnableWebBrowserExtension; WebEnableWebBrowserExtension does not affect
        /// it.
        /// </summary>
        public bool CanAutoFill
        {
            get { return EnableWebBrowserExtension; }
        }

        [DefaultValue("")]
        public string ClearTextSecureNote { get; set; }

        /// <summary>
        /// Serialized view of the type list. Reads return a new array, so changing the array leaves
        /// the list alone, but its elements are the same objects held in the list.
        /// </summary>
        public DataEntryConnectionTypeInfo[] ConnectionTypeInfos
        {
            get
            {
                // Checks the field rather than the property so that reading does not create an
                // empty list.
                if (connectionTypes == null)
                {
                    return new DataEntryConnectionTypeInfo[0];
                }
                return ConnectionTypes.ToArray();
            }
            set
            {
                // Clears through the lazy getter, so the list exists after any assignment. A null
                // value makes the foreach throw a NullReferenceException after the list has
                // already been cleared.
                ConnectionTypes.Clear();
                foreach (DataEntryConnectionTypeInfo connectionTypeInfo in value)
                {
                    ConnectionTypes.Add(connectionTypeInfo);
                }
            }
        }

        /// <summary>
        /// Live list that the type-query methods read through ConnectionTypeInfos; entry order
        /// matters because GetConnectionType and GetConnectionSubType use only the first.
        /// </summary>
        [XmlIgnore]
        public List<DataEntryConnectionTypeInfo> ConnectionTypes
        {
            get
            {
                if (connectionTypes == null)
                {
                    connectionTypes = new List<DataEntryConnectionTypeInfo>();
                }
                return connectionTypes;
            }
            // Private so that only this class (DeepClone, CleanComplexMemberLists) can swap the
            // list instance.
            private set { connectionTypes = value; }
        }

        [DefaultValue("")]
        public string CredentialConnectionGroup { get; set; }

        [DefaultValue("")]
        public string CredentialConnectionID { get; set; }

        [DefaultValue("")]
        public string CredentialDynamicDescription { get; set; }

        [DefaultValue("")]
        public string CredentialDynamicValue { get; set; }

        [DefaultValue("")]
        public string CreditCardCustomerServicePhone { get; set; }

        /// <summary>
        /// Builds a date from the two stored text fields; any missing part, bad length or
        /// unparsable value gives null rather than an exception.
        /// </summary>
        public DateTime? CreditCardExpirationDate
        {
            get
            {
                // Either part empty or null means no date at all.
                if (string.IsNullOrEmpty(CreditCardExpirationMonth) || string.IsNullOrEmpty(CreditCardExpirationYear))
                {
                    return null;
                }

                try
                {
                    int year;
                    // Year length decides the parse: "27" becomes 2027 by prefixing "20", "2027"
                    // parses as is, and any other length such as "127" returns null.
                    if (CreditCardExpirationYear.Length == 2)
                    {
                        year = int.Parse("20" + CreditCardExpirationYear);
                    }
                    else if (CreditCardExpirationYear.Length == 4)
                    {
                        year = int.Parse(CreditCardExpirationYear);
                    }
                    else
                    {
                        return null;
                    }

                    // The month is checked only by the DateTime constructor; "13" or "0" throws
                    // ArgumentOutOfRangeException and "ab" throws FormatException, and both reach
                    // the catch. With year "27" and month "3", DateUtils.GetEndOfMonth receives 1
                    // March 2027.
                    int month = int.Parse(CreditCardExpirationMonth);
                    return DateUtils.GetEndOfMonth(new DateTime(year, month, 1));
                }
                catch
                {
                    // Catches every parse and range failure so callers such as GetExpirationDays
                    // only need to handle null.
                    return null;
                }
            }
        }

        [DefaultValue("")]
        public string CreditCardExpirationMonth { get; set; }

        [DefaultValue("")]
        public string CreditCardExpirationYear { get; set; }

        [DefaultValue(false)]
        public bool CreditCardHideSensitive { get; set; }

        [DefaultValue("")]
        public string CreditCardInternationalServicePhone { get; set; }

        [DefaultValue("")]
        public string CreditCardIssuingBank { get; set; }

        [XmlIgnore]
        public string CreditCardNumber
        {
            get { return string.IsNullOrEmpty(SafeCreditCard) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeCreditCard, cipherPassphrase()); }
            set { SafeCreditCard = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue("")]
        public string CreditCardOwner { get; set; }

        [XmlIgnore]
        public string CreditCardPassword
        {
            get { return string.IsNullOrEmpty(SafeCreditCardPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeCreditCardPassword, cipherPassphrase()); }
            set { SafeCreditCardPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

		/// <summary>
		/// XmlIgnore takes effect, so this property is not written; the plaintext XML element named
		/// CreditCardPin belongs to UnsafeCreditCardPin instead.
		/// </summary>
		[XmlElement("CreditCardPinSecure")]
		[XmlIgnore]
		public string CreditCardPin
        {
             // A non-empty UnsafeCreditCardPin takes precedence over the decrypted
             // SafeCreditCardPin.
             get { return !string.IsNullOrEmpty(UnsafeCreditCardPin) ? UnsafeCreditCardPin : (string.IsNullOrEmpty(SafeCreditCardPin) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeCreditCardPin, cipherPassphrase())); }
             // Writes only SafeCreditCardPin and leaves UnsafeCreditCardPin unchanged.
             set { SafeCreditCardPin = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

		[XmlIgnore]
		public string CreditCardSecureCode
        {
            get { return string.IsNullOrEmpty(SafeCreditCardSecureCode) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeCreditCardSecureCode, cipherPassphrase()); }
            set { SafeCreditCardSecureCode = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

		[XmlIgnore]
		public string CreditCardSecurity
        {
            get { return string.IsNullOrEmpty(SafeCreditCardSC) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeCreditCardSC, cipherPassphrase()); }
            set { SafeCreditCardSC = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue("")]
        public string CreditCardType { get; set; }

        /// <summary>
        /// Parses the valid-from month and year with the same rules as CreditCardExpirationDate:
        /// two or four digit years, null for missing or unparsable parts.
        /// </summary>
        public DateTime? CreditCardValidFromDate
        {
            get
            {
                if (string.IsNullOrEmpty(CreditCardValidFromMonth) || string.IsNullOrEmpty(CreditCardValidFromYear))
                {
                    return null;
                }

                try
                {
                    int year;
                    if (CreditCardValidFromYear.Length == 2)
                    {
                        year = int.Parse("20" + CreditCardValidFromYear);
                    }
                    else if (CreditCardValidFromYear.Length == 4)
                    {
                        year = int.Parse(CreditCardValidFromYear);
                    }
                    else
                    {
                        return null;
                    }

                    int month = int.Parse(CreditCardValidFromMonth);
                    return DateUtils.GetEndOfMonth(new DateTime(year, month, 1));
                }
                catch
                {
                    return null;
                }
            }
        }

        [DefaultValue("")]
        public string CreditCardValidFromMonth { get; set; }

        [DefaultValue("")]
        public string CreditCardValidFromYear { get; set; }

        [XmlIgnore]
        public string CreditCardVerifiedBy
        {
            get { return string.IsNullOrEmpty(SafeCreditCardVerifiedBy) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeCreditCardVerifiedBy, cipherPassphrase()); }
            set { SafeCreditCardVerifiedBy = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        /// <summary>
        /// Serialized form of CustomAutoFillHtmlItemsList; the getter returns a new array each
        /// time, so editing the array does not change the stored list.
        /// </summary>
        public WebCustomAutoFillHtmlItem[] CustomAutoFillHtmlItems
        {
            get { return CustomAutoFillHtmlItemsList.ToArray(); }
            set
            {
                CustomAutoFillHtmlItemsList.Clear();
                // A null or empty array leaves the list cleared rather than throwing.
                if (!ArrayUtils.IsNullOrEmpty(value))
                {
                    CustomAutoFillHtmlItemsList.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Lazily created like ConnectionTypes; the public setter can place any list, including
        /// null, and the getter then recreates an empty one.
        /// </summary>
        [XmlIgnore]
        public List<WebCustomAutoFillHtmlItem> CustomAutoFillHtmlItemsList
        {
            get
            {
                if (customAutoFillHtmlItemsList == null)
                {
                    customAutoFillHtmlItemsList = new List<WebCustomAutoFillHtmlItem>();
                }
                return customAutoFillHtmlItemsList;
            }
            set { customAutoFillHtmlItemsList = value; }
        }
        
        [DefaultValue("")]
        public string CustomJavaScript { get; set; }

        [DefaultValue(DataEntryAction.Default)]
        public DataEntryAction DefaultAction { get; set; }

        [DefaultValue(0)]
        public int DelayedRefreshTime { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue("")]
        public string DomainControlId { get; set; }

        [DefaultValue("")]
        public string DomainHtmlElementName { get; set; }

        [DefaultValue("")]
        public string DownloadUrl { get; set; }

        [DefaultValue("")]
        public string SoftwareLicensePortal { get; set; }

        [DefaultValue("")]
        public string Email { get; set; }

        [DefaultValue(EmailAuthenticationType.Password)]
        public EmailAuthenticationType EmailIMAPAuthentication { get; set; }

        [DefaultValue("")]
        public string EmailIMAPEncryptedPassword { get; set; }

        [DefaultValue("")]
        public string EmailIMAPHostName { get; set; }

        [XmlIgnore]
        public string EmailIMAPPassword
        {
            get { return string.IsNullOrEmpty(EmailIMAPEncryptedPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(EmailIMAPEncryptedPassword, cipherPassphrase()); }
            set { EmailIMAPEncryptedPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue(143)]
        public int EmailIMAPPort { get; set; }

        [DefaultValue(false)]
        public bool EmailIMAPSSL { get; set; }

        [DefaultValue("")]
        public string EmailIMAPUserName { get; set; }

        [DefaultValue(EmailAuthenticationType.Password)]
        public EmailAuthenticationType EmailPOP3Authentication { get; set; }

        [DefaultValue("")]
        public string EmailPOP3EncryptedPassword { get; set; }

        [DefaultValue("")]
        public string EmailPOP3HostName { get; set; }

        [XmlIgnore]
        public string EmailPOP3Password
        {
            get { return string.IsNullOrEmpty(EmailPOP3EncryptedPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(EmailPOP3EncryptedPassword, cipherPassphrase()); }
            set { EmailPOP3EncryptedPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue(110)]
        public int EmailPOP3Port { get; set; }

        [DefaultValue(false)]
        public bool EmailPOP3SSL { get; set; }

        [DefaultValue("")]
        public string EmailPOP3UserName { get; set; }

        [DefaultValue(false)]
        public bool EmailSMIME { get; set; }

        [DefaultValue(EmailAuthenticationType.Password)]
        public EmailAuthenticationType EmailSMTPAuthentication { get; set; }

        [DefaultValue("")]
        public string EmailSMTPEncryptedPassword { get; set; }

        [DefaultValue("")]
        public string EmailSMTPHostName { get; set; }

        [XmlIgnore]
        public string EmailSMTPPassword
        {
            get { return string.IsNullOrEmpty(EmailSMTPEncryptedPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(EmailSMTPEncryptedPassword, cipherPassphrase()); }
            set { EmailSMTPEncryptedPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue(25)]
        public int EmailSMTPPort { get; set; }

        [DefaultValue(false)]
        public bool EmailSMTPRequiresAuthentication { get; set; }

        [DefaultValue(false)]
        public bool EmailSMTPSSL { get; set; }

        [DefaultValue("")]
        public string EmailSMTPUserName { get; set; }

        [DefaultValue(false)]
        public bool EmailSMTPUseSamesAsIncoming { get; set; }

        [DefaultValue("")]
        public string EmailYourName { get; set; }

        [DefaultValue("")]
        public string Employee { get; set; }

        [DefaultValue(false)]
        public bool EnableAutoFillDelay { get; set; }

        [DefaultValue(true)]
        public bool EnableWebBrowserExtension { get; set; }
        
        [DefaultValue("")]
        public string EncryptedSecureNote { get; set; }

        [DefaultValue("")]
        public string FormId { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue(false)]
        public bool IgnoreCertificateAuthentication { get; set; }

        [DefaultValue(false)]
        public bool IgnoreCertificateErrors { get; set; }

        [DefaultValue("")]
        public string Mapping { get; set; }

        [DefaultValue(false)]
        public bool NoMerge { get; set; }

        [DefaultValue(true)]
        public bool OnlySendPasswordInPasswordField { get; set; }

        /// <summary>
        /// Persisted only through the Data string of the Custom type entry with an empty sub type,
        /// so it is marked XmlIgnore.
        /// </summary>
        [XmlIgnore]
        public DataEntryOtherValue[] OtherValues
        {
            get
            {
                // Uses the same lookup in both accessors, so reads and writes go to the same
                // entry.
                DataEntryConnectionTypeInfo connectionTypeInfo = GetConnectionTypeInfo(DataEntryConnectionType.Custom, string.Empty);
                if (connectionTypeInfo == null)
                {
                    return new DataEntryOtherValue[0];
                }
                return GetDataEntryOtherValues(connectionTypeInfo);
            }
            set
            {
                DataEntryConnectionTypeInfo connectionTypeInfo = GetConnectionTypeInfo(DataEntryConnectionType.Custom, string.Empty);
                if (connectionTypeInfo == null)
                {
                    // With no Custom entry the assigned values are dropped without error; add the
                    // entry to ConnectionTypes first for a write to be kept.
                    return;
                }
                // The entry returned is the object held in ConnectionTypes, so changing its Data
                // updates the record itself and not a copy.
                connectionTypeInfo.Data = Managers.SerializationManager.SaveObjectToString(value);
            }
        }

        [DefaultValue("")]
        public string OTPCredentialId { get; set; }

        public string OTPPrivateVaultSearchString { get; set; }

        [DefaultValue("")]
        public string PassportCountryCode { get; set; }        

        public DateTime PassportExpiration { get; set; }

        [DefaultValue("")]
        public string PassportFirstName { get; set; }

        [DefaultValue(Gender.Male)]
        public Gender PassportGender { get; set; }

        [DefaultValue("")]
        public string PassportLastName { get; set; }

        [DefaultValue("")]
        public string PassportMiddleName { get; set; }

        [XmlIgnore]
        public string PassportNumber
        {
            get { return string.IsNullOrEmpty(SafePassportNumber) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePassportNumber, cipherPassphrase()); }
            set { SafePassportNumber = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [XmlIgnore]
        public string Password
        {
            get { return string.IsNullOrEmpty(SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePassword, cipherPassphrase()); }
            set { SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue(false)]
        public bool PasswordForAdministrator { get; set; }

        [DefaultValue("")]
        public string PasswordHtmlElementName { get; set; }

        [DefaultValue("")]
        public string PersonalConnectionID { get; set; }

        [DefaultValue(false)]
        public bool PrivateSession { get; set; }

        [DefaultValue("")]
        public string PrivateVaultSearchString { get; set; }

        [DefaultValue("")]
        public string RegularExpression { get; set; }

        [DefaultValue(0)]
        public int ResubmitTimeout { get; set; }

        [DefaultValue("")]
        public string SafeBankPin { get; set; }

        [DefaultValue("")]
        public string SafeCreditCard { get; set; }

        [DefaultValue("")]
        public string SafeCreditCardPassword { get; set; }

        [DefaultValue("")]
        public string SafeCreditCardPin { get; set; }

        [DefaultValue("")]
        public string SafeCreditCardSC { get; set; }

        [DefaultValue("")]
        public string SafeCreditCardSecureCode { get; set; }

        [DefaultValue("")]
        public string SafeCreditCardVerifiedBy { get; set; }

        [DefaultValue("")]
        public string SafeDepositAddress { get; set; }

        [XmlIgnore]
        public string SafeDepositBoxNumber
        {
            get { return string.IsNullOrEmpty(SafeSafeDepositBoxNumber) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeSafeDepositBoxNumber, cipherPassphrase()); }
            set { SafeSafeDepositBoxNumber = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue("")]
        public string SafeDepositCustomerServiceNumber { get; set; }

        [DefaultValue("")]
        public string SafeDepositInstitution { get; set; }

        [XmlIgnore]
        public string SafeDepositPasscode
        {
            get { return string.IsNullOrEmpty(SafeSafeDepositPasscode) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeSafeDepositPasscode, cipherPassphrase()); }
            set { SafeSafeDepositPasscode = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }
        
        [DefaultValue("")]
        public string SafePassportNumber { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string SafeSafeDepositBoxNumber { get; set; }

        [DefaultValue("")]
        public string SafeSafeDepositPasscode { get; set; }

        [DefaultValue("")]
        public string SafeSecurityAnswer1 { get; set; }

        [DefaultValue("")]
        public string SafeSecurityAnswer2 { get; set; }

        [DefaultValue("")]
        public string SafeSecurityAnswer3 { get; set; }

        [DefaultValue("")]
        public string SafeSecurityAnswer4 { get; set; }

        [DefaultValue("")]
        public string SafeSecurityAnswer5 { get; set; }

        [DefaultValue("")]
        public string SafeWalletDriverLicense { get; set; }

        [DefaultValue("")]
        public string SafeWalletSocialSecurityNumber { get; set; }

        [DefaultValue("")]
        public string SafeWebOTPKey { get; set; }

        [DefaultValue("")]
        public string SafeWebPassword { get; set; }

        [DefaultValue("")]
        public string SafeWifiAttachedStoragePassword { get; set; }

        [DefaultValue("")]
        public string SafeWifiBaseStationPassword { get; set; }

        [DefaultValue("")]
        public string SafeWifiWirelessNetworkPassword { get; set; }

        [DefaultValue(false)]
        public bool ScriptErrorsSuppressed { get; set; }

        [DefaultValue(false)]
        public bool SecureNoteIsProtected { get; set; }

        [XmlIgnore]
        public string SecureNoteRtf
        {
            get { return string.IsNullOrEmpty(EncryptedSecureNote) ? string.Empty : Managers.EncryptionManager.DecryptBasic(EncryptedSecureNote, cipherPassphrase()); }
            set { EncryptedSecureNote = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue(SecureNoteType.Markdown)]
        public SecureNoteType SecureNoteType { get; set; }

        [XmlIgnore]
        public string SecurityAnswer1
        {
            get { return string.IsNullOrEmpty(SafeSecurityAnswer1) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeSecurityAnswer1, cipherPassphrase()); }
            set { SafeSecurityAnswer1 = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [XmlIgnore]
        public string SecurityAnswer2
        {
            get { return string.IsNullOrEmpty(SafeSecurityAnswer2) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeSecurityAnswer2, cipherPassphrase()); }
            set { SafeSecurityAnswer2 = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [XmlIgnore]
        public string SecurityAnswer3
        {
            get { return string.IsNullOrEmpty(SafeSecurityAnswer3) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeSecurityAnswer3, cipherPassphrase()); }
            set { SafeSecurityAnswer3 = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [XmlIgnore]
        public string SecurityAnswer4
        {
            get { return string.IsNullOrEmpty(SafeSecurityAnswer4) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeSecurityAnswer4, cipherPassphrase()); }
            set { SafeSecurityAnswer4 = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [XmlIgnore]
        public string SecurityAnswer5
        {
            get { return string.IsNullOrEmpty(SafeSecurityAnswer5) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeSecurityAnswer5, cipherPassphrase()); }
            set { SafeSecurityAnswer5 = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue("")]
        public string SecurityQuestion1 { get; set; }

        [DefaultValue("")]
        public string SecurityQuestion2 { get; set; }

        [DefaultValue("")]
        public string SecurityQuestion3 { get; set; }

        [DefaultValue("")]
        public string SecurityQuestion4 { get; set; }

        [DefaultValue("")]
        public string SecurityQuestion5 { get; set; }

        [DefaultValue("")]
        public string SendKeyCredentialConnectionGroup { get; set; }

        [DefaultValue("")]
        public string SendKeyCredentialConnectionID { get; set; }

        [DefaultValue("")]
        public string SendKeyCredentialDynamicDescription { get; set; }

        [DefaultValue("")]
        public string SendKeyCredentialDynamicValue { get; set; }

        [DefaultValue("")]
        public string SendKeyPersonalConnectionID { get; set; }

        [DefaultValue(true)]
        public bool ShowFavicon { get; set; }

        [DefaultValue(true)]
        public bool ShowToolbar { get; set; }

        [DefaultValue("")]
        public string Software { get; set; }

        [DefaultValue("")]
        public string SoftwareBuild { get; set; }

        [DefaultValue("")]
        public string SoftwareEmail { get; set; }

        [DefaultValue(null)]
        public DateTime? SoftwareExpiration { get; set; }

        [DefaultValue(false)]
        public bool SoftwareIsAutomaticRenewal { get; set; }

        [DefaultValue(false)]
        public bool SoftwareIsSubscription { get; set; }

        [DefaultValue("")]
        public string SoftwareLanguage { get; set; }

        [DefaultValue(1)]
        public int SoftwareLicenseCount { get; set; }

        [DefaultValue("")]
        public string SoftwareManufacturer { get; set; }

        [DefaultValue(null)]
        public DateTime? SoftwarePurchase { get; set; }

        /// <summary>
        /// Derived from SoftwareSerials and never stored; StringUtils.FirstLine picks the first
        /// serial when several are kept one per line.
        /// </summary>
        public string SoftwareSerial
        {
            get { return StringUtils.FirstLine(SoftwareSerials); }
        }

        [DefaultValue("")]
        public string SoftwareSerials
        {
            get { return softwareSerials; }
            set
            {
                // Each assignment is normalised by StringUtils.ReplaceXmlLine before storage, so
                // what a reader gets back can differ from what was set.
                softwareSerials = StringUtils.ReplaceXmlLine(value);
            }
        }

        [DefaultValue("")]
        public string SoftwareSupplier { get; set; }

        [DefaultValue("")]
        public string SoftwareUserName { get; set; }

        [DefaultValue("")]
        public string SoftwareVersion { get; set; }

        [DefaultValue("")]
        public string SubmitControlId { get; set; }

        [DefaultValue("")]
        public string SubmitHtmlElementName { get; set; }

        [DefaultValue(false)]
        public bool SubmitWithoutUserName { get; set; }

        [DefaultValue(WebTabPageMode.Automatic)]
        public WebTabPageMode TabPageMode { get; set; }

        /// <summary>
        /// Plaintext counterpart written under the XML element name CreditCardPin; it is the value
        /// that CreditCardPin's getter checks first.
        /// </summary>
        [DefaultValue("")]
        [XmlElement("CreditCardPin")]
        public string UnsafeCreditCardPin { get; set; }

        [DefaultValue("")]
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
                // Resetting the cache here keeps UrlMain consistent with Url; without it, UrlMain
                // would keep returning the value derived from the earlier URL.
                urlMain = null;
            }
        }

        [DefaultValue(false)]
        public bool UrlEncodeBasicAuthentication { get; set; }

        /// <summary>
        /// Computed from Url by UrlUtils.GetUrlMain on first read after each Url change and cached
        /// in urlMain. Being read-only, it is not written by XmlSerializer.
        /// </summary>
        public string UrlMain
        {
            get
            {
                if (urlMain == null)
                {
                    urlMain = UrlUtils.GetUrlMain(Url);
                }
                return urlMain;
            }
        }

        [DefaultValue("")]
        public string Urls { get; set; }

        [DefaultValue(false)]
        public bool UrlUseRegularExpression
        {
            get
            {
                // Derived from the account compare type: true exactly when it is RegexDomain or
                // RegexURL, with no separate stored value.
                return BrowserExtensionLinkerCompareTypeAccount == BrowserExtensionLinkerCompareType.RegexDomain || BrowserExtensionLinkerCompareTypeAccount == BrowserExtensionLinkerCompareType.RegexURL;
            }
            set
            {
                if (BrowserExtensionLinkerCompareTypeAccount != BrowserExtensionLinkerCompareType.RegexDomain && BrowserExtensionLinkerCompareTypeAccount != BrowserExtensionLinkerCompareType.RegexURL)
                {
                    return;
                }

                if (value)
                {
                    BrowserExtensionLinkerCompareTypeAccount = BrowserExtensionLinkerCompareType.RegexDomain;
                }
            }
        }

        /// <summary>
        /// Reflects AuthenticationMode, so it is true only in Basic mode.
        /// </summary>
        [DefaultValue(false)]
        public bool UseBasicAuthentication
        {
            get
            {
                return AuthenticationMode == WebBrowserAuthenticationMode.Basic;
            }
            set
            {
                // Assigning false is ignored, so this property can switch the mode to Basic but
                // never back.
                if (value == false)
                {
                    return;
                }
                AuthenticationMode = WebBrowserAuthenticationMode.Basic;
            }
        }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean UseLegacyClick { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        [DefaultValue("")]
        public string UsernameHtmlElementName { get; set; }

        [XmlIgnore]
        public string WalletDriverLicense
        {
            get { return string.IsNullOrEmpty(SafeWalletDriverLicense) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeWalletDriverLicense, cipherPassphrase()); }
            set { SafeWalletDriverLicense = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue("")]
        public string WalletMembership { get; set; }

        [XmlIgnore]
        public string WalletSocialSecurityNumber
        {
            get { return string.IsNullOrEmpty(SafeWalletSocialSecurityNumber) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeWalletSocialSecurityNumber, cipherPassphrase()); }
            set { SafeWalletSocialSecurityNumber = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue(DataEntryWalletType.DriverLicense)]
        public DataEntryWalletType WalletType { get; set; }

        [DefaultValue(WebBrowserApplication.Default)]
        public WebBrowserApplication WebBrowserApplication { get; set; }

        [DefaultValue(WebBrowserSubApplication.Default)]
        public WebBrowserSubApplication WebBrowserSubApplication { get; set; }

        [DefaultValue("")]
        public string WebDomain { get; set; }

        [DefaultValue("")]
        public string WebDomainHtmlElementName { get; set; }

        [DefaultValue(true)]
        public bool WebEnableWebBrowserExtension { get; set; }

        [DefaultValue("")]
        public string WebFormIdHtmlElementName { get; set; }

        [DefaultValue(OTPCodeSize.Six)]
        public OTPCodeSize WebOTPCodeSize { get; set; }

        [DefaultValue(OTPHashAlgorithm.SHA1)]
        public OTPHashAlgorithm WebOTPHashAlgorithm { get; set; }

        [DefaultValue("")]
        public string WebOTPHtmlElementName { get; set; }

        [XmlIgnore]
        public string WebOTPKey
        {
            get { return string.IsNullOrEmpty(SafeWebOTPKey) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeWebOTPKey, cipherPassphrase()); }
            set { SafeWebOTPKey = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue(30)]
        public int WebOTPTimeStep { get; set; }

        [XmlIgnore]
        public string WebPassword
        {
            get { return string.IsNullOrEmpty(SafeWebPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeWebPassword, cipherPassphrase()); }
            set { SafeWebPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue(false)]
        public bool WebPasswordForAdministrator { get; set; }

        [DefaultValue("")]
        public string WebPasswordHtmlElementName { get; set; }

        [DefaultValue("")]
        public string WebRegularExpression { get; set; }

        [DefaultValue("")]
        public string WebSubmitHtmlElementName { get; set; }

        [DefaultValue(false)]
        public bool WebUrlUseRegularExpression
        {
            get
            {
                return BrowserExtensionLinkerCompareTypeWeb == BrowserExtensionLinkerCompareType.RegexDomain || BrowserExtensionLinkerCompareTypeWeb == BrowserExtensionLinkerCompareType.RegexURL;
            }
            set
            {
                if (BrowserExtensionLinkerCompareTypeWeb != BrowserExtensionLinkerCompareType.RegexDomain && BrowserExtensionLinkerCompareTypeWeb != BrowserExtensionLinkerCompareType.RegexURL)
                {
                    return;
                }

                if (value)
                {
                    BrowserExtensionLinkerCompareTypeWeb = BrowserExtensionLinkerCompareType.RegexDomain;
                }
            }
        }

        [DefaultValue("")]
        public string WebUserName { get; set; }

        [DefaultValue("")]
        public string WebUsernameHtmlElementName { get; set; }

        [DefaultValue("")]
        public string WifiAirPortId { get; set; }

        [XmlIgnore]
        public string WifiAttachedStoragePassword
        {
            get { return string.IsNullOrEmpty(SafeWifiAttachedStoragePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeWifiAttachedStoragePassword, cipherPassphrase()); }
            set { SafeWifiAttachedStoragePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue("")]
        public string WifiBaseStationName { get; set; }

        [XmlIgnore]
        public string WifiBaseStationPassword
        {
            get { return string.IsNullOrEmpty(SafeWifiBaseStationPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeWifiBaseStationPassword, cipherPassphrase()); }
            set { SafeWifiBaseStationPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue("")]
        public string WifiNetworkName { get; set; }

        [DefaultValue("")]
        public string WifiServerIpAddress { get; set; }

        [DefaultValue("")]
        public string WifiSupportPhoneNumber { get; set; }

        [XmlIgnore]
        public string WifiWirelessNetworkPassword
        {
            get { return string.IsNullOrEmpty(SafeWifiWirelessNetworkPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeWifiWirelessNetworkPassword, cipherPassphrase()); }
            set { SafeWifiWirelessNetworkPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, cipherPassphrase()); }
        }

        [DefaultValue(WifiSecurity.None)]
        public WifiSecurity WifiWirelessSecurity { get; set; }

		#endregion //Serialized properties

		#region IDataEntryConnection implementation

		/// <summary>
		/// The four OTP members exposed through the interface are read from the corresponding Web*
		/// properties.
		/// </summary>
		OTPCodeSize IDataEntryConnectionBase.OTPCodeSize
		{
			get { return WebOTPCodeSize; }
		}
		
		OTPHashAlgorithm IDataEntryConnectionBase.OTPHashAlgorithm
		{
			get { return WebOTPHashAlgorithm; }
		}
		
		string IDataEntryConnectionBase.OTPKey
		{
			get { return WebOTPKey; }
		}
		
		int IDataEntryConnectionBase.OTPTimeStep
		{
			get { return WebOTPTimeStep; }
		}

        /// <summary>
        /// Account value first, web value as fallback: with Domain empty and WebDomain set, the
        /// interface returns WebDomain.
        /// </summary>
        string IDataEntryConnectionBase.Domain
        {
            get {
                if (!string.IsNullOrEmpty(Domain))
                {
                    return Domain;
                }

                return WebDomain; }
        }

        /// <summary>
        /// Decrypts Password, and when that gives empty, decrypts WebPassword, so a record that has
        /// only a web password still supplies one.
        /// </summary>
        string IDataEntryConnectionBase.Password
        {
            get {
                if (!string.IsNullOrEmpty(Password))
                {
                    return Password;
                }

                return WebPassword; }
        }

        string IDataEntryConnectionBase.UrlMain
        {
            get { return UrlMain; }
        }

        /// <summary>
        /// Returns UserName when set, otherwise WebUserName, so it is empty only when both are
        /// empty.
        /// </summary>
        string IDataEntryConnectionBase.UserName
        {
            get {
                if (!string.IsNullOrEmpty(UserName))
                {
                    return UserName;
                }

                return WebUserName; }
        }

        #endregion

        /// <summary>
        /// Clears the domain, user name and password for both the account and the web credentials,
        /// so that the interface fallbacks also return empty.
        /// </summary>
        public override void CleanSensitiveInformation()
        {
            Domain = string.Empty;
            UserName = string.Empty;
            Password = string.Empty;

            WebDomain = string.Empty;
            WebUserName = string.Empty;
            WebPassword = string.Empty;
        }

        /// <summary>
        /// Calls the base clean first, then clears both passwords; the encrypted companions
        /// SafePassword and SafeWebPassword become empty as well.
        /// </summary>
        public override void DeepCleanSensitiveInformation()
        {
            base.DeepCleanSensitiveInformation();
            Password = string.Empty;
            WebPassword = string.Empty;
        }

        /// <summary>
        /// Gives a copy whose two lists and their items are separate from this record's, so editing
        /// either record's types or autofill items leaves the other unchanged.
        /// </summary>
        public DataEntryConnection DeepClone()
        {
            // MemberwiseClone copies fields shallowly, so just after this line both objects share
            // the same list instances, and the cached urlMain is copied as is.
            var result = MemberwiseClone() as DataEntryConnection;
            if (result != null)
            {
                // Replaces the shared lists with fresh lists of cloned entries; without these two
                // lines, changes made through the clone would alter the original.
                result.ConnectionTypes = CloneConnectionTypes();
                result.CustomAutoFillHtmlItemsList = CloneCustomAutoFillHtmlItemsList();
            }
            return result;
        }

        /// <summary>
        /// Collects the settings the browser extension needs from this record's fields.
        /// </summary>
        public BrowserExtensionMetaData GetBrowserExtensionMetaData()
        {
            var metaData = new BrowserExtensionMetaData();
            metaData.Enabled = EnableWebBrowserExtension;
            // Any Web entry, wherever it sits in the list, selects the web compare type; otherwise
            // the account compare type is used.
            metaData.CompareType = HasConnectionType(DataEntryConnectionType.Web) ? BrowserExtensionLinkerCompareTypeWeb : BrowserExtensionLinkerCompareTypeAccount;
            metaData.RegularExpression = Url;
            // True when either compare type is RegexDomain or RegexURL.
            metaData.UseRegularExpression = WebUrlUseRegularExpression || UrlUseRegularExpression;
            return metaData;
        }

        /// <summary>
        /// The primary sub type is the first entry's; with no entries the result is empty.
        /// </summary>
        public string GetConnectionSubType()
        {
            if (ConnectionTypeInfos.Length == 0)
            {
                return string.Empty;
            }

            return ConnectionTypeInfos[0].SubConnectionType;
        }

        /// <summary>
        /// With no entries the record counts as a Credential; otherwise the first entry's type is
        /// returned.
        /// </summary>
        public DataEntryConnectionType GetConnectionType()
        {
            if (ConnectionTypeInfos.Length == 0)
            {
                return DataEntryConnectionType.Credential;
            }

            return ConnectionTypeInfos[0].DataEntryConnectionType;
        }
        
        /// <summary>
        /// Returns the first entry whose type and sub type both match, or null when none does.
        /// </summary>
        public DataEntryConnectionTypeInfo GetConnectionTypeInfo(DataEntryConnectionType dataEntryConnectionType, string subConnectionType)
        {
            foreach (DataEntryConnectionTypeInfo connectionTypeInfo in ConnectionTypeInfos)
            {
                // Sub types go through StringUtils.NullToEmpty first, so a null sub type matches a
                // search for string.Empty and the reverse.
                if (connectionTypeInfo.DataEntryConnectionType == dataEntryConnectionType
                    && StringUtils.NullToEmpty(connectionTypeInfo.SubConnectionType) == StringUtils.NullToEmpty(subConnectionType))
                {
                    return connectionTypeInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// Deserializes the entry's Data into other values; a null result from LoadObjectFromString
        /// becomes an empty array, so callers never get null.
        /// </summary>
        public DataEntryOtherValue[] GetDataEntryOtherValues(DataEntryConnectionTypeInfo connectionTypeInfo)
        {
            var result = Managers.SerializationManager.LoadObjectFromString(connectionTypeInfo.Data, typeof(DataEntryOtherValue[]), false, null) as DataEntryOtherValue[];
            if (result == null)
            {
                return new DataEntryOtherValue[0];
            }
            return result;
        }

        /// <summary>
        /// Gives whole days from now until the date, or -1 when there is no date.
        /// </summary>
        public int GetExpirationDays(DateTime? expirationDate)
        {
            if (!expirationDate.HasValue)
            {
                return -1;
            }

            // The cast truncates toward zero: 2.9 days ahead gives 2, and half a day in the past
            // gives 0, not -1. A date more than a day past also gives a negative number, so
            // callers test days >= 0.
            return (int)(expirationDate.Value - DateTime.Now).TotalDays;
        }

        /// <summary>
        /// Matches on type alone, whatever the sub type, and stops at the first hit.
        /// </summary>
        public bool HasConnectionType(DataEntryConnectionType dataEntryConnectionType)
        {
            foreach (DataEntryConnectionTypeInfo connectionTypeInfo in ConnectionTypeInfos)
            {
                if (connectionTypeInfo.DataEntryConnectionType == dataEntryConnectionType)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Compares the sub type with plain string equality, so null and empty count as different
        /// here, whereas GetConnectionTypeInfo treats them as equal.
        /// </summary>
        public bool HasConnectionTypeInfo(DataEntryConnectionType dataEntryConnectionType, string subConnectionType)
        {
            foreach (DataEntryConnectionTypeInfo connectionTypeInfo in ConnectionTypeInfos)
            {
                if (connectionTypeInfo.DataEntryConnectionType == dataEntryConnectionType
                    && connectionTypeInfo.SubConnectionType == subConnectionType)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Reads through CustomAutoFillHtmlItems, which builds a new array on each call.
        /// </summary>
        public bool HasCustomAutoFillHtmlItems()
        {
            return !ArrayUtils.IsNullOrEmpty(CustomAutoFillHtmlItems);
        }

        /// <summary>
        /// XmlSerializer checks a public bool named after a member plus Specified to decide whether
        /// to write that member; this keeps an empty autofill item array out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool CustomAutoFillHtmlItemsSpecified
        {
            get { return HasCustomAutoFillHtmlItems(); }
            // The empty setter discards the value the serializer assigns while reading, so the
            // result always depends on the data.
            set {}
        }

        /// <summary>
        /// PassportExpiration cannot be null, so DateTime.MinValue stands for unset;
        /// PassportExpirationSpecified uses this to leave an unset date out of the XML.
        /// </summary>
        public bool HasPassportExpiration()
        {
            return PassportExpiration != DateTime.MinValue;
        }

        [XmlIgnore]
        public bool PassportExpirationSpecified
        {
            get { return HasPassportExpiration(); }
            set {}
        }

        public bool HasSoftwareExpiration()
        {
            return SoftwareExpiration.HasValue;
        }

        [XmlIgnore]
        public bool SoftwareExpirationSpecified
        {
            get { return HasSoftwareExpiration(); }
            set {}
        }

        public bool HasSoftwarePurchase()
        {
            return SoftwarePurchase.HasValue;
        }

        [XmlIgnore]
        public bool SoftwarePurchaseSpecified
        {
            get { return HasSoftwarePurchase(); }
            set {}
        }

        [DefaultValue(100)]
        public int ZoomFactor { get; set; }

        /// <summary>
        /// Compares against today's date at midnight, so a passport that expires today is not yet
        /// expired.
        /// </summary>
        public bool IsExpiredPassport
        {
            // Ticks > 0 rules out the unset MinValue date before the comparison.
            get { return PassportExpiration.Ticks > 0 && PassportExpiration < DateTime.Now.Date; }
        }

        public bool IsExpiredSoftwareRenewal
        {
            get { return SoftwareExpiration != null && SoftwareExpiration < DateTime.Now.Date; }
        }

        /// <summary>
        /// True when the passport is not yet expired and expires within the notification window set
        /// in options; for example, a window of 30 and an expiration 10 days ahead give 10 days,
        /// which counts.
        /// </summary>
        public bool IsExpiringPassport
        {
            get
            {
                if (IsExpiredPassport)
                {
                    return false;
                }

                // A window below 1 turns the notification off.
                if (Managers.OptionManager.Options.NotificationExpiringPassportDays < 1)
                {
                    return false;
                }

                // PassportExpiration converts to a nullable date with a value, so the -1 result
                // for no date does not arise here.
                int days = GetExpirationDays(PassportExpiration);
                return days >= 0 && days <= Managers.OptionManager.Options.NotificationExpiringPassportDays;
            }
        }

        /// <summary>
        /// Follows the same rules as IsExpiringPassport but uses SoftwareExpiration and the
        /// software renewal window from options.
        /// </summary>
        public bool IsExpiringSoftwareRenewal
        {
            get
            {
                if (IsExpiredSoftwareRenewal)
                {
                    return false;
                }
                if (!SoftwareExpiration.HasValue)
                {
                    return false;
                }

                if (Managers.OptionManager.Options.NotificationExpiringSoftwareRenewalDays < 1)
                {
                    return false;
                }

                int days = GetExpirationDays(this.SoftwareExpiration);
                return days >= 0 && days <= Managers.OptionManager.Options.NotificationExpiringSoftwareRenewalDays;
            }
        }

		#region UI
	    #region Properties 
        /// <summary>
        /// The Mobile* properties return the same values as the corresponding form and control
        /// properties of this class.
        /// </summary>
        public string MobileSubmitControlId
        {
            get { return SubmitControlId; }
        }

        public string MobileDomainControlId
        {
            get { return DomainControlId; }
        }

        public string MobileFormId
        {
            get { return  FormId; }
        }
        
        public string MobileOTPControlId
        {
            get { return WebOTPHtmlElementName; }
        }

        public string MobilePasswordControlId
        {
            get { return PasswordControlId; }
        }
        
        public string MobileUserNameControlId
        {
            get { return UserNameControlId; }
        }
        
        [DefaultValue(MozillaManualProxyConfigurationProxyType.Default)]
        public MozillaManualProxyConfigurationProxyType MozillaManualProxyConfigurationProxyType { get; set; }
        
        public MozillaNetworkProxyType MozillaProxyType
        {
            get { return MozillaNetworkProxyType.Default; }
        }

        public string OTPControlId
        {
            get { return WebOTPHtmlElementName; }
        }

        /// <summary>
        /// PasswordControlId and UserNameControlId return fixed text whatever the record holds, and
        /// MobilePasswordControlId and MobileUserNameControlId pass those same constants on.
        /// </summary>
        public string PasswordControlId
        {
            get { return "pwd"; }
        }

        /// <summary>
        /// ProxyPort always returns 0 and ProxyUrl always returns null, so this class supplies no
        /// proxy settings.
        /// </summary>
        public int ProxyPort
        {
            get { return 0; }
        }

        public string ProxyUrl
        {
            get { return null; }
        }

        public string UserNameControlId
        {
            get { return "email"; }
        }
        #endregion//Properties
	    #endregion//UI

        #region internal protected methods
        /// <summary>
        ///     Delete complex members (UI)
        /// </summary>
        internal protected override void CleanComplexMemberLists()
        {
            base.CleanComplexMemberLists();
            // Clearing before dropping the reference empties the list for any other object still
            // holding the same instance.
            if (customAutoFillHtmlItemsList != null)
            {
                customAutoFillHtmlItemsList.Clear();
                customAutoFillHtmlItemsList = null;
            }
            if (ConnectionTypes != null)
            {
                ConnectionTypes.Clear();
                ConnectionTypes = null;
            }
        }

        /// <summary>
        /// Applies a domain only to DataEntry connections, writing it to both Domain and WebDomain;
        /// true reports the value was taken. A null parameter leaves both unchanged and returns
        /// false, which also holds for SetPasswordField and SetUsernameField below.
        /// </summary>
        internal protected override bool SetDomainField(Connection record, ConnectionType connectionType, string currentSessionId, string parameter)
        {
            if (connectionType == ConnectionType.DataEntry && parameter != null)
            {
				Domain = parameter;
				WebDomain = parameter;
				return true;
			}
            return false;
        }

        /// <summary>
        /// Sets the account and web passwords together, so both encrypted companions receive the
        /// same value.
        /// </summary>
        internal protected override bool SetPasswordField(Connection record, ConnectionType connectionType, string currentSessionId, string parameter)
        {
            if (connectionType == ConnectionType.DataEntry && parameter != null)
            {
				Password = parameter;
				WebPassword = parameter;
				return true;
			}
            return false;
        }

        /// <summary>
        /// Writes UserName and WebUserName together, so the interface's UserName returns this value
        /// whichever field it reads.
        /// </summary>
        internal protected override bool SetUsernameField(Connection record, ConnectionType connectionType, string currentSessionId, string parameter)
        {
            if (connectionType == ConnectionType.DataEntry && parameter != null)
            {
				UserName = parameter;
				WebUserName = parameter;
				return true;
			}
            return false;
        }
        #endregion //internal protected methods

        #region private methods

        /// <summary>
        /// A single constant passphrase for every instance and every encrypted property; changing
        /// the returned text would leave values already stored under the old one undecryptable by
        /// these getters.
        /// </summary>
        private static string cipherPassphrase()
        {
            return "DataEntryConnection";
        }

        /// <summary>
        /// Builds a new list of Clone() copies in the same order, for use by DeepClone.
        /// </summary>
        private List<DataEntryConnectionTypeInfo> CloneConnectionTypes()
        {
            List<DataEntryConnectionTypeInfo> connectionTypes = new List<DataEntryConnectionTypeInfo>();
            foreach (DataEntryConnectionTypeInfo connectionTypeInfo in ConnectionTypes)
            {
                connectionTypes.Add(connectionTypeInfo.Clone());
            }
            return connectionTypes;
        }

        /// <summary>
        /// Builds a new list of Duplicate() copies of each autofill item, so the clone does not
        /// share item objects with the original.
        /// </summary>
        private List<WebCustomAutoFillHtmlItem> CloneCustomAutoFillHtmlItemsList()
        {
            List<WebCustomAutoFillHtmlItem> webCustomAutoFillHtmlItemsList = new List<WebCustomAutoFillHtmlItem>();
            foreach (WebCustomAutoFillHtmlItem webCustomAutoFillHtmlItem in CustomAutoFillHtmlItemsList)
            {
                webCustomAutoFillHtmlItemsList.Add(webCustomAutoFillHtmlItem.Duplicate());
            }
            return webCustomAutoFillHtmlItemsList;
        }
        #endregion
    }
}
