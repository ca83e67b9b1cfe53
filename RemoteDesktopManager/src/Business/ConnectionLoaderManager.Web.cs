using System.Collections.Generic;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        // The names and kinds the Windows Admin Center readers (WindowsAdminCenterReaders) handle (each name as its reader matches it).
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cb2ae76ae090a3ed7c0373dc35798be45 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "AlwaysLaunchOnProtocolRequest", ConnectionLoaderPropertyType.Bool },
            { "AutoFillLogin", ConnectionLoaderPropertyType.Bool },
            { "AutomaticRefresh", ConnectionLoaderPropertyType.Bool },
            { "AutoSubmit", ConnectionLoaderPropertyType.Bool },
            { "ClearCache", ConnectionLoaderPropertyType.Bool },
            { "DisableAutoFillOnNewTab", ConnectionLoaderPropertyType.Bool },
            { "DisableAutomation", ConnectionLoaderPropertyType.Bool },
            { "DisableAutoSubmit", ConnectionLoaderPropertyType.Bool },
            { "DisableLoadingMessages", ConnectionLoaderPropertyType.Bool },
            { "DisableSameOriginPolicy", ConnectionLoaderPropertyType.Bool },
            { "EnableAutoFillDelay", ConnectionLoaderPropertyType.Bool },
            { "EnableKeyboardShortcuts", ConnectionLoaderPropertyType.Bool },
            { "EnableWebBrowserExtension", ConnectionLoaderPropertyType.Bool },
            { "Force32Bit", ConnectionLoaderPropertyType.Bool },
            { "ForceHttps", ConnectionLoaderPropertyType.Bool },
            { "IgnoreCertificateAuthentication", ConnectionLoaderPropertyType.Bool },
            { "IgnoreCertificateErrors", ConnectionLoaderPropertyType.Bool },
            { "NoMerge", ConnectionLoaderPropertyType.Bool },
            { "OnlySendPasswordInPasswordField", ConnectionLoaderPropertyType.Bool },
            { "OpenInNewWindow", ConnectionLoaderPropertyType.Bool },
            { "OverrideDefaultDownloadPath", ConnectionLoaderPropertyType.Bool },
            { "PrivateSession", ConnectionLoaderPropertyType.Bool },
            { "PromptForCredentials", ConnectionLoaderPropertyType.Bool },
            { "ProxyPromptForCredentials", ConnectionLoaderPropertyType.Bool },
            { "ScriptErrorsSuppressed", ConnectionLoaderPropertyType.Bool },
            { "ShowFavicon", ConnectionLoaderPropertyType.Bool },
            { "ShowToolbar", ConnectionLoaderPropertyType.Bool },
            { "ShowUrl", ConnectionLoaderPropertyType.Bool },
            { "SubmitWithoutUserName", ConnectionLoaderPropertyType.Bool },
            { "UrlEncodeBasicAuthentication", ConnectionLoaderPropertyType.Bool },
            { "UseBasicAuthentication", ConnectionLoaderPropertyType.Bool },
            { "UseRegularExpression", ConnectionLoaderPropertyType.Bool },
            { "AuthenticationMode", ConnectionLoaderPropertyType.Enum },
            { "BrowserExtensionLinkerCompareType", ConnectionLoaderPropertyType.Enum },
            { "ChromeProxyType", ConnectionLoaderPropertyType.Enum },
            { "DefaultDownloadAction", ConnectionLoaderPropertyType.Enum },
            { "MozillaManualProxyConfigurationProxyType", ConnectionLoaderPropertyType.Enum },
            { "MozillaProxyType", ConnectionLoaderPropertyType.Enum },
            { "OTPCodeSize", ConnectionLoaderPropertyType.Enum },
            { "OTPHashAlgorithm", ConnectionLoaderPropertyType.Enum },
            { "ProxyCredentialSource", ConnectionLoaderPropertyType.Enum },
            { "TabPageMode", ConnectionLoaderPropertyType.Enum },
            { "UseLegacyClick", ConnectionLoaderPropertyType.Enum },
            { "WebBrowserSubApplication", ConnectionLoaderPropertyType.Enum },
            { "AutoFillDelay", ConnectionLoaderPropertyType.Int },
            { "AutomaticRefreshTime", ConnectionLoaderPropertyType.Int },
            { "DelayedRefreshTime", ConnectionLoaderPropertyType.Int },
            { "OTPTimeStep", ConnectionLoaderPropertyType.Int },
            { "ProxyPort", ConnectionLoaderPropertyType.Int },
            { "ResubmitTimeout", ConnectionLoaderPropertyType.Int },
            { "ZoomFactor", ConnectionLoaderPropertyType.Int },
            { "Url", ConnectionLoaderPropertyType.String },
            { "CustomJavaScript", ConnectionLoaderPropertyType.String },
            { "DefaultDownloadPath", ConnectionLoaderPropertyType.String },
            { "Domain", ConnectionLoaderPropertyType.String },
            { "DomainControlId", ConnectionLoaderPropertyType.String },
            { "FormId", ConnectionLoaderPropertyType.String },
            { "LanguageCode", ConnectionLoaderPropertyType.String },
            { "MobileDomainControlId", ConnectionLoaderPropertyType.String },
            { "MobileFormId", ConnectionLoaderPropertyType.String },
            { "MobileOTPControlId", ConnectionLoaderPropertyType.String },
            { "MobilePasswordControlId", ConnectionLoaderPropertyType.String },
            { "MobileSubmitControlId", ConnectionLoaderPropertyType.String },
            { "MobileUserNameControlId", ConnectionLoaderPropertyType.String },
            { "OTPControlId", ConnectionLoaderPropertyType.String },
            { "OTPCredentialId", ConnectionLoaderPropertyType.String },
            { "OTPPrivateVaultSearchString", ConnectionLoaderPropertyType.String },
            { "PasswordControlId", ConnectionLoaderPropertyType.String },
            { "ProxyCredentialConnectionGroup", ConnectionLoaderPropertyType.String },
            { "ProxyCredentialConnectionID", ConnectionLoaderPropertyType.String },
            { "ProxyCredentialDynamicDescription", ConnectionLoaderPropertyType.String },
            { "ProxyCredentialDynamicValue", ConnectionLoaderPropertyType.String },
            { "ProxyDomain", ConnectionLoaderPropertyType.String },
            { "ProxyExcludedList", ConnectionLoaderPropertyType.String },
            { "ProxyUrl", ConnectionLoaderPropertyType.String },
            { "ProxyUsername", ConnectionLoaderPropertyType.String },
            { "RegularExpression", ConnectionLoaderPropertyType.String },
            { "SafeOTPKey", ConnectionLoaderPropertyType.String },
            { "SafePassword", ConnectionLoaderPropertyType.String },
            { "SafeProxyPassword", ConnectionLoaderPropertyType.String },
            { "SubmitControlId", ConnectionLoaderPropertyType.String },
            { "UserName", ConnectionLoaderPropertyType.String },
            { "UserNameControlId", ConnectionLoaderPropertyType.String },
            { "CustomAutoFillHtmlItems", ConnectionLoaderPropertyType.Complex },
        };

        /// <summary>
        /// The flag settings of a web entry, read like the WebDAV entry's; the element is consumed whatever its name.
        /// </summary>
        private static void ParseBoolProperty(WebConnection webConnection, XmlReader pReader)
        {
            var tagName = pReader.Name;
            var tagValue = pReader.ReadElementContentAsString();

            switch (tagName)
            {
                case "AlwaysLaunchOnProtocolRequest":
                    webConnection.AlwaysLaunchOnProtocolRequest = ParseBoolValue(tagValue);
                    break;
                case "AutoFillLogin":
                    webConnection.AutoFillLogin = ParseBoolValue(tagValue);
                    break;
                case "AutomaticRefresh":
                    webConnection.AutomaticRefresh = ParseBoolValue(tagValue);
                    break;
                case "AutoSubmit":
                    webConnection.AutoSubmit = ParseBoolValue(tagValue);
                    break;
                case "ClearCache":
                    webConnection.ClearCache = ParseBoolValue(tagValue);
                    break;
                case "DisableAutoFillOnNewTab":
                    webConnection.DisableAutoFillOnNewTab = ParseBoolValue(tagValue);
                    break;
                case "DisableAutomation":
                    webConnection.DisableAutomation = ParseBoolValue(tagValue);
                    break;
                case "DisableAutoSubmit":
                    webConnection.DisableAutoSubmit = ParseBoolValue(tagValue);
                    break;
                case "DisableLoadingMessages":
                    webConnection.DisableLoadingMessages = ParseBoolValue(tagValue);
                    break;
                case "DisableSameOriginPolicy":
                    webConnection.DisableSameOriginPolicy = ParseBoolValue(tagValue);
                    break;
                case "EnableAutoFillDelay":
                    webConnection.EnableAutoFillDelay = ParseBoolValue(tagValue);
                    break;
                case "EnableKeyboardShortcuts":
                    webConnection.EnableKeyboardShortcuts = ParseBoolValue(tagValue);
                    break;
                case "EnableWebBrowserExtension":
                    webConnection.EnableWebBrowserExtension = ParseBoolValue(tagValue);
                    break;
                case "Force32Bit":
                    webConnection.Force32Bit = ParseBoolValue(tagValue);
                    break;
                case "ForceHttps":
                    webConnection.ForceHttps = ParseBoolValue(tagValue);
                    break;
                case "IgnoreCertificateAuthentication":
                    webConnection.IgnoreCertificateAuthentication = ParseBoolValue(tagValue);
                    break;
                case "IgnoreCertificateErrors":
                    webConnection.IgnoreCertificateErrors = ParseBoolValue(tagValue);
                    break;
                case "NoMerge":
                    webConnection.NoMerge = ParseBoolValue(tagValue);
                    break;
                case "OnlySendPasswordInPasswordField":
                    webConnection.OnlySendPasswordInPasswordField = ParseBoolValue(tagValue);
                    break;
                case "OpenInNewWindow":
                    webConnection.OpenInNewWindow = ParseBoolValue(tagValue);
                    break;
                case "OverrideDefaultDownloadPath":
                    webConnection.OverrideDefaultDownloadPath = ParseBoolValue(tagValue);
                    break;
                case "PrivateSession":
                    webConnection.PrivateSession = ParseBoolValue(tagValue);
                    break;
                case "PromptForCredentials":
                    webConnection.PromptForCredentials = ParseBoolValue(tagValue);
                    break;
                case "ProxyPromptForCredentials":
                    webConnection.ProxyPromptForCredentials = ParseBoolValue(tagValue);
                    break;
                case "ShowFavicon":
                    webConnection.ShowFavicon = ParseBoolValue(tagValue);
                    break;
                case "ShowToolbar":
                    webConnection.ShowToolbar = ParseBoolValue(tagValue);
                    break;
                case "ShowUrl":
                    webConnection.ShowUrl = ParseBoolValue(tagValue);
                    break;
                case "UrlEncodeBasicAuthentication":
                    webConnection.UrlEncodeBasicAuthentication = ParseBoolValue(tagValue);
                    break;
                case "UseBasicAuthentication":
                    webConnection.UseBasicAuthentication = ParseBoolValue(tagValue);
                    break;
                case "UseRegularExpression":
                    webConnection.UseRegularExpression = ParseBoolValue(tagValue);
                    break;
            }
        }

        /// <summary>
        /// The choice settings of a web entry, read like the WebDAV entry's; the element is consumed whatever its name.
        /// </summary>
        private static void ParseEnumProperty(WebConnection webConnection, XmlReader pReader)
        {
            var tagName = pReader.Name;
            var tagValue = pReader.ReadElementContentAsString();

            switch (tagName)
            {
                case "AuthenticationMode":
                    webConnection.AuthenticationMode = ParseEnumValue<WebBrowserAuthenticationMode>(tagValue);
                    break;
                case "BrowserExtensionLinkerCompareType":
                    webConnection.BrowserExtensionLinkerCompareType = ParseEnumValue<BrowserExtensionLinkerCompareType>(tagValue);
                    break;
                case "ChromeProxyType":
                    webConnection.ChromeProxyType = ParseEnumValue<ChromeProxyType>(tagValue);
                    break;
                case "DefaultDownloadAction":
                    webConnection.DefaultDownloadAction = ParseEnumValue<ChromeDownloadAction>(tagValue);
                    break;
                case "MozillaManualProxyConfigurationProxyType":
                    webConnection.MozillaManualProxyConfigurationProxyType = ParseEnumValue<MozillaManualProxyConfigurationProxyType>(tagValue);
                    break;
                case "MozillaProxyType":
                    webConnection.MozillaProxyType = ParseEnumValue<MozillaNetworkProxyType>(tagValue);
                    break;
                case "OTPCodeSize":
                    webConnection.OTPCodeSize = ParseEnumValue<OTPCodeSize>(tagValue);
                    break;
                case "OTPHashAlgorithm":
                    webConnection.OTPHashAlgorithm = ParseEnumValue<OTPHashAlgorithm>(tagValue);
                    break;
                case "ProxyCredentialSource":
                    webConnection.ProxyCredentialSource = ParseEnumValue<CredentialSourceMode>(tagValue);
                    break;
                case "TabPageMode":
                    webConnection.TabPageMode = ParseEnumValue<WebTabPageMode>(tagValue);
                    break;
                case "WebBrowserSubApplication":
                    webConnection.WebBrowserSubApplication = ParseEnumValue<WebBrowserSubApplication>(tagValue);
                    break;
            }
        }

        /// <summary>
        /// The number settings of a web entry, read like the WebDAV entry's; the element is consumed whatever its name.
        /// </summary>
        private static void ParseIntProperty(WebConnection webConnection, XmlReader pReader)
        {
            var tagName = pReader.Name;
            var tagValue = pReader.ReadElementContentAsString();

            switch (tagName)
            {
                case "AutoFillDelay":
                    webConnection.AutoFillDelay = ParseIntValue(tagValue);
                    break;
                case "AutomaticRefreshTime":
                    webConnection.AutomaticRefreshTime = ParseIntValue(tagValue);
                    break;
                case "DelayedRefreshTime":
                    webConnection.DelayedRefreshTime = ParseIntValue(tagValue);
                    break;
                case "OTPTimeStep":
                    webConnection.OTPTimeStep = ParseIntValue(tagValue);
                    break;
                case "ProxyPort":
                    webConnection.ProxyPort = ParseIntValue(tagValue);
                    break;
                case "ZoomFactor":
                    webConnection.ZoomFactor = ParseIntValue(tagValue);
                    break;
            }
        }
    }
}
