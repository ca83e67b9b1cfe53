/*
 * Drives an embedded SSH terminal tab. Setup configures the XtermSsh control and attaches handlers
 * to its events, and OnConnect and OnConnectCompleted run the connect and report failure. The
 * Connected and Disconnected handlers start recording, replay the after-connect macros, register
 * or unregister broadcasting, and close or reconnect the tab. The connecting, connected and
 * disconnecting flags are shared with the base view. Reconnect sets the reconnecting flag, and the
 * Disconnected handler reads and clears it. UnregisterCallbacks detaches the handlers when the
 * session ends, unless a reconnect is in progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Client.Windows;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Embedded;

public partial class EmbeddedSshTerminalView : EmbeddedXtermView
{
    /// <summary>
    /// Set by Reconnect so that the Disconnected handler keeps the event handlers attached and
    /// calls OnConnect instead of closing the tab. It is cleared at the end of that handler.
    /// </summary>
    private bool reconnecting;

    public EmbeddedSshTerminalView(EmbeddedConnectionResult result) : base(result) { }

    protected override bool UseAsyncConnect => true;

    /// <summary>
    /// Filled in Setup from the connection's own setting, falling back to the global terminal
    /// option when the connection leaves it as None.
    /// </summary>
    private bool AlwaysAcceptFingerprint { get; set; }
    private XtermSsh InternalTerminal => Terminal as XtermSsh;

    public override void Disconnect()
    {
        base.Disconnect();
        // When base.Disconnect leaves disconnecting set while a connect is still pending, the
        // handlers are detached now so a late Connected or Disconnected event does not act on a
        // view that is going away.
        if (disconnecting && connecting)
        {
            UnregisterCallbacks();
        }
    }

    public override void FocusContent()
    {
        InternalTerminal.GrabFocus();
    }

    public override void Reconnect()
    {
        // The flag must be set before the terminal disconnects, because the resulting Disconnected
        // event reads it to decide between reconnecting and closing.
        reconnecting = true;
        InternalTerminal.Disconnect();
    }

    public override bool Setup(Connection connection, OpenConnectionMode mode)
    {
        base.Setup(connection, mode);

        // A connection value of True or False wins, and only None defers to the global option.
        // Example: connection None with global True gives true, and connection False gives false
        // whatever the global value is.
        if (connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean != DefaultBoolean.None)
        {
            AlwaysAcceptFingerprint = connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.True;
        }
        else
        {
            AlwaysAcceptFingerprint =
                OptionManager.Options.Terminal.AlwaysAcceptFingerprint == DefaultBoolean.True;
        }

        InternalTerminal.PreConnectionBlob = connection.Terminal.PreConnectionBlob;
        InternalTerminal.UserSpecifiedServerName = connection.UserSpecifiedServerName;

        // Every handler attached here is removed in UnregisterCallbacks, so the two lists must
        // stay in step.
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

    public byte[] GetTerminalRecordData()
    {
        return InternalTerminal.RecordGet();
    }

    protected override void OnConnect()
    {
        // Set before connecting so Disconnect can tell that a connect is still pending.
        connecting = true;
        ThreadManager.Invoke(() => { connected = InternalTerminal.Connect(); });
        // A false result from Connect shows an error naming the connection. The connecting flag is
        // left for OnConnectCompleted to clear.
        if (!connected)
        {
            ThreadManager.Invoke(() =>
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToHostX, Connection.Name));
            });
        }
    }

    protected override bool OnConnectCompleted()
    {
        // Clears the pending flag whatever the outcome and moves keyboard focus to the terminal
        // only on success. The return value reports whether the connect worked.
        connecting = false;
        if (connected)
        {
            FocusContent();
        }

        return connected;
    }

    private void OnInteractive(object sender, Interactive interactive)
    {
        // Forwards interactive prompts to the shared terminal manager, together with the
        // terminal's key data, the connection, and whether authentication happens inside the
        // terminal.
        DaldevelTerminalManager.OnInteractive(sender, interactive, new TerminalInteractiveParameters
        {
            KeyData = InternalTerminal.KeyData,
            Connection = Connection,
            IsAuthOnTerminal = InternalTerminal.InteractiveAuthOnTerminal
        });
    }

    private void SendLogToPath(string logPath, string message, LogType type)
    {
        // A null or empty path, or a path with no directory part such as a bare file name, makes
        // the write a silent no-op.
        if (string.IsNullOrEmpty(logPath))
        {
            return;
        }

        string dir = Path.GetDirectoryName(logPath);

        if (string.IsNullOrEmpty(dir))
        {
            return;
        }

        try
        {
            // The directory and file are created on demand and checked again afterwards. If either
            // still does not exist, the message is dropped.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);

                //Directory creation failed
                if (!Directory.Exists(dir))
                {
                    return;
                }
            }

            if (!File.Exists(logPath))
            {
                using (FileStream fileStream = File.Create(logPath))
                {
                    fileStream.Close();
                }

                //File creation failed
                if (!File.Exists(logPath))
                {
                    return;
                }
            }

            using StreamWriter sw = File.AppendText(logPath);

            // Each entry is prefixed with the local date and time in the current culture's short
            // date and long time formats. No line break is appended, so line separation depends on
            // the message itself.
            string finalMessage =
                $"[{DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}] {message}";

            sw.Write(finalMessage);
            sw.Close();
        }
        catch (Exception e)
        {
            // Any IO exception is logged and swallowed here, so it does not reach the Log event
            // that raised it.
            LogManager.LogError(e);
        }
    }

    private string GetLocalizedString(string id)
    {
        return LocalizationManager.GetUIText(id);
    }

    private void SshTerminalConnected(object sender, EventArgs args)
    {
        // If recording cannot start, the session is abandoned: on a pushed thread the handlers are
        // detached and the tab is closed, and no macros are sent.
        if (!RecorderManager.StartRecording(this))
        {
            ThreadManager.Push(() =>
            {
                connecting = false;
                UnregisterCallbacks();
                EmbeddedViewManager.Close(this);
            });

            return;
        }

        //Delete keyfile after connexion
        if (!string.IsNullOrEmpty(Connection?.Terminal.PrivateKeyData))
        {
            if (File.Exists(Connection.Terminal.PrivateKeyFileName))
            {
                File.Delete(Connection.Terminal.PrivateKeyFileName);
            }
        }

        // Returning here skips the macros and the broadcast registration, and leaves the
        // connecting flag as it was.
        if (Connection == null) //connection can be closed in the mean time
        {
            return;
        }

        // PuTTY-type connections in sub mode 0 send their commands through the PuTTY descriptor
        // instead of the macro list built below.
        if (Connection.ConnectionType == ConnectionType.TerminalPutty && Connection.SubMode == 0)
        {
            //Putty
            PuttyConnectionTypeDescriptor.SendCommands(Connection);
        }
        else
        {
            // Macros are queued in a fixed order. AfterConnectMacros come first, then
            // AfterConnectMacrosMore, both with no expected prompt and a zero timeout.
            // AfterConnectTerminalMacros come last, with their own prompt and timeout.
            List<TerminalMacro> macros = new List<TerminalMacro>();

            if (!ArrayUtils.IsNullOrEmpty(Connection.Terminal.AfterConnectMacros))
            {
                foreach (string macro in Connection.Terminal.AfterConnectMacros)
                {
                    macros.Add(new TerminalMacro(macro, string.Empty, 0));
                }
            }

            if (!ArrayUtils.IsNullOrEmpty(Connection.Terminal.AfterConnectMacrosMore))
            {
                foreach (string macro in Connection.Terminal.AfterConnectMacrosMore)
                {
                    macros.Add(new TerminalMacro(macro, string.Empty, 0));
                }
            }

            if (!ArrayUtils.IsNullOrEmpty(Connection.Terminal.AfterConnectTerminalMacros))
            {
                macros.AddRange(Connection.Terminal.AfterConnectTerminalMacros.Select(m => new TerminalMacro(m.Macro, m.ExpectedPrompt, m.Timeout)));
            }

            // Each queued macro gets an optional {ENTER} and then {DELAY}. Example: the macro "ls"
            // becomes "ls{ENTER}{DELAY}" with EnterAfterCommand on, and "ls{DELAY}" with it off.
            foreach (TerminalMacro terminalMacro in macros)
            {
                if (Connection.Terminal.AfterConnectMacroEnterAfterCommand)
                {
                    terminalMacro.Macro += "{ENTER}";
                }

                terminalMacro.Macro += "{DELAY}";
            }

            // The command line is appended after the suffix loop, so it receives only {ENTER} and
            // no {DELAY}.
            if (!string.IsNullOrEmpty(Connection.CommandLine)) //If script exist
            {
                string cmdStr = string.Empty;

                //Just in case...
                if (Connection.Cmd.Parameter1DataType == CmdParamDataType.None
                    && Connection.Cmd.Parameter2DataType == CmdParamDataType.None
                    && Connection.Cmd.Parameter3DataType == CmdParamDataType.None
                    && Connection.Cmd.Parameter4DataType == CmdParamDataType.None
                    && Connection.Cmd.Parameter5DataType == CmdParamDataType.None)
                {
                    cmdStr = Connection.CommandLine;
                }

                cmdStr = cmdStr.Trim();

                macros.Add(new TerminalMacro(cmdStr + "{ENTER}", string.Empty, 0));
            }

            // The whole list is sent with the connection's delay setting and its password-variable
            // permission.
            SendKeyManager.SendToTerminal(macros.ToArray(), Connection.Terminal.AfterConnectMacroDelay, Connection,
                Connection.AllowPasswordVariable, this);
        }

        // Registration happens only after a successful connect and is undone in the Disconnected
        // handler.
        TerminalBroadcastManager.RegisterBroadcast(this);

        connecting = false;
    }

    public override MenuItem[] GetSpecialCommands()
    {
        // The only special command opens the terminal command palette.
        MenuItem item = new MenuItem(UIResources.mnuExecuteCommandFromPalette);
        item.Activated += (_, _) => { ActionManager.ShowTerminalCommandPalette(); };

        return
        [
            item
        ];
    }

    private void SshTerminalDisconnected(object sender, EventArgs args)
    {
        // Runs on the UI thread because it shows dialogs and may close or reconnect the tab.
        UIService.Invoke(() =>
        {
            // During a reconnect the handlers stay attached so that the next Connected event is
            // still handled.
            if (!reconnecting)
            {
                UnregisterCallbacks();
            }

            TerminalBroadcastManager.UnregisterBroadcast(this);
            connecting = false;

            // Success and Cancelled end the session quietly. Any other reason shows its name on
            // one line and its numeric value on the next, as "Error: <name>" and "Code: <number>".
            if (InternalTerminal.DisconnectionReason != CompletionCode.Success
                && InternalTerminal.DisconnectionReason != CompletionCode.Cancelled)
            {
                UIService.ShowErrorMessage(UIResources.lblDisconnected,
                    $"Error: {InternalTerminal.DisconnectionReason}\nCode: {(int)InternalTerminal.DisconnectionReason}");
            }

            // Reconnecting takes priority over auto-close. The tab closes only when the connection
            // or the global options ask for it, and the disconnecting guard stops LateClose from
            // running twice.
            if (reconnecting)
            {
                OnConnect();
            }
            else if (Connection.Terminal.CloseOnDisconnect
                     || OptionManager.Options.AutoCloseTabOnDisconnect)
            {
                if (!disconnecting)
                {
                    disconnecting = true;
                    LateClose();
                }
            }

            reconnecting = false;
        });
    }

    private void SshTerminalLog(object sender, LogType type, string message)
    {
        // Log messages are dropped when the view no longer has a connection or terminal settings.
        if (Connection?.Terminal == null)
        {
            return;
        }

        // The session log and the general log are independent, so one message can be written to
        // both files.
        if (sessionLoggingEnabled)
        {
            SendLogToPath(sessionLogFile, message, type);
        }

        if (loggingEnabled)
        {
            SendLogToPath(logFile, message, type);
        }
    }

    private (bool Allow, string Result) Terminal_OnMultilineWarning(object sender, string text)
    {
        // With the warning turned off globally, the pasted text passes through unchanged and no
        // dialog is shown.
        if (OptionManager.Options.Terminal.WarnOnMultilinePaste == DefaultBoolean.False)
        {
            return (true, text);
        }

        TerminalMultilinePasteWarningWindow warningWindow = new TerminalMultilinePasteWarningWindow(text);

        try
        {
            // Any answer other than Yes blocks the paste and returns the original text.
            if (warningWindow.Run() != (int)ResponseType.Yes)
            {
                return (false, text);
            }

            // Ticking the window's option turns the warning off globally for later pastes.
            if (warningWindow.DisableThisWarning)
            {
                OptionManager.Options.Terminal.WarnOnMultilinePaste = DefaultBoolean.False;
            }

            // On Yes, the text taken from the window's Clipboard property is pasted rather than
            // the original argument.
            return (true, warningWindow.Clipboard);
        }
        finally
        {
            // The dialog is disposed on every path, including the early return.
            warningWindow.Dispose();
        }
    }

    /// <summary>
    /// Detaches the six handlers that Setup attached. The context menu localizer is not an event
    /// and is left as set.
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
}
