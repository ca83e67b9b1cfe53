/*
 * Fills PowerShell, proxy server, proxy tunnel and playlist connection objects from sections of an
 * XML document read forward-only through an XmlReader. Each section loop expects the reader on the
 * section's start element. It walks the child elements and asks GetDataType what kind of value
 * each element name holds. It then hands the element to a typed reader for that kind, and it stops
 * at the end tag whose name equals stopKeyword. The typed readers note the element name, read its
 * text, and convert it with ToBoolean, ToInt, ToEnum or ToBytes before setting the property with
 * that name. Names that no table knows are reported through LoadWarning and skipped whole.
 */
using System;
using System.Xml;

// ReSharper disable once CheckNamespace

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Manage all connection loader properties
    /// </summary>
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Expects the reader on the playlist's start element. Unlike the other section loops,
        /// consumed is set per branch here, because the branches do not all leave the reader in the
        /// same place.
        /// </summary>
        private static void LoadPlayList(XmlReader reader, PlayListConnection connection, string stopKeyword = "PlayListConnection")
        {
            // A self-closing element has no end tag for the loop to stop on, so without this
            // return the loop would read on into the parent's remaining nodes.
            if (reader.IsEmptyElement)
                return;

            bool exitLoop = false;
            bool consumed = false;

            // A new node is read only when the previous step has not already advanced the reader.
            // Read returning false at the end of input also ends the loop, so a missing end tag
            // stops loading without an error here.
            while (!exitLoop && (consumed || reader.Read()))
            {
                consumed = false;
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The kind returned for the element name, not the name itself, decides
                        // which handler runs; each section passes its own table.
                        switch (GetDataType(c7e26470dfbc2c0f0897fa09ff1e524af, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Complex:
                                // consumed stays false on this path, so the loop calls Read again
                                // once LoadPlayGroup returns.
                                LoadPlayGroup(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                LoadPlaylistProperty(connection, reader);
                                consumed = true;
                                break;
                            default:
                                LoadWarning(reader.Name);
                                // Skip moves past the whole unknown element, children included, so
                                // its inner elements are never taken as playlist properties.
                                reader.Skip();
                                consumed = true;
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Only the end tag named stopKeyword ends the loop. End tags with other
                        // names fall through, and the next pass reads a new node.
                        if (reader.Name == stopKeyword)
                        {
                            exitLoop = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sets one boolean setting from the current element. The name is captured before
        /// ReadElementContentAsString because that call moves the reader past the element's end
        /// tag, after which Name describes the next node. Matching is exact and case-sensitive. A
        /// name not listed here still has its text read, and the value is then dropped without a
        /// warning.
        /// </summary>
        private static void LoadPowerShellBooleanValues(PowerShellConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            // ReadElementContentAsString throws an XmlException when the element contains child
            // elements, so these readers suit text-only elements.
            string lineString = reader.ReadElementContentAsString();

            if (name == "Debug")
            {
                connection.Debug = ToBoolean(lineString);
                return;
            }

            if (name == "IsEmbeddedScript")
            {
                connection.IsEmbeddedScript = ToBoolean(lineString);
                return;
            }

            if (name == "LoadRDMCmdLet")
            {
                connection.LoadRDMCmdLet = ToBoolean(lineString);
                return;
            }

            if (name == "NoExit")
            {
                connection.NoExit = ToBoolean(lineString);
                return;
            }

            if (name == "NoLogo")
            {
                connection.NoLogo = ToBoolean(lineString);
                return;
            }

            if (name == "NonInteractive")
            {
                connection.NonInteractive = ToBoolean(lineString);
                return;
            }

            if (name == "NoProfile")
            {
                connection.NoProfile = ToBoolean(lineString);
                return;
            }

            if (name == "ResizeWindow")
            {
                connection.ResizeWindow = ToBoolean(lineString);
                return;
            }

            if (name == "Run64BitsMode")
            {
                connection.Run64BitsMode = ToBoolean(lineString);
                return;
            }

            if (name == "RunAsAdministrator")
            {
                connection.RunAsAdministrator = ToBoolean(lineString);
                return;
            }

            if (name == "RunAsDifferentUser")
            {
                connection.RunAsDifferentUser = ToBoolean(lineString);
                return;
            }

            if (name == "Sta")
            {
                connection.Sta = ToBoolean(lineString);
                return;
            }

            if (name == "UseSessionCredentials")
            {
                connection.UseSessionCredentials = ToBoolean(lineString);
                return;
            }

            if (name == "UseSSL")
            {
                connection.UseSSL = ToBoolean(lineString);
                return;
            }
        }

        /// <summary>
        /// EmbeddedScriptCompressed is the only name handled. ToBytes turns its text into the
        /// stored byte array, and any other name routed here is read and discarded.
        /// </summary>
        private static void LoadPowerShellBytesValues(PowerShellConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "EmbeddedScriptCompressed")
            {
                connection.EmbeddedScriptCompressed = ToBytes(lineString);
                return;
            }
        }

        /// <summary>
        /// The generic argument given to ToEnum fixes which enum type the text is parsed into, so
        /// each branch pairs one element name with one enum type.
        /// </summary>
        private static void LoadPowerShellEnumValues(PowerShellConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "ExecutionMode")
            {
                connection.ExecutionMode = ToEnum<PowerShellExecutionMode>(lineString);
                return;
            }

            if (name == "InputFormat")
            {
                connection.InputFormat = ToEnum<PowerShellInputFormat>(lineString);
                return;
            }

            if (name == "OutputFormat")
            {
                connection.OutputFormat = ToEnum<PowerShellInputFormat>(lineString);
                return;
            }

            if (name == "PowerShellMode")
            {
                connection.PowerShellMode = ToEnum<PowerShellMode>(lineString);
                return;
            }

            if (name == "RemoteConsoleConnectionMode")
            {
                connection.RemoteConsoleConnectionMode = ToEnum<PowerShellRemoteConsoleConnectionMode>(lineString);
                return;
            }

            if (name == "Version")
            {
                connection.Version = ToEnum<PowerShellVersion>(lineString);
                return;
            }
        }

        /// <summary>
        /// Port is the only integer setting, and it is parsed from the element text by ToInt.
        /// </summary>
        private static void LoadPowerShellIntValues(PowerShellConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "Port")
            {
                connection.Port = ToInt(lineString);
                return;
            }
        }

        /// <summary>
        /// Text is stored as read, with no trimming or conversion. Because matching is
        /// case-sensitive, only an element spelled other, in lowercase, fills Other. SafePassword
        /// is copied as stored text, with no transformation in this method.
        /// </summary>
        private static void LoadPowerShellStringValues(PowerShellConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "Arguments")
            {
                connection.Arguments = lineString;
                return;
            }

            if (name == "Command")
            {
                connection.Command = lineString;
                return;
            }

            if (name == "ConfigurationName")
            {
                connection.ConfigurationName = lineString;
                return;
            }

            if (name == "Domain")
            {
                connection.Domain = lineString;
                return;
            }

            if (name == "ExecutionPolicy")
            {
                connection.ExecutionPolicy = lineString;
                return;
            }

            if (name == "FileName")
            {
                connection.FileName = lineString;
                return;
            }

            if (name == "Host")
            {
                connection.Host = lineString;
                return;
            }

            if (name == "other")
            {
                connection.Other = lineString;
                return;
            }

            if (name == "SafePassword")
            {
                connection.SafePassword = lineString;
                return;
            }

            if (name == "UserName")
            {
                connection.UserName = lineString;
                return;
            }

            if (name == "WorkingDirectory")
            {
                connection.WorkingDirectory = lineString;
                return;
            }
        }
        /// <summary>
        /// Fills a PowerShellConnection from the child elements of its section. It follows the same
        /// loop shape as LoadPlayList, but every element branch leaves the reader on the following
        /// node.
        /// </summary>
        private static void LoadPowerShell(XmlReader reader, PowerShellConnection connection, string stopKeyword = "PowerShellConnection")
        {
            // Returns at once for a self-closing section, which has no end tag for the loop to
            // find.
            if (reader.IsEmptyElement)
                return;

            bool exitLoop = false;
            bool consumed = false;

            // Example: for
            // <PowerShellConnection><Port>5985</Port><NoExit>true</NoExit></PowerShellConnection>,
            // the first Read lands on Port. If GetDataType reports Int, Port becomes ToInt("5985")
            // and the reader sits on NoExit. consumed skips the Read, the Bool branch sets NoExit,
            // and the reader sits on the closing tag. The next pass then ends the loop.
            while (!exitLoop && (consumed || reader.Read()))
            {
                // Resetting consumed each pass means a node that no branch advances past, such as
                // whitespace or another end tag, is followed by a normal Read. Reading again after
                // a typed reader would instead lose an adjacent sibling element.
                consumed = false;
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (GetDataType(cbcc58e4075781b681913cafad2a621f2, reader.Name))
                        {
                            // The Bool, ByteArray, Enum, Int and String kinds each have a handler.
                            // Any other kind falls to the warning branch.
                            case ConnectionLoaderPropertyType.Bool:
                                LoadPowerShellBooleanValues(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.ByteArray:
                                LoadPowerShellBytesValues(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                LoadPowerShellEnumValues(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                LoadPowerShellIntValues(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                LoadPowerShellStringValues(connection, reader);
                                break;
                            default:
                                // The warning reports the element name before Skip moves the
                                // reader off it.
                                LoadWarning(reader.Name);
                                reader.Skip();
                                break;
                        }
                        // Each branch has already moved the reader to the next node.
                        consumed = true;
                        break;
                    case XmlNodeType.EndElement:
                        // The default stopKeyword is the section's own element name, so the loop
                        // ends at the section's closing tag.
                        if (reader.Name == stopKeyword)
                        {
                            exitLoop = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only Port is read as an integer for a proxy server. The text is converted with ToInt.
        /// </summary>
        private static void LoadProxyServerIntValues(ProxyServerConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "Port")
            {
                connection.Port = ToInt(lineString);
                return;
            }
        }

        /// <summary>
        /// Only Host is stored, taken from the element text unchanged.
        /// </summary>
        private static void LoadProxyServerStringValues(ProxyServerConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "Host")
            {
                connection.Host = lineString;
                return;
            }
        }
        /// <summary>
        /// Walks a proxy server section the same way. Only the String and Int kinds have handlers,
        /// so an element of any other kind is warned about and skipped.
        /// </summary>
        private static void LoadProxyServer(XmlReader reader, ProxyServerConnection connection, string stopKeyword = "ProxyServerConnection")
        {
            // A self-closing section carries no settings and has no end tag, so the method returns
            // before reading.
            if (reader.IsEmptyElement)
                return;

            bool exitLoop = false;
            bool consumed = false;

            while (!exitLoop && (consumed || reader.Read()))
            {
                consumed = false;
                XmlNodeType nodeType = reader.NodeType;
                switch (nodeType)
                {
                    case XmlNodeType.Element:
                        // Classification uses this section's own table, so a name known to another
                        // section can still end up in the warning branch here.
                        switch (GetDataType(ca309d7a748fd03da1d203653c42cf941, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.String:
                                LoadProxyServerStringValues(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                LoadProxyServerIntValues(connection, reader);
                                break;
                            default:
                                LoadWarning(reader.Name);
                                reader.Skip();
                                break;
                        }
                        // Each branch has already moved the reader to the next node.
                        consumed = true;
                        break;
                    case XmlNodeType.EndElement:
                        // End tags of other elements are ignored, and the loop continues until the
                        // section's own closing tag.
                        if (reader.Name == stopKeyword)
                        {
                            exitLoop = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// UsedAsProxyWithSSHShell is the only boolean handled for a proxy tunnel. Its text goes
        /// through ToBoolean.
        /// </summary>
        private static void LoadProxyTunnelBoolValues(ProxyTunnelConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "UsedAsProxyWithSSHShell")
            {
                connection.UsedAsProxyWithSSHShell = ToBoolean(lineString);
                return;
            }
        }

        /// <summary>
        /// ProxyType is parsed as ProxyTunnelType by ToEnum. Other names routed here are read and
        /// dropped.
        /// </summary>
        private static void LoadProxyTunnelEnumValues(ProxyTunnelConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "ProxyType")
            {
                connection.ProxyType = ToEnum<ProxyTunnelType>(lineString);
                return;
            }
        }

        /// <summary>
        /// Three port settings are accepted, each matched by exact name and converted with ToInt.
        /// </summary>
        private static void LoadProxyTunnelIntValues(ProxyTunnelConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "LocalPort")
            {
                connection.LocalPort = ToInt(lineString);
                return;
            }
            if (name == "Port")
            {
                connection.Port = ToInt(lineString);
                return;
            }
            if (name == "ProxyPort")
            {
                connection.ProxyPort = ToInt(lineString);
                return;
            }
        }

        /// <summary>
        /// Host names, credentials and the user name are stored as raw text.
        /// </summary>
        private static void LoadProxyTunnelStringValues(ProxyTunnelConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "Host")
            {
                connection.Host = lineString;
                return;
            }
            if (name == "LocalHost")
            {
                connection.LocalHost = lineString;
                return;
            }
            if (name == "ProxyHost")
            {
                connection.ProxyHost = lineString;
                return;
            }
            if (name == "SafePassword")
            {
                connection.SafePassword = lineString;
                return;
            }
            // The element must be spelled Username, with a lowercase n, which differs from
            // UserName in the PowerShell string reader. Matching is exact, so the other spelling
            // is read and ignored.
            if (name == "Username")
            {
                connection.Username = lineString;
                return;
            }
        }
        /// <summary>
        /// Walks a proxy tunnel section and dispatches to the Bool, Enum, Int and String readers
        /// above.
        /// </summary>
        private static void LoadProxyTunnel(XmlReader reader, ProxyTunnelConnection connection, string stopKeyword = "ProxyTunnelConnection")
        {
            if (reader.IsEmptyElement)
                return;

            bool exitLoop = false;
            bool consumed = false;

            // As in the other loops, consumed prevents an extra Read after a typed reader has
            // already moved the reader past the element.
            while (!exitLoop && (consumed || reader.Read()))
            {
                consumed = false;
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (GetDataType(c3662e96108338eeb28ab96f84a9e9c90, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                LoadProxyTunnelBoolValues(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                LoadProxyTunnelEnumValues(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                LoadProxyTunnelIntValues(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                LoadProxyTunnelStringValues(connection, reader);
                                break;
                            default:
                                LoadWarning(reader.Name);
                                // Skip removes the unknown element and any children, so the loop
                                // resumes at the next sibling.
                                reader.Skip();
                                break;
                        }
                        // Each branch has already moved the reader to the next node.
                        consumed = true;
                        break;
                    case XmlNodeType.EndElement:
                        // The loop ends only at the stopKeyword end tag, or at the end of input.
                        if (reader.Name == stopKeyword)
                        {
                            exitLoop = true;
                        }
                        break;
                }
            }
        }

        // macOS

        private static void LoadProxyTunnelMacBoolValues(ProxyTunnelConnectionMac connection, XmlReader reader)
        {
            // The macOS tunnel reader mirrors LoadProxyTunnelBoolValues, with the same element
            // name, but writes to a ProxyTunnelConnectionMac.
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "UsedAsProxyWithSSHShell")
            {
                connection.UsedAsProxyWithSSHShell = ToBoolean(lineString);
                return;
            }
        }

        /// <summary>
        /// Parses ProxyType as ProxyTunnelType, the same enum the Windows tunnel reader uses.
        /// </summary>
        private static void LoadProxyTunnelMacEnumValues(ProxyTunnelConnectionMac connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "ProxyType")
            {
                connection.ProxyType = ToEnum<ProxyTunnelType>(lineString);
                return;
            }
        }

        /// <summary>
        /// Accepts the same three port names as LoadProxyTunnelIntValues. Unmatched names are
        /// consumed without effect.
        /// </summary>
        private static void LoadProxyTunnelMacIntValues(ProxyTunnelConnectionMac connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "LocalPort")
            {
                connection.LocalPort = ToInt(lineString);
                return;
            }
            if (name == "Port")
            {
                connection.Port = ToInt(lineString);
                return;
            }
            if (name == "ProxyPort")
            {
                connection.ProxyPort = ToInt(lineString);
                return;
            }
        }

        /// <summary>
        /// Accepts the same string names as the Windows tunnel reader, including the Username
        /// spelling. The element text is stored unchanged.
        /// </summary>
        private static void LoadProxyTunnelMacStringValues(ProxyTunnelConnectionMac connection, XmlReader reader)
        {
            string name = reader.Name;
            string lineString = reader.ReadElementContentAsString();

            if (name == "Host")
            {
                connection.Host = lineString;
                return;
            }
            if (name == "LocalHost")
            {
                connection.LocalHost = lineString;
                return;
            }
            if (name == "ProxyHost")
            {
                connection.ProxyHost = lineString;
                return;
            }
            if (name == "SafePassword")
            {
                connection.SafePassword = lineString;
                return;
            }
            if (name == "Username")
            {
                connection.Username = lineString;
                return;
            }
        }
    }
}
