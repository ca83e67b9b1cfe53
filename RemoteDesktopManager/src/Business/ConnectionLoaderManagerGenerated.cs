/*
 * Reads connection settings from XML into connection objects using a forward-only XmlReader. Each
 * loader for a connection type walks the child elements of its wrapper element. It asks
 * ReadNodeType which property type an element name has, and passes the element to a small per-type
 * handler that matches the name against known properties and assigns the converted value. Elements
 * that map to no handler are logged and skipped. Every loader expects the reader to sit on its
 * element's start tag and stops once the matching end tag is read, while the list loaders build
 * arrays from repeated child elements.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Handles the Complex-typed child of a CredentialsConnection; only an element named
        /// PasswordList is loaded, through LoadPasswordFromXml, and any other name leaves both the
        /// reader and the connection as they are.
        /// </summary>
        private static void LoadCredentialsConnection_CredentialsConnectionFromXml(CredentialsConnection connection, XmlReader reader)
        {
            // A self-closing element has no content, so there is nothing to load.
            if (reader.IsEmptyElement)
            {
                return;
            }

            if (reader.Name == "PasswordList")
            {
                connection.PasswordList = LoadPasswordFromXml( reader );
            }
        }

        /// <summary>
        /// Fills a CredentialsConnection from the children of its wrapper element. The reader must
        /// be on the wrapper's start tag; on return it sits on the matching end tag, or at the end
        /// of input.
        /// </summary>
        private static void LoadCredentialsConnectionFromXml(XmlReader reader, CredentialsConnection connection, string elementName = "CredentialsConnection" )
        {
            // A self-closing wrapper such as <X/> produces no EndElement node, so without this
            // check the loop would read on past it and take the following siblings' children as
            // this connection's properties.
            if (reader.IsEmptyElement)
            {
                return;
            }

            // done is set only by an end tag whose name equals elementName; end tags of nested
            // property elements fall through the switch, and the loop keeps reading.
            bool done = false;
            while (!done && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        // The element name is looked up by ReadNodeType together with
                        // c8c401e7cdcae37eea89bdd1439c5c7be, and the returned
                        // ConnectionLoaderPropertyType picks the handler that reads and assigns
                        // this element; for example, a Bool result sends the element to
                        // LoadCredentialsConnection_BoolFromXml.
                        switch (ReadNodeType(c8c401e7cdcae37eea89bdd1439c5c7be, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                            {
                                LoadCredentialsConnection_BoolFromXml(connection, reader);
                                break;
                            }
                            case ConnectionLoaderPropertyType.Decimal:
                            {
                                LoadCredentialsConnection_DecimalFromXml(connection, reader);
                                break;
                            }
                            case ConnectionLoaderPropertyType.Long:
                            {
                                LoadCredentialsConnection_LongFromXml(connection, reader);
                                break;
                            }
                            case ConnectionLoaderPropertyType.Enum:
                            {
                                LoadCredentialsConnection_EnumFromXml(connection, reader);
                                break;
                            }
                            case ConnectionLoaderPropertyType.Int:
                            {
                                LoadCredentialsConnection_IntFromXml(connection, reader);
                                break;
                            }
                            case ConnectionLoaderPropertyType.Guid:
                            {
                                LoadCredentialsConnection_GuidFromXml(connection, reader);
                                break;
                            }
                            case ConnectionLoaderPropertyType.Complex:
                            {
                                LoadCredentialsConnection_CredentialsConnectionFromXml(connection, reader);
                                break;
                            }
                            case ConnectionLoaderPropertyType.String:
                            {
                                LoadCredentialsConnection_StringFromXml(connection, reader);
                                break;
                            }
                            default:
                            {
                                // Skip consumes the whole element, nested children included, so
                                // none of their end tags can be mistaken for the wrapper's end
                                // tag.
                                LogUnknownProperty(reader.Name);
                                reader.Skip();
                                break;
                            }
                        }

                        break;
                    }
                    case XmlNodeType.EndElement:
                    {
                        if (reader.Name == elementName)
                        {
                            done = true;
                        }

                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Loads a CustomerConnection wrapper under the same contract: start on its start tag, stop
        /// at the end tag named elementName.
        /// </summary>
        private static void LoadCustomerConnection_CustomerConnectionFromXml(XmlReader reader, CustomerConnection connection, string elementName = "CustomerConnection" )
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
                    {
                        ConnectionLoaderPropertyType propertyType = ReadNodeType(c7122c95e38492eb50b27bfb1cdd90168, reader.Name);
                        // Each child element is logged and skipped along with its subtree, so this
                        // loop assigns nothing to connection.
                        LogUnknownProperty(reader.Name);
                        reader.Skip();

                        break;
                    }
                    case XmlNodeType.EndElement:
                    {
                        if (reader.Name == elementName)
                        {
                            done = true;
                        }

                        break;
                    }
                }
            }
        }

        private static void LoadCyberArkPSMConnection_BoolFromXml(CyberArkPSMConnection connection, XmlReader reader)
        {
            // The name must be captured before ReadElementContentAsString, because that call moves
            // the reader past the element's end tag, after which reader.Name describes the
            // following node.
            string name = reader.Name;
            // The content is read even when no name below matches, so an unmatched element is
            // consumed and its value dropped without logging.
            string value = reader.ReadElementContentAsString();

            if (name == "UseMyAccountSettings")
            {
                connection.UseMyAccountSettings = ConvertBool(value);
                return;
            }
        }

        /// <summary>
        /// String properties are assigned as read, with no conversion; an element with empty
        /// content, such as &lt;Host&gt;&lt;/Host&gt;, sets the property to an empty string.
        /// </summary>
        private static void LoadCyberArkPSMConnection_StringFromXml(CyberArkPSMConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();

            // Names are compared case-sensitively with ==, so an element spelled host would not
            // set Host.
            if (name == "Component")
            {
                connection.Component = value;
                return;
            }

            if (name == "CyberArkJumpConnectionID")
            {
                connection.CyberArkJumpConnectionID = value;
                return;
            }

            if (name == "CyberArkServer")
            {
                connection.CyberArkServer = value;
                return;
            }

            if (name == "Domain")
            {
                connection.Domain = value;
                return;
            }

            if (name == "Host")
            {
                connection.Host = value;
                return;
            }

            if (name == "PrivilegedAccount")
            {
                connection.PrivilegedAccount = value;
                return;
            }

            if (name == "SafePassword")
            {
                connection.SafePassword = value;
                return;
            }

            if (name == "TemplateID")
            {
                connection.TemplateID = value;
                return;
            }

            if (name == "Username")
            {
                connection.Username = value;
                return;
            }
        }

        private static void LoadCyberArkPSMConnection_StringArrayFromXml(CyberArkPSMConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            // LoadStringArrayFromXml consumes the element's content before the name is checked, so
            // an unmatched array element is still read past.
            string[] value = LoadStringArrayFromXml(reader);

            if (name == "ComponentList")
            {
                connection.ComponentList = value;
                return;
            }
        }

        /// <summary>
        /// Loads a CyberArkPSMConnection wrapper, using the same done-flag loop and end-tag rule as
        /// the credentials loader.
        /// </summary>
        private static void LoadCyberArkPSMConnection_CyberArkPSMConnectionFromXml(XmlReader reader, CyberArkPSMConnection connection, string elementName = "CyberArkPSMConnection" )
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
                    {
                        // Only Bool, StringArray and String get handlers here; any other type
                        // ReadNodeType reports for this table takes the default branch and is
                        // logged and skipped.
                        switch (ReadNodeType(c111bb6e67dcd74de0f58712261f186ac, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                            {
                                LoadCyberArkPSMConnection_BoolFromXml(connection, reader);
                                break;
                            }
                            case ConnectionLoaderPropertyType.StringArray:
                            {
                                LoadCyberArkPSMConnection_StringArrayFromXml(connection, reader);
                                break;
                            }
                            case ConnectionLoaderPropertyType.String:
                            {
                                LoadCyberArkPSMConnection_StringFromXml(connection, reader);
                                break;
                            }
                            default:
                            {
                                LogUnknownProperty(reader.Name);
                                reader.Skip();
                                break;
                            }
                        }

                        break;
                    }
                    case XmlNodeType.EndElement:
                    {
                        if (reader.Name == elementName)
                        {
                            done = true;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Each recognised flag is converted with ConvertBool; the names are distinct, so at most
        /// one branch runs, and the early returns only avoid further comparisons.
        /// </summary>
        private static void LoadDamewareConnection_BoolFromXml(DamewareConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();

            if (name == "AutoCloseOnDisconnect")
            {
                connection.AutoCloseOnDisconnect = ConvertBool(value);
                return;
            }

            if (name == "ByPassMRCHostEntry")
            {
                connection.ByPassMRCHostEntry = ConvertBool(value);
                return;
            }

            if (name == "UseMirrorDriver")
            {
                connection.UseMirrorDriver = ConvertBool(value);
                return;
            }

            if (name == "UseRDPProtocol")
            {
                connection.UseRDPProtocol = ConvertBool(value);
                return;
            }

            if (name == "UseVNCViewer")
            {
                connection.UseVNCViewer = ConvertBool(value);
                return;
            }
        }

        private static void LoadDamewareConnection_EnumFromXml(DamewareConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();

            // The element name is spelled AuthentificationMode, and it must match exactly for the
            // value to reach ParseEnum.
            if (name == "AuthentificationMode")
            {
                // The text is parsed into DamewareAuthentificationMode by ParseEnum, so it must be
                // a name or value that ParseEnum accepts for that enum.
                connection.AuthentificationMode = ParseEnum<DamewareAuthentificationMode>( value );
                return;
            }
        }

        private static void LoadDamewareConnection_IntFromXml(DamewareConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();

            if (name == "Port")
            {
                // Port text goes through ConvertInt rather than being assigned as a string.
                connection.Port = ConvertInt( value );
                return;
            }
        }

        private static void LoadDamewareConnection_StringFromXml(DamewareConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string value = reader.ReadElementContentAsString();

            if (name == "Domain")
            {
                connection.Domain = value;
                return;
            }

            if (name == "Host")
            {
                connection.Host = value;
                return;
            }

            // Secret-bearing fields such as SafePassword and SafeSharedSecret are stored exactly
            // as read, with no conversion at this step.
            if (name == "SafePassword")
            {
                connection.SafePassword = value;
                return;
            }

            if (name == "SafeSharedSecret")
            {
                connection.SafeSharedSecret = value;
                return;
            }

            if (name == "UserName")
            {
                connection.UserName = value;
                return;
            }
        }

        /// <summary>
        /// Loads a DamewareConnection wrapper; the reader contract and stopping rule match the
        /// other connection loaders.
        /// </summary>
        private static void LoadDamewareConnectionFromXml(XmlReader reader, DamewareConnection connection, string elementName = "DamewareConnection" )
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
                    {
                        // Dispatch covers Bool, Enum, Int and String for this connection type;
                        // other reported types fall to the default branch.
                        switch (ReadNodeType(cfbfea862633dfe0bf49931c4fc953505, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                            {
                                LoadDamewareConnection_BoolFromXml(connection, reader);
                                break;
                            }
                            case ConnectionLoaderPropertyType.Enum:
                            {
                                LoadDamewareConnection_EnumFromXml(connection, reader);
                                break;
                            }
                            case ConnectionLoaderPropertyType.Int:
                            {
                                LoadDamewareConnection_IntFromXml(connection, reader);
                                break;
                            }
                            case ConnectionLoaderPropertyType.String:
                            {
                                LoadDamewareConnection_StringFromXml(connection, reader);
                                break;
                            }
                            default:
                            {
                                LogUnknownProperty(reader.Name);
                                reader.Skip();
                                break;
                            }
                        }

                        break;
                    }
                    case XmlNodeType.EndElement:
                    {
                        if (reader.Name == elementName)
                        {
                            done = true;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an array from a list element in which each child element becomes a new
        /// DataEntryConnectionTypeInfo, whatever that child is named.
        /// </summary>
        private static DataEntryConnectionTypeInfo[] LoadDataEntry_ConnectionTypesFromXml(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                // An empty list element yields a zero-length array rather than null, so callers
                // can iterate over the result without a null check.
                return new DataEntryConnectionTypeInfo[0];
            }

            List< DataEntryConnectionTypeInfo> items = new List< DataEntryConnectionTypeInfo>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        DataEntryConnectionTypeInfo item = new DataEntryConnectionTypeInfo();
                        // The item loader stops only at an end tag named ConnectionType, so
                        // children are expected to carry that name; with any other name it keeps
                        // reading until such a tag or the end of input.
                        LoadDataEntry_DataEntryConnectionTypeInfoFromXml(reader, item, "ConnectionType" );
                        items.Add(item);
                        break;
                    }
                    case XmlNodeType.EndElement:
                    {
                        // The first end tag seen here is taken as the list's own end, because each
                        // item loader has already consumed its item's end tag; for example,
                        // <List><ConnectionType>…</ConnectionType><ConnectionType>…</ConnectionType></List>
                        // adds two items, and </List> then returns a two-element array.
                        return items.ToArray();
                    }
                }
            }

            // Reached only when input ends before the list's end tag; the items collected so far
            // are returned.
            return items.ToArray();
        }

        /// <summary>
        /// Loads a DataBitkeys from an element whose end tag is DIBitkeys, filling the caller's
        /// item when one is supplied.
        /// </summary>
        private static DataBitkeys LoadDataEntry_Bitkeys2FromXml(XmlReader reader, DataBitkeys item)
        {
            if (reader.IsEmptyElement)
            {
                // An empty element returns null, even when a non-null item was passed in.
                return null;
            }

            // A null item is replaced by a new DataBitkeys, so the result is non-null whenever the
            // element has content.
            if (item == null)
            {
                item = new DataBitkeys();
            }

            LoadDataEntry_DataBitkeysFromXml(reader, item, "DIBitkeys" );

            return item;
        }

        /// <summary>
        /// Follows the same list pattern as the connection-type loader: each child element becomes
        /// a new WebCustomAutoFillHtmlItem, loaded until an end tag named Method.
        /// </summary>
        private static WebCustomAutoFillHtmlItem[] LoadDataEntry_AutoFillDataFromXml(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return new WebCustomAutoFillHtmlItem[0];
            }

            List< WebCustomAutoFillHtmlItem> items = new List< WebCustomAutoFillHtmlItem>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        WebCustomAutoFillHtmlItem item = new WebCustomAutoFillHtmlItem();
                        // The item loader must consume through </Method>, or the next end tag seen
                        // below would end the list early.
                        LoadDataEntry_WebCustomAutoFillHtmlItemFromXml(reader, item, "Method" );
                        items.Add(item);
                        break;
                    }
                    case XmlNodeType.EndElement:
                    {
                        // As in the connection-type list, the first end tag reached here closes
                        // the list, and the array built so far is returned.
                        return items.ToArray();
                    }
                }
            }

            return items.ToArray();
        }
    }
}
