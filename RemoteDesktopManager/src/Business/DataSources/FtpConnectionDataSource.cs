/*
 * Stores a list of connections as one XML file on an FTP server, reached directly, through an SSH
 * tunnel or through a proxy. Initialize builds the client from the FtpConnection settings, then
 * connects and waits for the Connected or Disconnected event. Reading lists the file's directory,
 * downloads the file by its listed size and parses it. Saving and deleting first re-read the whole
 * list, change it in memory and upload the whole file again. Each client call returns an action
 * handle, and WaitUntilActionCompleted polls until OnCompleted attaches the matching result; the
 * lists of pending actions and early results are shared under one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Daldevel.Drawing;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Core;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	[Serializable]
	[System.Xml.Serialization.XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
	public class FtpConnectionDataSource : BaseXmlConnectionDataSource
	{
		/// <summary>
		/// Actions that a caller is waiting on, matched by handle against results that arrive in
		/// OnCompleted.
		/// </summary>
		private readonly List<FTPAction> currentActions = new List<FTPAction>();
		/// <summary>
		/// Guards both currentActions and earlyResults, because OnCompleted and the waiting caller
		/// use them together.
		/// </summary>
		private readonly object currentActionsLock = new object();
		/// <summary>
		/// Results that arrived before WaitUntilActionCompleted registered their action; each is
		/// claimed by handle and then removed.
		/// </summary>
		private readonly List<FtpResult> earlyResults = new List<FtpResult>();
		public FtpConnectionDataSource()
		{
			FtpConnection = new Business.FtpConnection();
			// The FTP default port, used unless the loaded settings replace it.
			FtpConnection.Port = 21;
		}

		private InterruptibleResetEvent resetEvent;

		private FtpClient client;

		/// <summary>
		/// The most recently read list; GetConnections, SaveConnection and DeleteConnection
		/// overwrite it each time.
		/// </summary>
		private Connection[] connections;

		public override Image DashboardImageLarge
		{
			get { return ImageResources.GetSvgLargeImage(SvgNames.Ftp, ImagePaletteType.ModernLight); }
		}

		public override DataSourceCategory DataSourceCategory
		{
			get { return DataSourceCategory.FileSystem; }
		}

		public override DataSourceType DataSourceType
		{
			get { return DataSourceType.Ftp; }
		}

		public override DataSourceUsage DataSourceUsage
		{
			get { return DataSourceUsage.Default; }
		}

		public string Filename { get; set; }

		public FtpConnection FtpConnection { get; set; }

		public override bool IsDeprecated
		{
			get { return true; }
		}

		public override bool IsRemoved
		{
			get { return true; }
		}

		public bool LogEnabled { get; set; }

		public string LogPath { get; set; }

		public override bool SupportMasterKey
		{
			get { return true; }
		}

		public override string SvgName
		{
			get { return SvgNames.Ftp; }
		}

		public override string TypeName
		{
			get { return BusinessResources.DataSourceType_FTP; }
		}

		public override Image ImageLarge
		{
			get { return ImageResources.GetSvgLargeImage(SvgNames.Ftp, ImagePaletteType.ModernDark); }
		}

		public override Image ImageSmall
		{
			get { return ImageResources.GetSvgSmallImage(SvgNames.Ftp, ImagePaletteType.ModernDark); }
		}

		private static void LoadLibrary()
		{
		}

		/// <summary>
		/// Set only by OnConnected and OnDisconnected; Connect and GetConnections read it to decide
		/// whether the session is usable.
		/// </summary>
		private bool isConnected;

		private CompletionCode Connect()
		{
			try
			{
				// Event handlers run in the order they were added, so OnConnected (added in
				// InitializeClient) sets isConnected before this handler releases the wait.
				if (isConnected) return CompletionCode.Success;

				resetEvent = new InterruptibleResetEvent();

				EventHandler handler = (sender, e) => { resetEvent.Set(); };

				client.Connected += handler;
				client.Disconnected += handler;

				var result = client.Connect();

				using (new WaitProgressHandler(string.Format(MsgResources.ConnectingToX, ConnectionManager.DataSource.Name)))
				{
					// Blocks for up to 60 seconds until either event fires; the password callbacks
					// below can interrupt this wait to show a dialog.
					resetEvent.WaitOne(60000);
				}

				client.Connected -= handler;
				client.Disconnected -= handler;

				// A timeout and a Disconnected event both leave isConnected false, so both are
				// reported as Timeout whatever Connect returned.
				if (!isConnected) return CompletionCode.Timeout;

				return result;
			}
			catch
			{
				return CompletionCode.ProtocolError;
			}
		}

		/// <summary>
		/// Shows the passphrase dialog only while a connect wait exists; returns null when there is
		/// none or the dialog is canceled.
		/// </summary>
		private SecretString OnNeedKeyPassword(object sender)
		{
			SecretString password = null;

			if (resetEvent != null)
			{
				resetEvent.Interrupt(() =>
				{
					var result = UIService.ShowPrivateKeyPassphrase(client.SshKeyData, client.Host);
					if (!result.Canceled)
						password = SecretStringUtils.FromString(result.Passphrase);
				});
			}

			return password;
		}

		/// <summary>
		/// Returns null when no connect wait exists or the entered password is empty.
		/// </summary>
		private SecretString OnNeedPassword(object sender)
		{
			SecretString password = null;

			if (resetEvent != null)
			{
				resetEvent.Interrupt(() =>
				{
                    var result = UIService.ShowLoginPassword();
                    if (!string.IsNullOrEmpty(result))
                        password = SecretStringUtils.FromString(result);
                });
			}
			
			return password;
		}

		private SecretString OnNeedProxyPassword(object sender)
		{
			SecretString password = null;

			if (resetEvent != null)
			{
				resetEvent.Interrupt(() =>
				{
					var result = UIService.ShowLoginPassword(UIResources.gbProxyPassword);
					if (!string.IsNullOrEmpty(result))
						password = SecretStringUtils.FromString(result);
				});
			}

			return password;
		}

		/// <summary>
		/// Uses the connect wait when one exists; otherwise, as on the first Initialize before
		/// Connect has created it, the dialog runs through ThreadManager. The passphrase is
		/// returned even if the dialog was canceled.
		/// </summary>
		private string PromptPrivateKeyPassphrase(string privateKey)
		{
			string password = null;

			if (resetEvent != null)
			{
				resetEvent.Interrupt(() =>
				{
					var result = UIService.ShowPrivateKeyPassphrase(privateKey, FtpConnection.Host);
					password = result.Passphrase;
				});
			}
			else
			{
				ThreadManager.Invoke(() =>
				{
					var result = UIService.ShowPrivateKeyPassphrase(privateKey, FtpConnection.Host);
					password = result.Passphrase;
				}, false);
			}

			return password;
		}

		public int Verbose { get; set; }

		private string GetFileDirectory
		{
			get
			{
				// Takes the directory part of Filename, trims slashes at both ends and turns
				// backslashes into forward slashes, e.g. "backups\conn.xml" gives "backups".
				var fileDir = StringUtils.NullToEmpty(Path.GetDirectoryName(Filename)).Trim('/', '\\').Replace('\\', '/');
				// When connected, an empty directory means the server's home directory. A relative
				// path starting with '.' keeps no leading slash ("./data" gives "./data/"), and
				// any other path becomes absolute ("backups" gives "/backups/"). When not
				// connected, the trimmed directory is returned without slashes.
				return isConnected
					? string.IsNullOrWhiteSpace(fileDir)
						? client.HomeDir
						: StringUtils.EnsureTraillingSlash(
							StringUtils.EnsureLeadingString(fileDir, fileDir[0] == '.' ? string.Empty : "/")).Replace("\\", "/")
					: fileDir;
			}
		}

		public override void Assign(BaseConnectionDataSource dataSource)
		{
			base.Assign(dataSource);

			var source = dataSource as FtpConnectionDataSource;
			if (source == null) return;

			// Copies this instance's settings onto the given data source; FtpConnection is cloned
			// so the two do not share one settings object.
			source.Filename = Filename;
			source.LogEnabled = LogEnabled;
			source.LogPath = LogPath;
			source.Verbose = Verbose;
			source.FtpConnection = FtpConnection.Clone();
		}

		/// <summary>
		/// Removes every entry with the same ID and rewrites the whole file; returns true only when
		/// the upload reports Success.
		/// </summary>
		public override bool DeleteConnection(Connection connection)
		{
			// Works on a fresh download, so the file is rewritten from the server's current list,
			// not from the cached one.
			connections = GetConnections();
			if (connections == null) return false;

			var indexToDelete = new List<int>();
			var connectionList = connections.ToList();

			foreach (Connection connectionElement in connectionList)
			{
				var index = -1;

				if (connection.ID == connectionElement.ID)
				{
					index = connectionList.IndexOf(connectionElement);
				}

				if (index != -1)
				{
					indexToDelete.Add(index);
				}
			}

			// Removing from the highest index down keeps the lower indices valid, e.g. matches at
			// 1 and 3 remove 3 first, then 1.
			foreach (var i in indexToDelete.OrderByDescending(x => x))
			{
				connectionList.RemoveAt(i);
			}

			var content = WriteXml(connectionList.ToArray());
			// An empty serialization result stops the upload, so the server file is not replaced
			// by nothing.
			if (string.IsNullOrEmpty(content))
				return false;

			var filename = GetFileDirectory + Path.GetFileName(Filename);
			var actionId = client.Upload(Encoding.UTF8.GetBytes(content), filename);

			var res = WaitUntilActionCompleted(actionId);
			return res?.Result != null && res.Result.Result == CompletionCode.Success;
		}

		public override Connection[] GetConnections(ConnectionEngine engine = null)
		{
			// Null, not an empty array, means not connected or not downloaded; SaveConnection relies on this to
			// avoid uploading an empty list.
			if (client == null || !isConnected) return null;

			var action = client.List(GetFileDirectory);
			var code = WaitUntilActionCompleted(action);

			if (code?.Result?.List == null || code.Result.Result != CompletionCode.Success) return null;

			// verify file exists
			var file = code.Result.List.FirstOrDefault(x => x.Name == Path.GetFileName(Filename));

			// A zero-size file is read as an empty list and is not downloaded.
			if (file.Size == 0) return Array.Empty<Connection>();

			// The buffer is sized from the directory listing; the download fills it in place.
			var data = new byte[file.Size];
			var downFilename = GetFileDirectory + Path.GetFileName(Filename);
			var downActionId = client.Download(downFilename, data);
			var downResult = WaitUntilActionCompleted(downActionId);
			if (downResult?.Result == null || downResult.Result.Result != CompletionCode.Success) return null;

			// A buffer that is empty or still all zero bytes after the download is treated as an
			// empty list rather than parsed.
			if (data.Length == 0 || data.All(x => x == (byte)0)) return Array.Empty<Connection>();

			connections = ReadXml(Encoding.UTF8.GetString(data));
			return connections;
		}

		public override bool Initialize()
		{
			if (!base.Initialize())
				return false;

			LoadLibrary();

			// The client is built and connected only once per instance; later calls succeed
			// without reconnecting.
			if (client == null)
			{
				InitializeClient();
				if (Connect() == CompletionCode.Success) return true;
				return false;
			}
			
			return true;
		}

		public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
		{
			connections = GetConnections();
			// A failed read returns false before any upload, so a list that could not be
			// downloaded never overwrites the file.
			if (connections == null) return false;
			var connectionsList = connections.ToList();

			// A null connection still rewrites the file with the list as it was read.
			if (connection != null)
				ManageConnections(connectionsList, connection);

			var content = WriteXml(connectionsList.ToArray());
			if (string.IsNullOrEmpty(content)) return false;

			var filename = GetFileDirectory + Path.GetFileName(Filename);
			var actionId = client.Upload(Encoding.UTF8.GetBytes(content), filename);

			var res = WaitUntilActionCompleted(actionId);
			return res?.Result != null && res.Result.Result == CompletionCode.Success;
		}

		public bool ShouldSerializeFtpConnection()
		{
			return FtpConnection != null;
		}

		/// <summary>
		/// Replaces or adds one connection in the list. Only one ExitCommand entry is kept: when
		/// the new connection is one, the last other ExitCommand entry is removed. Then the last
		/// remaining entry with the same ID is removed, and the connection is appended at the end.
		/// For example, [A, B(id 5), C] saved with a new id-5 connection becomes [A, C, new].
		/// </summary>
		private static void ManageConnections(List<Connection> connectionsList, Connection connection)
		{
			var existingToolFtp = -1;
			var existing = -1;

			// Removes the entry equal to the new connection, if any, before the index searches
			// below.
			connectionsList.Remove(connection);

			if (connection.ConnectionType == ConnectionType.ExitCommand)
			{
				foreach (Connection connectionElement in connectionsList)
				{
					if (connectionElement.ConnectionType == ConnectionType.ExitCommand)
					{
						existingToolFtp = connectionsList.IndexOf(connectionElement);
					}
				}
			}

			if (existingToolFtp != -1)
				connectionsList.RemoveAt(existingToolFtp);


			foreach (var connectionElement in connectionsList.Where(connectionElement => connectionElement.ID == connection.ID))
				existing = connectionsList.IndexOf(connectionElement);

			if (existing != -1)
				connectionsList.RemoveAt(existing);

			connectionsList.Add(connection);
		}

		private void InitializeClient()
		{
			if (FtpConnection == null) return;

			client = new FtpClient();

			client.Completed += OnCompleted;
			client.Connected += OnConnected;
			client.Disconnected += OnDisconnected;
			client.SshServerAuthentication += OnSshServerAuthentication;

            // With logging on, Verbose is applied first, but the later assignment from
            // FtpConnection.VerboseLevel replaces it.
            if (LogEnabled)
			{
				client.IsCommandReplyLogEnabled = LogEnabled;
				client.VerboseLevel = (short)Verbose;
				client.Log += OnLog;
			}

			client.Host = FtpConnection.Host;
			client.Port = FtpConnection.Port;
			client.User = FtpConnection.UserName;
			if (!string.IsNullOrWhiteSpace(FtpConnection.Password))
				client.Password = SecretStringUtils.FromString(FtpConnection.Password);

			client.VerboseLevel = (short)FtpConnection.VerboseLevel;

			// SSH tunnelling takes precedence over the plain proxy settings, and only this path
			// loads a private key.
			if (FtpConnection.UseFtpOverSsh)
			{
				client.ProxyHost = FtpConnection.FtpSshHost;
				client.ProxyUser = FtpConnection.FtpSshUserName;
				var securedPassword = SecretStringUtils.FromString(FtpConnection.FtpSshPassword);
				client.ProxyPassword = securedPassword;
				// A port of 0 falls back to 22 for the SSH hop.
				client.ProxyPort = FtpConnection.FtpSshPort == 0 ? 22 : FtpConnection.FtpSshPort;
				client.ProxyType = ProxyType.Ssh2;
				SetPrivateKey();
			}
			else if (FtpConnection.UseProxy)
			{
				client.ProxyHost = FtpConnection.ProxyUrl;
				client.ProxyPort = FtpConnection.ProxyPort;
				client.ProxyUser = FtpConnection.ProxyUserName;
				if (!string.IsNullOrWhiteSpace(FtpConnection.ProxyPassword))
					client.ProxyPassword = SecretStringUtils.FromString(FtpConnection.ProxyPassword);

				// For every listed proxy type a port of 0 falls back to 80; any other type leaves
				// the client's proxy type as it was, while the host and port are still set.
				switch (FtpConnection.ProxyType)
				{
					case FtpProxyType.Socks5:
						client.ProxyType = ProxyType.Socks5;
						client.ProxyPort = FtpConnection.ProxyPort == 0 ? 80 : FtpConnection.ProxyPort;
						break;
					case FtpProxyType.Http:
						client.ProxyType = ProxyType.Http;
						client.ProxyPort = FtpConnection.ProxyPort == 0 ? 80 : FtpConnection.ProxyPort;
						break;
					case FtpProxyType.Socks4:
						client.ProxyType = ProxyType.Socks4;
						client.ProxyPort = FtpConnection.ProxyPort == 0 ? 80 : FtpConnection.ProxyPort;
						break;
					case FtpProxyType.Socks4a:
						client.ProxyType = ProxyType.Socks4A;
						client.ProxyPort = FtpConnection.ProxyPort == 0 ? 80 : FtpConnection.ProxyPort;
						break;
					default:
						break;
				}
			}
		}

		private void OnCompleted(object sender, EventArgs e)
		{
			// One event can carry several finished transfers; each is matched to a waiting action
			// by its handle.
			var actions = client.CompletedTransfers;
			foreach (var result in actions)
			{
				lock (currentActionsLock)
				{
					// A result that comes before its action is added is kept for that action.
					if (!currentActions.Any(x => x.Id == result.Id))
						earlyResults.Add(result);

					currentActions.Where(x => x.Id == result.Id).ForEach(x => { x.Result = result; });
				}
				// Failures are only logged here; the caller sees the code through the returned
				// action.
				if (result.Result != CompletionCode.Success)
				{
					LogManager.LogSilentError("FTP Error - " + result.Result.ToString());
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
			if (!LogEnabled || string.IsNullOrEmpty(LogPath))
				return;

			// Each line is prefixed with the local date and time.
			var msg = $"[{DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}] {message}";
			LogManager.LogToFile(LogPath, msg);
		}

		private SshServerAuthenticationResponse OnSshServerAuthentication(object sender, SshServerAuthenticationCode code,
			string fingerprint)
		{
			var message = UIResources.lblItIsPossibleThatTheHostKeyHasBeenChanged + " " + UIResources.lblTheFingerprintSentByTheRemoteHostIs + " " + fingerprint;
			// Refusing is the default, so the connection is refused unless the dialog returns Yes
			// or No.
			var response = SshServerAuthenticationResponse.RefuseOnceAndClose;

			ThreadManager.Invoke(() =>
			{
				// The dialog's second button accepts and stores the server key, so DialogResult.No
				// maps to AcceptAndRemember, not to a refusal.
				var result = UIManager.ShowYesNoCancelMessage(null, message, UIResources.lblResume,
					UIResources.butResumeAndRememberServer, UIResources.lblCancel);

				if (result == DialogResult.Yes)
					response = SshServerAuthenticationResponse.AcceptOnce;
				else if (result == DialogResult.No)
					response = SshServerAuthenticationResponse.AcceptAndRemember;
				else response = SshServerAuthenticationResponse.RefuseOnceAndClose;
			}, false);
			
			return response;
		}

		private void SetPrivateKey()
		{
			var privateKeyObj = FtpConnection.ToPrivateKey();

			if (privateKeyObj == null || privateKeyObj.PrivateKeyType == PrivateKeyType.None) return;

			string privateKeyPass = privateKeyObj.PrivateKeyPassPhrase;
			string privateKeyData = privateKeyObj.PrivateKeyData;
			// For a key file, a read failure is logged and the stored PrivateKeyData is used
			// instead.
			if (privateKeyObj.PrivateKeyType == PrivateKeyType.PrivateKeyFile)
			{
				try
				{
					privateKeyData = File.ReadAllText(privateKeyObj.PrivateKeyFileName);
				}
				catch (Exception ex)
				{
					LogManager.LogSilentErrorWithoutErrorHandling(ex);
				}
			}

			// When prompting is on, the entered passphrase replaces the stored one.
			if (FtpConnection.PrivateKeyPromptForPassPhrase)
			{
				privateKeyPass = PromptPrivateKeyPassphrase(privateKeyData);
			}

			client.SshKeyData = privateKeyData;
			client.SshKeyPassword = SecretStringUtils.FromString(privateKeyPass);
		}

		/// <summary>
		/// Returns null for a zero handle. Otherwise it returns the action, whose Result stays null
		/// when no result arrived within the wait; callers must check it.
		/// </summary>
		private FTPAction WaitUntilActionCompleted(IntPtr action)
		{
			if (action == IntPtr.Zero)
				return null;
			var temp = new FTPAction(action);
			lock (currentActionsLock)
			{
				currentActions.Add(temp);
				// Claims a result that OnCompleted stored before this action was registered, so a
				// fast completion is not lost.
				temp.Result = earlyResults.FirstOrDefault(x => x.Id == action);
				earlyResults.Remove(temp.Result);
			}

			var i = 0;
			// The counter adds 100 for each 100 ms delay and stops at 10000, giving a wait of
			// about 10 seconds.
			while (temp.Result == null && i < 10000)
			{
				Task.Delay(100).Wait();
				i += 100;
			}

			lock (currentActionsLock)
			{
				// Deregistering stops later results for this handle from being attached; such
				// results go to earlyResults instead.
				currentActions.Remove(temp);
			}

			return temp;
		}

		/// <summary>
		/// Pairs an action handle from the client with the result that OnCompleted assigns to it.
		/// </summary>
		private class FTPAction
		{
			public FTPAction(IntPtr action)
			{
				Id = action;
			}

			public IntPtr Id { get; private set; }

			public FtpResult Result { get; set; }
		}
	}
}
