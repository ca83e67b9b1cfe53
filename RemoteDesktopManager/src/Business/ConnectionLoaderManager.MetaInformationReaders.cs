/*
 * Reads connection metadata, PCAnywhere connection fields and playlist data from an XML stream
 * into in-memory objects. LoadMetaInformation and LoadConnection walk the child elements of their
 * container element, classify each element name with GetPropertyType, and dispatch to a typed
 * reader that assigns a property by matching the element name, stopping at the container's end
 * tag. Both loops share one rule: a handler that consumes a whole element leaves the reader on the
 * next node, and a readerAdvanced flag keeps the loop from calling Read again and skipping that
 * node. Elements whose kind the loop doesn't handle are logged and skipped. Playlist loading
 * reuses or creates a ConnectionPlayList and hands off to ReadConnectionPlayList.
 */
using System;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Assigns one string-valued metadata property by comparing the current element's name with
        /// a fixed set of names, using ordinal, case-sensitive equality, so "address" would not
        /// match "Address". The caller must position the reader on a start element. An element
        /// whose name matches none of the checks still has its content consumed, and its value is
        /// dropped without being logged.
        /// </summary>
        private static void LoadMetaInformationProperties(ConnectionMetaInformation installedConnection, XmlReader reader)
        {
            // The name must be captured first because ReadElementContentAsString moves the reader
            // past the end tag, after which reader.Name describes the following node instead.
            string propertyName = reader.Name;
            // An empty element such as <Notes/> yields an empty string, so the property becomes ""
            // rather than null; an element containing child elements makes this call throw an
            // XmlException.
            string value = reader.ReadElementContentAsString();
            if (propertyName == "Address")
            {
                installedConnection.Address = value;
                return;
            }
            if (propertyName == "Architecture")
            {
                installedConnection.Architecture = value;
                return;
            }
            if (propertyName == "AssetTag")
            {
                installedConnection.AssetTag = value;
                return;
            }
            if (propertyName == "BirthdayDateTimeString")
            {
                installedConnection.BirthdayDateTimeString = value;
                return;
            }
            if (propertyName == "Blade")
            {
                installedConnection.Blade = value;
                return;
            }
            if (propertyName == "BladeDetails")
            {
                installedConnection.BladeDetails = value;
                return;
            }
            if (propertyName == "Cell")
            {
                installedConnection.Cell = value;
                return;
            }
            if (propertyName == "City")
            {
                installedConnection.City = value;
                return;
            }
            if (propertyName == "Company")
            {
                installedConnection.Company = value;
                return;
            }
            if (propertyName == "ConnectionSubType")
            {
                installedConnection.ConnectionSubType = value;
                return;
            }
            if (propertyName == "ContactDomain")
            {
                installedConnection.ContactDomain = value;
                return;
            }
            if (propertyName == "ContactLinkID")
            {
                installedConnection.ContactLinkID = value;
                return;
            }
            if (propertyName == "ContactUsername")
            {
                installedConnection.ContactUsername = value;
                return;
            }
            if (propertyName == "Country")
            {
                installedConnection.Country = value;
                return;
            }
            if (propertyName == "Cpu")
            {
                installedConnection.Cpu = value;
                return;
            }
            if (propertyName == "CustomerNumber")
            {
                installedConnection.CustomerNumber = value;
                return;
            }
            if (propertyName == "CustomerNumberLabel")
            {
                installedConnection.CustomerNumberLabel = value;
                return;
            }
            if (propertyName == "CustomField1Title")
            {
                installedConnection.CustomField1Title = value;
                return;
            }
            if (propertyName == "CustomField1Value")
            {
                installedConnection.CustomField1Value = value;
                return;
            }
            if (propertyName == "CustomField2Title")
            {
                installedConnection.CustomField2Title = value;
                return;
            }
            if (propertyName == "CustomField2Value")
            {
                installedConnection.CustomField2Value = value;
                return;
            }
            if (propertyName == "CustomField3Title")
            {
                installedConnection.CustomField3Title = value;
                return;
            }
            if (propertyName == "CustomField3Value")
            {
                installedConnection.CustomField3Value = value;
                return;
            }
            if (propertyName == "CustomField4Title")
            {
                installedConnection.CustomField4Title = value;
                return;
            }
            if (propertyName == "CustomField4Value")
            {
                installedConnection.CustomField4Value = value;
                return;
            }
            if (propertyName == "CustomField5Title")
            {
                installedConnection.CustomField5Title = value;
                return;
            }
            if (propertyName == "CustomField5Value")
            {
                installedConnection.CustomField5Value = value;
                return;
            }
            if (propertyName == "Domain")
            {
                installedConnection.Domain = value;
                return;
            }
            if (propertyName == "Drives")
            {
                installedConnection.Drives = value;
                return;
            }
            if (propertyName == "Email")
            {
                installedConnection.Email = value;
                return;
            }
            if (propertyName == "Fax")
            {
                installedConnection.Fax = value;
                return;
            }
            if (propertyName == "FirstName")
            {
                installedConnection.FirstName = value;
                return;
            }
            if (propertyName == "Hardware")
            {
                installedConnection.Hardware = value;
                return;
            }
            if (propertyName == "HypervisorParentID")
            {
                installedConnection.HypervisorParentID = value;
                return;
            }
            if (propertyName == "HypervisorParentName")
            {
                installedConnection.HypervisorParentName = value;
                return;
            }
            if (propertyName == "IP")
            {
                installedConnection.IP = value;
                return;
            }
            if (propertyName == "Keywords")
            {
                installedConnection.Keywords = value;
                return;
            }
            if (propertyName == "LastName")
            {
                installedConnection.LastName = value;
                return;
            }
            if (propertyName == "MAC")
            {
                installedConnection.MAC = value;
                return;
            }
            if (propertyName == "MachineName")
            {
                installedConnection.MachineName = value;
                return;
            }
            if (propertyName == "Manufacturer")
            {
                installedConnection.Manufacturer = value;
                return;
            }
            if (propertyName == "Memory")
            {
                installedConnection.Memory = value;
                return;
            }
            if (propertyName == "MiddleName")
            {
                installedConnection.MiddleName = value;
                return;
            }
            if (propertyName == "ModelInformation")
            {
                installedConnection.ModelInformation = value;
                return;
            }
            if (propertyName == "Monitors")
            {
                installedConnection.Monitors = value;
                return;
            }
            if (propertyName == "Notes")
            {
                installedConnection.Notes = value;
                return;
            }
            if (propertyName == "OS")
            {
                installedConnection.OS = value;
                return;
            }
            if (propertyName == "Phone")
            {
                installedConnection.Phone = value;
                return;
            }
            if (propertyName == "Prefix")
            {
                installedConnection.Prefix = value;
                return;
            }
            if (propertyName == "Rack")
            {
                installedConnection.Rack = value;
                return;
            }
            // The text is stored exactly as read; nothing in this method transforms or decodes it.
            if (propertyName == "SafeContactPassword")
            {
                installedConnection.SafeContactPassword = value;
                return;
            }
            if (propertyName == "SafePasswordHistory")
            {
                installedConnection.SafePasswordHistory = value;
                return;
            }
            if (propertyName == "SerialNumber")
            {
                installedConnection.SerialNumber = value;
                return;
            }
            if (propertyName == "ServerHomePageUrl")
            {
                installedConnection.ServerHomePageUrl = value;
                return;
            }
            if (propertyName == "ServerRemoteManagementUrl")
            {
                installedConnection.ServerRemoteManagementUrl = value;
                return;
            }
            if (propertyName == "ServerRemoteManagementUrlLabelOverride")
            {
                installedConnection.ServerRemoteManagementUrlLabelOverride = value;
                return;
            }
            if (propertyName == "ServiceTag")
            {
                installedConnection.ServiceTag = value;
                return;
            }
            if (propertyName == "Site")
            {
                installedConnection.Site = value;
                return;
            }
            if (propertyName == "Skype")
            {
                installedConnection.Skype = value;
                return;
            }
            if (propertyName == "Softwares")
            {
                installedConnection.Softwares = value;
                return;
            }
            if (propertyName == "State")
            {
                installedConnection.State = value;
                return;
            }
            if (propertyName == "SupportServiceLevel")
            {
                installedConnection.SupportServiceLevel = value;
                return;
            }
            if (propertyName == "Title")
            {
                installedConnection.Title = value;
                return;
            }
            if (propertyName == "Vendor")
            {
                installedConnection.Vendor = value;
                return;
            }
            if (propertyName == "VendorLinkID")
            {
                installedConnection.VendorLinkID = value;
                return;
            }
            if (propertyName == "Version")
            {
                installedConnection.Version = value;
                return;
            }
            if (propertyName == "VirtualMachineName")
            {
                installedConnection.VirtualMachineName = value;
                return;
            }
            if (propertyName == "VirtualMachineType")
            {
                installedConnection.VirtualMachineType = value;
                return;
            }
            if (propertyName == "Website")
            {
                installedConnection.Website = value;
                return;
            }
            if (propertyName == "WorkPhone")
            {
                installedConnection.WorkPhone = value;
                return;
            }
            if (propertyName == "ZipCode")
            {
                installedConnection.ZipCode = value;
                return;
            }

        }

        /// <summary>
        /// Assigns one of the two string-array metadata properties. The values are read before the
        /// name is checked, so the element is consumed even when its name matches neither property,
        /// and a match replaces any array the property held before.
        /// </summary>
        private static void LoadMetaInformationArrays(ConnectionMetaInformation installedConnection, XmlReader reader)
        {
            string propertyName = reader.Name;
            string[] values = ReadMultivaluedString(reader);
            if (propertyName == "CustomServerFeatureRoles")
            {
                installedConnection.CustomServerFeatureRoles = values;
                return;
            }
            if (propertyName == "ServerFeatureRoles")
            {
                installedConnection.ServerFeatureRoles = values;
                return;
            }
        }

        /// <summary>
        /// Assigns one of four nullable date properties. Empty content clears the property; for
        /// example, &lt;Warranty/&gt; or &lt;Warranty&gt;&lt;/Warranty&gt; both set Warranty to
        /// null. Any other text, including whitespace such as " ", is not empty to IsNullOrEmpty
        /// and goes to ParseDateTime.
        /// </summary>
        private static void LoadMetaInformationNullableDateProperty(ConnectionMetaInformation installedConnection, XmlReader reader)
        {
            string propertyName = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (propertyName == "Expiration")
            {
                if (string.IsNullOrEmpty(value))
                {
                    installedConnection.Expiration = null;
                    return;
                }
                installedConnection.Expiration = ParseDateTime(value);
                return;
            }
            if (propertyName == "LastLoadFromInventoryDate")
            {
                if (string.IsNullOrEmpty(value))
                {
                    installedConnection.LastLoadFromInventoryDate = null;
                    return;
                }
                installedConnection.LastLoadFromInventoryDate = ParseDateTime(value);
                return;
            }
            if (propertyName == "PurchaseDate")
            {
                if (string.IsNullOrEmpty(value))
                {
                    installedConnection.PurchaseDate = null;
                    return;
                }
                installedConnection.PurchaseDate = ParseDateTime(value);
                return;
            }
            if (propertyName == "Warranty")
            {
                if (string.IsNullOrEmpty(value))
                {
                    installedConnection.Warranty = null;
                    return;
                }
                installedConnection.Warranty = ParseDateTime(value);
                return;
            }
        }

        /// <summary>
        /// Handles elements classified as complex. Unlike the other handlers, this one can return
        /// without moving the reader, which is why the calling loop does not treat a complex
        /// element as already consumed.
        /// </summary>
        private static void LoadMetaInformationComplexProperty(ConnectionMetaInformation installedConnection, XmlReader reader)
        {
            //skip unspecified xml
            if (reader.IsEmptyElement)
                return;

            // Only PasswordHistory is read here. For any other complex name the reader stays on
            // the start tag, so the loop's next Read enters that element's children, and each
            // child is then classified on its own.
            if (reader.Name == "PasswordHistory")
            {
                installedConnection.PasswordHistory = ReadPasswordHistory(reader);
                return;
            }
        }

        /// <summary>
        /// Fills installedConnection from the children of the element named elementName. The reader
        /// must be on that container's start tag. The loop ends when it meets an end tag with that
        /// name, or when Read returns false at the end of the stream.
        /// </summary>
        private static void LoadMetaInformation(XmlReader reader, ConnectionMetaInformation installedConnection, string elementName = "ConnectionMetaInformation")
        {
            // An empty container such as <ConnectionMetaInformation/> has no children and no
            // separate end tag, so looping here would read past it into the next sibling.
            if (reader.IsEmptyElement)
                return;

            bool metaInformationLoadComplete = false;
            bool readerAdvanced = false;
            // The || short-circuits: Read runs only when the previous handler has not already
            // moved the reader, so the node a handler stops on is not lost.
            while (!metaInformationLoadComplete && (readerAdvanced || reader.Read()))
            {
                // The flag is reset at the start of each pass so it describes only how the current
                // node was handled.
                readerAdvanced = false;
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // GetPropertyType maps the element name to a ConnectionLoaderPropertyType,
                        // and the case below that matches this kind selects the handler.
                        var type = GetPropertyType(c94540b16656c1d97fc9f4533fb967068, reader.Name);

                        switch (type)
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                LoadMetaInformationBoolProperty(installedConnection, reader);
                                break;

                            case ConnectionLoaderPropertyType.Enum:
                                LoadMetaInformationEnumProperty(installedConnection, reader);
                                break;

                            case ConnectionLoaderPropertyType.Int:
                                LoadMetaInformationIntProperty(installedConnection, reader);
                                break;

                            case ConnectionLoaderPropertyType.NullableDateTime:
                                LoadMetaInformationNullableDateProperty(installedConnection, reader);
                                break;

                            case ConnectionLoaderPropertyType.Complex:
                                LoadMetaInformationComplexProperty(installedConnection, reader);
                                break;

                            case ConnectionLoaderPropertyType.StringArray:
                                LoadMetaInformationArrays(installedConnection, reader);
                                break;

                            case ConnectionLoaderPropertyType.String:
                                LoadMetaInformationProperties(installedConnection, reader);
                                break;

                            // Skip moves past the whole unknown element, including any children,
                            // and lands on the next node. That is why this path also counts as
                            // advanced.
                            default:
                                LogUnknownProperties(reader.Name);
                                reader.Skip();
                                break;
                        }

                        // Every handler but the complex one consumes the element and leaves the
                        // reader on the following node, which must be processed without another
                        // Read. The complex one stops on the element's end tag or stays on it.
                        readerAdvanced = type != ConnectionLoaderPropertyType.Complex;
                        break;
                    // End tags with other names, such as those closing the children of a complex
                    // element that was entered, fall through without effect.
                    case XmlNodeType.EndElement:
                        if (reader.Name == elementName)
                        {
                            metaInformationLoadComplete = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Assigns FileName or Host on a PCAnywhere connection. The name is read before the content
        /// for the same reason as in LoadMetaInformationProperties. Any other name has its content
        /// consumed and discarded.
        /// </summary>
        private static void LoadConnectionProperty(PCAnywhereConnection installedConnection, XmlReader reader)
        {
            string propertyName = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (propertyName == "FileName")
            {
                installedConnection.FileName = value;
                return;
            }
            if (propertyName == "Host")
            {
                installedConnection.Host = value;
                return;
            }
            return;
        }

        /// <summary>
        /// Uses the same loop shape as LoadMetaInformation, but only the String kind is accepted.
        /// Every other element is logged and skipped, so each element path leaves the reader past
        /// the element and no path needs a fresh Read.
        /// </summary>
        private static void LoadConnection(XmlReader reader, PCAnywhereConnection installedConnection, string elementName = "PCAnywhereConnection")
        {
            // An empty <PCAnywhereConnection/> leaves installedConnection as it was.
            if (reader.IsEmptyElement)
                return;

            bool loadingComplete = false;
            bool readerAdvanced = false;
            while (!loadingComplete && (readerAdvanced || reader.Read()))
            {
                readerAdvanced = false;
                var nodeType = reader.NodeType;
                switch (nodeType)
                {
                    case XmlNodeType.Element:
                        ConnectionLoaderPropertyType type =
                            GetPropertyType(c613602e30503ac032fc0bb31fa46ea4c, reader.Name);

                        if (type == ConnectionLoaderPropertyType.String)
                        {
                            LoadConnectionProperty(installedConnection,
                                reader);
                        }
                        else
                        {
                            LogUnknownProperties(reader.Name);
                            reader.Skip();
                        }

                        // Both branches leave the reader on the node after the element.
                        readerAdvanced = true;
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        // The load stops only on the end tag named elementName. Other end tags met
                        // on the way do not stop it.
                        if (reader.Name == elementName)
                        {
                            loadingComplete = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the playlist to store for a Connections element. For a non-empty element, an
        /// existing list is reused so that ReadConnectionPlayList fills it in place; otherwise a
        /// new one is created.
        /// </summary>
        private static ConnectionPlayList LoadConnectionPlayList(XmlReader reader, ConnectionPlayList connectionPlayList)
        {
            // An empty element returns null instead of the list passed in. When called from
            // LoadPlayGroup this branch is not reached, because that method returns early on an
            // empty element first.
            if (reader.IsEmptyElement)
            {
                return null;
            }
            else
            {
                if (connectionPlayList == null)
                {
                    connectionPlayList = new ConnectionPlayList();
                }
                // "Connections" is the end-tag name at which ReadConnectionPlayList is expected to
                // stop reading this element.
                ReadConnectionPlayList(reader, connectionPlayList, "Connections");
            }

            return connectionPlayList;
        }


        /// <summary>
        /// Only DataSourceConnectionSource is recognized, and its text is converted through
        /// ParseEnum; any other element's content is consumed and ignored.
        /// </summary>
        private static void LoadPlaylistProperty(PlayListConnection installedConnection, XmlReader reader)
        {
            string propertyName = reader.Name;
            string value = reader.ReadElementContentAsString();
           
            // As in the other readers, the name was captured before ReadElementContentAsString
            // because that call moves the reader off the element.
            if (propertyName == "DataSourceConnectionSource")
            {
                installedConnection.DataSourceConnectionSource = ParseEnum<DataSourceConnectionSource>(value);
                return;
            }
        }

        /// <summary>
        /// Loads the nested playlist of a playlist connection. An empty element returns before
        /// anything is assigned, so an existing ConnectionPlayList survives &lt;Connections/&gt;
        /// unchanged.
        /// </summary>
        private static void LoadPlayGroup(PlayListConnection installedConnection, XmlReader reader)
        {
            if (reader.IsEmptyElement)
                return;

            // Elements with any other name return without moving the reader.
            if (reader.Name == "Connections")
            {
                // The existing list, if any, is passed in so that it is filled rather than
                // replaced; the property is set to the returned list, which is new only when there
                // was no list before.
                installedConnection.ConnectionPlayList = LoadConnectionPlayList(reader, installedConnection.ConnectionPlayList);
                return;
            }
        }
    }
}
