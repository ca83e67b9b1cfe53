/*
 * Reads connection settings from XML into connection objects, one child element per property. One
 * routine walks the children of a proxy tunnel element. For each child it asks
 * c24cbc5fbb1de86b89a41d9bf282f3f8e for the property type of that child's name, hands the child to
 * the matching XmlHelper loader, and stops at the closing tag it was given. The PuttyConnection
 * routines each take the element the reader is on and read its text, which moves the reader past
 * that element. They then set the one property whose name matches, and a name with no match is
 * consumed and ignored. Values are converted by kind: booleans, a 32-bit font size, enums through
 * ToEnum, byte data, and short numbers alongside ports read as Int32.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// The reader must sit on the start tag of the container element. The endElement argument
        /// names the closing tag that ends the loop, so a caller whose wrapper element has another
        /// name can pass that name instead of the default.
        /// </summary>
        private static void LoadProxyTunnelConnectionMac(XmlReader reader, ProxyTunnelConnectionMac connection, string endElement = "ProxyTunnelConnectionMac")
        {
            // A self-closing element such as <X /> has no children and no end tag. Reading on from
            // it would consume the sibling nodes that follow until some later end tag with this
            // name, or the end of the input.
            if (reader.IsEmptyElement)
            {
                // Returning here leaves the reader on the empty element itself, for the caller's
                // next Read to move past.
                return;
            }

            // The loop ends at the matching end tag, or when Read returns false at the end of the
            // input. Text, whitespace and comment nodes fall through the switch without any
            // effect.
            bool stop = false;
            while (!stop && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The element name is looked up to get its property type, and that type
                        // alone chooses which XmlHelper loader receives the connection and the
                        // reader, still positioned on the child's start tag.
                        switch (c24cbc5fbb1de86b89a41d9bf282f3f8e[reader.Name])
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                XmlHelper.LoadBool(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                XmlHelper.LoadEnum(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                XmlHelper.LoadInt(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                XmlHelper.LoadString(connection, reader);
                                break;
                            default:
                                // Any other property type is written to the trace output by
                                // element name. Skip then moves the reader past the element and
                                // its whole subtree, so nested content is not read as properties
                                // of this connection.
                                Trace.WriteLine(reader.Name);
                                reader.Skip();
                                break;
                        }

                        break;
                    case XmlNodeType.EndElement:
                        // Only an end tag carrying the requested name stops the loop; end tags
                        // with any other name are passed over and reading continues.
                        if (reader.Name == endElement)
                        {
                            stop = true;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Sets one boolean property of the connection. Convert.ToBoolean accepts True or False in
        /// any letter case, with surrounding white space. It throws FormatException for any other
        /// text, such as 1, yes or an empty element.
        /// </summary>
        private static void LoadPuttyConnectionBool(PuttyConnection connection, XmlReader reader)
        {
            // The name must be captured before the content is read. ReadElementContentAsString
            // moves the reader past the end tag, so reader.Name read afterwards would give the
            // next node's name.
            string name = reader.Name;
            // The text is read before any name is matched, so the element is consumed even when no
            // check below matches and the method returns with nothing set.
            string value = reader.ReadElementContentAsString();

            // Names are tested in order and the first match returns at once, so one element sets
            // at most one property.
            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(142999))
            {
                connection.AlwaysAskForPassword = Convert.ToBoolean(value);
                return;
            }

            // Each comparison is an exact, case-sensitive string match. An element whose name
            // differs only in letter case falls through every check and is ignored.
            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(146859))
            {
                connection.CloseWindowOnDisconnect = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152154))
            {
                connection.EnhancedShortcuts = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152189))
            {
                connection.ExitCommandOnDisconnect = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152236))
            {
                connection.ForceNonDestructiveBackspace = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(145641))
            {
                connection.FullScreen = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152293))
            {
                connection.IgnoreCursorKeyModeChange = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152344))
            {
                connection.IgnoreSubstituteCharacter = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152395))
            {
                connection.ImplicitCarriageReturnInLineFeed = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152460))
            {
                connection.LocalEcho = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152479))
            {
                connection.PortableMode = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(121409))
            {
                connection.PrivateKeyPromptForPassPhrase = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(143230))
            {
                connection.ProxyBypassOnLocal = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152504))
            {
                connection.ScriptingEnterAfterCommand = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152557))
            {
                connection.ShowDebug = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152576))
            {
                connection.ShowRibbonRecordingButton = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152627))
            {
                connection.SshAgentForwardingMac = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152670))
            {
                connection.SSHGatewayPromptForCredentials = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152731))
            {
                connection.UseEmbeddedSession = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(143332))
            {
                connection.UseProxy = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152768))
            {
                connection.UseSession = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152789))
            {
                connection.UseSSHGateway = Convert.ToBoolean(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152816))
            {
                connection.UseSystemProxy = Convert.ToBoolean(value);
                return;
            }
#pragma warning disable SG0004
            // When this last check also fails, the method ends without changing the connection;
            // the element has already been read past.
            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(70144))
            {
                connection.Verbose = Convert.ToBoolean(value);
                return;
            }
#pragma warning restore SG0004
        }

        /// <summary>
        /// Only one string element is recognized here; any other name is read and dropped.
        /// </summary>
        private static void LoadPuttyConnectionString(PuttyConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152845))
            {
                // The session's data is saved as base-64 bytes.
                connection.SessionData = ToByteArray(value);
                return;
            }
        }

        /// <summary>
        /// Only the font size is handled. The invariant culture means the digits parse the same
        /// whatever the system locale is.
        /// </summary>
        private static void LoadPuttyConnectionInt(PuttyConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(147502))
            {
                // A text of 12 sets FontSize to 12. Non-digit or empty text throws
                // FormatException, and a value beyond the Int32 range throws OverflowException.
                connection.FontSize = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                return;
            }
        }

        /// <summary>
        /// Converts the element text with ToEnum, using the enum type of whichever property the
        /// name matches. Several properties share one enum type: TelnetColors five times,
        /// TelnetAutoWrapMode for both wrap settings, PrivateKeyType twice. So the matched name,
        /// not the value, decides which property receives it.
        /// </summary>
        private static void LoadPuttyConnectionEnum(PuttyConnection connection, XmlReader reader)
        {
            // Despite its name, attribute holds the element name from reader.Name, not an XML
            // attribute.
            string attribute = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(43512))
            {
                connection.Application = value.ToEnum<PuttyApplication>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152868))
            {
                connection.AutoWrap = value.ToEnum<TelnetAutoWrapMode>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152885))
            {
                connection.BackspaceSequence = value.ToEnum<TelnetBackspaceSequence>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152920))
            {
                connection.BackspaceWrap = value.ToEnum<TelnetAutoWrapMode>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152947))
            {
                connection.ColorBackground = value.ToEnum<TelnetColors>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152978))
            {
                connection.ColorBold = value.ToEnum<TelnetColors>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(152997))
            {
                connection.ColorDoubleUnderline = value.ToEnum<TelnetColors>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153038))
            {
                connection.ColorForeground = value.ToEnum<TelnetColors>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153069))
            {
                connection.ColorScheme = value.ToEnum<TelnetColorScheme>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153092))
            {
                connection.ColorSingleUnderline = value.ToEnum<TelnetColors>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153133))
            {
                connection.CursorKeyMode = value.ToEnum<TelnetCursorKeyMode>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153160))
            {
                connection.FunctionKeysMode = value.ToEnum<TelnetFunctionKeysMode>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153193))
            {
                connection.HomeEndKeysMode = value.ToEnum<TelnetHomeEndKeysMode>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153224))
            {
                connection.InternetProtocol = value.ToEnum<InternetProtocol>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153257))
            {
                connection.NewLineSequence = value.ToEnum<TelnetNewLineSequence>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(123372))
            {
                connection.PrivateKeyType = value.ToEnum<PrivateKeyType>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(147415))
            {
                connection.ProtocolType = value.ToEnum<PuttyProtocolType>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(143471))
            {
                connection.ProxyAuthentication = value.ToEnum<ProxyAuthenticationType>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(143510))
            {
                connection.ProxyType = value.ToEnum<TelnetProxyType>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153288))
            {
                connection.RecordingMode = value.ToEnum<TelnetRecordingMode>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153315))
            {
                connection.SSHGatewayCredentialSource = value.ToEnum<ToolCredentialSource>();
                return;
            }

            if (attribute == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153368))
            {
                // The gateway key type is a separate property from PrivateKeyType above, so the
                // main connection and the SSH gateway each keep their own setting from the same
                // enum.
                connection.SSHGatewayPrivateKeyType = value.ToEnum<PrivateKeyType>();
                return;
            }
        }
        /// <summary>
        /// Loads the short numeric properties, and the ports as Int32. Convert parses them with the
        /// current culture, unlike the Int32 loader above, which uses the invariant culture.
        /// </summary>
        private static void LoadPuttyConnectionShort(PuttyConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153417))
            {
                // Convert.ToInt16 throws OverflowException outside -32768 to 32767. A history
                // length of 500 loads, while 40000 fails.
                connection.HistoryMaxLength = Convert.ToInt16(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153450))
            {
                connection.KeepAliveInterval = Convert.ToInt16(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153485))
            {
                // A key size of 2048 or 4096 fits in Int16 and loads unchanged. Anything above
                // 32767 throws OverflowException rather than being clipped.
                connection.MinimumDiffieHellmanKeySize = Convert.ToInt16(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(60925))
            {
                // Ports are read as Int32, so a port above 32767, such as 50000, loads too. The
                // same holds for every port field in this method.
                connection.Port = Convert.ToInt32(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(115940))
            {
                connection.ProxyPort = Convert.ToInt32(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153540))
            {
                // Non-digit or empty text throws FormatException here as in the other branches, so
                // one bad value stops the rest of the element from being assigned by this call.
                connection.ScriptingDelay = Convert.ToInt16(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153569))
            {
                connection.SessionPort = Convert.ToInt32(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153592))
            {
                connection.SockPort = Convert.ToInt32(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153609))
            {
                // Speed is read as Int16, unlike the ports around it. A value of 9600 loads, but
                // 38400 exceeds 32767 and throws OverflowException.
                connection.Speed = Convert.ToInt16(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153620))
            {
                connection.SSHGatewayPort = Convert.ToInt32(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153649))
            {
                connection.SshLocalPort = Convert.ToInt32(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(153674))
            {
                connection.SshRemotePort = Convert.ToInt32(value);
                return;
            }

            if (name == A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(143696))
            {
                // Timeout has the same Int16 range as the other short values. Negative text such
                // as -1 parses without error, since no range check follows the conversion.
                connection.Timeout = Convert.ToInt16(value);
                return;
            }
        }
    }
}
