/*
 * Shows an SSH session in an embedded tab: the terminal fills one pane of a split view, and an
 * SFTP file panel and a file-transfer list can be opened beside and below it. Setup wires the
 * terminal's events to this view. A successful connect runs the after-connect macros or commands,
 * starts recording, and may open the SFTP panel. A disconnect tears the SFTP panel down and then,
 * depending on the configured disconnect action, reconnects, marks the tab disconnected or closes
 * the connection. Transfer progress from the SFTP panel is kept both in lstProgress and in the
 * storeTransfers rows, matched by transfer ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.SDK;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Task = System.Threading.Tasks.Task;
using RecorderManager = Daldevel.RemoteDesktopManager.Managers.RecorderManager;

namespace Client.Views.Embedded
{
    using TabPage = Client.Views.Controls.TabPage;

    public class EmbeddedSshTerminalView : EmbeddedXtermView
    {
        public EmbeddedSshTerminalView(EmbeddedConnectionResult result) : base(result, BuilderHelper.CreateBuilder())
        {
            // NoShowAll keeps a ShowAll on a parent from revealing the transfer list. AddProgress
            // and OnProgress make it visible once a transfer exists.
            tvTransfers.NoShowAll = true;

            // The split is set only after the list has an allocation, so the height is real. For
            // example, a view 600 pixels high gives 600 / 1.2 = 500, which leaves the bottom 100
            // pixels for transfers; the cast truncates any fraction.
            tvTransfers.DoAfterSizeAllocated(_ =>
            {
                panedTransfers.Position = (int)(Allocation.Height / 1.2);
            });
        }

        protected override bool UseAsyncConnect => true;

        /// <summary>
        /// Each record added here is also stored in column 7 of its storeTransfers row. The
        /// handlers find a record by ID here and then find its row by comparing that column with
        /// the same object.
        /// </summary>
        private readonly BindingList<EmbeddedFileExplorerGenericView.ItemTransferProgress> lstProgress = new BindingList<EmbeddedFileExplorerGenericView.ItemTransferProgress>();
        /// <summary>
        /// Resolved in Setup from the connection's own setting, or from the global terminal option
        /// when the connection leaves it at Default.
        /// </summary>
        private bool AlwaysAcceptFingerprint { get; set; }
        /// <summary>
        /// Stays true until the SFTP panel is first built, or until ManageSftpConnectionLayout
        /// finds SFTP disabled. So StartSFTPMinimized applies only to the automatic open after
        /// connecting.
        /// </summary>
        private bool checkStartSftpMinimized = true;

        private XtermSsh InternalTerminal => Terminal as XtermSsh;

        [UI] private readonly ListStore storeTransfers;
        [UI] private readonly Paned splitView;
        [UI] private readonly Paned panedTransfers;
        [UI] private readonly TreeView tvTransfers;
        [UI] private readonly ToggleButton btnOpenSftp;
        [UI] private readonly Button btnRefresh;

        private bool reconnecting;

        /// <summary>
        /// Setting false is the single teardown path for the SFTP panel. It turns the toggle off,
        /// disconnects and disposes the panel, and removes the first pane's child, so the next
        /// toggle builds a fresh panel.
        /// </summary>
        private bool Connected
        {
            get => connected;
            set
            {
                connected = value;
                hasDisconnected = !value;
                btnOpenSftp.Sensitive = value;

                if (value)
                {
                    disconnecting = false;
                }
                else
                {
                    btnOpenSftp.Active = false;
                    sftpView?.Disconnect();
                    sftpView?.Dispose();
                    sftpView = null;
                    splitView.Remove(splitView.Child1);
                }
            }
        }

        /// <summary>
        /// The terminal's handlers are detached only on a deliberate disconnect of a live session.
        /// During Reconnect they stay attached, so SshTerminalDisconnected can still set
        /// canReconnect.
        /// </summary>
        public override void Disconnect()
        {
            base.Disconnect();

            if (disconnecting && connected && !reconnecting)
            {
                UnregisterCallbacks();
            }

            InternalTerminal.Disconnect();
        }
        public override void FocusContent()
        {
            xtermContainer.GrabFocus();
        }

        public override MenuItem[] GetSpecialCommands()
        {
            var mnuExecuteCommandFromPalette = new MenuItem(UIResources.mnuExecuteCommandFromPalette);
            mnuExecuteCommandFromPalette.Activated += (sender, args) =>
            {
                ActionManager.ShowTerminalCommandPalette();
            };

            return new[] { mnuExecuteCommandFromPalette };
        }

        public byte[] GetTerminalRecordData()
        {
            return InternalTerminal.RecordGet();
        }

        /// <summary>
        /// With a countdown set, each call waits about one second (100 × 10 ms while pumping UI
        /// events) and then decrements it. A call that finds it negative clears it to null and
        /// returns without connecting. For example, Reconnect(0) waits, leaves -1, and the next
        /// call stops.
        /// </summary>
        public override void Reconnect()
        {
            reconnecting = true;

            if (tryReconnectCountdown != null)
            {
                if (tryReconnectCountdown < 0)
                {
                    tryReconnectCountdown = null;
                    return;
                }

                for (int i = 0; i < 100; i++)
                {
                    UIManager.Sleep(10);
                    ApplicationManager.DoEvents();
                }

                tryReconnectCountdown--;
            }

            canReconnect = false;
            reconnecting = true;

            // After asking for a disconnect, UI events are pumped until SshTerminalDisconnected
            // reports canReconnect, or until the Connected setter has cleared connected, so the
            // new session does not overlap the old one.
            if (connected)
            {
                Disconnect();

                while (!canReconnect && connected)
                {
                    UIManager.Sleep(1);
                    ApplicationManager.DoEvents();
                }
            }

            // The capture and recording of the old session are closed here. SshTerminalConnected
            // starts a new recording when the new session comes up.
            StopCapture();
            RecorderManager.StopRecording(this);

            // For the proxy connection type, the host is reset to the proxy's cached machine name
            // before connecting again.
            if (Connection.ConnectionType == ConnectionType.SSHOverDelineaSecretServerProxy)
            {
                Connection.Terminal.Host = Connection.DelineaSecretServerProxy.CachedMachineName;

                int cacheSecretId = Connection.DelineaSecretServerProxy.CachedSecretId;
            }

            Connect();
            OnConnect();
            reconnecting = false;
        }

        /// <summary>
        /// Sets how many more delayed attempts Reconnect may make before it gives up.
        /// </summary>
        public void Reconnect(int reconnectTry)
        {
            tryReconnectCountdown = reconnectTry;

            Reconnect();
        }

        /// <summary>
        /// The handlers attached here must match the set that UnregisterCallbacks removes, or a
        /// detached view keeps receiving terminal events.
        /// </summary>
        public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
        {
            base.Setup(engine, connection, mode);

            if (connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean != DefaultBoolean.Default)
            {
                AlwaysAcceptFingerprint = connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.True;
            }
            else
            {
                AlwaysAcceptFingerprint = OptionManager.Options.Terminal.AlwaysAcceptFingerprint == DefaultBoolean.True;
            }

            InternalTerminal.PreConnectionBlob = connection.Terminal.PreConnectionBlob;
            InternalTerminal.UserSpecifiedServerName = connection.UserSpecifiedServerName;

            InternalTerminal.Connected += SshTerminalConnected;
            InternalTerminal.Disconnected += SshTerminalDisconnected;
            InternalTerminal.SshServerAuthentication += SshTerminalServerMismatch;
            InternalTerminal.Log += SshTerminalLog;
            InternalTerminal.MultilineWarning += Terminal_OnMultilineWarning;
            InternalTerminal.Interactive += OnInteractive;
            InternalTerminal.LocalizeContextMenu(GetLocalizedString);

            DaldevelTerminalManager.SetSyntaxColoring(InternalTerminal);

            return true;
        }

        /// <summary>
        /// The terminal always goes into the second pane, because ToggleFileTransfer puts the SFTP
        /// panel into the first.
        /// </summary>
        protected override void AddTerminalContainer(XtermContainer container)
        {
            splitView.Add2(container);
            container.ShowAll();
        }

        /// <summary>
        /// The connect runs through ThreadManager.Invoke, and its result passes through the
        /// Connected setter, so a failure also clears the SFTP state. On failure the error is shown
        /// and the tab header is left alone. connecting is cleared later, by OnConnectCompleted or
        /// SshTerminalConnected.
        /// </summary>
        protected override void OnConnect()
        {
            connecting = true;
            ThreadManager.Invoke(() =>
            {
                Connected = InternalTerminal.Connect();
            }, false);

            if (!connected)
            {
                ThreadManager.Invoke(() =>
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToHostX, Connection.Name));
                }, false);

                return;
            }

            // also update tab header
            (EmbeddedViewManager.GetTabContainerForView(this).CurrentPageWidget as TabPage)?.ResetHeader();
        }

        /// <summary>
        /// Moves keyboard focus to the terminal only after a successful connect, and returns the
        /// connection state as the outcome.
        /// </summary>
        protected override bool OnConnectCompleted()
        {
            connecting = false;

            if (connected)
            {
                FocusContent();
            }

            return connected;
        }

        /// <summary>
        /// Runs on the UI thread because it edits the ListStore. Foreach keeps returning false, so
        /// every row is visited and the last row holding the record is removed. If no row matches,
        /// the iterator stays Zero and the store is not changed.
        /// </summary>
        protected void RemoveProgress(object id)
        {
            ThreadManager.Invoke(() =>
            {
                var item = lstProgress?.FirstOrDefault(x => x.ID.Equals(id));

                if (item == null)
                {
                    return;
                }

                lstProgress.Remove(item);

                TreeIter toRemove = TreeIter.Zero;

                storeTransfers.Foreach((model, currentPath, currentIter) =>
                {
                    if (((EmbeddedFileExplorerGenericView.ItemTransferProgress)storeTransfers.GetValue(currentIter, 7)).Equals(item))
                    {
                        toRemove = currentIter;
                    }

                    return false;
                });

                if (!toRemove.Equals(TreeIter.Zero))
                {
                    storeTransfers.Remove(ref toRemove);
                }
            }, false);
        }

        /// <summary>
        /// A zero size is stored as 1, so FileSize is never zero for the values derived from it.
        /// The record is built off the UI thread, while the list and store are changed inside
        /// Invoke.
        /// </summary>
        private void AddProgress(nint id, string filename, string source, string destination, ulong size, bool isDownload)
        {
            var iProgress = new EmbeddedFileExplorerGenericView.ItemTransferProgress()
            {
                ID = id,
                Filename = filename,
                OriginPath = source,
                DestinationPath = destination,
                FileSize = (size == 0) ? 1 : size,
                IsDownload = isDownload
            };

            ThreadManager.Invoke(()=>
            {
                lstProgress.Add(iProgress);

                // The columns are, in order: filename, direction, origin, destination, estimated
                // time, speed, percent text, and the record object in column 7.
                storeTransfers.AppendValues(iProgress.Filename, iProgress.Direction, 
                    iProgress.OriginPath, iProgress.DestinationPath, iProgress.EstimatedTime,
                    iProgress.CurrentSpeed, iProgress.Percent + " %", iProgress);
            }, false);

            if (!tvTransfers.Visible)
                tvTransfers.Visible = true;
        }

        private string GetLocalizedString(string id)
        {
            return LocalizationManager.GetUIText(id);
        }

        /// <summary>
        /// With SFTP disabled, the flag is cleared so that a later manual open shows the panel.
        /// Otherwise the toggle is clicked: that flips Active, and its Toggled handler runs
        /// ToggleFileTransfer as if the user had opened the panel.
        /// </summary>
        private void ManageSftpConnectionLayout()
        {
            if (!Connection.Terminal.UseSftpForFileTransfer)
            {
                checkStartSftpMinimized = false;
                return;
            }

            btnOpenSftp.Click();
        }

        private SshSftpView sftpView;
        private bool hasDisconnected;
        private bool canReconnect;
        /// <summary>
        /// Null means no limited reconnect is in progress. Reconnect(int) sets it, and Reconnect
        /// counts it down.
        /// </summary>
        private int? tryReconnectCountdown;

        /// <summary>
        /// The first call builds the SFTP panel, subscribes to its transfer events, puts it in the
        /// first pane and connects it. Later calls only show or hide the existing panel and the
        /// refresh button to follow the toggle. Closing the panel also hides the transfer list.
        /// </summary>
        private void ToggleFileTransfer()
        {
            if (sftpView == null)
            {
                this.sftpView = new SshSftpView(Connection, InternalTerminal);
                sftpView.NoShowAll = true;
                sftpView.AddProgress += AddProgress;
                sftpView.Progress += OnProgress;
                sftpView.ProgressCompleted += ProgressCompleted;
                sftpView.RemoveProgress += id => RemoveProgress(id);

                splitView.Add1(sftpView);

                // This runs only on the automatic open from ManageSftpConnectionLayout. The panel
                // honours StartSFTPMinimized, and the button is set to match the panel with the handler
                // detached, so the reset does not call ToggleFileTransfer again.
                if (checkStartSftpMinimized)
                {
                    checkStartSftpMinimized = false;
                    sftpView.Visible = !Connection.Terminal.StartSFTPMinimized;

                    btnOpenSftp.Toggled -= OnOpenFileTransferToggled;
                    btnOpenSftp.Active = sftpView.Visible;
                    btnOpenSftp.Toggled += OnOpenFileTransferToggled;
                }
                else
                {
                    sftpView.Visible = true;
                }

                sftpView.Connect();
                btnRefresh.Visible = true;
                return;
            }

            if (tvTransfers.Visible && !btnOpenSftp.Active)
            {
                tvTransfers.Visible = false;
            }

            sftpView.Visible = btnOpenSftp.Active;
            btnRefresh.Visible = btnOpenSftp.Active;
        }
        
        /// <summary>
        /// The record's size and progress are updated where the event arrives, and then the row is
        /// rewritten on the UI thread. Returning true stops Foreach at the first matching row. The
        /// record column index comes from WidgetUtils.GetSharpValueIndex.
        /// </summary>
        private void OnProgress(nint transferId, ulong progress, ulong size)
        {
            var item = lstProgress?.FirstOrDefault(x => x.ID.Equals(transferId));

            if(item == null)
                return;

            item.FileSize = size;
            item.FileProgress = progress;

            ThreadManager.Invoke(() =>
            {
                storeTransfers.Foreach((model, currentPath, currentIter) =>
                {
                    if (((EmbeddedFileExplorerGenericView.ItemTransferProgress)storeTransfers.GetValue(currentIter, WidgetUtils.GetSharpValueIndex(storeTransfers))).Equals(item))
                    {
                        storeTransfers.SetValues(currentIter, item.Filename, 
                            item.Direction, item.OriginPath, item.DestinationPath, 
                            item.EstimatedTime, item.CurrentSpeed, item.Percent + " %", 
                            item);

                        if (!tvTransfers.Visible)
                        {
                            tvTransfers.Visible = true;
                        }

                        return true;
                    }

                    return false;
                });
            }, false);
        }

        /// <summary>
        /// Hands terminal prompts to the shared terminal handler, with the key data, the
        /// connection, and whether authentication is answered inside the terminal.
        /// </summary>
        private void OnInteractive(object sender, Interactive interactive)
        {
            DaldevelTerminalManager.OnInteractive(Engine, sender, interactive,
                new TerminalInteractiveParameters
                {
                    KeyData = InternalTerminal.KeyData,
                    Connection = Connection,
                    IsAuthOnTerminal = InternalTerminal.InteractiveAuthOnTerminal
                });
        }

        /// <summary>
        /// Marks the record completed and rewrites every row that holds it, so the percent and
        /// speed columns show their final values.
        /// </summary>
        private void ProgressCompleted(nint id)
        {
            ThreadManager.Invoke(() =>
            {
                var item = lstProgress?.FirstOrDefault(x => x.ID.Equals(id));

                if (item == null)
                {
                    return;
                }

                item.Completed = true;

                storeTransfers.Foreach((model, currentPath, currentIter) =>
                {
                    if (((EmbeddedFileExplorerGenericView.ItemTransferProgress)storeTransfers.GetValue(currentIter, 7)).Equals(item))
                    {
                        storeTransfers.SetValues(currentIter, item.Filename, 
                            item.Direction, item.OriginPath, item.DestinationPath, 
                            item.EstimatedTime, item.CurrentSpeed, item.Percent + " %", 
                            item);
                    }

                    return false;
                });
            }, false);
        }

        /// <summary>
        /// Returns quietly on an empty path, or on a path with no directory part. It creates the
        /// directory and the file when they are missing, and checks each again before writing. The
        /// message is prefixed with the current date and time and written as given, with no line
        /// break added. Any I/O exception is logged and not rethrown.
        /// </summary>
        private void SendLogToPath(string logPath, string message, LogType type)
        {
            if (string.IsNullOrEmpty(logPath))
                return;

            string path = System.IO.Path.GetDirectoryName(logPath);

            if (string.IsNullOrEmpty(path))
                return;

            try
            {
                if (!System.IO.Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);

                    if (!System.IO.Directory.Exists(path))
                        return;
                }

                if (!File.Exists(logPath))
                {
                    using (FileStream fs = File.Create(logPath))
                    {
                        fs.Close();
                    }

                    if (!File.Exists(logPath))
                    {
                        return;
                    }
                }

                using (StreamWriter w = File.AppendText(logPath))
                {
                    string contents = $"[{DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}] {message}";
                    w.Write(contents);
                    w.Close();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        }

        /// <summary>
        /// If recording cannot start, the view is closed through a deferred push, and the
        /// after-connect work is skipped.
        /// </summary>
        private void SshTerminalConnected(object sender, EventArgs args)
        {
            if (!RecorderManager.StartRecording(this))
            {
                ThreadManager.Push(() =>
                {
                    connecting = false;
                    EmbeddedViewManager.Close(this);
                }, 100);

                return;
            }

            // When the key comes from PrivateKeyData, the file at PrivateKeyFileName is deleted
            // once the session is up.
            if (!string.IsNullOrEmpty(Connection.Terminal.PrivateKeyData) && File.Exists(Connection.Terminal.PrivateKeyFileName))
            {
                File.Delete(Connection.Terminal.PrivateKeyFileName);
            }

            if (Connection == null)
            {
                return;
            }

            // PuTTY-type connections in sub-mode 0 send their commands through their descriptor.
            // All others build a single macro queue.
            if (Connection.ConnectionType == ConnectionType.Putty && Connection.SubMode == 0)
            {
                PuttyConnectionTypeDescriptor.SendCommands(Connection);
            }
            else
            {
                var macroQueue = new List<TerminalMacro>();

                if (!Connection.Terminal.AfterConnectMacros.IsNullOrEmpty())
                {
                    foreach (var macro in Connection.Terminal.AfterConnectMacros) macroQueue.Add(new TerminalMacro(macro, string.Empty));
                }

                if (!Connection.Terminal.AfterConnectMacrosMore.IsNullOrEmpty())
                {
                    foreach (var macro in Connection.Terminal.AfterConnectMacrosMore) macroQueue.Add(new TerminalMacro(macro, string.Empty));
                }

                if (!Connection.Terminal.AfterConnectTerminalMacros.IsNullOrEmpty())
                {
                    foreach (var macro in Connection.Terminal.AfterConnectTerminalMacros) macroQueue.Add(new TerminalMacro(macro.Macro, macro.ExpectedPrompt, macro.Timeout));
                }

                // Each queued macro gets an optional {ENTER} and then a {DELAY}. For example, "ls"
                // with the enter option becomes "ls{ENTER}{DELAY}". The command line is added
                // after this loop, so it gets {ENTER} and no {DELAY}.
                foreach (var macro in macroQueue)
                {
                    if (Connection.Terminal.AfterConnectMacroEnterAfterCommand)
                    {
                        macro.Macro += "{ENTER}";
                    }

                    macro.Macro += "{DELAY}";
                }

                if (!string.IsNullOrEmpty(Connection.CommandLine))
                {
                    string cmdLine = string.Empty;

                    // The command line is used only when all five parameter types are Undefined.
                    // Otherwise cmdLine stays empty and the queued entry is just {ENTER}.
                    if (Connection.Cmd.Parameter1DataType == CmdParamDataType.Undefined && Connection.Cmd.Parameter2DataType == CmdParamDataType.Undefined && Connection.Cmd.Parameter3DataType == CmdParamDataType.Undefined && Connection.Cmd.Parameter4DataType == CmdParamDataType.Undefined && Connection.Cmd.Parameter5DataType == CmdParamDataType.Undefined)
                    {
                        cmdLine = Connection.CommandLine;
                    }

                    cmdLine = cmdLine.Trim();

                    macroQueue.Add(new TerminalMacro($"{cmdLine}{{ENTER}}", string.Empty));
                }

                SendKeyManager.SendToTerminal(Engine, macroQueue.ToArray(), Connection.Terminal.AfterConnectMacroDelay, Connection, Connection.AllowPasswordVariable, this);
            }

            // These steps run after the macros are queued. The SFTP panel may open, broadcast
            // input is enabled for this terminal, and connecting is cleared.
            ManageSftpConnectionLayout();
            TerminalBroadcastManager.RegisterBroadcast(this);
            connecting = false;
        }

        /// <summary>
        /// Setting Connected to false first tears down the SFTP panel. While Reconnect is running,
        /// this handler only releases the wait loop through canReconnect and skips the disconnect
        /// actions.
        /// </summary>
        private void SshTerminalDisconnected(object sender, EventArgs args)
        {
            Connected = false;

            if (reconnecting)
            {
                canReconnect = true;
                return;
            }

            UIService.Invoke(() =>
            {
                TerminalBroadcastManager.UnregisterBroadcast(this);
                connecting = false;

                // Ok and None count as normal endings. Any other completion code is shown with its
                // name and its numeric value.
                if (InternalTerminal.DisconnectionReason != CompletionCode.Ok && InternalTerminal.DisconnectionReason != CompletionCode.None)
                {
                    UIService.ShowErrorMessage(UIResources.lblDisconnected, $"Error: {InternalTerminal.DisconnectionReason}\nCode: {(int)InternalTerminal.DisconnectionReason}");
                }
            });

            // The connection's own disconnect action wins, and the global option is used only when
            // the connection's action is Unset.
            var sessionDisconnectCommand = Connection.Terminal.DisconnectAction;

            if (sessionDisconnectCommand == TerminalDisconnectAction.Unset)
            {
                sessionDisconnectCommand = OptionManager.Options.Terminal.DisconnectAction;
            }

            switch (sessionDisconnectCommand)
            {
                case TerminalDisconnectAction.ReconnectWhileHasOpenTabTenTimes:
                    Reconnect(4);
                    break;
                case TerminalDisconnectAction.ReconnectWhileHasOpenTab:
                    ThreadManager.Invoke(NotifyDisconnected, false);
                    hasDisconnected = true;
                    Connected = false;
                    break;
                // The disconnecting flag makes the connection close only once, even if the handler
                // runs again.
                default:
                    Connected = false;
                    if (!disconnecting)
                    {
                        OpenedConnectionManager.Close(Engine, Connection);
                        disconnecting = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// The session log and the general log are each written only when their flag is enabled,
        /// and the same message can go to both files.
        /// </summary>
        private void SshTerminalLog(object sender, LogType type, string message)
        {
            if (Connection?.Terminal == null)
            {
                return;
            }

            if (sessionLoggingEnabled)
            {
                SendLogToPath(sessionLogFile, message, type);
            }

            if (loggingEnabled)
            {
                SendLogToPath(logFile, message, type);
            }
        }

        /// <summary>
        /// Returns whether the paste may proceed and the text to paste. Only a Yes response
        /// proceeds, and the pasted text is then taken from the dialog, which may differ from the
        /// original. Ticking the disable option turns the global warning off for later pastes. The
        /// dialog is disposed on every path.
        /// </summary>
        private (bool ok, string text) Terminal_OnMultilineWarning(object sender, string text)
        {
            if (OptionManager.Options.Terminal.WarnOnMultilinePaste == DefaultBoolean.False)
                return (true, text);

            var warning = new TerminalMultilinePasteWarningWindow(text);

            try
            {
                var response = (ResponseType)warning.Run();

                if (response != ResponseType.Yes)
                    return (false, text);

                if (warning.DisableThisWarning)
                    OptionManager.Options.Terminal.WarnOnMultilinePaste = DefaultBoolean.False;

                return (true, warning.Clipboard);
            }
            finally
            {
                warning.Dispose();
            }
        }

        /// <summary>
        /// Removes exactly the handlers that Setup attached, and is used by Disconnect on a
        /// deliberate disconnect.
        /// </summary>
        private void UnregisterCallbacks()
        {
            InternalTerminal.Connected -= SshTerminalConnected;
            InternalTerminal.Disconnected -= SshTerminalDisconnected;
            InternalTerminal.SshServerAuthentication -= SshTerminalServerMismatch;
            InternalTerminal.Log -= SshTerminalLog;
            InternalTerminal.MultilineWarning -= Terminal_OnMultilineWarning;
            InternalTerminal.Interactive -= OnInteractive;
        }

        private void OnOpenFileTransferToggled(object sender, EventArgs args)
        {
            ToggleFileTransfer();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            // The property pattern is false for a null panel as well as a hidden one, so a refresh
            // happens only while the panel is shown.
            if (sftpView is not { Visible: true })
                return;

            sftpView.Refresh();
        }
    }
}
