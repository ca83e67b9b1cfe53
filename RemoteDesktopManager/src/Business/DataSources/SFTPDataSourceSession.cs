/*
 * Keeps one SFTP client session on Android for reading and writing a single remote file at
 * FilePath. Connect configures the client through a builder and blocks until the Connected or
 * Disconnected handler signals. Each later operation starts a client task that GetProtocolResult
 * polls to completion and ValidateCommandResult checks. Downloads go through a fresh folder in the
 * app cache, whose file is read into DownloadedItem before the folder is deleted. FileModifiedDate
 * records the remote timestamp of the last download; uploads, disconnection and failures clear it
 * to force a new download.
 */
using Android.Accounts;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DaldevelProtocols.ClientBuilders;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using DialogResult = System.Windows.Forms.DialogResult;
using Environment = System.Environment;
using Path = System.IO.Path;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public class SFTPDataSourceSession
	{
		#region Constants

		/// <summary>
		/// 20000 ms with 200 ms sleeps gives at most 100 polls per task.
		/// </summary>
		private const int MAX_TIMEOUT_DELAY_FOR_PROTOCOL_RESULT = 20000;

		private const int PEEK_TRANSFER_PROGRESS_INTERVAL = 200;
		#endregion Constants

		#region Variables

		/// <summary>
		/// Signaled only by the connection handlers; auto-reset clears it again as the wait in
		/// Connect returns.
		/// </summary>
		private readonly AutoResetEvent connectionWaitHandle = new(false);

		private IDaldevelProtocolsClient client;

		private string defaultHomeDir;

		private string fileName;

		private FtpConnection ftpConnection;

		private bool isConnected;

		#endregion Variables

		#region Properties

		public SFTPDataSourceSession()
		{
			client = new SftpClient();
			client.Connected += OnConnected;
			client.Disconnected += OnDisconnected;
			client.SshServerAuthentication += OnSshServerAuthenticationHandler;
		}

		public byte[] DownloadedItem { get; set; }
		public DateTime? FileModifiedDate { get; private set; }
		/// <summary>
		/// The name is cached once derived: FilePath "/backup/list.xml" fixes it to "list.xml" for
		/// the rest of the session.
		/// </summary>
		public string FileName => fileName = string.IsNullOrEmpty(fileName) ? Path.GetFileName(FilePath) : fileName;
		public string FilePath { get; set; }
		public bool PasswordPromptCanceled { get; private set; }
		/// <summary>
		/// A FilePath without a directory part resolves to the home directory captured in
		/// OnConnected, so it depends on a successful connect.
		/// </summary>
		private string FileDirectory => !string.IsNullOrEmpty(Path.GetDirectoryName(FilePath))
			? Daldevel.Utils.FileUtils.IncludeTraillingSlash(Path.GetDirectoryName(FilePath)!)
			: Daldevel.Utils.FileUtils.IncludeTraillingSlash(this.defaultHomeDir);
		private string FullFilePath => Path.Combine(FileDirectory, FileName);

		#endregion Properties

		#region Methods

		public CompletionCode Connect(FtpConnection ftpCon)
		{
			// Reset on every call, including when an existing connection is reused.
			PasswordPromptCanceled = false;

			if (isConnected)
			{
				if (!PingService.HasActiveInternetConnection)
					return CompletionCode.ERROR_INTERNET_CONNECTION_RESET;

				return CompletionCode.RDM_OK;
			}

			ftpConnection = ftpCon;


			SftpClientBuilder builder = new(ftpCon);
			// The client returned by the builder replaces the field and is used for every later
			// task.
			this.client = builder.ProtocolConnection((SftpClient)this.client);

			// Cleared before connecting, so an earlier Set cannot release the wait below while a
			// Connected or Disconnected raised during Connect still does.
			this.connectionWaitHandle.Reset();
			var connectStatus = this.client.Connect();
			// Only OK or CONNECTING proceed to the wait; any other code returns at once.
			if (connectStatus != CompletionCode.RDM_OK && connectStatus != CompletionCode.RDM_CONNECTING)
				return connectStatus;

			// Wait for OnConnected and OnDisconnected events
			this.connectionWaitHandle.WaitOne();

			// The wait is untimed. Once it returns, isConnected tells whether OnConnected or
			// OnDisconnected ran.
			if (isConnected) return CompletionCode.RDM_OK;

			if (!PingService.IsNetworkAvailable)
				return CompletionCode.ERROR_INTERNET_CONNECTION_RESET;

			// With a network present, the client's own disconnection reason explains the failure.
			return this.client.DisconnectionReason;
		}

		public bool GetConnections()
		{
			try
			{
				// Lists FileDirectory and scans its entries for the one named FileName.
				var taskId = this.client.List(FileDirectory);
				var result = GetProtocolResult(taskId, MAX_TIMEOUT_DELAY_FOR_PROTOCOL_RESULT);
				// Passing true makes a failed listing throw instead of returning false.
				if (!ValidateCommandResult(result, true)) return false;

				foreach (var fileOrFolder in result.GetList())
				{
					if (fileOrFolder.Name != FileName) continue;

					// Fetches only when no download has succeeded since the date was last cleared,
					// or when the remote timestamp changed.
					if (FileModifiedDate == null || FileModifiedDate.Value != fileOrFolder.LastModified)
					{
						var androidCacheDir = Android.App.Application.Context.CacheDir!.AbsolutePath;
						var remoteDownloadFile = Guid.NewGuid().ToString();
						// A new GUID for each download gives a folder that no other download
						// shares.
						string cacheFolderPath = Path.Combine(androidCacheDir, remoteDownloadFile);
						if (!System.IO.Directory.Exists(cacheFolderPath))
							System.IO.Directory.CreateDirectory(cacheFolderPath);

						// Downloads in file mode into the folder; the file is then read back from
						// inside it under FileName.
						var downloadTaskId = ((SftpClient)this.client).Download(FullFilePath, cacheFolderPath, TransferMode.File);
						result = GetProtocolResult(downloadTaskId, MAX_TIMEOUT_DELAY_FOR_PROTOCOL_RESULT);

						// A null result from a timed-out task fails here too, and clearing the
						// date forces a retry.
						if (result?.Result != CompletionCode.RDM_OK)
						{
							FileModifiedDate = null;
							return false;
						}

						DownloadedItem = System.IO.File.ReadAllBytes(Path.Combine(cacheFolderPath, FileName));

						// The date is recorded only after the bytes were read, and the temporary
						// folder is then removed.
						FileModifiedDate = fileOrFolder.LastModified;
						Daldevel.Utils.FileUtils.DeleteDirectory(cacheFolderPath);
					}

					return true;
				}

				// If there is no file, that's fine. The user may have not saved anything yet.
				DownloadedItem = new byte[0];

				// A missing remote file is not an error: the item becomes an empty array and the
				// stored date is kept.
				return true;
			}
			catch (Exception ex)
			{
				// Clears the date and logs before rethrowing, so the caller still sees the
				// exception.
				FileModifiedDate = null;
				LogManager.LogSilentError(ex);
				throw;
			}
		}

		/// <summary>
		/// Returns whether we need a refresh or not, if no internet it returns true
		/// </summary>
		public bool NeedsRefresh()
		{
			try
			{
				// Without internet the answer is always true, with no server round trip.
				if (!PingService.HasActiveInternetConnection)
					return true;

				// List only single file
				var taskId = this.client.List(FullFilePath);
				var result = GetProtocolResult(taskId, MAX_TIMEOUT_DELAY_FOR_PROTOCOL_RESULT);
				// A failed or timed-out listing also counts as needing a refresh.
				if (!ValidateCommandResult(result)) return true;

				var files = result.GetList();
				// No entry means no remote file yet, so nothing newer exists.
				if (!files.Any()) return false;

				var file = files[0];

				// Refresh is needed when nothing was downloaded or the first entry's timestamp
				// differs from the stored one.
				return FileModifiedDate == null || FileModifiedDate.Value != file.LastModified;
			}
			catch (Exception e)
			{
				// Exceptions are logged at error level and treated as needing a refresh.
				LogManager.LogDebug("Exception: " + e, DebugLevel.Error);
				return true;
			}
		}

		public bool SaveConnection(byte[] byteArray)
		{
			try
			{
				// The upload targets FullFilePath, the same path that NeedsRefresh lists and
				// GetConnections downloads.
				var taskId = ((SftpClient)client).Upload(byteArray, FullFilePath);

				var result = GetProtocolResult(taskId, MAX_TIMEOUT_DELAY_FOR_PROTOCOL_RESULT);

				// Without the flag, a failed upload returns false instead of throwing.
				return ValidateCommandResult(result);
			}
			catch (Exception e)
			{
				LogManager.LogSilentError(e);
				return false;
			}
			finally
			{
				// Clearing the date in finally means any save, even a failed one, makes the next
				// read download again.
				FileModifiedDate = null;
			}
		}

		/// <summary>
		/// Cancelling the prompt also drops the connection and marks PasswordPromptCanceled for the
		/// caller.
		/// </summary>
		SecretString GetPassword(string title, string labelDescription)
		{
			SecretString passwordArgument;
			var ret = UIService.ShowSecureValuePromptDialog(title, labelDescription, out passwordArgument);
			if (ret == DialogResult.Cancel)
			{
				PasswordPromptCanceled = true;
				this.client.Disconnect();
				return SecretStringUtils.FromString(String.Empty);
			}

			return passwordArgument;
		}

		/// <summary>
		/// Sleeps 200 ms between progress peeks. It stops early when the transfer completes or the
		/// client returns no progress, and stops at maxTimeoutDelay otherwise.
		/// </summary>
		private IDaldevelProtocolsResult GetProtocolResult(IntPtr taskId, int maxTimeoutDelay = 5000)
		{
			ITransferProgress transferProgress = new FtpClient.TransferProgress();

			for (int delay = 0; transferProgress is { Completed: false } && delay < maxTimeoutDelay; delay += PEEK_TRANSFER_PROGRESS_INTERVAL)
			{
				Thread.Sleep(PEEK_TRANSFER_PROGRESS_INTERVAL);
				transferProgress = this.client.PeekTransferProgress(taskId);
			}

			IDaldevelProtocolsResult result = this.client.GetCompletedTransfer(taskId);

			// If the transfer has not completed, the task is aborted and null flows back to the
			// caller.
			if (result == null)
				this.client.Abort(taskId);

			return result;
		}

		private void OnConnected(object? sender, EventArgs e)
		{
			this.isConnected = true;
			// The home directory is stored before Set, so Connect's caller can already rely on it.
			this.defaultHomeDir = client.HomeDir;
			this.connectionWaitHandle.Set();
		}

		private void OnDisconnected(object? sender, EventArgs eventArgs)
		{
			isConnected = false;
			// Dropping the date ensures a download after the next successful connect.
			FileModifiedDate = null;
			this.connectionWaitHandle.Set();
		}

		private SshServerAuthenticationResponse OnSshServerAuthenticationHandler(object? sender, SshServerAuthenticationCode code, string fingerprint)
		{
			DialogResult ret = UIService.ShowGenericModalMessageDialog(
				UIResources.gbNewFingerprint,
				String.Format(MsgResources.SSHCheckFingerPrintWarning, ((SftpClient)this.client).ProxyHost, fingerprint),
				DialogType.CancelNeutralOk,
				new[] { UIResources.lblCancel, UIResources.lblNo, UIResources.lblYes });

			// Maps three dialog results to fingerprint responses; any other result returns
			// NotDefine.
			switch (ret)
			{
				case DialogResult.Neutral: return (SshServerAuthenticationResponse)SshServerAuthenticationResponseExternal.TrustFingerPrintPermanently;
				case DialogResult.Cancel: return (SshServerAuthenticationResponse)SshServerAuthenticationResponseExternal.rejectPermanently;
				case DialogResult.Ok: return (SshServerAuthenticationResponse)SshServerAuthenticationResponseExternal.TrustFingerPrintTemporary;
			}

			return SshServerAuthenticationResponse.NotDefine;
		}

		private bool ValidateCommandResult(IDaldevelProtocolsResult result, bool showMessageOrRaiseExceptionOnInvalidResult = false)
		{
			if (result == null || result.Result != CompletionCode.RDM_OK)
			{
				// While disconnected, a failure with the flag set throws NetworkErrorException
				// carrying the client's disconnection reason.
				if (!this.isConnected)
					if (showMessageOrRaiseExceptionOnInvalidResult)
						throw new NetworkErrorException(MsgResources.UnableToLoadTheData + Environment.NewLine + Environment.NewLine + this.client.DisconnectionReason.ToString());

				if (showMessageOrRaiseExceptionOnInvalidResult)
				{
					string error = String.Empty;

					if (result == null)
					{
						error += CompletionCode.ERROR_UNEXPECTED.ToString();
					}
					else
					{
						// The completion code's name goes into the message, plus a path hint for
						// code 450.
						error += result.Result.ToString();

						// Source: https://tools.ietf.org/html/rfc959#page-41
						if (result.Result == CompletionCode.FTP_ERROR_450)
							error += Environment.NewLine + MsgResources.ErrorTryingToDownloadTheFilePleaseMakeSureThePathExistsAndIsCorrect;
					}

					throw new Exception(MsgResources.UnableToLoadTheData + Environment.NewLine + Environment.NewLine + error);
				}

				// Without the flag, any failure, a null result included, returns false.
				return false;
			}

			return true;
		}
		#endregion Methods
	}
}
