using System.Collections.Generic;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        #region Attribute tables
        // The element names the attribute readers (WindowsVirtualPC, XenServer, XWindow, Azure subscription, auto-fill
        // item, password list item, data entry type, Bitkeys) compare, with the kind each is read as.
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c6f896b07e1b5bad28da1d14f17e3c59e = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "MachineName", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c9b10af975880c6fcaf89181f19510dd1 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "Host", ConnectionLoaderPropertyType.String },
            { "SafePassword", ConnectionLoaderPropertyType.String },
            { "UserName", ConnectionLoaderPropertyType.String },
            { "Port", ConnectionLoaderPropertyType.Int },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c74ae92a5eca959bedfbc97dbeb5dc66f = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "FileName", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c47781c952f600361b10ae76d5ebe21b2 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "Name", ConnectionLoaderPropertyType.String },
            { "SubscriptionID", ConnectionLoaderPropertyType.String },
            { "Thumbprint", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c38534f5a33266cac38fec4f60a25f381 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "FormID", ConnectionLoaderPropertyType.String },
            { "HtmlControlID", ConnectionLoaderPropertyType.String },
            { "InputType", ConnectionLoaderPropertyType.String },
            { "Name", ConnectionLoaderPropertyType.String },
            { "SecureSafeValue", ConnectionLoaderPropertyType.String },
            { "Value", ConnectionLoaderPropertyType.String },
            { "Prompt", ConnectionLoaderPropertyType.Bool },
            { "Secure", ConnectionLoaderPropertyType.Bool },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c6a87098f54a2c80d5d2d738b0e639066 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "Expire", ConnectionLoaderPropertyType.Bool },
            { "SortPriority", ConnectionLoaderPropertyType.Int },
            { "CustomProperties", ConnectionLoaderPropertyType.Complex },
            { "Roles", ConnectionLoaderPropertyType.StringArray },
            { "Description", ConnectionLoaderPropertyType.String },
            { "Domain", ConnectionLoaderPropertyType.String },
            { "ExpirationDateTimeString", ConnectionLoaderPropertyType.String },
            { "Host", ConnectionLoaderPropertyType.String },
            { "Id", ConnectionLoaderPropertyType.String },
            { "SafePassword", ConnectionLoaderPropertyType.String },
            { "User", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c6a096ec17d6a074b1624b44427819a78 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "DataEntryConnectionType", ConnectionLoaderPropertyType.Enum },
            { "SafeData", ConnectionLoaderPropertyType.String },
            { "SubConnectionType", ConnectionLoaderPropertyType.String },
        };

        private static readonly Dictionary<string, ConnectionLoaderPropertyType> cc637df5fd6c3db5858e745d3e4b54c11 = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { "PublicAddress", ConnectionLoaderPropertyType.String },
            { "SafePrivateKey", ConnectionLoaderPropertyType.String },
        };
        #endregion

        #region Attribute readers
        // The attribute readers' names for the lookups and conversions above.
        private static ConnectionLoaderPropertyType ResolveAttribute(Dictionary<string, ConnectionLoaderPropertyType> table, string name) => GetPropertyType(table, name);

        private static void ReportIgnoredNode(string name) => LogUnknownProperties(name);

        private static bool ReadConnectionLoaderBool(string value) => ToBool(value);

        private static int ReadConnectionLoaderInt32(string value) => ToInt(value);

        private static string[] ReadConnectionLoaderStringArray(XmlReader reader) => ReadMultivaluedString(reader);

        private static T ConnectionLoaderAttributeParser<T>(string value) where T : struct, System.Enum => ToEnum<T>(value);

        private static void ReadWindowsVirtualPCConnection_AdminMode(WindowsVirtualPCConnection conn, XmlReader reader)
        {
            var elementName = reader.Name;
            var val = reader.ReadElementContentAsString();
            if (elementName == "MachineName")
            {
                conn.MachineName = val;
            }
        }

        /// <summary>
        /// Reads a custom value's children up to its end tag (elemName).
        /// </summary>
        private static void ReadPasswordListCustomValue(XmlReader reader, PasswordListCustomValue value, string elemName)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            bool done = false;
            while (!done && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        var elementName = reader.Name;
                        var val = reader.ReadElementContentAsString();
                        switch (elementName)
                        {
                            case "IsProtected": value.IsProtected = ToBool(val); break;
                            case "Name": value.Name = val; break;
                            case "SafeValue": value.SafeValue = val; break;
                            default: ReportIgnoredNode(elementName); break;
                        }

                        break;
                    case XmlNodeType.EndElement:
                        done = reader.Name == elemName;
                        break;
                }
            }
        }
        #endregion
    }
}
