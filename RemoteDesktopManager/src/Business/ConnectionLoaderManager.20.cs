/*
 * Reads connection settings from XML into SyncConnection, TeamViewerConnection and
 * TeamViewerConsoleConnection objects, and reads arrays of auto-fill HTML items. The element loops
 * for sync and TeamViewer connections walk the children of a wrapper element. Each child's name
 * goes through a lookup to get a ConnectionLoaderPropertyType, and the child is sent to the
 * handler for that type. Each handler reads the element text and assigns the matching property
 * through a switch on the element name. Unrecognized children are logged and skipped. All methods
 * share one XmlReader and move it forward, so each one expects the reader to be on a start tag
 * when it is called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using RemoteDesktopManager.BusinessLayer;
using Daldevel.RemoteDesktopManager.Business.Connection;

namespace Daldevel.RemoteDesktopManager.Business
{
	public static partial class ConnectionLoaderManager
	{
        /// <summary>
        /// Assigns SyncConnection string properties; every property handled here takes the element
        /// text exactly as read, with no conversion.
        /// </summary>
        private static void ParseSyncConnectionString(SyncConnection connection, System.Xml.XmlReader xmlReader)
        {
            // The name must be captured first, because ReadElementContentAsString moves the reader
            // past the end tag, after which Name refers to the following node.
            var name = xmlReader.Name;
            var value = xmlReader.ReadElementContentAsString();
            // A name with no case here still has its content consumed, and the value is silently
            // dropped.
            switch (name)
            {
                
case "ActiveDirectoryFilter":
    connection.ActiveDirectoryFilter = value;
    break;

case "ConnectionSubType":
    connection.ConnectionSubType = value;
    break;

case "CustomImportHost":
    connection.CustomImportHost = value;
    break;

case "CustomImportName":
    connection.CustomImportName = value;
    break;

case "CustomImportUsername":
    connection.CustomImportUsername = value;
    break;

case "DescriptionAttributeOverride":
    connection.DescriptionAttributeOverride = value;
    break;

case "DestinationGroup":
    connection.DestinationGroup = value;
    break;

case "Domain":
    connection.Domain = value;
    break;

case "EntryMismatchDestinationGroup":
    connection.EntryMismatchDestinationGroup = value;
    break;

case "EntryMismatchExpirationMessage":
    connection.EntryMismatchExpirationMessage = value;
    break;

case "FileName":
    connection.FileName = value;
    break;

case "GroupTemplateID":
    connection.GroupTemplateID = value;
    break;

case "Host":
    connection.Host = value;
    break;

case "OrganizationalUnit":
    connection.OrganizationalUnit = value;
    break;

case "Region":
    connection.Region = value;
    break;

// The element text is stored unchanged; nothing in this method decodes or transforms it.
case "SafePassword":
    connection.SafePassword = value;
    break;

case "ScreenConnectGroupFilter":
    connection.ScreenConnectGroupFilter = value;
    break;

case "ScreenConnectNameFilter":
    connection.ScreenConnectNameFilter = value;
    break;

case "SpiceworksGroup":
    connection.SpiceworksGroup = value;
    break;

case "TemplateID":
    connection.TemplateID = value;
    break;

case "UserName":
    connection.UserName = value;
    break;
            }
        }


        /// <summary>
        /// Fills a SyncConnection from the children of its wrapper element; the reader must be on
        /// the wrapper's start tag. The elementName parameter lets a caller use the same loop under
        /// a wrapper with another name.
        /// </summary>
        private static void ParseSyncConnectionElement(XmlReader xmlReader, SyncConnection connection, string elementName = "SyncConnection")
        {

            // A self-closing wrapper such as <SyncConnection/> yields no EndElement node, so
            // without this return the loop would keep reading into the content that follows.
            if (xmlReader.IsEmptyElement)
            {
                return;
            }

            var finished = false;
            // The loop ends either on the wrapper's end tag or at the end of the stream; nodes
            // such as whitespace, text and comments fall through the switch untouched.
            while (!finished && xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:

                        // Any result other than the four listed types, including whatever the
                        // lookup yields for a name it lacks, takes the default branch.
                        switch (c647f889e03b8a646f1387f039cc1158e.GetValuesOrDefault(xmlReader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ParseSyncConnectionBool(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                ParseSyncConnectionEnum(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                ParseSyncConnectionInt(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ParseSyncConnectionString(connection, xmlReader);
                                break;
                            default:
                                // Skip consumes the whole unknown element, including any nested
                                // children, so those children are never dispatched as connection
                                // properties.
                                ConnectionLoaderManager.DefaultLogOnUnRecognizedConnectionValue(xmlReader.Name);
                                xmlReader.Skip();
                                break;
                        }

                        break;
                    case XmlNodeType.EndElement:
                        // Only an end tag whose name equals elementName stops the loop; for
                        // example, with the default "SyncConnection", an end tag named "Host" is
                        // passed over.
                        if (xmlReader.Name == elementName)
                        {
                            finished = true;
                        }
                        break;
                }

            }

        }


        /// <summary>
        /// The TeamViewerConnection handlers have the same shape as the sync ones: capture the
        /// name, read the text, then convert it with parseBool, parseEnum or parseInt according to
        /// the property.
        /// </summary>
        private static void ParseTeamViewerConnectionBool(TeamViewerConnection connection, System.Xml.XmlReader xmlReader)
        {
            var name = xmlReader.Name;
            var value = xmlReader.ReadElementContentAsString();
            switch (name)
            {
                
case "PromptForPassword":
    connection.PromptForPassword = parseBool(value);
    break;
            }
        }

        private static void ParseTeamViewerConnectionEnum(TeamViewerConnection connection, System.Xml.XmlReader xmlReader)
        {
            var name = xmlReader.Name;
            var value = xmlReader.ReadElementContentAsString();
            switch (name)
            {
                
case "ConnectionType":
    // The text is converted with TeamViewerConnectionType as the target enum type.
    connection.ConnectionType = parseEnum<TeamViewerConnectionType>(value);
    break;
            }
        }

        private static void ParseTeamViewerConnectionInt(TeamViewerConnection connection, System.Xml.XmlReader xmlReader)
        {
            var name = xmlReader.Name;
            var value = xmlReader.ReadElementContentAsString();
            switch (name)
            {
                
case "WaitTime":
    // WaitTime is the only integer property this handler sets; other names sent here are read and
    // ignored.
    connection.WaitTime = parseInt(value);
    break;
            }
        }

        private static void ParseTeamViewerConnectionString(TeamViewerConnection connection, System.Xml.XmlReader xmlReader)
        {
            var name = xmlReader.Name;
            var value = xmlReader.ReadElementContentAsString();
            switch (name)
            {
                
// ID and SafePassword are both stored as the raw element text.
case "ID":
    connection.ID = value;
    break;

case "SafePassword":
    connection.SafePassword = value;
    break;
            }
        }


        /// <summary>
        /// Has the same loop contract as ParseSyncConnectionElement: start on the wrapper's start
        /// tag, return early if it is self-closing, and stop at the end tag named elementName. Only
        /// the lookup and the handler set differ.
        /// </summary>
        private static void ParseTeamViewerConnectionElement(XmlReader xmlReader, TeamViewerConnection connection, string elementName = "TeamViewerConnection")
        {

            if (xmlReader.IsEmptyElement)
            {
                return;
            }

            var finished = false;
            while (!finished && xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {

                    case XmlNodeType.Element:

                        // The lookup used here is separate from the sync one, so a property name
                        // can be known to one connection type and unknown to the other.
                        switch (ce7a2c386b2fac4d5186589899a02928a.GetValuesOrDefault(xmlReader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ParseTeamViewerConnectionBool(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                ParseTeamViewerConnectionEnum(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                ParseTeamViewerConnectionInt(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ParseTeamViewerConnectionString(connection, xmlReader);
                                break;
                            default:
                                ConnectionLoaderManager.DefaultLogOnUnRecognizedConnectionValue(xmlReader.Name);
                                // The unknown element is logged first and then skipped, so every
                                // child of the wrapper is either assigned, logged or consumed.
                                xmlReader.Skip();
                                break;
                        }

                        break;
                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == elementName)
                        {
                            finished = true;
                        }
                        break;
                }
            }


        }


        /// <summary>
        /// Builds the list of auto-fill HTML items from the child elements of a list element. Each
        /// child becomes a new WebCustomAutoFillHtmlItem, filled by ParseCommonWebValue.
        /// </summary>
        private static WebCustomAutoFillHtmlItem[] ParseAutoFillHtmlItem(XmlReader xmlReader)
        {
            if (xmlReader.IsEmptyElement)
            {
                // A self-closing list gives an empty array rather than null, so callers can
                // iterate the result without a null check.
                return new WebCustomAutoFillHtmlItem[0];
            }

            var list = new List<WebCustomAutoFillHtmlItem>();

            while(xmlReader.Read())
            { 
                var nodeType = xmlReader.NodeType;
                switch (nodeType)
                {
                    case XmlNodeType.Element:

                        // A new item is created for each child element, whatever its name; the
                        // element name is not checked here.
                        WebCustomAutoFillHtmlItem item = new WebCustomAutoFillHtmlItem();
                        ParseCommonWebValue(xmlReader, item);
                        list.Add(item);

                        break;
                    case XmlNodeType.EndElement:

                        // The first end tag reached here ends the list, whatever its name. This
                        // works only if ParseCommonWebValue leaves the reader past each item's own
                        // end tag; otherwise an item's end tag would cut the list short.
                        return list.ToArray();

                }
            }

            // Reached only if the stream ends before an end tag; the items collected so far are
            // returned.
            return list.ToArray();



        }


        /// <summary>
        /// Assigns TeamViewerConsoleConnection flags; each case maps one element name to one bool
        /// property through parseBool.
        /// </summary>
        private static void ParseTeamViewerConsoleConnectionBool(TeamViewerConsoleConnection connection, System.Xml.XmlReader xmlReader)
        {
            var name = xmlReader.Name;
            var value = xmlReader.ReadElementContentAsString();
            switch (name)
            {
                
case "AlwaysLaunchOnProtocolRequest":
    connection.AlwaysLaunchOnProtocolRequest = parseBool(value);
    break;

case "AutoFillLogin":
    connection.AutoFillLogin = parseBool(value);
    break;

case "AutomaticRefresh":
    connection.AutomaticRefresh = parseBool(value);
    break;

case "AutoSubmit":
    connection.AutoSubmit = parseBool(value);
    break;

case "ClearCache":
    connection.ClearCache = parseBool(value);
    break;

case "DisableAutoFillOnNewTab":
    connection.DisableAutoFillOnNewTab = parseBool(value);
    break;

case "DisableAutomation":
    connection.DisableAutomation = parseBool(value);
    break;

case "DisableAutoSubmit":
    connection.DisableAutoSubmit = parseBool(value);
    break;

case "DisableLoadingMessages":
    connection.DisableLoadingMessages = parseBool(value);
    break;

case "DisableSameOriginPolicy":
    connection.DisableSameOriginPolicy = parseBool(value);
    break;

case "EnableAutoFillDelay":
    connection.EnableAutoFillDelay = parseBool(value);
    break;

case "EnableKeyboardShortcuts":
    connection.EnableKeyboardShortcuts = parseBool(value);
    break;

case "EnableWebBrowserExtension":
    connection.EnableWebBrowserExtension = parseBool(value);
    break;

case "Force32Bit":
    connection.Force32Bit = parseBool(value);
    break;

// Like every case here, ForceHttps is set only when its element appears; an absent element leaves
// the property at whatever value the object already had.
case "ForceHttps":
    connection.ForceHttps = parseBool(value);
    break;

case "IgnoreCertificateAuthentication":
    connection.IgnoreCertificateAuthentication = parseBool(value);
    break;

case "IgnoreCertificateErrors":
    connection.IgnoreCertificateErrors = parseBool(value);
    break;

case "NoMerge":
    connection.NoMerge = parseBool(value);
    break;

case "OnlySendPasswordInPasswordField":
    connection.OnlySendPasswordInPasswordField = parseBool(value);
    break;

case "OpenInNewWindow":
    connection.OpenInNewWindow = parseBool(value);
    break;

case "OverrideDefaultDownloadPath":
    connection.OverrideDefaultDownloadPath = parseBool(value);
    break;

case "PrivateSession":
    connection.PrivateSession = parseBool(value);
    break;

case "PromptForCredentials":
    connection.PromptForCredentials = parseBool(value);
    break;

case "ProxyPromptForCredentials":
    connection.ProxyPromptForCredentials = parseBool(value);
    break;

case "ScriptErrorsSuppressed":
    connection.ScriptErrorsSuppressed = parseBool(value);
    break;

case "ShowFavicon":
    connection.ShowFavicon = parseBool(value);
    break;

case "ShowToolbar":
    connection.ShowToolbar = parseBool(value);
    break;

case "ShowUrl":
    connection.ShowUrl = parseBool(value);
    break;

case "SubmitWithoutUserName":
    connection.SubmitWithoutUserName = parseBool(value);
    break;

case "UrlEncodeBasicAuthentication":
    connection.UrlEncodeBasicAuthentication = parseBool(value);
    break;

case "UseBasicAuthentication":
    connection.UseBasicAuthentication = parseBool(value);
    break;

case "UseRegularExpression":
    connection.UseRegularExpression = parseBool(value);
    break;
            }
        }

        /// <summary>
        /// Assigns TeamViewerConsoleConnection enum properties; each case names the enum type that
        /// parseEnum converts the text into.
        /// </summary>
        private static void ParseTeamViewerConsoleConnectionEnum(TeamViewerConsoleConnection connection, System.Xml.XmlReader xmlReader)
        {
            var name = xmlReader.Name;
            var value = xmlReader.ReadElementContentAsString();
            switch (name)
            {
                
case "AuthenticationMode":
    connection.AuthenticationMode = parseEnum<WebBrowserAuthenticationMode>(value);
    break;

case "BrowserExtensionLinkerCompareType":
    connection.BrowserExtensionLinkerCompareType = parseEnum<BrowserExtensionLinkerCompareType>(value);
    break;

case "ChromeProxyType":
    connection.ChromeProxyType = parseEnum<ChromeProxyType>(value);
    break;

case "DefaultDownloadAction":
    connection.DefaultDownloadAction = parseEnum<ChromeDownloadAction>(value);
    break;

case "Mode":
    connection.Mode = parseEnum<TeamViewerConsoleMode>(value);
    break;

// Two Mozilla proxy properties are read into different enum types:
// MozillaManualProxyConfigurationProxyType here and MozillaNetworkProxyType below.
case "MozillaManualProxyConfigurationProxyType":
    connection.MozillaManualProxyConfigurationProxyType = parseEnum<MozillaManualProxyConfigurationProxyType>(value);
    break;

case "MozillaProxyType":
    connection.MozillaProxyType = parseEnum<MozillaNetworkProxyType>(value);
    break;

// OTPCodeSize is read as an enum through parseEnum, not as a number through parseInt.
case "OTPCodeSize":
    connection.OTPCodeSize = parseEnum<OTPCodeSize>(value);
    break;

case "OTPHashAlgorithm":
    connection.OTPHashAlgorithm = parseEnum<OTPHashAlgorithm>(value);
    break;

case "ProxyCredentialSource":
    connection.ProxyCredentialSource = parseEnum<CredentialSourceMode>(value);
    break;

case "TabPageMode":
    connection.TabPageMode = parseEnum<WebTabPageMode>(value);
    break;

// UseLegacyClick goes through parseEnum with DefaultBoolean rather than through parseBool, unlike
// the flags in the bool handler.
case "UseLegacyClick":
    connection.UseLegacyClick = parseEnum<DefaultBoolean>(value);
    break;

case "WebBrowserSubApplication":
    connection.WebBrowserSubApplication = parseEnum<WebBrowserSubApplication>(value);
    break;
            }
        }
    }
}
