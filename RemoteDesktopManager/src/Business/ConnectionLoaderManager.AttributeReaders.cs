/*
 * Deserializes several connection and data types from XML by walking an XmlReader forward only.
 * Each type has a loop reader that resolves every child element name to a property kind through
 * ResolveAttribute, using a lookup argument specific to that type. It then hands the element to a
 * small setter for that kind, which reads the element's content and assigns it by matching the
 * element name. Unknown kinds are reported and skipped, and each loop stops at the end tag whose
 * name equals elemName. The loops, the setters and the custom-value list reader all share the one
 * reader, so each step leaves it positioned for the next.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        #region Deserialize
        /// <summary>
        /// Fills conn from the children of a WindowsVirtualPCConnection element, with the reader
        /// positioned on its start tag. elemName names the end tag that stops the loop, so the same
        /// reader can serve a wrapper element with another name.
        /// </summary>
        private static void ReadWindowsVirtualPCConnection(System.Xml.XmlReader reader, WindowsVirtualPCConnection conn, string elemName = "WindowsVirtualPCConnection")
        {
            // A self-closing element such as <X/> produces no EndElement node, so without this
            // return the loop would keep reading into the parent's content looking for a matching
            // end tag; conn is left unchanged.
            if (reader.IsEmptyElement)
            {
                return;
            }
            bool shouldExit = false;
            // The loop ends on the matching end tag or at the end of the stream, whichever comes
            // first.
            while (!shouldExit && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        // Maps the child element name to a property kind through this type's
                        // lookup argument; a name the lookup does not recognise reaches the else
                        // branch below.
                        ConnectionLoaderPropertyType propType = ResolveAttribute(c6f896b07e1b5bad28da1d14f17e3c59e, reader.Name);
                        if (propType == ConnectionLoaderPropertyType.String)
                        {
                            // Only the String kind is handled for this type; every other kind is
                            // treated as unknown.
                            ReadWindowsVirtualPCConnection_AdminMode(conn, reader);
                        }
                        else
                        {
                            ReportIgnoredNode(reader.Name);
                            // Skip moves past the whole subtree, nested children included, so an
                            // unrecognised element's inner elements are not read as properties of
                            // conn.
                            reader.Skip();
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        // Only an end tag named elemName ends the loop; end tags with any other
                        // name are passed over.
                        if (reader.Name == elemName)
                        {
                            shouldExit = true;
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// Setter for the Int kind of XenServerConnection; the content is read as a string and
        /// converted by ReadConnectionLoaderInt32.
        /// </summary>
        private static void ReadXenServerConnection_Port(XenServerConnection conn, System.Xml.XmlReader reader)
        {
			// The name is captured first because ReadElementContentAsString moves the reader past
			// the end tag, after which reader.Name describes a different node.
			var elementName = reader.Name;
            // Consumes the start tag, the text and the end tag. Because it runs before the name
            // test, an element whose name matches no branch is still consumed and its value
            // silently dropped, with no ReportIgnoredNode call.
            var val = reader.ReadElementContentAsString();
            if(elementName == "Port")
            {
                conn.Port = ReadConnectionLoaderInt32(val);
				return;
            }
        }
        
        /// <summary>
        /// Setter for every String-kind property of XenServerConnection, not only Host: it
        /// dispatches on the element name to Host, SafePassword or UserName.
        /// </summary>
        private static void ReadXenServerConnection_Host(XenServerConnection conn, System.Xml.XmlReader reader)
        {
			var elementName = reader.Name;
            var val = reader.ReadElementContentAsString();
            if(elementName == "Host")
            {
                conn.Host = val;
				return;
            }
            if(elementName == "SafePassword")
            {
                conn.SafePassword = val;
				return;
            }
            if(elementName == "UserName")
            {
                conn.UserName = val;
				return;
            }
        }
        
        /// <summary>
        /// Same loop shape as ReadWindowsVirtualPCConnection, but it handles two kinds: String
        /// elements go to the Host setter and Int elements go to the Port setter.
        /// </summary>
        private static void ReadXenServerConnection(System.Xml.XmlReader reader, XenServerConnection conn, string elemName = "XenServerConnection")
        {
            if (reader.IsEmptyElement)
            {
                return;
            }
            bool shouldExit = false;
            while (!shouldExit && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        ConnectionLoaderPropertyType propType = ResolveAttribute(c9b10af975880c6fcaf89181f19510dd1, reader.Name);
                        if (propType == ConnectionLoaderPropertyType.String)
                        {
                            ReadXenServerConnection_Host(conn, reader);
                        }
                        else if (propType == ConnectionLoaderPropertyType.Int)
                        {
                            // For example, <Port>443</Port> resolves to the Int kind, and
                            // conn.Port receives whatever ReadConnectionLoaderInt32 returns for
                            // "443".
                            ReadXenServerConnection_Port(conn, reader);
                        }
                        else
                        {
                            ReportIgnoredNode(reader.Name);
                            reader.Skip();
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        if (reader.Name == elemName)
                        {
                            shouldExit = true;
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// Setter for the single String property of XWindowConnection; any other String-kind name
        /// is read and dropped.
        /// </summary>
        private static void ReadXWindowConnection_FileName(XWindowConnection conn, System.Xml.XmlReader reader)
        {
			var elementName = reader.Name;
            var val = reader.ReadElementContentAsString();
            if(elementName == "FileName")
            {
                conn.FileName = val;
				return;
            }
        }
        
        /// <summary>
        /// Reads an XWindowConnection element; String is the only kind it accepts.
        /// </summary>
        private static void ReadXWindowConnection(System.Xml.XmlReader reader, XWindowConnection conn, string elemName = "XWindowConnection")
        {
            if (reader.IsEmptyElement)
            {
                return;
            }
            bool shouldExit = false;
            while (!shouldExit && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        ConnectionLoaderPropertyType propType = ResolveAttribute(c74ae92a5eca959bedfbc97dbeb5dc66f, reader.Name);
                        if (propType == ConnectionLoaderPropertyType.String)
                        {
                            ReadXWindowConnection_FileName(conn, reader);
                        }
                        else
                        {
                            ReportIgnoredNode(reader.Name);
                            reader.Skip();
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        if (reader.Name == elemName)
                        {
                            shouldExit = true;
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// Despite its name, this sets any of the three string properties Name, SubscriptionID and
        /// Thumbprint, chosen by element name.
        /// </summary>
        private static void ReadAzureSubscription_Thumbprint(AzureSubscription conn, System.Xml.XmlReader reader)
        {
			var elementName = reader.Name;
            var val = reader.ReadElementContentAsString();
            if(elementName == "Name")
            {
                conn.Name = val;
				return;
            }
            if(elementName == "SubscriptionID")
            {
                conn.SubscriptionID = val;
				return;
            }
            if(elementName == "Thumbprint")
            {
                conn.Thumbprint = val;
				return;
            }
        }
        
        /// <summary>
        /// Reads an AzureSubscription element, sending every String-kind child to the three-way
        /// setter above.
        /// </summary>
        private static void ReadAzureSubscription(System.Xml.XmlReader reader, AzureSubscription conn, string elemName = "AzureSubscription")
        {
            if (reader.IsEmptyElement)
            {
                return;
            }
            bool shouldExit = false;
            while (!shouldExit && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        ConnectionLoaderPropertyType propType = ResolveAttribute(c47781c952f600361b10ae76d5ebe21b2, reader.Name);
                        if (propType == ConnectionLoaderPropertyType.String)
                        {
                            ReadAzureSubscription_Thumbprint(conn, reader);
                        }
                        else
                        {
                            ReportIgnoredNode(reader.Name);
                            reader.Skip();
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        if (reader.Name == elemName)
                        {
                            shouldExit = true;
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// Setter for the Bool kind: Prompt and Secure both go through ReadConnectionLoaderBool, so
        /// both accept the same textual forms.
        /// </summary>
        private static void ReadWebCustomAutoFillHtmlItem_Secure(WebCustomAutoFillHtmlItem conn, System.Xml.XmlReader reader)
        {
			var elementName = reader.Name;
            var val = reader.ReadElementContentAsString();
            if(elementName == "Prompt")
            {
                conn.Prompt = ReadConnectionLoaderBool(val);
				return;
            }
            if(elementName == "Secure")
            {
                conn.Secure = ReadConnectionLoaderBool(val);
				return;
            }
        }
        
        /// <summary>
        /// Dispatches the six string properties of WebCustomAutoFillHtmlItem by element name;
        /// SecureSafeValue is only one of them.
        /// </summary>
        private static void ReadWebCustomAutoFillHtmlItem_SecureSafeValue(WebCustomAutoFillHtmlItem conn, System.Xml.XmlReader reader)
        {
			var elementName = reader.Name;
            var val = reader.ReadElementContentAsString();
            if(elementName == "FormID")
            {
                conn.FormID = val;
				return;
            }
            if(elementName == "HtmlControlID")
            {
                conn.HtmlControlID = val;
				return;
            }
            if(elementName == "InputType")
            {
                conn.InputType = val;
				return;
            }
            if(elementName == "Name")
            {
                conn.Name = val;
				return;
            }
            if(elementName == "SecureSafeValue")
            {
                conn.SecureSafeValue = val;
				return;
            }
            if(elementName == "Value")
            {
                conn.Value = val;
				return;
            }
        }
        
        /// <summary>
        /// Reads a WebCustomAutoFillHtmlItem element, routing String children to the six-way setter
        /// and Bool children to the Prompt/Secure setter.
        /// </summary>
        private static void ReadWebCustomAutoFillHtmlItem(System.Xml.XmlReader reader, WebCustomAutoFillHtmlItem conn, string elemName = "WebCustomAutoFillHtmlItem")
        {
            if (reader.IsEmptyElement)
            {
                return;
            }
            bool shouldExit = false;
            while (!shouldExit && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        ConnectionLoaderPropertyType propType = ResolveAttribute(c38534f5a33266cac38fec4f60a25f381, reader.Name);
                        if (propType == ConnectionLoaderPropertyType.String)
                        {
                            ReadWebCustomAutoFillHtmlItem_SecureSafeValue(conn, reader);
                        }
                        else if (propType == ConnectionLoaderPropertyType.Bool)
                        {
                            ReadWebCustomAutoFillHtmlItem_Secure(conn, reader);
                        }
                        else
                        {
                            ReportIgnoredNode(reader.Name);
                            reader.Skip();
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        if (reader.Name == elemName)
                        {
                            shouldExit = true;
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// Collects the children of a custom-properties element into an array. An empty element
        /// yields a zero-length array rather than null, so callers can index or iterate the result
        /// without a null check.
        /// </summary>
        private static PasswordListCustomValue[] ReadPasswordListItem_CustomProperties(System.Xml.XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return new PasswordListCustomValue[0];
            }
            List<PasswordListCustomValue> customProperties = new List<PasswordListCustomValue>();
            // The loop returns at the first EndElement it reads itself. It relies on the nested
            // reader consuming each child's own end tag, so the first end tag seen here is the
            // container's own.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    // Every child element is treated as a custom value regardless of its name; the
                    // "CustomValue" argument is the end-tag name at which the nested reader stops.
                    case System.Xml.XmlNodeType.Element:
                        PasswordListCustomValue newProp = new PasswordListCustomValue();
                        ReadPasswordListCustomValue(reader, newProp, "CustomValue");
                        customProperties.Add(newProp);
                        // The continue returns to reader.Read(), which steps off the node the
                        // nested reader stopped on.
                        continue;
                    case System.Xml.XmlNodeType.EndElement:
                        return customProperties.ToArray();
                    default:
                        continue;
                }
            }
            // Reached only if the stream ends before a closing tag; the values gathered so far are
            // still returned.
            return customProperties.ToArray();
        }
        
        /// <summary>
        /// Bool setter for PasswordListItem; only an element named Expire is assigned.
        /// </summary>
        private static void ReadPasswordListItem_Expire(PasswordListItem conn, System.Xml.XmlReader reader)
        {
			var elementName = reader.Name;
            var val = reader.ReadElementContentAsString();
            if(elementName == "Expire")
            {
                conn.Expire = ReadConnectionLoaderBool(val);
				return;
            }
        }
        
        /// <summary>
        /// Int setter for PasswordListItem; only an element named SortPriority is assigned, through
        /// ReadConnectionLoaderInt32.
        /// </summary>
        private static void ReadPasswordListItem_SortPriority(PasswordListItem conn, System.Xml.XmlReader reader)
        {
			var elementName = reader.Name;
            var val = reader.ReadElementContentAsString();
            if(elementName == "SortPriority")
            {
                conn.SortPriority = ReadConnectionLoaderInt32(val);
				return;
            }
        }
        
        /// <summary>
        /// Sets any of seven string properties of PasswordListItem by element name.
        /// ExpirationDateTimeString is kept as raw text here, with no date parsing.
        /// </summary>
        private static void ReadPasswordListItem_User(PasswordListItem conn, System.Xml.XmlReader reader)
        {
			var elementName = reader.Name;
            var val = reader.ReadElementContentAsString();
            if(elementName == "Description")
            {
                conn.Description = val;
				return;
            }
            if(elementName == "Domain")
            {
                conn.Domain = val;
				return;
            }
            if(elementName == "ExpirationDateTimeString")
            {
                conn.ExpirationDateTimeString = val;
				return;
            }
            if(elementName == "Host")
            {
                conn.Host = val;
				return;
            }
            if(elementName == "Id")
            {
                conn.Id = val;
				return;
            }
            if(elementName == "SafePassword")
            {
                conn.SafePassword = val;
				return;
            }
            if(elementName == "User")
            {
                conn.User = val;
				return;
            }
        }
        
        /// <summary>
        /// StringArray setter: ReadConnectionLoaderStringArray runs before the name test, so the
        /// element is consumed even when its name is not Roles.
        /// </summary>
        private static void ReadPasswordListItem_Roles(PasswordListItem conn, System.Xml.XmlReader reader)
        {
			var elementName = reader.Name;
            var val = ReadConnectionLoaderStringArray(reader);
            if(elementName == "Roles")
            {
                conn.Roles = val;
				return;
            }
        }
        
        /// <summary>
        /// Assigns CustomProperties only when the reader is on a non-empty element named
        /// CustomProperties. In any other case it returns without moving the reader.
        /// </summary>
        private static void ReadPasswordListItem_CustomProperties(PasswordListItem conn, System.Xml.XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }
            if (reader.Name == "CustomProperties")
            {
                conn.CustomProperties = ReadPasswordListItem_CustomProperties(reader);
                return;
            }
        }
        
        /// <summary>
        /// Reads a PasswordListItem element, handling five property kinds: Bool, Int, Complex,
        /// StringArray and String.
        /// </summary>
        private static void ReadPasswordListItem(System.Xml.XmlReader reader, PasswordListItem conn, string elemName = "PasswordListItem")
        {
            if (reader.IsEmptyElement)
            {
                return;
            }
            bool shouldExit = false;
            while (!shouldExit && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        ConnectionLoaderPropertyType propType = ResolveAttribute(c6a87098f54a2c80d5d2d738b0e639066, reader.Name);
                        switch (propType)
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ReadPasswordListItem_Expire(conn, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                ReadPasswordListItem_SortPriority(conn, reader);
                                break;
                            case ConnectionLoaderPropertyType.Complex:
                                // Any Complex-kind element is stored as CustomProperties whatever
                                // its name, replacing any earlier value. An empty
                                // <CustomProperties/> sets a zero-length array.
                                conn.CustomProperties = ReadPasswordListItem_CustomProperties(reader);
                                break;
                            case ConnectionLoaderPropertyType.StringArray:
                                ReadPasswordListItem_Roles(conn, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ReadPasswordListItem_User(conn, reader);
                                break;
                            // Kinds not listed above, including those the lookup returns for
                            // unknown names, are reported and their whole subtree skipped.
                            default:
                                ReportIgnoredNode(reader.Name);
                                reader.Skip();
                                break;
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        if (reader.Name == elemName)
                        {
                            shouldExit = true;
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// Enum setter: the text is converted by
        /// ConnectionLoaderAttributeParser&lt;DataEntryConnectionType&gt; and assigned only when
        /// the element is named DataEntryConnectionType.
        /// </summary>
        private static void ReadDataEntryConnectionTypeInfo_SubConnectionType(DataEntryConnectionTypeInfo conn, System.Xml.XmlReader reader)
        {
			var elementName = reader.Name;
            var val = reader.ReadElementContentAsString();
            if(elementName == "DataEntryConnectionType")
            {
                conn.DataEntryConnectionType = ConnectionLoaderAttributeParser<DataEntryConnectionType>(val);
				return;
            }
        }
        
        /// <summary>
        /// String setter for DataEntryConnectionTypeInfo covering SafeData and SubConnectionType.
        /// </summary>
        private static void ReadDataEntryConnectionTypeInfo_SubConnectionType2(DataEntryConnectionTypeInfo conn, System.Xml.XmlReader reader)
        {
			var elementName = reader.Name;
            var val = reader.ReadElementContentAsString();
            if(elementName == "SafeData")
            {
                conn.SafeData = val;
				return;
            }
            if(elementName == "SubConnectionType")
            {
                conn.SubConnectionType = val;
				return;
            }
        }
        
        /// <summary>
        /// Reads a DataEntryConnectionTypeInfo element; Enum and String kinds go to their setters,
        /// and everything else is reported and skipped.
        /// </summary>
        private static void ReadDataEntryConnectionTypeInfo(System.Xml.XmlReader reader, DataEntryConnectionTypeInfo conn, string elemName = "DataEntryConnectionTypeInfo")
        {
            if (reader.IsEmptyElement)
            {
                return;
            }
            bool shouldExit = false;
            while (!shouldExit && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        ConnectionLoaderPropertyType propType = ResolveAttribute(c6a096ec17d6a074b1624b44427819a78, reader.Name);
                        switch (propType)
                        {
                            case ConnectionLoaderPropertyType.Enum:
                                ReadDataEntryConnectionTypeInfo_SubConnectionType(conn, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ReadDataEntryConnectionTypeInfo_SubConnectionType2(conn, reader);
                                break;
                            default:
                                ReportIgnoredNode(reader.Name);
                                reader.Skip();
                                break;
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        if (reader.Name == elemName)
                        {
                            shouldExit = true;
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// Sets PublicAddress or SafePrivateKey from the element text, chosen by element name.
        /// </summary>
        private static void ReadDataBitkeys_SafePrivateKey(DataBitkeys conn, System.Xml.XmlReader reader)
        {
			var elementName = reader.Name;
            var val = reader.ReadElementContentAsString();
            if(elementName == "PublicAddress")
            {
                conn.PublicAddress = val;
				return;
            }
            if(elementName == "SafePrivateKey")
            {
                conn.SafePrivateKey = val;
				return;
            }
        }
        
        /// <summary>
        /// Reads a DataBitkeys element, in which String is the only handled kind.
        /// </summary>
        private static void ReadDataBitkeys(System.Xml.XmlReader reader, DataBitkeys conn, string elemName = "DataBitkeys")
        {
            if (reader.IsEmptyElement)
            {
                return;
            }
            bool shouldExit = false;
            while (!shouldExit && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        // Looks the name up through this type's own lookup argument, so a name
                        // handled for another type may still resolve as unknown here.
                        ConnectionLoaderPropertyType propType = ResolveAttribute(cc637df5fd6c3db5858e745d3e4b54c11, reader.Name);
                        if (propType == ConnectionLoaderPropertyType.String)
                        {
                            ReadDataBitkeys_SafePrivateKey(conn, reader);
                        }
                        else
                        {
                            ReportIgnoredNode(reader.Name);
                            reader.Skip();
                        }
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        if (reader.Name == elemName)
                        {
                            shouldExit = true;
                        }
                        break;
                }
            }
        }
		#endregion
		
    }
}
