/*
 * Reads the child elements of a ControlUp connection element from an XmlReader and copies their
 * text into the matching properties of a ControlUpConnection. LoadInternal walks the nodes, looks
 * up each element name in the c6b4c0cbb76dab17133127c1ac0b3db37 table to get its property kind,
 * and passes the reader to the Format method for that kind, which compares the name against the
 * IdControlUp constants and assigns one property. The reader is the shared state: the bool, enum,
 * int and string Format methods consume the whole element, so LoadInternal must inspect the node
 * they leave behind before reading again. Elements whose kind matches none of the five handled
 * cases are logged and skipped. ParseComplexIntArrayElement separately gathers repeated child
 * elements into a PasswordListItem array through LoadChildInternal.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provides custom connection loader parsing for structured connection formats.
    /// Implements ControlUp connection file parsing with definitions for different XML element types.
    /// </summary>
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Parses a Boolean property from ControlUp connection XML and assigns it to the connection object.
        /// </summary>
        /// <param name="controlUpConnection">ControlUp connection object to update.</param>
        /// <param name="xmlReader">XML reader positioned at the element to parse.</param>
        private static void FormatBoolElement(ControlUpConnection controlUpConnection, XmlReader xmlReader)
        {
            // The name is captured first because ReadElementContentAsString moves the reader off
            // this element, after which Name describes the following node instead.
            string key = xmlReader.Name;
            // Reads the element's text and leaves the reader just past its end tag; a self-closing
            // element such as <ShowUrl/> yields an empty string, and an element holding child
            // elements makes this call throw an XmlException.
            string value = xmlReader.ReadElementContentAsString();

            // Each test compares the name with one id constant and returns after assigning, so one
            // element sets at most one property; a name matching no constant leaves the connection
            // unchanged, though its content has already been consumed.
            if (key == IdControlUpCloseOtherInstances)
            {
                controlUpConnection.CloseOtherInstances = ParseBool(value);
                return;
            }

            if (key == IdControlUpAlwaysLaunchOnProtocolRequest)
            {
                controlUpConnection.AlwaysLaunchOnProtocolRequest = ParseBool(value);
                return;
            }

            if (key == IdControlUpAutoFillLogin)
            {
                controlUpConnection.AutoFillLogin = ParseBool(value);
                return;
            }

            if (key == IdControlUpAutomaticRefresh)
            {
                controlUpConnection.AutomaticRefresh = ParseBool(value);
                return;
            }

            if (key == IdControlUpAutoSubmit)
            {
                controlUpConnection.AutoSubmit = ParseBool(value);
                return;
            }

            if (key == IdControlUpClearCache)
            {
                controlUpConnection.ClearCache = ParseBool(value);
                return;
            }

            if (key == IdControlUpDisableAutoFillOnNewTab)
            {
                controlUpConnection.DisableAutoFillOnNewTab = ParseBool(value);
                return;
            }

            if (key == IdControlUpDisableAutomation)
            {
                controlUpConnection.DisableAutomation = ParseBool(value);
                return;
            }

            if (key == IdControlUpDisableAutoSubmit)
            {
                controlUpConnection.DisableAutoSubmit = ParseBool(value);
                return;
            }

            if (key == IdControlUpDisableLoadingMessages)
            {
                controlUpConnection.DisableLoadingMessages = ParseBool(value);
                return;
            }

            if (key == IdControlUpDisableSameOriginPolicy)
            {
                controlUpConnection.DisableSameOriginPolicy = ParseBool(value);
                return;
            }

            if (key == IdControlUpEnableAutoFillDelay)
            {
                controlUpConnection.EnableAutoFillDelay = ParseBool(value);
                return;
            }

            if (key == IdControlUpEnableKeyboardShortcuts)
            {
                controlUpConnection.EnableKeyboardShortcuts = ParseBool(value);
                return;
            }

            if (key == IdControlUpEnableWebBrowserExtension)
            {
                controlUpConnection.EnableWebBrowserExtension = ParseBool(value);
                return;
            }

            if (key == IdControlUpForce32Bit)
            {
                controlUpConnection.Force32Bit = ParseBool(value);
                return;
            }

            if (key == IdControlUpForceHttps)
            {
                controlUpConnection.ForceHttps = ParseBool(value);
                return;
            }

            if (key == IdControlUpIgnoreCertificateAuthentication)
            {
                controlUpConnection.IgnoreCertificateAuthentication = ParseBool(value);
                return;
            }

            if (key == IdControlUpIgnoreCertificateErrors)
            {
                controlUpConnection.IgnoreCertificateErrors = ParseBool(value);
                return;
            }

            if (key == IdControlUpNoMerge)
            {
                controlUpConnection.NoMerge = ParseBool(value);
                return;
            }

            if (key == IdControlUpOnlySendPasswordInPasswordField)
            {
                controlUpConnection.OnlySendPasswordInPasswordField = ParseBool(value);
                return;
            }

            if (key == IdControlUpOpenInNewWindow)
            {
                controlUpConnection.OpenInNewWindow = ParseBool(value);
                return;
            }

            if (key == IdControlUpOverrideDefaultDownloadPath)
            {
                controlUpConnection.OverrideDefaultDownloadPath = ParseBool(value);
                return;
            }

            if (key == IdControlUpPrivateSession)
            {
                controlUpConnection.PrivateSession = ParseBool(value);
                return;
            }

            if (key == IdControlUpPromptForCredentials)
            {
                controlUpConnection.PromptForCredentials = ParseBool(value);
                return;
            }

            if (key == IdControlUpProxyPromptForCredentials)
            {
                controlUpConnection.ProxyPromptForCredentials = ParseBool(value);
                return;
            }

            if (key == IdControlUpScriptErrorsSuppressed)
            {
                controlUpConnection.ScriptErrorsSuppressed = ParseBool(value);
                return;
            }

            if (key == IdControlUpShowFavicon)
            {
                controlUpConnection.ShowFavicon = ParseBool(value);
                return;
            }

            if (key == IdControlUpShowToolbar)
            {
                controlUpConnection.ShowToolbar = ParseBool(value);
                return;
            }

            if (key == IdControlUpShowUrl)
            {
                controlUpConnection.ShowUrl = ParseBool(value);
                return;
            }

            if (key == IdControlUpSubmitWithoutUserName)
            {
                controlUpConnection.SubmitWithoutUserName = ParseBool(value);
                return;
            }

            if (key == IdControlUpUrlEncodeBasicAuthentication)
            {
                controlUpConnection.UrlEncodeBasicAuthentication = ParseBool(value);
                return;
            }

            if (key == IdControlUpUseBasicAuthentication)
            {
                controlUpConnection.UseBasicAuthentication = ParseBool(value);
                return;
            }

            if (key == IdControlUpUseRegularExpression)
            {
                // Being the last test, this branch omits the return; a name that matched none of
                // the constants above reaches here and, if it also fails this test, the method
                // ends with nothing assigned.
                controlUpConnection.UseRegularExpression = ParseBool(value);
            }
        }

        /// <summary>
        /// Parses an Enum property from ControlUp connection XML and assigns it to the connection object.
        /// </summary>
        /// <param name="controlUpConnection">ControlUp connection object to update.</param>
        /// <param name="xmlReader">XML reader positioned at the element to parse.</param>
        private static void FormatEnumElement(ControlUpConnection controlUpConnection, XmlReader xmlReader)
        {
            // Same pattern as FormatBoolElement: the name is saved before the content read moves
            // the reader, and at most one property is assigned per element.
            string key = xmlReader.Name;
            string value = xmlReader.ReadElementContentAsString();

            if (key == IdControlUpAuthenticationMode)
            {
                // The type argument passed to ParseEnum is chosen per branch to match the property
                // it feeds; the text itself is handed over unchanged.
                controlUpConnection.AuthenticationMode = ParseEnum<WebBrowserAuthenticationMode>(value);
                return;
            }

            if (key == IdControlUpBrowserExtensionLinkerCompareType)
            {
                controlUpConnection.BrowserExtensionLinkerCompareType = ParseEnum<BrowserExtensionLinkerCompareType>(value);
                return;
            }

            if (key == IdControlUpChromeProxyType)
            {
                controlUpConnection.ChromeProxyType = ParseEnum<ChromeProxyType>(value);
                return;
            }

            if (key == IdControlUpDefaultDownloadAction)
            {
                controlUpConnection.DefaultDownloadAction = ParseEnum<ChromeDownloadAction>(value);
                return;
            }

            if (key == IdControlUpMozillaManualProxyConfigurationProxyType)
            {
                controlUpConnection.MozillaManualProxyConfigurationProxyType = ParseEnum<MozillaManualProxyConfigurationProxyType>(value);
                return;
            }

            if (key == IdControlUpMozillaProxyType)
            {
                controlUpConnection.MozillaProxyType = ParseEnum<MozillaNetworkProxyType>(value);
                return;
            }

            if (key == IdControlUpOTPCodeSize)
            {
                controlUpConnection.OTPCodeSize = ParseEnum<OTPCodeSize>(value);
                return;
            }

            if (key == IdControlUpOTPHashAlgorithm)
            {
                controlUpConnection.OTPHashAlgorithm = ParseEnum<OTPHashAlgorithm>(value);
                return;
            }

            if (key == IdControlUpProxyCredentialSource)
            {
                controlUpConnection.ProxyCredentialSource = ParseEnum<CredentialSourceMode>(value);
                return;
            }

            if (key == IdControlUpTabPageMode)
            {
                controlUpConnection.TabPageMode = ParseEnum<WebTabPageMode>(value);
                return;
            }

            if (key == IdControlUpUseLegacyClick)
            {
                // UseLegacyClick is filled through ParseEnum<DefaultBoolean> rather than
                // ParseBool, so its element must be classified as an enum, not a bool, in the
                // lookup table for this branch to be reached.
                controlUpConnection.UseLegacyClick = ParseEnum<DefaultBoolean>(value);
                return;
            }

            if (key == IdControlUpWebBrowserSubApplication)
            {
                // When no branch matches, the enum text read above is discarded and every property
                // of the connection keeps its previous value.
                controlUpConnection.WebBrowserSubApplication = ParseEnum<WebBrowserSubApplication>(value);
            }
        }

        /// <summary>
        /// Parses an Int property from ControlUp connection XML and assigns it to the connection object.
        /// </summary>
        /// <param name="controlUpConnection">ControlUp connection object to update.</param>
        /// <param name="xmlReader">XML reader positioned at the element to parse.</param>
        private static void FormatIntElement(ControlUpConnection controlUpConnection, XmlReader xmlReader)
        {
            // Like the other scalar Format methods, the name is taken before
            // ReadElementContentAsString advances the reader, and each key sets one int property
            // through ParseInt.
            string key = xmlReader.Name;
            string value = xmlReader.ReadElementContentAsString();

            if (key == IdControlUpAutoFillDelay)
            {
                controlUpConnection.AutoFillDelay = ParseInt(value);
                return;
            }

            if (key == IdControlUpAutomaticRefreshTime)
            {
                controlUpConnection.AutomaticRefreshTime = ParseInt(value);
                return;
            }

            if (key == IdControlUpDelayedRefreshTime)
            {
                controlUpConnection.DelayedRefreshTime = ParseInt(value);
                return;
            }

            if (key == IdControlUpOTPTimeStep)
            {
                controlUpConnection.OTPTimeStep = ParseInt(value);
                return;
            }

            if (key == IdControlUpProxyPort)
            {
                controlUpConnection.ProxyPort = ParseInt(value);
                return;
            }

            if (key == IdControlUpResubmitTimeout)
            {
                controlUpConnection.ResubmitTimeout = ParseInt(value);
                return;
            }

            if (key == IdControlUpZoomFactor)
            {
                // ZoomFactor, like the other int properties here, receives whatever ParseInt
                // returns for the text; an element with no text passes an empty string to
                // ParseInt.
                controlUpConnection.ZoomFactor = ParseInt(value);
            }
        }

        /// <summary>
        /// Parses a Complex property from ControlUp connection XML and assigns it to the connection object.
        /// </summary>
        /// <param name="controlUpConnection">ControlUp connection object to update.</param>
        /// <param name="xmlReader">XML reader positioned at the element to parse.</param>
        private static void FormatComplexElement(ControlUpConnection controlUpConnection, XmlReader xmlReader)
        {
            // A self-closing complex element has nothing to parse, and returning here leaves the
            // reader on it; LoadInternal does not mark complex elements as advanced, so its next
            // Read steps past the tag.
            if(xmlReader.IsEmptyElement)
            {
                return;
            }

            // Unlike the scalar methods, nothing is read here: ParseCustomAutoFillHtmlItems
            // receives the reader still on the start tag and reads the element's contents itself.
            // Any other complex name is left unread, so LoadInternal's next Read moves into its
            // children and dispatches them by their own names.
            if (xmlReader.Name == IdControlUpCustomAutoFillHtmlItems)
            {
                // The result replaces any CustomAutoFillHtmlItems already set on the connection
                // rather than adding to it.
                controlUpConnection.CustomAutoFillHtmlItems = ParseCustomAutoFillHtmlItems(xmlReader);
            }
        }

        /// <summary>
        /// Parses a String property from ControlUp connection XML and assigns it to the connection object.
        /// </summary>
        /// <param name="controlUpConnection">ControlUp connection object to update.</param>
        /// <param name="xmlReader">XML reader positioned at the element to parse.</param>
        private static void FormatStringElement(ControlUpConnection controlUpConnection, XmlReader xmlReader)
        {
            // Values are stored exactly as read, with no conversion, and a self-closing element
            // stores an empty string; as elsewhere, the name is saved before the read moves the
            // reader.
            string key = xmlReader.Name;
            string value = xmlReader.ReadElementContentAsString();

            if (key == IdControlUpPane)
            {
                controlUpConnection.Pane = value;
                return;
            }

            if (key == IdControlUpSearchString)
            {
                controlUpConnection.SearchString = value;
                return;
            }

            if (key == IdControlUpView)
            {
                controlUpConnection.View = value;
                return;
            }

            if (key == IdControlUpCustomJavaScript)
            {
                controlUpConnection.CustomJavaScript = value;
                return;
            }

            if (key == IdControlUpDefaultDownloadPath)
            {
                controlUpConnection.DefaultDownloadPath = value;
                return;
            }

            if (key == IdControlUpDomain)
            {
                controlUpConnection.Domain = value;
                return;
            }

            if (key == IdControlUpDomainControlId)
            {
                controlUpConnection.DomainControlId = value;
                return;
            }

            if (key == IdControlUpFormId)
            {
                controlUpConnection.FormId = value;
                return;
            }

            if (key == IdControlUpLanguageCode)
            {
                controlUpConnection.LanguageCode = value;
                return;
            }

            if (key == IdControlUpMobileDomainControlId)
            {
                controlUpConnection.MobileDomainControlId = value;
                return;
            }

            if (key == IdControlUpMobileFormId)
            {
                controlUpConnection.MobileFormId = value;
                return;
            }

            if (key == IdControlUpMobileOTPControlId)
            {
                controlUpConnection.MobileOTPControlId = value;
                return;
            }

            if (key == IdControlUpMobilePasswordControlId)
            {
                controlUpConnection.MobilePasswordControlId = value;
                return;
            }

            if (key == IdControlUpMobileSubmitControlId)
            {
                controlUpConnection.MobileSubmitControlId = value;
                return;
            }

            if (key == IdControlUpMobileUserNameControlId)
            {
                controlUpConnection.MobileUserNameControlId = value;
                return;
            }

            if (key == IdControlUpOTPControlId)
            {
                controlUpConnection.OTPControlId = value;
                return;
            }

            if (key == IdControlUpOTPCredentialId)
            {
                controlUpConnection.OTPCredentialId = value;
                return;
            }

            if (key == IdControlUpOTPPrivateVaultSearchString)
            {
                controlUpConnection.OTPPrivateVaultSearchString = value;
                return;
            }

            if (key == IdControlUpPasswordControlId)
            {
                controlUpConnection.PasswordControlId = value;
                return;
            }

            if (key == IdControlUpProxyCredentialConnectionGroup)
            {
                controlUpConnection.ProxyCredentialConnectionGroup = value;
                return;
            }

            if (key == IdControlUpProxyCredentialConnectionID)
            {
                controlUpConnection.ProxyCredentialConnectionID = value;
                return;
            }

            if (key == IdControlUpProxyCredentialDynamicDescription)
            {
                controlUpConnection.ProxyCredentialDynamicDescription = value;
                return;
            }

            if (key == IdControlUpProxyCredentialDynamicValue)
            {
                controlUpConnection.ProxyCredentialDynamicValue = value;
                return;
            }

            if (key == IdControlUpProxyDomain)
            {
                controlUpConnection.ProxyDomain = value;
                return;
            }

            if (key == IdControlUpProxyExcludedList)
            {
                controlUpConnection.ProxyExcludedList = value;
                return;
            }

            if (key == IdControlUpProxyUrl)
            {
                controlUpConnection.ProxyUrl = value;
                return;
            }

            if (key == IdControlUpProxyUsername)
            {
                controlUpConnection.ProxyUsername = value;
                return;
            }

            if (key == IdControlUpRegularExpression)
            {
                controlUpConnection.RegularExpression = value;
                return;
            }

            if (key == IdControlUpSafeOTPKey)
            {
                // The Safe-prefixed values, like every string here, are assigned exactly as they
                // appear in the XML; no transformation is applied in this method.
                controlUpConnection.SafeOTPKey = value;
                return;
            }

            if (key == IdControlUpSafePassword)
            {
                controlUpConnection.SafePassword = value;
                return;
            }

            if (key == IdControlUpSafeProxyPassword)
            {
                controlUpConnection.SafeProxyPassword = value;
                return;
            }

            if (key == IdControlUpSubmitControlId)
            {
                controlUpConnection.SubmitControlId = value;
                return;
            }

            if (key == IdControlUpUserName)
            {
                controlUpConnection.UserName = value;
                return;
            }

            if (key == IdControlUpUserNameControlId)
            {
                // If the same element appears twice, the second assignment overwrites the first,
                // so the last occurrence in document order wins.
                controlUpConnection.UserNameControlId = value;
            }
        }

        /// <summary>
        /// Parses ControlUp connection data from XML stream and updates the connection object.
        /// Reads child elements, dispatching to format-specific parsing methods.
        /// </summary>
        /// <param name="xmlReader">XML reader positioned at the ControlUpConnection element.</param>
        /// <param name="controlUpConnection">ControlUp connection object to populate with parsed data.</param>
        /// <param name="xmlName">Expected XML element name for validation. Defaults to "ControlUpConnection".</param>
        private static void LoadInternal(XmlReader xmlReader, ControlUpConnection controlUpConnection, string xmlName = "ControlUpConnection")
        {
            // A self-closing connection element has no children and produces no separate end tag,
            // so without this return the loop would never see the EndElement it waits for and
            // would read on into whatever follows.
            if (xmlReader.IsEmptyElement)
            {
                return;
            }

            // endLoop stops the walk at the matching end tag; advanced records that a Format
            // method or Skip has already moved the reader onto a node that has not been examined
            // yet.
            bool endLoop = false;
            bool advanced = false;

            // Because of the short-circuit, Read is called only when advanced is false; the loop
            // also ends when Read returns false at the end of input, even if the end tag named
            // xmlName never appeared.
            while (!endLoop && (advanced || xmlReader.Read()))
            {
                // Cleared at the top so that each pass reads a fresh node unless the branch it
                // takes sets the flag again.
                advanced = false;
                switch (xmlReader.NodeType)
                {
                    // Only element nodes are dispatched, and the lookup uses the qualified name as
                    // Name reports it, prefix included.
                    case XmlNodeType.Element:
                        // Names the table does not hold give
                        // default(ConnectionLoaderPropertyType), and any kind outside the five
                        // cases below falls to the default branch.
                        switch (c6b4c0cbb76dab17133127c1ac0b3db37.GetValueOrDefault(xmlReader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                // The Format methods read the element content with
                                // ReadElementContentAsString, which leaves the reader on the node
                                // after the element; that node is handled next without another
                                // Read call.
                                FormatBoolElement(controlUpConnection, xmlReader);
                                // If a scalar element is the connection's last child with no
                                // whitespace after it, the read leaves the reader on
                                // </ControlUpConnection>; with advanced set the next pass sees
                                // that end tag and stops, whereas an extra Read would pass over it
                                // and carry the walk past the connection.
                                advanced = true;
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                // Enum, Int and String elements are consumed the same way as Bool
                                // ones, so each sets advanced for the same reason.
                                FormatEnumElement(controlUpConnection, xmlReader);
                                advanced = true;
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                FormatIntElement(controlUpConnection, xmlReader);
                                advanced = true;
                                break;
                            case ConnectionLoaderPropertyType.Complex:
                                FormatComplexElement(controlUpConnection, xmlReader);
                                // advanced stays false for complex elements because
                                // FormatComplexElement may return without moving the reader, and
                                // the next pass must Read to get off the start tag.
                                break;
                            case ConnectionLoaderPropertyType.String:
                                FormatStringElement(controlUpConnection, xmlReader);
                                advanced = true;
                                break;
                            default:
                                // The element name is logged, then Skip moves past the whole
                                // element, children and end tag included, so the reader already
                                // rests on the next node and advanced is set as for the scalar
                                // kinds.
                                LogAndTraceUnDefinedLoaderPropertyType(xmlReader.Name);
                                xmlReader.Skip();
                                advanced = true;
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        {
                            // Only the end tag named xmlName ends the walk; other end tags, such
                            // as those of a complex element whose children were walked, are read
                            // past. Text, whitespace and comment nodes match no case and are
                            // ignored the same way.
                            if (xmlReader.Name == xmlName)
                            {
                                endLoop = true;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Parses an array of password list items from ControlUp connection XML.
        /// </summary>
        /// <param name="xmlReader">XML reader positioned at the array element.</param>
        /// <returns>Array of parsed PasswordListItem objects.</returns>
        private static PasswordListItem[] ParseComplexIntArrayElement(XmlReader xmlReader)
        {
            // A self-closing array element has no items and no end tag to wait for, so an empty
            // array is returned without touching the reader.
            if (xmlReader.IsEmptyElement)
            {
                return new PasswordListItem[0];
            }

            List<PasswordListItem> passwordListItemList = new List<PasswordListItem>();

            // Each Read moves to the next node; whitespace and other non-element nodes fall
            // through the switch unchanged.
            while (xmlReader.Read())
            {
                XmlNodeType xmlNodeType = xmlReader.NodeType;

                switch (xmlNodeType)
                {
                    // Every element reached here is treated as one item whatever its name;
                    // LoadChildInternal is given the reader on the item's start tag and
                    // IdControlUpItem as its expected element name.
                    case XmlNodeType.Element:
                        PasswordListItem passwordListItem = new PasswordListItem();
                        LoadChildInternal(xmlReader, passwordListItem, IdControlUpItem);
                        // Items are kept in document order, and the list is copied into an array
                        // only when the method returns.
                        passwordListItemList.Add(passwordListItem);
                        break;
                    case XmlNodeType.EndElement:
                        // The first end tag seen here is taken as the array's own, so items are
                        // collected correctly only if LoadChildInternal leaves the reader past
                        // each item's end tag; on return the reader rests on the array's end tag.
                        return passwordListItemList.ToArray();
                }
            }
            // Reached only if the input ends before the array's end tag; the items parsed so far
            // are still returned.
            return passwordListItemList.ToArray();
        }
    }
}
