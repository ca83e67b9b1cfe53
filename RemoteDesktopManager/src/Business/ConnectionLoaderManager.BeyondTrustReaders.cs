/*
 * Fills connection objects from an XmlReader that sits on a connection element, with one set of
 * readers for each connection class. Each entry method loops over the child nodes and asks
 * GetValue which value kind an element name has. It then hands the element to a reader for that
 * kind, which captures the name, reads the text and sets the matching property. An element whose
 * kind has no case is logged and skipped whole. The loop ends at the end tag named by pNameVB or
 * at the end of input, and complex values, here only the autofill item list, are built into an
 * array by a nested loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security;
using System.Windows.Forms;
using System.Xml;


namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {

        /// <summary>
        /// Handles elements that the lookup classes as String, with the reader on the element's
        /// start tag. Every case stores the raw text unchanged, so an empty element gives an empty
        /// string, not null. ReadElementContentAsString throws if the element holds child elements
        /// rather than simple text.
        /// </summary>
        private static void ReadBeyondTrustPasswordSafeConsoleConnectionPropertyValue(BeyondTrustPasswordSafeConsoleConnection pConnection, XmlReader pXmlReader )
        {
            // The name must be taken before the read below, because ReadElementContentAsString
            // moves the reader past the end tag, and Name then belongs to the next node.
            string lName = pXmlReader.Name;
            string lValue = pXmlReader.ReadElementContentAsString();
            switch (lName)
            {
                case "AccountID":
                    pConnection.AccountID = lValue;
                    break;
                case "AccountName":
                    pConnection.AccountName = lValue;
                    break;
                case "Host":
					pConnection.Host = lValue;
                    break;
                case "SafeApplicationAPIKey":
                    pConnection.SafeApplicationAPIKey = lValue;
                    break;
                case "SystemID":
                    pConnection.SystemID = lValue;
                    break;
                case "SystemName":
                    pConnection.SystemName = lValue;
                    break;
                case "TemplateID":
                    pConnection.TemplateID = lValue;
                    break;
                case "CustomJavaScript":
                    pConnection.CustomJavaScript = lValue;
                    break;
                case "DefaultDownloadPath":
                    pConnection.DefaultDownloadPath = lValue;
                    break;
                case "Domain":
                    pConnection.Domain = lValue;
                    break;
                case "DomainControlId":
                    pConnection.DomainControlId = lValue;
                    break;
                case "FormId":
                    pConnection.FormId = lValue;
                    break;
                case "LanguageCode":
                    pConnection.LanguageCode = lValue;
                    break;
                case "MobileDomainControlId":
                    pConnection.MobileDomainControlId = lValue;
                    break;
                case "MobileFormId":
                    pConnection.MobileFormId = lValue;
                    break;
                case "MobileOTPControlId":
                    pConnection.MobileOTPControlId = lValue;
                    break;
                case "MobilePasswordControlId":
                    pConnection.MobilePasswordControlId = lValue;
                    break;
                case "MobileSubmitControlId":
                    pConnection.MobileSubmitControlId = lValue;
                    break;
                case "MobileUserNameControlId":
                    pConnection.MobileUserNameControlId = lValue;
                    break;
                case "OTPControlId":
                    pConnection.OTPControlId = lValue;
                    break;
                case "OTPCredentialId":
                    pConnection.OTPCredentialId = lValue;
                    break;
                case "OTPPrivateVaultSearchString":
                    pConnection.OTPPrivateVaultSearchString = lValue;
                    break;
                case "PasswordControlId":
                    pConnection.PasswordControlId = lValue;
                    break;
                case "ProxyCredentialConnectionGroup":
                    pConnection.ProxyCredentialConnectionGroup = lValue;
                    break;
                case "ProxyCredentialConnectionID":
                    pConnection.ProxyCredentialConnectionID = lValue;
                    break;
                case "ProxyCredentialDynamicDescription":
                    pConnection.ProxyCredentialDynamicDescription = lValue;
                    break;
                case "ProxyCredentialDynamicValue":
                    pConnection.ProxyCredentialDynamicValue = lValue;
                    break;
                case "ProxyDomain":
                    pConnection.ProxyDomain = lValue;
                    break;
                case "ProxyExcludedList":
                    pConnection.ProxyExcludedList = lValue;
                    break;
                case "ProxyUrl":
                    pConnection.ProxyUrl = lValue;
                    break;
                case "ProxyUsername":
                    pConnection.ProxyUsername = lValue;
                    break;
                case "RegularExpression":
                    pConnection.RegularExpression = lValue;
                    break;
                case "SafeOTPKey":
                    pConnection.SafeOTPKey = lValue;
                    break;
                case "SafePassword":
                    pConnection.SafePassword = lValue;
                    break;
                case "SafeProxyPassword":
                    pConnection.SafeProxyPassword = lValue;
                    break;
                case "SubmitControlId":
                    pConnection.SubmitControlId = lValue;
                    break;
                case "UserName":
                    pConnection.UserName = lValue;
                    break;
                case "UserNameControlId":
                    pConnection.UserNameControlId = lValue;
                    break;

                // A name that the lookup classes as String but that has no case here has still had
                // its content consumed above; the value is simply dropped.
                default:
                    break;
            }
        }

        /// <summary>
        /// Called for elements that the lookup classes as Complex. Only CustomAutoFillHtmlItems has
        /// a case; for any other name nothing is read, so the caller's loop goes on into that
        /// element's children.
        /// </summary>
        private static void ReadBeyondTrustPasswordSafeConsoleConnectionPropertyComplexValue(BeyondTrustPasswordSafeConsoleConnection pConnection, XmlReader pXmlReader)
        {
            // A self-closing element has no children or end tag to read. Leaving the reader on it
            // lets the caller's next Read move to the following node, and the property keeps its
            // previous value.
            if (pXmlReader.IsEmptyElement)
            {
                return;
            }

            switch (pXmlReader.Name)
            {
                case "CustomAutoFillHtmlItems":
                    // The returned array replaces any list the connection held before; an empty
                    // container element never gets here, so the list is not cleared.
                    pConnection.CustomAutoFillHtmlItems = ReadWebCustomAutoFillHtmlItem(pXmlReader);
                    break;

            }
        }

        /// <summary>
        /// Reads one connection element into pConnection, starting with the reader on its start
        /// tag. pNameVB is the end tag that stops the loop; it defaults to the class name, and a
        /// caller can pass another name when the element is named differently. End tags with other
        /// names, such as those of nested elements, do not stop it.
        /// </summary>
        private static void ReadBeyondTrustPasswordSafeConsoleConnection(XmlReader pXmlReader, BeyondTrustPasswordSafeConsoleConnection pConnection, string pNameVB = nameof(BeyondTrustPasswordSafeConsoleConnection))
        {
            // A self-closing element never produces a matching end tag, so without this return the
            // loop would read on through the rest of the document.
            if (pXmlReader.IsEmptyElement)
            {
                return;
            }

            bool done = false;

            // done is tested before Read, so the loop stops on the closing tag instead of reading
            // one node beyond it. Read returning false at the end of input also ends the loop.
            while (!done && pXmlReader.Read())
            {
                switch (pXmlReader.NodeType)
                {
                    case XmlNodeType.Element:

                        // The lookup maps the element name to a value kind. The Bool, Enum and Int
                        // readers called below are defined elsewhere in this partial class.
                        ConnectionLoaderPropertyType lValueType = ConnectionLoaderManager.GetValue(c4fe04990a4976059ae625e6dbd8527c6, pXmlReader.Name);


                        switch (lValueType)
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ReadBeyondTrustPasswordSafeConsoleConnectionPropertyValueBool(pConnection, pXmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                ReadBeyondTrustPasswordSafeConsoleConnectionPropertyValueEnum(pConnection, pXmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                ReadBeyondTrustPasswordSafeConsoleConnectionPropertyValueInt(pConnection, pXmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Complex:
                                ReadBeyondTrustPasswordSafeConsoleConnectionPropertyComplexValue(pConnection, pXmlReader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ReadBeyondTrustPasswordSafeConsoleConnectionPropertyValue(pConnection, pXmlReader);
                                break;

                            default:

                                // Any kind without a case above ends up here. The element name is
                                // passed to LogInvalidOrPartialPasswowrd, then Skip moves past the
                                // element and all its children, so nothing inside it is taken as a
                                // property.
                                ConnectionLoaderManager.LogInvalidOrPartialPasswowrd(pXmlReader.Name);
                                pXmlReader.Skip();
                                break;
                        }

                        break;
                    // Text, whitespace and comment nodes match neither case and are passed over.
                    case XmlNodeType.EndElement:

                        if (pXmlReader.Name == pNameVB)
                        {
                            done = true;
                        }
                        break;
                }
            }
        }
 

        /// <summary>
        /// Despite its name, this reader is used only for the Bool kind of BoxNetConnection: each
        /// listed name is converted with CBool. A name with no case still has its content consumed.
        /// </summary>
        private static void ReadBoxNetConnectionPropertyValue(BoxNetConnection pConnection, XmlReader pXmlReader )
        {
            string lName = pXmlReader.Name;
            string lValue = pXmlReader.ReadElementContentAsString();
            switch (lName)
            {
                case "AllowCopy":
                    pConnection.AllowCopy = CBool(lValue);
                    break;
                case "Anonymous":
                    pConnection.Anonymous = CBool(lValue);
                    break;
                case "AutoSubmit":
                    pConnection.AutoSubmit = CBool(lValue);
                    break;
                case "DisableAutoSubmit":
                    pConnection.DisableAutoSubmit = CBool(lValue);
                    break;
                case "SecureTransfers":
                    pConnection.SecureTransfers = CBool(lValue);
                    break;
                case "ShowFilesInTreeView":
                    pConnection.ShowFilesInTreeView = CBool(lValue);
                    break;
                case "ShowLocalFiles":
                    pConnection.ShowLocalFiles = CBool(lValue);
                    break;
                case "UseMD5":
                    pConnection.UseMD5 = CBool(lValue);
                    break;
                case "UseMyAccountSettings":
                    pConnection.UseMyAccountSettings = CBool(lValue);
                    break;

                default:
                    break;
            }
        }


        /// <summary>
        /// Int kind for BoxNetConnection. VerboseLevel is the only known name; the element is
        /// consumed for any other name too.
        /// </summary>
        private static void ReadBoxNetConnectionPropertyValueInt(BoxNetConnection pConnection, XmlReader pXmlReader)
        {
            string lName = pXmlReader.Name;
            string lValue = pXmlReader.ReadElementContentAsString();
            switch (lName)
            {
                case "VerboseLevel":
                    // The level is stored as its number, so one outside the known levels is kept
                    // as is without an error.
                    pConnection.VerboseLevel = CInt(lValue);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// String kind for BoxNetConnection; values are stored as read, so an empty element gives
        /// an empty string.
        /// </summary>
        private static void ReadBoxNetConnectionPropertyValueString(BoxNetConnection pConnection, XmlReader pXmlReader)
        {
            string lName = pXmlReader.Name;
            string lValue = pXmlReader.ReadElementContentAsString();
            switch (lName)
            {
                case "LocalPath":
                    pConnection.LocalPath = lValue;
                    break;
                case "SafePassword":
                    pConnection.SafePassword = lValue;
                    break;
                case "UserName":
                    pConnection.UserName = lValue;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same loop as the BeyondTrustPasswordSafeConsoleConnection reader, but with its own
        /// lookup table. BoxNetConnection has no Enum or Complex reader, so those kinds go to the
        /// default branch and are logged and skipped.
        /// </summary>
        private static void ReadBoxNetConnection(XmlReader pXmlReader, BoxNetConnection pConnection, string pNameVB = nameof(BoxNetConnection))
        {
            if (pXmlReader.IsEmptyElement)
            {
                return;
            }

            bool done = false;

            while (!done && pXmlReader.Read())
            {
                switch (pXmlReader.NodeType)
                {
                    case XmlNodeType.Element:

                        // A different table from the one used above, so the same element name can
                        // have a different kind for each connection class.
                        ConnectionLoaderPropertyType lValueType = ConnectionLoaderManager.GetValue(caf35a38f958b2300e49a098e7e2ea80b, pXmlReader.Name);


                        switch (lValueType)
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ReadBoxNetConnectionPropertyValue(pConnection, pXmlReader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                ReadBoxNetConnectionPropertyValueInt(pConnection, pXmlReader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ReadBoxNetConnectionPropertyValueString(pConnection, pXmlReader);
                                break;
                            default:

                                ConnectionLoaderManager.LogInvalidOrPartialPasswowrd(pXmlReader.Name);
                                pXmlReader.Skip();
                                break;
                        }

                        break;
                    case XmlNodeType.EndElement:

                        // Only the end tag named by pNameVB ends the loop; the end tags of skipped
                        // or nested elements do not.
                        if (pXmlReader.Name == pNameVB)
                        {
                            done = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Bool kind for ChromeRemoteDesktopConnection: AlwaysAskForPIN and AutoSubmit are
        /// converted with CBool, and other names are consumed and ignored.
        /// </summary>
        private static void ReadChromeRemoteDesktopConnectionPropertyValue(ChromeRemoteDesktopConnection pConnection, XmlReader pXmlReader)
        {
            string lName = pXmlReader.Name;
            string lValue = pXmlReader.ReadElementContentAsString();

            switch (lName)
            {
                case "AlwaysAskForPIN":
                    pConnection.AlwaysAskForPIN = CBool(lValue);
                    break;
                case "AutoSubmit":
                    pConnection.AutoSubmit = CBool(lValue);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// String kind for ChromeRemoteDesktopConnection. PIN and SafePIN are set independently,
        /// each from its own element, and nothing here links the two.
        /// </summary>
        private static void ReadChromeRemoteDesktopConnectionPropertyValueString(ChromeRemoteDesktopConnection pConnection, XmlReader pXmlReader)
        {
            string lName = pXmlReader.Name;
            string lValue = pXmlReader.ReadElementContentAsString();

            switch (lName)
            {
                case "Host":
                    pConnection.Host = lValue;
                    break;
                case "PIN":
                    pConnection.PIN = lValue;
                    break;
                case "SafePassword":
                    pConnection.SafePassword = lValue;
                    break;
                case "SafePIN":
                    pConnection.SafePIN = lValue;
                    break;
                case "Username":
                    pConnection.Username = lValue;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads a ChromeRemoteDesktopConnection element with the same loop pattern. Only the Bool
        /// and String kinds are handled; any other kind is logged and skipped.
        /// </summary>
        private static void ReadChromeRemoteDesktopConnection(XmlReader pXmlReader, ChromeRemoteDesktopConnection pConnection, string pNameVB = nameof(ChromeRemoteDesktopConnection))
        {
            if (pXmlReader.IsEmptyElement)
            {
                return;
            }

            bool done = false;

            while (!done && pXmlReader.Read())
            {
                switch (pXmlReader.NodeType)
                {
                    case XmlNodeType.Element:

                        // The lookup table for this class; kinds other than Bool and String that
                        // it returns reach the default branch.
                        ConnectionLoaderPropertyType lValueType = ConnectionLoaderManager.GetValue(c26e40d48a43df534d85c6f217d15c841, pXmlReader.Name);


                        switch (lValueType)
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                ReadChromeRemoteDesktopConnectionPropertyValue(pConnection, pXmlReader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                ReadChromeRemoteDesktopConnectionPropertyValueString(pConnection, pXmlReader);
                                break;
                            default:

                                ConnectionLoaderManager.LogInvalidOrPartialPasswowrd(pXmlReader.Name);
                                pXmlReader.Skip();
                                break;
                        }

                        break;
                    case XmlNodeType.EndElement:

                        if (pXmlReader.Name == pNameVB)
                        {
                            done = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a container element into an array. Each child element becomes one item, filled by
        /// the overload that takes an item and an end tag name.
        /// </summary>
        private static WebCustomAutoFillHtmlItem[] ReadWebCustomAutoFillHtmlItem(XmlReader pXmlReader)
        {

            // A self-closing container gives an empty array, never null, so the caller always
            // stores an array.
            if (pXmlReader.IsEmptyElement)
            {
                return new WebCustomAutoFillHtmlItem[] { };
            }

            List<WebCustomAutoFillHtmlItem> lArray = new List<WebCustomAutoFillHtmlItem>();

            // Every child element is treated as an item, whatever its name; non-element nodes such
            // as whitespace are passed over.
            while (pXmlReader.Read())
            {
                switch (pXmlReader.NodeType)
                {
                    case XmlNodeType.Element:

                        WebCustomAutoFillHtmlItem lItem = new WebCustomAutoFillHtmlItem();

                        // The overload is given the item's class name as its stopping end tag, so
                        // each item's own end tag ends that inner read.
                        ReadWebCustomAutoFillHtmlItem(pXmlReader, lItem, nameof(WebCustomAutoFillHtmlItem));
                        lArray.Add(lItem);
                        break;

                    case XmlNodeType.EndElement:
                        // Returns at the first end tag this loop meets. That tag is the
                        // container's own end only if each item read leaves the reader past the
                        // item's end tag.
                        return lArray.ToArray();
                }
            }

            // Reached only when the input ends before the container's closing tag; the items read
            // so far are returned.
            return lArray.ToArray();
        }

    }



}
