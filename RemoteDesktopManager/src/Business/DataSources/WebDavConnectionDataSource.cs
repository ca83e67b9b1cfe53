/*
 * Keeps a list of remote connections in one XML file on a WebDAV server, using a client that is
 * built from the settings held in WebDavConnection. Initialize builds and configures the client,
 * then connects and blocks until a connect or disconnect event arrives. GetConnections lists the
 * target directory, downloads the file and parses it. SaveConnection and DeleteConnection both
 * read the whole list again, change it in memory and upload the full XML file. Each client call
 * returns a handle, and WaitUntilActionCompleted polls until OnCompleted, raised by the client,
 * attaches the result for that handle through the shared currentActions list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Core;
using Daldevel.Drawing;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Most settings are forwarded into the WebDavConnection object, so that object is what
    /// actually holds host, port, credentials and proxy data. The data source only works after
    /// Initialize has created the client and connected it.
    /// </summary>
    [Serializable]
    public class WebDavConnectionDataSource : BaseXmlConnectionDataSource
    {
        /// <summary>
        /// Pairs a handle returned by a client call with the result reported later. The waiting
        /// thread reads Result while OnCompleted writes it.
        /// </summary>
        private class WebDavAction
        {
            /// <summary>
            /// The handle returned by Upload, List or Download, matched against the Id of each
            /// completed transfer.
            /// </summary>
            public IntPtr Id { get; private set; }

            /// <summary>
            /// Stays null until OnCompleted finds a completed transfer with the same Id.
            /// </summary>
            public WebDavResult Result { get; set; }

            public WebDavAction(IntPtr action)
            {
                Id = action;
            }
        }

        /// <summary>
        /// Pending waits shared between WaitUntilActionCompleted and the OnCompleted handler. Every
        /// access locks on the list itself.
        /// </summary>
        private readonly List<WebDavAction> currentActions = new List<WebDavAction>();

        /// <summary>
        /// Created anew by each Connect call. The password prompts only show a dialog once it is
        /// non-null.
        /// </summary>
        private InterruptibleResetEvent resetEvent = null;

        /// <summary>
        /// Null until Initialize calls InitializeClient. GetConnections treats null as not
        /// connected.
        /// </summary>
        private WebDavClient client = null;

        /// <summary>
        /// The last list read by GetConnections. SaveConnection and DeleteConnection overwrite it
        /// with a fresh read before changing anything.
        /// </summary>
        private Connection[] connections = null;

        /// <summary>
        /// Set and cleared only by the Connected and Disconnected handlers.
        /// </summary>
        private bool isConnected = false;

        public override Image DashboardImageLarge => global::Daldevel.RemoteDesktopManager.Managers.ImageResources.DashboardWebDavLarge;

        public override Image ImageLarge => global::Daldevel.RemoteDesktopManager.Managers.ImageResources.DataSourceWebDavLarge;

        public override Image ImageSmall => global::Daldevel.RemoteDesktopManager.Managers.ImageResources.DataSourceWebDavSmall;

        /// <summary>
        /// Another name for LogEnabled. Both read and write the same value.
        /// </summary>
        public bool CommandReplyLogEnabled
        {
            get => LogEnabled;
            set => LogEnabled = value;
        }

        /// <summary>
        /// Forwards to WebDavConnection, like the Host, Password, Port, Username and UseSsl
        /// properties below. These all need WebDavConnection to be non-null, which the constructor
        /// ensures unless it is replaced later.
        /// </summary>
        public string Directory
        {
            get => WebDavConnection.Directory;
            set => WebDavConnection.Directory = value;
        }

        /// <summary>
        /// Another name for Filename.
        /// </summary>
        public string FileName
        {
            get => Filename;
            set => Filename = value;
        }

        public string Host
        {
            get => WebDavConnection.Host;
            set => WebDavConnection.Host = value;
        }

        /// <summary>
        /// Left out of this class's XML, but the value still lives in WebDavConnection, which is
        /// serialized whenever it is non-null.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get => WebDavConnection.Password;
            set => WebDavConnection.Password = value;
        }

        public int Port
        {
            get => WebDavConnection.Port;
            set => WebDavConnection.Port = value;
        }

        public string Username
        {
            get => WebDavConnection.UserName;
            set => WebDavConnection.UserName = value;
        }

        public bool UseSsl
        {
            get => WebDavConnection.UseSsl;
            set => WebDavConnection.UseSsl = value;
        }

        /// <summary>
        /// Another name for Verbose.
        /// </summary>
        public int VerboseLevel
        {
            get => Verbose;
            set => Verbose = value;
        }

        public static string DownloadPath { get => Environment.GetFolderPath(Environment.SpecialFolder.Desktop); }

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.Online;

        public override DataSourceType DataSourceType => DataSourceType.WebDAV;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Standard;

        public string Filename { get; set; }

        public override bool IsAuthenticateSupported => true;

        public override bool IsDeprecated => true;

        public override bool IsRemoved => true;

        public bool LogEnabled { get; set; } = false;

        public string LogPath { get; set; } = null;

        public override bool SupportMasterKey => true;

        public override string SvgName { get; } = Managers.SvgNames.WebDav;

        public override string TypeName => BusinessResources.DataSourceType_WebDAV;

        public int Verbose { get; set; } = 0;

        public WebDavConnection WebDavConnection { get; set; }

        protected override OfflineMode OfflineModeOverride => OfflineMode.None;

        /// <summary>
        /// Picks the remote directory. An explicit Directory wins. Otherwise the path part of Host
        /// is used. If Host does not parse, or its path is empty or just "/", the directory part of
        /// Filename is used with backslashes turned into slashes. Example: a Host whose path is
        /// "/dav" yields "/dav", while a bare host yields "/" (length 1) and falls back to
        /// Filename.
        /// </summary>
        private string FormatedDirectory
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(WebDavConnection.Directory))
                {
                    return WebDavConnection.Directory;
                }

                UriBuilder builder;
                try
                {
                    builder = new UriBuilder(WebDavConnection.Host);
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex, false, true);
                    // A Host that does not parse is only logged at debug level and does not stop
                    // the lookup.
                    return StringUtils.NullToEmpty(Path.GetDirectoryName(Filename)).Replace('\\', '/');
                }

                if (string.IsNullOrWhiteSpace(builder.Path) || builder.Path.Length <= 1)
                {
                    return StringUtils.NullToEmpty(Path.GetDirectoryName(Filename)).Replace('\\', '/');
                }

                return builder.Path;
            }
        }

        /// <summary>
        /// The port default of 80 and the refresh interval of 300 match the checks in
        /// InitializeClient and ShouldSerializeAutoRefreshInterval.
        /// </summary>
        public WebDavConnectionDataSource()
        {
            WebDavConnection = new WebDavConnection();
            WebDavConnection.Port = 80;
            AutoRefreshInterval = 300;
        }

        /// <summary>
        /// After the base copy, this instance's WebDAV fields are written onto the given data
        /// source. The connection settings are cloned so the two sources do not share one settings
        /// object. Any other type only gets the base copy.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            if (!(dataSource is WebDavConnectionDataSource xmlConnectionDataSource))
            {
                return;
            }

            xmlConnectionDataSource.Filename = Filename;
            xmlConnectionDataSource.LogEnabled = LogEnabled;
            xmlConnectionDataSource.LogPath = LogPath;
            xmlConnectionDataSource.Verbose = Verbose;
            xmlConnectionDataSource.WebDavConnection = WebDavConnection.Clone();
        }

        /// <summary>
        /// Reads the current list from the server, drops every entry whose ID matches, and uploads
        /// the whole list again. Returns false if the list could not be read, the XML came out
        /// empty, or the upload did not report success or timed out.
        /// </summary>
        public override bool DeleteConnection(Connection connection)
        {
            connections = GetConnections(null);
            if (connections == null)
            {
                return false;
            }

            // Collects the positions of all matches first and removes them afterwards, because
            // removing items inside the foreach would change the list while it is being
            // enumerated.
            var index = new List<int>();
            var connList = connections.ToList();
            foreach (var conn in connList)
            {
                var curIndex = -1;
                if (connection.ID == conn.ID)
                {
                    curIndex = connList.IndexOf(conn);
                }

                if (curIndex != -1)
                {
                    index.Add(curIndex);
                }
            }

            // Removing from the highest index down keeps the lower indices valid. For matches at 1
            // and 3, index 3 goes first, then 1.
            foreach (int i in index.OrderByDescending(x => x))
            {
                connList.RemoveAt(i);
            }

            var xml = WriteXml(connList.ToArray());
            if (string.IsNullOrEmpty(xml))
            {
                return false;
            }

            string newFilePath;
            // With an explicit Directory, the trailing slash of the directory and the slashes
            // around Filename are trimmed, the two are joined, backslashes become slashes and a
            // leading "/" is ensured. Example: "/remote/" and "/conn.xml" go in as "/remote" and
            // "conn.xml".
            if (!string.IsNullOrWhiteSpace(WebDavConnection.Directory))
            {
                var formatedDir = FormatedDirectory;
                if (string.IsNullOrWhiteSpace(formatedDir))
                {
                    formatedDir = client.HomeDir;
                }

                newFilePath = StringUtils.EnsureLeadingString(FileUtils.Combine(formatedDir.TrimEnd('/'), Filename.Trim('/')).Replace('\\', '/'), "/");
            }
            else
            {
                // Without a Directory, only the file name part of Filename is appended to the
                // derived directory. Path.Combine may add a backslash, which the Replace turns
                // into "/".
                newFilePath = Path.Combine(FormatedDirectory, FileUtils.GetFileName(Filename)).Replace('\\', '/');
            }
            var actionId = client.Upload(Encoding.UTF8.GetBytes(xml), newFilePath);
            // Blocks for up to about ten seconds. A timeout leaves Result null, so the comparison
            // below yields false.
            var upload = WaitUntilActionCompleted(actionId);

            return upload?.Result?.Result == CompletionCode.Success;
        }

        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            // Null here means there is no session or the server could not be read, and
            // SaveConnection and DeleteConnection stop on it. An empty array, by contrast, means
            // connected but no stored file.
            if (client == null || !isConnected)
            {
                return null;
            }

            var dir = FormatedDirectory;
            if (string.IsNullOrWhiteSpace(dir))
            {
                dir = client.HomeDir;
            }

            // The directory is listed with a trailing slash, so "/dav" becomes "/dav/".
            if (!dir.EndsWith('/'))
            {
                dir += "/";
            }

            var actionId = client.List(dir);
            var action = WaitUntilActionCompleted(actionId);

            // A missing action means the client returned no handle. A missing result means the
            // wait timed out. Both are treated like a read failure.
            if (action == null || action.Result == null || action.Result.List == null)
            {
                LogMessage($"List command on \"{dir}\" failed.\r\n");

                if (action != null && action.Result != null)
                {
                    LogMessage($"Error code: {action.Result.Result}\r\n");
                }

                return null;
            }
            else if (action.Result.List.Length == 0)
            {
                LogMessage($"List command on \"{dir}\" returned nothing.\r\n");
                if (action.Result.Result != CompletionCode.Success)
                {
                    LogMessage($"Error code: {action.Result.Result}\r\n");
                    return null;
                }

                return [];
            }
            else
            {
                LogMessage($"List command on \"{dir}\" result:\r\n" +
                    $"{string.Join("\r\n", action.Result.List.Select(x => $"    {x.Name}"))}\r\n");
            }

            // The file is found by comparing listing names with the file name part of Filename, so
            // any folder part of Filename plays no role here.
            var item = action.Result.List.FirstOrDefault(x => x.Name == Path.GetFileName(Filename));

            // The buffer is sized from the listed file size, and Download fills it. A zero-length
            // file yields an empty list instead of a download.
            var communicationData = new byte[item.Size];
            if (communicationData.Length == 0)
            {
                return [];
            }

            string newFilePath;

            if (!string.IsNullOrWhiteSpace(WebDavConnection.Directory))
            {
                newFilePath = StringUtils.EnsureLeadingString(FileUtils.Combine(dir.TrimEnd('/'), Filename.Trim('/')).Replace('\\', '/'), "/");
            }
            else
            {
                newFilePath = Path.Combine(FormatedDirectory, FileUtils.GetFileName(Filename)).Replace('\\', '/');
            }
            var downloadId = client.Download(newFilePath, communicationData);
            var download = WaitUntilActionCompleted(downloadId);
            if (download?.Result?.Result != CompletionCode.Success)
            {
                return null;
            }

            // The downloaded bytes are decoded as UTF-8, parsed, and cached in the connections
            // field.
            connections = ReadXml(Encoding.UTF8.GetString(communicationData));
            return connections;
        }

        /// <summary>
        /// The client is created and connected only on the first successful call. Later calls
        /// return true without checking the session again. Returns false if the base setup fails or
        /// the first connect does not succeed.
        /// </summary>
        public override bool Initialize()
        {
            if (!base.Initialize())
            {
                return false;
            }

            LoadLibrary();
            if (client == null)
            {
                InitializeClient();

                if (Connect() == CompletionCode.Success)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the stored list again, puts the given connection in place of any entry with the
        /// same ID, and uploads the whole list. A null connection just writes back what was read.
        /// Only true or false is returned.
        /// </summary>
        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            connections = GetConnections(null);
            if (connections == null)
            {
                return false;
            }

            var connectionsList = connections.ToList();
            if (connection != null)
            {
                ManageConnections(connectionsList, connection);
            }


            var xml = WriteXml(connectionsList.ToArray());
            if (string.IsNullOrEmpty(xml))
            {
                return false;
            }

            string newFilePath;
            if (!string.IsNullOrWhiteSpace(WebDavConnection.Directory))
            {
                var formatedDir = FormatedDirectory;
                if (string.IsNullOrWhiteSpace(formatedDir))
                {
                    formatedDir = client.HomeDir;
                }

                newFilePath = StringUtils.EnsureLeadingString(FileUtils.Combine(formatedDir.TrimEnd('/'), Filename.Trim('/')).Replace('\\', '/'), "/");
            }
            else
            {
                newFilePath = Path.Combine(FormatedDirectory, FileUtils.GetFileName(Filename)).Replace('\\', '/');
            }
            
            var action = client.Upload(Encoding.UTF8.GetBytes(xml), newFilePath);
            var upload = WaitUntilActionCompleted(action);

            return upload?.Result?.Result == CompletionCode.Success;
        }

        /// <summary>
        /// Leaves the interval out of the XML when it equals the constructor default of 300.
        /// </summary>
        public override bool ShouldSerializeAutoRefreshInterval()
        {
            return !(AutoRefreshInterval == 300);
        }

        /// <summary>
        /// Offline mode is never written for this source.
        /// </summary>
        public override bool ShouldSerializeOfflineMode()
        {
            return false;
        }

        /// <summary>
        /// Follows the XmlSerializer ShouldSerialize pattern, so the settings element is written
        /// only when present.
        /// </summary>
        public bool ShouldSerializeWebDavConnection()
        {
            return WebDavConnection != null;
        }

        /// <summary>
        /// Prepares the list for the given connection, which is appended at the end. First any
        /// entry equal to it is removed. For a PasswordVaultManager connection, the last other
        /// vault entry found is removed too. Then the last entry with the same ID is removed.
        /// Example: [A, Vault1, B] with a new Vault2 becomes [A, B, Vault2].
        /// </summary>
        private static void ManageConnections(List<Connection> connectionsList, Connection connection)
        {
            int conIndex = -1;
            int keyIndex = -1;

            connectionsList.Remove(connection);

            if (connection.ConnectionType == ConnectionType.PasswordVaultManager)
            {
                foreach (var conn in connectionsList)
                {
                    if (conn.ConnectionType == ConnectionType.PasswordVaultManager)
                    {
                        conIndex = connectionsList.IndexOf(conn);
                    }
                }
            }

            if (conIndex != -1)
            {
                connectionsList.RemoveAt(conIndex);
            }

            foreach (var conn in connectionsList)
            {
                if (conn.ID == connection.ID)
                {
                    keyIndex = connectionsList.IndexOf(conn);
                }
            }
            if (keyIndex != -1)
            {
                connectionsList.RemoveAt(keyIndex);
            }

            connectionsList.Add(connection);
        }

        #region private methods

        /// <summary>
        /// Registers the handle, then polls every 100 ms until OnCompleted sets a result. The
        /// counter steps by 100 up to 10000, so there are at most 100 checks, about ten seconds.
        /// The action is returned even on timeout, with Result still null. A zero handle returns
        /// null at once.
        /// </summary>
        private WebDavAction WaitUntilActionCompleted(IntPtr action)
        {
            if (action == IntPtr.Zero)
            {
                return null;
            }

            var waitAction = new WebDavAction(action);
            // The lock is needed because OnCompleted scans this list from the client's event
            // thread.
            lock (currentActions)
            {
                currentActions.Add(waitAction);
            }

            for (int i = 0; waitAction.Result == null && i < 10000; i += 100)
            {
                Task.Delay(100).Wait();
            }

            lock (currentActions)
            {
                currentActions.Remove(waitAction);
            }

            return waitAction;
        }

        /// <summary>
        /// Copies the stored settings onto a new client. It does nothing when no settings object
        /// exists. If Host does not parse as a URI, it logs and returns early, leaving the client
        /// created and subscribed but without host, port or credentials.
        /// </summary>
        private void InitializeClient()
        {
            if (WebDavConnection == null)
            {
                return;
            }

            client = new WebDavClient();
            client.Completed += OnCompleted;
            client.Connected += OnConnected;
            client.Disconnected += OnDisconnected;
            client.SshServerAuthentication += OnSshServerAuthentication;
            client.SslCertificateVerify += OnSslCertificateVerify;

            // The log handler is attached only if logging is on when the client is built. Turning
            // it on later does not attach it.
            if (LogEnabled)
            {
                client.IsCommandReplyLogEnabled = LogEnabled;
                client.VerboseLevel = (short)Verbose;
                client.Log += OnLog;
            }

            UriBuilder url;

            try
            {
                url = new UriBuilder(WebDavConnection.Host);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                return;
            }

            // Only the host name part of the parsed URI goes to the client. The path part is used
            // through FormatedDirectory instead.
            client.Host = url.Host;

            var port = WebDavConnection.Port;
            if (port == 0)
            {
                // A port of 0 means the protocol default: 443 with SSL, 80 without.
                port = WebDavConnection.UseSsl ? 443 : 80;
            }

            client.Port = port;
            client.User = WebDavConnection.UserName;

            if (!string.IsNullOrWhiteSpace(WebDavConnection.Password))
            {
                client.Password = SecretStringUtils.FromString(WebDavConnection.Password);
            }

            // Key setup may show a passphrase prompt. Because resetEvent is still null before the
            // first Connect, that prompt runs through ThreadManager.Invoke.
            SetPrivateKey();

            // The verbose level is assigned again here from the connection settings. This later
            // value replaces the one set in the logging block above.
            client.VerboseLevel = (short)WebDavConnection.VerboseLevel;

            // Tunnelling over SSH takes precedence over the ordinary proxy settings. It defaults
            // to port 22 and uses the SshAgent proxy type.
            if (WebDavConnection.UseWebDavOverSsh)
            {
                client.ProxyHost = WebDavConnection.SshHost;
                client.ProxyUser = WebDavConnection.SshUserName;
                var secret = SecretStringUtils.FromString(WebDavConnection.SshPassword);
                client.ProxyPassword = secret;
                client.ProxyPort = WebDavConnection.SshPort == 0 ? 22 : WebDavConnection.SshPort;
                client.ProxyType = ProxyType.SshAgent;
            }
            else if (WebDavConnection.UseProxy)
            {
                client.ProxyHost = WebDavConnection.ProxyHost;
                client.ProxyUser = WebDavConnection.ProxyUserName;
                var secret = SecretStringUtils.FromString(WebDavConnection.ProxyPassword);
                client.ProxyPassword = secret;

                // Default ports are 80 for HTTP and 1080 for each SOCKS variant. Any other tunnel
                // type leaves the client's proxy type as it was.
                if (WebDavConnection.ProxyType == ProxyTunnelType.HTTP)
                {
                    client.ProxyType = ProxyType.Http;
                    client.ProxyPort = WebDavConnection.ProxyPort == 0 ? 80 : WebDavConnection.ProxyPort;
                }
                else if (WebDavConnection.ProxyType == ProxyTunnelType.Socks4)
                {
                    client.ProxyType = ProxyType.Socks4;
                    client.ProxyPort = WebDavConnection.ProxyPort == 0 ? 1080 : WebDavConnection.ProxyPort;
                }
                else if (WebDavConnection.ProxyType == ProxyTunnelType.Socks5)
                {
                    client.ProxyType = ProxyType.Socks5;
                    client.ProxyPort = WebDavConnection.ProxyPort == 0 ? 1080 : WebDavConnection.ProxyPort;
                }
                else if (WebDavConnection.ProxyType == ProxyTunnelType.Socks5bis)
                {
                    client.ProxyType = ProxyType.Socks5bis;
                    client.ProxyPort = WebDavConnection.ProxyPort == 0 ? 1080 : WebDavConnection.ProxyPort;
                }

                // A non-zero configured proxy port is assigned after the type-specific defaults,
                // so it is the value the client keeps.
                if (WebDavConnection.ProxyPort != 0)
                {
                    client.ProxyPort = WebDavConnection.ProxyPort;
                }
            }

            client.UseSsl = WebDavConnection.UseSsl;
        }

        private void LoadLibrary()
        {
        }

        /// <summary>
        /// Starts the connect and waits up to 60 seconds under a progress display for either a
        /// connect or a disconnect event. The temporary handler only releases the wait. The
        /// isConnected flag is set by OnConnected, which was subscribed earlier, so it runs first.
        /// Any outcome without a session returns -1 cast to CompletionCode; otherwise the code from
        /// the connect call is returned.
        /// </summary>
        private CompletionCode Connect()
        {
            if (isConnected)
            {
                return CompletionCode.Success;
            }

            resetEvent = new InterruptibleResetEvent();
            EventHandler handler = (a, b) => resetEvent.Set();
            client.Connected += handler;
            client.Disconnected += handler;
            var ret = client.Connect();
            using (var wph = new WaitProgressHandler(string.Format(MsgResources.ConnectingToX, ConnectionManager.DataSource.Name)))
            {
                resetEvent.WaitOne(60000);
            }
            // The temporary handlers are removed so later connect or disconnect events do not set
            // an event nobody is waiting on.
            client.Connected -= handler;
            client.Disconnected -= handler;
            if (!isConnected)
            {
                return (CompletionCode)(-1);
            }

            return ret;
        }

        /// <summary>
        /// Asks for the private key passphrase through resetEvent.Interrupt during a connection
        /// wait. It returns null if the user cancels or if no Connect has started yet.
        /// </summary>
        private SecretString OnNeedKeyPassword(object sender)
        {
            SecretString password = null;

            if (resetEvent != null)
            {
                resetEvent.Interrupt(() =>
                {
                    var share = UIService.ShowPrivateKeyPassphrase(client.SshKeyData, client.Host);
                    if (!share.Canceled)
                    {
                        password = SecretStringUtils.FromString(share.Passphrase);
                    }
                });
            }

            return password;
        }

        /// <summary>
        /// Same pattern for the login password. An empty entry is returned as null.
        /// </summary>
        private SecretString OnNeedPassword(object sender)
        {
            SecretString password = null;

            if (resetEvent != null)
            {
                resetEvent.Interrupt(() =>
                {
                    var pwd = UIService.ShowLoginPassword(null, null, null, null, true);

                    if (!string.IsNullOrEmpty(pwd))
                    {
                        password = SecretStringUtils.FromString(pwd);
                    }
                });
            }

            return password;
        }

        /// <summary>
        /// Same pattern for the proxy password, with the proxy label shown in the dialog.
        /// </summary>
        private SecretString OnNeedProxyPassword(object sender)
        {
            SecretString password = null;

            if (resetEvent != null)
            {
                resetEvent.Interrupt(() =>
                {
                    var pwd = UIService.ShowLoginPassword(UIResources.gbProxyPassword, null, null, null, true);

                    if (!string.IsNullOrEmpty(pwd))
                    {
                        password = SecretStringUtils.FromString(pwd);
                    }
                });
            }

            return password;
        }
        /// <summary>
        /// Writes only when logging is on and a log path is set. Each message is prefixed with the
        /// date and the long time.
        /// </summary>
        private void LogMessage(string message)
        {
            if (!LogEnabled || string.IsNullOrEmpty(LogPath))
            {
                return;
            }

            var msg = "[" + DateTime.Now.ToString(FormatManager.GetDateFormat(false)) + " " + DateTime.Now.ToLongTimeString() + "] " + message;
            LogManager.LogToFile(LogPath, msg);
        }

        /// <summary>
        /// Copies each completed transfer's result onto every pending action with the same handle,
        /// under the shared lock. That releases the polling loop in WaitUntilActionCompleted. A
        /// failed result is also logged silently. The 100 ms pause happens after the completed list
        /// is read and before the matching.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e)
        {
            var results = client.CompletedTransfers;

            System.Threading.Thread.Sleep(100);
            foreach (var result in results)
            {
                lock (currentActions)
                {
                    currentActions.Where(x => x.Id == result.Id).ForEach(x => x.Result = result);
                }
                if (result.Result != CompletionCode.Success)
                {
                    LogManager.LogSilentError("Error - " + result.Result, true);
                }
            }
        }

        private void OnConnected(object sender, EventArgs e)
        {
            isConnected = true;
        }

        private void OnDisconnected(object sender, EventArgs eventArgs)
        {
            isConnected = false;
        }

        private void OnLog(object sender, LogType type, string message)
        {
            LogMessage(message);
        }

        /// <summary>
        /// Returns the passphrase the dialog gives back, whichever path shows it.
        /// </summary>
        private string PromptPrivateKeyPassphrase(string privateKey)
        {
            string password = null;

            // While a connection wait is in progress, the prompt runs through its Interrupt.
            // Otherwise it is shown directly.
            if (resetEvent != null)
            {
                resetEvent.Interrupt(() =>
                {
                    var share = UIService.ShowPrivateKeyPassphrase(privateKey, client.Host);
                    password = share.Passphrase;
                });
            }
            else
            {
                ThreadManager.Invoke(() =>
                {
                    var share = UIService.ShowPrivateKeyPassphrase(privateKey, client.Host);
                    password = share.Passphrase;
                }, false, false);
            }

            return password;
        }

        /// <summary>
        /// Lets the user decide whether to trust an SSH host key. Yes resumes once, No maps to the
        /// resume-and-remember button, and any other answer exits. The response starts as Exit
        /// before the dialog runs.
        /// </summary>
        private SshServerAuthenticationResponse OnSshServerAuthentication(object sender, SshServerAuthenticationCode code, string fingerprint)
        {
            var message = UIResources.lblItIsPossibleThatTheHostKeyHasBeenChanged + " "
                + UIResources.lblTheFingerprintSentByTheRemoteHostIs + " " + fingerprint;

            var response = SshServerAuthenticationResponse.Exit;

            ThreadManager.Invoke(() =>
            {
                DialogResult result = UIManager.ShowYesNoCancelMessage(null, message, UIResources.lblResume, UIResources.butResumeAndRememberServer, UIResources.lblCancel);

                if (result == DialogResult.Yes)
                {
                    response = SshServerAuthenticationResponse.Resume;
                }
                else if (result == DialogResult.No)
                {
                    response = SshServerAuthenticationResponse.ResumeAndSave;
                }
                else
                {
                    response = SshServerAuthenticationResponse.Exit;
                }
            }, false, false);

            return response;
        }

        /// <summary>
        /// Picks a reason text for the certificate problem. Codes not listed leave it empty. The
        /// message is formatted with the certificate issuer and the application name. The dialog
        /// answers map the same way as for SSH host keys.
        /// </summary>
        private SslCertificateVerifyResponse OnSslCertificateVerify(object sender, SslCertificateVerifyCode code, System.Security.Cryptography.X509Certificates.X509Certificate certificate)
        {
            var desc = string.Empty;

            switch (code)
            {
                case SslCertificateVerifyCode.ChangedFailedValidation:
                    desc = MsgResources.SSLInvalidCertificateHostChanged;
                    break;
                case SslCertificateVerifyCode.FailedValidation:
                    desc = MsgResources.SSLInvalidCertificateNotKnown;
                    break;
                case SslCertificateVerifyCode.RevocationError:
                    desc = MsgResources.SSLInvalidCertificateRevocationError;
                    break;
                case SslCertificateVerifyCode.SelfSigned:
                    desc = MsgResources.SSLInvalidCertificateSelfSigned;
                    break;
            }

            var message = string.Format(MsgResources.SSLInvalidCertificate + " " + desc, $"{certificate.Issuer}", ApplicationManager.ApplicationName);
            var response = SslCertificateVerifyResponse.Exit;

            ThreadManager.Invoke(() =>
            {
                DialogResult result = UIManager.ShowYesNoCancelMessage(null, message, UIResources.lblResume, UIResources.butResumeAndRememberServer, UIResources.lblCancel);

                if (result == DialogResult.Yes)
                {
                    response = SslCertificateVerifyResponse.Resume;
                }
                else if (result == DialogResult.No)
                {
                    response = SslCertificateVerifyResponse.ResumeAndSave;
                }
                else
                {
                    response = SslCertificateVerifyResponse.Exit;
                }
            }, false, false);

            return response;
        }

        /// <summary>
        /// Sets up SSH key authentication. Using the agent skips key data completely. A missing or
        /// Undefined key leaves the client as it is. A key file is read as text; if reading fails,
        /// the error is logged and the stored key data is kept.
        /// </summary>
        private void SetPrivateKey()
        {
            if (WebDavConnection == null)
            {
                return;
            }

            if (WebDavConnection.UseSshAuthenticationAgent)
            {
                client.UseAgent = true;
                return;
            }

            var privKey = WebDavConnection.ToPrivateKey();
            if (privKey == null || privKey.PrivateKeyType == PrivateKeyType.Undefined)
            {
                return;
            }

            var password = privKey.PrivateKeyPassPhrase;
            var data = privKey.PrivateKeyData;

            if (privKey.PrivateKeyType == PrivateKeyType.File)
            {
                try
                {
                    data = File.ReadAllText(privKey.PrivateKeyFileName);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(ex);
                }
            }

            // When prompting is enabled, the stored passphrase is replaced by the prompt's answer,
            // even if that answer is null.
            if (WebDavConnection.PrivateKeyPromptForPassPhrase)
            {
                password = PromptPrivateKeyPassphrase(data);
            }

            client.SshKeyData = data;
            client.SshKeyPassword = SecretStringUtils.FromString(password);
        }

        #endregion
    }
}
