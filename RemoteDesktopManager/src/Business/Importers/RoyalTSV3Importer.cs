/*
 * Reads a saved connection list in the RoyalTSV3 XML format from a file or a string and turns each
 * supported item into a Connection for this application. Both entry points loop over
 * RoyalTSToConnection. That method deserializes the RTSZDocument and asks for the file password
 * when the document carries a password hash. It then dispatches every item to a ConvertTo* method
 * by its RoyalTSV3 type. Those methods share the deserialized document to resolve credentials,
 * secure gateways and parent folders by ID or name. After all items are converted, a second pass
 * rewrites gateway and credential references so they point at the IDs of the newly created
 * connections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Daldevel.Protocols;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public static class RoyalTSV3Importer
    {
        #region Private Fields

        /// <summary>
        /// Prepended to the user's file password before key derivation in DecryptPassword, so the
        /// derived AES key depends on both values.
        /// </summary>
        private const string PASSWORD_SALT = @"jtWcgJq<MKE]@M#uH3yKZi]CznpP}?}VKr3r]h{<wkp%+FMwUz";

        private const string ZIP_SALT = @"F]tWV{Jne?nM4aYJZsKv7De}>J2EYRP3pPvm#sJ}7[]%+d[rRv";

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Returns the first item whose ID equals the given text by ordinal string equality, or
        /// null when none matches or when document is null; GetGroup, GetPassword and GetUserName
        /// rely on that null to stop a lookup.
        /// </summary>
        public static RoyalTSV3.RoyalBase GetItemByID(string id, RoyalTSV3.RTSZDocument document)
        {
            if (document == null)
            {
                return null;
            }

            return document.Items.FirstOrDefault(x => { return x.ID == id; });
        }

        /// <summary>
        /// A missing file shows an error and yields an empty array; an extension outside the three
        /// listed ones yields an empty array without any message.
        /// </summary>
        public static Connection[] Import(string fileName)
        {
            if (!File.Exists(fileName))
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToFindTheRoyalTSSessionList);
                return Array.Empty<Connection>();
            }

            // The comparison is case-sensitive, so for example ".RTS" does not match and the file
            // is ignored.
            if (new string[] { ".rts", ".rtsx", ".rtsz" }.Contains(Path.GetExtension(fileName)))
            {
                // FileShare.None makes other attempts to open the file fail while it is being
                // read; the whole file is read into one string before any parsing starts.
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                using (var reader = new StreamReader(stream))
                {
                    var xmlData = reader.ReadToEnd();

                    Connection[] connections = null;

                    // A wrong file password only surfaces as an exception whose message is
                    // InvalidPasswordEntered; that case shows the error and retries, and the retry
                    // prompts for the password again inside RoyalTSToConnection. Any other
                    // exception, including UserCancelConnectionException from an empty password,
                    // leaves this loop and the method.
                    while (connections is null)
                    {
                        try
                        {
                            connections = RoyalTSToConnection(xmlData);
                        }
                        catch (Exception ex) when (ex.Message == MsgResources.InvalidPasswordEntered)
                        {
                            UIManager.ShowErrorMessage(MsgResources.InvalidPasswordEntered);
                        }
                    }

                    return connections;
                }
            }

            return Array.Empty<Connection>();
        }

        /// <summary>
        /// Same conversion as Import but from text already in memory; null or empty text reports
        /// the error through UIService and returns an empty array.
        /// </summary>
        public static Connection[] ImportFromFileContent(string fileContent)
        {
            if (string.IsNullOrEmpty(fileContent))
            {
                UIService.ShowErrorMessage(MsgResources.UnableToFindTheRoyalTSSessionList, false);
                return Array.Empty<Connection>();
            }

            string xmlData;

            // Round-tripping through UTF-8 bytes and a StreamReader keeps the text unchanged,
            // except that a leading U+FEFF character becomes a UTF-8 byte-order mark, which the
            // reader detects and drops.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(fileContent)))
            using (var reader = new StreamReader(stream))
            {
                xmlData = reader.ReadToEnd();
            }

            Connection[] connections = null;

            while (connections is null)
            {
                try
                {
                    connections = RoyalTSToConnection(xmlData);
                }
                catch (Exception ex) when (ex.Message == MsgResources.InvalidPasswordEntered)
                {
                    UIManager.ShowErrorMessage(MsgResources.InvalidPasswordEntered);
                }
            }

            return connections;
        }

        /// <summary>
        /// Lenient parse used for the document's string-typed flags: bool.Parse accepts "True" or
        /// "false" in any case, while null, empty, "1" or any other text gives false instead of
        /// throwing.
        /// </summary>
        public static bool ToBool(this string text)
        {
            try
            {
                return bool.Parse(text);
            }
            catch (Exception)
            {
                // ignored
            }

            return false;
        }

        /// <summary>
        /// Lenient parse for numeric fields: null, empty, non-numeric or out-of-range text gives 0.
        /// Callers treat 0 as a meaningful value, for example full screen or the first audio mode.
        /// </summary>
        public static int ToInt(this string text)
        {
            try
            {
                return int.Parse(text);
            }
            catch (Exception)
            {
                // ignored
            }

            return 0;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Sets either a link to a credential entry or inline user name and password on the
        /// connection, depending on the item's mode. The credential and parent checks are exact
        /// text comparisons, so a lowercase "true" is not treated as inheriting from the parent.
        /// </summary>
        private static void AffectCredentialToConnection(Connection connection, RoyalTSV3.RoyalBase royalBase, RoyalTSV3.RTSZDocument document)
        {
            // Credential from parent
            if (royalBase.CredentialFromParent == "True")
            {
                // A fixed GUID string is stored as the credential link when the credential comes
                // from the parent.
                connection.CredentialConnectionID = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
            }
            // Inherit from ID
            else if (royalBase.CredentialMode == "3")
            {
                // Mode "3" links only when a RoyalCredential with exactly that ID exists.
                // Otherwise CredentialConnectionID keeps whatever value the new instance had. The
                // stored ID is the document's ID and is rewritten at the end of
                // RoyalTSToConnection.
                foreach (var item in document.Items)
                {
                    if ((royalBase.CredentialId == item.ID) && item is RoyalTSV3.RoyalCredential)
                    {
                        connection.CredentialConnectionID = item.ID;
                        break;
                    }
                }
            }
            // Inherit Name
            else if (royalBase.CredentialMode == "4")
            {
                // Mode "4" matches by credential name; when several credentials share the name,
                // the first one in document order wins.
                foreach (var item in document.Items)
                {
                    if ((royalBase.CredentialName == item.Name) && item is RoyalTSV3.RoyalCredential)
                    {
                        connection.CredentialConnectionID = item.ID;
                        break;
                    }
                }
            }
            else
            {
                // Any other mode copies values inline. CredentialPassword has already been passed
                // through DecryptPassword in RoyalTSToConnection, so GetPassword returns the
                // decrypted inline password when one is set.
                connection.HostUserName = GetUserName(royalBase, document);
                connection.HostPassword = GetPassword(royalBase, document);
            }
        }

        /// <summary>
        /// Builds a Credential-type connection. It keeps the document's ID when that ID parses as a
        /// GUID, so RoyalTSToConnection can later match links made from it before assigning a fresh
        /// ID.
        /// </summary>
        private static Connection ConvertToCredentialConnection(RoyalTSV3.RoyalCredential credentialConnection, string filePassword)
        {
            Connection connection = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential, false, true);
            if (Guid.TryParse(credentialConnection.ID, out var guid))
            {
                connection.ID = guid;
            }

            connection.Name = credentialConnection.Name;

            connection.Credentials.UserName = credentialConnection.UserName;
            // Decryption can throw the invalid-password exception, which aborts the whole
            // conversion and lets the caller prompt again.
            connection.Credentials.Password = DecryptPassword(filePassword, credentialConnection.Password);

            connection.CreationDateTime = GetDate(credentialConnection.Created);
            connection.CreatedBy = credentialConnection.CreatedBy;
            return connection;
        }

        /// <summary>
        /// Folders become Group connections and keep their own credential and gateway settings. The
        /// folder path is filled in afterwards by GetGroup.
        /// </summary>
        private static Connection ConvertToGroupConnection(RoyalTSV3.RoyalFolder groupConnection, RoyalTSV3.RTSZDocument document)
        {
            Connection connection = ConnectionManager.CreateConnectionInstance(ConnectionType.Group, false, true);
            connection.Name = groupConnection.Name;

            AffectCredentialToConnection(connection, groupConnection, document);

            connection.Description = groupConnection.Description;
            connection.CreationDateTime = GetDate(groupConnection.Created);
            connection.CreatedBy = groupConnection.CreatedBy;

            SetGateway(groupConnection, document, connection);

            return connection;
        }

        /// <summary>
        /// Maps RDS connection settings onto an RDP connection. Every numeric or flag text goes
        /// through ToInt or ToBool, so unreadable values fall back to 0 or false.
        /// </summary>
        private static Connection ConvertToRDPConnection(RoyalTSV3.RoyalRDSConnection rdsConnection, RoyalTSV3.RTSZDocument document)
        {
            Connection connection = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, false, true);
            connection.Name = rdsConnection.Name;
            connection.Url = rdsConnection.URI;

            // Any port text other than empty or exactly "3389" is appended to the URL as ":port".
            if (!string.IsNullOrEmpty(rdsConnection.RDPPort) && rdsConnection.RDPPort != "3389")
            {
                // For example, URI "srv01" with RDPPort "3390" gives Url "srv01:3390"; the port
                // text is appended without being parsed.
                connection.Url += ":" + rdsConnection.RDPPort;
            }

            connection.MetaInformation.MAC = rdsConnection.PhysicalAddress;

            connection.Description = rdsConnection.Description;

            AffectCredentialToConnection(connection, rdsConnection, document);

            connection.RDP.Domain = string.Empty;

            connection.CreationDateTime = GetDate(rdsConnection.Created);
            connection.CreatedBy = rdsConnection.CreatedBy;
            connection.ScreenColor = ToScreenColor(rdsConnection.ColorDepth);

            // A width of 0, or text that does not parse, means full screen with SmartReconnect
            // sizing. Any other width copies both width and height, and a height that does not
            // parse becomes 0.
            if (rdsConnection.DesktopWidth.ToInt() == 0)
            {
                connection.ScreenSize = ScreenSize.FullScreen;
                connection.RDP.ScreenSizingMode = RDPScreenSizingMode.SmartReconnect;
            }
            else
            {
                connection.ScreenSize = ScreenSize.Custom;
                connection.RDP.CustomWidth = rdsConnection.DesktopWidth.ToInt();
                connection.RDP.CustomHeight = rdsConnection.DesktopHeight.ToInt();
            }

            // SmartSizing, when true, overrides the sizing mode chosen just above; otherwise the
            // earlier mode is kept.
            connection.RDP.ScreenSizingMode = rdsConnection.SmartSizing.ToBool() ? RDPScreenSizingMode.SmartSizing : connection.RDP.ScreenSizingMode;

            // Only DisplayMode 0, which includes unreadable text, opens the session embedded.
            connection.OpenEmbedded = rdsConnection.DisplayMode.ToInt() == 0;
            connection.DisableBitmapCache = !rdsConnection.BitmapPersistence.ToBool();
            connection.UsesHardDrives = rdsConnection.RedirectDrives.ToBool();

            var drives = rdsConnection.Drives;

            if (!string.IsNullOrEmpty(drives))
            {
                var listDrives = new List<string>();

                // Each character of the drives text becomes one entry; for example "CD" gives {
                // "C", "D" }, and any separators in the text would become entries too.
                foreach (var driveLetter in drives)
                {
                    listDrives.Add(driveLetter + string.Empty);
                }

                connection.RDP.RedirectedDrives = listDrives.ToArray();
            }

            connection.MetaInformation.MAC = rdsConnection.PhysicalAddress;
            connection.UsesSerialPorts = rdsConnection.RedirectPorts.ToBool();
            connection.UsesPrinters = rdsConnection.RedirectPrinters.ToBool();
            connection.UsesDevices = rdsConnection.RedirectDevices.ToBool();
            connection.UsesSmartDevices = rdsConnection.RedirectSmartCards.ToBool();
            connection.UsesClipboard = rdsConnection.RedirectClipboard.ToBool();
            connection.Console = rdsConnection.ConnectToAdministerOrConsole.ToBool();

            // A true EnableWindowsKey sends key combinations only in full screen. False or
            // unreadable text keeps them on the local computer.
            if (rdsConnection.EnableWindowsKey.ToBool())
            {
                connection.KeyboardHook = KeyboardHook.InFullScreenMode;
            }
            else
            {
                connection.KeyboardHook = KeyboardHook.OnTheLocalComputer;
            }

            connection.DisableWallpaper = !rdsConnection.AllowWallpaper.ToBool();
            connection.DisableThemes = !rdsConnection.AllowThemes.ToBool();
            connection.DesktopComposition = rdsConnection.AllowDesktopComposition.ToBool();
            connection.FontSmoothing = rdsConnection.AllowFontSmoothing.ToBool();

            // The audio mode goes through ToInt, so unreadable text becomes 0 and maps to
            // BringToThisComputer.
            connection.SoundHook = ToSoundHook(rdsConnection.AudioRedirectionMode.ToInt());

            connection.AlternateShell = rdsConnection.StartProgram;
            connection.ShellWorkingDirectory = rdsConnection.WorkDir;

            SetGateway(rdsConnection, document, connection);

            return connection;
        }

        private static Connection ConvertToSecureGatewayConnection(RoyalTSV3.RoyalSecureGateway gatewayConnection, RoyalTSV3.RTSZDocument document)
        {
            Connection connection = ConnectionManager.CreateConnectionInstance(ConnectionType.Tunnel, false, true);
            connection.Name = gatewayConnection.Name;
            connection.HostUserName = gatewayConnection.SecureGatewayUsername;
            connection.HostPassword = gatewayConnection.SecureGatewayPassword;
            connection.Description = gatewayConnection.Description;
            connection.Terminal.Host = gatewayConnection.SecureGatewayHost;
            // An unreadable port becomes 0.
            connection.Terminal.HostPort = gatewayConnection.SecureGatewayPort.ToInt();
            connection.Terminal.PortForwards = new PortForward[] { new PortForward(@"127.0.0.1", 3390, string.Empty, 0, PortForwardMode.Local, string.Empty) };
            connection.CreationDateTime = GetDate(gatewayConnection.Created);
            connection.CreatedBy = gatewayConnection.CreatedBy;

            // Copies the gateway's own ID into SecureGatewayID. RoyalTSToConnection reads that
            // field right after this call as the dictionary key, so removing this line would break
            // the gateway ID mapping.
            gatewayConnection.SecureGatewayID = gatewayConnection.ID;

            return connection;
        }

        /// <summary>
        /// SSH items become either Telnet or SSHShell, depending on the IsTelnetConnection flag;
        /// the RDPConfigured type used at creation is always replaced.
        /// </summary>
        private static Connection ConvertToTerminalConnection(RoyalTSV3.RoyalSSHConnection sshConnection, RoyalTSV3.RTSZDocument document)
        {
            Connection connection = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, false, true);
            if (sshConnection.IsTelnetConnection.ToBool())
            {
                connection.ConnectionType = ConnectionType.Telnet;
            }
            else
            {
                connection.ConnectionType = ConnectionType.SSHShell;
            }

            connection.Name = sshConnection.Name;
            connection.Terminal.Host = sshConnection.URI;
            connection.Terminal.HostPort = sshConnection.Port.ToInt();
            connection.Description = sshConnection.Description;

            AffectCredentialToConnection(connection, sshConnection, document);

            connection.CreationDateTime = GetDate(sshConnection.Created);
            connection.CreatedBy = sshConnection.CreatedBy;

            SetGateway(sshConnection, document, connection);

            return connection;
        }

        /// <summary>
        /// Only host, port, the two input flags, credentials and gateway are copied for VNC items.
        /// </summary>
        private static Connection ConvertToVNCConnection(RoyalTSV3.RoyalVNCConnection vncConnection, RoyalTSV3.RTSZDocument document)
        {
            Connection connection = ConnectionManager.CreateConnectionInstance(ConnectionType.PVNC, false, true);
            connection.Name = vncConnection.Name;
            connection.VNC.Host = vncConnection.URI;
            connection.VNC.Port = vncConnection.Port.ToInt();
            connection.VNC.SwapMouseButtons = vncConnection.SwapMouseButtons.ToBool();
            connection.VNC.ViewOnly = vncConnection.ViewOnly.ToBool();

            AffectCredentialToConnection(connection, vncConnection, document);

            SetGateway(vncConnection, document, connection);
            return connection;
        }

        /// <summary>
        /// Web items open embedded. Auto-fill is switched on whenever AutoFillMapping has any text,
        /// but the mapping's content is not read; fixed "[UserName]" and "[Password]" control IDs
        /// are used instead.
        /// </summary>
        private static Connection ConvertToWebConnection(RoyalTSV3.RoyalWebConnection webConnection, RoyalTSV3.RTSZDocument document)
        {
            Connection connection = ConnectionManager.CreateConnectionInstance(ConnectionType.InternetExplorer, false, true);
            connection.OpenEmbedded = true;
            connection.Name = webConnection.Name;
            connection.WebBrowserUrl = webConnection.URI;
            connection.Description = webConnection.Description;
            connection.Web.AutoFillLogin = false;

            if (!string.IsNullOrEmpty(webConnection.AutoFillMapping))
            {
                connection.Web.AutoFillLogin = true;
                connection.Web.UserNameControlId = "[UserName]";
                connection.Web.PasswordControlId = "[Password]";
            }

            AffectCredentialToConnection(connection, webConnection, document);

            connection.CreationDateTime = GetDate(webConnection.Created);
            connection.CreatedBy = webConnection.CreatedBy;

            SetGateway(webConnection, document, connection);

            return connection;
        }

        /// <summary>
        /// Decodes a Base64 password blob. Bytes 0–39 are the key-derivation salt, bytes 48–63 are
        /// a header block, and bytes from 64 onward are the encrypted password. Empty input, or a
        /// blob under 40 bytes, gives an empty string. A header that does not start with the
        /// expected four bytes throws the InvalidPasswordEntered exception, which the import loops
        /// use to ask for the password again.
        /// </summary>
        private static string DecryptPassword(string filePassword, string encryptedPassword)
        {
            if (string.IsNullOrWhiteSpace(encryptedPassword))
            {
                return string.Empty;
            }

            try
            {
                var data = Convert.FromBase64String(encryptedPassword);

                if (data.Length < 40)
                {
                    return string.Empty;
                }

                var salt = new byte[40];
                Array.Copy(data, 0, salt, 0, 40);

                // PBKDF2 with SHA-1 and 1000 iterations over the salt prefix plus the file
                // password. The first 32 bytes become the AES-256 key for both decryptions below.
                Rfc2898DeriveBytes pwkeygen = new Rfc2898DeriveBytes(PASSWORD_SALT + filePassword, salt, 1000, HashAlgorithmName.SHA1);

                var encrypted = new byte[16];
                Array.Copy(data, 48, encrypted, 0, 16);

                var key = pwkeygen.GetBytes(32);

                // The header block's IV has its first 8 bytes set to 255 and the last 8 left at
                // zero.
                byte[] initVectorBytes = new byte[16];

                for (int i = 0; i < 8; i++)
                {
                    initVectorBytes[i] = 255;
                }

                var test = Cipher.Decrypt(encrypted, Cipher.Type.Aes256, key, initVectorBytes);

                if ((test[0] != 88) || (test[1] != 84) || (test[2] != 83) || (test[3] != 49))
                {
                    throw new Exception(MsgResources.InvalidPasswordEntered);
                }

                // Bytes 4–11 of the decrypted header hold the plain-text length as a little-endian
                // Int64. They are reversed on big-endian machines so BitConverter reads the same
                // value.
                var decryptPasswordLengthBytes = new byte[8];
                Array.Copy(test, 4, decryptPasswordLengthBytes, 0, 8);

                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(decryptPasswordLengthBytes);
                }

                var decryptPasswordLength = BitConverter.ToInt64(decryptPasswordLengthBytes, 0);

                var realData = new byte[data.Length - 64];
                Array.Copy(data, 64, realData, 0, data.Length - 64);

                // The payload uses the same key with an all-zero IV. Only the first
                // decryptPasswordLength bytes are kept, which drops any trailing bytes of the last
                // block before UTF-8 decoding.
                var result = Cipher.Decrypt(realData, Cipher.Type.Aes256, key, new byte[16]);

                var decryptedBytes = new byte[decryptPasswordLength];
                Array.Copy(result, 0L, decryptedBytes, 0L, decryptPasswordLength);
                return Encoding.UTF8.GetString(decryptedBytes);
            }
            catch (Exception ex)
            {
                // Every other failure is logged silently. All exceptions are rethrown, so even a
                // Base64 format error stops the import.
                if (ex.Message != MsgResources.InvalidPasswordEntered)
                {
                    LogManager.LogSilentError(ex, true);
                }

                throw ex;
            }
        }

        /// <summary>
        /// Parses with the current culture's rules. Null or unparsable text gives null instead of a
        /// default date.
        /// </summary>
        private static DateTime? GetDate(string dateStr)
        {
            if (DateTime.TryParse(dateStr, out var dt))
            {
                return dt;
            }

            return null;
        }

        /// <summary>
        /// Builds a backslash-separated folder path by walking ParentID links up to an item with no
        /// parent, or to an ID that is not in the document. Each ancestor's name is prepended as
        /// the walk goes up.
        /// </summary>
        private static string GetGroup(RoyalTSV3.RoyalBase royalBase, RoyalTSV3.RTSZDocument document, bool isGroupConnection)
        {
            string group = string.Empty;

            if ((royalBase == null) || (document == null))
            {
                return group;
            }

            var parent = royalBase.ParentID;

            while (!string.IsNullOrEmpty(parent))
            {
                RoyalTSV3.RoyalBase item = GetItemByID(parent, document);

                if (item == null)
                {
                    parent = null;
                    continue;
                }

                var childName = item.Name;

                // Example: with a parent named "Servers" whose parent is "Prod", the first step
                // sets group to "Servers" and the second gives "Prod\Servers".
                if (!string.IsNullOrEmpty(childName) && !string.IsNullOrEmpty(group))
                {
                    group = childName + "\\" + group;
                }
                else
                {
                    group = childName;
                }

                parent = item.ParentID;
            }

            // Group connections append their own name, for example "Prod\Servers\Web". A top-level
            // folder gets "\Web", because group is still empty at that point.
            if (isGroupConnection)
            {
                group += "\\" + royalBase.Name;
            }

            return group;
        }

        /// <summary>
        /// Resolves a password in order. An inline CredentialPassword is used first. Otherwise the
        /// item's CredentialId is used, or, when that is empty, the ID of the first RoyalCredential
        /// whose name equals CredentialName. Any miss along the way returns an empty string rather
        /// than null.
        /// </summary>
        private static string GetPassword(RoyalTSV3.ICredential credential, RoyalTSV3.RTSZDocument document)
        {
            var password = credential.CredentialPassword;
            if (!string.IsNullOrEmpty(password))
            {
                return password;
            }

            var credentialId = credential.CredentialId;

            if (string.IsNullOrEmpty(credentialId))
            {
                var creName = credential.CredentialName;

                if (string.IsNullOrEmpty(creName))
                {
                    return string.Empty;
                }

                foreach (var item in document.Items)
                {
                    if ((creName == item.Name) && item is RoyalTSV3.RoyalCredential)
                    {
                        credentialId = item.ID;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(credentialId))
            {
                return string.Empty;
            }

            var creds = GetItemByID(credentialId, document);

            if (creds == null)
            {
                return string.Empty;
            }

            // An ID that points at an item other than a RoyalCredential leaves password empty, so
            // the method returns an empty string.
            if (creds is RoyalTSV3.RoyalCredential royalCred)
            {
                password = royalCred.Password;
            }

            if (!string.IsNullOrEmpty(password))
            {
                return password;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same resolution order as GetPassword, but it reads CredentialUsername inline and the
        /// credential item's UserName.
        /// </summary>
        private static string GetUserName(RoyalTSV3.ICredential credential, RoyalTSV3.RTSZDocument document)
        {
            var userName = credential.CredentialUsername;

            if (!string.IsNullOrEmpty(userName))
            {
                return userName;
            }

            var credentialId = credential.CredentialId;

            if (string.IsNullOrEmpty(credentialId))
            {
                var creName = credential.CredentialName;

                if (string.IsNullOrEmpty(creName))
                {
                    return string.Empty;
                }

                foreach (var item in document.Items)
                {
                    if ((creName == item.Name) && item is RoyalTSV3.RoyalCredential)
                    {
                        credentialId = item.ID;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(credentialId))
            {
                return string.Empty;
            }

            var creds = GetItemByID(credentialId, document);

            if (creds == null)
            {
                return string.Empty;
            }

            if (creds is RoyalTSV3.RoyalCredential royalCred)
            {
                userName = royalCred.UserName;
            }

            if (!string.IsNullOrEmpty(userName))
            {
                return userName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts the whole document in three passes. The first pass converts each item and
        /// records gateway IDs. The second points gateway references at the new tunnel connections.
        /// The third gives credentials new GUIDs and updates the links to them. The later passes
        /// run after every item is converted, so the order of items in the document does not matter
        /// for these links.
        /// </summary>
        private static Connection[] RoyalTSToConnection(string xmlData)
        {
            var serializer = new XmlSerializer(typeof(RoyalTSV3.RTSZDocument));

            // ID Of RSGateway to new Guid of tunnel connections
            Dictionary<string, string> gatewayIDMapping = new Dictionary<string, string>();

            using (var readerString = new StringReader(xmlData))
            {
                var rtsDocument = (RoyalTSV3.RTSZDocument)serializer.Deserialize(readerString);

                var filePassword = string.Empty;

                // A password is requested only when some RoyalDocument item has a PasswordHash.
                // Otherwise an empty file password is used for every decryption below.
                if (rtsDocument.Items.Any(x => { return (x is RoyalTSV3.RoyalDocument de) && !string.IsNullOrEmpty(de.PasswordHash); }))
                {
                    filePassword = UIService.ShowRoyalTSPasswordDialog();

                    if (string.IsNullOrEmpty(filePassword))
                    {
                        // An empty or cancelled password dialog throws
                        // UserCancelConnectionException. The import loops do not catch it, so the
                        // whole import stops.
                        throw new UserCancelConnectionException();
                    }
                }

                var result = new List<Connection>();

                foreach (var royalBase in rtsDocument.Items)
                {
                    Connection newConnection = null;
                    var isGroupConnection = false;

                    if (royalBase != null)
                    {
                        // Inline credential passwords are decrypted in place before conversion, so
                        // AffectCredentialToConnection and GetPassword copy plain text. An empty
                        // value stays empty without touching the cipher.
                        royalBase.CredentialPassword = DecryptPassword(filePassword, royalBase.CredentialPassword);
                    }

                    // The type tests run in this fixed order. Items that match none of them, such
                    // as the RoyalDocument itself, produce no connection and are skipped.
                    if (royalBase is RoyalTSV3.RoyalRDSConnection rdsConnection)
                    {
                        newConnection = ConvertToRDPConnection(rdsConnection, rtsDocument);
                    }
                    else
                    {
                        if (royalBase is RoyalTSV3.RoyalVNCConnection vncConnection)
                        {
                            newConnection = ConvertToVNCConnection(vncConnection, rtsDocument);
                        }
                        else
                        {
                            if (royalBase is RoyalTSV3.RoyalSSHConnection sshConnection)
                            {
                                newConnection = ConvertToTerminalConnection(sshConnection, rtsDocument);
                            }
                            else if (royalBase is RoyalTSV3.RoyalSecureGateway gateway)
                            {
                                gateway.SecureGatewayPassword = DecryptPassword(filePassword, gateway.SecureGatewayPassword);
                                newConnection = ConvertToSecureGatewayConnection(gateway, rtsDocument);
                                // The key is the gateway's document ID, copied into
                                // SecureGatewayID by ConvertToSecureGatewayConnection. Two
                                // gateways with the same ID would make Dictionary.Add throw.
                                gatewayIDMapping.Add(gateway.SecureGatewayID, newConnection.IDString);
                            }
                            else if (royalBase is RoyalTSV3.RoyalWebConnection webConnection)
                            {
                                newConnection = ConvertToWebConnection(webConnection, rtsDocument);
                            }
                            else if (royalBase is RoyalTSV3.RoyalFolder groupConnection)
                            {
                                newConnection = ConvertToGroupConnection(groupConnection, rtsDocument);
                                isGroupConnection = true;
                            }
                            else if (royalBase is RoyalTSV3.RoyalCredential credentialConnection)
                            {
                                newConnection = ConvertToCredentialConnection(credentialConnection, filePassword);
                            }
                        }
                    }

                    if (newConnection != null)
                    {
                        newConnection.Group = GetGroup(royalBase, rtsDocument, isGroupConnection);
                        result.Add(newConnection);
                    }
                }

                // SetGateway stored the document's gateway ID in ExistingSessionID. Here it is
                // replaced by the ID string of the tunnel connection created from that gateway,
                // and IDs with no mapped gateway are left as they were.
                foreach (var newConnection in result)
                {
                    if (!string.IsNullOrEmpty(newConnection.VPN.ExistingSessionID) && gatewayIDMapping.TryGetValue(newConnection.VPN.ExistingSessionID, out var newId))
                    {
                        newConnection.VPN.ExistingSessionID = newId;
                    }
                }

                // Example: a credential converted with ID A gets a new GUID B. Every
                // non-credential connection whose CredentialConnectionID equals A.ToString() is
                // then switched to B.ToString(), so links made by ID or by name follow the new ID.
                foreach (var credential in result.Where(x => { return x.ConnectionType == ConnectionType.Credential; }))
                {
                    var newGuid = Guid.NewGuid();
                    var oldId = credential.ID;
                    credential.ID = newGuid;
                    foreach (var connection in result.Where(x => { return x.ConnectionType != ConnectionType.Credential; }))
                    {
                        if (connection.CredentialConnectionID == oldId.ToString())
                        {
                            connection.CredentialConnectionID = newGuid.ToString();
                        }
                    }
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Sets the VPN mode to Inherited when the gateway comes from the parent. For a non-empty
        /// gateway GUID it enables an always-connected secure-gateway VPN. A null ID leaves the VPN
        /// settings untouched.
        /// </summary>
        private static void SetGateway(RoyalTSV3.RoyalBase royalConnection, RoyalTSV3.RTSZDocument document, Connection result)
        {
            if (royalConnection.SecureGatewayFromParent.ToBool())
            {
                result.VPN.Mode = VPNMode.Inherited;
            }
            else if (royalConnection.SecureGatewayID != null)
            {
                // Guid.Parse throws on text that is not a GUID, and that exception ends the
                // import. An all-zero GUID leaves the VPN settings unchanged.
                if (Guid.Parse(royalConnection.SecureGatewayID) != Guid.Empty)
                {
                    foreach (var item in document.Items)
                    {
                        if ((item is RoyalTSV3.RoyalSecureGateway) && (item.ID == royalConnection.SecureGatewayID))
                        {
                            // ExistingSessionID is set only when a RoyalSecureGateway with that ID
                            // is in the document. The VPN is still enabled below when no such
                            // gateway is found.
                            result.VPN.ExistingSessionID = royalConnection.SecureGatewayID;
                        }
                    }

                    result.VPN.Application = VPNApplication.RemoteDesktopManager;
                    result.VPN.Enabled = true;
                    result.VPN.Mode = VPNMode.AlwaysConnected;
                    result.VPN.OverrideVisibility = true;
                    result.VPN.UseOverSecureGateway = true;
                    result.VPN.Visibility = DefaultBoolean.True;
                }
            }
        }

        /// <summary>
        /// Maps the color-depth text exactly as written. Any other value, including null, falls
        /// back to 16-bit color.
        /// </summary>
        private static ScreenColor ToScreenColor(string depth)
        {
            switch (depth)
            {
                case "8":
                    return ScreenColor.C256;

                case "15":
                    return ScreenColor.C15Bits;

                case "16":
                    return ScreenColor.C16Bits;

                case "24":
                    return ScreenColor.C24Bits;

                case "32":
                    return ScreenColor.C32Bits;
            }

            return ScreenColor.C16Bits;
        }

        /// <summary>
        /// Audio modes 0, 1 and 2 map to playing locally, leaving sound at the remote computer, and
        /// not playing. Any other number falls back to playing locally.
        /// </summary>
        private static SoundHook ToSoundHook(int setting)
        {
            switch (setting)
            {
                case 0:
                    return SoundHook.BringToThisComputer;

                case 2:
                    return SoundHook.DoNotPlay;

                case 1:
                    return SoundHook.LeaveAtRemoteComputer;
            }

            return SoundHook.BringToThisComputer;
        }

        #endregion Private Methods
    }
}
