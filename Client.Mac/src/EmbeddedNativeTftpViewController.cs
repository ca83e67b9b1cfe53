/*
 * Runs an embedded TFTP session view for macOS. The user picks local files or a folder, by
 * browsing or by dragging from the local file explorer, and starts uploads or downloads through a
 * TftpClient. Each transfer is keyed by the IntPtr id the client returns: the id maps to its
 * command details in a dictionary and to a row in the transfer view. Client events for progress,
 * completion, logging and trust prompts arrive through handlers that do their UI work via
 * Kernel.UIService.Invoke. Log lines go into a locked queue that a 100 ms timer drains into the
 * log text view. Initialize starts that timer, and Disconnecting stops it and aborts all
 * transfers.
 */
using Foundation;
using System;
using AppKit;
using System.Linq;
using Client;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager {
	[Register("EmbeddedNativeTftpViewController")]
	public partial class EmbeddedNativeTftpViewController : BaseEmbeddedViewController
	{
		/// <summary>
		/// Filled by OnLog, OnCompleted and the disconnect handler and drained by Timer_Elapsed, so
		/// every access takes this queue's lock.
		/// </summary>
		readonly Queue<string> logQueue = new Queue<string>();
		/// <summary>
		/// Attached and started in Initialize, stopped and disposed in Disconnecting; the instance
		/// also serves as the lock guarding the disconnecting flag and timer restarts.
		/// </summary>
		readonly System.Timers.Timer timer = new System.Timers.Timer(100);

		TftpClient tftp;

		string localFile;
		string localFolder;
		string remoteFile;
		/// <summary>
		/// Once true, Timer_Elapsed stops restarting the timer and closed-connection messages are
		/// no longer queued.
		/// </summary>
		bool disconnecting;
		/// <summary>
		/// Maps a client transfer id to its command details; the button handlers add an entry when
		/// a transfer starts, and OnCompleted removes it when the result comes back.
		/// </summary>
		Dictionary<IntPtr, ProtocolsCommandDetails> transfers = new Dictionary<IntPtr, ProtocolsCommandDetails>();

		public EmbeddedNativeTftpViewController (IntPtr handle) : base (handle) {}

		/// <summary>The view (EmbeddedNativeTftpView) loads on first use, as a nib named for it does.</summary>
		public EmbeddedNativeTftpViewController (EmbeddedConnectionResult embeddedConnectionResult) : base(nameof(EmbeddedNativeTftpView))
		{
			// A direct cast, so a non-null window of another type throws InvalidCastException,
			// whereas the container below becomes null through "as".
			EmbeddedContainingWindow = (AppUIEditorTabControllerItem)embeddedConnectionResult?.EmbeddedContainingWindow;
			EmbeddedContainer = embeddedConnectionResult?.EmbeddedContainer as IFormConnectionContainer;
			ConnectionResult = embeddedConnectionResult;
			Connection = embeddedConnectionResult?.Connection;
			// The client for the entry's server (its FTP settings' host and port), its events on
			// this view's handlers.
			tftp = new TftpClient { Host = Connection?.Ftp.Host, Port = Connection?.Ftp.Port ?? 0 };
			tftp.Completed += OnCompleted;
			tftp.Disconnected += tftp_OnConnectionClosed;
			tftp.FileExist += OnFileExists;
			tftp.Log += OnLog;
			tftp.Progress += tftp_OnTransferProgress;
			tftp.SshServerAuthentication += tftp_OnUntrustedSshServer;
			tftp.SslCertificateVerify += tftp_OnUntrustedSslCertificate;
		}

		public new EmbeddedNativeTftpView View => (EmbeddedNativeTftpView) base.View;

		/// <summary>
		/// The WillChangeValue/DidChangeValue pair raises key-value notifications so bindings on
		/// "localFile" refresh; it holds one or more paths joined by newlines.
		/// </summary>
		[Export("localFile")]
		string LocalFile
		{
			get { return localFile; }
			set
			{
				WillChangeValue("localFile");
				localFile = value;
				DidChangeValue("localFile");
			}
		}

		/// <summary>
		/// Holds a single folder path, the destination for downloads.
		/// </summary>
		[Export("localFolder")]
		string LocalFolder
		{
			get { return localFolder; }
			set
			{
				WillChangeValue("localFolder");
				localFolder = value;
				DidChangeValue("localFolder");
			}
		}

		/// <summary>
		/// Read by the download button as the remote path to fetch.
		/// </summary>
		[Export("remoteFile")]
		string RemoteFile
		{
			get { return remoteFile; }
			set
			{
				WillChangeValue("remoteFile");
				remoteFile = value;
				DidChangeValue("remoteFile");
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			hvHeaderView.Image = ImageResources.SessionTFTPLarge;

			hvHeaderView.Title = BusinessResources.ConnectionType_TFtp;

			// Both drop targets accept only the local explorer's drag type: a download drop sets
			// LocalFolder, and an upload drop sets LocalFile.
			downloadDragView.ValidateDragContent += OnValidateDownloadDrag;
			downloadDragView.Drop += outerOrLocalDrop;

			downloadDragView.RegisterForDraggedTypes (new [] { feLocalFileExplorer.DragUTI });

			uploadDragView.ValidateDragContent += OnValidateDownloadDrag;
			uploadDragView.Drop += uploadOrLocalDrop;

			uploadDragView.RegisterForDraggedTypes (new [] { feLocalFileExplorer.DragUTI });

			trTransfers.OnAbort += OnAbortTransfer;

			svMain.Delegate = new SplitViewDelegate(this);

			// With the reply log disabled the panel leaves the view tree, yet OnLog still queues
			// lines and Timer_Elapsed still appends them to txtLogs.
			if (Connection != null)
			{
				if (!Connection.Ftp.CommandReplyLogEnabled)
				{
					pnlLogs.RemoveFromSuperview();
				}
			}
		}

		public override bool Connect()
		{
			// Any completion code other than Ok reports failure.
			return tftp.Connect() == CompletionCode.Ok;
		}

		/// <summary>
		/// The flag is set as the timer is stopped, so a running log pass does not start it again,
		/// and the timer is unhooked and released while the view shuts down.
		/// </summary>
		public override void Disconnecting()
		{
			base.Disconnecting();

			lock (timer)
			{
				disconnecting = true;
				timer.Stop();
			}

			timer.Elapsed -= Timer_Elapsed;
			timer.Dispose();

			// Runs after the timer is torn down, so no further log drains occur while transfers
			// are being aborted.
			tftp.AbortAll();
		}

		public FileExistsResponse OnFileExists(object sender, string args)
		{					
			DialogResult result = DialogResult.Cancel;

			// The result is read right after Invoke, so it reflects the dialog only if Invoke runs
			// the delegate before returning.
			Kernel.UIService.Invoke(() => result = Kernel.UIService.ShowConfirmationMessageWithButtonYesAll(MsgResources.ThisFileAlreadyExistsDoYouWantToOverwiteIt));

			if (result == DialogResult.OK)
				return FileExistsResponse.FILE_EXISTS_OVERWRITE_ALL;
			else if (result == DialogResult.Cancel)
				return FileExistsResponse.FILE_EXISTS_OVERWRITE;
			else if (result == DialogResult.None)
				return FileExistsResponse.Skip;

			return FileExistsResponse.FILE_EXISTS_OVERWRITE; 
		}

		public void OnLog(object sender, LogType type, string message)
		{
			// Prefixes and terminates each line, e.g. "Connected" becomes "[LOG]:Connected" plus
			// Environment.NewLine, and a message that already ends with a newline gets no second
			// one.
			lock (logQueue)
				logQueue.Enqueue("[LOG]:" + (message.EndsWith(Environment.NewLine, StringComparison.Ordinal) ? message : message + Environment.NewLine));

			if (Connection != null)
			{
				if (Connection.Ftp.LogToFile)
				{
					if (!String.IsNullOrEmpty(Connection.Ftp.LogPath))
					{
						// The file line carries the date, the time and the raw message without the
						// [LOG] prefix, and is written only when file logging is on and a path is
						// set.
						string log = string.Format("{0} {1} {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), message);
						LogManager.LogToFile(Connection.Ftp.LogPath, log);
					}
				}
			}
		}

		protected override void Initialize()
		{
			base.Initialize();
			// The timer is hooked here rather than in the constructor; Disconnecting undoes both
			// steps.
			timer.Elapsed += Timer_Elapsed;
			timer.Start();
		}

		protected void OnCompleted(object sender, EventArgs e)
		{
			IDaldevelProtocolsResult[] transfers = tftp.GetCompletedTransfers();

			for (int i = 0; i < transfers.Length; i++)
			{
				var current = transfers[i];

				// Queues a line such as "[COMMAND] Result [Ok" followed by a newline.
				lock (this.logQueue)
					this.logQueue.Enqueue("[COMMAND] Result [" + current.Result.ToString() + Environment.NewLine);

				ProtocolsCommandDetails commandDetails = null;
				if (this.transfers.ContainsKey(current.Id))
				{
					commandDetails = this.transfers[current.Id];
				}

				bool success = this.transfers.Remove(current.Id);

				if (current.Result != CompletionCode.Ok)
				{
					// For a failed rename, the node's name is reset to the Target stored with the
					// command.
					if (current.Id != IntPtr.Zero)
					{
						if (current.DaldevelProtocolsCommandType == ResultType.Rename && commandDetails != null)
						{
							if (commandDetails.Node != null)
							{
								Kernel.UIService.Invoke(() => commandDetails.Node.SetName(commandDetails.Target, false));
							}
						}
					}
				}

				// Results with a zero id, or with ids this view never recorded, stop here; only
				// tracked transfers update their rows.
				if (current.Id == IntPtr.Zero || commandDetails == null)
					continue;
				
				switch (current.DaldevelProtocolsCommandType)
				{
					case ResultType.Download:

						// Download rows complete only for Copyto commands, which is what the
						// download button records.
						if (commandDetails.NextCommand == ProtocolsCommandDetails.CommandType.Copyto)
						{
							TransferView.Transfer transfer = trTransfers.Transfers.FirstOrDefault(x => (IntPtr)x.ID == current.Id);

							if (transfer != null)
								Kernel.UIService.Invoke(() => transfer.Complete(current.Result.ToCompletionStatus()));

							// A trailing slash is trimmed except on the root, e.g. "/Users/me/"
							// becomes "/Users/me" and "/" stays, so the explorer finds the folder
							// node and refreshes it to show the downloaded file.
							var node = feLocalFileExplorer.GetNodeFromPath(commandDetails.Target.Length > 1 ? commandDetails.Target.TrimEnd ('/') : commandDetails.Target);

							if (node != null)
							{
								Kernel.UIService.Invoke(node.RefreshChildren);
							}
						}
						break;

					case ResultType.Upload:
						
						// Uploads only complete their row, because their destination is remote and
						// no local folder needs refreshing.
						TransferView.Transfer transfer2 = trTransfers.Transfers.FirstOrDefault(x => (IntPtr)x.ID == current.Id);

						if (transfer2 != null)
							Kernel.UIService.Invoke(() => transfer2.Complete (current.Result.ToCompletionStatus()));

						break;
				}
			}
		}

		void AddTransfer(IntPtr id, ProtocolsCommandDetails commandDetails)
		{
			string from = string.Empty;
			string to = string.Empty;
			
			if (commandDetails.Download)
			{
				from = commandDetails.Target;
				// Multiple sources appear in one column, e.g. {"a.txt","b.txt"} becomes
				// "a.txt|b.txt".
				to = string.Join("|", commandDetails.Sources);
			}
			else
			{
				 from = string.Join("|", commandDetails.Sources);
				 to   = commandDetails.Target;
			}
			
			trTransfers.AddTransfer(id, from, to, commandDetails.Download);
		}

		bool outerOrLocalDrop (NSDraggingInfo sender)
		{
			NSData data = sender.DraggingPasteboard.GetDataForType (feLocalFileExplorer.DragUTI);

			if (data != null)
			{
				// The pasteboard data must unarchive to an NSArray of NSString paths; anything
				// else refuses the drop.
				NSArray obj = NSKeyedUnarchiver.UnarchiveObject(data) as NSArray;

				if (obj == null)
					return false;

				var files = obj.ToManagedArray<NSString>().Select(o => o.ToString ()).ToArray();

				if (files != null && files.Length > 0)
				{
					// Only the first dragged path is used, since the download target is a single
					// folder.
					LocalFolder = files [0];
					return true;
				}
			}
			return false;
		}

		bool uploadOrLocalDrop (NSDraggingInfo sender)
		{
			NSData data = sender.DraggingPasteboard.GetDataForType (feLocalFileExplorer.DragUTI);
			if (data != null)
			{
				NSArray obj = NSKeyedUnarchiver.UnarchiveObject (data) as NSArray;
				if (obj == null)
					return false;
				string[] files = obj.ToManagedArray<NSString>().Select(o => o.ToString ()).ToArray();

				if (files != null && files.Length > 0)
				{
					// Joined with newlines because the upload button splits LocalFile on '\n'.
					LocalFile = string.Join ("\n", files);
					return true;
				}
			}
			return false;
		}

		void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Stopping the timer for the whole drain keeps ticks from overlapping, so two threads
			// never dequeue from the shared queue at once; the finally block restarts it even when
			// a UI update throws, unless the view is disconnecting.
			this.timer.Stop();
			try
			{
				while (true)
				{
					string msg;
					lock (logQueue)
					{
						if (logQueue.Count == 0)
							break;
						// Only the dequeue holds the lock; the UI update runs outside it so
						// producers are not blocked while text is appended.
						msg = logQueue.Dequeue();
					}

					// msg is declared inside the loop, so each closure captures its own message
					// rather than a shared variable.
					Kernel.UIService.Invoke(() =>
					{
						this.txtLogs.Editable = true;
						var fileRead = new NSAttributedString(msg, attributes: NSDictionary.FromObjectAndKey(NSColor.ControlText, AppkitConstants.NSForegroundColorAttributeName));

						((NSMutableAttributedString)this.txtLogs.TextStorage).Append(fileRead);

						this.txtLogs.Editable = false;
						// Scrolls to the end so the newest line stays visible.
						this.txtLogs.ScrollRangeToVisible(new NSRange(this.txtLogs.String.Length, 0));
					});
					
				}
			}
			finally
			{
				lock (this.timer)
				{
					if (!this.disconnecting)
						this.timer.Start();
				}
			}
		}

		void tftp_OnConnectionClosed(object sender, EventArgs e)
		{
			if (!disconnecting)
			{
				lock (logQueue)
					logQueue.Enqueue(string.Format("Connection closed: [{0}]({1})\n", (int)tftp.DisconnectionReason, tftp.DisconnectionReason));
			}
		}

		SecretString tftp_OnProxyAuthenticationrequired(object sender)
		{
			string password = string.Empty;

			Kernel.UIService.Invoke(() => password = Kernel.UIService.ShowLoginPassword());

			return password.ToSecretString();
		}

		SecretString tftp_OnProxyCredentialrequired(object sender)
		{
			string password = string.Empty;

			Kernel.UIService.Invoke(() => password = Kernel.UIService.ShowLoginPassword(UIResources.FrmLoginProxyPassword_WizardTitle));

			return password.ToSecretString();
		}

		void tftp_OnTransferProgress(object sender, IntPtr id, ulong progress, ulong fileSize)
		{
			// Progress for ids without a row in the transfer view is ignored.
			TransferView.Transfer transfer = trTransfers.Transfers.FirstOrDefault(x => (IntPtr)x.ID == id);

			if (transfer != null)
			{
				Kernel.UIService.Invoke(() =>
				{
					transfer.Progress = progress;
					transfer.Size = fileSize;
				});
			}
		}

		SshServerAuthenticationResponse tftp_OnUntrustedSshServer(object sender, SshServerAuthenticationCode code, string serverFingerPrint)
		{
			SshServerAuthenticationResponse result = SshServerAuthenticationResponse.Cancel;

			Kernel.UIService.Invoke(() =>
			{
				
				var serverMismatchViewController = new ServerMismatchViewController(tftp.Host, tftp.Port, serverFingerPrint);

				// Any result other than OK rejects the server; otherwise the RememberServer choice
				// picks a permanent or a one-time authorization.
				if (DialogHelper.RunSheetForController(serverMismatchViewController) != DialogResult.OK)
				{
					result = SshServerAuthenticationResponse.Cancel;
					return;
				}

				// Remember result
				if (serverMismatchViewController.RememberServer)
				{
					result = SshServerAuthenticationResponse.AuthorizeAndRemember;
					return;
				}

				result = SshServerAuthenticationResponse.AuthorizeOneTime;
			});

			return result;
		}

		SslCertificateVerifyResponse tftp_OnUntrustedSslCertificate(object sender, SslCertificateVerifyCode code, X509Certificate x509Certificate)
		{
			// Stays at abort unless the sheet returns OK, and the AlwaysTrust choice then picks
			// remember or one-time.
			SslCertificateVerifyResponse result = SslCertificateVerifyResponse.SSL_CERTIFICATE_ABORT;

			Kernel.UIService.Invoke(() =>
			{
				
				var untrustedViewController = new UntrustedCertificateViewController(x509Certificate);

				if (DialogHelper.RunSheetForController(untrustedViewController) != DialogResult.OK)
				{
					result = SslCertificateVerifyResponse.SSL_CERTIFICATE_ABORT;
					return;
				}

				// Remember result
				if (untrustedViewController.AlwaysTrust)
				{
					result = SslCertificateVerifyResponse.SSL_CERTIFICATE_REMEMBER;
					return;
				}

				result = SslCertificateVerifyResponse.SSL_CERTIFICATE_ONE_TIME;
			});

			return result;
		}

		void OnAbortTransfer(TransferView.Transfer obj)
		{
			if (obj == null)
				return;

			tftp.Abort(obj.ID);
		}

		NSDragOperation OnValidateDownloadDrag(NSDraggingInfo sender)
		{
			NSData data = sender.DraggingPasteboard.GetDataForType(feLocalFileExplorer.DragUTI);

			// Offers a copy for any drag carrying the explorer type; both drop targets use this
			// check.
			if (data != null)
				return NSDragOperation.Copy ;
			
			return NSDragOperation.None;
		}

		private class SplitViewDelegate : NSSplitViewDelegate
		{
			private readonly EmbeddedNativeTftpViewController _controller;

			public SplitViewDelegate(EmbeddedNativeTftpViewController controller)
			{
				_controller = controller;
			}

			public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
			{
				// Returns false for the pane containing svBottom, so when svMain resizes, that
				// pane keeps its size and the other pane absorbs the change.
				return !view.Subviews.Contains(_controller.svBottom);
			}
		}


	}
}
