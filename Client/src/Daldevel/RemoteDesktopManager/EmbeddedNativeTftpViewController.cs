/*
 * A macOS embedded view controller for a TFTP session. The user picks local files, a local folder
 * and a remote file through key-value bound properties, then the upload and download actions start
 * transfers on _tftpClient. Each non-zero id that a transfer call returns becomes a key in
 * _commands and a row in the transfer list. OnCompleted later matches finished results back to
 * those entries to close rows and refresh the local explorer. Log text from several callbacks goes
 * into a concurrent queue, which a timer drains onto the log text view between Initialize and
 * Disconnecting.
 */
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Client;
using Daldevel.Drawing;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Connectors;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

// ReSharper disable PossibleNullReferenceException
// ReSharper disable UseObjectOrCollectionInitializer
// ReSharper disable PossibleInvalidOperationException
// ReSharper disable LocalizableElement
// ReSharper disable InlineOutVariableDeclaration

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedNativeTftpViewController")]
    public partial class EmbeddedNativeTftpViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Connect, every upload, download and abort, and the completion and progress lookups go
        /// through this client; it identifies transfers by the IntPtr ids it returns.
        /// </summary>
        private TftpClient _tftpClient;
        /// <summary>
        /// Holds one or more local paths joined with "\n"; butUploadClick splits them back on that
        /// character.
        /// </summary>
        private string _localFile;
        private string _localFolder;
        private string _remoteFile;
        /// <summary>
        /// Written under the lock on _logTimer, and LogTimerElapsed reads it under the same lock
        /// before restarting, so once it is set the timer stays stopped; OnTransportDisconnected
        /// reads it to drop the disconnect message during a requested disconnect.
        /// </summary>
        private bool _disconnecting;
        /// <summary>
        /// Concurrent because OnLog, OnCompleted and OnTransportDisconnected enqueue from the
        /// threads that raise them while LogTimerElapsed dequeues on the timer thread.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentQueue<string> _logQueue = new System.Collections.Concurrent.ConcurrentQueue<string>();
        /// <summary>
        /// Ticks every 100 ms once Initialize starts it; each tick moves all queued log text into
        /// txtLogs.
        /// </summary>
        private readonly System.Timers.Timer _logTimer = new System.Timers.Timer(100);
        /// <summary>
        /// Maps a transfer id to the command details recorded when the transfer started; entries
        /// are added by the upload and download actions and removed in OnCompleted.
        /// </summary>
        private readonly Dictionary<IntPtr, ProtocolsCommandDetails> _commands = new Dictionary<IntPtr, ProtocolsCommandDetails>();

        public EmbeddedNativeTftpViewController(IntPtr handle) : base(handle)
        {
        }

        public EmbeddedNativeTftpViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, "EmbeddedNativeTftpView")
        {
        }

        public new EmbeddedNativeTftpView View => (EmbeddedNativeTftpView)base.View;

        /// <summary>
        /// Raising WillChangeValue and DidChangeValue around the write lets Cocoa bindings on
        /// "localFile" see the new value; writing _localFile directly would leave bound controls
        /// showing the old text.
        /// </summary>
        [Export("localFile")]
        private string _localFileBinding
        {
            get => _localFile;
            set
            {
                // ReSharper disable once ExplicitCallerInfoArgument
                WillChangeValue("localFile");
                _localFile = value;
                // ReSharper disable once ExplicitCallerInfoArgument
                DidChangeValue("localFile");
            }
        }

        /// <summary>
        /// Same notification pattern as _localFileBinding, for the "localFolder" key.
        /// </summary>
        [Export("localFolder")]
        private string _localFolderBinding
        {
            get => _localFolder;
            set
            {
                // ReSharper disable once ExplicitCallerInfoArgument
                WillChangeValue("localFolder");
                _localFolder = value;
                // ReSharper disable once ExplicitCallerInfoArgument
                DidChangeValue("localFolder");
            }
        }

        /// <summary>
        /// Same notification pattern, for the "remoteFile" key; the download action reads the
        /// backing field.
        /// </summary>
        [Export("remoteFile")]
        private string _remoteFileBinding
        {
            get => _remoteFile;
            set
            {
                // ReSharper disable once ExplicitCallerInfoArgument
                WillChangeValue("remoteFile");
                _remoteFile = value;
                // ReSharper disable once ExplicitCallerInfoArgument
                DidChangeValue("remoteFile");
            }
        }

        [Outlet]
        private DragDestinationView downloadDragView { get; set; }

        [Outlet]
        private FileExplorerView feLocalFileExplorer { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSView pnlLogs { get; set; }

        [Outlet]
        private NSSplitView svBottom { get; set; }

        [Outlet]
        private NSSplitView svMain { get; set; }

        [Outlet]
        private TransferView trTransfers { get; set; }

        [Outlet]
        private NSTextView txtLogs { get; set; }

        [Outlet]
        private DragDestinationView uploadDragView { get; set; }

        [Action("butBrowseLocalFileClick:")]
        private void butBrowseLocalFileClick(NSObject sender)
        {
            // A null or empty selection keeps the previous value; otherwise two files "/a/x.bin"
            // and "/b/y.bin" are stored as "/a/x.bin\n/b/y.bin".
            DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, true, false, false, true, string.Empty, files =>
            {
                if (null == files || files.Length == 0)
                    return;

                _localFileBinding = string.Join("\n", files);
            }, false, true);
        }

        [Action("butBrowseLocalFolderClick:")]
        private void butBrowseLocalFolderClick(NSObject sender)
        {
            DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, false, true, false, string.Empty, folders =>
            {
                if (null == folders || folders.Length == 0)
                    return;

                // Only the first selected folder is kept.
                _localFolderBinding = folders[0];
            }, false, true);
        }

        [Action("butDownloadClick:")]
        private void butDownloadClick(NSObject sender)
        {
            // The empty check comes before the existence check, so a blank path gets the
            // "required" message rather than the "not a valid directory" message.
            if (string.IsNullOrWhiteSpace(_localFolder))
            {
                UIManager.ShowErrorMessage(MsgResources.TheFolderPathIsRequired);
                return;
            }

            if (!Directory.Exists(_localFolder))
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.XIsNotAValidDirectory, _localFolder));
                return;
            }

            // The folder goes through EnsureTraillingString with "/" before it is handed to the
            // client as the destination.
            var id = _tftpClient.Download(_remoteFile, _localFolder.EnsureTraillingString("/"), TransferMode.Binary);

            // IntPtr.Zero means no transfer was started, so nothing is recorded and no row
            // appears.
            if (id != IntPtr.Zero)
            {
                // If the client returns an id that is already tracked, no second entry or row is
                // added.
                if (!_commands.ContainsKey(id))
                {
                    // Records the local folder as Target and the remote file as the single source,
                    // with the download flag set; AddTransfer and OnCompleted read these fields.
                    var details = new ProtocolsCommandDetails(ProtocolsCommandDetails.CommandType.List, _localFolder, new[] { _remoteFile }, true);
                    _commands.Add(id, details);
                    AddTransfer(id, details);
                }
            }
        }

        [Action("butUploadClick:")]
        private void butUploadClick(NSObject sender)
        {
            // With nothing selected, the action does nothing and shows no message.
            if (string.IsNullOrEmpty(_localFile))
                return;

            var paths = _localFile.Split('\n');
            // An empty string is passed as the remote target, and all selected paths go in one
            // call that returns one id.
            var id = _tftpClient.Upload(paths, string.Empty, TransferMode.Binary);

            if (id != IntPtr.Zero)
            {
                if (!_commands.ContainsKey(id))
                {
                    // The target is empty and the download flag is false; AddTransfer therefore
                    // lists the paths as the source.
                    var details = new ProtocolsCommandDetails(ProtocolsCommandDetails.CommandType.List, string.Empty, paths, false);
                    _commands.Add(id, details);
                    AddTransfer(id, details);
                }
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.SessionTFTPLarge;
            hvHeaderView.Title = BusinessResources.ConnectionType_TFtp;

            // Both drop zones accept only drags whose pasteboard carries the local explorer's drag
            // type, as checked by ValidateDragContent.
            downloadDragView.ValidateDragContent += ValidateDragContent;
            downloadDragView.Drop += DownloadDropHandler;
            downloadDragView.RegisterForDraggedTypes(new[] { feLocalFileExplorer.DragUTI });
            uploadDragView.ValidateDragContent += ValidateDragContent;
            uploadDragView.Drop += UploadDropHandler;
            uploadDragView.RegisterForDraggedTypes(new[] { feLocalFileExplorer.DragUTI });

            trTransfers.OnAbort += OnAbort;

            // BottomDelegate controls how svMain distributes a resize among its panes.
            svMain.Delegate = new BottomDelegate(this);

            // The log panel is removed only when a Connection exists and its FTP command-reply log
            // is disabled; with no Connection the panel stays.
            if (null != Connection)
            {
                if (!Connection.Ftp.CommandReplyLogEnabled)
                {
                    pnlLogs.RemoveFromSuperview();
                }
            }
        }

        public override bool Connect()
        {
            // Any completion code other than Success reports failure.
            return _tftpClient.Connect() == CompletionCode.Success;
        }

        public override void Disconnecting()
        {
            base.Disconnecting();

            // Setting the flag and stopping under the lock that LogTimerElapsed takes before
            // restarting means a tick already running cannot start the timer again after this
            // point.
            lock (_logTimer)
            {
                _disconnecting = true;
                _logTimer.Stop();
            }
            _logTimer.Elapsed -= LogTimerElapsed;
            _logTimer.Dispose();

            // Pending transfers are aborted after the log timer is torn down.
            _tftpClient.AbortAll();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Starts log draining; Disconnecting is the matching teardown, which unsubscribes this
            // handler and disposes the timer.
            _logTimer.Elapsed += LogTimerElapsed;
            _logTimer.Start();
        }

        public FileExistsResponse OnFileExists(object sender, string args)
        {
            // r starts as Cancel, and the confirmation runs through Kernel.UIService.Invoke.
            // Afterwards OK maps to Overwrite, Cancel to Rename, None to Abort, and any other
            // result also to Rename.
            var r = DialogResult.Cancel;
            // ReSharper disable once ImplicitlyCapturedClosure
            Kernel.UIService.Invoke(() => r = Kernel.UIService.ShowConfirmationMessageWithButtonYesAll(MsgResources.ThisFileAlreadyExistsDoYouWantToOverwiteIt));

            if (r == DialogResult.OK)
            {
                return FileExistsResponse.Overwrite;
            }
            if (r == DialogResult.Cancel)
            {
                return FileExistsResponse.Rename;
            }
            if (r == DialogResult.None)
            {
                return FileExistsResponse.Abort;
            }
            return FileExistsResponse.Rename;
        }

        public void OnLog(object sender, LogType type, string message)
        {
            // Each entry starts with a newline and ends with exactly one, compared with invariant
            // culture: "226 OK" is queued as NewLine + "226 OK" + NewLine, and a message already
            // ending in NewLine gets no second one.
            _logQueue.Enqueue(Environment.NewLine + (message.EndsWith(Environment.NewLine, StringComparison.InvariantCulture)? message: message + Environment.NewLine));

            // File logging happens only with a non-null Connection, LogToFile on and a non-empty
            // LogPath; the raw message is wrapped in the reply template with the current short
            // date and long time.
            if (null != Connection)
            {
                if (Connection.Ftp.LogToFile)
                {
                    if (!string.IsNullOrEmpty(Connection.Ftp.LogPath))
                    {
                        var msg = string.Format(
                            Resources.SSH_LOG_REPLY_TEMPLATE,
                            DateTime.Now.ToShortDateString(),
                            DateTime.Now.ToLongTimeString(),
                            message
                        );
                        LogManager.LogToFile(Connection.Ftp.LogPath, msg);
                    }
                }
            }
        }

        protected void OnCompleted(object sender, EventArgs e)
        {
            // Every result returned here is handled in order; a "Completed:" line is queued for
            // each one, whether or not its id is known.
            var result = _tftpClient.GetCompletedTransfers();

            for (var index = 0; index < result.Length; index++)
            {
                var r = result[index];
                _logQueue.Enqueue("Completed: " + r.Result + Environment.NewLine);

                // details stays null for an id that is not in _commands, and Remove on a missing
                // key has no effect, so unknown ids fall through without touching the UI.
                ProtocolsCommandDetails details = null;

                if (_commands.ContainsKey(r.Id))
                {
                    details = _commands[r.Id];
                }

                _commands.Remove(r.Id);

                // For a failed put whose details carry a Node, the node's name is set to
                // details.Target on the UI thread.
                if (r.Result != CompletionCode.Success)
                {
                    if (r.Id != IntPtr.Zero)
                    {
                        // ReSharper disable once ReplaceWithSingleAssignment.False
                        if (r.DaldevelProtocolsCommandType == ResultType.PutCompleted && null != details && null != details.Node)
                        {
                            Kernel.UIService.Invoke(() => details.Node.SetName(details.Target, false));
                        }
                    }
                }

                // Rows and the explorer are updated only for results with a non-zero id whose
                // details were found.
                if (r.Id != IntPtr.Zero && null != details)
                {
                    var cmd = r.DaldevelProtocolsCommandType;
                    switch (cmd)
                    {
                        case ResultType.ListCompleted:
                        {
                            // A list completion acts only when the recorded NextCommand is List;
                            // it marks the matching row complete and refreshes the local explorer
                            // node for the target.
                            if (details.NextCommand == ProtocolsCommandDetails.CommandType.List)
                            {
                                var transfer = trTransfers.Transfers.FirstOrDefault(t => (IntPtr)t.ID == r.Id);

                                if (null != transfer)
                                {
                                    Kernel.UIService.Invoke(() => transfer.Complete(r.Result.ToCompletionStatus()));
                                }

                                // Trailing slashes are trimmed unless the target is one character
                                // long, so "/tmp/" looks up "/tmp" while "/" stays "/".
                                var node = feLocalFileExplorer.GetNodeFromPath(details.Target.Length > 1? details.Target.TrimEnd(new[] {'/'}): details.Target);
                                
                                if (null != node)
                                {
                                    Kernel.UIService.Invoke(() => node.RefreshChildren());
                                }
                            }

                            break;
                        }

                        // Get and put completions share handling: the matching row is completed
                        // with the result converted by ToCompletionStatus.
                        case ResultType.GetCompleted:
                        case ResultType.PutCompleted:
                        {
                            var transfer = trTransfers.Transfers.FirstOrDefault(t => (IntPtr)t.ID == r.Id);
                            if (null != transfer)
                            {
                                Kernel.UIService.Invoke(() => transfer.Complete(r.Result.ToCompletionStatus()));
                            }

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a download, the row's source is Target and its destination is Sources joined with ";
        /// ". Otherwise the two are swapped, so an upload of "a" and "b" shows source "a; b" and an
        /// empty destination.
        /// </summary>
        private void AddTransfer(IntPtr id, ProtocolsCommandDetails datails)
        {
            var source = string.Empty;
            var dest = string.Empty;

            if (datails.Download)
            {
                source = datails.Target;
                dest = string.Join("; ", datails.Sources);
            }
            else
            {
                source = string.Join("; ", datails.Sources);
                dest = datails.Target;
            }

            trTransfers.AddTransfer(id, source, dest, datails.Download);
        }

        #region Log

        /// <summary>
        /// The timer is stopped while the queue drains so a slow pass cannot overlap the next tick;
        /// finally restarts it even if appending fails, unless the view is disconnecting.
        /// </summary>
        private void LogTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _logTimer.Stop();
            
            try
            {
                // Each dequeued entry is appended in its own UI invoke. The loop ends when the
                // queue is momentarily empty; text enqueued later waits for the next tick.
                while (_logQueue.TryDequeue(out var log))
                {
                    // ReSharper disable once ImplicitlyCapturedClosure
                    Kernel.UIService.Invoke(() =>
                    {
                        // The text view is made editable only for the append and then locked
                        // again, so the user cannot type into the log.
                        txtLogs.Editable = true;
                        ((NSMutableAttributedString)txtLogs.TextStorage).Append(new NSAttributedString(log, NSDictionary.FromObjectAndKey(NSColor.ControlText, AppkitConstants.NSForegroundColorAttributeName)));
                        txtLogs.Editable = false;
                        // Scrolls to a zero-length range at the end of the text, so the newest
                        // entry is visible.
                        txtLogs.ScrollRangeToVisible(new NSRange(txtLogs.String.Length, 0));
                    });
                }
            }
            finally
            {
                lock (_logTimer)
                {
                    if (!_disconnecting)
                        _logTimer.Start();
                }
            }
        }

        #endregion

        private void OnTransportDisconnected(object sender, EventArgs eventArgs)
        {
            if (_disconnecting)
                return;

            // Queues the disconnection reason both as its integer value and as its name.
            _logQueue.Enqueue($"Disconnect(DisconnectionReason: {(int)_tftpClient.DisconnectionReason}) {_tftpClient.DisconnectionReason}");
        }

        private void OnFtpTransportProgress(object sender, IntPtr id, ulong xfered, ulong total)
        {
            // Progress for an id with no row is ignored; for a match, Progress and Size are set
            // together on the UI thread.
            var transfer = trTransfers.Transfers.FirstOrDefault(t => (IntPtr)t.ID == id);
            if (null != transfer)
            {
                Kernel.UIService.Invoke(() =>
                {
                    transfer.Progress = xfered;
                    transfer.Size = total;
                });
            }
        }

        private SshServerAuthenticationResponse OnSshServerAuthentication(object sender, SshServerAuthenticationCode code, string serverFingerprint)
        {
            // The result starts as Cancel and is replaced only by the sheet's outcome. Any non-OK
            // result cancels, and an OK answer becomes AlwaysTrustThisHost or OnceTrustThisHost
            // depending on RememberServer.
            var verifyResult = SshServerAuthenticationResponse.Cancel;
            Kernel.UIService.Invoke(() =>
            {
                var viewController = new ServerMismatchViewController(_tftpClient.Host, _tftpClient.Port, serverFingerprint);
                var dialogResult = DialogHelper.RunSheetForController(viewController);

                if (dialogResult != DialogResult.OK)
                    verifyResult = SshServerAuthenticationResponse.Cancel;
                else if (viewController.RememberServer)
                    verifyResult = SshServerAuthenticationResponse.AlwaysTrustThisHost;
                else
                    verifyResult = SshServerAuthenticationResponse.OnceTrustThisHost;
            });
            return verifyResult;
        }

        private SslCertificateVerifyResponse OnVerifySslCertificate(object sender, SslCertificateVerifyCode code, X509Certificate serverCert)
        {
            // Same pattern as the SSH host prompt: the verify code is not consulted, and the
            // sheet's AlwaysTrust choice selects AlwaysTrust over OnceTrust.
            var verifyResult = SslCertificateVerifyResponse.Cancel;

            Kernel.UIService.Invoke(() =>
            {
                var viewController = new UntrustedCertificateViewController(serverCert);
                var dialogResult = DialogHelper.RunSheetForController(viewController);

                if (dialogResult != DialogResult.OK)
                {
                    verifyResult = SslCertificateVerifyResponse.Cancel;
                }
                else
                {
                    if (viewController.AlwaysTrust)
                        verifyResult = SslCertificateVerifyResponse.AlwaysTrust;
                    else
                        verifyResult = SslCertificateVerifyResponse.OnceTrust;
                }
            });

            return verifyResult;
        }

        private void OnAbort(TransferView.Transfer transfer)
        {
            // A null transfer is ignored; otherwise the client aborts by the row's ID.
            if (null == transfer)
                return;

            _tftpClient.Abort(transfer.ID);
        }

        private NSDragOperation ValidateDragContent(NSDraggingInfo sender)
        {
            // Offers Copy only when the pasteboard has data for the explorer's drag type; any
            // other drag is refused with None.
            var data = sender.DraggingPasteboard.GetDataForType(feLocalFileExplorer.DragUTI);
            return data != null ? NSDragOperation.Copy : NSDragOperation.None;
        }

        /// <summary>
        /// Each outlet is disposed and then set to null, and the null checks make a repeated call
        /// do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (downloadDragView != null)
            {
                downloadDragView.Dispose();
                downloadDragView = null;
            }

            if (feLocalFileExplorer != null)
            {
                feLocalFileExplorer.Dispose();
                feLocalFileExplorer = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (pnlLogs != null)
            {
                pnlLogs.Dispose();
                pnlLogs = null;
            }

            if (svBottom != null)
            {
                svBottom.Dispose();
                svBottom = null;
            }

            if (svMain != null)
            {
                svMain.Dispose();
                svMain = null;
            }

            if (trTransfers != null)
            {
                trTransfers.Dispose();
                trTransfers = null;
            }

            if (uploadDragView != null)
            {
                uploadDragView.Dispose();
                uploadDragView = null;
            }

            if (txtLogs != null)
            {
                txtLogs.Dispose();
                txtLogs = null;
            }
        }

        /// <summary>
        /// Keeps a reference to the controller so it can reach svBottom when svMain asks about
        /// resizing.
        /// </summary>
        private class BottomDelegate : NSSplitViewDelegate
        {
            private readonly EmbeddedNativeTftpViewController _parent;

            public BottomDelegate(EmbeddedNativeTftpViewController parent)
            {
                _parent = parent;
            }

            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                // Returns false for the svMain pane whose direct subviews include svBottom, so
                // that pane keeps its size when svMain resizes and the other panes take up the
                // change.
                return !view.Subviews.Contains(_parent.svBottom);
            }
        }
    }
}
