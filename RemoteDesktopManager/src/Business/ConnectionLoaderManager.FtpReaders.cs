/*
 * Fills FtpConnection, GoogleCloudConnection and GoogleDriveConnection objects from XML by walking
 * the child elements of a connection element with a forward-only XmlReader. A _read…Connection
 * loop visits each child element and asks _getPropertyType what kind of value that element name
 * holds. It then hands the reader to the matching bool, enum, int or string reader overload,
 * chosen by the connection's static type. Each of those readers records the element name, consumes
 * the element's text with ReadElementContentAsString, converts it through asBool, asEnum or asInt
 * where needed, and assigns the property whose name matches; an unmatched name is consumed and
 * dropped. Because every reader leaves the XmlReader on the node after the element, the loops must
 * inspect that node without calling Read again.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Services.Protocols;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Assigns one string-valued FtpConnection property from the current element; the reader
        /// must sit on the element's start tag. The element is consumed whatever its name, so a
        /// name not listed here loses its value silently but still leaves the reader on the
        /// following node, which _readFtpConnection depends on.
        /// </summary>
        static void _readPropertyFtpConnection(FtpConnection connection, XmlReader xmlReader)
        {
            //read element value
            string elementName = xmlReader.Name;
            // The name is taken before this call because ReadElementContentAsString moves the
            // reader past the end tag, so xmlReader.Name read afterwards would give the next
            // node's name. For <Host>h</Host> this returns "h", and for an empty <Host/> it
            // returns an empty string; an element holding child elements makes it throw an
            // XmlException.
            string valueReaded = xmlReader.ReadElementContentAsString();

            // String == compares ordinally and case-sensitively, so an element named host would
            // match none of these branches.
            if (elementName == "CertificatePath")
            {
                connection.CertificatePath = valueReaded;
                return;
            }

            if (elementName == "Directory")
            {
                connection.Directory = valueReaded;
                return;
            }

            if (elementName == "FtpSshHost")
            {
                connection.FtpSshHost = valueReaded;
                return;
            }

            if (elementName == "FtpSshUserName")
            {
                connection.FtpSshUserName = valueReaded;
                return;
            }

            if (elementName == "Host")
            {
                connection.Host = valueReaded;
                return;
            }

            if (elementName == "LocalPath")
            {
                connection.LocalPath = valueReaded;
                return;
            }

            if (elementName == "LogPath")
            {
                connection.LogPath = valueReaded;
                return;
            }

            if (elementName == "OtherParams")
            {
                connection.OtherParams = valueReaded;
                return;
            }

            if (elementName == "PrivateKeyFileName")
            {
                connection.PrivateKeyFileName = valueReaded;
                return;
            }

            if (elementName == "PrivateKeyOverrideUsername")
            {
                connection.PrivateKeyOverrideUsername = valueReaded;
                return;
            }

            if (elementName == "ProxyDomain")
            {
                connection.ProxyDomain = valueReaded;
                return;
            }

            if (elementName == "ProxyUrl")
            {
                connection.ProxyUrl = valueReaded;
                return;
            }

            if (elementName == "ProxyUserName")
            {
                connection.ProxyUserName = valueReaded;
                return;
            }

            if (elementName == "SafeFtpSshPassword")
            {
                // Safe-prefixed values are assigned exactly as read; no conversion happens in this
                // method.
                connection.SafeFtpSshPassword = valueReaded;
                return;
            }

            if (elementName == "SafePassword")
            {
                connection.SafePassword = valueReaded;
                return;
            }

            if (elementName == "SafePrivateKeyData")
            {
                connection.SafePrivateKeyData = valueReaded;
                return;
            }

            if (elementName == "SafePrivateKeyOverridePassword")
            {
                connection.SafePrivateKeyOverridePassword = valueReaded;
                return;
            }

            if (elementName == "SafePrivateKeyPassPhrase")
            {
                connection.SafePrivateKeyPassPhrase = valueReaded;
                return;
            }

            if (elementName == "SafeProxyPassword")
            {
                connection.SafeProxyPassword = valueReaded;
                return;
            }

            if (elementName == "ServerCommand")
            {
                connection.ServerCommand = valueReaded;
                return;
            }

            if (elementName == "SessionName")
            {
                connection.SessionName = valueReaded;
                return;
            }

            if (elementName == "UserName")
            {
                connection.UserName = valueReaded;
                return;
            }
        }

        /// <summary>
        /// Reads the children of a connection element into connection and stops at the end tag
        /// named rootName. The reader must be positioned on that element's start tag. rootName
        /// defaults to FtpConnection but lets a caller reuse the loop for an element with another
        /// name.
        /// </summary>
        private static void _readFtpConnection(XmlReader xmlReader, FtpConnection connection, string rootName = "FtpConnection")
        {
            // A self-closing root such as <FtpConnection/> has no children and produces no
            // EndElement node, so without this return the loop would read on into whatever follows
            // it in the document.
            if (xmlReader.IsEmptyElement)
            {
                return;
            }

            // Becomes true when the root's end tag is reached, and a true value ends the loop.
            bool bKeepOnReading = false;
            // True when the previous step already moved the reader onto a node not yet inspected,
            // so the next pass must look at that node instead of calling Read.
            bool bAdvanced = false;
            // Short-circuit evaluation means Read runs only when bAdvanced is false, that is, when
            // the reader still sits on a node that was already handled.
            while (!bKeepOnReading && (bAdvanced || xmlReader.Read()))
            {
                // Cleared on every pass so that whitespace, text, comments and other end tags are
                // stepped over by Read on the next iteration.
                bAdvanced = false;
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        var propertyName = xmlReader.Name;

                        // Trace for <FtpConnection><Host>h</Host></FtpConnection>, assuming the
                        // lookup reports Host as String: Read lands on Host, the string reader
                        // consumes the element and leaves the reader on </FtpConnection>, and
                        // bAdvanced becomes true. The next pass then skips Read, sees the root end
                        // tag and stops.
                        switch (_getPropertyType(c24f167d1a9196ad1f954804332689cdd, propertyName))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                _readBool(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                _readEnum(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                _readInt(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                _readPropertyFtpConnection(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Undefined:
                            default:
                                // The name is logged before Skip, while the reader still sits on
                                // the element.
                                logUndefinedProperty(xmlReader.Name);
                                xmlReader.Skip();
                                break;
                        }
                        // Every branch above consumes the whole element, so the reader already
                        // sits on the next node. Calling Read here as well would step over a
                        // sibling element that directly follows.
                        bAdvanced = true;
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == rootName)
                        {
                            // Once this is set, the loop condition fails before any further Read,
                            // so the caller gets the reader back positioned on the root's end tag.
                            bKeepOnReading = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sets one boolean GoogleCloudConnection flag from the current element, converting its
        /// text with asBool. The element is consumed even when its name matches no branch, leaving
        /// the reader on the next node for _readGoogleCloudConnection.
        /// </summary>
        static void _readBool(GoogleCloudConnection connection, XmlReader xmlReader)
        {
            //read element value
            string elementName = xmlReader.Name;
            string valueReaded = xmlReader.ReadElementContentAsString();

            if (elementName == "AllowCopy")
            {
                connection.AllowCopy = asBool(valueReaded);
                return;
            }

            if (elementName == "Anonymous")
            {
                connection.Anonymous = asBool(valueReaded);
                return;
            }

            if (elementName == "AutoSubmit")
            {
                connection.AutoSubmit = asBool(valueReaded);
                return;
            }

            if (elementName == "ClearCommandChannel")
            {
                connection.ClearCommandChannel = asBool(valueReaded);
                return;
            }

            if (elementName == "CommandReplyLogEnabled")
            {
                connection.CommandReplyLogEnabled = asBool(valueReaded);
                return;
            }

            if (elementName == "FirstSave")
            {
                connection.FirstSave = asBool(valueReaded);
                return;
            }

            if (elementName == "LogToFile")
            {
                connection.LogToFile = asBool(valueReaded);
                return;
            }

            if (elementName == "ProxyBypassOnLocal")
            {
                connection.ProxyBypassOnLocal = asBool(valueReaded);
                return;
            }

            if (elementName == "ProxyUseCredentialRepository")
            {
                connection.ProxyUseCredentialRepository = asBool(valueReaded);
                return;
            }

            if (elementName == "SecureTransfers")
            {
                connection.SecureTransfers = asBool(valueReaded);
                return;
            }

            if (elementName == "SharedWithMe")
            {
                connection.SharedWithMe = asBool(valueReaded);
                return;
            }

            if (elementName == "ShowFilesInTreeView")
            {
                connection.ShowFilesInTreeView = asBool(valueReaded);
                return;
            }

            if (elementName == "ShowLocalFiles")
            {
                connection.ShowLocalFiles = asBool(valueReaded);
                return;
            }

            if (elementName == "UseCredentialRepository")
            {
                connection.UseCredentialRepository = asBool(valueReaded);
                return;
            }

            if (elementName == "UseMyAccountSettings")
            {
                connection.UseMyAccountSettings = asBool(valueReaded);
                return;
            }

            if (elementName == "UseProxy")
            {
                connection.UseProxy = asBool(valueReaded);
                return;
            }
        }

        /// <summary>
        /// The target enum type is chosen per element: ProxyAuthentication is converted as
        /// ProxyAuthenticationType and ProxyType as ProxyTunnelType.
        /// </summary>
        static void _readEnum(GoogleCloudConnection connection, XmlReader xmlReader)
        {
            //read element value
            string elementName = xmlReader.Name;
            string valueReaded = xmlReader.ReadElementContentAsString();

            if (elementName == "ProxyAuthentication")
            {
                connection.ProxyAuthentication = asEnum<ProxyAuthenticationType>(valueReaded);
                return;
            }

            if (elementName == "ProxyType")
            {
                connection.ProxyType = asEnum<ProxyTunnelType>(valueReaded);
                return;
            }
        }

        /// <summary>
        /// Converts ProxyPort and VerboseLevel text through asInt; any other name reaching this
        /// reader has its element consumed and its value ignored.
        /// </summary>
        static void _readInt(GoogleCloudConnection connection, XmlReader xmlReader)
        {
            //read element value
            string elementName = xmlReader.Name;
            string valueReaded = xmlReader.ReadElementContentAsString();

            if (elementName == "ProxyPort")
            {
                connection.ProxyPort = asInt(valueReaded);
                return;
            }

            if (elementName == "VerboseLevel")
            {
                connection.VerboseLevel = asInt(valueReaded);
                return;
            }
        }

        /// <summary>
        /// String reader for GoogleCloudConnection. Its names differ from the FtpConnection list:
        /// HomeDirectory, ProxyHost and the refresh token entries appear only here. A name is
        /// assigned only if it is listed for the connection type being read.
        /// </summary>
        static void _readPropertyGoogleCloudConnection(GoogleCloudConnection connection, XmlReader xmlReader)
        {
            //read element value
            string elementName = xmlReader.Name;
            string valueReaded = xmlReader.ReadElementContentAsString();

            if (elementName == "CertificatePath")
            {
                connection.CertificatePath = valueReaded;
                return;
            }

            if (elementName == "Directory")
            {
                connection.Directory = valueReaded;
                return;
            }

            if (elementName == "HomeDirectory")
            {
                connection.HomeDirectory = valueReaded;
                return;
            }

            if (elementName == "LocalPath")
            {
                connection.LocalPath = valueReaded;
                return;
            }

            if (elementName == "LogPath")
            {
                connection.LogPath = valueReaded;
                return;
            }

            if (elementName == "ProxyCredentialConnectionID")
            {
                connection.ProxyCredentialConnectionID = valueReaded;
                return;
            }

            if (elementName == "ProxyDomain")
            {
                connection.ProxyDomain = valueReaded;
                return;
            }

            if (elementName == "ProxyHost")
            {
                connection.ProxyHost = valueReaded;
                return;
            }

            if (elementName == "ProxyUserName")
            {
                connection.ProxyUserName = valueReaded;
                return;
            }

            if (elementName == "SafePassword")
            {
                connection.SafePassword = valueReaded;
                return;
            }

            if (elementName == "SafeProxyPassword")
            {
                connection.SafeProxyPassword = valueReaded;
                return;
            }

            if (elementName == "SafeRefreshToken")
            {
                connection.SafeRefreshToken = valueReaded;
                return;
            }

            if (elementName == "SafeRefreshTokenAndroid")
            {
                connection.SafeRefreshTokenAndroid = valueReaded;
                return;
            }

            if (elementName == "UserName")
            {
                connection.UserName = valueReaded;
                return;
            }
        }

        /// <summary>
        /// Same reading loop as _readFtpConnection, but it dispatches to the GoogleCloudConnection
        /// overloads and passes c1609b4fdb2fa5cb98879f6fba1a459c1 to _getPropertyType. A change to
        /// how one loop advances the reader has to be made in both.
        /// </summary>
        private static void _readGoogleCloudConnection(XmlReader xmlReader, GoogleCloudConnection connection, string rootName = "GoogleCloudConnection")
        {
            // Guards against a self-closing GoogleCloudConnection element, which has no end tag
            // for the loop to stop on.
            if (xmlReader.IsEmptyElement)
            {
                return;
            }

            bool bKeepOnReading = false;
            bool bAdvanced = false;
            while (!bKeepOnReading && (bAdvanced || xmlReader.Read()))
            {
                bAdvanced = false;
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        var propertyName = xmlReader.Name;

                        // Which reader runs depends entirely on this lookup. A name reported as
                        // Undefined, or as any value not listed in the cases, is logged and
                        // skipped rather than assigned.
                        switch (_getPropertyType(c1609b4fdb2fa5cb98879f6fba1a459c1, propertyName))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                _readBool(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                _readEnum(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                _readInt(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                _readPropertyGoogleCloudConnection(connection, xmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Undefined:
                            default:
                                logUndefinedProperty(xmlReader.Name);
                                // Skip consumes the element itself, so the reader lands on what
                                // follows it.
                                xmlReader.Skip();
                                break;
                        }
                        // Set on every element branch, because each of them leaves the reader on
                        // the node that follows the element.
                        bAdvanced = true;
                        break;
                    case XmlNodeType.EndElement:
                        // End tags with other names leave the flag unchanged, so reading
                        // continues.
                        if (xmlReader.Name == rootName)
                        {
                            bKeepOnReading = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Bool reader for GoogleDriveConnection with the same names and conversions as the
        /// GoogleCloudConnection version. The connection's static type decides which overload is
        /// called, so the two lists have to be edited separately.
        /// </summary>
        static void _readBool(GoogleDriveConnection connection, XmlReader xmlReader)
        {
            //read element value
            string elementName = xmlReader.Name;
            string valueReaded = xmlReader.ReadElementContentAsString();

            if (elementName == "AllowCopy")
            {
                connection.AllowCopy = asBool(valueReaded);
                return;
            }

            if (elementName == "Anonymous")
            {
                connection.Anonymous = asBool(valueReaded);
                return;
            }

            if (elementName == "AutoSubmit")
            {
                connection.AutoSubmit = asBool(valueReaded);
                return;
            }

            if (elementName == "ClearCommandChannel")
            {
                connection.ClearCommandChannel = asBool(valueReaded);
                return;
            }

            if (elementName == "CommandReplyLogEnabled")
            {
                connection.CommandReplyLogEnabled = asBool(valueReaded);
                return;
            }

            if (elementName == "FirstSave")
            {
                connection.FirstSave = asBool(valueReaded);
                return;
            }

            if (elementName == "LogToFile")
            {
                connection.LogToFile = asBool(valueReaded);
                return;
            }

            if (elementName == "ProxyBypassOnLocal")
            {
                connection.ProxyBypassOnLocal = asBool(valueReaded);
                return;
            }

            if (elementName == "ProxyUseCredentialRepository")
            {
                connection.ProxyUseCredentialRepository = asBool(valueReaded);
                return;
            }

            if (elementName == "SecureTransfers")
            {
                connection.SecureTransfers = asBool(valueReaded);
                return;
            }

            if (elementName == "SharedWithMe")
            {
                connection.SharedWithMe = asBool(valueReaded);
                return;
            }

            if (elementName == "ShowFilesInTreeView")
            {
                connection.ShowFilesInTreeView = asBool(valueReaded);
                return;
            }

            if (elementName == "ShowLocalFiles")
            {
                connection.ShowLocalFiles = asBool(valueReaded);
                return;
            }

            if (elementName == "UseCredentialRepository")
            {
                connection.UseCredentialRepository = asBool(valueReaded);
                return;
            }

            if (elementName == "UseMyAccountSettings")
            {
                connection.UseMyAccountSettings = asBool(valueReaded);
                return;
            }

            if (elementName == "UseProxy")
            {
                connection.UseProxy = asBool(valueReaded);
                return;
            }
        }

        /// <summary>
        /// Enum reader for GoogleDriveConnection, mapping the same two elements to the same enum
        /// types as the GoogleCloudConnection version.
        /// </summary>
        static void _readEnum(GoogleDriveConnection connection, XmlReader xmlReader)
        {
            //read element value
            string elementName = xmlReader.Name;
            string valueReaded = xmlReader.ReadElementContentAsString();

            if (elementName == "ProxyAuthentication")
            {
                connection.ProxyAuthentication = asEnum<ProxyAuthenticationType>(valueReaded);
                return;
            }

            if (elementName == "ProxyType")
            {
                connection.ProxyType = asEnum<ProxyTunnelType>(valueReaded);
                return;
            }
        }

        /// <summary>
        /// Integer reader for GoogleDriveConnection. An int-typed name other than ProxyPort or
        /// VerboseLevel still has its element consumed, so the calling loop stays aligned with the
        /// document.
        /// </summary>
        static void _readInt(GoogleDriveConnection connection, XmlReader xmlReader)
        {
            //read element value
            string elementName = xmlReader.Name;
            string valueReaded = xmlReader.ReadElementContentAsString();

            if (elementName == "ProxyPort")
            {
                connection.ProxyPort = asInt(valueReaded);
                return;
            }

            if (elementName == "VerboseLevel")
            {
                connection.VerboseLevel = asInt(valueReaded);
                return;
            }
        }
    }
}
