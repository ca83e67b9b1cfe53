using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Xml.Serialization;
using CsvHelper;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The import/export service Kernel hands out. Entries files (.rdm) are an RDMExport serialized by
    /// SerializationManager, protected with a master key the way the XML data source protects its file; data
    /// source files (.rdd) are the data sources serialized as the options' sensitive part lists them; RDP files
    /// are the "name:type:value" lines of the remote desktop client, read into and written from the entry's own
    /// settings. It calls ImportExportManager nowhere (ImportExportManager hands on to it).
    /// </summary>
    public class ImportExportService : IImportExportService
    {
        /// <summary>
        /// The key derivation rounds of the XML data source's protection, which protected files share.
        /// </summary>
        private const int KeyIterations = 10000;

        /// <summary>
        /// The colour depths of the RDP file's "session bpp", in the order of ScreenColor.
        /// </summary>
        private static readonly int[] Bpp = { 8, 15, 16, 24, 32 };

        /// <summary>
        /// The RDP file's keys ("name:type") and the entry's setting each one carries.
        /// </summary>
        private static readonly (string Key, Func<Connection, object> Get, Action<Connection, string> Set)[] RdpKeys =
        {
            S("full address", c => c.HostWithPort, (c, v) => c.HostWithPort = v),
            S("username", c => c.HostUserName, (c, v) => c.HostUserName = v),
            S("domain", c => c.HostDomain, (c, v) => c.HostDomain = v),
            I("screen mode id", c => c.ScreenSize == ScreenSize.FullScreen ? 2 : 1, (c, v) => { if (v == 2) c.ScreenSize = ScreenSize.FullScreen; }),
            I("session bpp", c => Bpp[(int)c.ScreenColor], (c, v) => { if (Array.IndexOf(Bpp, v) >= 0) c.ScreenColor = (ScreenColor)Array.IndexOf(Bpp, v); }),
            I("audiomode", c => c.SoundHook == SoundHook.BringToThisComputer ? 0 : c.SoundHook == SoundHook.LeaveAtRemoteComputer ? 1 : 2,
                (c, v) => c.SoundHook = v == 0 ? SoundHook.BringToThisComputer : v == 1 ? SoundHook.LeaveAtRemoteComputer : SoundHook.DoNotPlay),
            B("audiocapturemode", c => c.RDP.AudioCaptureRedirectionMode, (c, v) => c.RDP.AudioCaptureRedirectionMode = v),
            I("audioqualitymode", c => c.RDP.AudioQualityMode == RDPAudioQualityMode.High ? 2 : c.RDP.AudioQualityMode == RDPAudioQualityMode.Medium ? 1 : 0,
                (c, v) => c.RDP.AudioQualityMode = v == 2 ? RDPAudioQualityMode.High : v == 1 ? RDPAudioQualityMode.Medium : RDPAudioQualityMode.Dynamic),
            I("keyboardhook", c => (int)c.KeyboardHook, (c, v) => { if (v >= 0 && v <= 2) c.KeyboardHook = (KeyboardHook)v; }),
            B("redirectclipboard", c => c.UsesClipboard, (c, v) => c.UsesClipboard = v),
            B("redirectprinters", c => c.UsesPrinters, (c, v) => c.UsesPrinters = v),
            B("redirectcomports", c => c.UsesSerialPorts, (c, v) => c.UsesSerialPorts = v),
            B("redirectsmartcards", c => c.UsesSmartDevices, (c, v) => c.UsesSmartDevices = v),
            S("drivestoredirect", c => c.UsesHardDrives ? "*" : string.Empty, (c, v) => c.UsesHardDrives = !string.IsNullOrEmpty(v)),
            ("authentication level:i", c => (int)c.AuthentificationLevel <= 2 ? (int)c.AuthentificationLevel : null,
                (c, v) => { if (int.TryParse(v, out var n) && n >= 0 && n <= 2) c.AuthentificationLevel = (AuthentificationLevel)n; }),
            B("administrative session", c => c.Console, (c, v) => c.Console = v),
            S("alternate shell", c => c.AlternateShell, (c, v) => c.AlternateShell = v),
            S("shell working directory", c => c.ShellWorkingDirectory, (c, v) => c.ShellWorkingDirectory = v),
            S("gatewayhostname", c => c.RDP.GatewayHostname, (c, v) => c.RDP.GatewayHostname = v),
            I("gatewayusagemethod", c => (int)c.RDP.GatewayUsageMethod, (c, v) => c.RDP.GatewayUsageMethod = (RDPGatewayUsageMethod)v),
            I("gatewayprofileusagemethod", c => (int)c.RDP.GatewayProfileUsageMethod, (c, v) => c.RDP.GatewayProfileUsageMethod = (RDPGatewayProfileUsageMethod)v),
            I("gatewaycredentialssource", c => (int)c.RDP.GatewayCredentialsSource, (c, v) => c.RDP.GatewayCredentialsSource = (RDPGatewayCredentialsSource)v),
            S("loadbalanceinfo", c => c.RDP.LoadBalanceInfo, (c, v) => c.RDP.LoadBalanceInfo = v),
            B("remoteapplicationmode", c => c.RDP.RemoteApp, (c, v) => c.RDP.RemoteApp = v),
            S("remoteapplicationprogram", c => c.RDP.RemoteApplicationProgram, (c, v) => c.RDP.RemoteApplicationProgram = v),
            S("remoteapplicationcmdline", c => c.RDP.RemoteApplicationCmdLine, (c, v) => c.RDP.RemoteApplicationCmdLine = v),
            B("enablecredsspsupport", c => c.RDP.NetworkLevelAuthentication, (c, v) => c.RDP.NetworkLevelAuthentication = v),
            B("use multimon", c => c.RDP.MultiMonitors, (c, v) => c.RDP.MultiMonitors = v),
            B("prompt for credentials on client", c => c.RDP.PromptForCredsOnClient, (c, v) => c.RDP.PromptForCredsOnClient = v),
            B("promptcredentialonce", c => c.RDP.PromptCredentialOnce, (c, v) => c.RDP.PromptCredentialOnce = v),
            S("alternate full address", c => c.RDP.AlternateFullAddress, (c, v) => c.RDP.AlternateFullAddress = v),
            B("networkautodetect", c => c.RDP.NetworkAutoDetect, (c, v) => c.RDP.NetworkAutoDetect = v),
            B("bandwidthautodetect", c => c.RDP.BandWidthAutoDetect, (c, v) => c.RDP.BandWidthAutoDetect = v),
            B("compression", c => c.RDP.Compression, (c, v) => c.RDP.Compression = v),
            S("pcb", c => c.RDP.PreconnectionBlob, (c, v) => c.RDP.PreconnectionBlob = v),
            S("kdcproxyname", c => c.RDP.KDCProxyName, (c, v) => c.RDP.KDCProxyName = v),
        };

        /// <summary>
        /// Data source files hold the data sources under the element names the options' sensitive part gives them.
        /// </summary>
        private static readonly Lazy<XmlSerializer> DataSourceSerializer = new Lazy<XmlSerializer>(() => new XmlSerializer(typeof(BaseConnectionDataSource[]),
            typeof(OptionSensitive).GetProperty(nameof(OptionSensitive.DataSources)).GetCustomAttributes<XmlArrayItemAttribute>().Select(a => a.Type).ToArray()));

        /// <summary>
        /// JSON exports hold what entries files hold: the members the XML serializer writes (read/write, not
        /// XmlIgnore), not the computed ones, which read the engine.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new StoredMembersResolver(),
        };

        public string ServiceName => "ImportExportService";

        public Connection BuildRDPConnection(string rdpContent, bool applyRDMDefaultOptions)
        {
            var connection = ConnectionManager.CreateConnectionInstance(ConnectionType.RemoteDesktop, false, applyRDMDefaultOptions);
            ReadRdp(connection, rdpContent);
            return connection;
        }

        /// <summary>
        /// The file's content, unprotected with the key when it is protected; null when it can't be read as entries.
        /// </summary>
        public RDMExport DeserializeRDMFile(string fileName, string masterkey)
        {
            var content = Unprotect(File.ReadAllText(fileName), masterkey);
            return IsXml(content) ? SerializationManager.LoadObjectFromString(content, typeof(RDMExport)) as RDMExport : null;
        }

        /// <summary>
        /// The names of the current entries whose host is the computer or the IP address, comma separated.
        /// </summary>
        public string ExistList(string computer, string ip)
        {
            var hosts = new[] { computer, ip }.Where(h => !string.IsNullOrEmpty(h)).ToArray();
            return string.Join(", ", (ConnectionManager.Connections ?? new Connection[0])
                .Where(c => hosts.Any(h => string.Equals(HostName(c.GetHost()), HostName(h), StringComparison.OrdinalIgnoreCase)))
                .Select(c => c.Name));
        }

        /// <summary>
        /// One row an entry, under the column names the CSV import maps (ImportProperty).
        /// </summary>
        public void ExportConnectionToCsvFile(IEnumerable<Connection> connections, string fileName, string password)
        {
            using var text = new StringWriter();
            using (var csv = new CsvWriter(text, CultureInfo.InvariantCulture))
            {
                foreach (var header in new[] { ImportProperty.Name, ImportProperty.Group, ImportProperty.Host, ImportProperty.Port, ImportProperty.UserName, ImportProperty.Domain, ImportProperty.Description })
                {
                    csv.WriteField(header.ToString());
                }

                csv.NextRecord();
                foreach (var c in connections ?? new Connection[0])
                {
                    foreach (var value in new object[] { c.Name, c.Group, c.Host, c.HostPort, c.HostUserName, c.HostDomain, c.Description })
                    {
                        csv.WriteField(Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty);
                    }

                    csv.NextRecord();
                }
            }

            File.WriteAllText(fileName, Protect(text.ToString(), password));
        }

        public void ExportConnectionToHtmlFile(Connection[] connections, string fileName, string password, bool isIncludeCreationMetadata = true)
        {
            File.WriteAllText(fileName, HtmlExportManager.Export((connections ?? new Connection[0]).ToList(), Path.GetFileNameWithoutExtension(fileName), new HtmlExportParameters
            {
                Password = string.IsNullOrEmpty(password) ? null : password.ToSecureString(),
                IsIncludeCreationMetadata = isIncludeCreationMetadata,
            }));
        }

        /// <summary>
        /// Each entry as its kind's descriptor writes it (passwords only in a protected file), under its name,
        /// folder and kind.
        /// </summary>
        public void ExportConnectionToXmlFile(Connection[] connections, string fileName, string password)
        {
            var builder = new StringBuilder("<Connections>").AppendLine();
            foreach (var c in connections ?? new Connection[0])
            {
                builder.AppendLine("<Connection>");
                ExportXmlManager.AddXmlNode(builder, "Name", c.Name, true);
                ExportXmlManager.AddXmlNode(builder, "Group", c.Group, true);
                ExportXmlManager.AddXmlNode(builder, "ConnectionType", c.ConnectionType, true);
                builder.Append((ConnectionTypeManager.GetDescriptor(c) as ConnectionTypeDescriptor)?.ExportToXml(c, !string.IsNullOrEmpty(password)));
                builder.AppendLine("</Connection>");
            }

            File.WriteAllText(fileName, Protect(builder.Append("</Connections>").ToString(), password));
        }

        public bool ExportDataSource(string fileName, BaseConnectionDataSource dataSource)
        {
            try
            {
                using var stream = File.Create(fileName);
                DataSourceSerializer.Value.Serialize(stream, new[] { dataSource });
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                LogManager.LogError(e);
                return false;
            }
        }

        /// <summary>
        /// The entries as an entries file holds them (as JSON when the settings ask for JSON), protected with the
        /// settings' master key when one is set; without IncludeCredentials, credential entries are left out and host
        /// passwords cleared.
        /// </summary>
        public string ExportToRDMString(Connection[] connections, ConnectionExportSettings connectionExportSettings, bool showWaitProgress = true)
        {
            var settings = connectionExportSettings ?? new ConnectionExportSettings();
            IEnumerable<Connection> copies = Copy(connections);
            if (settings.ExcludeShortcuts)
            {
                copies = copies.Where(c => !c.IsShortcut);
            }

            if (settings.RemoveAllGroups)
            {
                copies = copies.Where(c => c.ConnectionType != ConnectionType.Group).Select(c => { c.Group = null; return c; });
            }

            if (!settings.IncludeCredentials)
            {
                // No routine of this version strips an entry's credentials for an export: the credential entries are
                // left out, and each entry's host password is cleared through its kind's own setter.
                copies = copies.Where(c => !ConnectionDefinitionManager.IsCredentialType(c)).Select(c => { c.HostPassword = string.Empty; c.ClearTextPassword = string.Empty; return c; });
            }

            var export = new RDMExport { Connections = copies.ToArray() };
            var content = settings.ExportSerializationFormat == SerializationFormat.Json
                ? JsonConvert.SerializeObject(export, Formatting.Indented, JsonSettings)
                : SerializationManager.SaveObjectToString(export);
            return settings.MasterKey.IsNullOrEmpty() ? content : Protect(content, settings.MasterKey.FromSecureString());
        }

        public void ExportToRDMFile(string fileName, Connection[] connections, ConnectionExportSettings exportSettings, ConnectionEngine engine = null)
        {
            File.WriteAllText(fileName, ExportToRDMString(connections, exportSettings, false));
        }

        /// <summary>
        /// Written in UTF-16, as the remote desktop client reads its files.
        /// </summary>
        public void ExportToRDPFile(Connection connection, string fileName, OpenConnectionMode openConnectionMode)
        {
            File.WriteAllText(fileName, WriteToRDP(connection, openConnectionMode), Encoding.Unicode);
        }

        public BaseConnectionDataSource[] ImportDataSource(string fileName)
        {
            using var stream = File.OpenRead(fileName);
            return DataSourceSerializer.Value.Deserialize(stream) as BaseConnectionDataSource[] ?? new BaseConnectionDataSource[0];
        }

        public ImportResult ImportFromRDMFile(string currentGroup, string fileName, ImportParameter parameters = null)
        {
            return ImportFromRDMFile(currentGroup, DeserializeRDMFile(fileName, null) ?? new RDMExport(), true, parameters);
        }

        /// <summary>
        /// Adds the entries to the current engine under the group, after the data source's pre-import step; an
        /// entry whose ID the engine holds is overwritten, added with new IDs, ignored or skipped as the
        /// parameters' duplicate action says. Entries are saved only when the parameters ask for it.
        /// </summary>
        public ImportResult ImportFromRDMFile(string currentGroup, RDMExport export, bool callBeforeImportFromFile = true, ImportParameter parameters = null)
        {
            parameters = parameters ?? new ImportParameter();
            var engine = EngineCurrencyManager.CurrentUIEngine;
            var connections = Copy(export?.Connections);
            if (callBeforeImportFromFile && engine?.DataSource != null)
            {
                connections = engine.DataSource.BeforeImportFromFile(connections) ?? connections;
            }

            var result = new ImportResult(connections);
            if (engine == null)
            {
                return result;
            }

            foreach (var imported in connections)
            {
                var connection = imported;
                PlaceUnder(connection, currentGroup);
                connection.RepositoryID = engine.RepositoryID;
                connection.IsPrivate = engine.IsPrivate;
                if (engine.Exists(connection.ID))
                {
                    switch (parameters.DuplicationAction)
                    {
                        case DuplicateAction.Overwrite:
                        case DuplicateAction.OverwriteAll:
                            if (parameters.AutomaticallySaveToDataSource)
                            {
                                ConnectionManager.SaveConnection(engine, connection);
                            }

                            result.Overwrite();
                            continue;
                        case DuplicateAction.Add:
                        case DuplicateAction.AddAll:
                            connection = ConnectionManager.ChangeConnectionsIDs(new[] { connection })[0];
                            break;
                        case DuplicateAction.Ignore:
                        case DuplicateAction.IgnoreAll:
                            result.Ignore();
                            continue;
                        default:
                            result.Skip();
                            continue;
                    }
                }

                if (parameters.AutomaticallySaveToDataSource)
                {
                    ConnectionManager.AddConnection(engine, connection);
                }

                result.Add(connection);
            }

            return result;
        }

        /// <summary>
        /// Reads RDP file bytes (UTF-16 or UTF-8) into the entry; false when they hold none of the known keys.
        /// </summary>
        public bool ImportFromRDPBytes(Connection connection, byte[] bytes)
        {
            using var reader = new StreamReader(new MemoryStream(bytes ?? new byte[0]), Encoding.UTF8, true);
            return ReadRdp(connection, reader.ReadToEnd());
        }

        /// <summary>
        /// Entries files (.rdm, and the XML export's .xml, which holds the same document) are imported, RDP and
        /// Remmina files linked (an RDP entry, or a VNC entry of the kind the VNC connector opens from its
        /// configuration file, opening the file, named after it), RDCMan files read by their importer, into the
        /// group; silently, or through the import list where the user picks what is added.
        /// </summary>
        public void ImportOrLinkFiles(IEnumerable<string> fileNames, bool silent, string currentGroup)
        {
            foreach (var fileName in fileNames ?? new string[0])
            {
                var extension = Path.GetExtension(fileName);
                Connection[] connections;
                if (string.Equals(extension, ExtensionConsts.RDM_EXTENSION, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(extension, ExtensionConsts.XML_EXTENSION, StringComparison.OrdinalIgnoreCase))
                {
                    if (silent)
                    {
                        ImportFromRDMFile(currentGroup, fileName);
                        continue;
                    }

                    connections = ReadConnectionsFromRDMFile(fileName);
                }
                else if (string.Equals(extension, ExtensionConsts.RDP_EXTENSION, StringComparison.OrdinalIgnoreCase))
                {
                    var connection = ConnectionManager.CreateConnectionInstance(ConnectionType.RemoteDesktop);
                    ImportFromRDPBytes(connection, File.ReadAllBytes(fileName));
                    connection.Name = Path.GetFileNameWithoutExtension(fileName);
                    connection.RDPFileName = fileName;
                    connections = new[] { connection };
                }
                else if (string.Equals(extension, ".remmina", StringComparison.OrdinalIgnoreCase))
                {
                    var connection = ConnectionManager.CreateConnectionInstance(ConnectionType.VNC);
                    connection.Name = Path.GetFileNameWithoutExtension(fileName);
                    // The VNC connector's kind that opens VNC.ConfigFileName with the file's own handler
                    // (VNCConnector.2.cs names it RemminaVNC).
                    connection.VNC.VNCType = VNCType.TigerVNC;
                    connection.VNC.ConfigFileName = fileName;
                    connections = new[] { connection };
                }
                else if (string.Equals(extension, ".rdcm", StringComparison.OrdinalIgnoreCase) || string.Equals(extension, ".rdg", StringComparison.OrdinalIgnoreCase))
                {
                    connections = RDCMImporter.Import(fileName);
                }
                else
                {
                    continue;
                }

                if (silent)
                {
                    ImportFromRDMFile(currentGroup, new RDMExport { Connections = connections }, false);
                    continue;
                }

                if (connections != null)
                {
                    Kernel.UIService.SelectImportSessionList(new RDMImport { Connections = connections });
                }
            }
        }

        public Connection[] ReadConnectionsFromRDMFile(string fileName, string masterkey = null)
        {
            return DeserializeRDMFile(fileName, masterkey)?.Connections;
        }

        /// <summary>
        /// Protected content decrypted with the key; content that is not protected (XML, or not base-64) as it is.
        /// </summary>
        public string Unprotect(string content, string masterKey)
        {
            if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(masterKey) || IsXml(content))
            {
                return content;
            }

            byte[] bytes;
            try
            {
                bytes = content.Trim().DecodeFromBase64();
            }
            catch (FormatException)
            {
                return content;
            }

            var plainText = bytes != null && Daldevel.Cryptography.Utils.ValidateHeader(bytes, DataType.Text)
                ? Managed.DecryptWithPasswordAsUtf8String(content.Trim(), masterKey, KeyIterations, null)
                : null;
            return string.IsNullOrEmpty(plainText) ? EncryptionManager.DecryptWithSalt(content.Trim(), masterKey, GuidExtensions.EmptyGuidString) : plainText;
        }

        /// <summary>
        /// The RDP file of the entry; the open mode's full screen or console replaces the entry's own.
        /// </summary>
        public string WriteToRDP(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var values = new Dictionary<string, object>();
            foreach (var key in RdpKeys)
            {
                var value = key.Get(connection);
                if (value != null)
                {
                    values[key.Key] = value;
                }
            }

            var (width, height) = connection.ScreenSize == ScreenSize.Custom
                ? (connection.RDP.CustomWidth, connection.RDP.CustomHeight)
                : (int)connection.ScreenSize < RDPConnection.HorzRes.Length ? (RDPConnection.HorzRes[(int)connection.ScreenSize], RDPConnection.VertRes[(int)connection.ScreenSize]) : (0, 0);
            if (width > 0 && height > 0)
            {
                values["desktopwidth:i"] = width;
                values["desktopheight:i"] = height;
            }

            if (openConnectionMode == OpenConnectionMode.Fullscreen)
            {
                values["screen mode id:i"] = 2;
            }
            else if (openConnectionMode == OpenConnectionMode.Console)
            {
                values["administrative session:i"] = 1;
            }

            return string.Concat(values.Select(v => v.Key + ":" + Convert.ToString(v.Value, CultureInfo.InvariantCulture) + "\r\n"));
        }

        private static (string, Func<Connection, object>, Action<Connection, string>) S(string key, Func<Connection, string> get, Action<Connection, string> set)
            => (key + ":s", c => get(c) ?? string.Empty, set);

        private static (string, Func<Connection, object>, Action<Connection, string>) I(string key, Func<Connection, int> get, Action<Connection, int> set)
            => (key + ":i", c => get(c), (c, v) => { if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n)) set(c, n); });

        private static (string, Func<Connection, object>, Action<Connection, string>) B(string key, Func<Connection, bool> get, Action<Connection, bool> set)
            => (key + ":i", c => get(c) ? 1 : 0, (c, v) => set(c, v.Trim() != "0"));

        /// <summary>
        /// Sets the entry's settings from the RDP file's lines; the desktop size becomes the matching screen size,
        /// else a custom one (full screen stays). True when a known key was read.
        /// </summary>
        private static bool ReadRdp(Connection connection, string rdpContent)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in (rdpContent ?? string.Empty).Split('\n'))
            {
                var parts = line.TrimEnd('\r').Split(new[] { ':' }, 3);
                if (parts.Length == 3)
                {
                    values[parts[0].Trim() + ":" + parts[1].Trim()] = parts[2];
                }
            }

            var found = false;
            foreach (var key in RdpKeys.Where(k => values.ContainsKey(k.Key)))
            {
                key.Set(connection, values[key.Key]);
                found = true;
            }

            if (connection.ScreenSize != ScreenSize.FullScreen && values.TryGetValue("desktopwidth:i", out var w) && values.TryGetValue("desktopheight:i", out var h)
                && int.TryParse(w, out var width) && int.TryParse(h, out var height) && width > 0 && height > 0)
            {
                if (Enum.TryParse<ScreenSize>("R" + width + "x" + height, out var size))
                {
                    connection.ScreenSize = size;
                }
                else
                {
                    connection.ScreenSize = ScreenSize.Custom;
                    connection.RDP.CustomWidth = width;
                    connection.RDP.CustomHeight = height;
                }

                found = true;
            }

            return found;
        }

        /// <summary>
        /// Deep copies, through the serializer, so the written or imported entries are not the callers'.
        /// </summary>
        private static Connection[] Copy(Connection[] connections)
        {
            return connections.IsNullOrEmpty()
                ? new Connection[0]
                : SerializationManager.LoadObjectFromString(SerializationManager.SaveObjectToString(connections), typeof(Connection[])) as Connection[] ?? new Connection[0];
        }

        /// <summary>
        /// Puts each of the entry's folders under the group.
        /// </summary>
        private static void PlaceUnder(Connection connection, string currentGroup)
        {
            if (!string.IsNullOrEmpty(currentGroup))
            {
                connection.Group = string.Join(";", GroupConnectionTypeManager.GetMultiGroups(connection.Group)
                    .Select(group => string.IsNullOrEmpty(group) ? currentGroup : currentGroup + "\\" + group));
            }
        }

        /// <summary>
        /// The host without a port; an IPv6 address (several colons) as it is.
        /// </summary>
        private static string HostName(string host)
        {
            var colon = host?.IndexOf(':') ?? -1;
            return colon > 0 && colon == host.LastIndexOf(':') ? host.Substring(0, colon) : host;
        }

        private static bool IsXml(string content) => content?.TrimStart().StartsWith("<", StringComparison.Ordinal) == true;

        private static string Protect(string content, string key)
        {
            return string.IsNullOrEmpty(key) ? content : Managed.EncryptWithPasswordAsBase64String(content, key, KeyIterations, null, CipherTextVersion.Version2);
        }

        private sealed class StoredMembersResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Ignored |= !property.Writable || member.IsDefined(typeof(XmlIgnoreAttribute));
                return property;
            }
        }
    }
}
