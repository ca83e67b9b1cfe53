/*
 * Reads a saved session list file and turns its entries into Connection objects. Import loads the
 * outer settings document, unescapes and parses the embedded XML, and keeps only base items whose
 * node type is a connection or a credential. It then decodes each item's Base64 property records
 * into XML strings. SetCredential claims items that carry saved credentials. For the other items,
 * GetConnectionProtocol and GetConnectionHost pick the connection type and host, the property
 * strings are mapped onto protocol-specific settings, and GetParentItem rebuilds the group path
 * from the folder tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Newtonsoft.Json;

using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Importers.VisionApp;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The class holds no mutable state; every call works only on its arguments and on the
    /// constants below, and each Import call returns a fresh array.
    /// </summary>
    public static class VisionAppRdeImporter
    {
        public const string CONNECTION_FOLDER_ID = "09EDDA48-3DD6-42D6-861C-9D34ED72497D";
        public const string CONNECTION_ID = "6571EF77-59AE-4D4F-ABA4-C76082BF2508";
        /// <summary>
        /// Items whose ParentItemId equals this constant or CREDENTIAL_ROOT_ID, compared ignoring
        /// case, sit at the top level, so GetParentItem stops there and returns the path built so
        /// far.
        /// </summary>
        public const string CONNECTION_ROOT_ID = "A49EC8A7-829D-4F7B-93CC-45212E2C2A0C";

        public const string CREDENTIAL_FOLDER_ID = "06952E90-F9E1-4243-BA07-632C56AB05DC";
        /// <summary>
        /// Import upper-cases NodeTypeId with ToUpperInvariant and compares it with CONNECTION_ID
        /// and this constant by ordinal equality, so both constants must stay written in upper case
        /// or no item would pass the filter.
        /// </summary>
        public const string CREDENTIAL_ID = "72F55479-7311-4DA2-8505-4242E4CB4F1B";
        public const string CREDENTIAL_ROOT_ID = "16C28A47-16AD-42B9-85BA-9DE886E1A1C9";


        /// <summary>
        /// Builds the backslash-separated group path of baseItem by walking up its parent chain
        /// through baseItems. Each parent's Text is prepended to outputFolderPath, then the method
        /// recurses on that parent. Example: an item whose parent is folder "Servers", whose parent
        /// is "Prod", whose parent is the connection root, goes "" → "Servers" → "Prod\Servers".
        /// The call on "Prod" then hits the root check and returns "Prod\Servers". Import starts
        /// with an empty string; a non-empty start value becomes the innermost segment.
        /// </summary>
        public static string GetParentItem(XmlDataStructBaseItem[] baseItems, XmlDataStructBaseItem baseItem, string outputFolderPath)
        {
            // A null or empty parent ID, the string form of Guid.Empty, or either root ID ends the
            // walk. The Guid.Empty form is compared ordinally, while the two root IDs are compared
            // ignoring case.
            if (string.IsNullOrEmpty(baseItem.ParentItemId) || baseItem.ParentItemId == Guid.Empty.ToString() || 
                string.Equals(baseItem.ParentItemId, CONNECTION_ROOT_ID, StringComparison.OrdinalIgnoreCase) || string.Equals(baseItem.ParentItemId, CREDENTIAL_ROOT_ID, StringComparison.OrdinalIgnoreCase))
                return outputFolderPath;

            // Linear search for the parent, matching IDs with case-sensitive string equality,
            // unlike the root checks above. The array must include folder items, which is why
            // Import passes the unfiltered xmlData.BaseItems rather than its own filtered list.
            foreach (XmlDataStructBaseItem baseItemPar in baseItems)
            {
                if (baseItemPar.ItemId == baseItem.ParentItemId)
                {
                    // The first parent found starts the path; every higher ancestor is prepended
                    // with a backslash in front of it.
                    if (string.IsNullOrEmpty(outputFolderPath))
                    {
                        outputFolderPath = baseItemPar.Text;
                    }
                    else
                    {
                        outputFolderPath = baseItemPar.Text + "\\" + outputFolderPath;
                    }

                    // Recursion depth equals the folder nesting depth; the full path is returned
                    // up the chain once a top-level parent is reached.
                    return GetParentItem(baseItems, baseItemPar, outputFolderPath);
                }
            }

            // Reached when the parent ID names no item in baseItems: the path gathered so far is
            // returned, so an item whose direct parent is unknown keeps the value passed in, which
            // is empty when called from Import.
            return outputFolderPath;
        }

        /// <summary>
        /// Returns connection and credential entries in the order their base items appear. Returns
        /// an empty array when the file is missing, when loading either XML layer yields null, or
        /// when there is no data. Only a missing file produces a user-visible error message; the
        /// other empty results are silent.
        /// </summary>
        public static Connection[] Import(string fileName)
        {
            if (!File.Exists(fileName))
            {
                UIService.ShowErrorMessage(MsgResources.UnableToFindTheVisionAppRemoteDesktopSessionList, false);
                return Array.Empty<Connection>();
            }

            // The whole file is read into memory and deserialized as SettingsData. Its Data field
            // holds the entry tree as an escaped XML string, which is parsed in a second step
            // below.
            SettingsData result = SerializationManager.LoadObjectFromString<SettingsData>(FileUtils.ReadAllText(fileName), false);

            if (result == null || string.IsNullOrEmpty(result.Data))
                return Array.Empty<Connection>();

            // Only &lt; and &gt; are turned back into angle brackets before the inner XML is
            // parsed; no other entity is changed here.
            XmlDataStruct xmlData = SerializationManager.LoadObjectFromString<XmlDataStruct>(result.Data.Replace("&lt;", "<").Replace("&gt;", ">"), false);

            // A null Properties collection ends the import, because without property records no
            // item could be given a protocol and every connection item would be skipped anyway.
            if (xmlData == null || xmlData.Properties == null)
                return Array.Empty<Connection>();

            List<Connection> connections = new List<Connection>();

            // Folders and every other node type are dropped here, so only connection and
            // credential items become entries. Folders stay reachable through xmlData.BaseItems,
            // which GetParentItem needs for group paths.
            List<XmlDataStructBaseItem> baseItems = new List<XmlDataStructBaseItem>();
            foreach (XmlDataStructBaseItem item in xmlData.BaseItems)
            {
                if (item.NodeTypeId.ToUpperInvariant() == CONNECTION_ID || item.NodeTypeId.ToUpperInvariant() == CREDENTIAL_ID)
                {
                    baseItems.Add(item);
                }
            }

            foreach (XmlDataStructBaseItem baseItem in baseItems)
            {
                // Every entry starts as an RDPConfigured connection. SetCredential or the protocol
                // switch replaces the type later, and entries that end up skipped are simply
                // discarded.
                Connection connection = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, false);
                connection.Name = baseItem.Text;
                connection.Description = baseItem.Description;
                // The full xmlData.BaseItems and an empty start path give the folder path without
                // the item's own name, for example "Prod\Servers"; top-level items get an empty
                // Group.
                connection.Group = GetParentItem(xmlData.BaseItems, baseItem, string.Empty);
                // The source ItemId is kept as the ID, and new Guid throws a FormatException, not
                // caught here, if ItemId is not in a GUID format. Credential entries keep their
                // source ItemId as well, so a CredentialConnectionID copied below can refer to one
                // of them.
                connection.ID = new Guid(baseItem.ItemId);

                // Collects the decoded XML of every property record whose ItemId matches this
                // item, ignoring case. An item may own several records, each a separate XML
                // document whose root element decides how it is handled below.
                List<string> result2 = new List<string>();
                foreach (XmlDataStructPropertiesItemData prop in xmlData.Properties)
                {
                    if (prop != null && prop.ItemId.ToUpperInvariant() == baseItem.ItemId.ToUpperInvariant() && !string.IsNullOrEmpty(prop.XmlData))
                    {
                        string decodedXmlData;
                        // XmlData is Base64; Convert.FromBase64String throws a FormatException on
                        // malformed text, which leaves Import. StreamReader decodes the bytes as
                        // UTF-8 unless a byte order mark selects another encoding.
                        using (var stream = new MemoryStream(Convert.FromBase64String(prop.XmlData)))
                        {
                            stream.Position = 0;
                            using (var readStream = new StreamReader(stream))
                            {
                                decodedXmlData = readStream.ReadToEnd();
                            }
                        }

                        // Empty decoded text is not kept, so the later Contains checks and
                        // deserializations only see non-empty documents.
                        if (!string.IsNullOrEmpty(decodedXmlData))
                        {
                            result2.Add(decodedXmlData);
                        }
                    }
                }

                // Credential items are handled first. SetCredential adds the entry to connections
                // itself and returns true, so the loop must continue here rather than reach the
                // Add at the end, which would add the entry a second time.
                if (SetCredential(result2.ToArray(), connection, connections))
                    continue;

                // Only the first ConnectionProperties record with a recognised Protocol counts.
                // Items whose protocol maps to EXTAPP (Other), or that have no recognised protocol
                // at all (None), are skipped and not imported.
                var protocol = GetConnectionProtocol(result2.ToArray());

                if (protocol == VisionAppRDEImporterProtocolType.Other || protocol == VisionAppRDEImporterProtocolType.None)
                    continue;

                string url;
                string destination;
                string ipaddress;
                // Host values come from the last ConnectionProperties record that deserializes;
                // all three stay empty strings when there is no such record.
                GetConnectionHost(result2.ToArray(), out url, out destination, out ipaddress);

                // Destination is used as the host, and IpAddress is the fallback when Destination
                // is null or empty. For example, an empty Destination and a set IpAddress give the
                // IpAddress as host. Telnet reuses the SSHShell type and its Putty settings, and
                // Web stores Url instead of a host.
                switch (protocol)
                {
                    case VisionAppRDEImporterProtocolType.RemoteDesktop:
                        connection.ConnectionType = ConnectionType.RDPConfigured;
                        connection.Host = !string.IsNullOrEmpty(destination) ? destination : ipaddress;
                        break;
                    case VisionAppRDEImporterProtocolType.RemoteVnc:
                        connection.ConnectionType = ConnectionType.VNC;
                        connection.VNC.Host = !string.IsNullOrEmpty(destination) ? destination : ipaddress;
                        break;
                    case VisionAppRDEImporterProtocolType.Ssh:
                        connection.ConnectionType = ConnectionType.SSHShell;
                        connection.Putty.SessionHost = !string.IsNullOrEmpty(destination) ? destination : ipaddress;
                        break;
                    case VisionAppRDEImporterProtocolType.Citrix:
                        connection.ConnectionType = ConnectionType.CitrixICAClient;
                        connection.Citrix.Host = !string.IsNullOrEmpty(destination) ? destination : ipaddress; ;
                        break;
                    case VisionAppRDEImporterProtocolType.Telnet:
                        connection.ConnectionType = ConnectionType.SSHShell;
                        connection.Putty.SessionHost = !string.IsNullOrEmpty(destination) ? destination : ipaddress; ;
                        break;
                    case VisionAppRDEImporterProtocolType.Web:
                        connection.ConnectionType = ConnectionType.WebBrowser;
                        connection.WebBrowserUrl = url;
                        break;
                }

                // Second pass over the same property strings. The first three element types apply
                // to any protocol, and every later branch applies only when the protocol matches.
                // Because the chain is if/else-if, a string holding ConnectionProperties never
                // reaches the protocol branches. Inside a protocol branch the element checks are
                // separate ifs. A continue after a null deserialization skips the rest of that
                // string's checks and moves on to the next property string, not to the next
                // connection.
                foreach (var propString in result2)
                {
                    if (propString.Contains("<ConnectionProperties"))
                    {
                        var connectionProperties = SerializationManager.LoadObjectFromString<ConnectionProperties>(propString, false);

                        if (connectionProperties != null)
                        {
                            // Only the MAC address is taken from ConnectionProperties here, since
                            // protocol and host were already read by the helper methods.
                            connection.MetaInformation.MAC = connectionProperties.MacAddress;
                        }
                    }
                    else if (propString.Contains("<DisplayProperties"))
                    {
                        var displayProperties = SerializationManager.LoadObjectFromString<DisplayProperties>(propString, false);

                        if (displayProperties != null)
                        {
                            // A tabbed display maps to an embedded connection. Otherwise the
                            // connection opens outside, and the source monitor index picks the
                            // target monitor through ConvertIntToDisplayMonitor.
                            if (displayProperties.ShowInTab)
                            {
                                connection.OpenEmbedded = true;
                            }
                            else
                            {
                                connection.OpenEmbedded = false;
                                connection.DisplayMonitor = ConvertIntToDisplayMonitor(displayProperties.Monitor);
                            }

                            // Only RDP entries take the source resolution, and they always get a
                            // custom screen size, whatever the resolution values are.
                            if (protocol == VisionAppRDEImporterProtocolType.RemoteDesktop) //default
                            {
                                connection.ScreenSize = ScreenSize.Custom;
                                connection.RDP.CustomWidth = (int)displayProperties.ResolutionX;
                                connection.RDP.CustomHeight = (int)displayProperties.ResolutionY;
                            }
                        }
                    }
                    else if (propString.Contains("<AssignedCredentialsProperties"))
                    {
                        var assignedCredentialsProperties = SerializationManager.LoadObjectFromString<AssignedCredentialsProperties>(propString, false);

                        if (assignedCredentialsProperties != null)
                        {
                            // Copies the source credential ID onto the entry. The single sign-on
                            // flag becomes NetworkLevelAuthentication only for RDP entries.
                            connection.CredentialConnectionID = assignedCredentialsProperties.CredentialsId;

                            if (protocol == VisionAppRDEImporterProtocolType.RemoteDesktop) //default
                            {
                                connection.RDP.NetworkLevelAuthentication = assignedCredentialsProperties.SSO;
                            }
                        }
                    }
                    else if (protocol == VisionAppRDEImporterProtocolType.RemoteDesktop)
                    {
                        if (propString.Contains("<RDPConnectionProperties"))
                        {
                            var rdpConnectionProperties = SerializationManager.LoadObjectFromString<RDPConnectionProperties>(propString, false);
                            if (rdpConnectionProperties == null)
                                continue;

                            // The source port is cast to int and stored as the connection's host
                            // port.
                            connection.HostPort = (int)rdpConnectionProperties.Port;
                        }

                        if (propString.Contains("<RDPExperienceProperties"))
                        {
                            var rdpExperienceProperties = SerializationManager.LoadObjectFromString<RDPExperienceProperties>(propString, false);
                            if (rdpExperienceProperties == null)
                                continue;

                            // The source flags are positive (feature on), while several target
                            // properties are Disable flags, hence the negations: BitmapCaching
                            // true gives DisableBitmapCache false.
                            connection.RDP.ScreenSizingMode = rdpExperienceProperties.SmartSizing ? RDPScreenSizingMode.SmartSizing : RDPScreenSizingMode.Default;
                            connection.DesktopComposition = rdpExperienceProperties.DesktopComposition;
                            connection.FontSmoothing = rdpExperienceProperties.FontSmoothing;
                            connection.DisableBitmapCache = !rdpExperienceProperties.BitmapCaching;
                            connection.DisableWallpaper = !rdpExperienceProperties.DesktopBackground;
                            connection.DisableFullWindowDrag = !rdpExperienceProperties.ShowContentsWhileDraging;
                            connection.DisableThemes = !rdpExperienceProperties.VisualStyles;
                            if (rdpExperienceProperties.ColorDepth != null)
                            {
                                // Color depth strings are matched after upper-casing, so "_24bit"
                                // and "_24BIT" both map to 24 bits; any other value leaves
                                // ScreenColor unchanged.
                                switch (rdpExperienceProperties.ColorDepth.ToUpperInvariant())
                                {
                                    case "_8BIT":
                                        connection.ScreenColor = ScreenColor.C256;
                                        break;
                                    case "_15BIT":
                                        connection.ScreenColor = ScreenColor.C15Bits;
                                        break;
                                    case "_16BIT":
                                        connection.ScreenColor = ScreenColor.C16Bits;
                                        break;
                                    case "_24BIT":
                                        connection.ScreenColor = ScreenColor.C24Bits;
                                        break;
                                    case "_32BIT":
                                        connection.ScreenColor = ScreenColor.C32Bits;
                                        break;
                                }
                            }
                        }

                        if (propString.Contains("<RDPGatewayProperties"))
                        {
                            var rdpGatewayProperties = SerializationManager.LoadObjectFromString<RDPGatewayProperties>(propString, false);
                            if (rdpGatewayProperties == null)
                                continue;

                            // The gateway credential ID and host name are copied as given, before
                            // the logon and usage strings are mapped.
                            connection.RDP.GatewayCredentialConnectionID = rdpGatewayProperties.CredentialsId;
                            connection.RDP.GatewayHostname = rdpGatewayProperties.Servername;
                            if (rdpGatewayProperties.LogonType != null)
                            {
                                switch (rdpGatewayProperties.LogonType.ToUpperInvariant())
                                {
                                    case "USERNAMEPASSWORD":
                                        connection.RDP.GatewayCredentialsSource = RDPGatewayCredentialsSource.UserPassword;
                                        break;
                                    case "SMARTCARD":
                                        connection.RDP.GatewayCredentialsSource = RDPGatewayCredentialsSource.Smartcard;
                                        break;
                                    case "AUTO":
                                        connection.RDP.GatewayCredentialsSource = RDPGatewayCredentialsSource.AskMeLater;
                                        break;
                                }
                            }

                            // AUTODETECT keeps the default profile usage. USETHESE and DONOTUSE
                            // switch to an explicit profile and also set the usage method.
                            if (rdpGatewayProperties.UsageType != null)
                            {
                                switch (rdpGatewayProperties.UsageType.ToUpperInvariant())
                                {
                                    case "AUTODETECT":
                                        connection.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.Default;
                                        break;
                                    case "USETHESE":
                                        connection.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.Explicit;
                                        connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.Always;
                                        break;
                                    case "DONOTUSE":
                                        connection.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.Explicit;
                                        connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.DoNotUse;
                                        break;
                                }
                            }

                            // Runs after the UsageType switch, so a true BypassRDG always wins.
                            // For example, UsageType USETHESE with BypassRDG true ends as Explicit
                            // with BypassRoutersOnLocal instead of Always.
                            if (rdpGatewayProperties.BypassRDG)
                            {
                                connection.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.Explicit;
                                connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.BypassRoutersOnLocal;
                            }
                        }

                        if (propString.Contains("<RDPLocalResourcesProperties"))
                        {
                            var rdpLocalResourcesProperties = SerializationManager.LoadObjectFromString<RDPLocalResourcesProperties>(propString, false);
                            if (rdpLocalResourcesProperties == null)
                                continue;

                            // Each local resource flag is copied directly. RedirectedDrives is set
                            // to null next to the UsesHardDrives flag, so no per-drive list from
                            // the new instance is carried over.
                            connection.UsesClipboard = rdpLocalResourcesProperties.ClipBoard;
                            connection.UsesHardDrives = rdpLocalResourcesProperties.LocalDrives;
                            connection.RDP.RedirectedDrives = null;
                            connection.UsesPrinters = rdpLocalResourcesProperties.Printer;
                            connection.UsesSerialPorts = rdpLocalResourcesProperties.Serial;
                            connection.UsesDevices = rdpLocalResourcesProperties.PlugAndPlayDevices;
                            connection.UsesSmartDevices = rdpLocalResourcesProperties.SmartCard;
                            if (rdpLocalResourcesProperties.KeyboardMode != null)
                            {
                                switch (rdpLocalResourcesProperties.KeyboardMode.ToUpperInvariant())
                                {
                                    case "APPLYLOCALLY":
                                        connection.KeyboardHook = KeyboardHook.OnTheLocalComputer;
                                        break;
                                    case "APPLYREMOTE":
                                        connection.KeyboardHook = KeyboardHook.OnTheRemoteComputer;
                                        break;
                                    case "ONLYINFULLSCREEN":
                                        connection.KeyboardHook = KeyboardHook.InFullScreenMode;
                                        break;
                                }
                            }

                            // Only the two recognised recording values change
                            // AudioCaptureRedirectionMode; any other value leaves it as created.
                            if (rdpLocalResourcesProperties.RemoteAudioRecording != null)
                            {
                                switch (rdpLocalResourcesProperties.RemoteAudioRecording.ToUpperInvariant())
                                {
                                    case "RECORDFROMTHISCOMPUTER":
                                        connection.RDP.AudioCaptureRedirectionMode = true;
                                        break;
                                    case "DONOTRECORD":
                                        connection.RDP.AudioCaptureRedirectionMode = false;
                                        break;
                                }
                            }

                            // REDIRECT brings sound to this computer, NONE mutes it and
                            // PLAYONSERVER leaves it on the remote side; other values keep the
                            // existing SoundHook.
                            if (rdpLocalResourcesProperties.RemoteAudioPlayback != null)
                            {
                                switch (rdpLocalResourcesProperties.RemoteAudioPlayback.ToUpperInvariant())
                                {
                                    case "REDIRECT":
                                        connection.SoundHook = SoundHook.BringToThisComputer;
                                        break;
                                    case "NONE":
                                        connection.SoundHook = SoundHook.DoNotPlay;
                                        break;
                                    case "PLAYONSERVER":
                                        connection.SoundHook = SoundHook.LeaveAtRemoteComputer;
                                        break;
                                }
                            }
                        }

                        if (propString.Contains("<RDPStartProgramProperties"))
                        {
                            var rdpStartProgramProperties = SerializationManager.LoadObjectFromString<RDPStartProgramProperties>(propString, false);
                            if (rdpStartProgramProperties != null)
                            {
                                // The executable and start folder are copied only when
                                // StartProgram is set. A null record here does not continue; it
                                // just falls through to the end of the branch.
                                if (rdpStartProgramProperties.StartProgram)
                                {
                                    connection.AlternateShell = rdpStartProgramProperties.ExecutablePath;
                                    connection.ShellWorkingDirectory = rdpStartProgramProperties.StartFolder;
                                }
                            }
                        }
                    }
                    else if (protocol == VisionAppRDEImporterProtocolType.RemoteVnc)
                    {
                        if (propString.Contains("<VNCConnectionProperties"))
                        {
                            var rdpConnectionProperties = SerializationManager.LoadObjectFromString<VNCConnectionProperties>(propString, false);
                            if (rdpConnectionProperties == null)
                                continue;

                            // The port is copied, and the encoding and authentication strings are
                            // mapped after upper-casing. ADAPTIVE maps to Auto, and unmatched
                            // strings leave the preferred encoding and authentication type
                            // unchanged.
                            connection.VNC.Port = (int)rdpConnectionProperties.Port;
                            if (rdpConnectionProperties.Encoding != null)
                            {
                                switch (rdpConnectionProperties.Encoding.ToUpperInvariant())
                                {
                                    case "RRE":
                                        connection.VNC.PreferredEncoding = VNCEncoding.RRE;
                                        break;
                                    case "RAW":
                                        connection.VNC.PreferredEncoding = VNCEncoding.Raw;
                                        break;
                                    case "CORRE":
                                        connection.VNC.PreferredEncoding = VNCEncoding.CoRRE;
                                        break;
                                    case "HEXTILE":
                                        connection.VNC.PreferredEncoding = VNCEncoding.Hextile;
                                        break;
                                    case "ZLIB":
                                        connection.VNC.PreferredEncoding = VNCEncoding.Zlib;
                                        break;
                                    case "TIGHT":
                                        connection.VNC.PreferredEncoding = VNCEncoding.Tight;
                                        break;
                                    case "ZLIBHEX":
                                        connection.VNC.PreferredEncoding = VNCEncoding.ZlibHEX;
                                        break;
                                    case "ZRLE":
                                        connection.VNC.PreferredEncoding = VNCEncoding.Zrle;
                                        break;
                                    case "ULTRA":
                                        connection.VNC.PreferredEncoding = VNCEncoding.Ultra;
                                        break;
                                    case "ADAPTIVE":
                                        connection.VNC.PreferredEncoding = VNCEncoding.Auto;
                                        break;
                                }
                            }

                            if (rdpConnectionProperties.AuthenticationMode != null)
                            {
                                switch (rdpConnectionProperties.AuthenticationMode.ToUpperInvariant())
                                {
                                    case "MSWIN":
                                        connection.VNC.AuthentificationType = VNCAuthentificationType.MSLogonII;
                                        break;
                                    case "VNC":
                                        connection.VNC.AuthentificationType = VNCAuthentificationType.VNCAuthentication;
                                        break;
                                }
                            }

                            // ProxyHost is always written as ProxyIP, a colon and ProxyPort, even
                            // when no proxy is set, so the stored value always contains a colon.
                            connection.VNC.ProxyHost = rdpConnectionProperties.ProxyIP + ":" + rdpConnectionProperties.ProxyPort;
                        }

                        if (propString.Contains("<VNCExperienceProperties"))
                        {
                            var rdpExperienceProperties = SerializationManager.LoadObjectFromString<VNCExperienceProperties>(propString, false);
                            if (rdpExperienceProperties == null)
                                continue;

                            // COLORSFULL, COLORS8, COLORS64 and COLORS256 map to the matching VNC
                            // depths; other values leave ScreenColorDepth unchanged.
                            if (rdpExperienceProperties.ColorDepth != null)
                            {
                                switch (rdpExperienceProperties.ColorDepth.ToUpperInvariant())
                                {
                                    case "COLORSFULL":
                                        connection.VNC.ScreenColorDepth = VNCColorDepth.CFull;
                                        break;
                                    case "COLORS8":
                                        connection.VNC.ScreenColorDepth = VNCColorDepth.C8;
                                        break;
                                    case "COLORS64":
                                        connection.VNC.ScreenColorDepth = VNCColorDepth.C64;
                                        break;
                                    case "COLORS256":
                                        connection.VNC.ScreenColorDepth = VNCColorDepth.C256;
                                        break;
                                }
                            }

                            connection.VNC.ViewOnly = rdpExperienceProperties.ViewOnly;
                            // The JPEG quality and compression values are copied as they are, with
                            // no range check here.
                            connection.VNC.JPEGCompressionLevel = rdpExperienceProperties.CustomJpegQualityValue;
                            connection.VNC.CustomCompressionLevel = rdpExperienceProperties.CustomCompressionValue;
                        }

                        if (propString.Contains("<VNCResourcesProperties"))
                        {
                            var rdpLocalResourcesProperties = SerializationManager.LoadObjectFromString<VNCResourcesProperties>(propString, false);
                            if (rdpLocalResourcesProperties == null)
                                continue;

                            // Clipboard is inverted because the target stores a disable flag
                            // rather than an enable flag.
                            connection.VNC.DisableClipboard = !rdpLocalResourcesProperties.Clipboard;
                            if (rdpLocalResourcesProperties.CursorType != null)
                            {
                                switch (rdpLocalResourcesProperties.CursorType.ToUpperInvariant())
                                {
                                    case "REMOTEDEAL":
                                        connection.VNC.MouseCursorMode = VNCCursorMode.RemoteDeal;
                                        break;
                                    case "TRACKLOCALLY":
                                        connection.VNC.MouseCursorMode = VNCCursorMode.TrackLocally;
                                        break;
                                    case "DONTSHOW":
                                        connection.VNC.MouseCursorMode = VNCCursorMode.DontShowRemote;
                                        break;
                                }
                            }
                            connection.VNC.SwapMouseButtons = rdpLocalResourcesProperties.SwapMouseButtons;
                            connection.VNC.EmulateThreeButton = rdpLocalResourcesProperties.MouseButtonEmulation;
                        }
                    }
                    else if (protocol == VisionAppRDEImporterProtocolType.Ssh)
                    {
                        // SSH takes only the port and the saved PuTTY session name; the host was
                        // already set from GetConnectionHost.
                        if (propString.Contains("<SSHConnectionProperties"))
                        {
                            var properties = SerializationManager.LoadObjectFromString<SSHConnectionProperties>(propString, false);
                            if (properties == null)
                                continue;

                            connection.Putty.Port = (int)properties.Port;
                            connection.Putty.SessionName = properties.PuTTYSession;
                        }
                    }
                    else if (protocol == VisionAppRDEImporterProtocolType.Citrix)
                    {
                        if (propString.Contains("<ICAConnectionProperties"))
                        {
                            var properties = SerializationManager.LoadObjectFromString<ICAConnectionProperties>(propString, false);
                            if (properties == null)
                                continue;

                            // The Citrix port and compression flag are copied. Color depths _16
                            // and _256 map to 16 and 256 colors, while _16BIT and _24BIT map to
                            // high color and 16 million colors.
                            connection.Citrix.Port = (int)properties.Port;

                            connection.Citrix.EnableCompression = properties.Compression;
                            if (properties.ColorDepth != null)
                            {
                                switch (properties.ColorDepth.ToUpperInvariant())
                                {
                                    case "_16":
                                        connection.Citrix.DesiredColor = CitrixColorDepth.Screen16Colors;
                                        break;
                                    case "_256":
                                        connection.Citrix.DesiredColor = CitrixColorDepth.Screen256Colors;
                                        break;
                                    case "_16BIT":
                                        connection.Citrix.DesiredColor = CitrixColorDepth.ScreenHighColor65K;
                                        break;
                                    case "_24BIT":
                                        connection.Citrix.DesiredColor = CitrixColorDepth.Screen16MillionColors;
                                        break;
                                }
                            }

                            if (properties.Encryption != null)
                            {
                                // Encryption strength strings map by name after upper-casing;
                                // unrecognised values leave EncryptionStrength as created.
                                switch (properties.Encryption.ToUpperInvariant())
                                {
                                    case "BASIC":
                                        connection.Citrix.EncryptionStrength = CitrixEncryptionStrength.Basic;
                                        break;
                                    case "_128BITLOGON":
                                        connection.Citrix.EncryptionStrength = CitrixEncryptionStrength.Bit128Login;
                                        break;
                                    case "_40BIT":
                                        connection.Citrix.EncryptionStrength = CitrixEncryptionStrength.Bit40;
                                        break;
                                    case "_56BIT":
                                        connection.Citrix.EncryptionStrength = CitrixEncryptionStrength.Bit56;
                                        break;
                                }
                            }
                        }
                    }
                    else if (protocol == VisionAppRDEImporterProtocolType.Telnet)
                    {
                        // Telnet fills the same Putty settings as SSH: the saved session name and
                        // the port.
                        if (propString.Contains("<TelnetConnectionProperties"))
                        {
                            var properties = SerializationManager.LoadObjectFromString<TelnetConnectionProperties>(propString, false);
                            if (properties == null)
                                continue;

                            connection.Putty.SessionName = properties.PuTTYSession;
                            connection.Putty.Port = (int)properties.Port;
                        }
                    }
                    else if (protocol == VisionAppRDEImporterProtocolType.Web)
                    {
                        if (propString.Contains("<HttpConnectionProperties"))
                        {
                            var properties = SerializationManager.LoadObjectFromString<HttpConnectionProperties>(propString, false);
                            if (properties != null)
                            {
                                // Only IE and FIREFOX select a browser application; any other
                                // browser type keeps the value from the new instance.
                                if (properties.BrowserType != null)
                                {
                                    switch (properties.BrowserType.ToUpperInvariant())
                                    {
                                        case "IE":
                                            connection.WebBrowserApplication = WebBrowserApplication.InternetExplorer;
                                            break;
                                        case "FIREFOX":
                                            connection.WebBrowserApplication = WebBrowserApplication.Firefox;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached for every connection entry with a usable protocol, even when none of its
                // property strings matched a branch, so such entries keep default settings apart
                // from name, group, ID and host.
                connections.Add(connection);
            }

            // Order follows the filtered base item list, with credential entries added in place as
            // they are met.
            return connections.ToArray();
        }

        /// <summary>
        /// Maps the source monitor index to a DisplayMonitor. -1 spans all monitors, 0 to 5 select
        /// the first to sixth monitor, and anything else, such as 6 or -2, falls back to the
        /// primary monitor. Example: 2 gives ThirdMonitor.
        /// </summary>
        private static DisplayMonitor ConvertIntToDisplayMonitor(int monitor)
        {
            switch (monitor)
            {
                case -1:
                    return DisplayMonitor.AllMonitorsSpanned;
                case 0:
                    return DisplayMonitor.FirstMonitor;
                case 1:
                    return DisplayMonitor.SecondMonitor;
                case 2:
                    return DisplayMonitor.ThirdMonitor;
                case 3:
                    return DisplayMonitor.FourthMonitor;
                case 4:
                    return DisplayMonitor.FifthMonitor;
                case 5:
                    return DisplayMonitor.SixthMonitor;
                default:
                    return DisplayMonitor.PrimaryMonitor;
            }
        }

        /// <summary>
        /// Decryption is delegated entirely to VisionApp2015Security.Decrypt, and SetCredential
        /// substitutes an empty string if it returns null.
        /// </summary>
        private static string DecryptPassword(string encryptedPassword)
        {
            return VisionApp2015Security.Decrypt(encryptedPassword);
        }

        /// <summary>
        /// Scans every decoded property string and takes Url, Destination and IpAddress from each
        /// ConnectionProperties record that deserializes, so when there are several such records
        /// the last one wins. A value can become null when a record lacks it, and the caller's
        /// IsNullOrEmpty checks treat that like an empty string.
        /// </summary>
        private static void GetConnectionHost(String[] decodedProperties, out string url, out string destination, out string ipaddress)
        {
            // The out parameters start as empty strings, so callers get non-null values when no
            // record is found.
            url = string.Empty; destination = string.Empty; ipaddress = string.Empty;
            foreach (var propString in decodedProperties)
            {
                if (propString.Contains("<ConnectionProperties"))
                {
                    var connectionProperties = SerializationManager.LoadObjectFromString<ConnectionProperties>(propString, false);

                    if (connectionProperties != null)
                    {
                        url = connectionProperties.Url;
                        destination = connectionProperties.Destination;
                        ipaddress = connectionProperties.IpAddress;
                    }
                }
            }
        }

        /// <summary>
        /// Returns at the first ConnectionProperties record whose Protocol is one of the seven
        /// known values, matched after upper-casing, so "rdp" and "RDP" both give RemoteDesktop. A
        /// record with a null or unknown Protocol does not stop the scan, and later records are
        /// still examined.
        /// </summary>
        private static VisionAppRDEImporterProtocolType GetConnectionProtocol(String[] decodedProperties)
        {
            foreach (var propString in decodedProperties)
            {
                if (propString.Contains("<ConnectionProperties"))
                {
                    var connectionProperties = SerializationManager.LoadObjectFromString<ConnectionProperties>(propString, false);

                    if (connectionProperties != null)
                    {
                        if (connectionProperties.Protocol != null)
                        {
                            switch (connectionProperties.Protocol.ToUpperInvariant())
                            {
                                case "RDP":
                                    return VisionAppRDEImporterProtocolType.RemoteDesktop;
                                case "VNC":
                                    return VisionAppRDEImporterProtocolType.RemoteVnc;
                                case "SSH":
                                    return VisionAppRDEImporterProtocolType.Ssh;
                                case "ICA":
                                    return VisionAppRDEImporterProtocolType.Citrix;
                                case "TELNET":
                                    return VisionAppRDEImporterProtocolType.Telnet;
                                case "HTTP":
                                    return VisionAppRDEImporterProtocolType.Web;
                                case "EXTAPP":
                                    return VisionAppRDEImporterProtocolType.Other;
                            }
                        }
                    }
                }
            }

            // Reached when no record gave a known protocol, including when decodedProperties is
            // empty; Import skips such items.
            return VisionAppRDEImporterProtocolType.None;
        }

        /// <summary>
        /// Turns the connection into a credential entry when any property string holds
        /// CredentialsSaveProperties, adds it to result and returns true so the caller stops
        /// processing the item. Only the first record that deserializes is used. A null result list
        /// returns false before anything is read, and Import then treats the item as an ordinary
        /// connection.
        /// </summary>
        private static bool SetCredential(String[] decodedProperties, Connection connection, List<Connection> result)
        {
            if (result == null)
                return false;

            #region Get Credential

            //Get Credential
            foreach (var propString in decodedProperties.Where(c => c.Contains("<CredentialsSaveProperties")))
            {
                // A record that fails to deserialize is skipped, and the next matching string is
                // tried.
                var csp = SerializationManager.LoadObjectFromString<CredentialsSaveProperties>(propString, false);

                if (csp != null)
                {
                    connection.ConnectionType = ConnectionType.Credential;
                    // Null user name, domain and decrypted password are replaced with empty
                    // strings, so the credential fields are never left null.
                    connection.Credentials.UserName = csp.Username ?? String.Empty;
                    connection.Credentials.Domain = csp.Domain ?? String.Empty;
                    connection.Credentials.Password = DecryptPassword(csp.Password) ?? String.Empty;
                    connection.Credentials.PromptForPassword = csp.AlwaysPromptForPassword;
                    // The entry is added here, not in Import, which is why Import continues right
                    // after a true return.
                    result.Add(connection);
                    return true;
                }
            }

            #endregion

            return false;
        }
    }
}
