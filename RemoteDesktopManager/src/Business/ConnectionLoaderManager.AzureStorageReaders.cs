/*
 * Reads XML settings into Azure storage connection and BeyondTrust password safe console
 * connection objects, and reads an obsolete list of custom auto-fill HTML items. Each setter
 * helper first saves the current element's name, then reads its text content, which moves the
 * reader past the end tag. It then assigns the matching property, either as raw text or converted
 * through ToBool, ToInt or GetEnumFromValue. ReadDvlXmlObsolete drives the two Azure helpers: it
 * walks the child elements of a container and picks a helper from the GetPropertyType result for
 * each element name. Callers must leave the reader on the container's start tag before calling the
 * loop readers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Assigns one Boolean Azure setting from the element under the reader; element names not
        /// listed are still read through and then ignored.
        /// </summary>
        private static void ReadDvlSpropSettingsAnyZone(AzureStorageConnection connection, System.Xml.XmlReader xmlReader)
        {
            // The name must be captured first, because reading the content moves the reader off
            // this element.
            string name = xmlReader.Name;
            // After this call the reader sits on the node following the end tag, so the caller
            // must not call Read again before inspecting it.
            string value = xmlReader.ReadElementContentAsString();

            switch (name)
            {
                case "ShowFilesInTreeView":
                    connection.ShowFilesInTreeView = ToBool(value);
                    break;
                case "ShowLocalFiles":
                    connection.ShowLocalFiles = ToBool(value);
                    break;
                case "UseDevelopmentStorage":
                    connection.UseDevelopmentStorage = ToBool(value);
                    break;
                case "UseSSL":
                    connection.UseSSL = ToBool(value);
                    break;
                case "UseXLargeImageForRoot":
                    connection.UseXLargeImageForRoot = ToBool(value);
                    break;
            }
        }

        /// <summary>
        /// Assigns one text-valued Azure setting, storing the element content unchanged; unlisted
        /// names are consumed and dropped.
        /// </summary>
        private static void ReadDvlPropSettingsZone(AzureStorageConnection connection, System.Xml.XmlReader xmlReader)
        {
            string name = xmlReader.Name;
            string value = xmlReader.ReadElementContentAsString();

            switch (name)
            {
                case "AccountName":
                    connection.AccountName = value;
                    break;
                case "Container":
                    connection.Container = value;
                    break;
                case "LocalPath":
                    connection.LocalPath = value;
                    break;
                case "SafeAccountSharedKey":
                    connection.SafeAccountSharedKey = value;
                    break;
            }
        }

        /// <summary>
        /// Fills connection from the children of the element the reader is on, stopping at the end
        /// tag whose name equals cancelState; other end tags, such as those of nested elements, do
        /// not stop the loop.
        /// </summary>
        private static void ReadDvlXmlObsolete(System.Xml.XmlReader xmlReader, AzureStorageConnection connection, string cancelState = "AzureStorageConnection")
        {
            // A self-closing container produces no EndElement node, so looping here would run past
            // it into the following XML.
            if (xmlReader.IsEmptyElement)
            {
                return;
            }

            // done ends the loop at the matching end tag; consumed records that the reader already
            // points at an unread node.
            bool done = false;
            bool consumed = false;

            // When consumed is set, Read is skipped so that the node left behind by the previous
            // element is examined rather than jumped over. If Read returns false at end of input,
            // the loop also ends. Example:
            // <AzureStorageConnection><AccountName>a</AccountName><UseSSL>true</UseSSL></AzureStorageConnection>.
            // Read lands on AccountName; handling it leaves the reader on UseSSL, which is handled
            // without a Read; that leaves the reader on the closing tag, which sets done.
            while (!done && (consumed || xmlReader.Read()))
            {
                // Reset each pass, so nodes such as whitespace or text, which no case handles, get
                // a fresh Read on the next iteration.
                consumed = false;
                switch (xmlReader.NodeType)
            {
                case System.Xml.XmlNodeType.Element:
                        {
                            // The helper is chosen by the type GetPropertyType reports for this
                            // element name against c416981d6135ac873dce9a136308602b0.
                            switch (GetPropertyType(c416981d6135ac873dce9a136308602b0, xmlReader.Name))
                            {
                                case ConnectionLoaderPropertyType.String:
                                    // This consumes the element and leaves the reader on the node
                                    // after its end tag.
                                    ReadDvlPropSettingsZone(connection, xmlReader);
                                    break;

                                case ConnectionLoaderPropertyType.Bool:
                                    ReadDvlSpropSettingsAnyZone(connection, xmlReader);
                                    break;
                                // Any other type, including one without a helper here, is logged
                                // and skipped.
                                default:
                                    LogPropertyNotManaged(xmlReader.Name);
                                    // read the element anyway
                                    xmlReader.Skip();
                                    break;
                            }
                        }
                        // All three branches have moved the reader past this element, so the next
                        // node must not be stepped over.
                        consumed = true;
                        break;

                    case System.Xml.XmlNodeType.EndElement:
                        // The loop leaves the reader on this end tag, not past it.
                        if (xmlReader.Name == cancelState)
                        {
                            done = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads child elements into a fresh array of auto-fill items. A self-closing element
        /// yields an empty array rather than null.
        /// </summary>
        private static WebCustomAutoFillHtmlItem[] ReadCustomAutoFillHtmlsObsolete(System.Xml.XmlReader xmlReader)
        {
            if (xmlReader.IsEmptyElement)
            {
                return new WebCustomAutoFillHtmlItem[0];
            }

            var items = new List<WebCustomAutoFillHtmlItem>();

            // Unlike ReadDvlXmlObsolete, this loop has no consumed flag, so it calls Read before
            // inspecting every node.
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        // Each element found starts a new item, which
                        // ReadWebCustomAutoFillHtmlItem fills with the given element name.
                        WebCustomAutoFillHtmlItem item = new WebCustomAutoFillHtmlItem();
                        ReadWebCustomAutoFillHtmlItem(xmlReader, item, "WebCustomAutoFillHtmlItem");
                        items.Add(item);
                        break;

                    case System.Xml.XmlNodeType.EndElement:
                        // The first end tag reached ends the list and returns the items gathered
                        // so far.
                        return items.ToArray();
                }
            }

            // Reached only when the input ends before any end tag is seen; the partial list is
            // still returned.
            return items.ToArray();
        }

        /// <summary>
        /// Sets one Boolean BeyondTrust console option. Each case converts the text through ToBool,
        /// and unknown names are consumed and left unset.
        /// </summary>
        private static void SetBooleanBeyondPsmConsoleAttribute(BeyondTrustPasswordSafeConsoleConnection connection, System.Xml.XmlReader xmlReader)
        {
            string name = xmlReader.Name;
            // Reading the content here, before the switch, means every element is consumed whether
            // or not its name is listed.
            string value = xmlReader.ReadElementContentAsString();

            switch (name)
            {
                case "CheckInRequestOnClose":
                    connection.CheckInRequestOnClose = ToBool(value);
                    break;
                case "AlwaysLaunchOnProtocolRequest":
                    connection.AlwaysLaunchOnProtocolRequest = ToBool(value);
                    break;
                case "AutoFillLogin":
                    connection.AutoFillLogin = ToBool(value);
                    break;
                case "AutomaticRefresh":
                    connection.AutomaticRefresh = ToBool(value);
                    break;
                case "AutoSubmit":
                    connection.AutoSubmit = ToBool(value);
                    break;
                case "ClearCache":
                    connection.ClearCache = ToBool(value);
                    break;
                case "DisableAutoFillOnNewTab":
                    connection.DisableAutoFillOnNewTab = ToBool(value);
                    break;
                case "DisableAutomation":
                    connection.DisableAutomation = ToBool(value);
                    break;
                case "DisableAutoSubmit":
                    connection.DisableAutoSubmit = ToBool(value);
                    break;
                case "DisableLoadingMessages":
                    connection.DisableLoadingMessages = ToBool(value);
                    break;
                case "DisableSameOriginPolicy":
                    connection.DisableSameOriginPolicy = ToBool(value);
                    break;
                case "EnableAutoFillDelay":
                    connection.EnableAutoFillDelay = ToBool(value);
                    break;
                case "EnableKeyboardShortcuts":
                    connection.EnableKeyboardShortcuts = ToBool(value);
                    break;
                case "EnableWebBrowserExtension":
                    connection.EnableWebBrowserExtension = ToBool(value);
                    break;
                case "Force32Bit":
                    connection.Force32Bit = ToBool(value);
                    break;
                case "ForceHttps":
                    connection.ForceHttps = ToBool(value);
                    break;
                case "IgnoreCertificateAuthentication":
                    connection.IgnoreCertificateAuthentication = ToBool(value);
                    break;
                case "IgnoreCertificateErrors":
                    connection.IgnoreCertificateErrors = ToBool(value);
                    break;
                case "NoMerge":
                    connection.NoMerge = ToBool(value);
                    break;
                case "OnlySendPasswordInPasswordField":
                    connection.OnlySendPasswordInPasswordField = ToBool(value);
                    break;
                case "OpenInNewWindow":
                    connection.OpenInNewWindow = ToBool(value);
                    break;
                case "OverrideDefaultDownloadPath":
                    connection.OverrideDefaultDownloadPath = ToBool(value);
                    break;
                case "PrivateSession":
                    connection.PrivateSession = ToBool(value);
                    break;
                case "PromptForCredentials":
                    connection.PromptForCredentials = ToBool(value);
                    break;
                case "ProxyPromptForCredentials":
                    connection.ProxyPromptForCredentials = ToBool(value);
                    break;
                case "ScriptErrorsSuppressed":
                    connection.ScriptErrorsSuppressed = ToBool(value);
                    break;
                case "ShowFavicon":
                    connection.ShowFavicon = ToBool(value);
                    break;
                case "ShowToolbar":
                    connection.ShowToolbar = ToBool(value);
                    break;
                case "ShowUrl":
                    connection.ShowUrl = ToBool(value);
                    break;
                case "SubmitWithoutUserName":
                    connection.SubmitWithoutUserName = ToBool(value);
                    break;
                case "UrlEncodeBasicAuthentication":
                    connection.UrlEncodeBasicAuthentication = ToBool(value);
                    break;
                case "UseBasicAuthentication":
                    connection.UseBasicAuthentication = ToBool(value);
                    break;
                case "UseRegularExpression":
                    connection.UseRegularExpression = ToBool(value);
                    break;
            }
        }

        /// <summary>
        /// Sets one enum-typed BeyondTrust console option. GetEnumFromValue receives the enum type
        /// for each property, so different names resolve against different enum types.
        /// </summary>
        private static void SetEnumsBeyondPsmConsoleAttribute(BeyondTrustPasswordSafeConsoleConnection connection, System.Xml.XmlReader xmlReader)
        {
            string name = xmlReader.Name;
            // The element is consumed before the switch, so an unlisted name is silently dropped
            // and the reader still moves on.
            string value = xmlReader.ReadElementContentAsString();

            switch (name)
            {
                case "ConnectionMode":
                    connection.ConnectionMode = GetEnumFromValue<BeyondTrustPasswordSafeConsoleConnectionMode>(value);
                    break;
                case "SessionType":
                    connection.SessionType = GetEnumFromValue<BeyondTrustPasswordSafeConsoleSessionType>(value);
                    break;
                case "AuthenticationMode":
                    connection.AuthenticationMode = GetEnumFromValue<WebBrowserAuthenticationMode>(value);
                    break;
                case "BrowserExtensionLinkerCompareType":
                    connection.BrowserExtensionLinkerCompareType = GetEnumFromValue<BrowserExtensionLinkerCompareType>(value);
                    break;
                case "ChromeProxyType":
                    connection.ChromeProxyType = GetEnumFromValue<ChromeProxyType>(value);
                    break;
                case "DefaultDownloadAction":
                    connection.DefaultDownloadAction = GetEnumFromValue<ChromeDownloadAction>(value);
                    break;
                case "MozillaManualProxyConfigurationProxyType":
                    connection.MozillaManualProxyConfigurationProxyType = GetEnumFromValue<MozillaManualProxyConfigurationProxyType>(value);
                    break;
                case "MozillaProxyType":
                    connection.MozillaProxyType = GetEnumFromValue<MozillaNetworkProxyType>(value);
                    break;
                case "OTPCodeSize":
                    connection.OTPCodeSize = GetEnumFromValue<OTPCodeSize>(value);
                    break;
                case "OTPHashAlgorithm":
                    connection.OTPHashAlgorithm = GetEnumFromValue<OTPHashAlgorithm>(value);
                    break;
                case "ProxyCredentialSource":
                    connection.ProxyCredentialSource = GetEnumFromValue<CredentialSourceMode>(value);
                    break;
                case "TabPageMode":
                    connection.TabPageMode = GetEnumFromValue<WebTabPageMode>(value);
                    break;
                case "UseLegacyClick":
                    // UseLegacyClick maps to DefaultBoolean, not bool, and goes through
                    // GetEnumFromValue instead of ToBool.
                    connection.UseLegacyClick = GetEnumFromValue<DefaultBoolean>(value);
                    break;
                case "WebBrowserSubApplication":
                    connection.WebBrowserSubApplication = GetEnumFromValue<WebBrowserSubApplication>(value);
                    break;
            }
        }

        /// <summary>
        /// Sets one integer BeyondTrust console option from element text through ToInt, leaving the
        /// reader after the element's end tag.
        /// </summary>
        private static void SetIntBeyondtrustConsoleAttribute(BeyondTrustPasswordSafeConsoleConnection connection, System.Xml.XmlReader xmlReader)
        {
            string name = xmlReader.Name;
            // As in the other setters, the content is read even for names not handled below, so
            // the caller can continue from the next node.
            string value = xmlReader.ReadElementContentAsString();

            switch (name)
            {
                case "AutoFillDelay":
                    connection.AutoFillDelay = ToInt(value);
                    break;
                case "AutomaticRefreshTime":
                    connection.AutomaticRefreshTime = ToInt(value);
                    break;
                case "DelayedRefreshTime":
                    connection.DelayedRefreshTime = ToInt(value);
                    break;
                case "OTPTimeStep":
                    connection.OTPTimeStep = ToInt(value);
                    break;
                case "ProxyPort":
                    connection.ProxyPort = ToInt(value);
                    break;
                case "ResubmitTimeout":
                    connection.ResubmitTimeout = ToInt(value);
                    break;
                case "ZoomFactor":
                    connection.ZoomFactor = ToInt(value);
                    break;
            }
        }
    }
}
