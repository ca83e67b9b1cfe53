/*
 * Fills connection objects from XML, one kind of connection at a time. For Google Drive,
 * GoToAssist, group and host connections, a Get method walks the children of the connection's
 * element. For each child it asks GetElementType, with that kind's property table, for the value
 * category of the name, and hands the reader to the treatment method for that category. Each
 * treatment method takes the element name, reads and converts the content with the shared To*
 * helpers, and sets the property with that name. The XmlReader is the only state passed between
 * them: a treatment method must leave it on the node after the element it read, because the Get
 * loop then skips its own Read. The HpRGS treatment methods follow the same per-category pattern.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Sets one text property of a Google Drive connection from the current element. Names are
        /// compared with ==, so the match is ordinal and case-sensitive: "userName" would not match
        /// "UserName". A name not in the chain is still read, which moves the reader past the
        /// element, but the value is dropped and, unlike the switch-based methods below, nothing is
        /// logged.
        /// </summary>
        private static void GoogleDriveConnectionStringTreatment(Daldevel.RemoteDesktopManager.Business.GoogleDriveConnection conn, System.Xml.XmlReader reader)
        {
            // The name has to be taken before the content is read, because
            // ReadElementContentAsString moves the reader past the end tag, and reader.Name would
            // then give the name of the following node.
            string elementName = reader.Name;
            // An empty element such as <LogPath/> or <LogPath></LogPath> yields an empty string,
            // and the branches below assign that empty string rather than leaving the property
            // unchanged.
            string elementValue = reader.ReadElementContentAsString();

            if (elementName == "CertificatePath")
            {
                conn.CertificatePath = elementValue;
            }
            else if (elementName == "Directory")
            {
                conn.Directory = elementValue;
            }
            else if (elementName == "HomeDirectory")
            {
                conn.HomeDirectory = elementValue;
            }
            else if (elementName == "LocalPath")
            {
                conn.LocalPath = elementValue;
            }
            else if (elementName == "LogPath")
            {
                conn.LogPath = elementValue;
            }
            else if (elementName == "ProxyCredentialConnectionID")
            {
                conn.ProxyCredentialConnectionID = elementValue;
            }
            else if (elementName == "ProxyDomain")
            {
                conn.ProxyDomain = elementValue;
            }
            else if (elementName == "ProxyHost")
            {
                conn.ProxyHost = elementValue;
            }
            else if (elementName == "ProxyUserName")
            {
                conn.ProxyUserName = elementValue;
            }
            else if (elementName == "SafePassword")
            {
                // The Safe* values and refresh tokens are stored exactly as the text appears in
                // the XML; nothing in this method decodes or checks them.
                conn.SafePassword = elementValue;
            }
            else if (elementName == "SafeProxyPassword")
            {
                conn.SafeProxyPassword = elementValue;
            }
            else if (elementName == "SafeRefreshToken")
            {
                conn.SafeRefreshToken = elementValue;
            }
            else if (elementName == "SafeRefreshTokenAndroid")
            {
                conn.SafeRefreshTokenAndroid = elementValue;
            }
            else if (elementName == "UserName")
            {
                conn.UserName = elementValue;
            }
        }

        /// <summary>
        /// Sets one boolean property of a Google Drive connection. The property table sent the
        /// element here, but this switch is its own list: a name the table calls Bool that has no
        /// case here is logged by the default branch and its value is dropped.
        /// </summary>
        private static void GoogleDriveConnectionBoolTreatment(Daldevel.RemoteDesktopManager.Business.GoogleDriveConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            // ToBool runs before the name is checked, so the text is converted even when the name
            // ends in the default branch and the result is discarded.
            bool elementValue = ToBool(reader.ReadElementContentAsString());
            switch (elementName)
            {
                case "AllowCopy": conn.AllowCopy = elementValue; break;
                case "Anonymous": conn.Anonymous = elementValue; break;
                case "AutoSubmit": conn.AutoSubmit = elementValue; break;
                case "ClearCommandChannel": conn.ClearCommandChannel = elementValue; break;
                case "CommandReplyLogEnabled": conn.CommandReplyLogEnabled = elementValue; break;
                case "FirstSave": conn.FirstSave = elementValue; break;
                case "LogToFile": conn.LogToFile = elementValue; break;
                case "ProxyBypassOnLocal": conn.ProxyBypassOnLocal = elementValue; break;
                case "ProxyUseCredentialRepository": conn.ProxyUseCredentialRepository = elementValue; break;
                case "SecureTransfers": conn.SecureTransfers = elementValue; break;
                case "SharedWithMe": conn.SharedWithMe = elementValue; break;
                case "ShowFilesInTreeView": conn.ShowFilesInTreeView = elementValue; break;
                case "ShowLocalFiles": conn.ShowLocalFiles = elementValue; break;
                case "UseCredentialRepository": conn.UseCredentialRepository = elementValue; break;
                case "UseMyAccountSettings": conn.UseMyAccountSettings = elementValue; break;
                case "UseProxy": conn.UseProxy = elementValue; break;
                // No Skip is needed here, because the content has already been read and the reader
                // is past this element.
                default: LogMissingTag(elementName); break;
            }
        }

        /// <summary>
        /// Sets one enum property of a Google Drive connection. The content is read as a string
        /// first, and each case picks the enum type that ToEnum converts it to, so adding an enum
        /// property means adding a case with its own type argument.
        /// </summary>
        private static void GoogleDriveConnectionEnumTreatment(Daldevel.RemoteDesktopManager.Business.GoogleDriveConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();
            switch (elementName)
            {
                case "ProxyAuthentication": conn.ProxyAuthentication = ToEnum<ProxyAuthenticationType>(elementValue); break;
                case "ProxyType": conn.ProxyType = ToEnum<ProxyTunnelType>(elementValue); break;
                default: LogMissingTag(elementName); break;
            }
        }

        /// <summary>
        /// Sets one integer property of a Google Drive connection. As with the bool method, ToInt
        /// runs before the switch, so the text of an unlisted name is converted and then discarded
        /// after logging.
        /// </summary>
        private static void GoogleDriveConnectionIntTreatment(Daldevel.RemoteDesktopManager.Business.GoogleDriveConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            int elementValue = ToInt(reader.ReadElementContentAsString());
            switch (elementName)
            {
                case "ProxyPort": conn.ProxyPort = elementValue; break;
                case "VerboseLevel": conn.VerboseLevel = elementValue; break;
                default: LogMissingTag(elementName); break;
            }
        }

        /// <summary>
        /// Reads every child of a Google Drive connection element into the given object and expects
        /// the reader on that element's start tag. Trace for
        /// &lt;GoogleDriveConnection&gt;&lt;ProxyPort&gt;80&lt;/ProxyPort&gt;&lt;/GoogleDriveConnection&gt;:
        /// Read moves to &lt;ProxyPort&gt;, the int treatment consumes it and leaves the reader on
        /// &lt;/GoogleDriveConnection&gt;, advanced makes the loop skip Read, the end tag matches
        /// tagName and the loop stops. The reader is left on the closing tag, not past it.
        /// Properties with no child element keep whatever value the object already had.
        /// </summary>
        private static void GetGoogleDriveConnection(
            System.Xml.XmlReader reader,
            Daldevel.RemoteDesktopManager.Business.GoogleDriveConnection connection,
            string tagName = "GoogleDriveConnection")
        {
            // A self-closing <GoogleDriveConnection/> has no children and no separate end tag.
            // Without this return, the loop would read on into the nodes that follow it and look
            // for an end tag that never belongs to this element.
            if (reader.IsEmptyElement)
                return;

            bool eof = false;

            // True when the previous iteration already left the reader on an unprocessed node. It
            // is reset at the start of each pass, so a node that is neither handled nor consumed
            // causes a normal Read next time.
            bool advanced = false;
            // The || short-circuits, so Read is called only when the reader has not already been
            // moved. If Read returns false at the end of input, the loop ends without eof being
            // set and the method returns quietly.
            while (!eof && (advanced || reader.Read()))
            {
                advanced = false;
                // Text, whitespace, comments and other node types between children match neither
                // case, so they are passed over and the next pass reads on.
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        // The element name is looked up in this kind's property table to pick a
                        // value category. A name that the table does not classify falls to the
                        // default branch, gets logged and is skipped, so nothing on the connection
                        // changes for it.
                        // Every branch below moves the reader past the whole element.
                        advanced = true;
                        switch (GetElementType(cd413ece672b3fc2a7feb22e62fb5f9e5, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                // Each treatment method reads the element content with
                                // ReadElementContentAsString, which leaves the reader on the node
                                // after the end tag. The loop condition then skips its Read, so
                                // that node is handled next.
                                GoogleDriveConnectionBoolTreatment(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                GoogleDriveConnectionEnumTreatment(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                GoogleDriveConnectionIntTreatment(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                GoogleDriveConnectionStringTreatment(connection, reader);
                                break;
                            default:
                                LogMissingTag(reader.Name);
                                // Skip moves past the whole unknown element, children included,
                                // and leaves the reader on the node after it. Without it, the
                                // loop would not move past the element's content.
                                reader.Skip();
                                break;
                        }
                        break;
                    // Only an end tag named tagName ends the loop. An end tag with any other name
                    // is passed over like any other node, and the loop goes on reading.
                    case System.Xml.XmlNodeType.EndElement:
                        if (reader.Name == tagName)
                            eof = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the one enum property of a GoToAssist connection. Any other name is read and
        /// dropped without logging, unlike the default branches of the switch-based methods.
        /// </summary>
        private static void GoToAssistConnectionEnumTreatment(Daldevel.RemoteDesktopManager.Business.GoToAssistConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            if (elementName == "OpenSessionMode")
            {
                conn.OpenSessionMode = ToEnum<GoToAssistOpenSessionModes>(elementValue);
            }
        }

        /// <summary>
        /// Sets one text property of a GoToAssist connection with the same exact, case-sensitive
        /// name matching. An unmatched name consumes the element silently, and an empty element
        /// assigns an empty string.
        /// </summary>
        private static void GoToAssistConnectionStringTreatment(Daldevel.RemoteDesktopManager.Business.GoToAssistConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            if (elementName == "CompanyId")
            {
                conn.CompanyId = elementValue;
            }
            else if (elementName == "CompanyName")
            {
                conn.CompanyName = elementValue;
            }
            else if (elementName == "Email")
            {
                conn.Email = elementValue;
            }
            else if (elementName == "MachineName")
            {
                conn.MachineName = elementValue;
            }
            else if (elementName == "MachineUuid")
            {
                conn.MachineUuid = elementValue;
            }
            else if (elementName == "SafePassword")
            {
                conn.SafePassword = elementValue;
            }
        }

        /// <summary>
        /// Reads a GoToAssist connection element with the same loop and reader rules as
        /// GetGoogleDriveConnection. Only the Enum and String categories have a handler here, so
        /// any other category that GetElementType returns for this kind goes to the default branch
        /// and is logged and skipped.
        /// </summary>
        private static void GetGoToAssistConnection(
            System.Xml.XmlReader reader,
            Daldevel.RemoteDesktopManager.Business.GoToAssistConnection connection,
            string tagName = "GoToAssistConnection")
        {
            // A self-closing element has nothing to read, and the loop would otherwise run past
            // it.
            if (reader.IsEmptyElement)
                return;

            bool eof = false;
            bool advanced = false;

            // advanced prevents a second Read after a branch has already moved the reader, which
            // would pass over the next sibling element without handling it.
            while (!eof && (advanced || reader.Read()))
            {
                advanced = false;
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        // Every branch below moves the reader past the whole element.
                        advanced = true;
                        // The property table here differs from the Google Drive one, so the same
                        // element name can fall into a different category, or none, depending on
                        // the connection kind.
                        switch (GetElementType(c4bd7f3e118f857cc9f7050048d5cc379, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Enum:
                                GoToAssistConnectionEnumTreatment(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                GoToAssistConnectionStringTreatment(connection, reader);
                                break;
                            default:
                                LogMissingTag(reader.Name);
                                reader.Skip();
                                break;
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        // Leaves the reader on this closing tag when the loop ends.
                        if (reader.Name == tagName)
                            eof = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets one boolean property of a group connection. ToBool is called only inside a matched
        /// branch, so an unmatched name is read and dropped with no conversion and no log.
        /// </summary>
        private static void GroupConnectionBoolTreatment(Daldevel.RemoteDesktopManager.Business.GroupConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            // The tag strings must match the XML exactly, including their spelling and case, or
            // the element is read and ignored.
            if (elementName == "AllowAddEntryInGroup")
            {
                conn.AllowAddEntryInGroup = ToBool(elementValue);
            }
            else if (elementName == "IsCredendialOnly")
            {
                conn.IsCredendialOnly = ToBool(elementValue);
            }
            else if (elementName == "IsSessionToolOnly")
            {
                conn.IsSessionToolOnly = ToBool(elementValue);
            }
        }

        /// <summary>
        /// Sets one of the four enum properties of a group connection, each converted by ToEnum to
        /// its own enum type. Any other name is consumed without being logged.
        /// </summary>
        private static void GroupConnectionEnumTreatment(Daldevel.RemoteDesktopManager.Business.GroupConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            if (elementName == "DataProviderType")
            {
                conn.DataProviderType = ToEnum<ConnectionStringDataProviderType>(elementValue);
            }
            else if (elementName == "DataSourceType")
            {
                conn.DataSourceType = ToEnum<ConnectionStringDataSourceType>(elementValue);
            }
            else if (elementName == "DefaultAction")
            {
                conn.DefaultAction = ToEnum<GroupEntryAction>(elementValue);
            }
            else if (elementName == "GroupType")
            {
                conn.GroupType = ToEnum<GroupConnectionType>(elementValue);
            }
        }

        /// <summary>
        /// Sets one text property of a group connection. SafeConnectionString and SafePassword are
        /// stored as read, with no decoding here.
        /// </summary>
        private static void GroupConnectionStringTreatment(Daldevel.RemoteDesktopManager.Business.GroupConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            if (elementName == "ConnectionSubType")
            {
                conn.ConnectionSubType = elementValue;
            }
            else if (elementName == "Domain")
            {
                conn.Domain = elementValue;
            }
            else if (elementName == "Host")
            {
                conn.Host = elementValue;
            }
            else if (elementName == "IP")
            {
                conn.IP = elementValue;
            }
            else if (elementName == "SafeConnectionString")
            {
                conn.SafeConnectionString = elementValue;
            }
            else if (elementName == "SafePassword")
            {
                conn.SafePassword = elementValue;
            }
            else if (elementName == "UserName")
            {
                conn.UserName = elementValue;
            }
        }

        /// <summary>
        /// Reads a group connection element with the same loop as the other Get methods. Bool, Enum
        /// and String are the only categories handled; a name the table puts in any other category,
        /// or leaves unclassified, is logged and skipped whole.
        /// </summary>
        private static void GetGroupConnection(
            System.Xml.XmlReader reader,
            Daldevel.RemoteDesktopManager.Business.GroupConnection connection,
            string tagName = "GroupConnection")
        {
            // A self-closing <GroupConnection/> leaves the object unchanged; there is no end tag
            // for the loop to find.
            if (reader.IsEmptyElement)
                return;

            bool eof = false;
            bool advanced = false;

            while (!eof && (advanced || reader.Read()))
            {
                advanced = false;
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        // Every branch below moves the reader past the whole element.
                        advanced = true;
                        // The category comes from the group table, not from the element's content,
                        // so a group property is read only when both the table and the matching
                        // treatment method list its name.
                        switch (GetElementType(c2f971fa1d6e9f25d65f4ce7c16de6cbb, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                GroupConnectionBoolTreatment(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                GroupConnectionEnumTreatment(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                GroupConnectionStringTreatment(connection, reader);
                                break;
                            default:
                                LogMissingTag(reader.Name);
                                reader.Skip();
                                break;
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        if (reader.Name == tagName)
                            eof = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets one boolean property of a host connection. As in the group version, conversion
        /// happens only after the name matches, and unmatched names are consumed without a log.
        /// </summary>
        private static void HostConnectionBoolTreatment(Daldevel.RemoteDesktopManager.Business.HostConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            if (elementName == "PromptForHost")
            {
                conn.PromptForHost = ToBool(elementValue);
            }
            else if (elementName == "UseTemplateCredentials")
            {
                conn.UseTemplateCredentials = ToBool(elementValue);
            }
            else if (elementName == "UseTemplateHost")
            {
                conn.UseTemplateHost = ToBool(elementValue);
            }
        }

        /// <summary>
        /// Sets the one enum property of a host connection, converting the text with ToEnum. Any
        /// other name is read and dropped.
        /// </summary>
        private static void HostConnectionEnumTreatment(Daldevel.RemoteDesktopManager.Business.HostConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            if (elementName == "DoubleClickAction")
            {
                conn.DoubleClickAction = ToEnum<DoubleClickActions>(elementValue);
            }
        }

        /// <summary>
        /// Sets the one Guid property of a host connection from the element's text through ToGuid.
        /// Other names are consumed and ignored.
        /// </summary>
        private static void HostConnectionGuidTreatment(Daldevel.RemoteDesktopManager.Business.HostConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            if (elementName == "SubConnectionToLaunch")
            {
                conn.SubConnectionToLaunch = ToGuid(elementValue);
            }
        }

        /// <summary>
        /// Sets the Guid list of a host connection. ToGuidArray is given the reader itself rather
        /// than a string, so it does its own reading of the element; the name is taken first
        /// because that reading moves the reader.
        /// </summary>
        private static void HostConnectionGuidArrayTreatment(Daldevel.RemoteDesktopManager.Business.HostConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            // The array is built before the name is checked, so the element is read and converted
            // even when the name is not TemplateIDList and the result is discarded.
            System.Guid[] elementValue = ToGuidArray(reader);

            if (elementName == "TemplateIDList")
            {
                conn.TemplateIDList = elementValue;
            }
        }

        /// <summary>
        /// Sets one text property of a host connection with exact, case-sensitive name matching. An
        /// empty element assigns an empty string, and an unknown name is consumed silently.
        /// </summary>
        private static void HostConnectionStringTreatment(Daldevel.RemoteDesktopManager.Business.HostConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            if (elementName == "Domain")
            {
                conn.Domain = elementValue;
            }
            else if (elementName == "Host")
            {
                conn.Host = elementValue;
            }
            else if (elementName == "IP")
            {
                conn.IP = elementValue;
            }
            else if (elementName == "SafePassword")
            {
                conn.SafePassword = elementValue;
            }
            else if (elementName == "UserName")
            {
                conn.UserName = elementValue;
            }
        }

        /// <summary>
        /// Reads a host connection element with the same loop as the other Get methods. Of the
        /// loaders here it is the only one that handles the Guid and GuidArray categories, five
        /// categories in all.
        /// </summary>
        private static void GetHostConnection(
            System.Xml.XmlReader reader,
            Daldevel.RemoteDesktopManager.Business.HostConnection connection,
            string tagName = "HostConnection")
        {
            // A self-closing element returns at once and leaves every property unchanged.
            if (reader.IsEmptyElement)
                return;

            bool eof = false;
            bool advanced = false;

            // After a branch has consumed an element, the reader already sits on the next node, so
            // Read is skipped for that pass.
            while (!eof && (advanced || reader.Read()))
            {
                advanced = false;
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        // Every branch below moves the reader past the whole element.
                        advanced = true;
                        // The host table decides which of the five treatment methods gets the
                        // element; a name it does not classify goes to the default branch.
                        switch (GetElementType(cc919de1eb42a537f029bed1195747282, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                HostConnectionBoolTreatment(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                HostConnectionEnumTreatment(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Guid:
                                HostConnectionGuidTreatment(connection, reader);
                                break;
                            // The loop relies on ToGuidArray, like the other treatment methods, to
                            // leave the reader after the element it consumed, since advanced is
                            // set and no further Read happens before the next node is examined.
                            case ConnectionLoaderPropertyType.GuidArray:
                                HostConnectionGuidArrayTreatment(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                HostConnectionStringTreatment(connection, reader);
                                break;
                            default:
                                LogMissingTag(reader.Name);
                                reader.Skip();
                                break;
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        // The reader stops on this closing tag, so whatever reads after this
                        // method starts from the container's end node.
                        if (reader.Name == tagName)
                            eof = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets one of the thirteen boolean properties of an HpRGS connection, converting with
        /// ToBool only after the name matches. A name outside the chain is read and dropped with no
        /// log.
        /// </summary>
        private static void HpRGSConnectionBoolTreatment(Daldevel.RemoteDesktopManager.Business.HpRGSConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            if (elementName == "EnableAudio")
            {
                conn.EnableAudio = ToBool(elementValue);
            }
            else if (elementName == "EnableClipboard")
            {
                conn.EnableClipboard = ToBool(elementValue);
            }
            else if (elementName == "EnableMic")
            {
                conn.EnableMic = ToBool(elementValue);
            }
            else if (elementName == "EnableUSB")
            {
                conn.EnableUSB = ToBool(elementValue);
            }
            else if (elementName == "ForceExternalApplication")
            {
                conn.ForceExternalApplication = ToBool(elementValue);
            }
            else if (elementName == "IsBordersEnabled")
            {
                conn.IsBordersEnabled = ToBool(elementValue);
            }
            else if (elementName == "IsMenuBar")
            {
                conn.IsMenuBar = ToBool(elementValue);
            }
            else if (elementName == "MatchDisplayLayout")
            {
                conn.MatchDisplayLayout = ToBool(elementValue);
            }
            else if (elementName == "MatchDisplayResolution")
            {
                conn.MatchDisplayResolution = ToBool(elementValue);
            }
            else if (elementName == "ShowLoginDialog")
            {
                conn.ShowLoginDialog = ToBool(elementValue);
            }
            else if (elementName == "ShowSplashScreen")
            {
                conn.ShowSplashScreen = ToBool(elementValue);
            }
            else if (elementName == "Stereo")
            {
                conn.Stereo = ToBool(elementValue);
            }
            else if (elementName == "IsAutoMenubarEnabled")
            {
                conn.IsAutoMenubarEnabled = ToBool(elementValue);
            }
        }

        /// <summary>
        /// Sets the one enum property of an HpRGS connection through ToEnum; any other name is
        /// consumed and ignored.
        /// </summary>
        private static void HpRGSConnectionEnumTreatment(Daldevel.RemoteDesktopManager.Business.HpRGSConnection conn, System.Xml.XmlReader reader)
        {
            string elementName = reader.Name;
            string elementValue = reader.ReadElementContentAsString();

            if (elementName == "AudioQuality")
            {
                conn.AudioQuality = ToEnum<HpRGSAudio>(elementValue);
            }
        }
    }
}
