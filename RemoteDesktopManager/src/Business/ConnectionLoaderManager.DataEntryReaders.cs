/*
 * Copies typed settings from XML elements onto a DataEntryConnection, one element per call,
 * picking the target property by the element's name. All four readers follow the same steps: they
 * note the element name, consume the element's text with ReadElementContentAsString, then convert
 * it with ParseBool, ParseDateTime, ParseEnum<T> or ParseInt. Element names that none of the cases
 * list are dropped without error, but their content has still been read. The caller must place the
 * reader on a start element, and after each call it finds the reader already past that element's
 * end tag.
 */
using Newtonsoft.Json.Linq;
using System.Xml;
using System.Xml.XPath;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {

        /// <summary>
        /// Handles the elements whose values are booleans, converting each text value with
        /// ParseBool before assigning it to the property of the same name.
        /// </summary>
        private static void LoadWebBrowserProperty(DataEntryConnection connection, XmlReader reader)
        {
            // The name has to be saved before the next step, because ReadElementContentAsString
            // moves the reader past the end tag, and after that reader.Name belongs to the
            // following node.
            var name = reader.Name;
            // An empty element gives an empty string here, and it is passed on to the parser
            // unchanged. XmlReader throws if the element has child elements, so only text-only
            // elements can be read by this method.
            var value = reader.ReadElementContentAsString();

            // Matching is ordinal and case-sensitive, so "autofilllogin" matches no case. There is
            // no default branch: an unknown element is consumed and ignored. If the same element
            // appears twice, the later value overwrites the earlier one.
            switch (name)
            {
                case "AutoFillLogin":
                    connection.AutoFillLogin = ParseBool(value);
                    break;
                case "AutomaticRefresh":
                    connection.AutomaticRefresh = ParseBool(value);
                    break;
                case "AutoSubmit":
                    connection.AutoSubmit = ParseBool(value);
                    break;
                case "CreditCardHideSensitive":
                    connection.CreditCardHideSensitive = ParseBool(value);
                    break;
                case "EmailIMAPSSL":
                    connection.EmailIMAPSSL = ParseBool(value);
                    break;
                case "EmailPOP3SSL":
                    connection.EmailPOP3SSL = ParseBool(value);
                    break;
                case "EmailSMIME":
                    connection.EmailSMIME = ParseBool(value);
                    break;
                case "EmailSMTPRequiresAuthentication":
                    connection.EmailSMTPRequiresAuthentication = ParseBool(value);
                    break;
                case "EmailSMTPSSL":
                    connection.EmailSMTPSSL = ParseBool(value);
                    break;
                case "EmailSMTPUseSamesAsIncoming":
                    connection.EmailSMTPUseSamesAsIncoming = ParseBool(value);
                    break;
                case "EnableAutoFillDelay":
                    connection.EnableAutoFillDelay = ParseBool(value);
                    break;
                // EnableWebBrowserExtension and WebEnableWebBrowserExtension (further down) are
                // separate elements that set separate properties. Neither overwrites the other,
                // and the same holds for the PasswordForAdministrator and UrlUseRegularExpression
                // pairs.
                case "EnableWebBrowserExtension":
                    connection.EnableWebBrowserExtension = ParseBool(value);
                    break;
                case "IgnoreCertificateAuthentication":
                    connection.IgnoreCertificateAuthentication = ParseBool(value);
                    break;
                case "IgnoreCertificateErrors":
                    connection.IgnoreCertificateErrors = ParseBool(value);
                    break;
                case "NoMerge":
                    connection.NoMerge = ParseBool(value);
                    break;
                case "OnlySendPasswordInPasswordField":
                    connection.OnlySendPasswordInPasswordField = ParseBool(value);
                    break;
                // This is stored as a boolean flag, not as a password string. Any actual password
                // text is not read by this method.
                case "PasswordForAdministrator":
                    connection.PasswordForAdministrator = ParseBool(value);
                    break;
                case "PrivateSession":
                    connection.PrivateSession = ParseBool(value);
                    break;
                case "ScriptErrorsSuppressed":
                    connection.ScriptErrorsSuppressed = ParseBool(value);
                    break;
                case "SecureNoteIsProtected":
                    connection.SecureNoteIsProtected = ParseBool(value);
                    break;
                case "ShowFavicon":
                    connection.ShowFavicon = ParseBool(value);
                    break;
                case "ShowToolbar":
                    connection.ShowToolbar = ParseBool(value);
                    break;
                case "SoftwareIsAutomaticRenewal":
                    connection.SoftwareIsAutomaticRenewal = ParseBool(value);
                    break;
                case "SoftwareIsSubscription":
                    connection.SoftwareIsSubscription = ParseBool(value);
                    break;
                case "SubmitWithoutUserName":
                    connection.SubmitWithoutUserName = ParseBool(value);
                    break;
                case "UrlEncodeBasicAuthentication":
                    connection.UrlEncodeBasicAuthentication = ParseBool(value);
                    break;
                case "UrlUseRegularExpression":
                    connection.UrlUseRegularExpression = ParseBool(value);
                    break;
                case "UseBasicAuthentication":
                    connection.UseBasicAuthentication = ParseBool(value);
                    break;
                case "WebClearCache":
                    connection.WebClearCache = ParseBool(value);
                    break;
                case "WebEnableWebBrowserExtension":
                    connection.WebEnableWebBrowserExtension = ParseBool(value);
                    break;
                case "WebPasswordForAdministrator":
                    connection.WebPasswordForAdministrator = ParseBool(value);
                    break;
                case "WebUrlUseRegularExpression":
                    connection.WebUrlUseRegularExpression = ParseBool(value);
                    break;
            }
        }

        /// <summary>
        /// Handles only PassportExpiration. Any other element name passed here is consumed and
        /// discarded, so a passport field with a non-date type has to go through one of the other
        /// readers.
        /// </summary>
        private static void LoadPassportProperty(DataEntryConnection connection, XmlReader reader)
        {
            var name = reader.Name;
            var value = reader.ReadElementContentAsString();

            switch (name)
            {
                case "PassportExpiration":
                    // The text is converted by ParseDateTime, and this method does no further
                    // checking of the resulting date.
                    connection.PassportExpiration = ParseDateTime(value);
                    break;
            }
        }

        /// <summary>
        /// Handles the elements whose values are enumerations. Each case names its target enum type
        /// explicitly in ParseEnum&lt;T&gt;, because several properties share one enum type and the
        /// property name alone does not say which type to use.
        /// </summary>
        private static void LoadWebBrowserEnumProperty(DataEntryConnection connection, XmlReader reader)
        {
            var name = reader.Name;
            var value = reader.ReadElementContentAsString();

            switch (name)
            {
                case "AuthenticationMode":
                    connection.AuthenticationMode = ParseEnum<WebBrowserAuthenticationMode>(value);
                    break;
                // BrowserApplication and WebBrowserApplication both parse into the
                // WebBrowserApplication enum but set different properties. The same applies to
                // BrowserSubApplication and WebBrowserSubApplication.
                case "BrowserApplication":
                    connection.BrowserApplication = ParseEnum<WebBrowserApplication>(value);
                    break;
                // The Account and Web variants use the same enum type,
                // BrowserExtensionLinkerCompareType, but are kept as independent settings.
                case "BrowserExtensionLinkerCompareTypeAccount":
                    connection.BrowserExtensionLinkerCompareTypeAccount = ParseEnum<BrowserExtensionLinkerCompareType>(value);
                    break;
                case "BrowserExtensionLinkerCompareTypeWeb":
                    connection.BrowserExtensionLinkerCompareTypeWeb = ParseEnum<BrowserExtensionLinkerCompareType>(value);
                    break;
                case "BrowserSubApplication":
                    connection.BrowserSubApplication = ParseEnum<WebBrowserSubApplication>(value);
                    break;
                case "CryptocurrencyType":
                    connection.CryptocurrencyType = ParseEnum<DataEntryCryptocurrencyType>(value);
                    break;
                case "DefaultAction":
                    connection.DefaultAction = ParseEnum<DataEntryAction>(value);
                    break;
                // IMAP, POP3 and SMTP each get their own authentication setting, all of type
                // EmailAuthenticationType. Setting one does not affect the other two.
                case "EmailIMAPAuthentication":
                    connection.EmailIMAPAuthentication = ParseEnum<EmailAuthenticationType>(value);
                    break;
                case "EmailPOP3Authentication":
                    connection.EmailPOP3Authentication = ParseEnum<EmailAuthenticationType>(value);
                    break;
                case "EmailSMTPAuthentication":
                    connection.EmailSMTPAuthentication = ParseEnum<EmailAuthenticationType>(value);
                    break;
                case "MozillaManualProxyConfigurationProxyType":
                    connection.MozillaManualProxyConfigurationProxyType = ParseEnum<MozillaManualProxyConfigurationProxyType>(value);
                    break;
                case "PassportGender":
                    connection.PassportGender = ParseEnum<Gender>(value);
                    break;
                case "SecureNoteType":
                    connection.SecureNoteType = ParseEnum<SecureNoteType>(value);
                    break;
                case "TabPageMode":
                    connection.TabPageMode = ParseEnum<WebTabPageMode>(value);
                    break;
                // UseLegacyClick is a DefaultBoolean enum rather than a bool, which is why it is
                // parsed here and not by ParseBool in LoadWebBrowserProperty.
                case "UseLegacyClick":
                    connection.UseLegacyClick = ParseEnum<DefaultBoolean>(value);
                    break;
                case "WalletType":
                    connection.WalletType = ParseEnum<DataEntryWalletType>(value);
                    break;
                case "WebBrowserApplication":
                    connection.WebBrowserApplication = ParseEnum<WebBrowserApplication>(value);
                    break;
                case "WebBrowserSubApplication":
                    connection.WebBrowserSubApplication = ParseEnum<WebBrowserSubApplication>(value);
                    break;
                // Although it is a size, WebOTPCodeSize is an OTPCodeSize enum, so it belongs here
                // and not in the integer reader. WebOTPTimeStep, by contrast, is parsed as an int.
                case "WebOTPCodeSize":
                    connection.WebOTPCodeSize = ParseEnum<OTPCodeSize>(value);
                    break;
                case "WebOTPHashAlgorithm":
                    connection.WebOTPHashAlgorithm = ParseEnum<OTPHashAlgorithm>(value);
                    break;
                case "WifiWirelessSecurity":
                    connection.WifiWirelessSecurity = ParseEnum<WifiSecurity>(value);
                    break;
            }
        }

        /// <summary>
        /// Handles the elements whose values are integers, converting each with ParseInt. The same
        /// name-then-content order applies here as in the other readers.
        /// </summary>
        private static void LoadWebBrowserIntProperty(DataEntryConnection connection, XmlReader reader)
        {
            var name = reader.Name;
            var value = reader.ReadElementContentAsString();

            switch (name)
            {
                // The delay and timeout values are stored as raw integers. This method does not
                // convert units or apply bounds to them.
                case "ApplicationSendKeyDelay":
                    connection.ApplicationSendKeyDelay = ParseInt(value);
                    break;
                case "AutoFillDelay":
                    connection.AutoFillDelay = ParseInt(value);
                    break;
                case "AutomaticRefreshTime":
                    connection.AutomaticRefreshTime = ParseInt(value);
                    break;
                case "DelayedRefreshTime":
                    connection.DelayedRefreshTime = ParseInt(value);
                    break;
                // Ports are assigned exactly as ParseInt returns them. This method does no range
                // check, so a value outside 0 to 65535 would reach the connection unchanged.
                case "EmailIMAPPort":
                    connection.EmailIMAPPort = ParseInt(value);
                    break;
                case "EmailPOP3Port":
                    connection.EmailPOP3Port = ParseInt(value);
                    break;
                case "EmailSMTPPort":
                    connection.EmailSMTPPort = ParseInt(value);
                    break;
                case "ResubmitTimeout":
                    connection.ResubmitTimeout = ParseInt(value);
                    break;
                // SoftwareLicenseCount is read as an int like the other values, with no lower
                // bound checked here.
                case "SoftwareLicenseCount":
                    connection.SoftwareLicenseCount = ParseInt(value);
                    break;
                case "WebOTPTimeStep":
                    connection.WebOTPTimeStep = ParseInt(value);
                    break;
                // ZoomFactor is kept as an integer. A fractional value in the file would have to
                // pass through ParseInt before it could be stored here.
                case "ZoomFactor":
                    connection.ZoomFactor = ParseInt(value);
                    break;
            }
        }
    }
}
