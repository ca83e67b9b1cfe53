/*
 * Drives an embedded Telnet terminal tab on an XtermTelnet control, following the same connect
 * cycle as the SSH view. Setup attaches the Connected, Disconnected, Log and Interactive handlers,
 * and OnConnect connects and reports failure. TelnetConnected starts recording and sends the
 * after-connect macros, and TelnetDisconnected detaches the handlers and closes the tab. The
 * closed field is set when Disconnect cancels a pending connect, and it makes the Connected and
 * Disconnected handlers stop early. There is no reconnect path and no broadcast registration.
 * Every disconnect ends with LateClose unless the view is already disconnecting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using RecorderManager = Daldevel.RemoteDesktopManager.Managers.RecorderManager;

namespace Client.Views.Embedded;

public class EmbeddedTelnetTerminalView : EmbeddedXtermView
{
    public EmbeddedTelnetTerminalView(EmbeddedConnectionResult result) : base(result) { }

    protected override bool UseAsyncConnect => true;
    private XtermTelnet InternalTerminal => Terminal as XtermTelnet;

    /// <summary>
    /// Set only by Disconnect while a connect is pending. Once it is true, the Connected and
    /// Disconnected handlers return without acting.
    /// </summary>
    private bool closed = false;

    public override void Disconnect()
    {
        base.Disconnect();
        //Allow to cancel the connexion if it's not yet open
        if (disconnecting && connecting)
        {
            InternalTerminal.Connected -= TelnetConnected;
            InternalTerminal.Disconnected -= TelnetDisconnected;
            InternalTerminal.Log -= TelnetLog;
            InternalTerminal.Interactive -= OnInteractive;
            closed = true;
        }
    }

    public override void FocusContent()
    {
        // Focus goes to the container rather than to the terminal widget itself.
        xtermContainer.GrabFocus();
    }

    public override bool Setup(Connection connection, OpenConnectionMode mode)
    {
        base.Setup(connection, mode);
        // These four subscriptions are removed in three places: Disconnect, the recording-failure
        // branch and TelnetDisconnected. All three must stay in step with this list.
        InternalTerminal.Connected += TelnetConnected;
        InternalTerminal.Disconnected += TelnetDisconnected;
        InternalTerminal.Log += TelnetLog;
        InternalTerminal.Interactive += OnInteractive;
        InternalTerminal.LocalizeContextMenu(GetLocalizedString);
        return true;
    }

    protected override void OnConnect()
    {
        connecting = true;
        // Connect's result is stored in the shared connected flag that OnConnectCompleted returns.
        // A false result shows an error naming the connection.
        ThreadManager.Invoke(() => { connected = InternalTerminal.Connect(); });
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
        // Clears the pending flag whatever the outcome, and focuses the container only on success.
        connecting = false;
        if (connected)
        {
            FocusContent();
        }

        return connected;
    }

    private void OnInteractive(object sender, Interactive interactive)
    {
        DaldevelTerminalManager.OnInteractive(sender, interactive, new TerminalInteractiveParameters
        {
            KeyData = InternalTerminal.KeyData,
            Connection = Connection,
            IsAuthOnTerminal = InternalTerminal.InteractiveAuthOnTerminal
        });
    }

    private string GetLocalizedString(string id)
    {
        return LocalizationManager.GetUIText(id);
    }

    private void TelnetConnected(object sender, EventArgs args)
    {
        // When recording cannot start, the handlers are detached and the tab is closed on a pushed
        // thread, and no macros are sent.
        if (!RecorderManager.StartRecording(this))
        {
            ThreadManager.Push(() =>
            {
                connecting = false;
                InternalTerminal.Connected -= TelnetConnected;
                InternalTerminal.Disconnected -= TelnetDisconnected;
                InternalTerminal.Log -= TelnetLog;
                InternalTerminal.Interactive -= OnInteractive;
                EmbeddedViewManager.Close(this);
            });

            return;
        }

        // A connect that completes after Disconnect has cancelled it sends nothing.
        if (closed)
        {
            return;
        }

        // The PuTTY command step and the reset of connecting run on the UI thread. The macro list
        // below is built and sent on the thread that raised the Connected event.
        UIService.Invoke(() =>
        {
            // Only the Putty connection type in sub mode 0 sends PuTTY commands. Unlike in the SSH
            // view, the macros below are still sent for it.
            if (Connection.ConnectionType == ConnectionType.Putty && Connection.SubMode == 0)
            {
                //Putty
                PuttyConnectionTypeDescriptor.SendCommands(Connection);
            }

            connecting = false;
        });

        // Macros are queued as AfterConnectMacros, then AfterConnectMacrosMore, then
        // AfterConnectTerminalMacros with their prompts and timeouts. Each gets an optional
        // {ENTER} and then {DELAY}, so "ls" becomes "ls{ENTER}{DELAY}".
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

        foreach (TerminalMacro terminalMacro in macros)
        {
            if (Connection.Terminal.AfterConnectMacroEnterAfterCommand)
            {
                terminalMacro.Macro += "{ENTER}";
            }

            terminalMacro.Macro += "{DELAY}";
        }


        // The command line is added after the suffix loop, so it gets only {ENTER}. It is used
        // only when all five parameter data types are None; otherwise an empty command followed by
        // {ENTER} is queued.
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

        SendKeyManager.SendToTerminal(macros.ToArray(), Connection.Terminal.AfterConnectMacroDelay, Connection,
            Connection.AllowPasswordVariable, this);
    }

    private void TelnetDisconnected(object sender, EventArgs args)
    {
        // Once Disconnect has cancelled a pending connect, this event is ignored.
        if (closed)
        {
            return;
        }

        UIService.Invoke(() =>
        {
            InternalTerminal.Connected -= TelnetConnected;
            InternalTerminal.Disconnected -= TelnetDisconnected;
            InternalTerminal.Log -= TelnetLog;
            InternalTerminal.Interactive -= OnInteractive;
            connecting = false;


            // Every reason other than Success, including Cancelled, shows an error text built from
            // the completion code.
            if (InternalTerminal.DisconnectionReason != CompletionCode.Success)
            {
                UIService.ShowErrorMessage(UIResources.lblDisconnected,
                    DaldevelProtocolsHelper.StringFromError(InternalTerminal.DisconnectionReason));
            }

            // The tab always closes after a disconnect. The disconnecting guard only stops
            // LateClose from running twice.
            if (!disconnecting)
            {
                disconnecting = true;
                LateClose();
            }
        });
    }

    private void TelnetLog(object sender, LogType type, string message)
    {
        // Messages are dropped when the view has no connection or terminal settings. Otherwise
        // each enabled log, session and general, gets its own copy.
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

    private void SendLogToPath(string logPath, string message, LogType type)
    {
        // Empty paths, and paths without a directory part such as a bare file name, are ignored.
        if (string.IsNullOrEmpty(logPath))
        {
            return;
        }

        string dir = System.IO.Path.GetDirectoryName(logPath);

        if (string.IsNullOrEmpty(dir))
        {
            return;
        }

        // The directory and file are created on demand and checked again, and the message is
        // dropped if either is still missing. Exceptions from these IO calls are not caught here
        // and propagate out of TelnetLog.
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

        // Entries start with the local date and time in the current culture's formats, and no
        // trailing line break is added.
        string finalMessage = $"[{DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}] {message}";

        sw.Write(finalMessage);
        sw.Close();
    }

    private void TerminalOnNewRecordData(object sender, EventArgs e)
    {
        RecorderManager.RecordData(this);
    }
}
