/*
 * Converts a YAML connection export, given as a top-level map from entry ID to entry, into
 * application Connection objects. Import checks the file, deserializes it into AsbruImportResult,
 * sets the encryption flag and reads its Connections property. That property builds the list
 * lazily and caches it. It loads each entry through LoadConnection, which loads parents before
 * their children so the child's group path can be built from the parent's full name. Each entry
 * becomes a Connection through an implicit conversion, and AsbruDecryptor then decrypts the stored
 * secrets when the export is encrypted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Utilities.Encoders;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// Static entry point; the only public member is Import, and all parsing, hierarchy and
    /// decryption logic lives in the private nested types.
    /// </summary>
    public static class AsbruImporter
    {
        #region Constants

        /// <summary>
        /// Key of the export's root entry: entries whose parent is this key are top-level. ParentID
        /// maps it to empty and Connections removes the entry itself so it is never imported.
        /// </summary>
        private const string EXPORT_ROOT = "__PAC__EXPORTED__";

        #endregion

        #region Public methods

        /// <summary>
        /// Returns an empty array when the file is missing, after showing an error. The caller
        /// decides through isEncrypted whether password fields are hex ciphertext to be decrypted.
        /// </summary>
        public static Connection[] Import(string fileName, bool isEncrypted = false)
        {
            if (!File.Exists(fileName))
            {
                UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheFileX, fileName), false);
                return new Connection[0];
            }

            // Lower-case naming matches plain keys such as "name" or "ip".
            // IgnoreUnmatchedProperties lets entries carry keys this importer does not model
            // without failing deserialization.
            IDeserializer builder = new DeserializerBuilder()
                                    .WithNamingConvention(LowerCaseNamingConvention.Instance)
                                    .IgnoreUnmatchedProperties()
                                    .Build();

            string content = File.ReadAllText(fileName);

            AsbruImportResult result = builder.Deserialize<AsbruImportResult>(content);
            // Must be set before Connections is read, because the getter decrypts during its first
            // build and then caches the result.
            result.IsEncrypted = isEncrypted;

            return result.Connections;
        }

        #endregion

        #region Nested types

        /// <summary>
        /// The deserialized top-level map itself: key is the entry ID, value the entry. Parent
        /// lookups in LoadConnection index this dictionary by ParentID.
        /// </summary>
        private class AsbruImportResult: Dictionary<string, AsbruConnection>
        {
            /// <summary>
            /// Null until Connections is first read. It then serves both as the cache and as the
            /// working list that LoadConnection checks to skip already-loaded parents.
            /// </summary>
            private List<Connection> importedConnections;

            public Connection[] Connections
            {
                get
                {
                    // Later reads return a new array over the same cached Connection objects.
                    // IsEncrypted changes made after the first read have no effect.
                    if (importedConnections != null)
                    {
                        return importedConnections.ToArray();
                    }
                    
                    importedConnections = new List<Connection>();

                    if (this.ContainsKey(EXPORT_ROOT))
                    {
                        this.Remove(EXPORT_ROOT);
                    }

                    foreach (var asbruConnectionKVP in this)
                    {
                        var asbruConnection = asbruConnectionKVP.Value;
                        // ID is null until LoadConnection assigns it. An entry with a non-null ID
                        // was already loaded as some child's parent, and the Exists check then
                        // skips it to avoid importing it twice.
                        if (asbruConnection.ID == null || 
                            !importedConnections.Exists(c => c.ID.Equals(asbruConnection.ID)))
                        {
                            LoadConnection(asbruConnectionKVP.Key, asbruConnection);
                        }
                    }

                    return importedConnections.ToArray();
                }
            }

            public bool IsEncrypted { get; set; }

            /// <summary>
            /// Loads the parent first, if there is one, so its Connection and full name exist. It
            /// then converts this entry, decrypts its secrets if needed, prefixes the group path
            /// and appends the result to importedConnections.
            /// </summary>
            private void LoadConnection(string id, AsbruConnection asbruConnection)
            {
                var group = string.Empty;
                // Keeps an ID set earlier. Otherwise a dictionary key that parses as a GUID is
                // reused, and any other key gets a fresh GUID. ToConnection copies this ID onto
                // the Connection, which is what the c.ID.Equals(...) matches rely on.
                asbruConnection.ID ??= Guid.TryParse(id, out Guid guid) ? guid : Guid.NewGuid();
                if (!string.IsNullOrEmpty(asbruConnection.ParentID) && ContainsKey(asbruConnection.ParentID))
                {
                    var parent = this[asbruConnection.ParentID];
                    if (parent != null)
                    {
                        // Recursion makes parents load before children regardless of dictionary
                        // order, so a grandparent chain resolves top-down.
                        if (!importedConnections.Exists(c => c.ID.Equals(parent.ID)))
                        {
                            LoadConnection(asbruConnection.ParentID, parent);
                        }

                        // If the parent's conversion returned null, no match is found, group
                        // becomes null and the child keeps its own Group unchanged.
                        group = importedConnections.FirstOrDefault(c => c.ID.Equals(parent.ID))?.GetNameFull();
                    }
                }

                // Uses the implicit operator, so this runs ToConnection; it yields null for an
                // unrecognized Method.
                Connection cnx = asbruConnection;
                if (cnx != null)
                {
                    if (IsEncrypted)
                    {
                        // Decryption happens after conversion and covers the host password, the
                        // key passphrase and the proxy and jump passwords.
                        cnx.HostPassword = AsbruDecryptor.DecryptHex(cnx.HostPassword);
                        cnx.Terminal.PrivateKeyPassPhrase = AsbruDecryptor.DecryptHex(cnx.Terminal.PrivateKeyPassPhrase);
                        // Mirrors ToConnection: SSH shells store the proxy password on Terminal,
                        // and every other type stores it on ProxyTunnel.
                        if (!string.IsNullOrEmpty(asbruConnection.ProxyHost))
                        {
                            if (cnx.ConnectionType == ConnectionType.SSHShell)
                            {
                                cnx.Terminal.ProxyPassword = AsbruDecryptor.DecryptHex(cnx.Terminal.ProxyPassword);
                            }
                            else
                            {
                                cnx.ProxyTunnel.Password = AsbruDecryptor.DecryptHex(cnx.ProxyTunnel.Password);
                            }
                        }

                        // Index 0 is valid because ToConnection sets a single-element gateway
                        // array for exactly these types. Other types get no gateway, so nothing is
                        // decrypted for them.
                        if (!string.IsNullOrEmpty(asbruConnection.JumpHost))
                        {
                            if (cnx.ConnectionType is ConnectionType.SSHShell or ConnectionType.Telnet)
                            {
                                cnx.Terminal.SSHGateways[0].Password = AsbruDecryptor.DecryptHex(cnx.Terminal.SSHGateways[0].Password);
                            }
                            else if (cnx.ConnectionType is ConnectionType.SFTP)
                            {
                                cnx.Ftp.SSHGateways[0].Password = AsbruDecryptor.DecryptHex(cnx.Ftp.SSHGateways[0].Password);
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(group))
                    {
                        // Nests under the parent's full name. For example, parent "Servers\Linux"
                        // with child Group "Web" gives "Servers\Linux\Web"; an empty child Group
                        // gives "Servers\Linux".
                        cnx.Group = string.IsNullOrEmpty(cnx.Group) ? group : group + "\\" + cnx.Group;
                    }

                    importedConnections.Add(cnx);
                }
            }
        }
        
        /// <summary>
        /// One YAML entry. The aliases map the export's space-separated keys onto properties, and
        /// ID is filled in by LoadConnection rather than by YAML.
        /// </summary>
        private class AsbruConnection
        {
            private string name = string.Empty;
            private string parent = string.Empty;
            
            [YamlMemberAttribute(Alias = "auth type")]
            public string AuthType { get; set; }

            [YamlMemberAttribute(Alias = "autoreconnect")]
            public string AutoReconnect { get; set; }
            public string Description { get; set; }
            public List<Dictionary<string, object>> Expect { get; set; }
            public string IP { get; set; }

            /// <summary>
            /// ApplyNamingConventions is off so the leading-underscore key is matched exactly. A
            /// value of 1 turns the entry into a group connection in ToConnection.
            /// </summary>
            [YamlMemberAttribute(Alias = "_is_group", ApplyNamingConventions = false)]
            public uint IsGroup { get; set; }

            [YamlMemberAttribute(Alias = "jump ip")]
            public string JumpHost { get; set; }

            [YamlMemberAttribute(Alias = "jump pass")]
            public string JumpPass { get; set; }

            [YamlMemberAttribute(Alias = "jump port")]
            public string JumpPort { get; set; }

            [YamlMemberAttribute(Alias = "jump user")]
            public string JumpUser { get; set; }

            [YamlMemberAttribute(Alias = "jump key")]
            public string JumpKey { get; set; }
            public string Method { get; set; }

            public string Name
            {
                get => name;
                set
                {
                    // Strips only the first " - copy". For example, "web - copy 2" becomes "web
                    // 2".
                    var index = value.IndexOf(" - copy", StringComparison.InvariantCulture);
                    name = index >= 0 ? value.Remove(index, " - copy".Length) : value;
                }
            }
            public string Options { get; set; }

            [YamlMemberAttribute(Alias = "parent")]
            public string ParentID
            {
                get => parent;
                // Treats the root marker as no parent, so LoadConnection skips the parent lookup
                // for top-level entries.
                set => parent = value == EXPORT_ROOT ? string.Empty : value;
            }
            public string Pass { get; set; }
            public string Passphrase { get; set; }

            [YamlMemberAttribute(Alias = "passphrase user")]
            public string PassphraseUser { get; set; }
            public int Port { get; set; }

            [YamlMemberAttribute(Alias = "proxy ip")]
            public string ProxyHost { get; set; }

            [YamlMemberAttribute(Alias = "proxy pass")]
            public string ProxyPassword { get; set; }

            [YamlMemberAttribute(Alias = "proxy port ")]
            public string ProxyHostPort { get; set; }

            [YamlMemberAttribute(Alias = "proxy user")]
            public string ProxyUsername { get; set; }

            [YamlMemberAttribute(Alias = "public key")]
            public string PrivateKey { get; set; }
            public string User { get; set; }

            [YamlIgnore]
            public Guid? ID { get; set; }

            /// <summary>
            /// Group entries become group connections. Others are built per Method from the
            /// space-split Options tokens, then get name, host, port and credentials. Proxy, jump
            /// host, auto-reconnect, description, macros and ID are then applied to either kind.
            /// </summary>
            private Connection ToConnection()
            {
                Connection result = null;
                if (IsGroup == 1)
                {
                    result = ConnectionManager.CreateGroupConnection(Name);
                }
                else
                {
                    // options.Contains matches whole tokens only, whereas the FirstOrDefault
                    // lookups below match substrings within a token.
                    string[] options = Options.Split(' ');

                    switch (Method)
                    {
                        case "RDP (rdesktop)":
                            result = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
                            result.RDP.Compression = options.Contains("-z");
                            result.RDP.Version = options.Contains("-5") ? RDPVersion.RDP50 : RDPVersion.Default;

                            break;
                        case "RDP (xfreerdp)":
                            result = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
                            // Each security mode stays enabled unless its matching disabling token
                            // is present.
                            result.RDP.NetworkLevelAuthentication = !options.Contains("-sec-nla");
                            result.RDP.TlsSecurity = !options.Contains("-sec-tls");
                            result.RDP.RdpSecurity = !options.Contains("-sec-rdp");
                            result.RDP.ScreenSizingMode = options.Contains("/dynamic-resolution") ? RDPScreenSizingMode.Server : RDPScreenSizingMode.Default;
                            result.Console = options.Contains("/admin");
                            result.FontSmoothing = options.Contains("+fonts");
                            result.RDP.Compression = options.Contains("+compression");
                            result.RDP.Domain = options.FirstOrDefault(option => option.Contains("/d:"))?.Split(':')[1];
                            // For example, "/bpp:24" parses to 24 and gives C24Bits. A missing
                            // token leaves colorDepth at 0, and an unlisted depth keeps the
                            // instance's existing ScreenColor.
                            int.TryParse(options.FirstOrDefault(option => option.Contains("/bpp:"))?.Split(':')[1], out int colorDepth);
                            result.ScreenColor = colorDepth switch
                            {
                                32 => ScreenColor.C32Bits,
                                24 => ScreenColor.C24Bits,
                                16 => ScreenColor.C16Bits,
                                15 => ScreenColor.C15Bits,
                                _  => result.ScreenColor,
                            };
                            break;
                        case "SSH":
                        {
                            result = ConnectionManager.CreateConnectionInstance(ConnectionType.SSHShell);
                            result.Terminal.EnableX11Forwarding = options.Contains("-X") ? DefaultBoolean.True : DefaultBoolean.False;
                            // When both "-6" and "-4" are present, IPv6 wins.
                            result.Terminal.InternetProtocol = options.Contains("-6") ? InternetProtocol.IPv6 : options.Contains("-4") ? InternetProtocol.IPv4 : InternetProtocol.Default;
                            result.Terminal.AllowAgentForwarding = options.Contains("-A");
                            break;
                        }
                        case "VNC":
                        {
                            result = ConnectionManager.CreateConnectionInstance(ConnectionType.VNC);
                            result.VNC.FullScreen = options.Contains("-FullScreen=1");
                            result.VNC.ViewOnly = options.Contains("-ViewOnly=1");

                            // Values above 9 are capped: "-CompressLevel=12" parses to 12 and is
                            // stored as 9. A missing or non-numeric value leaves the setting
                            // untouched.
                            if (int.TryParse(options.FirstOrDefault(option => option.Contains("-CompressLevel="))?.Split('=')[1], out int value))
                            {
                                if (value > 9)
                                {
                                    value = 9;
                                }
                                result.VNC.CustomCompressionLevel = value;
                            }

                            if (int.TryParse(options.FirstOrDefault(option => option.Contains("-QualityLevel="))?.Split('=')[1], out value))
                            {
                                if (value > 9)
                                {
                                    value = 9;
                                }
                                result.VNC.JPEGCompressionLevel = value;
                            }

                            // C256 is the fallback when neither the auto-select flag nor a usable
                            // low-colour level is present.
                            var vncColorDepth = VNCColorDepth.C256;
                            if (options.Contains("-AutoSelect=1"))
                            {
                                vncColorDepth = VNCColorDepth.CFull;
                            }
                            else
                            {
                                var colorLookup = "-LowColourLevel ";
                                // This reads the single character after "-LowColourLevel " in the
                                // raw Options string. The level is a separate token, so the split
                                // array cannot be used. E.g. "-LowColourLevel 1" gives 64 colours.
                                var colorIndex = Options.IndexOf(colorLookup);
                                // The length check guarantees one character exists after the
                                // marker before slicing. Levels other than 0 and 1 fall back to
                                // C256.
                                if (colorIndex >= 0 && colorIndex + colorLookup.Length < Options.Length &&
                                    int.TryParse(Options.AsSpan(colorIndex + colorLookup.Length, 1), out value))
                                {
                                    vncColorDepth = value switch
                                    {
                                        0 => VNCColorDepth.C8,
                                        1 => VNCColorDepth.C64,
                                        _ => VNCColorDepth.C256,
                                    };
                                }
                            }
                            result.VNC.ScreenColorDepth = vncColorDepth;

                            break;
                        }
                        case "Telnet":
                            result = ConnectionManager.CreateConnectionInstance(ConnectionType.Telnet);
                            result.Terminal.InternetProtocol = options.Contains("-6") ? InternetProtocol.IPv6 : options.Contains("-4") ? InternetProtocol.IPv4 : InternetProtocol.Default;
                            break;
                        case "FTP":
                            result = ConnectionManager.CreateConnectionInstance(ConnectionType.Ftp);
                            result.Ftp.PassiveMode = options.Contains("-p");
                            break;
                        case "SFTP":
                            result = ConnectionManager.CreateConnectionInstance(ConnectionType.SFTP);
                            break;
                        case "Generic Command":
                        {
                            // For this method the IP field holds a whole command line. The first
                            // part becomes CommandLine and the rest is rejoined with spaces as
                            // arguments.
                            var allArguments = FileUtils.SplitExecutableAndParams(IP);
                            result = ConnectionManager.CreateConnectionInstance(ConnectionType.External);
                            result.DisplayMode = ConnectionDisplayMode.InternalMono;
                            result.CommandLine = allArguments[0];
                            if (allArguments.Length > 1)
                            {
                                result.Cmd.Arguments = string.Join(" ", allArguments[1..]);
                            }
                            break;
                        }
                    }

                    // An unrecognized Method ends conversion here, and LoadConnection then skips
                    // the entry.
                    if (result == null)
                    {
                        return null;
                    }

                    result.Name = Name.Trim();
                    result.Host = IP.Trim();
                    result.HostPort = Port;
                    // Other auth types, and "publickey" or "manual" on non-SSH types, leave
                    // credentials unset. For key auth the login name comes from PassphraseUser,
                    // not User.
                    switch (AuthType)
                    {
                        case "userpass":
                            result.HostUserName = User.Trim();
                            result.HostPassword = Pass;
                            break;
                        case "publickey" when result.ConnectionType == ConnectionType.SSHShell:
                            result.Terminal.PrivateKeyFileName = PrivateKey.Trim();
                            result.Terminal.PrivateKeyPassPhrase = Passphrase;
                            result.Terminal.PrivateKeyType = PrivateKeyType.File;
                            result.HostUserName = PassphraseUser.Trim();
                            break;
                        case "manual" when result.ConnectionType == ConnectionType.SSHShell:
                            result.Terminal.InteractiveAuthOnTerminal = DefaultBoolean.True;
                            break;
                    }
                }
                
                // Port text that fails to parse becomes 0. LoadConnection's decryption follows the
                // same SSH-shell versus other split.
                if(!string.IsNullOrEmpty(ProxyHost))
                {
                    if (result.ConnectionType == ConnectionType.SSHShell)
                    {
                        result.Terminal.ProxyPassword = ProxyPassword;
                        result.Terminal.ProxyUsername = ProxyUsername.Trim();
                        result.Terminal.ProxyHost = ProxyHost.Trim();
                        result.Terminal.ProxyHostPort = int.TryParse(ProxyHostPort, out int port) ? port : 0;
                        result.Terminal.ProxyMode = ProxyMode.Custom;
                        result.Terminal.ProxyType = TelnetTerminalProxyType.HTTPS;
                    }
                    else
                    {
                        result.ProxyTunnel.ProxyType = ProxyTunnelType.HttpConnection;
                        result.ProxyTunnel.Password = ProxyPassword;
                        result.ProxyTunnel.Username = ProxyUsername.Trim();
                        result.ProxyTunnel.ProxyHost = ProxyHost.Trim();
                        result.ProxyTunnel.ProxyPort = int.TryParse(ProxyHostPort, out int port) ? port : 0;
                    }                  
                }  
                
                // The gateway is built for any type with a jump host but attached only to SSH
                // shell, Telnet or SFTP connections; other types drop it.
                if(!string.IsNullOrEmpty(JumpHost))
                {
                    var sshGateway = new SSHGateway
                    {
                        Host = JumpHost.Trim(), 
                        Port = int.TryParse(JumpPort, out int port) ? port : 0,
                        Password = JumpPass, 
                        Username = JumpUser.Trim(),
                    };

                    // A jump key switches the gateway to file-based key authentication, using the
                    // path as given.
                    if(!string.IsNullOrEmpty(JumpKey))
                    {
                        sshGateway.PrivateKeyType = PrivateKeyType.File;
                        sshGateway.PrivateKeyFileName = JumpKey;
                    }

                    if (result.ConnectionType is ConnectionType.SSHShell or ConnectionType.Telnet)
                    {
                        result.Terminal.SSHGateways = new[] { sshGateway };
                        result.Terminal.UseSSHGateway = true;
                    }
                    else if (result.ConnectionType is ConnectionType.SFTP)
                    {
                        result.Ftp.SSHGateways = new[] { sshGateway };
                        result.Ftp.UseSSHGateway = true;
                    }
                }      

                // Only the exact string "1" enables auto-reconnection.
                result.AutoReconnection = AutoReconnect == "1";
                result.Description = Description;
                if (!Expect.IsNullOrEmpty())
                {
                    // Keeps entries whose "active" value is "1", in their original order, and uses
                    // each one's "send" text as an after-connect macro.
                    result.Terminal.AfterConnectMacros = Expect.Where(command => ((string)command["active"]).Equals("1")).Select(command => command["send"] as string).ToArray();
                }

                // Copies the ID assigned in LoadConnection so imported Connections can be matched
                // back to their entries.
                if (ID != null)
                {
                    result.ID = ID.Value;
                }

                return result;
            }

            /// <summary>
            /// Lets LoadConnection convert with a plain assignment; the result is null when
            /// ToConnection returns null.
            /// </summary>
            public static implicit operator Connection(AsbruConnection asbruConnection)
            {
                return asbruConnection.ToConnection();
            }
        }
        
        /// <summary>
        /// Holds one shared Blowfish-CBC cipher with PKCS7 padding and a fixed key and IV, set up
        /// once in the static constructor for decryption only.
        /// </summary>
        private static class AsbruDecryptor
        {
            private static readonly byte[] key;
            private static readonly byte[] iv;
            private static readonly PaddedBufferedBlockCipher cipher;

            static AsbruDecryptor()
            {
                key = new byte[56];
                iv = new byte[] { 225, 225, 157, 22, 10, 193, 151, 98 };
                var ivAndKey = new ParametersWithIV(new KeyParameter(key), iv);
                cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new BlowfishEngine()), new Pkcs7Padding());
                // false selects decryption mode, and the cipher object is reused by every
                // DecryptHex call.
                cipher.Init(false, ivAndKey);
            }

            /// <summary>
            /// Null or empty input returns an empty string, so absent secrets stay empty rather
            /// than failing.
            /// </summary>
            public static string DecryptHex(string hex)
            {
                if (String.IsNullOrEmpty(hex))
                {
                    return String.Empty;
                }

                // The first 16 decoded bytes are discarded, and only the bytes after them are
                // treated as ciphertext.
                var input = Hex.Decode(hex)[16..];
                // GetOutputSize gives an upper bound. DoFinal returns the real length after
                // padding is removed, and only that many bytes are decoded as ASCII.
                var buffer = new byte[cipher.GetOutputSize(input.Length)];
                int length = cipher.DoFinal(input, buffer, 0);

                return System.Text.Encoding.ASCII.GetString(buffer[..length]);
            }
        }
        #endregion
    }
}
