/*
 * Keeps one FTP client session for reading and writing a single remote file given by FilePath.
 * Connect configures the client from an FtpConnection and blocks on an event until the Connected
 * or Disconnected handler fires. After that, each public operation starts a client task,
 * GetProtocolResult polls the task to completion and ValidateCommandResult judges the result.
 * FileModifiedDate holds the remote timestamp of the last download; GetConnections and
 * NeedsRefresh compare against it. Uploads, disconnection and download failures clear it, so the
 * next check downloads again.
 */
using System.Collections.Concurrent;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DaldevelProtocols.ClientBuilders;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Debug = System.Diagnostics.Debug;
using DialogResult = System.Windows.Forms.DialogResult;
using Environment = System.Environment;
using Path = System.IO.Path;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public class FtpDataSourceSession
	{
		#region Constants

		/// <summary>
		/// Upper bound in milliseconds on polling one task. With the 200 ms interval below, that is
		/// at most 100 polls, about 20 seconds.
		/// </summary>
		private const int MAX_TIMEOUT_DELAY_FOR_PROTOCOL_RESULT = 20000;

		private const int PEEK_TRANSFER_PROGRESS_INTERVAL = 200;
		#endregion Constants

		#region Variables

		/// <summary>
		/// Starts unsignaled. Each Set from a connection handler releases the single WaitOne in
		/// Connect, and the event then resets itself.
		/// </summary>
		private readonly AutoResetEvent connectionWaitHandle = new(false);

		private IDaldevelProtocolsClient client;

		private string defaultHomeDir;

		private string fileName;

		private FtpConnection ftpConnection;

		private bool isConnected;

		#endregion Variables

		#region Properties


		public FtpDataSourceSession()
		{
			client = new FtpClient();
			client.Connected += OnConnected;
			client.Disconnected += OnDisconnected;
			client.SshServerAuthentication += OnSshServerAuthenticationHandler;
		}

		public byte[] DownloadedItem { get; set; }
		public DateTime? FileModifiedDate { get; private set; }
		/// <summary>
		/// Caches the name on first read: FilePath "/data/list.xml" gives "list.xml". Once cached,
		/// later FilePath changes do not alter it.
		/// </summary>
		public string FileName => fileName = string.IsNullOrEmpty(fileName) ? Path.GetFileName(FilePath) : fileName;
		public string FilePath { get; set; }
		public bool PasswordPromptCanceled { get; private set; }
		/// <summary>
		/// Uses FilePath's directory when there is one, passed through IncludeTraillingSlash. For a
		/// bare name such as "list.xml" GetDirectoryName is empty, so the home directory recorded
		/// by OnConnected is used instead, which needs a prior connection.
		/// </summary>
		private string FileDirectory => !string.IsNullOrEmpty(Path.GetDirectoryName(FilePath))
			? Daldevel.Utils.FileUtils.IncludeTraillingSlash(Path.GetDirectoryName(FilePath)!)
			: Daldevel.Utils.FileUtils.IncludeTraillingSlash(this.defaultHomeDir);
		/// <summary>
		/// Joins directory and cached name: "/data/" and "list.xml" give "/data/list.xml".
		/// </summary>
		private string FullFilePath => Path.Combine(FileDirectory, FileName);

		#endregion Properties

		#region Methods

		public CompletionCode Connect(FtpConnection ftpConn)
		{
			// Cleared on every attempt so a cancel from an earlier prompt does not carry over.
			PasswordPromptCanceled = false;

			if (isConnected)
			{
				// An existing session is reused, without building a new client, as long as the
				// ping service reports an active connection.
				if (!PingService.HasActiveInternetConnection)
					return CompletionCode.ERROR_INTERNET_CONNECTION_RESET;

				return CompletionCode.RDM_OK;
			}

			ftpConnection = ftpConn;

			FtpNativeClientBuilder builder = new FtpNativeClientBuilder(ftpConn);
			this.client = builder.ProtocolConnection((FtpClient)this.client);

			// Cleared before connecting, so an earlier Set cannot release the wait below while a
			// Connected or Disconnected raised during Connect still does.
			this.connectionWaitHandle.Reset();
			var connectStatus = this.client.Connect();
			// Only OK and CONNECTING lead on to the wait; any other code is returned without
			// waiting.
			if (connectStatus != CompletionCode.RDM_OK && connectStatus != CompletionCode.RDM_CONNECTING)
				return connectStatus;

			// Wait for OnConnected and OnDisconnected events
			this.connectionWaitHandle.WaitOne();

			// The wait has no timeout, so Connect gets here only after one of the handlers ran;
			// isConnected tells which one.
			if (isConnected) return CompletionCode.RDM_OK;

			// A failed connection is reported as a reset when no network is available. Otherwise
			// the client's own disconnection reason is passed on.
			if (!PingService.IsNetworkAvailable)
				return CompletionCode.ERROR_INTERNET_CONNECTION_RESET;

			return this.client.DisconnectionReason;
		}

		/// <summary>
		/// Lists the directory and finds the entry whose name equals FileName. It downloads that
		/// entry only when its timestamp differs from FileModifiedDate; an unchanged file leaves
		/// DownloadedItem as it was and still returns true.
		/// </summary>
		public bool GetConnections()
		{
			try
			{
				var taskId = this.client.List(FileDirectory);
				var result = GetProtocolResult(taskId, MAX_TIMEOUT_DELAY_FOR_PROTOCOL_RESULT);
				// With the flag set, a failed listing raises an exception rather than returning
				// false.
				if (!ValidateCommandResult(result, true)) return false;

				foreach (var fileOrFolder in result.GetList())
				{
					if (fileOrFolder.Name != FileName) continue;

					// A null date means no successful download since it was last cleared, for
					// example after connecting, uploading or a failure, so the file is fetched.
					if (FileModifiedDate == null || FileModifiedDate.Value != fileOrFolder.LastModified)
					{
						// The buffer is sized from the listed entry size, and the download fills
						// it in place.
						byte[] ByteContent = new byte[fileOrFolder.Size];

						var downloadTaskId = ((FtpClient)this.client).Download(FullFilePath, ByteContent);
						result = GetProtocolResult(downloadTaskId, MAX_TIMEOUT_DELAY_FOR_PROTOCOL_RESULT);

						// The null-conditional check treats a task that gave no result as a
						// failure. Clearing the date makes the next call try again.
						if (result?.Result != CompletionCode.RDM_OK)
						{
							FileModifiedDate = null;

							return false;
						}

						DownloadedItem = ByteContent;
						FileModifiedDate = fileOrFolder.LastModified;
					}

					return true;
				}

				// If there is no file, that's fine. The user may have not saved anything yet.
				DownloadedItem = new byte[0];

				// No matching entry counts as success with an empty buffer; FileModifiedDate is
				// left as it was.
				return true;
			}
			catch (Exception ex)
			{
				// Exceptions, including those from ValidateCommandResult, clear the date, are
				// logged, then reach the caller.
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
				// Being offline counts as needing a refresh.
				if (!PingService.HasActiveInternetConnection)
					return true;

				// List only single file
				var taskId = this.client.List(FullFilePath);
				var result = GetProtocolResult(taskId, MAX_TIMEOUT_DELAY_FOR_PROTOCOL_RESULT);
				if (!ValidateCommandResult(result)) return true;

				var files = result.GetList();
				// An empty listing means there is no remote file, so there is nothing newer to
				// fetch.
				if (!files.Any()) return false;

				var file = files[0];

				// Only the first listed entry is compared: a stored date equal to the listed one
				// returns false.
				return FileModifiedDate == null || FileModifiedDate.Value != file.LastModified;
			}
			catch (Exception e)
			{
				// Any failure is logged and reported as needing a refresh.
				LogManager.LogDebug("Exception: " + e, DebugLevel.Error);
				return true;
			}
		}

		public bool SaveConnection(byte[] byteArray)
		{
			try
			{
				var taskId = ((FtpClient)client).Upload(byteArray, FullFilePath);

				var result = GetProtocolResult(taskId, MAX_TIMEOUT_DELAY_FOR_PROTOCOL_RESULT);

				return ValidateCommandResult(result);
			}
			catch (Exception e)
			{
				LogManager.LogSilentError(e);
				return false;
			}
			finally
			{
				// Runs after success and failure alike, so the next NeedsRefresh returns true and
				// the next GetConnections downloads the file again.
				FileModifiedDate = null;
			}
		}


		/// <summary>
		/// On Cancel, sets PasswordPromptCanceled, disconnects the client and returns an empty
		/// secret instead of the dialog value.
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
		/// Polls every PEEK_TRANSFER_PROGRESS_INTERVAL ms until progress reports completion, the
		/// client returns no progress, or the summed delay reaches maxTimeoutDelay. A limit of
		/// 20000 allows 100 sleeps.
		/// </summary>
		private IDaldevelProtocolsResult GetProtocolResult(IntPtr taskId, int maxTimeoutDelay = 5000)
		{
			ITransferProgress? transferProgress = new FtpClient.TransferProgress();

			for (int delay = 0; transferProgress != null && !transferProgress.Completed && delay < maxTimeoutDelay; delay += FtpDataSourceSession.PEEK_TRANSFER_PROGRESS_INTERVAL)
			{
				Thread.Sleep(FtpDataSourceSession.PEEK_TRANSFER_PROGRESS_INTERVAL);
				transferProgress = this.client.PeekTransferProgress(taskId);
			}

			IDaldevelProtocolsResult? result = this.client.GetCompletedTransfer(taskId);

			// A task with no completed result is aborted and null is returned; callers treat null
			// as failure.
			if (result == null)
				this.client.Abort(taskId);

			return result!;
		}

		private void OnConnected(object sender, EventArgs e)
		{
			// The home directory is captured before the wait is released, so FileDirectory can
			// fall back on it as soon as Connect returns.
			this.isConnected = true;
			this.defaultHomeDir = client.HomeDir;
			this.connectionWaitHandle.Set();
		}

		private void OnDisconnected(object sender, EventArgs eventArgs)
		{
			isConnected = false;
			// Clearing the date makes the first GetConnections after a reconnection download the
			// file again.
			FileModifiedDate = null;
			this.connectionWaitHandle.Set();
		}

		private SshServerAuthenticationResponse OnSshServerAuthenticationHandler(object sender, SshServerAuthenticationCode code, string fingerprint)
		{
			DialogResult ret = UIService.ShowGenericModalMessageDialog(
				UIResources.gbNewFingerprint,
				string.Format(MsgResources.SSHCheckFingerPrintWarning, ((SftpClient)this.client).ProxyHost, fingerprint),
				DialogType.CancelNeutralOk,
				new[] { UIResources.lblCancel, UIResources.lblNo, UIResources.lblYes });

			// Maps three dialog results onto fingerprint responses; any other result gives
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
				// A failed result while disconnected raises NetworkErrorException carrying the
				// disconnection reason, but only when the flag is set; otherwise execution falls
				// through.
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
						// The message carries the completion code's name, and code 450 adds a hint
						// to check the path.
						error += result.Result.ToString();

						// Source: https://tools.ietf.org/html/rfc959#page-41
						if (result.Result == CompletionCode.FTP_ERROR_450)
							error += Environment.NewLine + MsgResources.ErrorTryingToDownloadTheFilePleaseMakeSureThePathExistsAndIsCorrect;
					}

					throw new Exception(MsgResources.UnableToLoadTheData + Environment.NewLine + Environment.NewLine + error);
				}

				// Without the flag, every failure, null included, is simply false.
				return false;
			}

			return true;
		}
		#endregion Methods
	}
}
