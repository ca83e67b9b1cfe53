/*
 * Reads the XML form of a Mac VPN connection into a VPNConnectionMac object, and also sets some
 * WaykConnection properties. LoadVPNConnectionMacXml walks the children of the connection element.
 * For each child it looks up the name in c9f67dad9ec476bb30e59f78ffb795882 to learn the property
 * kind, then hands the reader to one typed handler per kind. Each scalar handler saves the element
 * name, reads the element text, and compares the name against a fixed chain of A.Z results to pick
 * the one property to set. The reader and the connection are shared by every call in a read, so
 * each handler decides how far the reader has moved when control returns to the loop.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using Newtonsoft.Json.Linq;
    using Org.BouncyCastle.Ocsp;
    using RestSharp.Extensions;
    using System;
    using System.Linq;
    using System.Xml;
    using static Define;

    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Sets the enum-typed properties, each parsed by ParseEnum with that property's own enum
        /// type. The dispatcher sends elements classed as Enum here.
        /// </summary>
        private static void LoadVPNConnectionMacXmlAttributes(VPNConnectionMac connection, XmlReader reader)
        {
            // The name must be captured first, because ReadElementContentAsString moves the reader
            // past the end tag, after which reader.Name describes the following node.
            string reader_name = reader.Name;
            // The read consumes the whole element. An element whose name matches no branch below
            // still advances the reader, its text is dropped, and the connection is left
            // unchanged.
            string value = reader.ReadElementContentAsString();
            // Branches are tried in order and the first equal name wins, so at most one property
            // is set per call.
            if (reader_name == A.Z(173628)) { connection.AfterVPNConnectionEvent = ParseEnum<ConnectionEventType>(value); }
            else if (reader_name == A.Z(173675)) { connection.AfterVPNDisconnectionEvent = ParseEnum<ConnectionEventType>(value); }
            else if (reader_name == A.Z(173728)) { connection.AppleVPNMethod = ParseEnum<AppleVPNMethod>(value); }
            else if (reader_name == A.Z(43512)) { connection.Application = ParseEnum<VPNApplication>(value); }
            else if (reader_name == A.Z(173757)) { connection.BeforeVPNConnectionEvent = ParseEnum<ConnectionEventType>(value); }
            else if (reader_name == A.Z(173806)) { connection.BeforeVPNDisconnectionEvent = ParseEnum<ConnectionEventType>(value); }
            else if (reader_name == A.Z(84212)) { connection.CloseMode = ParseEnum<VPNCloseMode>(value); }
            else if (reader_name == A.Z(173861)) { connection.EnableAutoDetectIsOnlineVPN = ParseEnum<DefaultBoolean>(value); }
            else if (reader_name == A.Z(173916)) { connection.ForceLocalhostWithDynamicPort = ParseEnum<DefaultBoolean>(value); }
            else if (reader_name == A.Z(70366)) { connection.Mode = ParseEnum<VPNMode>(value); }
            else if (reader_name == A.Z(173975)) { connection.PhoneBookType = ParseEnum<PhonebookTypeList>(value); }
            else if (reader_name == A.Z(107891)) { connection.ReconnectMode = ParseEnum<VPNReconnectMode>(value); }
            else if (reader_name == A.Z(108127)) { connection.Visibility = ParseEnum<DefaultBoolean>(value); }
            else if (reader_name == A.Z(174002)) { connection.VPNConnectionWaitType = ParseEnum<VPNConnectionWaitType>(value); }
        }
        
        /// <summary>
        /// Sets the integer properties (delays, wait times and a custom ping port) from element
        /// text via ParseInt, and is reached for elements classed as Int. For example, an element
        /// named by A.Z(174307) with text "8080" sets PingCustomPort to ParseInt("8080").
        /// </summary>
        private static void LoadVPNConnectionMacXmlElements(VPNConnectionMac connection, XmlReader reader)
        {
            string reader_name = reader.Name;
            string value = reader.ReadElementContentAsString();
            // Follows the same pattern as the enum handler: the name is saved before the read, and
            // unmatched names are consumed and ignored.
            if (reader_name == A.Z(174045)) { connection.AdapterAfterIPDelayMilliseconds = ParseInt(value); }
            else if (reader_name == A.Z(174108)) { connection.AdapterIPWaitTime = ParseInt(value); }
            else if (reader_name == A.Z(174143)) { connection.AutofillDelay = ParseInt(value); }
            else if (reader_name == A.Z(174170)) { connection.CiscoWaitTimeCommand = ParseInt(value); }
            else if (reader_name == A.Z(174211)) { connection.CloseConnectionAfterTime = ParseInt(value); }
            else if (reader_name == A.Z(174260)) { connection.ExistingSessionWaitTime = ParseInt(value); }
            else if (reader_name == A.Z(174307)) { connection.PingCustomPort = ParseInt(value); }
            else if (reader_name == A.Z(174336)) { connection.SonicWaitTime = ParseInt(value); }
            else if (reader_name == A.Z(174363)) { connection.WaitInterval = ParseInt(value); }
        }
        
        /// <summary>
        /// Copies element text as-is into string properties, with no parsing or trimming, and is
        /// reached for elements classed as String. An element with no content yields an empty
        /// string, which overwrites any value set earlier.
        /// </summary>
        private static void LoadVPNConnectionMacXmlStrings(VPNConnectionMac connection, XmlReader reader)
        {
            string reader_name = reader.Name;
            string value = reader.ReadElementContentAsString();
            // Password, secret and passphrase fields are stored exactly as read, and this method
            // applies no transformation to them.
            if (reader_name == A.Z(174388)) { connection.AdapterName = value; }
            else if (reader_name == A.Z(174411)) { connection.AfterVPNConnectionCommandLine = value; }
            else if (reader_name == A.Z(174470)) { connection.AfterVPNConnectionPromptMessage = value; }
            else if (reader_name == A.Z(174533)) { connection.AfterVPNConnectionScriptFileName = value; }
            else if (reader_name == A.Z(174598)) { connection.AfterVPNDisconnectionCommandLine = value; }
            else if (reader_name == A.Z(174663)) { connection.AfterVPNDisconnectionPromptMessage = value; }
            else if (reader_name == A.Z(174732)) { connection.AfterVPNDisconnectionScriptFileName = value; }
            else if (reader_name == A.Z(174803)) { connection.AppleVPNName = value; }
            else if (reader_name == A.Z(174828)) { connection.ApplicationSubType = value; }
            else if (reader_name == A.Z(174865)) { connection.BeforeVPNConnectionCommandLine = value; }
            else if (reader_name == A.Z(174926)) { connection.BeforeVPNConnectionPromptMessage = value; }
            else if (reader_name == A.Z(174991)) { connection.BeforeVPNConnectionScriptFileName = value; }
            else if (reader_name == A.Z(175058)) { connection.BeforeVPNDisconnectionCommandLine = value; }
            else if (reader_name == A.Z(175125)) { connection.BeforeVPNDisconnectionPromptMessage = value; }
            else if (reader_name == A.Z(175196)) { connection.BeforeVPNDisconnectionScriptFileName = value; }
            else if (reader_name == A.Z(175269)) { connection.CiscoProfile = value; }
            else if (reader_name == A.Z(175294)) { connection.CiscoSafePassword = value; }
            else if (reader_name == A.Z(175329)) { connection.CiscoUserName = value; }
            else if (reader_name == A.Z(175356)) { connection.CloseArguments = value; }
            else if (reader_name == A.Z(108758)) { connection.CredentialConnectionGroup = value; }
            else if (reader_name == A.Z(108868)) { connection.CredentialDynamicDescription = value; }
            else if (reader_name == A.Z(108925)) { connection.CredentialDynamicValue = value; }
            else if (reader_name == A.Z(175385)) { connection.DetectNetworkAdapterName = value; }
            else if (reader_name == A.Z(26609)) { connection.Domain = value; }
            else if (reader_name == A.Z(175434)) { connection.EmbeddedMicrosoftConfiguration = value; }
            else if (reader_name == A.Z(175495)) { connection.EmbeddedMicrosoftConfigurationFileName = value; }
            else if (reader_name == A.Z(175572)) { connection.ExecutableFileName = value; }
            else if (reader_name == A.Z(175609)) { connection.ExistingGatewayID = value; }
            else if (reader_name == A.Z(175644)) { connection.ExistingSessionID = value; }
            else if (reader_name == A.Z(26530)) { connection.Name = value; }
            else if (reader_name == A.Z(175679)) { connection.OpenArguments = value; }
            else if (reader_name == A.Z(109453)) { connection.PersonalConnectionID = value; }
            else if (reader_name == A.Z(175706)) { connection.Phonebook = value; }
            else if (reader_name == A.Z(175725)) { connection.PhonebookConnectionID = value; }
            else if (reader_name == A.Z(175768)) { connection.PhonebookEmbedded = value; }
            else if (reader_name == A.Z(175803)) { connection.PhonebookEmbeddedData = value; }
            else if (reader_name == A.Z(175846)) { connection.PingCustomHost = value; }
            else if (reader_name == A.Z(133743)) { connection.PrivateVaultSearchString = value; }
            else if (reader_name == A.Z(175875)) { connection.RasPhoneNumber = value; }
            else if (reader_name == A.Z(175904)) { connection.SafeSecret = value; }
            else if (reader_name == A.Z(175925)) { connection.SafeSonicPassword = value; }
            else if (reader_name == A.Z(175960)) { connection.SonicDomain = value; }
            else if (reader_name == A.Z(175983)) { connection.SonicProfile = value; }
            else if (reader_name == A.Z(176008)) { connection.SonicRealm = value; }
            else if (reader_name == A.Z(176029)) { connection.SonicServer = value; }
            else if (reader_name == A.Z(176052)) { connection.SonicUserName = value; }
            else if (reader_name == A.Z(176079)) { connection.TunnelblickConfiguration = value; }
            else if (reader_name == A.Z(26539)) { connection.UserName = value; }
            else if (reader_name == A.Z(176128)) { connection.VPNCredentialConnectionID = value; }
            else if (reader_name == A.Z(176179)) { connection.VPNGroupName = value; }
            else if (reader_name == A.Z(176204)) { connection.VPNLinkMacID = value; }
            else if (reader_name == A.Z(176229)) { connection.VPNLinkWindowsID = value; }
            else if (reader_name == A.Z(176262)) { connection.VPNSafePassphrase = value; }
            else if (reader_name == A.Z(110226)) { connection.VPNSafePassword = value; }
        }
        
        /// <summary>
        /// Handles properties with nested content. Unlike the scalar handlers, it does not read the
        /// element text itself. It passes the reader, still on the start tag, to a sub-loader that
        /// reads the children.
        /// </summary>
        private static void LoadVPNConnectionMacXmlComplex(VPNConnectionMac connection, XmlReader reader)
        {
            // A self-closing element has no children to load. The existing AddOn or command list
            // is left untouched, and the reader stays on the tag for the caller's next Read.
            if (reader.IsEmptyElement) { return; }
            string reader_name = reader.Name;
            // The current AddOn is handed to LoadConnectionAddOn and its return value replaces the
            // property. A name matching neither branch leaves the reader on the start tag, so the
            // outer loop then steps into that element's children one by one.
            if (reader_name == A.Z(68400)) { connection.AddOn = LoadConnectionAddOn(reader, connection.AddOn); }
            else if (reader_name == A.Z(176297)) { connection.VPNConnectionCommands = LoadVPNConnectionCommandArray(reader); }
        }
        
        /// <summary>
        /// Entry point for one VPNConnectionMac element, and the reader must be positioned on its
        /// start tag. closingElement names the end tag that stops the loop; it defaults to
        /// "VPNConnectionMac", so callers can reuse this method when the element carries another
        /// name.
        /// </summary>
        private static void LoadVPNConnectionMacXml(XmlReader reader, VPNConnectionMac connection, string closingElement = "VPNConnectionMac")
        {
            // A self-closing element has no end tag to wait for. Looping here would run on into
            // the siblings and the parent's content.
            if (reader.IsEmptyElement) { return; }
            // Despite its name, true means stop: it is set once the matching end tag is seen.
            bool continueReading = false;
            // The loop also ends when Read returns false at the end of input. A truncated document
            // therefore leaves the connection partly filled, with no error raised by this method.
            while (!continueReading && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The element name alone decides the handler, so the same name always
                        // reaches the same typed handler. Bool and ByteArray elements go to
                        // handlers whose code is not in this file.
                        switch (GetValueOrDefault(c9f67dad9ec476bb30e59f78ffb795882, reader.Name))
                        {
                            case ConnectionLoaderPropertyType.Bool:
                                LoadVPNConnectionMacXmlBools(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.ByteArray:
                                LoadVPNConnectionMacXmlByteArray(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Enum:
                                LoadVPNConnectionMacXmlAttributes(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.Int:
                                LoadVPNConnectionMacXmlElements(connection, reader);
                                break;
                            // Complex elements are the only kind whose handler may return without
                            // moving the reader.
                            case ConnectionLoaderPropertyType.Complex:
                                LoadVPNConnectionMacXmlComplex(connection, reader);
                                break;
                            case ConnectionLoaderPropertyType.String:
                                LoadVPNConnectionMacXmlStrings(connection, reader);
                                break;
                            // A kind with no case here is logged by name before being skipped.
                            default:
                                LogUnknownParamter(reader.Name);
                                // Skip moves past the whole element, children included, so nested
                                // elements are not mistaken for properties of this connection.
                                reader.Skip();
                                break;
                        }
                        break;
                    // End tags of nested elements carry other names and are ignored, and only the
                    // matching name ends the read. Text, whitespace and other node types fall
                    // through without action.
                    case XmlNodeType.EndElement: if (reader.Name == closingElement) { continueReading = true; } break;
                }
            }
        }
        

        /// <summary>
        /// Sets the WaykConnection bool properties through ParseBool. Despite the method name,
        /// these come from child elements whose text is read, just like the VPN handlers.
        /// </summary>
        private static void LoadWaykConnectionXmlAttributes(WaykConnection connection, XmlReader reader)
        {
            // The same ordering rule applies: capture the name before ReadElementContentAsString
            // advances the reader.
            string reader_name = reader.Name;
            string value = reader.ReadElementContentAsString();
            // Unmatched names are consumed and ignored, so nothing is set and the element's text
            // is discarded.
            if (reader_name == A.Z(176340)) { connection.PreferRelay = ParseBool(value); }
            else if (reader_name == A.Z(145703)) { connection.Scaled = ParseBool(value); }
            else if (reader_name == A.Z(176363)) { connection.UseSrdAuthentication = ParseBool(value); }
            else if (reader_name == A.Z(176404)) { connection.UseWaykDen = ParseBool(value); }
        }
        
        /// <summary>
        /// Sets the WaykConnection enum properties, each parsed by ParseEnum with its own enum
        /// type. MacUseOpenGL uses DefaultBoolean rather than the plain bool set by ParseBool in
        /// the handler above.
        /// </summary>
        private static void LoadWaykConnectionXmlElements(WaykConnection connection, XmlReader reader)
        {
            string reader_name = reader.Name;
            string value = reader.ReadElementContentAsString();
            // As elsewhere, only the first equal name in the chain takes effect.
            if (reader_name == A.Z(176425)) { connection.MacUseOpenGL = ParseEnum<DefaultBoolean>(value); }
            else if (reader_name == A.Z(176450)) { connection.PreferredAuthType = ParseEnum<WaykAuthType>(value); }
            else if (reader_name == A.Z(176485)) { connection.QualityMode = ParseEnum<WaykQualityMode>(value); }
            else if (reader_name == A.Z(176508)) { connection.WaykDenSource = ParseEnum<WaykDenSource>(value); }
            else if (reader_name == A.Z(176535)) { connection.WaykAuthenticationMode = ParseEnum<WaykAuthenticationMode>(value); }
        }
    }
}
