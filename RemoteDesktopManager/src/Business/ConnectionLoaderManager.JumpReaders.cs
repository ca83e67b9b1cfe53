/*
 * Reads jump-host, jump-command, jump-desktop, web auto-fill item and LogMeIn settings from an
 * XmlReader into objects the caller supplies, as part of the static ConnectionLoaderManager. The
 * three _Load methods walk the children of one element, look up each child's name through SafeGet
 * in a per-type table, and hand the element to a small reader for that property kind (bool, enum,
 * Guid, int, string, nullable date or complex). Kinds with no case are recorded through
 * UpdateMissingPath and skipped whole. Each small reader notes the element name, consumes the
 * element's text and assigns the one property whose name matches. A jump command's nested
 * ParentConnection is passed on to _LoadConnection.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        #region JumpConnection

        /// <summary>
        /// Read a boolean property of the jump connection
        /// </summary>
        /// <param name="c">The connection to fill</param>
        /// <param name="xmlReader">The xml to read</param>
        private static void _ReadJumpConnection(JumpConnection c, XmlReader xmlReader)
        {
            // The name must be captured first, because ReadElementContentAsString moves the reader
            // past the end tag, so Name afterwards would belong to the following node.
            string element = xmlReader.Name;
            // ReadElementContentAsString throws an XmlException if the element holds child
            // elements, so only text-only elements should be mapped to this reader.
            string s = xmlReader.ReadElementContentAsString();

            // Only FilterIsJumpHost is handled here; any other name mapped to Bool still has its
            // content consumed above, and the value is dropped.
            if (element.Equals("FilterIsJumpHost"))
            {
                c.FilterIsJumpHost = _ro(s);
                return;
            }
        }

        /// <summary>
        /// Read an enum property of the jump connection
        /// </summary>
        /// <param name="c">The connection to fill</param>
        /// <param name="xmlReader">The xml to read</param>
        private static void _ReadEnumJumpConnection(JumpConnection c, XmlReader xmlReader)
        {
            string element = xmlReader.Name;

            // Reading the content before matching keeps the reader moving even when the name
            // matches nothing, so the caller's loop never sees the same element twice.
            string s = xmlReader.ReadElementContentAsString();

            // JumpType is the only enum property read for a jump connection; the text is handed to
            // _ParseEnum with JumpType as the target type.
            if (element.Equals("JumpType"))
            {
                c.JumpType = _ParseEnum<JumpType>(s);
                return;
            }
        }

        /// <summary>
        /// Read a Guid property of the jump connection
        /// </summary>
        /// <param name="c">The connection to fill</param>
        /// <param name="xmlReader">The xml to read</param>
        private static void _ReadGuidJumpConnection(JumpConnection c, XmlReader xmlReader)
        {
            string element = xmlReader.Name;
            string s = xmlReader.ReadElementContentAsString();

            // Only ConnectionID is assigned; the string goes to _roguid as it stands, with no
            // empty check made here.
            if (element.Equals("ConnectionID"))
                c.ConnectionID = _roguid(s);
        }

        /// <summary>
        /// Convert an XML input to a <seealso cref="JumpConnection"/> object
        /// </summary>
        /// <param name="xmlReader">The XML Reader</param>
        /// <param name="connection">The object to fill (can be null)</param>
        /// <param name="endElementName">The element name that mark the end of the file read (can be null)</param>
        private static void _LoadJumpConnection(XmlReader xmlReader, JumpConnection connection, string endElementName = "JumpConnection")
        {
            // A self-closing element such as <JumpConnection /> produces no EndElement node, so
            // entering the loop would read on into the parent's content; returning leaves the
            // reader on the empty element.
            if (xmlReader.IsEmptyElement)
                return;

            bool stop = false;
            bool advanced = false;
            // Read() is skipped while advanced is true, because the reader already sits on an
            // unprocessed node. For
            // <JumpConnection><JumpType>…</JumpType><ConnectionID>…</ConnectionID></JumpConnection>,
            // reading JumpType leaves the reader on the ConnectionID start tag; an extra Read()
            // would step into its text, and ConnectionID would never reach its reader.
            while (!stop && (advanced || xmlReader.Read()))
            {
                advanced = false;
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The table cfbeb6aff384ea6e9b6ffcd520c9daa38 maps the child element's
                        // name to a ConnectionLoaderPropertyType, and that type alone picks the
                        // reader below.
                        var type = SafeGet(cfbeb6aff384ea6e9b6ffcd520c9daa38, xmlReader.Name);

                        switch (type)
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                _ReadJumpConnection(connection, xmlReader);
                                break;

                            case ConnectionLoaderPropertyType.Enum:
                                _ReadEnumJumpConnection(connection, xmlReader);
                                break;

                            case ConnectionLoaderPropertyType.Guid:
                                _ReadGuidJumpConnection(connection, xmlReader);
                                break;

                            default:
                                // Before Skip, the reader is still on the unknown element, so the
                                // name is logged from there; Skip then moves past the element and
                                // all its children.
                                UpdateMissingPath(xmlReader.Name);
                                xmlReader.Skip();
                                break;
                        }

                        // Each branch leaves the reader on the node after the element.
                        advanced = true;
                        break;

                    case XmlNodeType.EndElement:
                        // End tags with any other name, such as those of nested elements, are
                        // passed over; only the tag named endElementName ends the read, leaving
                        // the reader on that end tag.
                        if (xmlReader.Name == endElementName)
                        {
                            stop = true;
                        }

                        break;
                }
            }
        }

        #endregion JumpConnection

        #region JumpCommand

        /// <summary>
        /// Convert an XML input to a <seealso cref="Connection"/> object
        /// </summary>
        /// <param name="xmlReader">The XML Reader</param>
        /// <param name="connection">The connection to fill (can be null)</param>
        /// <returns>The filled connection, or null when the element is empty</returns>
        private static Connection _ReadComplexConnection(XmlReader xmlReader, Connection connection)
        {
            // An empty <ParentConnection /> yields null rather than a blank Connection, so
            // whatever the caller assigns the result to is cleared.
            if (xmlReader.IsEmptyElement)
                return null;

            // An existing instance is reused, so values already set on it stay unless the XML
            // overwrites them; a new Connection is made only when none was passed.
            if (connection == null)
                connection = new Connection();

            // The closing tag name ParentConnection is passed on, because this element's children
            // are Connection properties under a different wrapper name.
            _LoadConnection(xmlReader, connection, "ParentConnection");
            return connection;
        }

        /// <summary>
        /// Read a Guid property of the jump command
        /// </summary>
        /// <param name="c">The connection to fill</param>
        /// <param name="xmlReader">The xml to read</param>
        private static void _ReadGuidJumpCommand(JumpCommand c, XmlReader xmlReader)
        {
            string element = xmlReader.Name;
            // The name is taken before this read for the same reason as in the other readers: the
            // read moves the reader past the element.
            string s = xmlReader.ReadElementContentAsString();

            // ID is the only Guid property read for a jump command.
            if (element.Equals("ID"))
                c.ID = _roguid(s);
        }

        /// <summary>
        /// Read a string property of the jump command
        /// </summary>
        /// <param name="c">The connection to fill</param>
        /// <param name="xmlReader">The xml to read</param>
        private static void _ReadStringJumpCommand(JumpCommand c, XmlReader xmlReader)
        {
            string element = xmlReader.Name;
            string s = xmlReader.ReadElementContentAsString();

            // DataSourceID is stored as the raw string, and an empty element gives an empty
            // string, not null.
            if (element.Equals("DataSourceID"))
                c.DataSourceID = s;
        }

        /// <summary>
        /// Read a nullable date property of the jump command
        /// </summary>
        /// <param name="c">The connection to fill</param>
        /// <param name="xmlReader">The xml to read</param>
        private static void _ReadDatetimeJumpCommand(JumpCommand c, XmlReader xmlReader)
        {
            string element = xmlReader.Name;
            string s = xmlReader.ReadElementContentAsString();

            if (element.Equals("LocalDateTimeUtc"))
            {
                // Both <LocalDateTimeUtc></LocalDateTimeUtc> and <LocalDateTimeUtc /> return ""
                // from ReadElementContentAsString, so either form sets the property to null and
                // never reaches _rodate.
                if (string.IsNullOrEmpty(s))
                {
                    c.LocalDateTimeUtc = null;

                }
                else
                {
                    c.LocalDateTimeUtc = _rodate(s);
                }
            }
            else if (element.Equals("ServerDateTimeUtc"))
            {
                // The server time follows the same rule, so the two dates can be null or set
                // independently of each other.
                if (string.IsNullOrEmpty(s))
                {
                    c.ServerDateTimeUtc = null;
                }
                else
                {
                    c.ServerDateTimeUtc = _rodate(s);
                }
            }
        }

        /// <summary>
        /// Read a complex property of the jump command
        /// </summary>
        /// <param name="c">The connection to fill</param>
        /// <param name="xmlReader">The xml to read</param>
        private static void _ReadComplexJumpCommand(JumpCommand c, XmlReader xmlReader)
        {
            // An empty complex element has no children to load, so the existing ParentConnection
            // is left unchanged rather than set to null.
            if (xmlReader.IsEmptyElement)
                return;

            // The current ParentConnection is passed in so that _ReadComplexConnection fills it in
            // place; a new Connection is created only when none exists.
            if (xmlReader.Name == "ParentConnection")
                c.ParentConnection = _ReadComplexConnection(xmlReader, c.ParentConnection);
        }

        /// <summary>
        /// Convert an XML input to a <seealso cref="JumpCommand"/> object
        /// </summary>
        /// <param name="xmlReader">The XML Reader</param>
        /// <param name="command">The object to fill (can be null)</param>
        /// <param name="endElementName">The element name that mark the end of the file read (can be null)</param>
        private static void _LoadJumpCommand(XmlReader xmlReader, JumpCommand command, string endElementName = "JumpCommand")
        {
            // This is the same empty-element guard as in the other loaders; without it, the loop
            // would read past a self-closing <JumpCommand />.
            if (xmlReader.IsEmptyElement)
                return;

            bool stop = false;
            while (!stop && xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The table ca016df94e978b89f0b55d51d4e065762 supplies the property kind
                        // for each jump command child name.
                        var type = SafeGet(ca016df94e978b89f0b55d51d4e065762, xmlReader.Name);

                        switch (type)
                        {
                            case ConnectionLoaderPropertyType.Guid:
                                _ReadGuidJumpCommand(command, xmlReader);
                                break;

                            case ConnectionLoaderPropertyType.NullableDateTime:
                                _ReadDatetimeJumpCommand(command, xmlReader);
                                break;

                            case ConnectionLoaderPropertyType.Complex:
                                _ReadComplexJumpCommand(command, xmlReader);
                                break;

                            case ConnectionLoaderPropertyType.String:
                                _ReadStringJumpCommand(command, xmlReader);
                                break;

                            default:
                                UpdateMissingPath(xmlReader.Name);
                                xmlReader.Skip();
                                break;
                        }

                        break;

                    case XmlNodeType.EndElement:
                        // Only the end tag named endElementName stops the loop; the closing tags
                        // of nested elements, such as ParentConnection, pass through this case
                        // without stopping it.
                        if (xmlReader.Name == endElementName)
                        {
                            stop = true;
                        }

                        break;
                }
            }
        }

        #endregion JumpCommand

        #region JumpDesktopConnection

        /// <summary>
        /// Read a boolean property of the jump desktop connection
        /// </summary>
        /// <param name="c">The connection to fill</param>
        /// <param name="xmlReader">The xml to read</param>
        private static void _ReadBoolJumpDesktopConnection(JumpDesktopConnection c, XmlReader xmlReader)
        {
            string element = xmlReader.Name;
            string s = xmlReader.ReadElementContentAsString();

            // Console is the only bool property read here; other Bool-mapped names are consumed
            // and ignored.
            if (element.Equals("Console"))
            {
                c.Console = _ro(s);
            }
        }

        /// <summary>
        /// Read an enum property of the jump desktop connection
        /// </summary>
        /// <param name="c">The connection to fill</param>
        /// <param name="xmlReader">The xml to read</param>
        private static void _ReadEnumJumpDesktopConnection(JumpDesktopConnection c, XmlReader xmlReader)
        {
            string element = xmlReader.Name;
            string s = xmlReader.ReadElementContentAsString();

            // Protocol and Depth are parsed into different enum types, so each branch must call
            // _ParseEnum with its own target type.
            if (element.Equals("Protocol"))
                c.Protocol = _ParseEnum<JumpDesktopProtocol>(s);
            else if (element.Equals("Depth"))
                c.Depth = _ParseEnum<JumpDesktopDepth>(s);
        }

        /// <summary>
        /// Read an integer property of the jump desktop connection
        /// </summary>
        /// <param name="c">The connection to fill</param>
        /// <param name="xmlReader">The xml to read</param>
        private static void _ReadIntJumpDesktopConnection(JumpDesktopConnection c, XmlReader xmlReader)
        {
            string element = xmlReader.Name;
            string s = xmlReader.ReadElementContentAsString();

            // Port, Width and Height are each converted through _ri; a name matching none of them
            // has its content read and discarded.
            if (element.Equals("Port"))
            {
                c.Port = _ri(s);
            }
            else if (element.Equals("Width"))
            {
                c.Width = _ri(s);
            }
            else if (element.Equals("Height"))
            {
                c.Height = _ri(s);
            }
        }

        /// <summary>
        /// Read a string property of the jump desktop connection
        /// </summary>
        /// <param name="c">The connection to fill</param>
        /// <param name="xmlReader">The xml to read</param>
        private static void _ReadStringJumpDesktopConnection(JumpDesktopConnection c, XmlReader xmlReader)
        {
            string element = xmlReader.Name;
            string s = xmlReader.ReadElementContentAsString();

            // The values are stored exactly as read, with no trimming or conversion, and an empty
            // element gives an empty string.
            if (element.Equals("Host"))
            {
                c.Host = s;
            }
            else if (element.Equals("SafePassword"))
            {
                // SafePassword is copied as the raw element text; no transformation happens in
                // this method.
                c.SafePassword = s;
            }
            else if (element.Equals("Username"))
            {
                c.Username = s;
            }
            else if (element.Equals("Domain"))
            {
                c.Domain = s;
            }
        }

        /// <summary>
        /// Convert an XML input to a <seealso cref="JumpDesktopConnection"/> object
        /// </summary>
        /// <param name="xmlReader">The XML Reader</param>
        /// <param name="connection">The object to fill (can be null)</param>
        /// <param name="endElementName">The element name that mark the end of the file read (can be null)</param>
        private static void _LoadJumpDesktopConnection(XmlReader xmlReader, JumpDesktopConnection connection, string endElementName = "JumpDesktopConnection")
        {
            if (xmlReader.IsEmptyElement)
                return;

            bool stop = false;
            bool advanced = false;
            // As in _LoadJumpConnection, advanced stops an extra Read() from stepping past the
            // node that the previous reader or Skip already moved to.
            while (!stop && (advanced || xmlReader.Read()))
            {
                advanced = false;
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The table ce34a31b1782f378e7dc986f1aa5dc130 maps desktop-connection
                        // child names to the reader that handles them.
                        var type = SafeGet(ce34a31b1782f378e7dc986f1aa5dc130, xmlReader.Name);

                        switch (type)
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                _ReadBoolJumpDesktopConnection(connection, xmlReader);
                                break;

                            case ConnectionLoaderPropertyType.Enum:
                                _ReadEnumJumpDesktopConnection(connection, xmlReader);
                                break;

                            case ConnectionLoaderPropertyType.Int:
                                _ReadIntJumpDesktopConnection(connection, xmlReader);
                                break;

                            case ConnectionLoaderPropertyType.String:
                                _ReadStringJumpDesktopConnection(connection, xmlReader);
                                break;

                            default:
                                UpdateMissingPath(xmlReader.Name);
                                xmlReader.Skip();
                                break;
                        }

                        // Each branch leaves the reader on the node after the element.
                        advanced = true;
                        break;

                    case XmlNodeType.EndElement:
                        // Reaching the end tag named endElementName ends the loop with the reader
                        // positioned on that tag.
                        if (xmlReader.Name == endElementName)
                        {
                            stop = true;
                        }

                        break;
                }
            }
        }

        #endregion JumpDesktopConnection

        /// <summary>
        /// Builds an array of auto-fill items, one per child element. Every child element is
        /// treated as an item whatever its name, and ReadWebCustomAutoFillHtmlItem fills it with
        /// WebCustomAutoFillHtmlItem as the closing tag to stop at.
        /// </summary>
        private static WebCustomAutoFillHtmlItem[] _LoadAutoFillHtmlItems(XmlReader xmlReader)
        {
            // An empty element gives a zero-length array rather than null, so callers can iterate
            // the result without a null check.
            if (xmlReader.IsEmptyElement)
                return new WebCustomAutoFillHtmlItem[0];

            var itemsList = new List<WebCustomAutoFillHtmlItem>();

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // A fresh item is created for each element, so values never carry over
                        // from one entry to the next.
                        var item = new WebCustomAutoFillHtmlItem();
                        ReadWebCustomAutoFillHtmlItem(xmlReader, item, "WebCustomAutoFillHtmlItem");
                        itemsList.Add(item);
                        break;

                    case XmlNodeType.EndElement:
                        // The method returns on the first end tag it meets after the reads above.
                        // For
                        // <Items><WebCustomAutoFillHtmlItem>…</WebCustomAutoFillHtmlItem></Items>,
                        // that is the end tag met once the item has been read.
                        return itemsList.ToArray();
                }
            }

            // If the input ends before any end tag, the items collected so far are still returned.
            return itemsList.ToArray();
        }

        /// <summary>
        /// Sets one boolean LogMeIn option from the current element, matching the element name
        /// against the property names through nameof. Renaming a property therefore changes the XML
        /// element name it accepts.
        /// </summary>
        private static void _ReadLogMeInConnection(LogMeInConnection loginConnection, XmlReader xmlReader)
        {
            string element = xmlReader.Name;
            // The content is consumed before matching, so an element whose name matches no
            // property is still read past and its value dropped.
            string s = xmlReader.ReadElementContentAsString();

            // Each branch compares with the exact, case-sensitive name, and the first match wins;
            // every value goes through _ro.
            if (element.Equals(nameof(LogMeInConnection.SandboxProcess)))
            {
                loginConnection.SandboxProcess = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.AlwaysLaunchOnProtocolRequest)))
            {
                loginConnection.AlwaysLaunchOnProtocolRequest = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.AutoFillLogin)))
            {
                loginConnection.AutoFillLogin = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.AutomaticRefresh)))
            {
                loginConnection.AutomaticRefresh = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.AutoSubmit)))
            {
                loginConnection.AutoSubmit = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.ClearCache)))
            {
                loginConnection.ClearCache = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.DisableAutoFillOnNewTab)))
            {
                loginConnection.DisableAutoFillOnNewTab = _ro(s);
            }

            else if (element.Equals(nameof(LogMeInConnection.DisableAutomation)))
            {
                loginConnection.DisableAutomation = _ro(s);
            }

            else if (element.Equals(nameof(LogMeInConnection.DisableAutoSubmit)))
            {
                loginConnection.DisableAutoSubmit = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.DisableLoadingMessages)))
            {
                loginConnection.DisableLoadingMessages = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.DisableSameOriginPolicy)))
            {
                loginConnection.DisableSameOriginPolicy = _ro(s);
            }

            else if (element.Equals(nameof(LogMeInConnection.EnableAutoFillDelay)))
            {
                loginConnection.EnableAutoFillDelay = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.EnableKeyboardShortcuts)))
            {
                loginConnection.EnableKeyboardShortcuts = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.EnableWebBrowserExtension)))
            {
                loginConnection.EnableWebBrowserExtension = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.Force32Bit)))
            {
                loginConnection.Force32Bit = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.ForceHttps)))
            {
                loginConnection.ForceHttps = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.IgnoreCertificateAuthentication)))
            {
                loginConnection.IgnoreCertificateAuthentication = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.IgnoreCertificateErrors)))
            {
                loginConnection.IgnoreCertificateErrors = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.NoMerge)))
            {
                loginConnection.NoMerge = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.OnlySendPasswordInPasswordField)))
            {
                loginConnection.OnlySendPasswordInPasswordField = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.OpenInNewWindow)))
            {
                loginConnection.OpenInNewWindow = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.OverrideDefaultDownloadPath)))
            {
                loginConnection.OverrideDefaultDownloadPath = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.PrivateSession)))
            {
                loginConnection.PrivateSession = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.PromptForCredentials)))
            {
                loginConnection.PromptForCredentials = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.ProxyPromptForCredentials)))
            {
                loginConnection.ProxyPromptForCredentials = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.ScriptErrorsSuppressed)))
            {
                loginConnection.ScriptErrorsSuppressed = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.ShowFavicon)))
            {
                loginConnection.ShowFavicon = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.ShowToolbar)))
            {
                loginConnection.ShowToolbar = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.ShowUrl)))
            {
                loginConnection.ShowUrl = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.UrlEncodeBasicAuthentication)))
            {
                loginConnection.UrlEncodeBasicAuthentication = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.UseBasicAuthentication)))
            {
                loginConnection.UseBasicAuthentication = _ro(s);
            }
            else if (element.Equals(nameof(LogMeInConnection.UseRegularExpression)))
            {
                loginConnection.UseRegularExpression = _ro(s);
            }
        }
    }
}
