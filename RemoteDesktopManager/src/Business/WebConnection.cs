/*
 * Holds the settings of a browser-based connection: login values and the form control IDs used to
 * fill them in, proxy and one-time-password settings, and display options. Secrets (Password,
 * ProxyPassword, OTPKey) are exposed as plain properties that encrypt into Safe* properties, and
 * only the Safe* forms are written by XmlSerializer. The custom fill items live in a lazily
 * created list that is serialized through an array view, and Clone deep-copies that list. The
 * IAutoFillConnection members hand login values and the URL given through SetWebBrowserUrl to
 * auto-fill code, and the Try* overrides accept values only for the WebBrowser connection type.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public partial class WebConnection : BaseConnection, IAutoFillConnection
    {
        /// <summary>
        /// Backing store for CustomAutoFillHtmlItemsList; it stays null until first read, and
        /// Dispose sets it back to null.
        /// </summary>
        private List<WebCustomAutoFillHtmlItem> customAutoFillHtmlItemsList;
        /// <summary>
        /// URL reported through IAutoFillConnection.Url; only SetWebBrowserUrl writes it, so it is
        /// null until that call.
        /// </summary>
        private string webBrowserUrl;

        /// <summary>
        /// XmlSerializer leaves out a value equal to its DefaultValue and does not apply the
        /// attribute when reading, so an omitted member keeps whatever this constructor gives it;
        /// e.g. a missing ZoomFactor reads back as 100 and a missing OTPTimeStep as 30.
        /// </summary>
        public WebConnection()
        {
            // Goes through the Password setter, which stores an empty SafePassword for empty
            // input.
            Password = string.Empty;

            UserName = string.Empty;
            Domain = string.Empty;
            UserNameControlId = string.Empty;
            DomainControlId = string.Empty;
            PasswordControlId = string.Empty;
            OTPControlId = string.Empty;
            SubmitControlId = string.Empty;
            FormId = string.Empty;
            MobileUserNameControlId = string.Empty;
            MobileDomainControlId = string.Empty;
            MobilePasswordControlId = string.Empty;
            MobileOTPControlId = string.Empty;
            MobileSubmitControlId = string.Empty;
            MobileFormId = string.Empty;

            AutoFillLogin = true;
            AutoSubmit = true;
            ShowFavicon = true;
            ShowUrl = true;
            ShowToolbar = true;
            OnlySendPasswordInPasswordField = true;

            MozillaProxyType = MozillaNetworkProxyType.Default;
            ProxyUrl = string.Empty;
            ProxyExcludedList = string.Empty;
            ChromeProxyType = ChromeProxyType.None;
            ProxyCredentialSource = CredentialSourceMode.None;
            ProxyCredentialDynamicValue = string.Empty;
            ProxyCredentialConnectionID = string.Empty;
            ProxyCredentialDynamicDescription = string.Empty;
            ProxyCredentialConnectionGroup = string.Empty;
            ProxyUsername = string.Empty;
            ProxyPassword = string.Empty;
            ProxyDomain = string.Empty;
            OTPKey = string.Empty;
            OTPTimeStep = 30;
            OTPCodeSize = OTPCodeSize.Six;
            OTPHashAlgorithm = OTPHashAlgorithm.SHA1;
            OTPCredentialId = string.Empty;
            OTPPrivateVaultSearchString = string.Empty;

            RegularExpression = string.Empty;
            BrowserExtensionLinkerCompareType = BrowserExtensionLinkerCompareType.Default;
            DelayedRefreshTime = 0;
            ZoomFactor = 100;

            AutoFillDelay = 100;
        }

        [DefaultValue(false)]
        public bool AlwaysLaunchOnProtocolRequest { get; set; }

        /// <summary>
        /// Also written by the UseBasicAuthentication setter, which sets Basic here.
        /// </summary>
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

        [DefaultValue(BrowserExtensionLinkerCompareType.Default)]
        public BrowserExtensionLinkerCompareType BrowserExtensionLinkerCompareType { get; set; }

        /// <summary>
        /// True when at least one of the submit, user name, password or OTP control IDs is
        /// non-empty, or at least one custom item exists; DomainControlId, FormId and the Mobile*
        /// IDs do not count. E.g. with only DomainControlId set the result is false, and adding one
        /// custom item makes it true.
        /// </summary>
        public bool CanAutoFill
        {
            get
            {
                if (!String.IsNullOrEmpty(SubmitControlId) || 
                    !String.IsNullOrEmpty(UserNameControlId) ||
                    !String.IsNullOrEmpty(PasswordControlId) ||
                    !String.IsNullOrEmpty(OTPControlId) ||
                    (CustomAutoFillHtmlItems != null && CustomAutoFillHtmlItems.Any()))
                    return true;

                return false;
            }
        }

        [DefaultValue(ChromeProxyType.None)]
        public ChromeProxyType ChromeProxyType { get; set; }

        /// <summary>
        /// Array view of CustomAutoFillHtmlItemsList that XmlSerializer reads and writes. The
        /// getter returns a fresh copy each time, so adding or replacing entries in the returned
        /// array does not change the list, while the setter replaces the list contents and treats
        /// null or empty as clearing it.
        /// </summary>
        public WebCustomAutoFillHtmlItem[] CustomAutoFillHtmlItems
        {
            get
            {
                return CustomAutoFillHtmlItemsList.ToArray();
            }
            set
            {
                // Clearing first makes the setter a full replace; the existing list object is
                // kept, so holders of a reference to it see the new items.
                CustomAutoFillHtmlItemsList.Clear();
                if (!ArrayUtils.IsNullOrEmpty(value))
                {
                    CustomAutoFillHtmlItemsList.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Never returns null: a null backing field is replaced by a new empty list on read,
        /// including after Dispose or after a null assignment through the setter.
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
            set
            {
                customAutoFillHtmlItemsList = value;
            }
        }

        [DefaultValue("")]
        public string CustomJavaScript { get; set; }

        [DefaultValue(0)]
        public int DelayedRefreshTime { get; set; }

        [DefaultValue(false)]
        public bool DisableAutomation { get; set; }

        [DefaultValue(false)]
        public bool DisableAutoSubmit { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue("")]
        public string DomainControlId { get; set; }

        [DefaultValue(false)]
        public bool EnableAutoFillDelay { get; set; }

        [DefaultValue(false)]
        public bool EnableKeyboardShortcuts { get; set; }

        [DefaultValue(false)]
        public bool EnableWebBrowserExtension { get; set; }

        [DefaultValue(false)]
        public bool Force32Bit { get; set; }

        [DefaultValue(false)]
        public bool ForceHttps { get; set; }

        [DefaultValue("")]
        public virtual string FormId { get; set; }

        [DefaultValue(false)]
        public bool IgnoreCertificateAuthentication { get; set; }

        [DefaultValue(false)]
        public bool IgnoreCertificateErrors { get; set; }

        [DefaultValue("")]
        public string LanguageCode { get; set; }

        [DefaultValue("")]
        public string MobileDomainControlId { get; set; }
        [DefaultValue("")]
        public string MobileFormId { get; set; }
        [DefaultValue("")]
        public string MobileOTPControlId { get; set; }
        [DefaultValue("")]
        public string MobilePasswordControlId { get; set; }
        [DefaultValue("")]
        public string MobileSubmitControlId { get; set; }
        [DefaultValue("")]
        public string MobileUserNameControlId { get; set; }

        [DefaultValue(MozillaManualProxyConfigurationProxyType.Default)]
        public MozillaManualProxyConfigurationProxyType MozillaManualProxyConfigurationProxyType { get; set; }

        [DefaultValue(MozillaNetworkProxyType.Default)]
        public MozillaNetworkProxyType MozillaProxyType { get; set; }

        [DefaultValue(false)]
        public bool NoMerge { get; set; }

        [DefaultValue(true)]
        public bool OnlySendPasswordInPasswordField { get; set; }

        [DefaultValue(OTPCodeSize.Six)]
        public OTPCodeSize OTPCodeSize { get; set; }
        [DefaultValue("")]
        public string OTPControlId { get; set; }
        [DefaultValue("")]
        public string OTPCredentialId { get; set; }

        [DefaultValue(OTPHashAlgorithm.SHA1)]
        public OTPHashAlgorithm OTPHashAlgorithm { get; set; }

        /// <summary>
        /// Plain view over SafeOTPKey: writes encrypt with EncryptionKey, reads decrypt, and null
        /// or empty maps to an empty SafeOTPKey without calling EncryptionManager; XmlIgnore keeps
        /// the plain value out of the XML.
        /// </summary>
        [XmlIgnore]
        public string OTPKey
        {
            get
            {
                if (string.IsNullOrEmpty(SafeOTPKey))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeOTPKey, EncryptionKey);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeOTPKey = string.Empty;
                    return;
                }
                SafeOTPKey = Managers.EncryptionManager.EncryptBasic(value, EncryptionKey);
            }
        }
        [DefaultValue("")]
        public string OTPPrivateVaultSearchString { get; set; }

        [DefaultValue(30)]
        public int OTPTimeStep { get; set; }

        /// <summary>
        /// Same scheme as OTPKey, over SafePassword; every read decrypts again, including reads
        /// through IAutoFillConnection.Password and IsValidAutoFillPassword.
        /// </summary>
        [XmlIgnore]
        public virtual string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafePassword, EncryptionKey);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                    return;
                }
                SafePassword = Managers.EncryptionManager.EncryptBasic(value, EncryptionKey);
            }
        }

        [DefaultValue("")]
        public virtual string PasswordControlId { get; set; }
        
        [DefaultValue(false)]
        public bool PrivateSession { get; set; }

        [DefaultValue(false)]
        public bool PromptForCredentials { get; set; }

        [DefaultValue("")]
        public string ProxyCredentialConnectionGroup { get; set; }
        [DefaultValue("")]
        public string ProxyCredentialConnectionID { get; set; }
        [DefaultValue("")]
        public string ProxyCredentialDynamicDescription { get; set; }
        [DefaultValue("")]
        public string ProxyCredentialDynamicValue { get; set; }

        [DefaultValue(CredentialSourceMode.None)]
        public CredentialSourceMode ProxyCredentialSource { get; set; }

        [DefaultValue("")]
        public string ProxyDomain { get; set; }
        [DefaultValue("")]
        public string ProxyExcludedList { get; set; }

        /// <summary>
        /// Same encrypt-on-write, decrypt-on-read scheme, over SafeProxyPassword.
        /// </summary>
        [XmlIgnore]
        public string ProxyPassword
        {
            get
            {
                if (string.IsNullOrEmpty(SafeProxyPassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(SafeProxyPassword, EncryptionKey);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeProxyPassword = string.Empty;
                    return;
                }
                SafeProxyPassword = Managers.EncryptionManager.EncryptBasic(value, EncryptionKey);
            }
        }
        [DefaultValue(0)]
        public int ProxyPort { get; set; }
        [DefaultValue(false)]
        public bool ProxyPromptForCredentials { get; set; }
        [DefaultValue("")]
        public string ProxyUrl { get; set; }
        [DefaultValue("")]
        public string ProxyUsername { get; set; }

        [DefaultValue("")]
        public string RegularExpression { get; set; }

        [DefaultValue(0)]
        public virtual int ResubmitTimeout { get; set; }

        /// <summary>
        /// Encrypted forms that are actually serialized; setting them directly bypasses encryption,
        /// and any non-empty value is later passed to DecryptBasic with this class's key.
        /// </summary>
        [DefaultValue("")]
        public string SafeOTPKey { get; set; }
        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string SafeProxyPassword { get; set; }
        [DefaultValue(false)]
        public virtual bool ScriptErrorsSuppressed { get; set; }
        [DefaultValue(true)]
        public bool ShowFavicon { get; set; }
        [DefaultValue(true)]
        public bool ShowToolbar { get; set; }
        [DefaultValue(true)]
        public bool ShowUrl { get; set; }

        [DefaultValue("")]
        public virtual string SubmitControlId { get; set; }
        [DefaultValue(false)]
        public virtual bool SubmitWithoutUserName { get; set; }

        [DefaultValue(WebTabPageMode.Automatic)]
        public WebTabPageMode TabPageMode { get; set; }

        [DefaultValue(false)]
        public bool UrlEncodeBasicAuthentication { get; set; }

        /// <summary>
        /// Derived from AuthenticationMode rather than stored. Setting true switches the mode to
        /// Basic; setting false changes nothing, so leaving Basic needs a write to
        /// AuthenticationMode. With DefaultValue(false), it is written to XML only when true, and
        /// reading that true back sets the mode again.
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
                if (value)
                {
                    AuthenticationMode = WebBrowserAuthenticationMode.Basic;
                }
            }
        }

        [DefaultValue(DefaultBoolean.Default)]
        public virtual DefaultBoolean UseLegacyClick { get; set; }

        /// <summary>
        /// Whether the tab takes the title of the page shown.
        /// </summary>
        [DefaultValue(DefaultBoolean.Default)]
        public virtual DefaultBoolean UseWebPageTitle { get; set; }

        /// <summary>
        /// Derived from BrowserExtensionLinkerCompareType: true for RegexDomain or RegexURL. The
        /// setter only ever moves a non-regex type to RegexDomain; e.g. from Default, setting true
        /// gives RegexDomain, and a later false leaves RegexDomain, so the getter still returns
        /// true.
        /// </summary>
        [DefaultValue(false)]
        public bool UseRegularExpression
        {
            get
            {
                return this.BrowserExtensionLinkerCompareType == BrowserExtensionLinkerCompareType.RegexDomain || this.BrowserExtensionLinkerCompareType == BrowserExtensionLinkerCompareType.RegexURL;
            }
            set
            {
                if (this.BrowserExtensionLinkerCompareType == BrowserExtensionLinkerCompareType.RegexDomain || this.BrowserExtensionLinkerCompareType == BrowserExtensionLinkerCompareType.RegexURL)
                    return; //Do not ovveride BrowserExtensionLinkerCompareType

                if (value)
                {
                    this.BrowserExtensionLinkerCompareType = BrowserExtensionLinkerCompareType.RegexDomain;
                }
            }
        }

        [DefaultValue("")]
        public string UserName { get; set; }
        [DefaultValue("")]
        public virtual string UserNameControlId { get; set; }

        [DefaultValue(WebBrowserSubApplication.Default)]
        public WebBrowserSubApplication WebBrowserSubApplication { get; set; }

        [DefaultValue(100)]
        public int ZoomFactor { get; set; }

        /// <summary>
        /// These follow XmlSerializer's Specified convention: when one of these getters returns
        /// false, the matching member is left out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool CustomAutoFillHtmlItemsSpecified
        {
            // False when there are no custom items, so an empty item list is not written.
            get { return this.AreCustomAutoFillHtmlItemsSpecified(); }
            set { } // This is needed for serialization to work.
        }

        [XmlIgnore]
        public bool DomainControlIdSpecified
        {
            get { return this.IsDomainControlIdSpecified(); }
            set { } // This is needed for serialization to work.
        }

        [XmlIgnore]
        public bool PasswordControlIdSpecified
        {
            get { return this.IsPasswordControlIdSpecified(); }
            set { } // This is needed for serialization to work.
        }

        [XmlIgnore]
        public bool SubmitControlIdSpecified
        {
            get { return this.IsSubmitControlIdSpecified(); }
            set { } // This is needed for serialization to work.
        }

        [XmlIgnore]
        public bool UserNameControlIdSpecified
        {
            get { return this.IsUserNameControlIdSpecified(); }
            set { } // This is needed for serialization to work.
        }

        /// <summary>
        /// Visible only through an IAutoFillConnection reference; Password decrypts SafePassword on
        /// each read.
        /// </summary>
        string IAutoFillConnection.Domain { get { return Domain; } }
        string IAutoFillConnection.Password { get { return Password; } }

        string IAutoFillConnection.Url { get { return this.webBrowserUrl; } }
        string IAutoFillConnection.Username { get { return UserName; } }

        /// <summary>
        /// Runs the base cleanup first, then clears user name and domain; the password is cleared
        /// by ClearPassword, not here.
        /// </summary>
        public override void CleanCredentials()
        {
            base.CleanCredentials();

            UserName = string.Empty;
            Domain = string.Empty;
        }

        /// <summary>
        /// Base clearing runs first, then the Password setter leaves SafePassword empty.
        /// </summary>
        public override void ClearPassword()
        {
            base.ClearPassword();

            Password = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone copies the list reference, so without the replacement the copy and the
        /// original would share one list; each item is copied with Duplicate instead. All other
        /// fields, base ones included, remain shallow copies.
        /// </summary>
        public WebConnection Clone()
        {
            var connection = MemberwiseClone() as WebConnection;
            if (connection != null)
            {
                connection.CustomAutoFillHtmlItemsList = CloneCustomAutoFillHtmlItems();
            }
            return connection;
        }

        /// <summary>
        /// Reading CustomAutoFillHtmlItemsList here creates an empty list on the original if it had
        /// none; the result keeps the original order.
        /// </summary>
        private List<WebCustomAutoFillHtmlItem> CloneCustomAutoFillHtmlItems()
        {
            var customAutoFillHtmlItems = new List<WebCustomAutoFillHtmlItem>();

            foreach (var item in this.CustomAutoFillHtmlItemsList)
            {
                customAutoFillHtmlItems.Add(item.Duplicate());
            }
            return customAutoFillHtmlItems;
        }

        /// <summary>
        /// Backs CustomAutoFillHtmlItemsSpecified; it builds an array copy of the list only to test
        /// it for emptiness.
        /// </summary>
        public bool AreCustomAutoFillHtmlItemsSpecified()
        {
            return ArrayUtils.IsNullOrEmpty(CustomAutoFillHtmlItems) == false;
        }

        /// <summary>
        /// Backs DomainControlIdSpecified; like the password, submit and user name variants, it
        /// only calls IsControlIdSpecified.
        /// </summary>
        public bool IsDomainControlIdSpecified()
        {
            return this.IsControlIdSpecified();
        }

        public bool IsPasswordControlIdSpecified()
        {
            return this.IsControlIdSpecified();
        }

        public bool IsSubmitControlIdSpecified()
        {
            return this.IsControlIdSpecified();
        }

        /// <summary>
        /// True for any UseLegacyClick value other than DefaultBoolean.Default.
        /// </summary>
        public virtual bool IsUseLegacyClickSpecified()
        {
            return this.UseLegacyClick != DefaultBoolean.Default;
        }

        public bool IsUserNameControlIdSpecified()
        {
            return this.IsControlIdSpecified();
        }

        /// <summary>
        /// Snapshot of the extension matching settings; UseRegularExpression is computed from the
        /// same compare type, so in the result it agrees with CompareType.
        /// </summary>
        public BrowserExtensionMetaData GetBrowserExtensionMetaData()
        {
            return new BrowserExtensionMetaData
            {
                CompareType = this.BrowserExtensionLinkerCompareType,
                Enabled = this.EnableWebBrowserExtension,
                RegularExpression = this.RegularExpression,
                UseRegularExpression = this.UseRegularExpression
            };
        }

        /// <summary>
        /// Forgets the login values (user name and domain); the password stays, ResetPassword clears it.
        /// </summary>
        public virtual void ResetData()
        {
            UserName = string.Empty;
            Domain = string.Empty;
        }

        /// <summary>
        /// Empties Password through its setter, leaving SafePassword empty; user name and domain
        /// stay.
        /// </summary>
        public virtual void ResetPassword()
        {
            Password = string.Empty;
        }

        /// <summary>
        /// Dispatches virtually, so a subclass override of ResetData also changes what this does;
        /// ResetCredentials works the same way with ResetPassword.
        /// </summary>
        public virtual void ResetAuthentication() => ResetData();

        public virtual void ResetCredentials() => ResetPassword();

        /// <summary>
        /// Whether the login form is filled in for the user.
        /// </summary>
        public virtual bool IsAutoFillSupported() => AutoFillLogin;

        /// <summary>
        /// Decrypts the stored password to test it; an empty SafePassword gives false without
        /// decrypting.
        /// </summary>
        protected virtual bool IsValidAutoFillPassword() => !string.IsNullOrEmpty(Password);

        /// <summary>
        /// The only way to set the URL returned by IAutoFillConnection.Url; Clone copies the
        /// current value along with the other fields.
        /// </summary>
        internal void SetWebBrowserUrl(string url)
        {
            webBrowserUrl = url;
        }

        /// <summary>
        /// Clearing the list before dropping it also empties it for any caller still holding it;
        /// reading CustomAutoFillHtmlItemsList afterwards yields a new empty list.
        /// </summary>
        protected internal override void Dispose()
        {
            base.Dispose();

            if (customAutoFillHtmlItemsList != null)
            {
                customAutoFillHtmlItemsList.Clear();
                customAutoFillHtmlItemsList = null;
            }
        }

        /// <summary>
        /// Stores the value only for the WebBrowser connection type and a non-null domain,
        /// returning whether it did; an empty string is accepted and clears Domain.
        /// </summary>
        protected internal override bool TrySetDomain(Connection connection, ConnectionType connectionType, string subConnectionType, string domain)
        {
            if (connectionType != ConnectionType.WebBrowser)
                return false;

            if (domain == null)
                return false;

            Domain = domain;

            return true;
        }

        /// <summary>
        /// Same checks as TrySetDomain; the value goes through the Password setter, so an empty
        /// string empties SafePassword.
        /// </summary>
        protected internal override bool TrySetPassword(Connection connection, ConnectionType connectionType, string subConnectionType, string password)
        {
            if (connectionType != ConnectionType.WebBrowser)
                return false;

            if (password == null)
                return false;

            Password = password;

            return true;
        }

        /// <summary>
        /// Same checks as TrySetDomain, storing into UserName.
        /// </summary>
        protected internal override bool TrySetUsername(Connection connection, ConnectionType connectionType, string subConnectionType, string username)
        {
            if (connectionType != ConnectionType.WebBrowser)
                return false;

            if (username == null)
                return false;

            UserName = username;

            return true;
        }

        /// <summary>
        /// Override point for the four control ID Specified properties; this class always answers
        /// true, so they report true unless a subclass overrides this.
        /// </summary>
        protected virtual bool IsControlIdSpecified()
        {
            return true;
        }

        /// <summary>
        /// Password, ProxyPassword and OTPKey all encrypt and decrypt with this one constant key,
        /// the same for every instance.
        /// </summary>
        private static string EncryptionKey
        {
            get { return "ENCRYPTION_KEY_PLACEHOLDER"; }
        }
    }
}
