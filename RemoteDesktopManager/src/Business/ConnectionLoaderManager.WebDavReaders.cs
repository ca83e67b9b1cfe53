/*
 * Reads web and WebDAV connection elements from an XmlReader in one forward-only pass and copies
 * each child element's text onto the matching property of a WebConnection or WebDavConnection.
 * Each reader loop looks up the child's tag name in a per-type map to choose a bool, enum, int,
 * string or complex parser; tags whose looked-up type matches none of these are logged and
 * skipped. Those parsers capture the tag name, consume the element's content, then assign by name.
 * The reader's position is the state they all share: each parser leaves it on the node after the
 * element it consumed, and the loops track this so no sibling element is passed over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;


namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Loads any connection type from a Connection XML export.</summary>
    public static partial class ConnectionLoaderManager
    {
        #region Methods

        /// <summary>
        /// Copies one string-typed child element of a WebConnection onto the property with the same
        /// name. A tag that is not listed still has its content consumed, and the value is dropped
        /// without any log entry.
        /// </summary>
        private static void ParseStringProperty(WebConnection webConnection, XmlReader pReader)
        {
            // The name has to be read first: ReadElementContentAsString moves the reader past the
            // element's end tag, after which Name describes the next node instead.
            var tagName = pReader.Name;
            // Leaves the reader on the node after this element, which is why the calling loop must
            // not call Read again before looking at it.
            var tagValue = pReader.ReadElementContentAsString();
            switch (tagName)
            {
                case "CustomJavaScript":
                    webConnection.CustomJavaScript = tagValue;
                    break;
                case "DefaultDownloadPath":
                    webConnection.DefaultDownloadPath = tagValue;
                    break;
                case "Domain":
                    webConnection.Domain = tagValue;
                    break;
                case "DomainControlId":
                    webConnection.DomainControlId = tagValue;
                    break;
                case "FormId":
                    webConnection.FormId = tagValue;
                    break;
                case "LanguageCode":
                    webConnection.LanguageCode = tagValue;
                    break;
                case "MobileDomainControlId":
                    webConnection.MobileDomainControlId = tagValue;
                    break;
                case "MobileFormId":
                    webConnection.MobileFormId = tagValue;
                    break;
                case "MobileOTPControlId":
                    webConnection.MobileOTPControlId = tagValue;
                    break;
                case "MobilePasswordControlId":
                    webConnection.MobilePasswordControlId = tagValue;
                    break;
                case "MobileSubmitControlId":
                    webConnection.MobileSubmitControlId = tagValue;
                    break;
                case "MobileUserNameControlId":
                    webConnection.MobileUserNameControlId = tagValue;
                    break;
                case "OTPControlId":
                    webConnection.OTPControlId = tagValue;
                    break;
                case "OTPCredentialId":
                    webConnection.OTPCredentialId = tagValue;
                    break;
                case "OTPPrivateVaultSearchString":
                    webConnection.OTPPrivateVaultSearchString = tagValue;
                    break;
                case "PasswordControlId":
                    webConnection.PasswordControlId = tagValue;
                    break;
                case "ProxyCredentialConnectionGroup":
                    webConnection.ProxyCredentialConnectionGroup = tagValue;
                    break;
                case "ProxyCredentialConnectionID":
                    webConnection.ProxyCredentialConnectionID = tagValue;
                    break;
                case "ProxyCredentialDynamicDescription":
                    webConnection.ProxyCredentialDynamicDescription = tagValue;
                    break;
                case "ProxyCredentialDynamicValue":
                    webConnection.ProxyCredentialDynamicValue = tagValue;
                    break;
                case "ProxyDomain":
                    webConnection.ProxyDomain = tagValue;
                    break;
                case "ProxyExcludedList":
                    webConnection.ProxyExcludedList = tagValue;
                    break;
                case "ProxyUrl":
                    webConnection.ProxyUrl = tagValue;
                    break;
                case "ProxyUsername":
                    webConnection.ProxyUsername = tagValue;
                    break;
                case "RegularExpression":
                    webConnection.RegularExpression = tagValue;
                    break;
                case "SafeOTPKey":
                    webConnection.SafeOTPKey = tagValue;
                    break;
                case "SafePassword":
                    webConnection.SafePassword = tagValue;
                    break;
                case "SafeProxyPassword":
                    webConnection.SafeProxyPassword = tagValue;
                    break;
                case "SubmitControlId":
                    webConnection.SubmitControlId = tagValue;
                    break;
                case "UserName":
                    webConnection.UserName = tagValue;
                    break;
                case "UserNameControlId":
                    webConnection.UserNameControlId = tagValue;
                    break;
            }
        }

        /// <summary>
        /// Handles child elements whose content is a nested structure rather than text; only the
        /// custom auto-fill item collection is recognised here.
        /// </summary>
        private static void ParseComplexProperty(WebConnection webConnection, XmlReader pReader)
        {
            // For an empty collection tag the reader is not moved and the property keeps its
            // current value. The caller then performs the Read that moves past the tag.
            if (pReader.IsEmptyElement)
                return;
            // Any other complex-typed name is left unread, so the caller's next Read moves into
            // that element's children.
            switch (pReader.Name)
            {
                case "CustomAutoFillHtmlItems":
                    webConnection.CustomAutoFillHtmlItems = ReadCustomAutoFillHtmlItems(pReader);
                    break;
            }
        }

        /// <summary>
        /// Walks the children of a WebConnection element until the end tag named endTagName,
        /// dispatching each child by the type recorded for its name. On return the reader sits on
        /// that end tag, or at end of input if it never appeared. The optional name lets the same
        /// logic read a web connection stored under a different wrapper tag.
        /// </summary>
        private static void ReadWebConnection(XmlReader pReader, WebConnection webConnection, string endTagName = "WebConnection")
        {
            // A self-closing wrapper has no children and no separate end tag, so looping here
            // would read on into the following siblings.
            if (pReader.IsEmptyElement)
                return;

            var end = false;
            // Set when the current node was reached by a parser consuming the previous element,
            // meaning the reader has already moved forward and must not be read again.
            var advanced = false;

            // Example: for
            // <WebConnection><UserName>admin</UserName><Domain>corp</Domain></WebConnection>, Read
            // reaches UserName and its parser leaves the reader on Domain. Because advanced is
            // true, Domain is handled without another Read. That parser leaves the reader on the
            // closing WebConnection tag, which ends the loop. Calling Read unconditionally would
            // have skipped Domain.
            while (!end && (advanced || pReader.Read()))
            {
                advanced = false;
                switch (pReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // String, bool, enum and int parsers all consume the whole element, and
                        // Skip does too, so each of them leaves the reader already advanced.
                        advanced = true;
                        // The map is keyed by tag name; its lookup result is matched against the
                        // property kinds below.
                        switch (GetValueOrDefault(c48ec6787cd9b781a266aa751d0c2ae72, pReader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ParseBoolProperty(webConnection, pReader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                ParseEnumProperty(webConnection, pReader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                ParseIntProperty(webConnection, pReader);
                                break;
                            case ConnectionLoaderPropertyType.Complex:
                                ParseComplexProperty(webConnection, pReader);
                                // The complex parser either leaves the reader on the empty start
                                // tag or on the collection's end tag. In both cases a Read is
                                // still needed to reach the next sibling.
                                advanced = false;
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ParseStringProperty(webConnection, pReader);
                                break;
                            // Skip jumps over the whole unrecognised element, including any
                            // children, so nested tags inside it are never dispatched as
                            // properties of the connection.
                            default:
                                LogUnsupportedTag(pReader.Name);
                                pReader.Skip();
                                break;
                        }
                        break;

                    // End tags with other names, such as those left over from nested content, are
                    // passed over; only the wrapper's own end tag stops the walk. Text and
                    // whitespace nodes reach neither case and are simply followed by a Read.
                    case XmlNodeType.EndElement:
                        if (pReader.Name == endTagName)
                            end = true;
                        break;
                }
            }
        }

        /// <summary>
        /// WebDavConnection counterpart of the string parser. It reads the name before the content
        /// for the same reason, and silently drops values of unlisted tags.
        /// </summary>
        private static void ParseStringProperty(WebDavConnection webDavConnection, XmlReader pReader)
        {
            var tagName = pReader.Name;
            // PrivateKeyOverrideUsername and PrivateKeyUsernameOverride are distinct tags that set
            // distinct properties; each is matched exactly as written.
            var tagValue = pReader.ReadElementContentAsString();
            switch (tagName)
            {
                case "CertificatePath":
                    webDavConnection.CertificatePath = tagValue;
                    break;
                case "Directory":
                    webDavConnection.Directory = tagValue;
                    break;
                case "HomeDirectory":
                    webDavConnection.HomeDirectory = tagValue;
                    break;
                case "Host":
                    webDavConnection.Host = tagValue;
                    break;
                case "LocalPath":
                    webDavConnection.LocalPath = tagValue;
                    break;
                case "LogPath":
                    webDavConnection.LogPath = tagValue;
                    break;
                case "OtherParams":
                    webDavConnection.OtherParams = tagValue;
                    break;
                case "PrivateKeyFileName":
                    webDavConnection.PrivateKeyFileName = tagValue;
                    break;
                case "PrivateKeyOverrideUsername":
                    webDavConnection.PrivateKeyOverrideUsername = tagValue;
                    break;
                case "PrivateKeyUsernameOverride":
                    webDavConnection.PrivateKeyUsernameOverride = tagValue;
                    break;
                case "ProxyDomain":
                    webDavConnection.ProxyDomain = tagValue;
                    break;
                case "ProxyHost":
                    webDavConnection.ProxyHost = tagValue;
                    break;
                case "ProxyUserName":
                    webDavConnection.ProxyUserName = tagValue;
                    break;
                case "SafePassword":
                    webDavConnection.SafePassword = tagValue;
                    break;
                case "SafePrivateKeyData":
                    webDavConnection.SafePrivateKeyData = tagValue;
                    break;
                case "SafePrivateKeyOverridePassword":
                    webDavConnection.SafePrivateKeyOverridePassword = tagValue;
                    break;
                case "SafePrivateKeyPassPhrase":
                    webDavConnection.SafePrivateKeyPassPhrase = tagValue;
                    break;
                case "SafeProxyPassword":
                    webDavConnection.SafeProxyPassword = tagValue;
                    break;
                case "SafeSshPassword":
                    webDavConnection.SafeSshPassword = tagValue;
                    break;
                case "SshHost":
                    webDavConnection.SshHost = tagValue;
                    break;
                case "SshUserName":
                    webDavConnection.SshUserName = tagValue;
                    break;
                case "UserName":
                    webDavConnection.UserName = tagValue;
                    break;
            }
        }

        /// <summary>
        /// Reads the element's text and converts it through ParseBoolValue before assigning the
        /// flag with the same name. The content is consumed even when the tag is unlisted.
        /// </summary>
        private static void ParseBoolProperty(WebDavConnection webDavConnection, XmlReader pReader)
        {
            var tagName = pReader.Name;
            // Content is read as a string rather than as a typed boolean so that conversion of the
            // text is left entirely to ParseBoolValue.
            var tagValue = pReader.ReadElementContentAsString();

            switch (tagName)
            {
                case "AllowCopy":
                    webDavConnection.AllowCopy = ParseBoolValue(tagValue);
                    break;
                case "AlwaysAskForPassword":
                    webDavConnection.AlwaysAskForPassword = ParseBoolValue(tagValue);
                    break;
                case "Anonymous":
                    webDavConnection.Anonymous = ParseBoolValue(tagValue);
                    break;
                case "ClearCommandChannel":
                    webDavConnection.ClearCommandChannel = ParseBoolValue(tagValue);
                    break;
                case "CommandReplyLogEnabled":
                    webDavConnection.CommandReplyLogEnabled = ParseBoolValue(tagValue);
                    break;
                case "LogToFile":
                    webDavConnection.LogToFile = ParseBoolValue(tagValue);
                    break;
                case "PrivateKeyPromptForPassPhrase":
                    webDavConnection.PrivateKeyPromptForPassPhrase = ParseBoolValue(tagValue);
                    break;
                case "ProxyBypassOnLocal":
                    webDavConnection.ProxyBypassOnLocal = ParseBoolValue(tagValue);
                    break;
                case "SecureTransfers":
                    webDavConnection.SecureTransfers = ParseBoolValue(tagValue);
                    break;
                case "ShowFilesInTreeView":
                    webDavConnection.ShowFilesInTreeView = ParseBoolValue(tagValue);
                    break;
                case "ShowLocalFiles":
                    webDavConnection.ShowLocalFiles = ParseBoolValue(tagValue);
                    break;
                case "SshAlwaysAskForPassword":
                    webDavConnection.SshAlwaysAskForPassword = ParseBoolValue(tagValue);
                    break;
                case "UseProxy":
                    webDavConnection.UseProxy = ParseBoolValue(tagValue);
                    break;
                case "UseSshAuthenticationAgent":
                    webDavConnection.UseSshAuthenticationAgent = ParseBoolValue(tagValue);
                    break;
                case "UseSsl":
                    webDavConnection.UseSsl = ParseBoolValue(tagValue);
                    break;
                case "UseWebDavOverSsh":
                    webDavConnection.UseWebDavOverSsh = ParseBoolValue(tagValue);
                    break;
            }
        }

        /// <summary>
        /// Converts the element's text to the enum type of the matching property. The generic
        /// argument must match each property's declared type, so adding a case needs the right type
        /// named here.
        /// </summary>
        private static void ParseEnumProperty(WebDavConnection webDavConnection, XmlReader pReader)
        {
            var tagName = pReader.Name;
            var tagValue = pReader.ReadElementContentAsString();

            switch (tagName)
            {
                case "PrivateKeyType":
                    webDavConnection.PrivateKeyType = ParseEnumValue<PrivateKeyType>(tagValue);
                    break;
                case "ProxyAuthentication":
                    webDavConnection.ProxyAuthentication = ParseEnumValue<ProxyAuthenticationType>(tagValue);
                    break;
                case "ProxyType":
                    webDavConnection.ProxyType = ParseEnumValue<ProxyTunnelType>(tagValue);
                    break;
            }
        }

        /// <summary>
        /// Converts port, proxy port, SSH port and verbose level values from text with
        /// ParseIntValue; other tags routed here are consumed and ignored.
        /// </summary>
        private static void ParseIntProperty(WebDavConnection webDavConnection, XmlReader pReader)
        {
            var tagName = pReader.Name;
            var tagValue = pReader.ReadElementContentAsString();

            switch (tagName)
            {
                case "Port":
                    webDavConnection.Port = ParseIntValue(tagValue);
                    break;
                case "ProxyPort":
                    webDavConnection.ProxyPort = ParseIntValue(tagValue);
                    break;
                case "SshPort":
                    webDavConnection.SshPort = ParseIntValue(tagValue);
                    break;
                case "VerboseLevel":
                    webDavConnection.VerboseLevel = ParseIntValue(tagValue);
                    break;
            }
        }

        /// <summary>
        /// Same child-walking loop as the web reader, but keyed by the WebDAV tag map. On return
        /// the reader is left on the closing tag named endTagName.
        /// </summary>
        private static void ReadWebDavConnection(XmlReader pReader, WebDavConnection pWebDavConnection, string endTagName = "WebDavConnection")
        {
            // A self-closing WebDavConnection carries no properties, and reading on would consume
            // the elements that follow it.
            if (pReader.IsEmptyElement)
                return;

            var end = false;
            var advanced = false;

            while (!end && (advanced || pReader.Read()))
            {
                advanced = false;
                switch (pReader.NodeType)
                {
                    case XmlNodeType.Element:
                        advanced = true;
                        // This dispatch has no complex case, so a name mapped as complex falls to
                        // the default branch and is logged and skipped whole.
                        switch (GetValueOrDefault(cfac4e036b5600a0bdb4ad4eb613e4d92, pReader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ParseBoolProperty(pWebDavConnection, pReader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                ParseEnumProperty(pWebDavConnection, pReader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                ParseIntProperty(pWebDavConnection, pReader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ParseStringProperty(pWebDavConnection, pReader);
                                break;
                            // Unknown tags are reported by name and then passed over with Skip,
                            // which leaves the reader past them, so advanced stays true.
                            default:
                                LogUnsupportedTag(pReader.Name);
                                pReader.Skip();
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (pReader.Name == endTagName)
                            end = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the array of custom auto-fill items from the children of a collection element,
        /// one item per child element, in document order. It returns with the reader on the
        /// collection's end tag, which the caller moves past with its next Read.
        /// </summary>
        private static WebCustomAutoFillHtmlItem[] ReadCustomAutoFillHtmlItems(XmlReader pReader)
        {
            // An empty tag yields a zero-length array rather than null, so callers can enumerate
            // the property without a null check.
            if (pReader.IsEmptyElement)
                return new WebCustomAutoFillHtmlItem[0];

            var webCustomAutoFillHtmlItems = new List<WebCustomAutoFillHtmlItem>();

            // Unlike the property loops, this loop reads unconditionally, so
            // ReadWebCustomAutoFillHtmlItem must leave the reader on the item's own end tag rather
            // than past it.
            while (pReader.Read())
            {
                var nodeType = pReader.NodeType;

                switch (nodeType)
                {
                    // Every child element counts as an item whatever its name. For example, two
                    // item elements inside the collection give an array of length 2.
                    case XmlNodeType.Element:
                        var webCustomAutoFillHtmlItem = new WebCustomAutoFillHtmlItem();
                        ReadWebCustomAutoFillHtmlItem(pReader, webCustomAutoFillHtmlItem);
                        webCustomAutoFillHtmlItems.Add(webCustomAutoFillHtmlItem);
                        break;
                    // The first end tag seen is taken as the collection's own end tag, so each
                    // item's end tag has to have been consumed by ReadWebCustomAutoFillHtmlItem.
                    case XmlNodeType.EndElement:
                        return webCustomAutoFillHtmlItems.ToArray();
                }
            }

            // Reached only when input runs out before the collection's end tag; the items gathered
            // so far are still returned.
            return webCustomAutoFillHtmlItems.ToArray();
        }

        #endregion
    }
}
