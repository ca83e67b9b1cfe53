using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        #region Property tables
        // Filled by InitializeConnectionPropertyTypes, InitializeSecondaryPropertyTypes and InitializeNestedPropertyTypes.
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c94540b16656c1d97fc9f4533fb967068 = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c613602e30503ac032fc0bb31fa46ea4c = new Dictionary<string, ConnectionLoaderPropertyType>();
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c7e26470dfbc2c0f0897fa09ff1e524af = new Dictionary<string, ConnectionLoaderPropertyType>();

        // The element names each typed reader of DataReportParameter, PasswordHistory, ConnectionPlayList,
        // HandbookStyleSheet, HandbookTemplate and DataSourcePermission handles.
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c3ddaaa9d78efb3b1ffc9ef6f043b1efa = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "ParameterDataType", ConnectionLoaderPropertyType.Enum },
            { "ParameterNumber", ConnectionLoaderPropertyType.Int },
            { "ParameterLabel", ConnectionLoaderPropertyType.String },
            { "ParameterName", ConnectionLoaderPropertyType.String },
            { "SafeParamDefault", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c33eec198decd912fcbaf0cfaf3c5d235 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "ItemID", ConnectionLoaderPropertyType.String },
            { "LoggedModifiedBy", ConnectionLoaderPropertyType.String },
            { "ModifiedBy", ConnectionLoaderPropertyType.String },
            { "ModifiedDateTimeString", ConnectionLoaderPropertyType.String },
            { "SafePassword", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cf712ffcdb558d578074fd6b54030c1e1 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "Image", ConnectionLoaderPropertyType.ByteArray },
            { "MacroExecutionMode", ConnectionLoaderPropertyType.Enum },
            { "WaitTime", ConnectionLoaderPropertyType.Int },
            { "List", ConnectionLoaderPropertyType.Complex },
            { "Description", ConnectionLoaderPropertyType.String },
            { "ImageMD5", ConnectionLoaderPropertyType.String },
            { "ImageName", ConnectionLoaderPropertyType.String },
            { "Name", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c156e6e977e78b2328ec3378effcfade7 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "Data", ConnectionLoaderPropertyType.String },
            { "ID", ConnectionLoaderPropertyType.String },
            { "Name", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c9ab5fc49ba6490a7d02ec4b00a9472a4 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "SortPriority", ConnectionLoaderPropertyType.Int },
            { "Data", ConnectionLoaderPropertyType.String },
            { "ID", ConnectionLoaderPropertyType.String },
            { "Name", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c4970fcdffc5256b14ce69b24ed6d9cca = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "DataSourcePermissionDefaultValue", ConnectionLoaderPropertyType.Bool },
            { "DataSourcePermissionValue", ConnectionLoaderPropertyType.Enum },
            { "Override", ConnectionLoaderPropertyType.Enum },
            { "Right", ConnectionLoaderPropertyType.Enum },
            { "RoleValues", ConnectionLoaderPropertyType.String },
        };
        #endregion

        #region Lookups and conversions
        /// <summary>
        /// The kind registered for the element name; Undefined for a name the table doesn't hold.
        /// </summary>
        private static ConnectionLoaderPropertyType GetPropertyType(Dictionary<string, ConnectionLoaderPropertyType> table, string name)
        {
            return table.TryGetValue(name, out var type) ? type : ConnectionLoaderPropertyType.Undefined;
        }

        private static ConnectionLoaderPropertyType TryGet(Dictionary<string, ConnectionLoaderPropertyType> table, string name)
        {
            return GetPropertyType(table, name);
        }

        /// <summary>
        /// Lenient: the member's name (case ignored) or number; anything else gives the default member.
        /// </summary>
        private static T ToEnum<T>(string value) where T : struct, Enum
        {
            return value.ToEnum<T>();
        }

        /// <summary>
        /// Strict: text that names no member throws.
        /// </summary>
        private static T ParseEnum<T>(string value) where T : struct, Enum
        {
            return Enum.Parse<T>(value, true);
        }

        private static int ToInt(string value)
        {
            return StringUtils.ToInt(value);
        }

        /// <summary>
        /// "true" (case ignored) or "1"; anything else is false.
        /// </summary>
        private static bool ToBool(string value)
        {
            return bool.TryParse(value, out var result) ? result : value == "1";
        }

        /// <summary>
        /// The XML date form the entries are saved in; malformed text throws.
        /// </summary>
        private static DateTime ParseDateTime(string value)
        {
            return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind);
        }

        /// <summary>
        /// Base64 text; empty text gives null.
        /// </summary>
        private static byte[] ToByteArray(string value)
        {
            return string.IsNullOrEmpty(value) ? null : Convert.FromBase64String(value);
        }

        /// <summary>
        /// The text of each child element of the current element, in order; the reader ends past the
        /// element's end tag.
        /// </summary>
        private static string[] ReadMultivaluedString(XmlReader reader)
        {
            var values = new List<string>();
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return values.ToArray();
            }

            reader.Read();
            while (reader.NodeType != XmlNodeType.EndElement && !reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    values.Add(reader.ReadElementContentAsString());
                }
                else
                {
                    reader.Read();
                }
            }
            reader.Read();
            return values.ToArray();
        }

        private static void LogUnknownProperties(string name)
        {
            LogManager.LogDebug("Unknown property " + name, DebugLevel.LoadConnectionsDetailed);
        }

        private static void _LogUnhandledElement(string name)
        {
            LogUnknownProperties(name);
        }
        #endregion

        #region ConnectionPlayListItem
        /// <summary>
        /// Fills the loader's name tables once, before the first read.
        /// </summary>
        static ConnectionLoaderManager()
        {
            InitializeConnectionPropertyTypes();
            InitializeSecondaryPropertyTypes();
            InitializeNestedPropertyTypes();
            ResetDictionaryXmlReadertoConnectionLoaderProperty();
            InitializePieceTables();
        }

        /// <summary>
        /// The names a play list item is saved under (Index is not saved).
        /// </summary>
        private static void AddDictionaryXmlReaderEntriesPart1()
        {
            DictionaryXmlReaderToConnectionType.Add(nameof(ConnectionPlayListItem.ConnectionID), ConnectionLoaderPropertyType.Guid);
            DictionaryXmlReaderToConnectionType.Add(nameof(ConnectionPlayListItem.DataSourceID), ConnectionLoaderPropertyType.Guid);
            DictionaryXmlReaderToConnectionType.Add(nameof(ConnectionPlayListItem.GroupMain), ConnectionLoaderPropertyType.String);
            DictionaryXmlReaderToConnectionType.Add(nameof(ConnectionPlayListItem.OpenConnectionMode), ConnectionLoaderPropertyType.Enum);
        }

        // The other setup steps hold no names: the play list item's are all in the first.
        private static void AddDictionaryXmlReaderEntriesPart2() { }
        private static void AddDictionaryXmlReaderEntriesPart3() { }
        private static void AddDictionaryXmlReaderEntriesPart4() { }
        private static void AddDictionaryXmlReaderEntriesPart5() { }
        private static void AddDictionaryXmlReaderEntriesPart6() { }
        private static void AddDictionaryXmlReaderEntriesPart7() { }
        private static void AddDictionaryXmlReaderEntriesPart8() { }
        private static void AddDictionaryXmlReaderEntriesPart9() { }
        private static void AddDictionaryXmlReaderEntriesPart10() { }
        private static void AddDictionaryXmlReaderEntriesPart11() { }
        private static void AddDictionaryXmlReaderEntriesPart12() { }
        private static void AddDictionaryXmlReaderEntriesPart13() { }
        private static void AddDictionaryXmlReaderEntriesPart14() { }
        private static void AddDictionaryXmlReaderEntriesPart15() { }
        private static void AddDictionaryXmlReaderEntriesPart16() { }
        private static void AddDictionaryXmlReaderEntriesPart17() { }
        private static void AddDictionaryXmlReaderEntriesPart18() { }
        private static void AddDictionaryXmlReaderEntriesPart19() { }
        private static void AddDictionaryXmlReaderEntriesPart20() { }
        private static void AddDictionaryXmlReaderEntriesPart21() { }
        private static void AddDictionaryXmlReaderEntriesPart22() { }
        private static void AddDictionaryXmlReaderEntriesPart23() { }
        private static void AddDictionaryXmlReaderEntriesPart24() { }
        private static void AddDictionaryXmlReaderEntriesPart25() { }
        private static void AddDictionaryXmlReaderEntriesPart26() { }
        private static void AddDictionaryXmlReaderEntriesPart27() { }
        private static void AddDictionaryXmlReaderEntriesPart28() { }
        private static void AddDictionaryXmlReaderEntriesPart29() { }
        private static void AddDictionaryXmlReaderEntriesPart30() { }
        private static void AddDictionaryXmlReaderEntriesPart31() { }
        private static void AddDictionaryXmlReaderEntriesPart32() { }
        private static void AddDictionaryXmlReaderEntriesPart33() { }
        private static void AddDictionaryXmlReaderEntriesPart34() { }
        private static void AddDictionaryXmlReaderEntriesPart35() { }
        private static void AddDictionaryXmlReaderEntriesPart36() { }
        private static void AddDictionaryXmlReaderEntriesPart37() { }
        private static void AddDictionaryXmlReaderEntriesPart38() { }
        private static void AddDictionaryXmlReaderEntriesPart39() { }
        private static void AddDictionaryXmlReaderEntriesPart40() { }
        private static void AddDictionaryXmlReaderEntriesPart41() { }
        private static void AddDictionaryXmlReaderEntriesPart42() { }
        private static void AddDictionaryXmlReaderEntriesPart43() { }
        private static void AddDictionaryXmlReaderEntriesPart44() { }
        private static void AddDictionaryXmlReaderEntriesPart45() { }
        private static void AddDictionaryXmlReaderEntriesPart46() { }
        private static void AddDictionaryXmlReaderEntriesPart47() { }
        private static void AddDictionaryXmlReaderEntriesPart48() { }
        private static void AddDictionaryXmlReaderEntriesPart49() { }
        private static void AddDictionaryXmlReaderEntriesPart50() { }
        private static void AddDictionaryXmlReaderEntriesPart51() { }
        private static void AddDictionaryXmlReaderEntriesPart52() { }
        private static void AddDictionaryXmlReaderEntriesPart53() { }
        private static void AddDictionaryXmlReaderEntriesPart54() { }
        private static void AddDictionaryXmlReaderEntriesPart55() { }
        private static void AddDictionaryXmlReaderEntriesPart56() { }
        private static void AddDictionaryXmlReaderEntriesPart57() { }
        private static void AddDictionaryXmlReaderEntriesPart58() { }
        private static void AddDictionaryXmlReaderEntriesPart59() { }
        private static void AddDictionaryXmlReaderEntriesPart60() { }
        private static void AddDictionaryXmlReaderEntriesPart61() { }
        private static void AddDictionaryXmlReaderEntriesPart62() { }
        private static void AddDictionaryXmlReaderEntriesPart63() { }
        private static void AddDictionaryXmlReaderEntriesPart64() { }
        private static void AddDictionaryXmlReaderEntriesPart65() { }
        private static void AddDictionaryXmlReaderEntriesPart66() { }
        private static void AddDictionaryXmlReaderEntriesPart67() { }
        private static void AddDictionaryXmlReaderEntriesPart68() { }
        private static void AddDictionaryXmlReaderEntriesPart69() { }
        private static void AddDictionaryXmlReaderEntriesPart70() { }
        private static void AddDictionaryXmlReaderEntriesPart71() { }
        private static void AddDictionaryXmlReaderEntriesPart72() { }
        private static void AddDictionaryXmlReaderEntriesPart73() { }
        private static void AddDictionaryXmlReaderEntriesPart74() { }
        private static void AddDictionaryXmlReaderEntriesPart75() { }
        private static void AddDictionaryXmlReaderEntriesPart76() { }
        private static void AddDictionaryXmlReaderEntriesPart77() { }
        private static void AddDictionaryXmlReaderEntriesPart78() { }
        private static void AddDictionaryXmlReaderEntriesPart79() { }
        private static void AddDictionaryXmlReaderEntriesPart80() { }
        private static void AddDictionaryXmlReaderEntriesPart81() { }
        private static void AddDictionaryXmlReaderEntriesPart82() { }
        private static void AddDictionaryXmlReaderEntriesPart83() { }
        private static void AddDictionaryXmlReaderEntriesPart84() { }
        private static void AddDictionaryXmlReaderEntriesPart85() { }
        private static void AddDictionaryXmlReaderEntriesPart86() { }
        private static void AddDictionaryXmlReaderEntriesPart87() { }
        private static void AddDictionaryXmlReaderEntriesPart88() { }
        private static void AddDictionaryXmlReaderEntriesPart89() { }
        private static void AddDictionaryXmlReaderEntriesPart90() { }
        private static void AddDictionaryXmlReaderEntriesPart91() { }
        private static void AddDictionaryXmlReaderEntriesPart92() { }
        private static void AddDictionaryXmlReaderEntriesPart93() { }
        private static void AddDictionaryXmlReaderEntriesPart94() { }
        private static void AddDictionaryXmlReaderEntriesPart95() { }
        private static void AddDictionaryXmlReaderEntriesPart96() { }
        private static void AddDictionaryXmlReaderEntriesPart97() { }
        private static void AddDictionaryXmlReaderEntriesPart98() { }
        private static void AddDictionaryXmlReaderEntriesPart99() { }
        private static void AddDictionaryXmlReaderEntriesPart100() { }
        private static void AddDictionaryXmlReaderEntriesPart101() { }
        private static void AddDictionaryXmlReaderEntriesPart102() { }
        private static void AddDictionaryXmlReaderEntriesPart103() { }
        private static void AddDictionaryXmlReaderEntriesPart104() { }
        private static void AddDictionaryXmlReaderEntriesPart105() { }
        private static void AddDictionaryXmlReaderEntriesPart106() { }
        private static void AddDictionaryXmlReaderEntriesPart107() { }
        private static void AddDictionaryXmlReaderEntriesPart108() { }
        private static void AddDictionaryXmlReaderEntriesPart109() { }
        private static void AddDictionaryXmlReaderEntriesPart110() { }
        private static void AddDictionaryXmlReaderEntriesPart111() { }
        private static void AddDictionaryXmlReaderEntriesPart112() { }

        private static void ReadXmlElementEnum(ConnectionPlayListItem conn, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == nameof(ConnectionPlayListItem.OpenConnectionMode))
            {
                conn.OpenConnectionMode = ToEnum<OpenConnectionMode>(value);
            }
        }

        private static void ReadXmlElementGuid(ConnectionPlayListItem conn, XmlReader reader)
        {
            string name = reader.Name;
            Guid.TryParse(reader.ReadElementContentAsString(), out var value);
            if (name == nameof(ConnectionPlayListItem.ConnectionID))
            {
                conn.ConnectionID = value;
            }
            else if (name == nameof(ConnectionPlayListItem.DataSourceID))
            {
                conn.DataSourceID = value;
            }
        }

        private static void ReadXmlElementString(ConnectionPlayListItem conn, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();
            if (name == nameof(ConnectionPlayListItem.GroupMain))
            {
                conn.GroupMain = value;
            }
        }
        #endregion

        #region ConnectionMetaInformation
        private static void LoadMetaInformationBoolProperty(ConnectionMetaInformation installedConnection, XmlReader reader)
        {
            string propertyName = reader.Name;
            bool value = ToBool(reader.ReadElementContentAsString());
            switch (propertyName)
            {
                case "CustomField1Hidden": installedConnection.CustomField1Hidden = value; break;
                case "CustomField2Hidden": installedConnection.CustomField2Hidden = value; break;
                case "CustomField3Hidden": installedConnection.CustomField3Hidden = value; break;
                case "CustomField4Hidden": installedConnection.CustomField4Hidden = value; break;
                case "CustomField5Hidden": installedConnection.CustomField5Hidden = value; break;
                case "IsHyperVServer": installedConnection.IsHyperVServer = value; break;
                case "IsJumpHost": installedConnection.IsJumpHost = value; break;
                case "IsTerminalServer": installedConnection.IsTerminalServer = value; break;
                case "IsVirtualMachine": installedConnection.IsVirtualMachine = value; break;
                case "IsVMwareServer": installedConnection.IsVMwareServer = value; break;
                case "IsXenServer": installedConnection.IsXenServer = value; break;
            }
        }

        private static void LoadMetaInformationEnumProperty(ConnectionMetaInformation installedConnection, XmlReader reader)
        {
            string propertyName = reader.Name;
            string value = reader.ReadElementContentAsString();
            switch (propertyName)
            {
                case "AllowMultipleConnections": installedConnection.AllowMultipleConnections = ParseEnum<DefaultBoolean>(value); break;
                case "ContactType": installedConnection.ContactType = ParseEnum<ContactConnectionType>(value); break;
                case "Gender": installedConnection.Gender = ParseEnum<Gender>(value); break;
                case "InventoryManagementType": installedConnection.InventoryManagementType = ParseEnum<InventoryManagementType>(value); break;
            }
        }

        /// <summary>
        /// ConnectionMetaInformation holds no whole-number setting yet: the element is consumed.
        /// </summary>
        private static void LoadMetaInformationIntProperty(ConnectionMetaInformation installedConnection, XmlReader reader)
        {
            reader.ReadElementContentAsString();
        }

        /// <summary>
        /// The items of a PasswordHistory list, each read by ReadPasswordHistory.
        /// </summary>
        private static PasswordHistory[] ReadPasswordHistory(XmlReader reader)
        {
            var list = new List<PasswordHistory>();
            if (reader.IsEmptyElement)
                return list.ToArray();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        var item = new PasswordHistory();
                        ReadPasswordHistory(reader, item, reader.Name);
                        list.Add(item);
                        break;
                    case XmlNodeType.EndElement:
                        return list.ToArray();
                }
            }
            return list.ToArray();
        }
        #endregion
    }
}
