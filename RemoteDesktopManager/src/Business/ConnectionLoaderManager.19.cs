/*
 * Fills the fields of ScpConnection, ScriptConnection and ScreenConnectConnection objects from the
 * child elements of an XML element, one connection type per group of methods. Each Read...Base
 * method walks the children with an XmlReader, looks up each element name in a per-type table to
 * get a ConnectionLoaderPropertyType, and passes the reader to the handler for that kind (bool,
 * enum, int, string or byte array). That handler matches the element name to a property, converts
 * the text and assigns it. Every handler consumes its whole element, so the loop must not call
 * Read again after it returns. Unmapped names are logged and skipped.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using Daldevel.CPCHostLib;
    using Daldevel.CPCLib;
    using Daldevel.CPCPluginForVSSLib;
    using Daldevel.RDM.CoreClient;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Handles every element that the ScpConnection table marks as Bool, converting the text
        /// with ConvertStringToBool; the reader ends on the node after the element whether or not a
        /// branch matches.
        /// </summary>
        private static void ReadScpConnectionUnknowProperty(ScpConnection connection, XmlReader reader)
        {
            // The name has to be captured first, because ReadElementContentAsString moves the
            // reader past the end tag and Name would then describe the following node.
            var propertyName = reader.Name;

            // Consumes the start tag, text and end tag in one call, so the element must hold text
            // only; a child element inside it makes XmlReader throw.
            var stringProperty = reader.ReadElementContentAsString();

            // Each branch returns as soon as it assigns. A name in the Bool table that matches
            // none of these branches is read and dropped without a warning.
            if (propertyName == nameof(ScpConnection.AllowCopy))
            {
                connection.AllowCopy = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.AlwaysAskForPassword))
            {
                connection.AlwaysAskForPassword = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.Anonymous))
            {
                connection.Anonymous = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.ClearCommandChannel))
            {
                connection.ClearCommandChannel = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.LogToFile))
            {
                connection.LogToFile = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.PassiveMode))
            {
                connection.PassiveMode = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.PrivateKeyPromptForPassPhrase))
            {
                connection.PrivateKeyPromptForPassPhrase = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.ProxyBypassOnLocal))
            {
                connection.ProxyBypassOnLocal = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.SecureTransfers))
            {
                connection.SecureTransfers = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.ShowFilesInTreeView))
            {
                connection.ShowFilesInTreeView = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.ShowHiddenFiles))
            {
                connection.ShowHiddenFiles = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.ShowLocalFiles))
            {
                connection.ShowLocalFiles = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.ShowLogs))
            {
                connection.ShowLogs = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.UseProxy))
            {
                connection.UseProxy = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.UseSshAuthenticationAgent))
            {
                connection.UseSshAuthenticationAgent = ConvertStringToBool(stringProperty);
                return;
            }
        }

        /// <summary>
        /// Handles elements the ScpConnection table marks as Enum. Each branch parses the text into
        /// the property's own enum type with ParseEnum.
        /// </summary>
        private static void ReadScpConnectionEnum(ScpConnection connection, XmlReader reader)
        {
            var propertyName = reader.Name;

            // Read before the comparisons so the element is consumed even when no branch below
            // matches, which keeps the caller's loop positioned correctly.
            var stringProperty = reader.ReadElementContentAsString();

            if (propertyName == nameof(ScpConnection.PrivateKeyType))
            {
                connection.PrivateKeyType = ParseEnum<PrivateKeyType>(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.ProxyAuthentication))
            {
                connection.ProxyAuthentication = ParseEnum<ProxyAuthenticationType>(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.ProxyType))
            {
                connection.ProxyType = ParseEnum<ProxyTunnelType>(stringProperty);
                return;
            }
        }

        /// <summary>
        /// Handles the Int elements: Port, ProxyPort and VerboseLevel, each converted with
        /// ConvertStringToInt.
        /// </summary>
        private static void ReadScpConnectionInt(ScpConnection connection, XmlReader reader)
        {
            var propertyName = reader.Name;

            var stringProperty = reader.ReadElementContentAsString();
            // The element is already consumed at this point, so an unmatched name simply ends the
            // method with the reader on the next node.
            if (propertyName == nameof(ScpConnection.Port))
            {
                connection.Port = ConvertStringToInt(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.ProxyPort))
            {
                connection.ProxyPort = ConvertStringToInt(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScpConnection.VerboseLevel))
            {
                connection.VerboseLevel = ConvertStringToInt(stringProperty);
                return;
            }
        }

        /// <summary>
        /// Handles the String elements. Text is assigned exactly as read, with no trimming or
        /// conversion, so an empty element such as &lt;Host&gt;&lt;/Host&gt; stores an empty
        /// string.
        /// </summary>
        private static void ReadScpConnectionString(ScpConnection connection, XmlReader reader)
        {
            var propertyName = reader.Name;

            var stringProperty = reader.ReadElementContentAsString();


            if (propertyName == nameof(ScpConnection.CertificatePath))
            {
                connection.CertificatePath = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.ProxyUrl))
            {
                connection.ProxyUrl = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.Directory))
            {
                connection.Directory = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.HomeDirectory))
            {
                connection.HomeDirectory = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.Host))
            {
                connection.Host = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.LocalPath))
            {
                connection.LocalPath = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.LogPath))
            {
                connection.LogPath = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.OtherParams))
            {
                connection.OtherParams = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.PrivateKeyFileName))
            {
                connection.PrivateKeyFileName = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.PrivateKeyOverrideUsername))
            {
                connection.PrivateKeyOverrideUsername = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.PrivateKeyUsernameOverride))
            {
                connection.PrivateKeyUsernameOverride = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.ProxyDomain))
            {
                connection.ProxyDomain = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.ProxyHost))
            {
                connection.ProxyHost = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.ProxyUserName))
            {
                connection.ProxyUserName = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.SafePassword))
            {
                // The Safe-prefixed values are stored as they appear in the XML; this method
                // neither decodes nor checks them.
                connection.SafePassword = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.SafePrivateKeyData))
            {
                connection.SafePrivateKeyData = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.SafePrivateKeyOverridePassword))
            {
                connection.SafePrivateKeyOverridePassword = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.SafePrivateKeyPassPhrase))
            {
                connection.SafePrivateKeyPassPhrase = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.SafeProxyPassword))
            {
                connection.SafeProxyPassword = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScpConnection.UserName))
            {
                connection.UserName = stringProperty;
                return;
            }
        }
        /// <summary>
        /// Reads the children of the current element into connection and stops when it reaches the
        /// end tag named elementName. The reader must be on the start tag of that element. When the
        /// method returns after finding the end tag, the reader is left on that end tag.
        /// </summary>
        private static void ReadScpConnectionBase(XmlReader reader, ScpConnection connection, string elementName = nameof(ScpConnection))
        {
            // A self-closing element has no children and no end tag, so looping would read into
            // the parent's content. The reader stays on the empty element.
            if (reader.IsEmptyElement)
            {
                return;
            }

            // finish is set only by the matching end tag. readNext is false when a handler has
            // already advanced the reader.
            var finish = false;
            var readNext = true;

            // Short-circuit order matters here. Once finish is true, Read is not called, so the
            // reader stays on the end tag. When readNext is false, the current node is used
            // without reading. Example:
            // <ScpConnection><Host>h</Host><Port>22</Port></ScpConnection>. Read lands on Host,
            // and its handler leaves the reader on Port. Port is handled without a Read and leaves
            // the reader on </ScpConnection>, which sets finish. The loop then exits.
            while (!finish && (!readNext || reader.Read()))
            {
                // Whitespace, comments and text fall through the inner switch and need a normal
                // Read on the next pass.
                readNext = true;
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The handlers leave the reader on the node after the element.
                        readNext = false;

                        // The element name is looked up in the ScpConnection type table. The
                        // result decides which handler parses the text, so a name has to be listed
                        // both here and in the matching handler's branches to be assigned.
                        var propertyType = GetValueOrDefault(c59c7a6b656043cf5d3db753f5eb26cf2, reader.Name);

                        switch (propertyType)
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ReadScpConnectionUnknowProperty(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                ReadScpConnectionEnum(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                ReadScpConnectionInt(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ReadScpConnectionString(connection, reader);
                                break;
                            // Covers unmapped names and any kind this switch has no case for, such
                            // as ByteArray. Skip moves past the whole subtree, including nested
                            // elements, and leaves the reader on the next node, just as the
                            // handlers do.
                            default:
                                LogImportPropertyWarning(reader.Name);
                                reader.Skip();
                                break;
                        }
                        break;

                    // End tags of child elements are consumed by the handlers or by Skip, so in
                    // practice the end tag seen here belongs to the container. The name check
                    // keeps any other end tag from stopping the loop.
                    case XmlNodeType.EndElement:
                        if (reader.Name == elementName)
                        {
                            finish = true;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Handles the ByteArray kind, which for ScriptConnection is only EmbeddedScriptCompressed.
        /// The element text is treated as Base64 and decoded with ConvertBase64ToBinary.
        /// </summary>
        private static void ReadScriptConnectionByteArray(ScriptConnection connection, XmlReader reader)
        {
            var propertyName = reader.Name;

            var stringProperty = reader.ReadElementContentAsString();


            // The compressed bytes are stored as decoded; nothing here decompresses them.
            if (propertyName == nameof(ScriptConnection.EmbeddedScriptCompressed))
            {
                connection.EmbeddedScriptCompressed = ConvertBase64ToBinary(stringProperty);
                return;
            }
        }

        /// <summary>
        /// Handles Bool elements for ScriptConnection: IsEmbeddedScript, Run64BitsMode and
        /// RunAsAdministrator.
        /// </summary>
        private static void ReadScriptConnectionUnknowProperty(ScriptConnection connection, XmlReader reader)
        {
            var propertyName = reader.Name;

            var stringProperty = reader.ReadElementContentAsString();

            if (propertyName == nameof(ScriptConnection.IsEmbeddedScript))
            {
                connection.IsEmbeddedScript = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScriptConnection.Run64BitsMode))
            {
                connection.Run64BitsMode = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScriptConnection.RunAsAdministrator))
            {
                connection.RunAsAdministrator = ConvertStringToBool(stringProperty);
                return;
            }
        }

        /// <summary>
        /// Handles String elements for ScriptConnection, assigning the raw text. The element is
        /// consumed before matching, so unmatched names leave the reader where the caller expects
        /// it.
        /// </summary>
        private static void ReadScriptConnectionString(ScriptConnection connection, XmlReader reader)
        {
            var propertyName = reader.Name;

            var stringProperty = reader.ReadElementContentAsString();


            if (propertyName == nameof(ScriptConnection.Arguments))
            {
                connection.Arguments = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScriptConnection.Domain))
            {
                connection.Domain = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScriptConnection.FileName))
            {
                connection.FileName = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScriptConnection.Host))
            {
                connection.Host = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScriptConnection.SafePassword))
            {
                connection.SafePassword = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScriptConnection.UserName))
            {
                connection.UserName = stringProperty;
                return;
            }
        }
        /// <summary>
        /// Walks a ScriptConnection element with the same loop and positioning rules as
        /// ReadScpConnectionBase. The switch accepts Bool, ByteArray and String, so an Enum or Int
        /// entry in this table would be logged and skipped.
        /// </summary>
        private static void ReadScriptConnectionBase(XmlReader reader, ScriptConnection connection, string elementName = nameof(ScriptConnection))
        {
            // The reader stays on a self-closing element, because there are no children and no end
            // tag to look for.
            if (reader.IsEmptyElement)
            {
                return;
            }

            var finish = false;
            var readNext = true;

            // readNext is false right after a handler or Skip, because the reader already sits on
            // the next node; reading again would skip a sibling element.
            while (!finish && (!readNext || reader.Read()))
            {
                readNext = true;
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The handlers leave the reader on the node after the element.
                        readNext = false;

                        // The property kind comes from the ScriptConnection table, keyed by
                        // element name.
                        var propertyType = GetValueOrDefault(c38d7f98d6852f3b3df13b07cf8c9cd0e, reader.Name);

                        switch (propertyType)
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ReadScriptConnectionUnknowProperty(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.ByteArray:
                                ReadScriptConnectionByteArray(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ReadScriptConnectionString(connection, reader);
                                break;
                            // Unmapped or unsupported kinds are logged by name and skipped as a
                            // whole subtree.
                            default:
                                LogImportPropertyWarning(reader.Name);
                                reader.Skip();
                                break;
                        }
                        break;

                    // Only an end tag named elementName stops the loop. A caller that passes a
                    // different container name gets the same behavior for that element.
                    case XmlNodeType.EndElement:
                        if (reader.Name == elementName)
                        {
                            finish = true;
                        }

                        break;
                }
            }
        }
        /// <summary>
        /// Handles Bool elements for ScreenConnectConnection, six properties in all, each converted
        /// with ConvertStringToBool after the element is consumed.
        /// </summary>
        private static void ReadScreenConnectConnectionUnknowProperty(ScreenConnectConnection connection, XmlReader reader)
        {
            var propertyName = reader.Name;

            var stringProperty = reader.ReadElementContentAsString();

            if (propertyName == nameof(ScreenConnectConnection.AlwaysAskForPassword))
            {
                connection.AlwaysAskForPassword = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.AlwaysAskForSession))
            {
                connection.AlwaysAskForSession = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.AutoCreateSession))
            {
                connection.AutoCreateSession = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.SessionNameAsFilter))
            {
                connection.SessionNameAsFilter = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.TrustThisDevice))
            {
                connection.TrustThisDevice = ConvertStringToBool(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.UseOneTimePassword))
            {
                connection.UseOneTimePassword = ConvertStringToBool(stringProperty);
                return;
            }
        }

        /// <summary>
        /// Handles Enum elements for ScreenConnectConnection. Each property is parsed with
        /// ParseEnum into its own enum type, including Version and UserDisplayName.
        /// </summary>
        private static void ReadScreenConnectConnectionEnum(ScreenConnectConnection connection, XmlReader reader)
        {
            var propertyName = reader.Name;

            var stringProperty = reader.ReadElementContentAsString();

            if (propertyName == nameof(ScreenConnectConnection.Action))
            {
                connection.Action = ParseEnum<ScreenConnectAction>(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.ConnectionType))
            {
                connection.ConnectionType = ParseEnum<ScreenConnectConnectionType>(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.SessionGroup))
            {
                connection.SessionGroup = ParseEnum<ScreenConnectSessionGroup>(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.SessionType))
            {
                connection.SessionType = ParseEnum<ScreenConnectSessionType>(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.UserDisplayName))
            {
                connection.UserDisplayName = ParseEnum<ScreenConnectUserDisplayName>(stringProperty);
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.Version))
            {
                connection.Version = ParseEnum<ScreenConnectVersion>(stringProperty);
                return;
            }
        }

        /// <summary>
        /// Handles String elements for ScreenConnectConnection, assigning the text unchanged.
        /// SafePassword and SecureCode are stored as read.
        /// </summary>
        private static void ReadScreenConnectConnectionString(ScreenConnectConnection connection, XmlReader reader)
        {
            var propertyName = reader.Name;

            var stringProperty = reader.ReadElementContentAsString();


            if (propertyName == nameof(ScreenConnectConnection.GroupFilter))
            {
                connection.GroupFilter = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.Host))
            {
                connection.Host = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.InvitationEmail))
            {
                connection.InvitationEmail = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.SafePassword))
            {
                connection.SafePassword = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.SecureCode))
            {
                connection.SecureCode = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.SessionMachineName))
            {
                connection.SessionMachineName = stringProperty;
                return;
            }
            else if (propertyName == nameof(ScreenConnectConnection.UserName))
            {
                connection.UserName = stringProperty;
                return;
            }
        }
        /// <summary>
        /// Walks a ScreenConnectConnection element with the same loop as the other Base methods.
        /// This switch handles Bool, Enum and String only, so ByteArray and Int entries fall to the
        /// warning path.
        /// </summary>
        private static void ReadScreenConnectConnectionBase(XmlReader reader, ScreenConnectConnection connection, string elementName = nameof(ScreenConnectConnection))
        {
            // For a self-closing element the method returns with the reader unmoved, and nothing
            // is assigned.
            if (reader.IsEmptyElement)
            {
                return;
            }

            var finish = false;
            var readNext = true;

            // Exits when the matching end tag sets finish, without another Read, or when Read
            // returns false at the end of input.
            while (!finish && (!readNext || reader.Read()))
            {
                readNext = true;
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The handlers leave the reader on the node after the element.
                        readNext = false;

                        // A name missing from the ScreenConnectConnection table yields a value
                        // that reaches the default case below.
                        var propertyType = GetValueOrDefault(c01208aec3123d7d7eaa590ced4c54ebd, reader.Name);

                        switch (propertyType)
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ReadScreenConnectConnectionUnknowProperty(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                ReadScreenConnectConnectionEnum(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ReadScreenConnectConnectionString(connection, reader);
                                break;
                            // The warning is logged before Skip, while reader.Name still holds the
                            // skipped element's name.
                            default:
                                LogImportPropertyWarning(reader.Name);
                                reader.Skip();
                                break;
                        }
                        break;

                    // When the end tag matches, finish is set, and the loop condition then stops
                    // before reading past it.
                    case XmlNodeType.EndElement:
                        if (reader.Name == elementName)
                        {
                            finish = true;
                        }

                        break;
                }
            }
        }
    }
}
