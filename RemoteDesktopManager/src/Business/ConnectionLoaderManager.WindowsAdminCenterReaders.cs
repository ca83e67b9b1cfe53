/*
 * Reads the settings of a Windows Admin Center connection from XML into a
 * WindowsAdminCenterConnection, and one Windows Virtual PC setting into a
 * WindowsVirtualPCConnection. LoadWindowsAdminCenterConnection walks the child elements of the
 * connection's element and asks GetPropertyType what kind of value each name holds. It then hands
 * the reader to the bool, enum, int, string or complex loader, which matches the name to a single
 * property and assigns the converted text. All loaders share one XmlReader, so each must leave it
 * where the loop expects: past the element for the simple kinds, and still on the start tag for
 * the complex kind.
 */
using System;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Sets a boolean property. Each value is converted with BoolParse.
        /// </summary>
        private static void LoadWindowsAdminCenterX2C(WindowsAdminCenterConnection connection, XmlReader node)
        {
            // The name is saved before reading, because after ReadElementContentAsString the
            // reader sits on the next node and node.Name would describe that node instead.
            string nodeName = node.Name;
            // This reads the text and moves past the end tag. For an empty element such as
            // <ForceHttps/> it returns an empty string, and an element with child elements makes
            // XmlReader throw an XmlException.
            string value = node.ReadElementContentAsString();

            // String == is ordinal and case-sensitive, so "forcehttps" matches nothing. Each match
            // returns at once, so at most one property is set; a name matching no check is still
            // consumed and leaves the connection unchanged.
            if (nodeName == "AlwaysLaunchOnProtocolRequest") { connection.AlwaysLaunchOnProtocolRequest = BoolParse(value); return; }
            if (nodeName == "AutoFillLogin") { connection.AutoFillLogin = BoolParse(value); return; }
            if (nodeName == "AutomaticRefresh") { connection.AutomaticRefresh = BoolParse(value); return; }
            if (nodeName == "AutoSubmit") { connection.AutoSubmit = BoolParse(value); return; }
            if (nodeName == "ClearCache") { connection.ClearCache = BoolParse(value); return; }
            if (nodeName == "DisableAutoFillOnNewTab") { connection.DisableAutoFillOnNewTab = BoolParse(value); return; }
            if (nodeName == "DisableAutomation") { connection.DisableAutomation = BoolParse(value); return; }
            if (nodeName == "DisableAutoSubmit") { connection.DisableAutoSubmit = BoolParse(value); return; }
            if (nodeName == "DisableLoadingMessages") { connection.DisableLoadingMessages = BoolParse(value); return; }
            if (nodeName == "DisableSameOriginPolicy") { connection.DisableSameOriginPolicy = BoolParse(value); return; }
            if (nodeName == "EnableAutoFillDelay") { connection.EnableAutoFillDelay = BoolParse(value); return; }
            if (nodeName == "EnableKeyboardShortcuts") { connection.EnableKeyboardShortcuts = BoolParse(value); return; }
            if (nodeName == "EnableWebBrowserExtension") { connection.EnableWebBrowserExtension = BoolParse(value); return; }
            if (nodeName == "Force32Bit") { connection.Force32Bit = BoolParse(value); return; }
            if (nodeName == "ForceHttps") { connection.ForceHttps = BoolParse(value); return; }
            if (nodeName == "IgnoreCertificateAuthentication") { connection.IgnoreCertificateAuthentication = BoolParse(value); return; }
            if (nodeName == "IgnoreCertificateErrors") { connection.IgnoreCertificateErrors = BoolParse(value); return; }
            if (nodeName == "NoMerge") { connection.NoMerge = BoolParse(value); return; }
            if (nodeName == "OnlySendPasswordInPasswordField") { connection.OnlySendPasswordInPasswordField = BoolParse(value); return; }
            if (nodeName == "OpenInNewWindow") { connection.OpenInNewWindow = BoolParse(value); return; }
            if (nodeName == "OverrideDefaultDownloadPath") { connection.OverrideDefaultDownloadPath = BoolParse(value); return; }
            if (nodeName == "PrivateSession") { connection.PrivateSession = BoolParse(value); return; }
            if (nodeName == "PromptForCredentials") { connection.PromptForCredentials = BoolParse(value); return; }
            if (nodeName == "ProxyPromptForCredentials") { connection.ProxyPromptForCredentials = BoolParse(value); return; }
            if (nodeName == "ScriptErrorsSuppressed") { connection.ScriptErrorsSuppressed = BoolParse(value); return; }
            if (nodeName == "ShowFavicon") { connection.ShowFavicon = BoolParse(value); return; }
            if (nodeName == "ShowToolbar") { connection.ShowToolbar = BoolParse(value); return; }
            if (nodeName == "ShowUrl") { connection.ShowUrl = BoolParse(value); return; }
            if (nodeName == "SubmitWithoutUserName") { connection.SubmitWithoutUserName = BoolParse(value); return; }
            if (nodeName == "UrlEncodeBasicAuthentication") { connection.UrlEncodeBasicAuthentication = BoolParse(value); return; }
            if (nodeName == "UseBasicAuthentication") { connection.UseBasicAuthentication = BoolParse(value); return; }
            if (nodeName == "UseRegularExpression") { connection.UseRegularExpression = BoolParse(value); return; }
        }
        /// <summary>
        /// Sets an enum-typed property, naming the target type for EnumParse in each check.
        /// UseLegacyClick goes through this loader because it is stored as DefaultBoolean rather
        /// than bool.
        /// </summary>
        private static void LoadWindowsAdminCenterX2E(WindowsAdminCenterConnection connection, XmlReader node)
        {
            // Captured before the read for the same reason as in LoadWindowsAdminCenterX2C.
            string nodeName = node.Name;
            string value = node.ReadElementContentAsString();

            if (nodeName == "AuthenticationMode") { connection.AuthenticationMode = EnumParse<WebBrowserAuthenticationMode>(value); return; }
            if (nodeName == "BrowserExtensionLinkerCompareType") { connection.BrowserExtensionLinkerCompareType = EnumParse<BrowserExtensionLinkerCompareType>(value); return; }
            if (nodeName == "ChromeProxyType") { connection.ChromeProxyType = EnumParse<ChromeProxyType>(value); return; }
            if (nodeName == "DefaultDownloadAction") { connection.DefaultDownloadAction = EnumParse<ChromeDownloadAction>(value); return; }
            if (nodeName == "MozillaManualProxyConfigurationProxyType") { connection.MozillaManualProxyConfigurationProxyType = EnumParse<MozillaManualProxyConfigurationProxyType>(value); return; }
            if (nodeName == "MozillaProxyType") { connection.MozillaProxyType = EnumParse<MozillaNetworkProxyType>(value); return; }
            if (nodeName == "OTPCodeSize") { connection.OTPCodeSize = EnumParse<OTPCodeSize>(value); return; }
            if (nodeName == "OTPHashAlgorithm") { connection.OTPHashAlgorithm = EnumParse<OTPHashAlgorithm>(value); return; }
            if (nodeName == "ProxyCredentialSource") { connection.ProxyCredentialSource = EnumParse<CredentialSourceMode>(value); return; }
            if (nodeName == "TabPageMode") { connection.TabPageMode = EnumParse<WebTabPageMode>(value); return; }
            if (nodeName == "UseLegacyClick") { connection.UseLegacyClick = EnumParse<DefaultBoolean>(value); return; }
            if (nodeName == "WebBrowserSubApplication") { connection.WebBrowserSubApplication = EnumParse<WebBrowserSubApplication>(value); return; }
        }
        /// <summary>
        /// Sets an integer property from the text through IntParse. For example,
        /// &lt;ProxyPort&gt;8080&lt;/ProxyPort&gt; assigns IntParse("8080") to ProxyPort.
        /// </summary>
        private static void LoadWindowsAdminCenterX2T(WindowsAdminCenterConnection connection, XmlReader node)
        {
            // Captured before the read, which moves the reader past the element.
            string nodeName = node.Name;
            string value = node.ReadElementContentAsString();

            if (nodeName == "AutoFillDelay") { connection.AutoFillDelay = IntParse(value); return; }
            if (nodeName == "AutomaticRefreshTime") { connection.AutomaticRefreshTime = IntParse(value); return; }
            if (nodeName == "DelayedRefreshTime") { connection.DelayedRefreshTime = IntParse(value); return; }
            if (nodeName == "OTPTimeStep") { connection.OTPTimeStep = IntParse(value); return; }
            if (nodeName == "ProxyPort") { connection.ProxyPort = IntParse(value); return; }
            if (nodeName == "ResubmitTimeout") { connection.ResubmitTimeout = IntParse(value); return; }
            if (nodeName == "ZoomFactor") { connection.ZoomFactor = IntParse(value); return; }
        }
        /// <summary>
        /// Sets a string property with the text exactly as read, with no conversion or trimming. An
        /// empty element assigns an empty string and overwrites any earlier value. The
        /// Safe-prefixed values are assigned here as read.
        /// </summary>
        private static void LoadWindowsAdminCenterX2S(WindowsAdminCenterConnection connection, XmlReader node)
        {
            // Captured before the read, which moves the reader past the element.
            string nodeName = node.Name;
            string value = node.ReadElementContentAsString();

            if (nodeName == "Url") { connection.Url = value; return; }
            if (nodeName == "CustomJavaScript") { connection.CustomJavaScript = value; return; }
            if (nodeName == "DefaultDownloadPath") { connection.DefaultDownloadPath = value; return; }
            if (nodeName == "Domain") { connection.Domain = value; return; }
            if (nodeName == "DomainControlId") { connection.DomainControlId = value; return; }
            if (nodeName == "FormId") { connection.FormId = value; return; }
            if (nodeName == "LanguageCode") { connection.LanguageCode = value; return; }
            if (nodeName == "MobileDomainControlId") { connection.MobileDomainControlId = value; return; }
            if (nodeName == "MobileFormId") { connection.MobileFormId = value; return; }
            if (nodeName == "MobileOTPControlId") { connection.MobileOTPControlId = value; return; }
            if (nodeName == "MobilePasswordControlId") { connection.MobilePasswordControlId = value; return; }
            if (nodeName == "MobileSubmitControlId") { connection.MobileSubmitControlId = value; return; }
            if (nodeName == "MobileUserNameControlId") { connection.MobileUserNameControlId = value; return; }
            if (nodeName == "OTPControlId") { connection.OTPControlId = value; return; }
            if (nodeName == "OTPCredentialId") { connection.OTPCredentialId = value; return; }
            if (nodeName == "OTPPrivateVaultSearchString") { connection.OTPPrivateVaultSearchString = value; return; }
            if (nodeName == "PasswordControlId") { connection.PasswordControlId = value; return; }
            if (nodeName == "ProxyCredentialConnectionGroup") { connection.ProxyCredentialConnectionGroup = value; return; }
            if (nodeName == "ProxyCredentialConnectionID") { connection.ProxyCredentialConnectionID = value; return; }
            if (nodeName == "ProxyCredentialDynamicDescription") { connection.ProxyCredentialDynamicDescription = value; return; }
            if (nodeName == "ProxyCredentialDynamicValue") { connection.ProxyCredentialDynamicValue = value; return; }
            if (nodeName == "ProxyDomain") { connection.ProxyDomain = value; return; }
            if (nodeName == "ProxyExcludedList") { connection.ProxyExcludedList = value; return; }
            if (nodeName == "ProxyUrl") { connection.ProxyUrl = value; return; }
            if (nodeName == "ProxyUsername") { connection.ProxyUsername = value; return; }
            if (nodeName == "RegularExpression") { connection.RegularExpression = value; return; }
            if (nodeName == "SafeOTPKey") { connection.SafeOTPKey = value; return; }
            if (nodeName == "SafePassword") { connection.SafePassword = value; return; }
            if (nodeName == "SafeProxyPassword") { connection.SafeProxyPassword = value; return; }
            if (nodeName == "SubmitControlId") { connection.SubmitControlId = value; return; }
            if (nodeName == "UserName") { connection.UserName = value; return; }
            if (nodeName == "UserNameControlId") { connection.UserNameControlId = value; return; }
        }
        /// <summary>
        /// Reads a setting built from child elements. The reader stays on the start tag here, and
        /// CustomAutoFillHtmlItems reads on from it.
        /// </summary>
        private static void LoadWindowsAdminCenterX7B(WindowsAdminCenterConnection connection, XmlReader node)
        {
            // An empty element has no children to read, so the property keeps its earlier value.
            // The reader is still on that tag, and the loop's next Read steps past it.
            if (node.IsEmptyElement) return;
            if (node.Name == "CustomAutoFillHtmlItems") { connection.CustomAutoFillHtmlItems = CustomAutoFillHtmlItems(node); return; }
        }
        /// <summary>
        /// Expects the reader on the connection's start tag, since IsEmptyElement is checked on the
        /// current node. It stops on the closing tag named endElementName, or at end of input. The
        /// parameter lets the same loop read the settings when they sit under a wrapper element
        /// with another name.
        /// </summary>
        private static void LoadWindowsAdminCenterConnection(XmlReader node, WindowsAdminCenterConnection connection, string endElementName = "WindowsAdminCenterConnection")
        {
            // For <WindowsAdminCenterConnection/> there are no settings and no closing tag, so the
            // loop would otherwise read past the element into the nodes after it.
            if (node.IsEmptyElement) return;
            // Set only when the closing tag named endElementName is reached, ending the loop
            // without another Read.
            bool endOfTheXMLString = false;
            // True when a loader has already moved the reader to the next node. In that case the
            // loop checks EOF instead of calling Read, which would skip that node.
            bool alreadyAdvanced = false;
            // The per-type loaders and Skip each consume a whole element and leave the reader on
            // the following sibling or the closing tag, so no further Read is made after them.
            while (!endOfTheXMLString && (alreadyAdvanced ? !node.EOF : node.Read()))
            {
                // Trace for <A><ForceHttps>true</ForceHttps><Url>x</Url></A> with endElementName
                // "A": Read reaches ForceHttps, the bool loader consumes it and the reader lands
                // on Url. Url is handled without a Read, and the reader lands on </A>, which ends
                // the loop.
                alreadyAdvanced = false;
                switch (node.NodeType)
                {
                    case XmlNodeType.Element:
                        // GetPropertyType classifies the element name using the field passed as
                        // its first argument. The result only selects which loader reads the
                        // element.
                        switch (GetPropertyType(cb2ae76ae090a3ed7c0373dc35798be45, node.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                LoadWindowsAdminCenterX2C(connection, node);
                                alreadyAdvanced = true;
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                LoadWindowsAdminCenterX2E(connection, node);
                                alreadyAdvanced = true;
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                LoadWindowsAdminCenterX2T(connection, node);
                                alreadyAdvanced = true;
                                break;
                            // alreadyAdvanced stays false because LoadWindowsAdminCenterX7B leaves
                            // the reader positioned from the start tag. The loop therefore calls
                            // Read to move on.
                            case ConnectionLoaderPropertyType.Complex:
                                LoadWindowsAdminCenterX7B(connection, node);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                LoadWindowsAdminCenterX2S(connection, node);
                                alreadyAdvanced = true;
                                break;
                            // Unrecognised names are logged. Skip then consumes the whole subtree,
                            // so its child elements are not mistaken for connection settings.
                            default:
                                LogProperty(node.Name);
                                node.Skip();
                                alreadyAdvanced = true;
                                break;
                        }
                        break;
                    // Closing tags with other names, such as those met after a complex setting,
                    // are ignored. Text, whitespace and other node types match no case, and the
                    // loop simply reads on.
                    case XmlNodeType.EndElement:
                        if (node.Name == endElementName)
                        {
                            endOfTheXMLString = true;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Sets MachineName on a Windows Virtual PC connection, using the same read-then-match
        /// pattern as the loaders above. An element with any other name is still read, and its text
        /// is discarded.
        /// </summary>
        private static void LoadWindowsVirtualPCX56E(WindowsVirtualPCConnection connection, XmlReader node)
        {
            // Captured before the read, which moves the reader past the element.
            string nodeName = node.Name;
            string value = node.ReadElementContentAsString();

            if (nodeName == "MachineName") { connection.MachineName = value; return; }
        }
    }
}
