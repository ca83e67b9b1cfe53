/*
 * Reads the XML child elements of Citrix, CloudBerry Remote Assistant and command-line connection
 * records into connection objects, as part of the partial ConnectionLoaderManager class. Each
 * Load…Connection method starts with the reader on the record's start element and walks its child
 * nodes. It classifies each child name through GetElementType and a per-type lookup field, then
 * passes the same reader to a setter that consumes that element and assigns one property. Names
 * the lookup does not classify go to diagnostics and are skipped. The XmlReader position is the
 * only shared state, so every helper has to leave the reader past the element it handled or the
 * outer loop loses its place.
 */
#region Wrapped Section
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {

        /// <summary>
        /// Assigns one Citrix string property, chosen by the current element name, from the
        /// element's text content. ReadElementContentAsString returns the text and moves the reader
        /// past the element's end tag. An empty element such as &lt;Host/&gt; yields an empty
        /// string, and an element holding child elements makes XmlReader throw.
        /// </summary>
        static void LoadProperty(CitrixConnection c, XmlReader r)
        {
            switch (r.Name)
            {
                case "ApplicationName":
                    {
                        c.ApplicationName = r.ReadElementContentAsString();
                    }
                    break;
                case "ApplicationPath":
                    {
                        c.ApplicationPath = r.ReadElementContentAsString();
                    }
                    break;
                case "ApplicationWorkingFolder":
                    {
                        c.ApplicationWorkingFolder = r.ReadElementContentAsString();
                    }
                    break;
                case "ClientIni":
                    {
                        c.ClientIni = r.ReadElementContentAsString();
                    }
                    break;
                case "ConfigFileName":
                    {
                        c.ConfigFileName = r.ReadElementContentAsString();
                    }
                    break;
                case "CustomUserNameControlId":
                    {
                        c.CustomUserNameControlId = r.ReadElementContentAsString();
                    }
                    break;
                case "EmbeddedConfiguration":
                    {
                        c.EmbeddedConfiguration = r.ReadElementContentAsString();
                    }
                    break;
                case "FileName":
                    {
                        c.FileName = r.ReadElementContentAsString();
                    }
                    break;
                case "Host":
                    {
                        c.Host = r.ReadElementContentAsString();
                    }
                    break;
                case "ServerIni":
                    {
                        c.ServerIni = r.ReadElementContentAsString();
                    }
                    break;
                case "Url":
                    {
                        c.Url = r.ReadElementContentAsString();
                    }
                    break;
                case "CustomJavaScript":
                    {
                        c.CustomJavaScript = r.ReadElementContentAsString();
                    }
                    break;
                case "DefaultDownloadPath":
                    {
                        c.DefaultDownloadPath = r.ReadElementContentAsString();
                    }
                    break;
                case "Domain":
                    {
                        c.Domain = r.ReadElementContentAsString();
                    }
                    break;
                case "DomainControlId":
                    {
                        c.DomainControlId = r.ReadElementContentAsString();
                    }
                    break;
                case "FormId":
                    {
                        c.FormId = r.ReadElementContentAsString();
                    }
                    break;
                case "LanguageCode":
                    {
                        c.LanguageCode = r.ReadElementContentAsString();
                    }
                    break;
                case "MobileDomainControlId":
                    {
                        c.MobileDomainControlId = r.ReadElementContentAsString();
                    }
                    break;
                case "MobileFormId":
                    {
                        c.MobileFormId = r.ReadElementContentAsString();
                    }
                    break;
                case "MobileOTPControlId":
                    {
                        c.MobileOTPControlId = r.ReadElementContentAsString();
                    }
                    break;
                case "MobilePasswordControlId":
                    {
                        c.MobilePasswordControlId = r.ReadElementContentAsString();
                    }
                    break;
                case "MobileSubmitControlId":
                    {
                        c.MobileSubmitControlId = r.ReadElementContentAsString();
                    }
                    break;
                case "MobileUserNameControlId":
                    {
                        c.MobileUserNameControlId = r.ReadElementContentAsString();
                    }
                    break;
                case "OTPControlId":
                    {
                        c.OTPControlId = r.ReadElementContentAsString();
                    }
                    break;
                case "OTPCredentialId":
                    {
                        c.OTPCredentialId = r.ReadElementContentAsString();
                    }
                    break;
                case "OTPPrivateVaultSearchString":
                    {
                        c.OTPPrivateVaultSearchString = r.ReadElementContentAsString();
                    }
                    break;
                case "ProxyCredentialConnectionGroup":
                    {
                        c.ProxyCredentialConnectionGroup = r.ReadElementContentAsString();
                    }
                    break;
                case "ProxyCredentialConnectionID":
                    {
                        c.ProxyCredentialConnectionID = r.ReadElementContentAsString();
                    }
                    break;
                case "ProxyCredentialDynamicDescription":
                    {
                        c.ProxyCredentialDynamicDescription = r.ReadElementContentAsString();
                    }
                    break;
                case "ProxyCredentialDynamicValue":
                    {
                        c.ProxyCredentialDynamicValue = r.ReadElementContentAsString();
                    }
                    break;
                case "ProxyDomain":
                    {
                        c.ProxyDomain = r.ReadElementContentAsString();
                    }
                    break;
                case "ProxyExcludedList":
                    {
                        c.ProxyExcludedList = r.ReadElementContentAsString();
                    }
                    break;
                case "ProxyUrl":
                    {
                        c.ProxyUrl = r.ReadElementContentAsString();
                    }
                    break;
                case "ProxyUsername":
                    {
                        c.ProxyUsername = r.ReadElementContentAsString();
                    }
                    break;
                case "RegularExpression":
                    {
                        c.RegularExpression = r.ReadElementContentAsString();
                    }
                    break;
                // Values for names starting with Safe are stored exactly as read from the XML;
                // this method applies no decoding or conversion to them.
                case "SafeOTPKey":
                    {
                        c.SafeOTPKey = r.ReadElementContentAsString();
                    }
                    break;
                case "SafePassword":
                    {
                        c.SafePassword = r.ReadElementContentAsString();
                    }
                    break;
                case "SafeProxyPassword":
                    {
                        c.SafeProxyPassword = r.ReadElementContentAsString();
                    }
                    break;
                case "UserName":
                    {
                        c.UserName = r.ReadElementContentAsString();
                    }
                    break;
                // Unmatched names are still read so the reader moves past the element; without
                // this the caller would see the element's text as its next node.
                default:
                    r.ReadElementContentAsString();
                    break;
            }
        }

        /// <summary>
        /// Handles Citrix properties that are built from nested elements, not plain text. Only
        /// CustomAutoFillHtmlItems is recognised here.
        /// </summary>
        static void LoadCustomProperty(CitrixConnection c, XmlReader r)
        {
            // A self-closing element has no children and no end tag, so the method returns without
            // moving the reader. The caller's next Read then steps past it, and the property keeps
            // whatever value it already had.
            if (r.IsEmptyElement)
            { return; }

            switch (r.Name)
            {
                case "CustomAutoFillHtmlItems":
                    {
                        // CustomAutoFillHtmlItems reads the nested item elements and returns after
                        // the list's closing tag, so the outer loop resumes at the next sibling.
                        c.CustomAutoFillHtmlItems = CustomAutoFillHtmlItems(r);
                    }
                    break;
                // Other complex names are left unread here, so the caller's loop continues into
                // their child nodes.
                default:

                    break;
            }
        }
        /// <summary>
        /// Fills a CitrixConnection from the children of the element named nodeName. The reader
        /// must be on that element's start tag when this is called. Each child element is sent to a
        /// helper chosen by the category that GetElementType returns for its name, and the loop
        /// ends at the matching end tag or at the end of input.
        /// </summary>
        static void LoadCitrixConnection(XmlReader reader, CitrixConnection connection, string nodeName = "CitrixConnection")
        {
            // A self-closing record has no end tag to wait for, so reading on would run into the
            // following sibling records.
            if (reader.IsEmptyElement)
                return;
            // Set only when the record's own end tag is reached. This lets the loop stop without
            // consuming any node after it.
            var loop = false;
            while (!loop && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        // GetElementType maps the child's name to a ConnectionLoaderPropertyType
                        // using the lookup field passed as its first argument. The result decides
                        // which helper reads the element.
                        switch (GetElementType(cb2e6dd7c1afbd3c9de85480315b637b3, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                LoadCitrixConnectionBase(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.ByteArray:
                                LoadCitrixConnectionString(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                LoadCitrixConnectionNumeric(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                LoadCitrixConnectionInt(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Complex:
                                LoadCustomProperty(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                LoadProperty(connection, reader);
                                break;
                            // Names GetElementType cannot classify are reported through
                            // diagnostics. Skip then moves the reader past the whole element,
                            // including any child elements, so unknown nested content is not
                            // parsed as connection properties.
                            default:
                                diagnostics(reader.Name);
                                reader.Skip();
                                break;
                        }
                        break;
                    // End tags of child elements are passed over, and only the one named nodeName
                    // stops the loop. A nested element with that same name would also end the
                    // loop.
                    case XmlNodeType.EndElement:
                        if (reader.Name == nodeName)
                        {
                            loop = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Assigns the single string property SafeLink of a CloudBerry Remote Assistant connection
        /// from the current element's text.
        /// </summary>
        static void LoadPropertyCloudBerryRemoteAssistantConnection(CloudBerryRemoteAssistantConnection c, XmlReader r)
        {
            switch (r.Name)
            {
                case "SafeLink":
                    c.SafeLink = r.ReadElementContentAsString();
                    break;
                // Consumes elements with any other name so the reader stays aligned with the
                // loader loop.
                default:
                    r.ReadElementContentAsString();
                    break;
            }
        }

        /// <summary>
        /// Same walk as the Citrix loader, but only the String category is read. Every other
        /// category returned by GetElementType is reported and skipped.
        /// </summary>
        static void LoadCloudBerryRemoteAssistantConnection(XmlReader reader, CloudBerryRemoteAssistantConnection connection, string nodeName = "CloudBerryRemoteAssistantConnection")
        {
            // Returns early for a self-closing record, which has no end tag for the loop to find.
            if (reader.IsEmptyElement)
                return;
            var loop = false;
            while (!loop && reader.Read())
            {
                switch (reader.NodeType)
                {

                    case XmlNodeType.Element:
                        switch (GetElementType(ce4216068f744d125a5abd2c2a1e5b953, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.String:
                                LoadPropertyCloudBerryRemoteAssistantConnection(connection, reader);
                                break;
                            // This includes categories such as Bool or Int if the lookup returns
                            // them for this connection type, because no setter for them exists
                            // here.
                            default:
                                diagnostics(reader.Name);
                                reader.Skip();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == nodeName)
                        {
                            loop = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads boolean settings of a command-line connection. Each value is taken as text and
        /// converted by ParseBool before it is assigned.
        /// </summary>
        static void LoadPropertyCmd(CmdConnection c, XmlReader r)
        {
            switch (r.Name)
            {
                case "Run64BitsMode":
                    c.Run64BitsMode = ParseBool(r.ReadElementContentAsString());
                    break;
                case "RunAsAdministrator":
                    c.RunAsAdministrator = ParseBool(r.ReadElementContentAsString());
                    break;
                case "RunAsDifferentUser":
                    c.RunAsDifferentUser = ParseBool(r.ReadElementContentAsString());
                    break;
                case "RunAsNetOnly":
                    c.RunAsNetOnly = ParseBool(r.ReadElementContentAsString());
                    break;
                case "UseDefaultWorkingDirectory":
                    c.UseDefaultWorkingDirectory = ParseBool(r.ReadElementContentAsString());
                    break;
                case "UseShellExecute":
                    c.UseShellExecute = ParseBool(r.ReadElementContentAsString());
                    break;
                // Any other name is consumed and its value is dropped, so the reader still
                // advances past the element.
                default:
                    r.ReadElementContentAsString();
                    break;
            }
        }

        /// <summary>
        /// Reads enum-typed settings, converting the element text with ParseEnum for the property's
        /// enum type. The five parameter data types share CmdParamDataType, and the element name
        /// picks which of the five properties is set.
        /// </summary>
        static void LoadEnumCmd(CmdConnection c, XmlReader r)
        {
            switch (r.Name)
            {
                case "CaptureOutputMode":
                    c.CaptureOutputMode = ParseEnum<CommandLineCaptureOutputMode>(r.ReadElementContentAsString());
                    break;
                case "ExecutionMode":
                    c.ExecutionMode = ParseEnum<CommandLineExecutionMode>(r.ReadElementContentAsString());
                    break;
                case "Parameter1DataType":
                    c.Parameter1DataType = ParseEnum<CmdParamDataType>(r.ReadElementContentAsString());
                    break;
                case "Parameter2DataType":
                    c.Parameter2DataType = ParseEnum<CmdParamDataType>(r.ReadElementContentAsString());
                    break;
                case "Parameter3DataType":
                    c.Parameter3DataType = ParseEnum<CmdParamDataType>(r.ReadElementContentAsString());
                    break;
                case "Parameter4DataType":
                    c.Parameter4DataType = ParseEnum<CmdParamDataType>(r.ReadElementContentAsString());
                    break;
                case "Parameter5DataType":
                    c.Parameter5DataType = ParseEnum<CmdParamDataType>(r.ReadElementContentAsString());
                    break;
                default:
                    r.ReadElementContentAsString();
                    break;
            }
        }

        /// <summary>
        /// Reads integer settings from element text through ParseInt. EmbeddedWaitTime and Port are
        /// the only names assigned.
        /// </summary>
        static void LoadIntCmd(CmdConnection c, XmlReader r)
        {
            switch (r.Name)
            {
                case "EmbeddedWaitTime":
                    {
                        c.EmbeddedWaitTime = ParseInt(r.ReadElementContentAsString());
                    }
                    break;
                case "Port":
                    {
                        c.Port = ParseInt(r.ReadElementContentAsString());
                    }
                    break;
                default:
                    r.ReadElementContentAsString();
                    break;
            }
        }

        /// <summary>
        /// Reads string settings of a command-line connection, taking each value as the element's
        /// raw text. An empty element sets the property to an empty string.
        /// </summary>
        static void LoadStringCmd(CmdConnection c, XmlReader r)
        {
            switch (r.Name)
            {
                case "Arguments":
                    {
                        c.Arguments = r.ReadElementContentAsString();
                    }
                    break;
                case "CaptureOutputFilePath":
                    {
                        c.CaptureOutputFilePath = r.ReadElementContentAsString();
                    }
                    break;
                case "Domain":
                    {
                        c.Domain = r.ReadElementContentAsString();
                    }
                    break;
                case "Host":
                    {
                        c.Host = r.ReadElementContentAsString();
                    }
                    break;
                case "Parameter1Label":
                    {
                        c.Parameter1Label = r.ReadElementContentAsString();
                    }
                    break;
                case "Parameter2Label":
                    {
                        c.Parameter2Label = r.ReadElementContentAsString();
                    }
                    break;
                case "Parameter3Label":
                    {
                        c.Parameter3Label = r.ReadElementContentAsString();
                    }
                    break;
                case "Parameter4Label":
                    {
                        c.Parameter4Label = r.ReadElementContentAsString();
                    }
                    break;
                case "Parameter5Label":
                    {
                        c.Parameter5Label = r.ReadElementContentAsString();
                    }
                    break;
                case "ProcessName":
                    {
                        c.ProcessName = r.ReadElementContentAsString();
                    }
                    break;
                // The SafeParam defaults and SafePassword are stored as read, with no conversion
                // applied in this method.
                case "SafeParam1Default":
                    {
                        c.SafeParam1Default = r.ReadElementContentAsString();
                    }
                    break;
                case "SafeParam2Default":
                    {
                        c.SafeParam2Default = r.ReadElementContentAsString();
                    }
                    break;
                case "SafeParam3Default":
                    {
                        c.SafeParam3Default = r.ReadElementContentAsString();
                    }
                    break;
                case "SafeParam4Default":
                    {
                        c.SafeParam4Default = r.ReadElementContentAsString();
                    }
                    break;
                case "SafeParam5Default":
                    {
                        c.SafeParam5Default = r.ReadElementContentAsString();
                    }
                    break;
                case "SafePassword":
                    {
                        c.SafePassword = r.ReadElementContentAsString();
                    }
                    break;
                case "UserName":
                    {
                        c.UserName = r.ReadElementContentAsString();
                    }
                    break;
                // Unrecognised string names are consumed without being assigned, which keeps the
                // reader past the element.
                default:
                    r.ReadElementContentAsString();
                    break;
            }
        }
        /// <summary>
        /// Fills a CmdConnection from the children of the element named nodeName. It dispatches
        /// Bool, Enum, Int and String categories to the four Cmd setters above, and stops at the
        /// matching end tag.
        /// </summary>
        static void LoadCmdConnection(XmlReader reader, CmdConnection connection, string nodeName = "CmdConnection")
        {
            // A self-closing record is left as it is, since there is no end tag for the loop to
            // stop on.
            if (reader.IsEmptyElement)
                return;
            var loop = false;
            while (!loop && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The lookup field passed here is specific to command-line connections, so
                        // a name is classified by its meaning on CmdConnection.
                        switch (GetElementType(c337dd8b34f71b4880f7f608699bc7ba7, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                LoadPropertyCmd(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                LoadEnumCmd(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                LoadIntCmd(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                LoadStringCmd(connection, reader);
                                break;
                            default:
                                diagnostics(reader.Name);
                                reader.Skip();
                                break;
                        }
                        break;
                    // Only the record's own end tag ends the walk. End tags of the child elements
                    // are passed over.
                    case XmlNodeType.EndElement:
                        if (reader.Name == nodeName)
                        {
                            loop = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the array of auto-fill items from the children of a CustomAutoFillHtmlItems
        /// element. The reader must be on that element's start tag.
        /// </summary>
        static WebCustomAutoFillHtmlItem[] CustomAutoFillHtmlItems(XmlReader r)
        {
            // A self-closing list gives an empty array, not null, and the reader is not moved.
            if (r.IsEmptyElement)
            {
                return new WebCustomAutoFillHtmlItem[0];
            }
            var list = new List<WebCustomAutoFillHtmlItem>();

            // Every child start tag is read as one item, whatever its name, and the name
            // CustomAutoFillHtmlItem is passed to ReadWebCustomAutoFillHtmlItem as the end tag to
            // stop at.
            while (r.Read())
            {
                switch (r.NodeType)
                {
                    case XmlNodeType.Element:
                        var val = new WebCustomAutoFillHtmlItem();
                        ReadWebCustomAutoFillHtmlItem(r, val, "CustomAutoFillHtmlItem");
                        list.Add(val);
                        break;
                    // The first end tag seen at this level ends the list. Because of this,
                    // ReadWebCustomAutoFillHtmlItem must leave the reader on or past each item's
                    // own end tag. Otherwise the list would close after its first item.
                    case XmlNodeType.EndElement:
                        return list.ToArray();
                }
            }
            // Reached only if the input ends before the list's end tag. Whatever items were read
            // up to that point are returned.
            return list.ToArray();
        }
    }
}
#endregion
