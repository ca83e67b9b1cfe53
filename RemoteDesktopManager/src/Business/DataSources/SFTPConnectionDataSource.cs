/*
 * Keeps a list of connections as one XML file on an SFTP server and reads and writes it through an
 * asynchronous SftpClient. Initialize builds the client from FtpConnection, then Connect blocks
 * for up to 60 seconds on an interruptible reset event. Password prompts that come up during that
 * wait run through the event's Interrupt. Every client operation returns a handle:
 * WaitUntilActionCompleted registers it and polls until OnCompleted stores the matching result,
 * and earlyResults holds results that arrive before the handle is registered. Save and delete
 * download the whole file, change the list in memory, then serialize and upload the whole file
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Protocols;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    [System.Xml.Serialization.XmlSerializerAssembly("Core.XmlSerializers")]
    public class SFTPConnectionDataSource : BaseXmlConnectionDataSource
    {
        

        public SFTPConnectionDataSource()
        {
            // Port 22 is the standard SSH port, used when no other port is set.
            FtpConnection = new FtpConnection() 
            { 
                Port = 22
            };
        }

        #region Properties

        public override Daldevel.RemoteDesktopManager.DataSourceCategory DataSourceCategory => DataSourceCategory.FTP;
        public override DataSourceType DataSourceType => DataSourceType.SFTP;
        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Private;
        public string Filename { get; set; }
        public FtpConnection FtpConnection { get; set; }
        public override bool IsDeprecated => true;
        public override bool IsRemoved => true;
        /// <summary>
        /// LogEnabled is checked twice: InitializeClient attaches OnLog only when it is set, and
        /// OnLog also requires it before writing.
        /// </summary>
        public bool LogEnabled { get; set; }
        public string LogPath { get; set; }
        public override bool SupportMasterKey => true;
        public override string SvgName => SvgNames.SFtp;
        public override string TypeName => BusinessResources.DataSourceType_SFTP;
        /// <summary>
        /// Copied to client.VerboseLevel as a short, and only when LogEnabled is true when the
        /// client is built.
        /// </summary>
        public int Verbose { get; set; }

        public override Daldevel.Drawing.Image DashboardImageLarge
        {
            get
            {
                // The dashboard uses the SFtp icon in its original palette, while the large and
                // small images below use the Ftp icon.
                return ImageResources.GetSvgLargeImage(SvgNames.SFtp, Daldevel.RemoteDesktopManager.Managers.ImagePaletteType.Original);
            }
        }

        public override Daldevel.Drawing.Image ImageLarge
        {
            get
            {
                return ImageResources.GetSvgLargeImage(SvgNames.Ftp);
            }
        }

        public override Daldevel.Drawing.Image ImageSmall
        {
            get
            {
                return ImageResources.GetSvgSmallImage(SvgNames.Ftp);
            }
        }

        #endregion

        #region Methods
        
        private static void LoadLibrary()
        {
           
        }

        #region Connection
        private CompletionCode Connect()
        {
            try
            {
                // A second call after a successful connect returns at once, without building a new
                // event or subscribing handlers.
                if (isConnected) return CompletionCode.Success;
                resetEvent = new Core.InterruptibleResetEvent();
                // The same handler is attached to both Connected and Disconnected, so the wait
                // ends early on either outcome.
                EventHandler onConnected = (sender, e) => { resetEvent.Set(); };
                client.Connected += onConnected;
                client.Disconnected += onConnected;
                var res = client.Connect();
                
                using (new WaitProgressHandler(string.Format(MsgResources.ConnectingToX, ConnectionManager.DataSource.Name)))
                {
                    // Waits at most 60,000 ms. On a timeout isConnected stays false and the method
                    // returns ConnectionFailed, whatever client.Connect returned.
                    resetEvent.WaitOne(60 * 1000);
                }
                // The temporary handlers are removed so later connect or disconnect events do not
                // set an event nobody waits on.
                client.Connected -= onConnected;
                client.Disconnected -= onConnected;
                if (!isConnected)
                {
                    return CompletionCode.ConnectionFailed;
                }
                return res;
            }
            catch
            {
                // Any exception, including a null client when InitializeClient returned early,
                // becomes Failure, so Initialize returns false.
                return CompletionCode.Failure;
            }
        }
        /// <summary>
        /// Shows the dialog through resetEvent.Interrupt so it can appear while Connect is blocked
        /// waiting. With no event, or when the dialog is cancelled, it returns null.
        /// </summary>
        private SecretString OnNeedKeyPassword(object sender)
        {
            SecretString password = null;

            if (resetEvent != null)
            {
                resetEvent.Interrupt(new Action(() =>
                {
                    var sharePasswordResult = UIService.ShowPrivateKeyPassphrase(client.SshKeyData, client.Host);

                    if (!sharePasswordResult.Canceled)
                    {
                        password = SecretStringUtils.FromString(sharePasswordResult.Passphrase);
                    }
                }));
            }
            return password;
        }
        /// <summary>
        /// An empty or null entry from the login dialog gives a null password, not an empty one.
        /// </summary>
        private SecretString OnNeedPassword(object sender)
        {
            SecretString password = null;

            if (resetEvent != null)
            {
                resetEvent.Interrupt(new Action(() =>
                {
                    var result = UIService.ShowLoginPassword();

                    if (!string.IsNullOrEmpty(result))
                    {
                        password = SecretStringUtils.FromString(result);
                    }
                }));
            }
            return password;
        }
        /// <summary>
        /// Same pattern as OnNeedPassword, but the dialog shows the proxy password caption.
        /// </summary>
        private SecretString OnNeedProxyPassword(object sender)
        {
            SecretString password = null;

            if (resetEvent != null)
            {
                resetEvent.Interrupt(new Action(() =>
                {
                    var result = UIService.ShowLoginPassword(UIResources.gbProxyPassword);

                    if (!string.IsNullOrEmpty(result))
                    {
                        password = SecretStringUtils.FromString(result);
                    }
                }));
            }
            return password;
        }
        /// <summary>
        /// Prompts through the connect wait when one is in progress, otherwise directly.
        /// </summary>
        private string PromptPrivateKeyPassphrase(string privateKey)
        {
            string password = null;

            if (resetEvent != null)
            {
                resetEvent.Interrupt(new Action(() =>
                {
                    var result = UIService.ShowPrivateKeyPassphrase(privateKey, FtpConnection.Host);
                    // The passphrase is taken as returned, without checking Canceled.
                    password = result.Passphrase;   
                }));
            }
            else
            {
                // This branch runs during the first Initialize, because InitializeClient calls
                // SetPrivateKey before Connect creates resetEvent.
                ThreadManager.Invoke(() =>
                {
                    var result = UIService.ShowPrivateKeyPassphrase(privateKey, FtpConnection.Host);
                    password = result.Passphrase;
                });
            }
            return password;
        }
        #endregion
        #region Data source

        public override void Assign(BaseConnectionDataSource dataSource)
        {
            // Copies from this instance into the given data source, not the other way around. The
            // base part is copied even when the target is another type.
            base.Assign(dataSource);

            if (!(dataSource is SFTPConnectionDataSource source))
            {
                return;
            }

            source.Filename = Filename;
            source.LogEnabled = LogEnabled;
            source.LogPath = LogPath;
            source.Verbose = Verbose;
            // The target receives FtpConnection.Clone() rather than the same reference.
            source.FtpConnection = FtpConnection.Clone();
        }

        public override bool DeleteConnection(Connection connection)
        {
            // Reads the file again from the server so the deletion applies to the current remote
            // content, not to a cached list. A null result, such as when disconnected, means
            // false.
            connections = GetConnections();

            if (connections == null)
            {
                return false;
            }

            var indexList = new List<int>();
            var connectionslist = connections.ToList();

            foreach (var conn in connectionslist)
            {
                int index = -1;

                if (connection.ID == conn.ID)
                {
                    // Matching is by ID, and every entry with that ID is collected.
                    index = connectionslist.IndexOf(conn);
                }

                if (index != -1)
                {
                    indexList.Add(index);
                }
            }

            // Removing from the highest index down keeps the lower indexes valid. For matches at 1
            // and 3, index 3 is removed first, then 1.
            foreach (var index in indexList.OrderByDescending(x => x))
            {
                connectionslist.RemoveAt(index);
            }

            var data = WriteXml(connectionslist.ToArray());
            // An empty serialization uploads nothing and reports failure.
            if (string.IsNullOrEmpty(data))
                return false;

            // The remote path is the slash-wrapped directory from GetFileDirectory plus the file
            // name only. The same path is used for downloads.
            var remoteFile = GetFileDirectory + Path.GetFileName(Filename);

            var action = client.Upload(Encoding.UTF8.GetBytes(data), remoteFile);
            var ansa = WaitUntilActionCompleted(action);

            // True only when the upload finishes with Success. A zero handle or a timeout leaves
            // no result and gives false.
            return ansa?.Result?.Result == CompletionCode.Success;
        }
        /// <summary>
        /// Returns null when there is no client, it is not connected, or the listing or download
        /// does not succeed. A missing, zero-size or zero-filled file gives an empty array. Save
        /// and delete treat null as failure and empty as a file to rewrite.
        /// </summary>
        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            if (client == null || !isConnected)
            {
                return null;
            }

            // The directory is listed first to find the file's size, which sets the download
            // buffer size.
            var action = client.List(GetFileDirectory);
            var getDetailsAction = WaitUntilActionCompleted(action);


            if (getDetailsAction?.Result?.List == null || getDetailsAction.Result.Result != CompletionCode.Success)
            {
                return null;
            }

            // Matching is by file name only, within the listed directory.
            var entry = getDetailsAction.Result.List.FirstOrDefault((x) => x.Name == Path.GetFileName(Filename));

            if (entry.Size == 0 || string.IsNullOrWhiteSpace(entry.Name))
            {
                return Array.Empty<Connection>();
            }

            // The buffer is sized exactly to the listed size, so the download fills it completely.
            var buffer = new byte[entry.Size];
            string server_filename = GetFileDirectory + Path.GetFileName(Filename);

            var goAction = client.Download(server_filename, buffer);
            var goResult = WaitUntilActionCompleted(goAction);

            if (goResult?.Result?.Result != CompletionCode.Success)
            {
                return null;
            }

            // An all-zero buffer is treated as an empty file rather than passed to ReadXml.
            if (buffer.Length == 0 || buffer.All(x => x == 0))
            {
                return Array.Empty<Connection>();
            }
            
            // The parsed array is also cached in the connections field.
            connections = ReadXml(Encoding.UTF8.GetString(buffer));

            return connections;
        }
        public override bool Initialize()
        {
            if (!base.Initialize()) return false;

            LoadLibrary();

            // The client is created and connected only once. Later calls with an existing client
            // return true without reconnecting, even if it has since disconnected.
            if (client == null)
            {
                InitializeClient();
                var cr = Connect();
                if (cr != CompletionCode.Success)
                {
                    return false;
                }
            }


            return true;
        }
        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            // Like DeleteConnection, it starts from a fresh download. Null means the file could
            // not be read, so nothing is written.
            connections = GetConnections();

            if (connections == null)
            {
                return false;
            }

            var l = connections.ToList();

            // With a null connection, the current remote list is serialized and uploaded
            // unchanged.
            if (connection != null)
            {
                ManageConnections(l, connection);
            }

            var data = WriteXml(l.ToArray());

            if (string.IsNullOrEmpty(data))
            {
                return false;
            }

            var remoteFile = GetFileDirectory + Path.GetFileName(Filename);

            var action = client.Upload(Encoding.UTF8.GetBytes(data), remoteFile);
            var ansa = WaitUntilActionCompleted(action);

            return ansa?.Result?.Result == CompletionCode.Success;
        }
        public bool ShouldSerializeFtpConnection()
        {
            return FtpConnection != null;
        }

        /// <summary>
        /// Replaces the stored copy of a connection and appends the new one at the end. First the
        /// same object is removed. For an RDPSession, the last other RDPSession entry is also
        /// removed, because the loop keeps overwriting sessionIndex. Then the last entry with the
        /// same ID is removed. Example: saving session S3 into [A, S1, B, S2] removes S2 and gives
        /// [A, S1, B, S3].
        /// </summary>
        private static void ManageConnections(List<Connection> connectionsList, Connection connection)
        {
            var sessionIndex = -1;
            var index = -1;

            connectionsList.Remove(connection);

            if (connection.ConnectionType == ConnectionType.RDPSession)
            {
                foreach (var conn in connectionsList)
                {
                    if (conn.ConnectionType == ConnectionType.RDPSession)
                    {
                        sessionIndex = connectionsList.IndexOf(conn);
                    }
                }
            }

            if (sessionIndex != -1)
            {
                connectionsList.RemoveAt(sessionIndex);
            }
            
            foreach (var conn in connectionsList)
            {
                if (conn.ID == connection.ID)
                {
                    index = connectionsList.IndexOf(conn);
                }
            }
            
            if (index != -1)
            {
                connectionsList.RemoveAt(index);
            }

            connectionsList.Add(connection);
        }

        #endregion
        private string GetFileDirectory
        {
            get
            {
                var directory = Path.GetDirectoryName(Filename)?.Trim(new char[] { '/', '\\' }).Replace('\\', '/') ?? string.Empty;

                if (!isConnected)
                {
                    return directory;
                }

                // When connected, the example becomes "/home/u/", ready to have the file name
                // appended. The callers that build remote paths run only after GetConnections has
                // confirmed a connection.
                return directory.EnsureLeadingSlash().EnsureTraillingSlash().Replace("\\", "/");
            }
        }
        #region Client events
        /// <summary>
        /// Lists the handles being waited on. They are written by WaitUntilActionCompleted and by
        /// the client's Completed event, so all access goes through currentActionsLock.
        /// </summary>
        private readonly List<SFTPAction> currentActions = new List<SFTPAction>();
        private readonly object currentActionsLock = new object();
        /// <summary>
        /// Holds results whose handle was not yet registered when OnCompleted ran. They are claimed
        /// and removed by WaitUntilActionCompleted.
        /// </summary>
        private readonly List<SftpResult> earlyResults = new List<SftpResult>();

        /// <summary>
        /// Created by Connect and used by the prompt methods to show dialogs while the connect wait
        /// is blocked.
        /// </summary>
        private Core.InterruptibleResetEvent resetEvent;
        private SftpClient client;
        private Connection[] connections;
        /// <summary>
        /// Changed only by OnConnected and OnDisconnected.
        /// </summary>
        private bool isConnected;

        private void InitializeClient()
        {
            // With no settings the client stays null, and the following Connect then fails through
            // its catch.
            if (FtpConnection == null)
            {
                return;
            }

            client = new SftpClient();
            
            // The event handlers are attached before any connect, so no Connected or Completed
            // event can be missed.
            client.Completed += OnCompleted;
            client.Connected += OnConnected;
            client.Disconnected += OnDisconnected;
            client.SshServerAuthentication += OnSshServerAuthentication;

            if (LogEnabled)
            {
                client.VerboseLevel = (short)Verbose;
                client.Log += OnLog;
            }

            client.Host = FtpConnection.Host;
            client.Port = FtpConnection.Port;
            client.User = FtpConnection.UserName;
            // A blank password is not set, which leaves authentication to the key or the prompts.
            if (!string.IsNullOrWhiteSpace(FtpConnection.Password)) 
                client.Password = SecretStringUtils.FromString(FtpConnection.Password);
            

            SetPrivateKey();
            

            if (!FtpConnection.UseProxy)
            {
                return;
            }

            client.ProxyHost = FtpConnection.ProxyUrl;
            client.ProxyPort = FtpConnection.ProxyPort;
            client.ProxyUser = FtpConnection.ProxyUserName;
            if (!String.IsNullOrWhiteSpace(FtpConnection.ProxyPassword))
            {
                client.ProxyPassword = SecretStringUtils.FromString(FtpConnection.ProxyPassword);
            }
            switch (FtpConnection.ProxyType)
            {
                case FtpProxyType.UsingHost:
                    client.ProxyType = ProxyType.SocksTransparent;
                    // A zero proxy port becomes 80 for each proxy type listed. Example: Socks5
                    // with port 0 connects to the proxy on port 80. Other proxy types keep
                    // ProxyPort unchanged and no ProxyType is set.
                    client.ProxyPort = FtpConnection.ProxyPort == 0 ? 80 : FtpConnection.ProxyPort;
                    break;
                case FtpProxyType.HttpProxy:
                    client.ProxyType = ProxyType.Http;
                    client.ProxyPort = FtpConnection.ProxyPort == 0 ? 80 : FtpConnection.ProxyPort;
                    break;
                case FtpProxyType.Socks4:
                    client.ProxyType = ProxyType.Socks4;
                    client.ProxyPort = FtpConnection.ProxyPort == 0 ? 80 : FtpConnection.ProxyPort;
                    break;
                case FtpProxyType.Socks5:
                    client.ProxyType = ProxyType.Socks5;
                    client.ProxyPort = FtpConnection.ProxyPort == 0 ? 80 : FtpConnection.ProxyPort;
                    break;
            }

        }

        private void OnCompleted(object sender, EventArgs e)
        {
            // Goes through client.CompletedTransfers each time the event fires and gives each
            // result to every waiting action with the same ID.
            foreach (var result in client.CompletedTransfers)
            {
                lock (currentActionsLock)
                {
                    // A result that comes before its action is added is kept for that action.
                    if (!currentActions.Any(x => x.Id == result.Id))
                    {
                        earlyResults.Add(result);
                    }

                    currentActions.Where(x => x.Id == result.Id).ForEach((x) => { x.Result = result;});
                }
                if (result.Result != CompletionCode.Success)
                {
                    // Failures are only logged here. The waiting caller sees the non-Success code
                    // in the result.
                    LogManager.LogSilentError("SFTP Error - " + result.Result, true);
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
            if (!LogEnabled || String.IsNullOrEmpty(LogPath))
                return;
            // Each line gets a local date and time prefix before it is appended to LogPath.
            string text = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] " + message;
            LogManager.LogToFile(LogPath, text);
        }

        private Daldevel.Protocols.SshServerAuthenticationResponse OnSshServerAuthentication(object sender, SshServerAuthenticationCode code,
            string fingerprint)
        {
            var text = UIResources.lblItIsPossibleThatTheHostKeyHasBeenChanged+ " " +  UIResources.lblTheFingerprintSentByTheRemoteHostIs + " " + fingerprint;
            // Cancel is the starting value, so the connection is refused unless the dialog sets
            // another choice.
            var response = Daldevel.Protocols.SshServerAuthenticationResponse.Cancel;
            
            ThreadManager.Invoke(()=> {

                var dr = UIManager.ShowYesNoCancelMessage(null, text, UIResources.lblResume, UIResources.butResumeAndRememberServer, UIResources.lblCancel);
                                
                // Yes (Resume) accepts this time only, No (Resume and remember server) asks the
                // client to remember the host, and any other result cancels.
                if (dr == System.Windows.Forms.DialogResult.Yes)
                {
                    response = Daldevel.Protocols.SshServerAuthenticationResponse.Accept;
                }
                else

                if (dr == System.Windows.Forms.DialogResult.No)
                {
                    response = Daldevel.Protocols.SshServerAuthenticationResponse.Remember;
                }
                else
                {
                    response = Daldevel.Protocols.SshServerAuthenticationResponse.Cancel;
                }
            });
            return response;            

        }
        #endregion

        private void SetPrivateKey()
        {
            var info = FtpConnection.ToPrivateKey();

            // A null key or the None type leaves the client without a key, so only the password is
            // used.
            if (info == null || info.PrivateKeyType == PrivateKeyType.None)
            {
                return;
            }

            var password = info.PrivateKeyPassPhrase;
            var key = info.PrivateKeyData;

            if (info.PrivateKeyType == PrivateKeyType.File)
            {
                try
                {
                    // For File keys, the file text replaces the inline data. A read failure is
                    // logged and the inline PrivateKeyData stays in use.
                    key = File.ReadAllText(info.PrivateKeyFileName);
                }
                catch (Exception e)
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(e);
                }
            }

            // When prompting is enabled, the typed passphrase replaces the stored one.
            if (FtpConnection.PrivateKeyPromptForPassPhrase)
            {
                password = PromptPrivateKeyPassphrase(key);
            }

            client.SshKeyData = key;
            client.SshKeyPassword = SecretStringUtils.FromString(password);
        }

        /// <summary>
        /// Pairs a client operation handle with its result. Result is set from the Completed event,
        /// which the polling loop in WaitUntilActionCompleted watches.
        /// </summary>
        private class SFTPAction
        {
            public SFTPAction(nint action)
            {
                Id = action;
            }
            public nint Id { get; private set; }
            public SftpResult Result { get; set; }
        }
        private SFTPAction WaitUntilActionCompleted(nint action)
        {
            // A zero handle means the client did not start the operation. Callers treat the null
            // return as failure.
            if (action == nint.Zero)
            {
                return null;
            }

            var sftpAction = new SFTPAction(action);

            lock (currentActionsLock)
            {
                currentActions.Add(sftpAction);
                // Claiming any early result under the same lock as the registration closes the gap
                // in which a result could arrive between the two steps.
                sftpAction.Result = earlyResults.FirstOrDefault(x => x.Id == action);
                earlyResults.Remove(sftpAction.Result);
            }

            int iterations = 0;
            // iterations grows by 100 for each 100 ms sleep, so the 10,000 cap gives about 100
            // polls, roughly 10 seconds.
            while (sftpAction.Result == null && iterations < 10000)
            {
                iterations = iterations + 100;
                Task.Delay(100).Wait();
            }

            lock (currentActionsLock)
            {
                // The action is returned even after a timeout, with a null Result, which every
                // caller reads as failure.
                currentActions.Remove(sftpAction);
            }

            return sftpAction;
        }

        #endregion
    }

}
