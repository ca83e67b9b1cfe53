/*
 * Runs an SSH terminal control inside an embedded connection view and connects the terminal's
 * events to dialogs, log files and session recording. Setup configures the terminal, logging and
 * recording paths from the connection. LoadView builds the layout, attaches the event handlers and
 * adds the instance to the static Sessions list. Once the terminal reports a connection, a
 * background worker types the after-connect macros and the command line; Disconnecting cancels
 * that worker, stops capture and drops the instance from Sessions. The flags _isConnecting,
 * _clearConnection and _reconnecting tell each callback whether to act normally, only clean up, or
 * connect again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using A = Daldevel.RemoteDesktopManager.Properties.UIResources;
using Client;
using Core.Graphics;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Configuration;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.Protocols;
using Daldevel.Utils;
using TerminalLogMode = Daldevel.Hub.Interoperability.Common.TerminalLogMode;
using TerminalLogOverwriteMode = Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View controller for one embedded SSH session. It also serves as the broadcast target and the
    /// recording source for that session.
    /// </summary>
    public class EmbeddedSshTerminalViewController : BaseEmbeddedViewController, IDaldevelTerminalViewController, IManagedBroadcastableTerminal, IRecordingViewController
    {
        /// <summary>
        /// Worker that sends the after-connect input. It is created in SshTerminalConnected, set
        /// back to null when it completes, and cancelled by Disconnecting while it is busy.
        /// </summary>
        private BackgroundWorker _runTaskWorker;
        /// <summary>
        /// True from Connect until the after-connect worker completes or a disconnect is handled.
        /// Disconnecting reads it to decide whether the handlers must be detached at once.
        /// </summary>
        private bool _isConnecting;
        private bool _isBroadcasting;
        private string _logDestinationPath;
        /// <summary>
        /// Set when session logging is enabled in the options. TerminalLog then copies every log
        /// line to _recorderDestinationPath.
        /// </summary>
        private bool _silent;
        /// <summary>
        /// True when each terminal log line is appended to _logDestinationPath by WriteToLogFile.
        /// It is false in the all-printable-output mode, where the terminal control writes the file
        /// itself.
        /// </summary>
        private bool _hasNativeLogging;
        private string _recorderDestinationPath;
        private string _recordSessionOutputFilePath;
        /// <summary>
        /// Set when the view is disconnected while a connect is still in flight. Any later
        /// Connected, Disconnected or host-key callback then only removes the entry from Sessions
        /// and stops.
        /// </summary>
        private bool _clearConnection;
        /// <summary>
        /// Despite its name, this constrains the search bar's height. A constant of 0 hides the bar
        /// and 30 shows it.
        /// </summary>
        private NSLayoutConstraint _filterTopConstraint;
        private SearchBar _searchBar;
        /// <summary>
        /// Set by Reconnect. SshTerminalDisconnected then calls Connect again instead of closing,
        /// and it leaves the event handlers attached.
        /// </summary>
        private bool _reconnecting;
        private bool _alwaysAcceptFingerprint;
        private readonly SshTerminal _terminalControl = new SshTerminal();
        /// <summary>
        /// Shared list of controllers whose view has been loaded. Entries are added in LoadView and
        /// removed in Disconnecting or in a callback that sees _clearConnection.
        /// </summary>
        private static readonly List<EmbeddedSshTerminalViewController> Sessions = new List<EmbeddedSshTerminalViewController>();

        public EmbeddedSshTerminalViewController(nint handle) : base(handle)
        {
            
        }

        public EmbeddedSshTerminalViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, Properties.UIResources.TitlePutty)
        {
            
        }

        /// <summary>
        /// Turning broadcasting on joins the terminal to group 0 so that it receives broadcast
        /// input. Turning it off leaves whatever group the terminal is in.
        /// </summary>
        public bool IsBroadcasting
        {
            get
            {
                return _isBroadcasting;
            }
            set
            {
                _isBroadcasting = value;
                if (value)
                {
                    _terminalControl.TerminalControl.JoinGroup(0);
                }
                else
                {
                    _terminalControl.TerminalControl.LeaveGroup();
                }
            }
        }

        public override bool IsSSHTerminal
        {
            get
            {
                return true;
            }
        }

        public IDaldevelTerminal Terminal
        {
            get
            {
                return _terminalControl;
            }
        }

        private bool AlwaysAcceptFingerprint
        {
            get
            {
                return _alwaysAcceptFingerprint;
            }
            set
            {
                _alwaysAcceptFingerprint = value;
            }
        }

        /// <summary>
        /// Marks the container as busy and starts the terminal connection, then gives the terminal
        /// keyboard focus. The value returned comes from the base class, not from the terminal.
        /// Completion is reported through SshTerminalConnected.
        /// </summary>
        public override bool Connect()
        {
            EmbeddedContainer.IsProcessing = true;
            _isConnecting = true;
            bool result = _terminalControl.Connect();
            bool b = _terminalControl.BecomeFirstResponder();

            return base.Connect();
        }

        /// <summary>
        /// Tears the session down. The after-connect worker is cancelled first so that it stops
        /// typing into a terminal that is closing.
        /// </summary>
        public override void Disconnecting()
        {
            if (_runTaskWorker != null && _runTaskWorker.IsBusy) {
                _runTaskWorker.CancelAsync();
            }

            // When the key data is held inline, the key file written for the connection is removed
            // here. SshTerminalConnected also removes it once the connection succeeds.
            if (!string.IsNullOrEmpty(Connection.Terminal.PrivateKeyData)) {
                if (File.Exists(Connection.Terminal.PrivateKeyFileName)) {
                    File.Delete(Connection.Terminal.PrivateKeyFileName);
                }
            }

            // Capture and recording stop before the terminal disconnects, so recording data is not
            // taken from a closed terminal.
            this.StopCapture();
            RecorderManager.StopRecording(this);
            _terminalControl.Disconnect();

            base.Disconnecting();
            TerminalBroadcastManager.UnregisterTerminal(this);

            // Disconnecting while the connect is still in flight detaches the event handlers
            // and sets _clearConnection. With the handlers detached no later Connected,
            // Disconnected or host-key callback can remove the list entry, so it is removed
            // here as well.
            if (!_isConnecting) {
                Sessions.Remove(this);
            } else {
                RemoveObservers();
                _clearConnection = true;
                Sessions.Remove(this);
            }
        }

        /// <summary>
        /// Returns the recording data held by the terminal control. RecorderManager reads it
        /// through this interface.
        /// </summary>
        public byte[] GetTerminalRecordData()
        {
            return _terminalControl.TerminalControl.RecordGet();
        }

        /// <summary>
        /// Returns null for every size, so this view offers no thumbnail.
        /// </summary>
        public ThumbnailInfo GetThumbnailInfo(int recorderWidth, int recorderHeight)
        {
            return null;
        }

        public override void LoadView()
        {
            View = new BaseView();

            _searchBar = new SearchBar();

            View.TranslatesAutoresizingMaskIntoConstraints = false;
            _searchBar.TranslatesAutoresizingMaskIntoConstraints = false;
            _terminalControl.TranslatesAutoresizingMaskIntoConstraints = false;

            View.AddSubview(_searchBar);
            View.AddSubview(_terminalControl);

            _terminalControl.TerminalControl.UsesFindPanel = true;
            _terminalControl.TerminalControl.OnFindPanel += TerminalControlOnFindPanel;

            _searchBar.OnSearch += SearchBarOnOnSearch;
            _searchBar.OnClose += SearchBarOnOnClose;

            // Height constraint with a constant of 0. The search bar stays collapsed until the
            // find panel is requested.
            _filterTopConstraint = NSLayoutConstraint.Create(_searchBar, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 0);

            // The search bar and the terminal both span the full width. The bar is pinned to the
            // top and the terminal fills the space from the bar's bottom edge down to the view's
            // bottom edge, so the terminal grows or shrinks as the bar's height changes.
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_terminalControl, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_terminalControl, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_terminalControl, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_terminalControl, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _searchBar, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_searchBar, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_searchBar, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_searchBar, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                _filterTopConstraint
            });

            // Every handler attached here is detached again by RemoveObservers. The two lists must
            // be kept in step.
            _terminalControl.Connected += SshTerminalConnected;
            _terminalControl.Disconnected += SshTerminalDisconnected;
            _terminalControl.SshServerAuthentication += SshTerminalServerMismatch;
            _terminalControl.Log += TerminalLog;
            // Jump-host prompts reuse the same handlers as the direct-host prompts, so the user
            // sees the same dialogs for both.
            _terminalControl.NeedJumpKeyPassword += SshTerminal_NeedKeyPassword;
            _terminalControl.NeedJumpPassword += SshTerminal_NeedPassword;
            _terminalControl.NeedKeyPassword += SshTerminal_NeedKeyPassword;
            _terminalControl.NeedPassword += SshTerminal_NeedPassword;
            _terminalControl.NeedProxyPassword += quicTerminal_NeedProxyPassword;
            _terminalControl.NeedUser += SshTerminal_NeedUser;

            View.TranslatesAutoresizingMaskIntoConstraints = true;
            // Registered only after the handlers are attached. From here on a callback with
            // _clearConnection set can find and remove this entry.
            Sessions.Add(this);
        }

        /// <summary>
        /// Sets _reconnecting before disconnecting. The Disconnected callback that follows calls
        /// Connect again, and the terminal screen is reset first so the new session starts blank.
        /// </summary>
        public override void Reconnect()
        {
            _reconnecting = true;
            this.StopCapture();
            RecorderManager.StopRecording(this);
            base.Reconnect();
            _terminalControl.TerminalControl.ResetTerminal();
            _terminalControl.Disconnect();
        }

        public CGSize RecordingSize(CGSize recorderSize)
        {
            return default(CGSize);
        }

        /// <summary>
        /// Detaches the search-bar and find-panel handlers, but only when the base release
        /// succeeds. On failure it returns false and leaves them attached.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            if (_searchBar != null)
            {
                _searchBar.OnSearch -= SearchBarOnOnSearch;
                _searchBar.OnClose -= SearchBarOnOnClose;
            }
            if (_terminalControl?.TerminalControl != null)
            {
                _terminalControl.TerminalControl.OnFindPanel -= TerminalControlOnFindPanel;
            }
            return true;
        }

        /// <summary>
        /// Prepares the terminal before Connect. It applies the connection settings, registers for
        /// broadcasting, and sets up the terminal log, the session log and the recording folder. It
        /// returns false only when the base setup fails.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            bool result = base.Setup(connection, openConnectionMode);
            if (!result) {
                return false;
            }

            EmbeddedSshTerminalConnector.SetTerminal(_terminalControl, this.ConnectionResult.Connection);
            TerminalBroadcastManager.RegisterTerminal(this.EmbeddedContainer as IEmbeddedContainerView);

            AlwaysAcceptFingerprint = connection.Terminal.AlwaysAcceptFingerprint;

            // The session log is deleted whether or not terminal logging is enabled, so each
            // session starts a fresh session log.
            SessionLogsManager.DeleteLogFile(connection);
            if (connection.Terminal.EnableLogging) {
                _hasNativeLogging = true;
                _logDestinationPath = connection.Terminal.LogPath;

                // startLogging decides whether an existing log file is deleted. Outside the
                // all-printable-output mode it stays true, so an existing file is always replaced.
                bool startLogging = true;
                // The all-printable-output mode hands the log file to the terminal control itself, so the
                // per-line WriteToLogFile path is turned off.
                if (connection.Terminal.LogMode == TerminalLogMode.AllPrintableOutput) {
                    _hasNativeLogging = false;
                    _terminalControl.TerminalControl.LogFileName = connection.Terminal.LogPath;

                    var overwriteMode = connection.Terminal.LogOverwriteMode;
                    // An overwrite mode of 0 means the connection has no setting of its own, so
                    // the global terminal option is used instead.
                    if (overwriteMode == 0) {
                        overwriteMode = OptionManager.Options.Terminal.LogOverwriteMode;
                    }

                    // Example: Prompt with an existing file shows the dialog, and only Yes deletes
                    // the file. Prompt with no file sets startLogging to true, but there is
                    // nothing to delete. Append sets it to false, so the file is kept and new
                    // output follows the old. Any other mode leaves it true, so the file is
                    // overwritten.
                    switch (overwriteMode) {
                        case TerminalLogOverwriteMode.Prompt:
                            startLogging = !System.IO.File.Exists(connection.Terminal.LogPath) || Kernel.UIService.ShowYesNoCancelMessage(null, Properties.MsgResources.TheLogFileAlreadyExistsWhatDoYouWantToDo, Properties.MsgResources.OverwriteTheExistingFile, Properties.MsgResources.AppendToTheExistingFile, Properties.MsgResources.Cancel) == System.Windows.Forms.DialogResult.Yes;
                            break;
                        case TerminalLogOverwriteMode.Append:
                            startLogging = false;
                            break;
                    }
                }

                if (startLogging) {
                    if (System.IO.File.Exists(connection.Terminal.LogPath)) {
                        System.IO.File.Delete(connection.Terminal.LogPath);
                    }
                }
            }

            // With session logging on, each terminal log line is also written to the
            // per-connection session log path.
            if (OptionManager.Options.EnableSessionLogging) {
                _silent = true;

                _recorderDestinationPath = SessionLogsManager.GetLogFilePath(connection);
            }

            // Delete any existing recording file
            SessionLogsManager.DeleteRecordingFile(connection);

            // Prepare the file for session output recording
            if (OptionManager.Options.EnableSessionRecording) {
                // Only the recording's directory is created here; the file is written later
                // through capture. A failure to create the directory is logged at debug level and
                // does not stop setup.
                _recordSessionOutputFilePath = SessionLogsManager.GetRecordingFilePath(connection);
                try {
                    var directoryPath = Path.GetDirectoryName(_recordSessionOutputFilePath);
                    if (!string.IsNullOrEmpty(directoryPath)) {
                        if (!Directory.Exists(directoryPath)) {
                            Directory.CreateDirectory(directoryPath);
                        }
                    }
                }
                catch (Exception ex) {
                    LogManager.LogDebug(ex);
                }
            }

            // Shows the recording state on the container when this connection is recorded.
            if (ConnectionResult.HasSessionRecording) {
                EmbeddedContainer.IsRecording = true;
            }

            return true;
        }

        /// <summary>
        /// Runs when the terminal reports a connection. If recording cannot start, the view is
        /// queued to close and nothing else happens. Otherwise the work moves to the UI thread,
        /// which deletes the key file and starts the worker that types the post-connect input.
        /// </summary>
        public void SshTerminalConnected(object sender, EventArgs args)
        {
            if (!RecorderManager.StartRecording(this)) {
                ThreadManager.Push(Close, 100);
                return;
            }

            EmbeddedContainer.IsProcessing = false;
            // The view was disconnected during the connect. Only the Sessions entry is removed,
            // and no commands are sent.
            if (_clearConnection) {
                Sessions.Remove(this);

                return;
            }
            Kernel.UIService.Invoke(delegate {
                if (!string.IsNullOrEmpty(Connection.Terminal.PrivateKeyData)) {
                    if (System.IO.File.Exists(Connection.Terminal.PrivateKeyFileName)) {
                        System.IO.File.Delete(Connection.Terminal.PrivateKeyFileName);
                    }
                }

                _runTaskWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
                // Each step re-checks for a null connection and for cancellation. A Disconnecting
                // call therefore stops the typing between two sends instead of after the whole
                // sequence.
                _runTaskWorker.DoWork += (xsender, e) => {
                    if (Connection == null || _runTaskWorker.CancellationPending) {
                        e.Cancel = true;
                        return;
                    }

                    // For this connection type and sub mode, the commands go through the
                    // connection type's own sender, and the macro list is skipped.
                    if (Connection.ConnectionType == ConnectionType.Putty && Connection.SubMode == (int)SubModeMacAddress.ProtocolType) {
                        PuttyConnectionTypeDescriptor.SendCommands(Connection);
                    } else {
                        if (Connection == null || _runTaskWorker.CancellationPending) {
                            e.Cancel = true;
                            return;
                        }

                        if (Connection.Terminal != null) {
                            if (!ArrayUtils.IsNullOrEmpty(Connection.Terminal.AfterConnectMacros)) {
                                foreach (var item in Connection.Terminal.AfterConnectMacros) {
                                    if (Connection == null || _runTaskWorker.CancellationPending) {
                                        e.Cancel = true;
                                        return;
                                    }
                                    var macro = item;
                                    // With enter-after-command on, a newline follows each macro.
                                    // Example: a macro "ls" is sent as "ls\n".
                                    if (Connection.Terminal.AfterConnectMacroEnterAfterCommand) {
                                        macro += "\n";
                                    }

                                    if (Connection == null || _runTaskWorker.CancellationPending) {
                                        e.Cancel = true;
                                        return;
                                    }
                                    // Each macro is sent with the configured delay and then
                                    // followed by a sleep of the same delay. Two macros with a
                                    // delay of 500 therefore leave at least 500 between the end of
                                    // one and the start of the next.
                                    Kernel.SendKeyService.Send(macro, 200, Connection.Terminal.AfterConnectMacroDelay, Connection, Connection.AllowPasswordVariable);

                                    if (Connection == null || _runTaskWorker.CancellationPending) {
                                        e.Cancel = true;
                                        return;
                                    }
                                    Kernel.UIService.Sleep(Connection.Terminal.AfterConnectMacroDelay);
                                }
                            }
                        }
                    }

                    // The connection's command line, if any, is sent after the macros with a
                    // newline added.
                    if (!string.IsNullOrEmpty(Connection.CommandLine)) {
                        if (Connection == null || _runTaskWorker.CancellationPending) {
                            e.Cancel = true;
                            return;
                        }
                        Kernel.SendKeyService.Send(Connection.CommandLine + "\n", 200, 200, Connection, Connection.AllowPasswordVariable);
                    }
                };
                // Errors from the worker are logged quietly. Clearing _isConnecting here marks the
                // end of the connect phase for Disconnecting.
                _runTaskWorker.RunWorkerCompleted += delegate(object asender, RunWorkerCompletedEventArgs e) {
                    if (e.Error != null) {
                        LogManager.LogSilentError(e.Error);
                    }
                    _isConnecting = false;
                    _runTaskWorker = null;
                };
                _runTaskWorker.RunWorkerAsync();
            });
        }

        /// <summary>
        /// Runs when the terminal disconnects. It stops recording and shows an error for an
        /// abnormal close. It then either reconnects or closes the view, depending on _reconnecting
        /// and the CloseOnDisconnect setting.
        /// </summary>
        public void SshTerminalDisconnected(object sender, EventArgs args)
        {
            if (_clearConnection) {
                Sessions.Remove(this);
                return;
            }
            Kernel.UIService.Invoke(delegate {

                // During a reconnect the handlers stay attached, so the next Connected event still
                // reaches this controller.
                if (!_reconnecting) {
                    RemoveObservers();
                }
                _isConnecting = false;
                // When a recording output path is set, the recording is stopped and may open the
                // folder that holds it.
                if (!string.IsNullOrEmpty(_recordSessionOutputFilePath)) {
                    _terminalControl.TerminalControl.RecordStop();

                    if (OptionManager.Options.AutomaticallyOpenFileLocationAfterSessionRecording) {
                        var directoryPath = Path.GetDirectoryName(_recordSessionOutputFilePath);
                        if (directoryPath != null) Process.Start(directoryPath);
                    }
                }
                // An error is shown only for a reason other than IO_OK or ERROR_CONNECTION_CLOSED.
                // A normal close by either side stays silent.
                if (_terminalControl.DisconnectionReason != CompletionCode.IO_OK) {
                    if (_terminalControl.DisconnectionReason != CompletionCode.ERROR_CONNECTION_CLOSED) {
                        Kernel.UIService.ShowErrorMessage(Properties.UIResources.lblDisconnected, DaldevelProtocolsHelper.StringFromError(_terminalControl.DisconnectionReason));
                    }
                }

                if (_reconnecting) {
                    Connect();
                } else if (Connection.Terminal.CloseOnDisconnect) {
                    Close();
                }
                // The flag is cleared after Connect is called, so one Reconnect causes only one
                // reconnection.
                _reconnecting = false;
            });
        }

        /// <summary>
        /// Answers the terminal's host-key check. A cleared view returns Error. The always-accept
        /// setting returns AcceptOnce without asking. Otherwise the sheet decides: OK with remember
        /// gives AcceptAndSave, OK alone gives AcceptOnce, and any other answer leaves Error.
        /// </summary>
        public SshServerAuthenticationResponse SshTerminalServerMismatch(object sender, SshServerAuthenticationCode code, string fingerprint)
        {
            if (_clearConnection) {
                Sessions.Remove(this);
                return SshServerAuthenticationResponse.Error;
            }

            if (AlwaysAcceptFingerprint) {
                return SshServerAuthenticationResponse.AcceptOnce;
            }

            var result = SshServerAuthenticationResponse.Error;
            Kernel.UIService.Invoke(delegate {
                var serverMismatchViewController = new ServerMismatchViewController(_terminalControl.Host, _terminalControl.Port, fingerprint);
                var dialogResult = DialogHelper.RunSheetForController(serverMismatchViewController);
                if (dialogResult == System.Windows.Forms.DialogResult.OK) {
                    if (serverMismatchViewController.RememberServer) {
                        result = SshServerAuthenticationResponse.AcceptAndSave;
                    } else {
                        result = SshServerAuthenticationResponse.AcceptOnce;
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// For local-and-remote recording, when the data source supports remote recording, the
        /// terminal records without a file name. Each NewRecordData event is then forwarded to
        /// RecorderManager. Otherwise it records into the given file. Any exception is logged and
        /// reported as false.
        /// </summary>
        public bool StartCapture(string filename, SessionRecordingTarget sessionRecordingTarget)
        {
            try {
                if (sessionRecordingTarget == SessionRecordingTarget.LocalAndDistant) {
                    if (DataSourceManager.DataSource.SupportRemoteTRPRecording) {
                        _terminalControl.TerminalControl.RecordStart(null);
                        _terminalControl.TerminalControl.NewRecordData += TerminalControlOnNewRecordData;
                        return true;
                    }
                }

                _terminalControl.TerminalControl.RecordStart(filename);
                return true;
            }
            catch (Exception ex) {
                LogManager.LogSilentError(ex);
                return false;
            }
        }

        /// <summary>
        /// Detaches the record-data handler and stops recording. It is called from Disconnecting
        /// and Reconnect, and errors are only logged so that teardown continues.
        /// </summary>
        public void StopCapture()
        {
            try {
                if (_terminalControl == null) return;
                _terminalControl.TerminalControl.NewRecordData -= TerminalControlOnNewRecordData;
                _terminalControl.TerminalControl.RecordStop();
            }
            catch (Exception ex) {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// After the base focus handling, makes the terminal control the first responder once the
        /// view is in a window.
        /// </summary>
        protected override void DoFocusContent()
        {
            base.DoFocusContent();

            if (View != null) {
                if (View.Window != null) {
                    var b = View.Window.MakeFirstResponder(_terminalControl.TerminalControl);
                }
            }
        }

        /// <summary>
        /// Opening the find panel expands the search bar to 30 points and moves focus into it.
        /// </summary>
        private void TerminalControlOnFindPanel(object sender, EventArgs eventArgs)
        {
            _filterTopConstraint.Constant = 30;
            _searchBar.GetFocus();
        }

        private void SearchBarOnOnSearch(string search, TextSearchType textSearchType, bool isReverse, bool isSensitive)
        {
            // The reverse flag is mapped to a search direction. The search type and case
            // sensitivity are passed through unchanged.
            _terminalControl.TerminalControl.Search(search, isReverse ? TextSearchDirection.Backward : TextSearchDirection.Forward, textSearchType, isSensitive);
        }

        /// <summary>
        /// Closing the search collapses the bar to zero height and returns keyboard focus to the
        /// terminal.
        /// </summary>
        private void SearchBarOnOnClose()
        {
            _filterTopConstraint.Constant = 0;
            View?.Window?.MakeFirstResponder(_terminalControl.TerminalControl);
        }

        /// <summary>
        /// Appends one entry to the given log file, creating the directory and the file first if
        /// needed. An empty path, or one without a directory part, writes nothing. The log type is
        /// not used.
        /// </summary>
        private void WriteToLogFile(string fileName, string text, LogType type)
        {
            // Is path to log file ?
            if (string.IsNullOrEmpty(fileName)) {
                return;
            }

            string directoryPath = Path.GetDirectoryName(fileName);
            if (string.IsNullOrEmpty(directoryPath)) {
                return;
            }
            try {
                // Create directory if necessary
                if (!Directory.Exists(directoryPath)) {
                    DirectoryInfo di = Directory.CreateDirectory(directoryPath);

                    // Check if the directory has really been created
                    if (!Directory.Exists(directoryPath)) {
                        return;
                    }
                }

                // Create the log file if necessary
                if (!File.Exists(fileName)) {
                    using (var fs = File.Create(fileName)) {
                        fs.Close();
                    }

                    // Test if the file has been actually created
                    if (!File.Exists(fileName)) {
                        return;
                    }
                }

                // Date hh:mm:ss (SSH) text
                using (StreamWriter sw = File.AppendText(fileName)) {
                    // Example: text "login ok" becomes the short date, the long time, "(SSH)" and
                    // then "login ok". No newline is added, so the text must carry its own line
                    // ending.
                    string log = string.Format("{0} {1} ({2}) {3}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), "SSH", text);

                    sw.Write(log);
                    sw.Close();
                }
            }
            catch (Exception ex) {
                // Write failures are logged and not rethrown, so a failing log never interrupts
                // the terminal's log callback.
                LogManager.LogError(ex);
            }
        }

        /// <summary>
        /// Sends each terminal log line to the session log, the terminal log, or both, depending on
        /// what Setup enabled. Nothing is written once the connection or its terminal settings are
        /// null.
        /// </summary>
        private void TerminalLog(object sender, LogType type, string text)
        {
            if (Connection == null || Connection.Terminal == null) return;

            // Write on the session logs
            if (_silent) {
                WriteToLogFile(_recorderDestinationPath, text, type);
            }

            // Write on the terminal logs
            if (_hasNativeLogging) {
                WriteToLogFile(_logDestinationPath, text, type);
            }
        }

        /// <summary>
        /// Asks for a password on the UI thread. An empty or cancelled entry returns null instead
        /// of an empty secret.
        /// </summary>
        Daldevel.Protocols.SecretString SshTerminal_NeedPassword(object sender)
        {
            return ThreadManager.InvokeAndReturn(() => {
                var password = Kernel.UIService.ShowLoginPassword(null, null);
                if (string.IsNullOrEmpty(password)) return null;
                return password.ToSecretString();
            }, false);
        }

        /// <summary>
        /// Asks for a user name on the UI thread. An empty entry returns null.
        /// </summary>
        string SshTerminal_NeedUser(object sender)
        {
            return ThreadManager.InvokeAndReturn(() => {
                var username = Kernel.UIService.ShowLoginUsername(Properties.UIResources.FrmLoginUsername_WizardTitle, null);
                if (string.IsNullOrEmpty(username)) return null;
                return username;
            }, false);
        }

        /// <summary>
        /// Shows the passphrase sheet for both the host key and the jump-host key. Any result other
        /// than OK returns null.
        /// </summary>
        Daldevel.Protocols.SecretString SshTerminal_NeedKeyPassword(object sender)
        {
            return ThreadManager.InvokeAndReturn(() => {
                                                     var prompt = new PrivateKeyPassphraseViewController();
                                                     if (DialogHelper.RunSheetForController(prompt) != System.Windows.Forms.DialogResult.OK) return null;

                                                     return prompt.Passphrase.ToSecretString();
            }, false);
        }


        /// <summary>
        /// Returns null without showing a dialog unless the connection is set to prompt for the
        /// proxy password.
        /// </summary>
        Daldevel.Protocols.SecretString quicTerminal_NeedProxyPassword(object sender)
        {
            if (!Connection.Terminal.ProxyPromptForPassword) return null;
            return ThreadManager.InvokeAndReturn(() => {
                var password = Kernel.UIService.ShowLoginPassword(Properties.UIResources.FrmProxyPassword_WizardTitle, null);
                if (string.IsNullOrEmpty(password)) return null;
                return password.ToSecretString();
            }, false);
        }

        /// <summary>
        /// Each NewRecordData event, attached only for remote recording, makes RecorderManager pull
        /// the data through GetTerminalRecordData.
        /// </summary>
        private void TerminalControlOnNewRecordData(object sender, EventArgs eventArgs)
        {
            RecorderManager.RecordData(this);
        }

        /// <summary>
        /// Explicit interface access to the base connection result, so recorders can read and
        /// replace it.
        /// </summary>
        EmbeddedConnectionResult IRecordingViewController.ConnectionResult
        {
            get
            {
                return base.ConnectionResult;
            }

            set
            {
                base.ConnectionResult = value;
            }
        }

        /// <summary>
        /// Detaches every terminal handler attached in LoadView. After this, Connected,
        /// Disconnected, host-key, log and prompt events no longer reach this controller.
        /// </summary>
        private void RemoveObservers()
        {
            _terminalControl.Connected -= SshTerminalConnected;
            _terminalControl.Disconnected -= SshTerminalDisconnected;
            _terminalControl.SshServerAuthentication -= SshTerminalServerMismatch;
            _terminalControl.Log -= TerminalLog;
            _terminalControl.NeedJumpKeyPassword -= SshTerminal_NeedKeyPassword;
            _terminalControl.NeedJumpPassword -= SshTerminal_NeedPassword;
            _terminalControl.NeedKeyPassword -= SshTerminal_NeedKeyPassword;
            _terminalControl.NeedPassword -= SshTerminal_NeedPassword;
            _terminalControl.NeedProxyPassword -= quicTerminal_NeedProxyPassword;
            _terminalControl.NeedUser -= SshTerminal_NeedUser;
        }
    }
}
