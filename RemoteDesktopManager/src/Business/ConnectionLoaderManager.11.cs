/*
 * Reads XML connection settings into ConnectionEvents and FileExplorerConnection objects, and
 * supplies per-tag setters for FtpConnection. Two forward-only loops walk the children of a parent
 * element. For each child they ask GetLoaderPropertyType, passing
 * c2b82f1d1394c0e168e649d45fa42e089 or c8cc0468e930d6a04b99d2c25d329ba2f, which kind of value it
 * holds, then hand it to the Bool, Enum, Int or String handler for that kind. Each handler notes
 * the tag, reads the element text and assigns it, converted when needed, to the property whose
 * name equals the tag. The only shared state is the XmlReader, so each call expects it on an
 * element start and leaves it on the next node.
 */
using System;
using System.Linq;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        #region FTP
        /// <summary>
        /// Copies the text of one child element into the ConnectionEvents string property of the
        /// same name. Matching is exact and case-sensitive, a tag not listed here is consumed and
        /// dropped without notice, and a repeated tag overwrites the earlier value.
        /// </summary>
        static void ConnectionEventsStringNodes(ConnectionEvents connectionEvents, XmlReader reader)
        {
            // The name must be captured first, because the read below moves the reader past the
            // end tag, after which Name describes the following node instead.
            var tag = reader.Name;
            // An empty element such as <AfterConnectionCommandLine/> yields an empty string, while
            // an element containing child elements makes this read throw XmlException.
            var value = reader.ReadElementContentAsString();

            if (tag == "AfterConnectionCommandLine")
                connectionEvents.AfterConnectionCommandLine = value;
            else if (tag == "AfterConnectionCopyToClipboard")
                connectionEvents.AfterConnectionCopyToClipboard = value;
            else if (tag == "AfterConnectionEmbeddedPowerShellScript")
                connectionEvents.AfterConnectionEmbeddedPowerShellScript = value;
            else if (tag == "AfterConnectionMacroScriptID")
                connectionEvents.AfterConnectionMacroScriptID = value;
            else if (tag == "AfterConnectionPromptMessage")
                connectionEvents.AfterConnectionPromptMessage = value;
            else if (tag == "AfterConnectionScriptFileName")
                connectionEvents.AfterConnectionScriptFileName = value;
            else if (tag == "AfterConnectionTypingMacro")
                connectionEvents.AfterConnectionTypingMacro = value;
            else if (tag == "AfterConnectionTypingMacroID")
                connectionEvents.AfterConnectionTypingMacroID = value;
            else if (tag == "AfterConnectionTypingMacroSafePassword")
                connectionEvents.AfterConnectionTypingMacroSafePassword = value;
            else if (tag == "AfterDisconnectionCommandLine")
                connectionEvents.AfterDisconnectionCommandLine = value;
            else if (tag == "AfterDisconnectionCopyToClipboard")
                connectionEvents.AfterDisconnectionCopyToClipboard = value;
            else if (tag == "AfterDisconnectionEmbeddedPowerShellScript")
                connectionEvents.AfterDisconnectionEmbeddedPowerShellScript = value;
            else if (tag == "AfterDisconnectionMacroScriptID")
                connectionEvents.AfterDisconnectionMacroScriptID = value;
            else if (tag == "AfterDisconnectionPromptMessage")
                connectionEvents.AfterDisconnectionPromptMessage = value;
            else if (tag == "AfterDisconnectionScriptFileName")
                connectionEvents.AfterDisconnectionScriptFileName = value;
            else if (tag == "BeforeConnectionCommandLine")
                connectionEvents.BeforeConnectionCommandLine = value;
            else if (tag == "BeforeConnectionCopyToClipboard")
                connectionEvents.BeforeConnectionCopyToClipboard = value;
            else if (tag == "BeforeConnectionEmbeddedPowerShellScript")
                connectionEvents.BeforeConnectionEmbeddedPowerShellScript = value;
            else if (tag == "BeforeConnectionMacroScriptID")
                connectionEvents.BeforeConnectionMacroScriptID = value;
            else if (tag == "BeforeConnectionPromptMessage")
                connectionEvents.BeforeConnectionPromptMessage = value;
            else if (tag == "BeforeConnectionSafePassCode")
                connectionEvents.BeforeConnectionSafePassCode = value;
            else if (tag == "BeforeConnectionScriptFileName")
                connectionEvents.BeforeConnectionScriptFileName = value;
            else if (tag == "BeforeDisconnectionCommandLine")
                connectionEvents.BeforeDisconnectionCommandLine = value;
            else if (tag == "BeforeDisconnectionCopyToClipboard")
                connectionEvents.BeforeDisconnectionCopyToClipboard = value;
            else if (tag == "BeforeDisconnectionEmbeddedPowerShellScript")
                connectionEvents.BeforeDisconnectionEmbeddedPowerShellScript = value;
            else if (tag == "BeforeDisconnectionMacroScriptID")
                connectionEvents.BeforeDisconnectionMacroScriptID = value;
            else if (tag == "BeforeDisconnectionPromptMessage")
                connectionEvents.BeforeDisconnectionPromptMessage = value;
            else if (tag == "BeforeDisconnectionScriptFileName")
                connectionEvents.BeforeDisconnectionScriptFileName = value;
        }

        /// <summary>
        /// Fills connectionEvents from the children of the element the reader is on, stopping at
        /// the end tag named endNode, ConnectionEvents by default. On return the reader sits on
        /// that end tag, not past it, so the caller's next Read moves beyond it.
        /// </summary>
        static void FileSystemFtpConnectionBase(XmlReader reader, ConnectionEvents connectionEvents, string endNode = "ConnectionEvents")
        {
            // A self-closing parent has no children and no separate end tag, so reading on would
            // run into the caller's following content; here nothing is set and the reader stays on
            // the parent.
            if (!reader.IsEmptyElement)
            {
                var searchingEndNode = false;
                // Set when a handler or Skip has already moved the reader to the next node; the
                // loop condition then only tests EOF, since calling Read would jump over that
                // node, such as a second sibling element directly after the first.
                var advanced = false;

                // Trace for
                // <ConnectionEvents><BeforeConnectionCommandLine>x</BeforeConnectionCommandLine></ConnectionEvents>:
                // Read lands on the child, the String handler stores "x" and leaves the reader on
                // </ConnectionEvents>, the EOF test passes, and the end-tag branch matches endNode
                // and stops.
                while (!searchingEndNode && (advanced ? !reader.EOF : reader.Read()))
                {
                    advanced = false;
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            advanced = true;

                            // The lookup alone decides which handler runs, so it must agree with
                            // the handlers' tag lists: a tag typed here as String but absent from
                            // ConnectionEventsStringNodes is read and silently discarded.
                            switch (GetLoaderPropertyType(c2b82f1d1394c0e168e649d45fa42e089, reader.Name))
                            {
                                case ConnectionLoaderPropertyType.Bool:
                                    ConnectionEventsBoolNodes(connectionEvents, reader);
                                    // continue returns straight to the loop condition, bypassing
                                    // the endNode check below, which is meant only for end tags.
                                    continue;
                                case ConnectionLoaderPropertyType.Enum:
                                    ConnectionEventsEnumNodes(connectionEvents, reader);
                                    continue;
                                case ConnectionLoaderPropertyType.Int:
                                    ConnectionEventsIntNodes(connectionEvents, reader);
                                    continue;
                                case ConnectionLoaderPropertyType.String:
                                    ConnectionEventsStringNodes(connectionEvents, reader);
                                    continue;
                                default:
                                    // Unmapped children are reported by name and then skipped
                                    // whole, nested elements included, leaving the reader on the
                                    // node after their end tag.
                                    ManageMissingLoaderProperty(reader.Name);
                                    reader.Skip();
                                    continue;
                            }
                        case XmlNodeType.EndElement:
                            break;
                        default:
                            // Whitespace, comments and other node kinds are ignored; advanced is
                            // false here, so the next pass calls Read.
                            continue;
                    }

                    // Because every child element is consumed whole by a handler or Skip, the
                    // first end tag reached is the parent's own; if endNode differs from the
                    // parent's name, the loop keeps reading into the parent's following siblings.
                    if (reader.Name == endNode)
                    {
                        searchingEndNode = true;
                    }
                }
            }
        }

        /// <summary>
        /// Converts the text with ParseXmlBool for one of four flags; ShowHiddenFiles here sets the
        /// FileExplorerConnection property, not the FtpConnection property of the same name.
        /// </summary>
        static void FileSystemFtpConnectionInformationBoolNodes(FileExplorerConnection connection, XmlReader reader)
        {
            var tag = reader.Name;
            var data = reader.ReadElementContentAsString();

            if (tag == "CloseSessionIfCannotNavigate")
                connection.CloseSessionIfCannotNavigate = ParseXmlBool(data);
            else if (tag == "HideNavigationPane")
                connection.HideNavigationPane = ParseXmlBool(data);
            else if (tag == "ShowHiddenFiles")
                connection.ShowHiddenFiles = ParseXmlBool(data);
            else if (tag == "UseRemote")
                connection.UseRemote = ParseXmlBool(data);
        }

        /// <summary>
        /// ViewStyle is the only enum read for FileExplorerConnection, so any other tag the lookup
        /// types as Enum is consumed here and lost.
        /// </summary>
        static void FileSystemFtpConnectionInformationEnumNodes(FileExplorerConnection connection, XmlReader reader)
        {
            var tag = reader.Name;
            var data = reader.ReadElementContentAsString();

            if (tag == "ViewStyle")
                connection.ViewStyle = ParseEnum<FileViewStyle>(data);
        }

        /// <summary>
        /// Handles the String-typed children; the five values, SafePassword included, are stored
        /// exactly as read, with no conversion or trimming.
        /// </summary>
        static void FileSystemFtpConnectionInformationGeneralNodes(FileExplorerConnection connection, XmlReader reader)
        {
            var tag = reader.Name;
            var data = reader.ReadElementContentAsString();

            if (tag == "Domain")
                connection.Domain = data;
            else if (tag == "Folder")
                connection.Folder = data;
            else if (tag == "Host")
                connection.Host = data;
            else if (tag == "SafePassword")
                connection.SafePassword = data;
            else if (tag == "UserName")
                connection.UserName = data;
        }

        /// <summary>
        /// Same loop as FileSystemFtpConnectionBase, but filling a FileExplorerConnection and
        /// stopping at the end tag named endNode, FileExplorerConnection by default. Its switch has
        /// no Int case, so a child the lookup reports as Int falls to the default branch and is
        /// reported and skipped like an unknown tag.
        /// </summary>
        static void FileSystemFtpConnectionInformation(XmlReader reader, FileExplorerConnection connection, string endNode = "FileExplorerConnection")
        {
            if (!reader.IsEmptyElement)
            {
                var searchingEndNode = false;
                var advanced = false;

                while (!searchingEndNode && (advanced ? !reader.EOF : reader.Read()))
                {
                    advanced = false;
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            advanced = true;

                            switch (GetLoaderPropertyType(c8cc0468e930d6a04b99d2c25d329ba2f, reader.Name))
                            {
                                case ConnectionLoaderPropertyType.Bool:
                                    FileSystemFtpConnectionInformationBoolNodes(connection, reader);
                                    continue;
                                case ConnectionLoaderPropertyType.Enum:
                                    FileSystemFtpConnectionInformationEnumNodes(connection, reader);
                                    continue;
                                case ConnectionLoaderPropertyType.String:
                                    FileSystemFtpConnectionInformationGeneralNodes(connection, reader);
                                    continue;
                                default:
                                    ManageMissingLoaderProperty(reader.Name);
                                    reader.Skip();
                                    continue;
                            }
                        case XmlNodeType.EndElement:
                            break;
                        default:
                            continue;
                    }

                    // On a match the loop ends with the reader still on this end tag, which the
                    // caller is left to move past.
                    if (reader.Name == endNode)
                    {
                        searchingEndNode = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sets one of the FtpConnection flags from the element text through ParseXmlBool; like the
        /// other handlers it expects the reader on the element start and leaves it on the node
        /// after the end tag.
        /// </summary>
        static void FileSystemFtpConnectionBaseBoolNodes(FtpConnection connection, XmlReader reader)
        {
            var tag = reader.Name;
            var data = reader.ReadElementContentAsString();

            if (tag == "AllowCopy")
                connection.AllowCopy = ParseXmlBool(data);
            else if (tag == "AlwaysAskForPassword")
                connection.AlwaysAskForPassword = ParseXmlBool(data);
            else if (tag == "Anonymous")
                connection.Anonymous = ParseXmlBool(data);
            else if (tag == "ClearCommandChannel")
                connection.ClearCommandChannel = ParseXmlBool(data);
            else if (tag == "CommandReplyLogEnabled")
                connection.CommandReplyLogEnabled = ParseXmlBool(data);
            else if (tag == "FtpSshAlwaysAskForPassword")
                connection.FtpSshAlwaysAskForPassword = ParseXmlBool(data);
            else if (tag == "LogToFile")
                connection.LogToFile = ParseXmlBool(data);
            else if (tag == "ModeZ")
                connection.ModeZ = ParseXmlBool(data);
            else if (tag == "PassiveMode")
                connection.PassiveMode = ParseXmlBool(data);
            else if (tag == "PrivateKeyPromptForPassPhrase")
                connection.PrivateKeyPromptForPassPhrase = ParseXmlBool(data);
            else if (tag == "ProxyBypassOnLocal")
                connection.ProxyBypassOnLocal = ParseXmlBool(data);
            else if (tag == "SecureTransfers")
                connection.SecureTransfers = ParseXmlBool(data);
            else if (tag == "ShowFilesInTreeView")
                connection.ShowFilesInTreeView = ParseXmlBool(data);
            else if (tag == "ShowHiddenFiles")
                connection.ShowHiddenFiles = ParseXmlBool(data);
            else if (tag == "ShowLocalFiles")
                connection.ShowLocalFiles = ParseXmlBool(data);
            else if (tag == "SSL")
                connection.SSL = ParseXmlBool(data);
            else if (tag == "TLS")
                connection.TLS = ParseXmlBool(data);
            else if (tag == "UseFtpOverSsh")
                connection.UseFtpOverSsh = ParseXmlBool(data);
            else if (tag == "UseLargeBuffers")
                connection.UseLargeBuffers = ParseXmlBool(data);
            else if (tag == "UseProxy")
                connection.UseProxy = ParseXmlBool(data);
            else if (tag == "UseSshAuthenticationAgent")
                connection.UseSshAuthenticationAgent = ParseXmlBool(data);
        }

        /// <summary>
        /// Port, timeout, speed and verbosity values go through ParseXmlInt; the element text is
        /// passed exactly as read, so any whitespace inside the element reaches the parser
        /// unchanged.
        /// </summary>
        static void FileSystemFtpConnectionBaseIntNodes(FtpConnection connection, XmlReader reader)
        {
            var tag = reader.Name;
            var data = reader.ReadElementContentAsString();

            if (tag == "FtpSshPort")
                connection.FtpSshPort = ParseXmlInt(data);
            else if (tag == "MaxDownloadSpeed")
                connection.MaxDownloadSpeed = ParseXmlInt(data);
            else if (tag == "MaxUploadSpeed")
                connection.MaxUploadSpeed = ParseXmlInt(data);
            else if (tag == "Port")
                connection.Port = ParseXmlInt(data);
            else if (tag == "ProxyPort")
                connection.ProxyPort = ParseXmlInt(data);
            else if (tag == "ScpPort")
                connection.ScpPort = ParseXmlInt(data);
            else if (tag == "Timeout")
                connection.Timeout = ParseXmlInt(data);
            else if (tag == "VerboseLevel")
                connection.VerboseLevel = ParseXmlInt(data);
        }

        /// <summary>
        /// Each tag maps to its own enum type, for example Protocol to FtpProtocol and SshEngine to
        /// SSHEngine, and the text is handed to ParseEnum for that type; tags not listed are
        /// consumed and dropped.
        /// </summary>
        static void FileSystemFtpConnectionBaseEnumNodes(FtpConnection connection, XmlReader reader)
        {
            var tag = reader.Name;
            var data = reader.ReadElementContentAsString();

            if (tag == "AllowedSuite")
                connection.AllowedSuite = ParseEnum<FtpAllowedSuite>(data);
            else if (tag == "Application")
                connection.Application = ParseEnum<FtpApplication>(data);
            else if (tag == "Encryption")
                connection.Encryption = ParseEnum<FtpEncryption>(data);
            else if (tag == "LoggingLevel")
                connection.LoggingLevel = ParseEnum<FtpLoggingLevel>(data);
            else if (tag == "PrivateKeyType")
                connection.PrivateKeyType = ParseEnum<PrivateKeyType>(data);
            else if (tag == "Protocol")
                connection.Protocol = ParseEnum<FtpProtocol>(data);
            else if (tag == "ProxyAuthentication")
                connection.ProxyAuthentication = ParseEnum<ProxyAuthenticationType>(data);
            else if (tag == "ProxyType")
                connection.ProxyType = ParseEnum<FtpProxyType>(data);
            else if (tag == "SecurityType")
                connection.SecurityType = ParseEnum<FtpSecurityType>(data);
            else if (tag == "SshEngine")
                connection.SshEngine = ParseEnum<SSHEngine>(data);
            else if (tag == "TransferType")
                connection.TransferType = ParseEnum<FtpTransferType>(data);
        }
        #endregion
    }
}
