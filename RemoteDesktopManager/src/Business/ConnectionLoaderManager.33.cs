/*
 * Fills connection-related objects from XML by streaming through a shared XmlReader. Each ...Load
 * method starts on an object's start element and reads forward through its children. For each
 * child it asks GetPropertyType, with that type's lookup table, what kind of value the element
 * name holds, then passes the reader to a setter for that kind (bool, enum, int, Guid or string).
 * The setter reads the element's text and stores it in the property whose name matches. Names that
 * fall outside the handled kinds are reported through WarningMessageOldFormat and skipped. The
 * loop stops at the end tag named nodeName, leaving the reader there for the caller to continue.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System.Xml;

    /// <summary>
    /// It is used to load connections data
    /// </summary>
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Reads the children of a ConnectionPermission element into connectionPermission, which
        /// the caller creates and owns. The reader must be on the start element. nodeName defaults
        /// to the type name, so a caller can load the same type from an element stored under
        /// another name by passing that name.
        /// </summary>
        private static void ConnectionPermissionLoad(XmlReader reader, ConnectionPermission connectionPermission, string nodeName = nameof(ConnectionPermission))
        {
            // A self-closing element such as <ConnectionPermission/> has no end tag, so the loop
            // would never find one and would read on into the following siblings. Returning here
            // leaves the reader on the empty element, and the properties keep the values they
            // already had.
            if (reader.IsEmptyElement)
            {
                return;
            }

            bool connectionPermissionEnd = false;
            // The flag ends the loop at the matching end tag. Read() returning false ends it at
            // the end of input, so a truncated document just stops loading without an error here.
            while (!connectionPermissionEnd && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Only Enum and String are handled for this type. Any other kind the table
                        // returns for a name goes to the default branch and is skipped, just like
                        // an unknown name.
                        switch (GetPropertyType(_connectionLoaderPropertyType_ConnectionPermission, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Enum:
                                ConnectionPermissionEnumLoad(connectionPermission, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ConnectionPermissionStringLoad(connectionPermission, reader);
                                break;
                            default:
                                // Skip() moves past the whole unrecognised element, including
                                // anything nested in it, so an element from an older or newer
                                // format does not stop loading.
                                WarningMessageOldFormat(reader.Name);
                                reader.Skip();
                                break;
                        }

                        break;
                    case XmlNodeType.EndElement:
                        // The comparison uses the local name as written. Child end tags normally
                        // never reach this point because the setters and Skip() consume them, so
                        // an end tag seen here belongs to the node being loaded.
                        if (reader.Name == nodeName) // we are at the end of the node
                        {
                            connectionPermissionEnd = true;
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sets TerminalMacro.Timeout from an element the table has classified as Int. A name
        /// without a matching branch still has its content read and thrown away, so the reader
        /// always moves past the element.
        /// </summary>
        private static void TerminalMacroLoadInt(TerminalMacro connection, XmlReader reader)
        {
            // The name is captured first because ReadElementContentAsString moves the reader past
            // the element's end tag. After that call, reader.Name would describe the next node
            // instead.
            string name = reader.Name;
            // ReadElementContentAsString throws an XmlException if the element contains child
            // elements. Such malformed input therefore ends loading instead of being silently
            // skipped.
            string value = reader.ReadElementContentAsString();
            if (name == "Timeout")
            {
                // The text is converted by StringToInt. For <Timeout>30</Timeout> the property
                // receives whatever StringToInt returns for "30".
                connection.Timeout = StringToInt(value);
                return;
            }
        }

        /// <summary>
        /// Copies the text unchanged into ExpectedPrompt or Macro. An element written as
        /// &lt;Macro/&gt; yields an empty string, not null.
        /// </summary>
        private static void TerminalMacroLoadString(TerminalMacro connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "ExpectedPrompt")
            {
                connection.ExpectedPrompt = value;
                return;
            }
            else if (name == "Macro")
            {
                connection.Macro = value;
                return;
            }
        }

        /// <summary>
        /// Same walk as ConnectionPermissionLoad, here for TerminalMacro. It accepts only String
        /// and Int children, so the two setters above receive every element this loop dispatches.
        /// </summary>
        private static void TerminalMacroLoad(XmlReader reader, TerminalMacro connection, string nodeName = nameof(TerminalMacro))
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            bool connectionEnd = false;
            while (!connectionEnd && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // _connectionLoaderPropertyType_TerminalMacro is the per-type table.
                        // Adding a new property means both adding it to the table under the right
                        // kind and adding a branch in the matching setter. If the table has the
                        // name but the setter does not, the value is read and dropped without any
                        // warning.
                        switch (GetPropertyType(_connectionLoaderPropertyType_TerminalMacro, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.String:
                                TerminalMacroLoadString(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                TerminalMacroLoadInt(connection, reader);
                                break;
                            default:
                                WarningMessageOldFormat(reader.Name);
                                reader.Skip();
                                break;
                        }

                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == nodeName) // we are at the end of the node
                        {
                            connectionEnd = true;
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Converts the Mode element through StringToEnum&lt;PortForwardMode&gt;. How text that
        /// names no enum member is handled depends on StringToEnum.
        /// </summary>
        private static void PortForwardLoadEnum(PortForward connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "Mode")
            {
                connection.Mode = StringToEnum<PortForwardMode>(value);
                return;
            }
        }

        /// <summary>
        /// DestinationPort and SourcePort are both routed here, each converted with StringToInt. No
        /// range check is made here, so a value outside 0 to 65535 is stored as it comes back from
        /// the conversion.
        /// </summary>
        private static void PortForwardLoadInt(PortForward connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "DestinationPort")
            {
                connection.DestinationPort = StringToInt(value);
                return;
            }
            else if (name == "SourcePort")
            {
                connection.SourcePort = StringToInt(value);
                return;
            }
        }

        /// <summary>
        /// Destination, ID and Source are stored as raw text. ID is kept as a string here, while
        /// ConnectionPlayListItem parses its identifiers through StringToGuid.
        /// </summary>
        private static void PortForwardLoadString(PortForward connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "Destination")
            {
                connection.Destination = value;
                return;
            }
            else if (name == "ID")
            {
                connection.ID = value;
                return;
            }
            else if (name == "Source")
            {
                connection.Source = value;
                return;
            }
        }

        /// <summary>
        /// Example trace: with the reader on &lt;PortForward&gt;, Read() moves to a
        /// &lt;SourcePort&gt;3389&lt;/SourcePort&gt; child. If the table classifies SourcePort as
        /// Int, PortForwardLoadInt reads "3389" and stores the converted value. Reading continues
        /// until &lt;/PortForward&gt; sets the flag.
        /// </summary>
        private static void PortForwardLoad(XmlReader reader, PortForward connection, string nodeName = nameof(PortForward))
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            bool connectionEnd = false;
            while (!connectionEnd && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // All three kinds handled here map to setters in this file. A name the
                        // table classifies as Bool or Guid would fall to the default branch.
                        switch (GetPropertyType(_connectionLoaderPropertyType_PortForward, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Enum:
                                PortForwardLoadEnum(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                PortForwardLoadInt(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                PortForwardLoadString(connection, reader);
                                break;
                            default:
                                WarningMessageOldFormat(reader.Name);
                                reader.Skip();
                                break;
                        }

                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == nodeName) // we are at the end of the node
                        {
                            connectionEnd = true;
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the two bool flags of CredentialModeInfo, each converted by StringToBool. The
        /// text accepted as true or false is decided by that helper, not here.
        /// </summary>
        private static void CredentialModeInfoLoadBool(CredentialModeInfo connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "AllowCredentialsToToolsAddOn")
            {
                connection.AllowCredentialsToToolsAddOn = StringToBool(value);
                return;
            }
            else if (name == "PromptForCredentials")
            {
                connection.PromptForCredentials = StringToBool(value);
                return;
            }
        }

        /// <summary>
        /// CredentialSource is the only enum property set here. Its converted value is stored as it
        /// comes back, before any string fields that may be read later.
        /// </summary>
        private static void CredentialModeInfoLoadEnum(CredentialModeInfo connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "CredentialSource")
            {
                connection.CredentialSource = StringToEnum<CredentialSourceMode>(value);
                return;
            }
        }

        /// <summary>
        /// Seven string properties share this setter. SafePassword is assigned exactly as read,
        /// with no decoding or transformation in this method, so any protection of the stored text
        /// is handled elsewhere. A duplicated element overwrites the earlier value, because each
        /// occurrence is assigned in document order.
        /// </summary>
        private static void CredentialModeInfoLoadString(CredentialModeInfo connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "CredentialConnectionGroup")
            {
                connection.CredentialConnectionGroup = value;
                return;
            }
            else if (name == "CredentialConnectionID")
            {
                connection.CredentialConnectionID = value;
                return;
            }
            else if (name == "CredentialDynamicDescription")
            {
                connection.CredentialDynamicDescription = value;
                return;
            }
            else if (name == "CredentialDynamicValue")
            {
                connection.CredentialDynamicValue = value;
                return;
            }
            else if (name == "Domain")
            {
                connection.Domain = value;
                return;
            }
            else if (name == "SafePassword")
            {
                connection.SafePassword = value;
                return;
            }
            else if (name == "UserName")
            {
                connection.UserName = value;
                return;
            }
        }

        /// <summary>
        /// Loads CredentialModeInfo with Bool, Enum and String children. It uses the same
        /// empty-element guard and end-tag test as the other loaders, so it can be nested inside a
        /// parent loader that calls it with the reader on the start element.
        /// </summary>
        private static void CredentialModeInfoLoad(XmlReader reader, CredentialModeInfo connection, string nodeName = nameof(CredentialModeInfo))
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            bool connectionEnd = false;
            while (!connectionEnd && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (GetPropertyType(_connectionLoaderPropertyType_CredentialModeInfo, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                CredentialModeInfoLoadBool(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                CredentialModeInfoLoadEnum(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                CredentialModeInfoLoadString(connection, reader);
                                break;
                            default:
                                WarningMessageOldFormat(reader.Name);
                                reader.Skip();
                                break;
                        }

                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == nodeName) // we are at the end of the node
                        {
                            connectionEnd = true;
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Five bool switches of VPNConnectionCommand, each through StringToBool. An unmatched name
        /// is consumed without effect.
        /// </summary>
        private static void VPNConnectionCommandLoadBool(VPNConnectionCommand connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "IsAfterConnectCommandEnabled")
            {
                connection.IsAfterConnectCommandEnabled = StringToBool(value);
                return;
            }
            else if (name == "IsBeforeDisconnectCommandEnabled")
            {
                connection.IsBeforeDisconnectCommandEnabled = StringToBool(value);
                return;
            }
            else if (name == "RouteIsGatewayVpnIp")
            {
                connection.RouteIsGatewayVpnIp = StringToBool(value);
                return;
            }
            else if (name == "RunAsAdmin")
            {
                connection.RunAsAdmin = StringToBool(value);
                return;
            }
            else if (name == "RunIn64Bits")
            {
                connection.RunIn64Bits = StringToBool(value);
                return;
            }
        }

        /// <summary>
        /// The VPNConnectionCommandType element is converted with the generic StringToEnum over the
        /// enum of the same name. The property and its enum type share the name as written.
        /// </summary>
        private static void VPNConnectionCommandLoadEnum(VPNConnectionCommand connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "VPNConnectionCommandType")
            {
                connection.VPNConnectionCommandType = StringToEnum<VPNConnectionCommandType>(value);
                return;
            }
        }

        /// <summary>
        /// Delay is read as an int through StringToInt. No unit or bounds are applied in this
        /// method.
        /// </summary>
        private static void VPNConnectionCommandLoadInt(VPNConnectionCommand connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "Delay")
            {
                connection.Delay = StringToInt(value);
                return;
            }
        }

        /// <summary>
        /// Eight string properties, including the route settings. RouteMetric is stored as text
        /// rather than converted, so any numeric check on it has to happen where it is used.
        /// </summary>
        private static void VPNConnectionCommandLoadString(VPNConnectionCommand connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "AfterConnect")
            {
                connection.AfterConnect = value;
                return;
            }
            else if (name == "BeforeDisconnect")
            {
                connection.BeforeDisconnect = value;
                return;
            }
            else if (name == "Name")
            {
                connection.Name = value;
                return;
            }
            else if (name == "RouteGateway")
            {
                connection.RouteGateway = value;
                return;
            }
            else if (name == "RouteIP")
            {
                connection.RouteIP = value;
                return;
            }
            else if (name == "RouteInterface")
            {
                connection.RouteInterface = value;
                return;
            }
            else if (name == "RouteMask")
            {
                connection.RouteMask = value;
                return;
            }
            else if (name == "RouteMetric")
            {
                connection.RouteMetric = value;
                return;
            }
        }

        /// <summary>
        /// This is the only loader in this file that dispatches all four kinds (Bool, Enum, Int and
        /// String). Apart from that it follows the same loop and end-tag rule as the loaders above.
        /// </summary>
        private static void VPNConnectionCommandLoad(XmlReader reader, VPNConnectionCommand connection, string nodeName = nameof(VPNConnectionCommand))
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            bool connectionEnd = false;
            while (!connectionEnd && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (GetPropertyType(_connectionLoaderPropertyType_VPNConnectionCommand, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                VPNConnectionCommandLoadBool(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                VPNConnectionCommandLoadEnum(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                VPNConnectionCommandLoadInt(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                VPNConnectionCommandLoadString(connection, reader);
                                break;
                            default:
                                WarningMessageOldFormat(reader.Name);
                                reader.Skip();
                                break;
                        }

                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == nodeName) // we are at the end of the node
                        {
                            connectionEnd = true;
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// IsProtected is the only bool of PasswordListCustomValue, converted by StringToBool.
        /// </summary>
        private static void PasswordListCustomValueLoadBool(PasswordListCustomValue connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "IsProtected")
            {
                connection.IsProtected = StringToBool(value);
                return;
            }
        }

        /// <summary>
        /// Name and SafeValue are copied as raw text. SafeValue is not transformed here, in the
        /// same way as SafePassword above.
        /// </summary>
        private static void PasswordListCustomValueLoadString(PasswordListCustomValue connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "Name")
            {
                connection.Name = value;
                return;
            }
            else if (name == "SafeValue")
            {
                connection.SafeValue = value;
                return;
            }
        }

        /// <summary>
        /// Loads PasswordListCustomValue from Bool and String children. Int or Enum classifications
        /// from the table are treated as unknown and skipped with a warning.
        /// </summary>
        private static void PasswordListCustomValueLoad(XmlReader reader, PasswordListCustomValue connection, string nodeName = nameof(PasswordListCustomValue))
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            bool connectionEnd = false;
            while (!connectionEnd && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (GetPropertyType(_connectionLoaderPropertyType_PasswordListCustomValue, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                PasswordListCustomValueLoadBool(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                PasswordListCustomValueLoadString(connection, reader);
                                break;
                            default:
                                WarningMessageOldFormat(reader.Name);
                                reader.Skip();
                                break;
                        }

                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == nodeName) // we are at the end of the node
                        {
                            connectionEnd = true;
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// OpenConnectionMode is converted with StringToEnum&lt;OpenConnectionMode&gt;. Other names
        /// reaching this setter are read and ignored.
        /// </summary>
        private static void ConnectionPlayListItemLoadEnum(ConnectionPlayListItem connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "OpenConnectionMode")
            {
                connection.OpenConnectionMode = StringToEnum<OpenConnectionMode>(value);
                return;
            }
        }

        /// <summary>
        /// ConnectionID and DataSourceID are parsed with StringToGuid rather than kept as strings.
        /// For example, text in the standard hyphenated Guid form becomes the matching Guid value.
        /// </summary>
        private static void ConnectionPlayListItemLoadGuid(ConnectionPlayListItem connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "ConnectionID")
            {
                connection.ConnectionID = StringToGuid(value);
                return;
            }
            else if (name == "DataSourceID")
            {
                connection.DataSourceID = StringToGuid(value);
                return;
            }
        }

        /// <summary>
        /// GroupMain is the only string property this setter assigns. Other names classified as
        /// String for ConnectionPlayListItem still have their content consumed, so the reader stays
        /// aligned.
        /// </summary>
        private static void ConnectionPlayListItemLoadString(ConnectionPlayListItem connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == "GroupMain")
            {
                connection.GroupMain = value;
                return;
            }
        }
    }
}
