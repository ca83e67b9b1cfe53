/*
 * Reads web-browser style connection settings from XML into IDracConnection and ILOConnection
 * objects. LoadIDracConnection starts on the root start element and walks its child elements. For
 * each one it asks GetLoaderPropertyType for a property kind, then hands the reader to the setter
 * for that kind. Each setter reads the element's text and assigns the property whose name matches,
 * stopping at the first match. The only shared state is the XmlReader position, so every handler
 * has to consume its own element before control returns to the loop.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Assigns the integer settings of an IDracConnection from the current element, converting
        /// each value with ParseInt. The name is captured before reading because
        /// ReadElementContentAsString moves the reader past the end tag, after which reader.Name
        /// describes a different node. A name not in this list still has its content consumed, but
        /// the value is dropped without being logged or assigned.
        /// </summary>
        static void IDracConnectionLoaderSpecialCase(IDracConnection connection, XmlReader reader)
        {
            var name = reader.Name;
            // Reading here, before any name check, consumes the element whatever its name; the
            // call throws if the element contains child elements rather than plain text.
            var value = reader.ReadElementContentAsString();

            if (name == "AutoFillTimer")
            {
                connection.AutoFillTimer = ParseInt(value);
                return;
            }

            if (name == "AutoFillDelay")
            {
                connection.AutoFillDelay = ParseInt(value);
                return;
            }

            if (name == "AutomaticRefreshTime")
            {
                connection.AutomaticRefreshTime = ParseInt(value);
                return;
            }

            if (name == "DelayedRefreshTime")
            {
                connection.DelayedRefreshTime = ParseInt(value);
                return;
            }

            if (name == "OTPTimeStep")
            {
                connection.OTPTimeStep = ParseInt(value);
                return;
            }

            // For example, <ProxyPort>8080</ProxyPort> sets ProxyPort to what ParseInt returns for
            // the text "8080".
            if (name == "ProxyPort")
            {
                connection.ProxyPort = ParseInt(value);
                return;
            }

            if (name == "ResubmitTimeout")
            {
                connection.ResubmitTimeout = ParseInt(value);
                return;
            }

            // ZoomFactor is held as an integer like the other settings here, so it goes through
            // ParseInt rather than a decimal parser.
            if (name == "ZoomFactor")
            {
                connection.ZoomFactor = ParseInt(value);
                return;
            }
        }

        /// <summary>
        /// Handles the complex child elements of an IDracConnection; only CustomAutoFillHtmlItems
        /// is recognized. For that name, the array parser takes over the reader from the start tag.
        /// </summary>
        static void IDracConnectionLoaderSpecialCaseComplex(IDracConnection connection, XmlReader reader)
        {
            // <CustomAutoFillHtmlItems/> has no end tag, so the reader is left where it is and the
            // caller's next Read steps past it. In that case the property keeps its previous value
            // rather than being set to an empty array.
            if (reader.IsEmptyElement)
            {
                return;
            }

            if (reader.Name == "CustomAutoFillHtmlItems")
            {
                connection.CustomAutoFillHtmlItems = IDracConnectionParseArrayWebCustomAutoFillHtmlItem(reader);
                return;
            }
        }

        /// <summary>
        /// Fills an IDracConnection from the element the reader is positioned on. rootname names
        /// the end tag that ends the walk, with "IDracConnection" as the default, so the same loop
        /// can read the settings under a different root element name.
        /// </summary>
        static void LoadIDracConnection(XmlReader r, IDracConnection c, string rootname = "IDracConnection")
        {
            // A self-closing root has no children and no end tag, so returning here stops the loop
            // from running on into the nodes that follow it.
            if (r.IsEmptyElement)
            {
                return;
            }
            // The flag becomes true only at the closing tag named rootname, which ends the loop;
            // end tags of nested elements leave it false.
            bool inLoop = false;
            // Read returning false at the end of input also ends the loop, so XML cut short leaves
            // the connection partly filled without an error.
            while (inLoop == false && r.Read())
            {
                switch (r.NodeType)
                {
                    case XmlNodeType.Element:
                        // The kind returned for this element name decides which typed setter
                        // consumes the element and how its text is converted.
                        switch (GetLoaderPropertyType(c910f8efe25d8a3a1043f0d4a2ff486b5, r.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                IDracConnectionLoaderSpecialCaseBool(c, r);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                IDracConnectionLoaderSpecialCaseEnum(c, r);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                IDracConnectionLoaderSpecialCase(c, r);
                                break;
                            case ConnectionLoaderPropertyType.Complex:
                                IDracConnectionLoaderSpecialCaseComplex(c, r);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                IDracConnectionLoaderSpecialCaseString(c, r);
                                break;
                            // Names with no known kind are logged and then skipped. Skip passes
                            // over the whole element, children included, so none of its contents
                            // are read as connection properties.
                            default:
                                LogLoaderUnknownProperty(r.Name);
                                r.Skip();
                                break;
                        }
                        break;
                    // End tags whose name differs from rootname are passed over and reading
                    // continues.
                    case XmlNodeType.EndElement:
                        if (r.Name == rootname)
                        {
                            inLoop = true;
                            // This break leaves only the switch; the while condition then sees the
                            // flag and stops.
                            break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Assigns the string settings of an IDracConnection, storing each value exactly as read
        /// with no parsing; an empty element such as &lt;Domain/&gt; yields an empty string. Names
        /// written as nameof(IWebBrowserConnection.X) evaluate to the bare member name, for example
        /// "FormId". Renaming one of those interface members therefore changes which XML element
        /// name is recognized.
        /// </summary>
        static void IDracConnectionLoaderSpecialCaseString(IDracConnection connection, XmlReader reader)
        {
            var name = reader.Name;
            var value = reader.ReadElementContentAsString();

            // "Url", "Domain" and "UserName" are literal strings rather than nameof expressions,
            // so they stay fixed if interface members are renamed.
            if (name == "Url")
            {
                connection.Url = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.CustomJavaScript))
            {
                connection.CustomJavaScript = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.DefaultDownloadPath))
            {
                connection.DefaultDownloadPath = value;
                return;
            }

            if (name == "Domain")
            {
                connection.Domain = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.DomainControlId))
            {
                connection.DomainControlId = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.FormId))
            {
                connection.FormId = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.LanguageCode))
            {
                connection.LanguageCode = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.MobileDomainControlId))
            {
                connection.MobileDomainControlId = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.MobileFormId))
            {
                connection.MobileFormId = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.MobileOTPControlId))
            {
                connection.MobileOTPControlId = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.MobilePasswordControlId))
            {
                connection.MobilePasswordControlId = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.MobileSubmitControlId))
            {
                connection.MobileSubmitControlId = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.MobileUserNameControlId))
            {
                connection.MobileUserNameControlId = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.OTPControlId))
            {
                connection.OTPControlId = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.OTPCredentialId))
            {
                connection.OTPCredentialId = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.OTPPrivateVaultSearchString))
            {
                connection.OTPPrivateVaultSearchString = value;
                return;
            }

            // The proxy credential settings (group, ID, dynamic description and value) are each
            // read from their own element; nothing here checks that they agree with one another.
            if (name == nameof(IWebBrowserConnection.ProxyCredentialConnectionGroup))
            {
                connection.ProxyCredentialConnectionGroup = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.ProxyCredentialConnectionID))
            {
                connection.ProxyCredentialConnectionID = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.ProxyCredentialDynamicDescription))
            {
                connection.ProxyCredentialDynamicDescription = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.ProxyCredentialDynamicValue))
            {
                connection.ProxyCredentialDynamicValue = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.ProxyDomain))
            {
                connection.ProxyDomain = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.ProxyExcludedList))
            {
                connection.ProxyExcludedList = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.ProxyUrl))
            {
                connection.ProxyUrl = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.ProxyUsername))
            {
                connection.ProxyUsername = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.RegularExpression))
            {
                connection.RegularExpression = value;
                return;
            }

            // The Safe-prefixed values are copied as the element's raw text; no decoding or
            // conversion happens in this method.
            if (name == nameof(IWebBrowserConnection.SafeOTPKey))
            {
                connection.SafeOTPKey = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.SafePassword))
            {
                connection.SafePassword = value;
                return;
            }

            if (name == nameof(IWebBrowserConnection.SafeProxyPassword))
            {
                connection.SafeProxyPassword = value;
                return;
            }

            // This is the last name checked; any other string element has already been consumed
            // above and is dropped here.
            if (name == "UserName")
            {
                connection.UserName = value;
                return;
            }
        }

        /// <summary>
        /// Builds the array of auto-fill HTML items from the element the reader is on. An empty
        /// element returns a zero-length array rather than null. Otherwise each child element
        /// becomes a new item, filled by ReadWebCustomAutoFillHtmlItem and appended in document
        /// order.
        /// </summary>
        static WebCustomAutoFillHtmlItem[] ParseArrayWebCustomAutoFillHtmlItem(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return new WebCustomAutoFillHtmlItem[0];
            }
            var list = new List<WebCustomAutoFillHtmlItem>();
            // The loop returns at the first end tag it meets. For <Items><Item/><Item/></Items> to
            // give two items, ReadWebCustomAutoFillHtmlItem has to leave the reader past each
            // item's own end tag; otherwise that tag would end the array early.
            while (reader.Read())
            {
                var xmlNodeType = reader.NodeType;
                switch (xmlNodeType)
                {
                    case XmlNodeType.Element:
                        var item = new WebCustomAutoFillHtmlItem();
                        ReadWebCustomAutoFillHtmlItem(reader, item);
                        list.Add(item);
                        break;

                    case XmlNodeType.EndElement:
                        // The reader is left on the array's end tag, and the caller's next Read
                        // moves on from there.
                        return list.ToArray();
                }
            }
            // Reached only when input ends before the closing tag; the items gathered so far are
            // returned.
            return list.ToArray();

        }

        /// <summary>
        /// Assigns the boolean flags of an ILOConnection, converting each value with ParseBool. As
        /// in the integer setter, the name is taken before the content is read, and an unmatched
        /// name is consumed and dropped.
        /// </summary>
        static void ILOConnectionLoaderSpecialCaseBool(ILOConnection connection, XmlReader reader)
        {
            var name = reader.Name;
            var value = reader.ReadElementContentAsString();

            if (name == "AlwaysLaunchOnProtocolRequest")
            {
                connection.AlwaysLaunchOnProtocolRequest = ParseBool(value);
                return;
            }

            if (name == "AutoFillLogin")
            {
                connection.AutoFillLogin = ParseBool(value);
                return;
            }

            if (name == "AutomaticRefresh")
            {
                connection.AutomaticRefresh = ParseBool(value);
                return;
            }

            if (name == "AutoSubmit")
            {
                connection.AutoSubmit = ParseBool(value);
                return;
            }

            if (name == "ClearCache")
            {
                connection.ClearCache = ParseBool(value);
                return;
            }

            if (name == "DisableAutoFillOnNewTab")
            {
                connection.DisableAutoFillOnNewTab = ParseBool(value);
                return;
            }

            if (name == "DisableAutomation")
            {
                connection.DisableAutomation = ParseBool(value);
                return;
            }

            if (name == "DisableAutoSubmit")
            {
                connection.DisableAutoSubmit = ParseBool(value);
                return;
            }

            if (name == "DisableLoadingMessages")
            {
                connection.DisableLoadingMessages = ParseBool(value);
                return;
            }

            if (name == "DisableSameOriginPolicy")
            {
                connection.DisableSameOriginPolicy = ParseBool(value);
                return;
            }

            if (name == "EnableAutoFillDelay")
            {
                connection.EnableAutoFillDelay = ParseBool(value);
                return;
            }

            if (name == "EnableKeyboardShortcuts")
            {
                connection.EnableKeyboardShortcuts = ParseBool(value);
                return;
            }

            if (name == "EnableWebBrowserExtension")
            {
                connection.EnableWebBrowserExtension = ParseBool(value);
                return;
            }

            if (name == "Force32Bit")
            {
                connection.Force32Bit = ParseBool(value);
                return;
            }

            if (name == "ForceHttps")
            {
                connection.ForceHttps = ParseBool(value);
                return;
            }

            // IgnoreCertificateAuthentication and IgnoreCertificateErrors are separate elements
            // and separate flags; setting one does not affect the other.
            if (name == "IgnoreCertificateAuthentication")
            {
                connection.IgnoreCertificateAuthentication = ParseBool(value);
                return;
            }

            if (name == "IgnoreCertificateErrors")
            {
                connection.IgnoreCertificateErrors = ParseBool(value);
                return;
            }

            if (name == "NoMerge")
            {
                connection.NoMerge = ParseBool(value);
                return;
            }

            if (name == "OnlySendPasswordInPasswordField")
            {
                connection.OnlySendPasswordInPasswordField = ParseBool(value);
                return;
            }

            if (name == "OpenInNewWindow")
            {
                connection.OpenInNewWindow = ParseBool(value);
                return;
            }

            if (name == "OverrideDefaultDownloadPath")
            {
                connection.OverrideDefaultDownloadPath = ParseBool(value);
                return;
            }

            if (name == "PrivateSession")
            {
                connection.PrivateSession = ParseBool(value);
                return;
            }

            if (name == "PromptForCredentials")
            {
                connection.PromptForCredentials = ParseBool(value);
                return;
            }

            if (name == "ProxyPromptForCredentials")
            {
                connection.ProxyPromptForCredentials = ParseBool(value);
                return;
            }

            if (name == "ScriptErrorsSuppressed")
            {
                connection.ScriptErrorsSuppressed = ParseBool(value);
                return;
            }

            if (name == "ShowFavicon")
            {
                connection.ShowFavicon = ParseBool(value);
                return;
            }

            if (name == "ShowToolbar")
            {
                connection.ShowToolbar = ParseBool(value);
                return;
            }

            if (name == "ShowUrl")
            {
                connection.ShowUrl = ParseBool(value);
                return;
            }

            if (name == "SubmitWithoutUserName")
            {
                connection.SubmitWithoutUserName = ParseBool(value);
                return;
            }

            // UrlEncodeBasicAuthentication and UseBasicAuthentication are read independently; this
            // method does not make one depend on the other.
            if (name == "UrlEncodeBasicAuthentication")
            {
                connection.UrlEncodeBasicAuthentication = ParseBool(value);
                return;
            }

            if (name == "UseBasicAuthentication")
            {
                connection.UseBasicAuthentication = ParseBool(value);
                return;
            }

            if (name == "UseRegularExpression")
            {
                connection.UseRegularExpression = ParseBool(value);
                return;
            }
        }

        /// <summary>
        /// Assigns the enum settings of an ILOConnection. Each name is paired with a specific type
        /// argument for ParseEnum, and the element name often differs from its enum type. For
        /// example, DefaultDownloadAction is parsed as ChromeDownloadAction and MozillaProxyType as
        /// MozillaNetworkProxyType, so the name and the type argument must be changed together.
        /// </summary>
        static void ILOConnectionLoaderSpecialCaseEnum(ILOConnection connection, XmlReader reader)
        {
            var name = reader.Name;
            var value = reader.ReadElementContentAsString();

            // Version is parsed as ILOVersion.
            if (name == "Version")
            {
                connection.Version = ParseEnum<ILOVersion>(value);
                return;
            }

            if (name == "WebBrowserApplication")
            {
                connection.WebBrowserApplication = ParseEnum<WebBrowserApplication>(value);
                return;
            }

            if (name == "AuthenticationMode")
            {
                connection.AuthenticationMode = ParseEnum<WebBrowserAuthenticationMode>(value);
                return;
            }

            if (name == "BrowserExtensionLinkerCompareType")
            {
                connection.BrowserExtensionLinkerCompareType = ParseEnum<BrowserExtensionLinkerCompareType>(value);
                return;
            }

            if (name == "ChromeProxyType")
            {
                connection.ChromeProxyType = ParseEnum<ChromeProxyType>(value);
                return;
            }

            if (name == "DefaultDownloadAction")
            {
                connection.DefaultDownloadAction = ParseEnum<ChromeDownloadAction>(value);
                return;
            }

            if (name == "MozillaManualProxyConfigurationProxyType")
            {
                connection.MozillaManualProxyConfigurationProxyType = ParseEnum<MozillaManualProxyConfigurationProxyType>(value);
                return;
            }

            if (name == "MozillaProxyType")
            {
                connection.MozillaProxyType = ParseEnum<MozillaNetworkProxyType>(value);
                return;
            }

            if (name == "OTPCodeSize")
            {
                connection.OTPCodeSize = ParseEnum<OTPCodeSize>(value);
                return;
            }

            if (name == "OTPHashAlgorithm")
            {
                connection.OTPHashAlgorithm = ParseEnum<OTPHashAlgorithm>(value);
                return;
            }

            if (name == "ProxyCredentialSource")
            {
                // ProxyCredentialSource is parsed as CredentialSourceMode, not as an enum named
                // after the element.
                connection.ProxyCredentialSource = ParseEnum<CredentialSourceMode>(value);
                return;
            }

            if (name == "TabPageMode")
            {
                connection.TabPageMode = ParseEnum<WebTabPageMode>(value);
                return;
            }

            // This is the final enum name; any other element reaching this setter has its text
            // consumed and is otherwise ignored.
            if (name == "WebBrowserSubApplication")
            {
                connection.WebBrowserSubApplication = ParseEnum<WebBrowserSubApplication>(value);
                return;
            }
        }
    }
}
