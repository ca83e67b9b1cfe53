/*
 * Reads connection settings from an XmlReader into WaykConnection and WebConnection objects, one
 * child element at a time. For Wayk, LoadExtendedProperties walks the children of a connection
 * element. It asks GetPropertyType what kind of value each element holds and hands the element to
 * the matching typed loader. Each typed loader reads the current element's name and text, then
 * sets the one property it recognizes. The web loaders follow the same per-element pattern for
 * bool, enum and int values, and LoadCustomAutoFillItems builds an item array by handing each
 * child element to another LoadExtendedProperties overload. All of them share the reader's
 * position: a loader leaves the reader past the element it consumed, so callers must not advance
 * it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;
using Daldevel.Dotnet.RemoteDesktopManager;

using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Sets the integer-valued Wayk properties and is called for elements classified as Int.
        /// Values go through ConvertToInt. Any other element name is still read, which consumes it,
        /// and its value is dropped.
        /// </summary>
        private static void LoadWaykExtensions(WaykConnection waykConnection, XmlReader xml)
        {
            // The name must be captured first. ReadElementContentAsString moves the reader past
            // the end tag, after which xml.Name describes the following node. For
            // <Port>5000</Port>, name is "Port" and value is "5000", and the reader then sits on
            // whatever follows. An element that contains child elements makes
            // ReadElementContentAsString throw.
            string name = xml.Name;
            string value = xml.ReadElementContentAsString();
            // Unmatched names fall through without any assignment. The element has already been
            // consumed, so the caller's loop moves on to the next sibling.
            switch (name)
            {
                case "AuthTimeout":
                    {
                        waykConnection.AuthTimeout = ConvertToInt(value);
                        break;
                    }
                case "Port":
                    {
                        waykConnection.Port = ConvertToInt(value);
                        break;
                    }
            }
        }

        /// <summary>
        /// Copies string-valued Wayk properties as read, with no conversion. An empty element such
        /// as &lt;Host/&gt; yields an empty string rather than null.
        /// </summary>
        private static void LoadWaykExtendedProperties(WaykConnection waykConnection, XmlReader xml)
        {
            string name = xml.Name;
            string value = xml.ReadElementContentAsString();
            switch (name)
            {
                case "DenAddress":
                    {
                        waykConnection.DenAddress = value;
                        break;
                    }
                case "FriendlyName":
                    {
                        waykConnection.FriendlyName = value;
                        break;
                    }
                case "Host":
                    {
                        waykConnection.Host = value;
                        break;
                    }
                case "LogPath":
                    {
                        waykConnection.LogPath = value;
                        break;
                    }
                // This method stores the read text directly and applies no transformation to it.
                case "SafePassword":
                    {
                        waykConnection.SafePassword = value;
                        break;
                    }
                case "SrdID":
                    {
                        waykConnection.SrdID = value;
                        break;
                    }
                case "UniqueID":
                    {
                        waykConnection.UniqueID = value;
                        break;
                    }
                case "Username":
                    {
                        waykConnection.Username = value;
                        break;
                    }
            }
        }

        /// <summary>
        /// Each recognized name maps to the bool property with the same name through ConvertToBool.
        /// This loader does not validate its input, so a bad value is handled however ConvertToBool
        /// handles it.
        /// </summary>
        private static void LoadWebBrowserExtensions(WebConnection webConnection, XmlReader xml)
        {
            string name = xml.Name;
            string value = xml.ReadElementContentAsString();
            switch (name)
            {
                case "AlwaysLaunchOnProtocolRequest":
                    {
                        webConnection.AlwaysLaunchOnProtocolRequest = ConvertToBool(value);
                        break;
                    }
                case "AutoFillLogin":
                    {
                        webConnection.AutoFillLogin = ConvertToBool(value);
                        break;
                    }
                case "AutomaticRefresh":
                    {
                        webConnection.AutomaticRefresh = ConvertToBool(value);
                        break;
                    }
                case "AutoSubmit":
                    {
                        webConnection.AutoSubmit = ConvertToBool(value);
                        break;
                    }
                case "ClearCache":
                    {
                        webConnection.ClearCache = ConvertToBool(value);
                        break;
                    }
                case "DisableAutoFillOnNewTab":
                    {
                        webConnection.DisableAutoFillOnNewTab = ConvertToBool(value);
                        break;
                    }
                case "DisableAutomation":
                    {
                        webConnection.DisableAutomation = ConvertToBool(value);
                        break;
                    }
                case "DisableAutoSubmit":
                    {
                        webConnection.DisableAutoSubmit = ConvertToBool(value);
                        break;
                    }
                case "DisableLoadingMessages":
                    {
                        webConnection.DisableLoadingMessages = ConvertToBool(value);
                        break;
                    }
                case "DisableSameOriginPolicy":
                    {
                        webConnection.DisableSameOriginPolicy = ConvertToBool(value);
                        break;
                    }
                case "EnableAutoFillDelay":
                    {
                        webConnection.EnableAutoFillDelay = ConvertToBool(value);
                        break;
                    }
                case "EnableKeyboardShortcuts":
                    {
                        webConnection.EnableKeyboardShortcuts = ConvertToBool(value);
                        break;
                    }
                case "EnableWebBrowserExtension":
                    {
                        webConnection.EnableWebBrowserExtension = ConvertToBool(value);
                        break;
                    }
                case "Force32Bit":
                    {
                        webConnection.Force32Bit = ConvertToBool(value);
                        break;
                    }
                case "ForceHttps":
                    {
                        webConnection.ForceHttps = ConvertToBool(value);
                        break;
                    }
                case "IgnoreCertificateAuthentication":
                    {
                        webConnection.IgnoreCertificateAuthentication = ConvertToBool(value);
                        break;
                    }
                case "IgnoreCertificateErrors":
                    {
                        webConnection.IgnoreCertificateErrors = ConvertToBool(value);
                        break;
                    }
                case "NoMerge":
                    {
                        webConnection.NoMerge = ConvertToBool(value);
                        break;
                    }
                case "OnlySendPasswordInPasswordField":
                    {
                        webConnection.OnlySendPasswordInPasswordField = ConvertToBool(value);
                        break;
                    }
                case "OpenInNewWindow":
                    {
                        webConnection.OpenInNewWindow = ConvertToBool(value);
                        break;
                    }
                case "OverrideDefaultDownloadPath":
                    {
                        webConnection.OverrideDefaultDownloadPath = ConvertToBool(value);
                        break;
                    }
                case "PrivateSession":
                    {
                        webConnection.PrivateSession = ConvertToBool(value);
                        break;
                    }
                case "PromptForCredentials":
                    {
                        webConnection.PromptForCredentials = ConvertToBool(value);
                        break;
                    }
                case "ProxyPromptForCredentials":
                    {
                        webConnection.ProxyPromptForCredentials = ConvertToBool(value);
                        break;
                    }
                case "ScriptErrorsSuppressed":
                    {
                        webConnection.ScriptErrorsSuppressed = ConvertToBool(value);
                        break;
                    }
                case "ShowFavicon":
                    {
                        webConnection.ShowFavicon = ConvertToBool(value);
                        break;
                    }
                case "ShowToolbar":
                    {
                        webConnection.ShowToolbar = ConvertToBool(value);
                        break;
                    }
                case "ShowUrl":
                    {
                        webConnection.ShowUrl = ConvertToBool(value);
                        break;
                    }
                case "SubmitWithoutUserName":
                    {
                        webConnection.SubmitWithoutUserName = ConvertToBool(value);
                        break;
                    }
                case "UrlEncodeBasicAuthentication":
                    {
                        webConnection.UrlEncodeBasicAuthentication = ConvertToBool(value);
                        break;
                    }
                case "UseBasicAuthentication":
                    {
                        webConnection.UseBasicAuthentication = ConvertToBool(value);
                        break;
                    }
                case "UseRegularExpression":
                    {
                        webConnection.UseRegularExpression = ConvertToBool(value);
                        break;
                    }
            }
        }

        /// <summary>
        /// The type argument given to Enum must match the property's type, not the element name.
        /// For example, DefaultDownloadAction parses as ChromeDownloadAction, MozillaProxyType as
        /// MozillaNetworkProxyType and ProxyCredentialSource as CredentialSourceMode.
        /// </summary>
        private static void LoadWebBrowserExtensionsEnum(WebConnection webConnection, XmlReader xml)
        {
            string name = xml.Name;
            string value = xml.ReadElementContentAsString();
            switch (name)
            {
                case "AuthenticationMode":
                    {
                        webConnection.AuthenticationMode = Enum<WebBrowserAuthenticationMode>(value);
                        break;
                    }
                case "BrowserExtensionLinkerCompareType":
                    {
                        webConnection.BrowserExtensionLinkerCompareType = Enum<BrowserExtensionLinkerCompareType>(value);
                        break;
                    }
                case "ChromeProxyType":
                    {
                        webConnection.ChromeProxyType = Enum<ChromeProxyType>(value);
                        break;
                    }
                case "DefaultDownloadAction":
                    {
                        webConnection.DefaultDownloadAction = Enum<ChromeDownloadAction>(value);
                        break;
                    }
                case "MozillaManualProxyConfigurationProxyType":
                    {
                        webConnection.MozillaManualProxyConfigurationProxyType = Enum<MozillaManualProxyConfigurationProxyType>(value);
                        break;
                    }
                case "MozillaProxyType":
                    {
                        webConnection.MozillaProxyType = Enum<MozillaNetworkProxyType>(value);
                        break;
                    }
                case "OTPCodeSize":
                    {
                        webConnection.OTPCodeSize = Enum<OTPCodeSize>(value);
                        break;
                    }
                case "OTPHashAlgorithm":
                    {
                        webConnection.OTPHashAlgorithm = Enum<OTPHashAlgorithm>(value);
                        break;
                    }
                case "ProxyCredentialSource":
                    {
                        webConnection.ProxyCredentialSource = Enum<CredentialSourceMode>(value);
                        break;
                    }
                case "TabPageMode":
                    {
                        webConnection.TabPageMode = Enum<WebTabPageMode>(value);
                        break;
                    }
                // UseLegacyClick is handled here rather than in the bool loader because its
                // property is the DefaultBoolean enum.
                case "UseLegacyClick":
                    {
                        webConnection.UseLegacyClick = Enum<DefaultBoolean>(value);
                        break;
                    }
                case "WebBrowserSubApplication":
                    {
                        webConnection.WebBrowserSubApplication = Enum<WebBrowserSubApplication>(value);
                        break;
                    }
            }
        }

        /// <summary>
        /// Integer-valued web settings. Each one is converted through ConvertToInt, and names not
        /// listed are consumed and ignored.
        /// </summary>
        private static void LoadWebBrowserExtensionsInt(WebConnection webConnection, XmlReader xml)
        {
            string name = xml.Name;
            string value = xml.ReadElementContentAsString();
            switch (name)
            {
                case "AutoFillDelay":
                    {
                        webConnection.AutoFillDelay = ConvertToInt(value);
                        break;
                    }
                case "AutomaticRefreshTime":
                    {
                        webConnection.AutomaticRefreshTime = ConvertToInt(value);
                        break;
                    }
                case "DelayedRefreshTime":
                    {
                        webConnection.DelayedRefreshTime = ConvertToInt(value);
                        break;
                    }
                case "OTPTimeStep":
                    {
                        webConnection.OTPTimeStep = ConvertToInt(value);
                        break;
                    }
                case "ProxyPort":
                    {
                        webConnection.ProxyPort = ConvertToInt(value);
                        break;
                    }
                case "ResubmitTimeout":
                    {
                        webConnection.ResubmitTimeout = ConvertToInt(value);
                        break;
                    }
                case "ZoomFactor":
                    {
                        webConnection.ZoomFactor = ConvertToInt(value);
                        break;
                    }
            }
        }

        /// <summary>
        /// Load the custom auto fill HTML items
        /// </summary>
        private static WebCustomAutoFillHtmlItem[] LoadCustomAutoFillItems(XmlReader xml)
        {
            // A self-closing list element has no end tag, so reading onward would consume its
            // siblings. An empty array is returned instead, and the reader is not moved.
            if (xml.IsEmptyElement)
            {
                return new WebCustomAutoFillHtmlItem[0];
            }

            List<WebCustomAutoFillHtmlItem> customAutoFillHtmlItems = new List<WebCustomAutoFillHtmlItem>();
            // Each iteration advances one node. The Element case relies on LoadExtendedProperties
            // to move through the item's contents, so the next EndElement this loop reaches is
            // treated as the list's closing tag. Text and whitespace nodes match no case and are
            // passed over by the next Read.
            while (xml.Read())
            {
                XmlNodeType nType = xml.NodeType;
                switch (nType)
                {
                    case XmlNodeType.Element:
                        {
                            WebCustomAutoFillHtmlItem item = new WebCustomAutoFillHtmlItem();
                            // "CustomAutoFillHtmlItem" is passed as the end-tag name that stops
                            // the per-item walk.
                            LoadExtendedProperties(xml, item, "CustomAutoFillHtmlItem");
                            customAutoFillHtmlItems.Add(item);
                            break;
                        }
                    case XmlNodeType.EndElement:
                        {
                            // Returns with the reader on the list's end tag, which is left
                            // unconsumed for the caller.
                            return customAutoFillHtmlItems.ToArray();
                        }
                }
            }

            // Reached only if the stream ends before a closing tag. In that case the items
            // collected so far are returned.
            return customAutoFillHtmlItems.ToArray();
        }

        /// <summary>
        /// Precondition: the reader is on the start tag of the connection element. lastEndNode
        /// names the end tag that stops the walk. The method returns with the reader on that end
        /// tag without consuming it, so the caller must advance past it.
        /// </summary>
        private static void LoadExtendedProperties(XmlReader xml, WaykConnection waykConnection, string lastEndNode = "WaykConnection")
        {
            // An empty element has no children and no end tag, so the method returns at once and
            // leaves the reader on the element.
            if (xml.IsEmptyElement)
            {
                return;
            }

            bool done = false;
            // Moves off the start tag onto the first child node, which may be whitespace.
            xml.Read();
            // The EOF check stops the loop on truncated input where the matching end tag never
            // appears.
            while (!done && !xml.EOF)
            {
                // The Element branch does not call Read. The typed loaders and Skip each already
                // move the reader past the element, so an extra Read would jump over the next
                // sibling.
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            // The value kind comes from GetPropertyType, given
                            // c968c5fa306a2119b764e476c28642d10 and the element name. The kind
                            // alone decides which loader runs.
                            switch (GetPropertyType(c968c5fa306a2119b764e476c28642d10, xml.Name))
                            {
                                case ConnectionLoaderPropertyType.Bool:
                                    LoadWaykExtensionsBool(waykConnection, xml);
                                    break;
                                case ConnectionLoaderPropertyType.Enum:
                                    LoadWaykExtensionsEnum(waykConnection, xml);
                                    break;
                                // Int goes to LoadWaykExtensions and String goes to
                                // LoadWaykExtendedProperties. The method names do not reveal these
                                // types, so this mapping must be kept in step with those methods.
                                case ConnectionLoaderPropertyType.Int:
                                    LoadWaykExtensions(waykConnection, xml);
                                    break;
                                case ConnectionLoaderPropertyType.String:
                                    LoadWaykExtendedProperties(waykConnection, xml);
                                    break;
                                // Unknown names are logged, and then Skip moves past the whole
                                // element, including any nested children. This keeps unexpected
                                // structures from derailing the walk.
                                default:
                                    LogUnknownProperty(xml.Name);
                                    xml.Skip();
                                    break;
                            }
                            break;
                        }

                    // Only an end tag whose name equals lastEndNode ends the walk. With the
                    // default, </WaykConnection> sets done, and the reader stays on that tag.
                    case XmlNodeType.EndElement:
                        if (xml.Name == lastEndNode)
                        {
                            done = true;
                        }
                        else
                        {
                            // End tags with any other name, such as a closing wrapper, are stepped
                            // over one node.
                            xml.Read();
                        }
                        break;
                    // Whitespace, comments and stray text between elements are skipped one node at
                    // a time.
                    default:
                        xml.Read();
                        break;
                }
            }
        }
    }
}
