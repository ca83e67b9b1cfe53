/*
 * Reads connection settings from XML into TeamViewerConsoleConnection and TemplateConnection
 * objects, and reads lists of TerminalMacro and PortForward items. Each settings reader walks the
 * child elements of its start tag and asks GetProperty to classify each element name against a
 * table field. Depending on that class, it hands the element to a Bool, Enum, Int, String or
 * Complex helper. Each helper copies the element's text into the property whose CommonStrings name
 * matches. The reader must start on the opening tag of the block, and each helper must start on a
 * child's opening tag.
 */
using System;
using System.Xml;
using System.Security;
using Daldevel.Images;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.Common;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Fills con from the children of the element the reader is on, and stops at the first
        /// closing tag named tagEndName. The default end name fits a TeamViewerConsoleConnection
        /// block, and callers can pass another name for a differently named wrapper.
        /// </summary>
        private static void ReadTeamViewerConsoleEntriesSettings(XmlReader xmlReader, TeamViewerConsoleConnection con, string tagEndName = "TeamViewerConsoleConnection")
        {
            // A self-closing tag has no children and no closing tag. Without this early return the
            // loop would read past the element into its siblings and parent, and would take their
            // tags as this connection's settings.
            if (xmlReader.IsEmptyElement)
            {
                return;
            }

            bool done = false;

            // done is set only by the matching closing tag, so closing tags of nested elements
            // with other names are passed over. If the input ends first, Read returns false and
            // the method returns with whatever was filled so far.
            while (!done && xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // GetProperty classifies the element name using the table field as its
                        // first argument. The Bool and Enum helpers are not defined in this file.
                        switch (GetProperty(cce48433403dddd8548dd3ac903218b0e, xmlReader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ReadTeamViewerConsoleEntriesSettingsTagBool(con, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                ReadTeamViewerConsoleEntriesSettingsTagEnum(con, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                ReadTeamViewerConsoleEntriesSettingsTagInt(con, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Complex:
                                ReadTeamViewerConsoleEntriesSettingsTagComplex(con, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ReadTeamViewerConsoleEntriesSettingsTagString(con, xmlReader);
                                break;
                            // Names the table doesn't classify as one of the five handled kinds
                            // are reported through UnknownTagProperty. Skip then moves the reader
                            // past the element's whole subtree, so its nested children are not
                            // read as settings of this connection.
                            default:
                                UnknownTagProperty(xmlReader.Name);
                                xmlReader.Skip();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == tagEndName)
                        {
                            done = true;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Sets one integer property chosen by tag name, with the text converted by ParseInt. If
        /// the name matches none of the seven names, the content is still read and consumed, and it
        /// is dropped.
        /// </summary>
        private static void ReadTeamViewerConsoleEntriesSettingsTagInt(TeamViewerConsoleConnection con, XmlReader xmlReader)
        {
            // The name must be saved first, because ReadElementContentAsString moves the reader
            // past the element's closing tag, and after that xmlReader.Name no longer refers to
            // this element.
            var tagName = xmlReader.Name;
            var inner = xmlReader.ReadElementContentAsString();


            // For example, an element named CommonStrings.ProxyPort with text 8080 sends "8080"
            // through ParseInt into ProxyPort. The checks run in order, and the first match
            // returns.
            if (tagName == CommonStrings.AutoFillDelay)
            {
                con.AutoFillDelay = ParseInt(inner);
                return;
            }

            if (tagName == CommonStrings.AutomaticRefreshTime)
            {
                con.AutomaticRefreshTime = ParseInt(inner);
                return;
            }

            if (tagName == CommonStrings.DelayedRefreshTime)
            {
                con.DelayedRefreshTime = ParseInt(inner);
                return;
            }

            if (tagName == CommonStrings.OTPTimeStep)
            {
                con.OTPTimeStep = ParseInt(inner);
                return;
            }

            if (tagName == CommonStrings.ProxyPort)
            {
                con.ProxyPort = ParseInt(inner);
                return;
            }

            if (tagName == CommonStrings.ResubmitTimeout)
            {
                con.ResubmitTimeout = ParseInt(inner);
                return;
            }

            if (tagName == CommonStrings.ZoomFactor)
            {
                con.ZoomFactor = ParseInt(inner);
                return;
            }
        }
        /// <summary>
        /// Copies the element text unchanged into the string property matching the tag name. The
        /// Safe-prefixed values, such as SafePassword and SafeOTPKey, are stored exactly as read,
        /// with no conversion here. Content of an unmatched tag is consumed and dropped.
        /// </summary>
        private static void ReadTeamViewerConsoleEntriesSettingsTagString(TeamViewerConsoleConnection con, XmlReader xmlReader)
        {
            var tagName = xmlReader.Name;
            var inner = xmlReader.ReadElementContentAsString();

            if (tagName == CommonStrings.SafeTeamViewerPassword)
            {
                con.SafeTeamViewerPassword = inner;
                return;
            }

            if (tagName == CommonStrings.TeamViewerId)
            {
                con.TeamViewerId = inner;
                return;
            }

            if (tagName == CommonStrings.CustomJavaScript)
            {
                con.CustomJavaScript = inner;
                return;
            }

            if (tagName == CommonStrings.DefaultDownloadPath)
            {
                con.DefaultDownloadPath = inner;
                return;
            }

            if (tagName == CommonStrings.Domain)
            {
                con.Domain = inner;
                return;
            }

            if (tagName == CommonStrings.DomainControlId)
            {
                con.DomainControlId = inner;
                return;
            }

            if (tagName == CommonStrings.FormId)
            {
                con.FormId = inner;
                return;
            }

            if (tagName == CommonStrings.LanguageCode)
            {
                con.LanguageCode = inner;
                return;
            }

            if (tagName == CommonStrings.MobileDomainControlId)
            {
                con.MobileDomainControlId = inner;
                return;
            }

            if (tagName == CommonStrings.MobileFormId)
            {
                con.MobileFormId = inner;
                return;
            }

            if (tagName == CommonStrings.MobileOTPControlId)
            {
                con.MobileOTPControlId = inner;
                return;
            }

            if (tagName == CommonStrings.MobilePasswordControlId)
            {
                con.MobilePasswordControlId = inner;
                return;
            }

            if (tagName == CommonStrings.MobileSubmitControlId)
            {
                con.MobileSubmitControlId = inner;
                return;
            }

            if (tagName == CommonStrings.MobileUserNameControlId)
            {
                con.MobileUserNameControlId = inner;
                return;
            }

            if (tagName == CommonStrings.OTPControlId)
            {
                con.OTPControlId = inner;
                return;
            }

            if (tagName == CommonStrings.OTPCredentialId)
            {
                con.OTPCredentialId = inner;
                return;
            }

            if (tagName == CommonStrings.OTPPrivateVaultSearchString)
            {
                con.OTPPrivateVaultSearchString = inner;
                return;
            }

            if (tagName == CommonStrings.ProxyCredentialConnectionGroup)
            {
                con.ProxyCredentialConnectionGroup = inner;
                return;
            }

            if (tagName == CommonStrings.ProxyCredentialConnectionID)
            {
                con.ProxyCredentialConnectionID = inner;
                return;
            }

            if (tagName == CommonStrings.ProxyCredentialDynamicDescription)
            {
                con.ProxyCredentialDynamicDescription = inner;
                return;
            }

            if (tagName == CommonStrings.ProxyCredentialDynamicValue)
            {
                con.ProxyCredentialDynamicValue = inner;
                return;
            }

            if (tagName == CommonStrings.ProxyDomain)
            {
                con.ProxyDomain = inner;
                return;
            }

            if (tagName == CommonStrings.ProxyExcludedList)
            {
                con.ProxyExcludedList = inner;
                return;
            }

            if (tagName == CommonStrings.ProxyUrl)
            {
                con.ProxyUrl = inner;
                return;
            }

            if (tagName == CommonStrings.ProxyUsername)
            {
                con.ProxyUsername = inner;
                return;
            }

            if (tagName == CommonStrings.RegularExpression)
            {
                con.RegularExpression = inner;
                return;
            }

            if (tagName == CommonStrings.SafeOTPKey)
            {
                con.SafeOTPKey = inner;
                return;
            }

            if (tagName == CommonStrings.SafePassword)
            {
                con.SafePassword = inner;
                return;
            }

            if (tagName == CommonStrings.SafeProxyPassword)
            {
                con.SafeProxyPassword = inner;
                return;
            }

            if (tagName == CommonStrings.SubmitControlId)
            {
                con.SubmitControlId = inner;
                return;
            }

            if (tagName == CommonStrings.UserName)
            {
                con.UserName = inner;
                return;
            }
        }
        /// <summary>
        /// Complex properties need their own reader because they contain nested elements rather
        /// than text. This method gets the tag name from the reader without consuming the element
        /// first.
        /// </summary>
        private static void ReadTeamViewerConsoleEntriesSettingsTagComplex(TeamViewerConsoleConnection con, XmlReader xmlReader)
        {
            // For an empty complex element the reader stays on the self-closing tag, and the
            // property keeps its current value. The outer loop's next Read then moves on to the
            // following sibling.
            if (xmlReader.IsEmptyElement)
            {
                return;
            }

            // ReadCustomAutoFillHtmlItems receives the reader on the opening tag and parses the
            // nested item list into CustomAutoFillHtmlItems.
            if (xmlReader.Name == CommonStrings.CustomAutoFillHtmlItems)
            {
                con.CustomAutoFillHtmlItems = ReadCustomAutoFillHtmlItems(xmlReader);
                return;
            }
        }

        /// <summary>
        /// Same walk as the TeamViewer console reader, but it reads a TemplateConnection and stops
        /// at a closing tag named TemplateConnection unless the caller passes another name.
        /// </summary>
        private static void ReadTemplateConnectionEntriesSettings(XmlReader xmlReader, TemplateConnection con, string tagEndName = "TemplateConnection")
        {
            if (xmlReader.IsEmptyElement)
            {
                return;
            }

            bool done = false;

            while (!done && xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // A different table field is used here, and only Bool and String kinds are
                        // handled. Any other kind, including Int or Complex, goes to the
                        // unknown-tag path and is skipped with its subtree.
                        switch (GetProperty(cb1d3246f79011812d72c6328de6da783, xmlReader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ReadTemplateConnectionEntriesSettingsTagBool(con, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ReadTemplateConnectionEntriesSettingsTagString(con, xmlReader);
                                break;
                            default:
                                UnknownTagProperty(xmlReader.Name);
                                xmlReader.Skip();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == tagEndName)
                        {
                            done = true;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Sets one of five template flags by tag name, with the text converted through ParseBool.
        /// An unmatched name has its content consumed and dropped.
        /// </summary>
        private static void ReadTemplateConnectionEntriesSettingsTagBool(TemplateConnection con, XmlReader xmlReader)
        {
            var tagName = xmlReader.Name;
            var inner = xmlReader.ReadElementContentAsString();

            if (tagName == CommonStrings.KeepTemplateNameOnUse)
            {
                con.KeepTemplateNameOnUse = ParseBool(inner);
                return;
            }

            if (tagName == CommonStrings.UseInAdd)
            {
                con.UseInAdd = ParseBool(inner);
                return;
            }

            if (tagName == CommonStrings.UseInHostEntry)
            {
                con.UseInHostEntry = ParseBool(inner);
                return;
            }

            if (tagName == CommonStrings.UseInQuickConnect)
            {
                con.UseInQuickConnect = ParseBool(inner);
                return;
            }

            if (tagName == CommonStrings.UseInSessionTool)
            {
                con.UseInSessionTool = ParseBool(inner);
                return;
            }
        }
        /// <summary>
        /// Folder is the only string property read for templates, and text from other
        /// string-classed tags is discarded.
        /// </summary>
        private static void ReadTemplateConnectionEntriesSettingsTagString(TemplateConnection con, XmlReader xmlReader)
        {
            var tagName = xmlReader.Name;
            var inner = xmlReader.ReadElementContentAsString();

            if (tagName == CommonStrings.Folder)
            {
                con.Folder = inner;
                return;
            }
        }

        /// <summary>
        /// Builds a TerminalMacro array from the children of the list element the reader is on.
        /// Each child element becomes a new TerminalMacro whatever its name, and each one's
        /// settings are read up to a closing tag named CommonStrings.TerminalMacroEntry.
        /// </summary>
        private static TerminalMacro[] ReadTerminalMacro(XmlReader xmlReader)
        {
            // A self-closing list tag gives an empty array and not null, so callers can iterate
            // the result without a null check. The reader is not advanced here.
            if (xmlReader.IsEmptyElement)
            {
                return new TerminalMacro[0];
            }

            List<TerminalMacro> items = new List<TerminalMacro>();

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    // Each macro is added after ReadTerminalMacroEntriesSettings returns, so items
                    // keeps document order. For example, three entry children give an array of
                    // length three.
                    case XmlNodeType.Element:
                        TerminalMacro terminalMacro = new TerminalMacro();

                        ReadTerminalMacroEntriesSettings(xmlReader, terminalMacro, CommonStrings.TerminalMacroEntry);

                        items.Add(terminalMacro);
                        break;
                    // The first closing tag this loop reaches ends the list, and it returns at
                    // once with the items gathered so far.
                    case XmlNodeType.EndElement:
                        return items.ToArray();
                }
            }

            // Reached only when the input ends before any closing tag, and it returns the partial
            // list.
            return items.ToArray();
        }
        /// <summary>
        /// Works like ReadTerminalMacro, but builds PortForward items whose settings are read up to
        /// a closing tag named CommonStrings.PortForward. A self-closing list tag gives an empty
        /// array.
        /// </summary>
        private static PortForward[] ReadPortForward(XmlReader xmlReader)
        {
            if (xmlReader.IsEmptyElement)
            {
                return new PortForward[0];
            }

            List<PortForward> items = new List<PortForward>();

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        PortForward portForward = new PortForward();

                        ReadPortForwardEntriesSettings(xmlReader, portForward, CommonStrings.PortForward);

                        items.Add(portForward);
                        break;
                    // The first closing tag seen at this level is taken as the end of the list,
                    // and it returns the collected forwards.
                    case XmlNodeType.EndElement:
                        return items.ToArray();
                }
            }

            // This path runs only if the input runs out first, and it returns the forwards read so
            // far.
            return items.ToArray();
        }
    }
}
