/*
 * Runs an SSH tunnel session inside an embedded GTK view. The constructor migrates legacy terminal
 * connections and builds an SSH terminal widget whose events are wired to the handlers here. Setup
 * then validates the host and log path, configures that terminal and adds a row for each port
 * forward, so it has to run before Connect starts the terminal. Terminal events drive the status
 * label, the disconnect policy (close, keep open or up to five reconnect attempts), per-connection
 * event logging to a file, and the host key and fingerprint prompts. Close and the disconnect
 * handler share the disconnecting and isClosing flags so the session is not closed twice and a
 * disconnect raised inside Close is ignored.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Windows;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Services.Helpers;
using static Client.Helpers.BuilderHelper;
using static Daldevel.RemoteDesktopManager.Extensions;
using DialogResult = System.Windows.Forms.DialogResult;
using TerminalLogMode = Daldevel.Hub.Interoperability.Common.TerminalLogMode;
using TerminalLogOverwriteMode = Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode;

namespace Client.Views.Embedded
{
    /// <summary>
    /// Embedded view for a native SSH tunnel connection. The fields below marked with
    /// Builder.Object are bound by builder.Autoconnect in the constructor and are null until it
    /// runs.
    /// </summary>
    public class EmbeddedNativeSSHTunnelView : BaseEmbeddedView
    {
        [Builder.Object] readonly Label lblConnectionStatusConnecting;
        [Builder.Object] readonly Box boxContent;
        [Builder.Object] readonly Box boxTerminal;
        [Builder.Object] readonly Image imgLsofWarning;

        private bool hasConnected;
        /// <summary>
        /// Set once a disconnect or close is under way, so that Close does not disconnect twice and
        /// the disconnect handler closes the connection at most once.
        /// </summary>
        private bool disconnecting;
        private bool hasNativeContextClosed;
        /// <summary>
        /// True only while Close is calling terminal.Disconnect, so a Disconnected event raised
        /// during that call skips status updates, error reporting and reconnecting.
        /// </summary>
        private bool isClosing;
        /// <summary>
        /// Most recent message-type log line, appended to the error dialog shown when SSH algorithm
        /// negotiation fails.
        /// </summary>
        private string lastLogMessage;
        /// <summary>
        /// Count of consecutive reconnect attempts. A successful connect resets it, and it caps
        /// automatic reconnects at five.
        /// </summary>
        private int reconnectCount;
        private XtermSsh terminal;

        /// <summary>
        /// Uses the builder from CreateBuilder to load this view's UI definition and then defers to
        /// the main constructor.
        /// </summary>
        public EmbeddedNativeSSHTunnelView(EmbeddedConnectionResult result)
            : this(result, CreateBuilder())
        {
        }

        /// <summary>
        /// Status texts are read once at construction and reused by the terminal event handlers.
        /// </summary>
        readonly string statusConnected = Daldevel.RemoteDesktopManager.Properties.UIResources.lblConnectionStatusConnected;
        readonly string statusNotConnected = Daldevel.RemoteDesktopManager.Properties.UIResources.lblConnectionStatusNotConnected;
        readonly string statusReconnecting = Daldevel.RemoteDesktopManager.Properties.UIResources.lblConnectionStatusReconnecting;

        public EmbeddedNativeSSHTunnelView(EmbeddedConnectionResult result, Builder builder)
            : base(result, builder.GetRawOwnedObject(nameof(EmbeddedNativeSSHTunnelView)))
        {
            // Binds the Builder.Object fields. Every widget access below depends on this running
            // first.
            builder.Autoconnect(this);
            this.Translate();

            //This covers the old connection type Terminal + SSH. Newer connection will be using this connection type 
            if (Connection != null && Connection.ConnectionType == ConnectionType.Terminal)
            {
                // Derives the Terminal settings from the older Putty settings and then switches
                // the type. CreateTerminal below reads Connection.Terminal, so this must happen
                // first.
                Connection.Terminal = DaldevelTerminalManager.FromPuttyConnection(Connection.Putty);
                Connection.ConnectionType = ConnectionType.SSHTunnel;
            }

            CreateTerminal();

            // Clears the classes so that only one status style is active. The event handlers swap
            // the status class the same way.
            lblConnectionStatusConnecting.StyleContext.ClearClasses();
            lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusConnecting");

            lblConnectionStatusConnecting.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.lblConnectionStatusConnecting;
            imgLsofWarning.Pixbuf = Daldevel.RemoteDesktopManager.Managers.ImageResources.WarningSmall.ToPixbuf();
        }

        /// <summary>
        /// Closes the base view first, then disconnects the terminal unless a disconnect is already
        /// in progress. isClosing is reset right after the call, so it only covers events raised
        /// synchronously by Disconnect.
        /// </summary>
        public override void Close()
        {
            base.Close();
            if (terminal != null && !disconnecting)
            {
                isClosing = true;
                disconnecting = true;
                terminal.Disconnect();
            }
            isClosing = false;
        }

        /// <summary>
        /// Starts the terminal connection and then returns the base class result. The terminal must
        /// already be configured by Setup.
        /// </summary>
        public override bool Connect()
        {
            terminal.Connect();
            return base.Connect();
        }

        /// <summary>
        /// Returns false to stop the session from opening when the host is missing or the log path
        /// is unusable. The connection argument is adopted only if none is set yet. The host check
        /// reads Connection, while the remaining steps read the connection argument.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (Connection == null)
            {
                Connection = connection;
            }

            if (string.IsNullOrEmpty(Connection.Terminal.Host))
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheHostIsRequired);
                return false;
            }

            base.Setup(connection, openConnectionMode);

            if (connection.Terminal.EnableLogging)
            {
                var rslt = DaldevelTerminalManager.GetTerminalLogPath(connection);
                // Paths starting with "." are treated as relative and skip the root check. For
                // others, the path root must exist, so a path on a missing drive is rejected. An
                // exception from GetPathRoot on a malformed path ends in the invalid-path warning
                // instead.
                if (!rslt.StartsWith("."))
                {
                    try
                    {
                        String root = System.IO.Path.GetPathRoot(rslt);
                        if (String.IsNullOrEmpty(root) || !Directory.Exists(root))
                        {
                            UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToResolveTheLogPathPleaseMakeSureTheDriveExists);
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        LogManager.LogDebug(e.Message);
                        UIManager.ShowWarningMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheLogPathIsInvalidPleaseVerifyYourSettings);
                        return false;
                    }
                }
            }

            // Copies the connection's terminal settings into the terminal created in the
            // constructor, before Connect is called.
            EmbeddedNativeSshTunnelConnector.SetupTerminal(terminal, connection);

            foreach (PortForward portFwdSettings in connection.Terminal.PortForwards)
            {
                // Skips entries whose text form is empty. For each remaining entry, the code first
                // tries to free the local source port and then adds a settings row to boxContent.
                if (!string.IsNullOrEmpty(portFwdSettings.ToString()))
                {
                    UnlockSourcePort(portFwdSettings.SourcePort);
                    var view = new EmbeddedPortForwardSettingsView(portFwdSettings.Mode, portFwdSettings.Source, portFwdSettings.SourcePort, portFwdSettings.Destination, portFwdSettings.DestinationPort);
                    boxContent.Add(view);
                }
            }

            // Default defers to the global option. The terminal box is hidden only when logs are
            // off and terminal-based interactive authentication resolves to False. Otherwise it
            // stays visible for either of them.
            var interactiveAuth = connection.Terminal.InteractiveAuthOnTerminal;

            if (interactiveAuth == DefaultBoolean.Default)
            {
                interactiveAuth = OptionManager.Options.Terminal.InteractiveAuthOnTerminal;
            }

            if (!connection.Terminal.ShowLogs && interactiveAuth == DefaultBoolean.False)
            {
                boxTerminal.Visible = false;
            }
            return true;
        }

        /// <summary>
        /// Wraps the SSH terminal in a container, wires every terminal event to this view, and adds
        /// the container to boxTerminal.
        /// </summary>
        void CreateTerminal()
        {
            var xterm = new XtermSshContainer { Vexpand = true };
            terminal = xterm.Terminal;

            terminal.Connected += TerminalConnected;
            terminal.Disconnected += TerminalDisconnected;
            terminal.Log += TerminalLog;
            terminal.LogOverwrite += TerminalLogOverwrite;
            terminal.SshServerAuthentication += TerminalSshServerAuthentication;
            terminal.SshIsServerKnown += TerminalSshIsServerKnown;

            // The parameters object is built each time the event fires, so it carries the current
            // KeyData, Connection and interactive-auth flag rather than values captured at
            // creation.
            terminal.Interactive += (sender, interactive) => DaldevelTerminalManager.OnInteractive(sender, interactive, new TerminalInteractiveParameters
            {
                KeyData = terminal.KeyData,
                Connection = Connection,
                IsAuthOnTerminal = terminal.InteractiveAuthOnTerminal
            });

            // Pre-connection data and the user-specified server name are set here. The rest of the
            // configuration comes later from Setup.
            terminal.PreConnectionBlob = Connection.Terminal.PreConnectionBlob;
            terminal.UserSpecifiedServerName = Connection.UserSpecifiedServerName;

            xterm.Name = "terminal";
            boxTerminal.Add(xterm);
        }

        #region Terminal

        /// <summary>
        /// Marks the session as connected and resets the reconnect counter, so the five-attempt cap
        /// counts only consecutive failures. Widget changes are made through ThreadManager.Invoke.
        /// </summary>
        void TerminalConnected(object sender, EventArgs e)
        {
            hasConnected = true;
            reconnectCount = 0;

            ThreadManager.Invoke(() =>
            {
                lblConnectionStatusConnecting.Text = statusConnected;
                lblConnectionStatusConnecting.StyleContext.ClearClasses();
                lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusConnected");
            });

            // With HideOnConnect set and the main window present, the view hides itself once the
            // tunnel is up.
            if (Connection != null && Connection.Terminal.HideOnConnect && UIManager.FrmMain != null)
            {
                ThreadManager.Invoke(() => Hide());
            }

            // After a successful connect the terminal is hidden whenever logs are off, even if
            // Setup left it visible for interactive authentication.
            if (!Connection.Terminal.ShowLogs && hasConnected)
            {
                ThreadManager.Invoke(() => boxTerminal.Visible = false);
            }
        }

        /// <summary>
        /// Updates the status label, reports any failure, and then applies the resolved disconnect
        /// action. It returns at once while Close is disconnecting.
        /// </summary>
        void TerminalDisconnected(object sender, EventArgs e)
        {
            if (isClosing)
            {
                return;
            }

            ThreadManager.Invoke(() =>
            {
                lblConnectionStatusConnecting.Text = statusNotConnected;
                lblConnectionStatusConnecting.StyleContext.ClearClasses();
                lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusDisconnected");
            });
            var reason = terminal.DisconnectionReason;

            // A non-success code is logged with its number and text. Algorithm negotiation
            // failures always show an error with the last log line and configuration guidance,
            // ignoring silent mode. Other failures are shown only if silent mode is off and the
            // error display mode resolves to True: either True on the connection, or Default on
            // the connection with True globally.
            if (reason != CompletionCode.SUCCESS)
            {
                var message = string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnUnexpectedErrorOccuredErrorCodeX, reason) + "\r\n" + DaldevelProtocolsHelper.StringFromError(reason);
                LogManager.LogDebug(message);

                var showError = (Connection.Terminal.ErrorDisplayMode == DefaultBoolean.True) || (Connection.Terminal.ErrorDisplayMode == DefaultBoolean.Default && OptionManager.Options.Terminal.ErrorDisplayMode == DefaultBoolean.True);

                if (reason == CompletionCode.SSH_FAIL_NO_ALGO || reason == CompletionCode.SSH_FAIL_NO_MATCH)
                {
                    UIManager.ShowErrorMessage(message, $"{lastLogMessage}{Environment.NewLine}{Daldevel.RemoteDesktopManager.Properties.MsgResources.ToConfigureAlgorithmSupportSee}{Environment.NewLine}https://docs.example/redirection/ssh-algorithms");
                }
                else if (!Connection.Terminal.SilentMode && showError)
                {
                    UIManager.ShowMessage(message);
                }
            }

            // CloseOnDisconnect set to false forces KeepOpen and overrides DisconnectAction.
            // Otherwise Default falls back to the global option. For example, CloseOnDisconnect
            // true, DisconnectAction Default and global Reconnect resolve to Reconnect.
            var disconnectBehavior = Connection.Terminal.DisconnectAction;
            if (!Connection.Terminal.CloseOnDisconnect)
            {
                disconnectBehavior = TerminalDisconnectAction.KeepOpen;
            }

            if (disconnectBehavior == TerminalDisconnectAction.Default)
            {
                disconnectBehavior = OptionManager.Options.Terminal.DisconnectAction;
            }

            switch (disconnectBehavior)
            {
                case TerminalDisconnectAction.KeepOpen:
                    break;
                // Any action other than KeepOpen or Reconnect closes the opened connection, at
                // most once thanks to disconnecting. This includes Default when the global option
                // is also Default.
                default:
                    {
                        if (!disconnecting)
                        {
                            disconnecting = true;

                            OpenedConnectionManager.Close(Connection);
                        }

                        break;
                    }
                case TerminalDisconnectAction.Reconnect:
                    {
                        // Attempts one to five wait ReconnectDelay seconds, in one-second sleeps
                        // on the handler's thread, and then reconnect. A sixth consecutive
                        // disconnect without a successful connect does nothing, so the view stays
                        // open showing the disconnected status.
                        reconnectCount++;

                        if (reconnectCount <= 5)
                        {
                            for (var i = 0; i < Connection.Terminal.ReconnectDelay; i++)
                            {
                                UIManager.Sleep(1000);
                            }

                            ThreadManager.Invoke(() =>
                            {
                                lblConnectionStatusConnecting.Text = statusReconnecting;
                                lblConnectionStatusConnecting.StyleContext.ClearClasses();
                                lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusConnecting");

                                // The view or the terminal may have been destroyed during the
                                // delay, in which case the reconnect is skipped.
                                if (InDestruction() || terminal == null || boxTerminal.InDestruction())
                                {
                                    return;
                                }
                                terminal.Connect();
                            });
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Ensures a CRLF ending: "Connected" becomes "Connected\r\n", while a message that already
        /// ends in CRLF is unchanged. The global terminal log file gets the bare line, and the
        /// per-connection file gets it with a timestamp prefix.
        /// </summary>
        void TerminalLog(object sender, LogType logtype, string logMessage)
        {
            if (!logMessage.EndsWith("\r\n"))
            {
                logMessage += "\r\n";
            }

            if (OptionManager.Options.EnableDaldevelTerminalLogging)
            {
                DaldevelTerminalManager.LogEventToFile(logMessage);
            }

            var message = $"[{DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}] {logMessage}";

            // File logging and lastLogMessage need a connection with terminal settings. Without
            // them, only the global Daldevel log above is written.
            if (Connection?.Terminal == null)
            {
                return;
            }

            // Only message-type entries update lastLogMessage, which the algorithm-failure dialog
            // displays.
            if (logtype == LogType.LOG_TYPE_MESSAGE)
            {
                lastLogMessage = logMessage;
            }

            // Per-connection file logging happens here only in Event mode. Other log modes are not
            // written by this handler.
            if (!Connection.Terminal.EnableLogging || Connection.Terminal.LogMode != TerminalLogMode.Event)
            {
                return;
            }

            var logFile = DaldevelTerminalManager.GetTerminalLogPath(Connection);
            if (string.IsNullOrEmpty(logFile))
            {
                return;
            }

            var dir = System.IO.Path.GetDirectoryName(logFile);
            if (string.IsNullOrEmpty(dir))
            {
                return;
            }

            // Creates a missing directory and an empty log file, and quietly drops the entry if
            // either still does not exist afterwards. Any I/O exception is logged at debug level
            // and the entry is lost.
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);

                    if (!Directory.Exists(dir))
                    {
                        return;
                    }
                }

                if (!File.Exists(logFile))
                {
                    using (var fs = File.Create(logFile))
                    {
                        fs.Close();
                    }

                    if (!File.Exists(logFile))
                    {
                        return;
                    }
                }

                // The file is opened in append mode for each entry, so entries accumulate across
                // reconnects.
                using var sw = File.AppendText(logFile);
                sw.Write(message);
                sw.Close();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Decides what to do with an existing log file. Default on the connection defers to the
        /// global option, and Default there too leads to the prompt. Yes overwrites and No appends.
        /// Cancel, or any unrecognised mode, disconnects the terminal and still returns Append.
        /// Because result starts as Cancel, a dialog that never sets it takes the disconnect path.
        /// </summary>
        LogOverwriteResponse TerminalLogOverwrite(object sender)
        {
            var mode = Connection.Terminal.LogOverwriteMode;
            if (mode == TerminalLogOverwriteMode.Default)
            {
                mode = OptionManager.Options.Terminal.LogOverwriteMode;
            }

            switch (mode)
            {
                case TerminalLogOverwriteMode.Default:
                case TerminalLogOverwriteMode.Prompt:
                    var result = DialogResult.Cancel;
                    ThreadManager.Invoke(() =>
                    {
                        result = UIManager.ShowYesNoCancelMessage(null, Daldevel.RemoteDesktopManager.Properties.MsgResources.TheLogFileAlreadyExistsWhatDoYouWantToDo, Daldevel.RemoteDesktopManager.Properties.MsgResources.OverwriteTheExistingFile, Daldevel.RemoteDesktopManager.Properties.MsgResources.AppendToTheExistingFile, Daldevel.RemoteDesktopManager.Properties.MsgResources.Cancel);
                    });

                    if (result == DialogResult.Yes)
                    {
                        return LogOverwriteResponse.Overwrite;
                    }

                    if (result == DialogResult.No)
                    {
                        return LogOverwriteResponse.Append;
                    }

                    terminal.Disconnect();
                    return LogOverwriteResponse.Append;

                case TerminalLogOverwriteMode.Append:
                    return LogOverwriteResponse.Append;

                case TerminalLogOverwriteMode.Overwrite:
                    return LogOverwriteResponse.Overwrite;

                default:
                    terminal.Disconnect();
                    return LogOverwriteResponse.Append;
            }
        }

        #endregion

        /// <summary>
        /// Runs a name-entry dialog with the given label, title and header image, and returns the
        /// entered name, or null if the dialog ends with anything but OK.
        /// </summary>
        private string InvokeWindow(string label, string title, Gdk.Pixbuf image)
        {
            using var nameWindow = new NewNameWindow();

            nameWindow.Label = label;
            nameWindow.HeaderTitle = title;
            nameWindow.HeaderImage = image;

            if (nameWindow.Run() != (int)ResponseType.Ok)
            {
                return null;
            }

            return nameWindow.NewName;
        }

        /// <summary>
        /// Frees a local port before forwarding by killing the matching processes that lsof
        /// reports. If lsof cannot be found, the warning icon is shown and nothing else happens. If
        /// lsof fails to start, the error is logged and the method returns.
        /// </summary>
        private void UnlockSourcePort(int port)
        {
            var lsofCommandPath = TerminalHelper.GetCommandPathFromWhich("lsof")?.TrimEnd(Environment.NewLine.ToCharArray());
            if (string.IsNullOrEmpty(lsofCommandPath))
            {
                imgLsofWarning.Visible = true;
                return;
            }

            var commandStartInfo = new ProcessStartInfo
            {
                FileName = lsofCommandPath,
                Arguments = $"-i :{port}",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            string netstatResult;
            using (var lsofCommand = new Process { StartInfo = commandStartInfo })
            {
                try
                {
                    lsofCommand.Start();
                }
                catch (Exception e)
                {
                    LogManager.LogSilentError(e);
                    return;
                }

                // The output is read only after lsof exits.
                lsofCommand.WaitForExit();
                netstatResult = lsofCommand.StandardOutput.ReadToEnd();
            }

            // Captures the number after "WebKitNet" and whitespace, ignoring case. For example,
            // the line "WebKitNet 4321 user" yields the PID "4321". Processes under any other name
            // are left alone.
            const string ptn = "WebKitNet\\s+(?<process>\\d+)";
            var pids = Regex.Matches(netstatResult, ptn, RegexOptions.IgnoreCase).Select(m => m.Groups["process"].Value).ToArray();

            if (!pids.Any())
            {
                return;
            }

            foreach (var item in pids)
            {
                try
                {
                    // Kill any process to not deny the port unlock request.
                    Process.GetProcessById(Convert.ToInt32(item)).Kill();
                }
                catch (ArgumentException e)
                {
                    // A process that exited after lsof listed it raises ArgumentException, which
                    // is logged silently so the remaining PIDs are still processed.
                    LogManager.LogSilentError(e);
                }
                catch (FormatException)
                {
                    // Ignore bad pid number format, should not happen
                }
            }

            UIManager.RefreshView();
        }

        #region Ssh Callbacks

        /// <summary>
        /// Compares the server key with the key stored on the entry. With no stored key the result
        /// is NOT_KNOWN. An exact string match is ACCEPTED, and a mismatch shows an error and is
        /// DENIED.
        /// </summary>
        private SshIsServerKnownResponse TerminalSshIsServerKnown(object sender, string host, int port, string key)
        {
            if (Connection == null || string.IsNullOrEmpty(Connection.Terminal.PublicKeyValue))
            {
                return SshIsServerKnownResponse.NOT_KNOWN;
            }

            if (Connection.Terminal.PublicKeyValue == key)
            {
                return SshIsServerKnownResponse.ACCEPTED;
            }

            UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToEstablishConnectionTheEntrysPublicKeyDoesntMatchTheServersKey);
            return SshIsServerKnownResponse.DENIED;
        }

        /// <summary>
        /// A set AlwaysAcceptFingerprint flag is first copied into the tri-state setting as True,
        /// which changes the connection. The fingerprint is accepted without a prompt when that
        /// setting is True, or Default with the global option True. Otherwise the user chooses from
        /// three options.
        /// </summary>
        private SshServerAuthenticationResponse TerminalSshServerAuthentication(object sender, SshServerAuthenticationCode sshServerAuthenticationCode, string fingerprint)
        {
            if (Connection.Terminal.AlwaysAcceptFingerprint)
            {
                Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean = DefaultBoolean.True;
            }

            // Check if we have been authorized to always accept the SSH fingerprint
            if (Connection != null && ((Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.True) || ((Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.Default) && (OptionManager.Options.Terminal.AlwaysAcceptFingerprint == DefaultBoolean.True))))
            {
                return SshServerAuthenticationResponse.Accept;
            }

            if (Connection == null)
            {
                return SshServerAuthenticationResponse.Abort;
            }

            var message = string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.SSHCheckFingerPrintWarning, Connection.Host, fingerprint);

            var (dialogRes, i) = ThreadManager.InvokeAndReturn(() => UIManager.ShowGenericCommandLinkPrompt(ImageResources.WarningLarge, message, new[] { Daldevel.RemoteDesktopManager.Properties.UIResources.butAbandonTheConnection,
                                                                                                                Daldevel.RemoteDesktopManager.Properties.UIResources.butCarryOnConnectingWithoutRegisteringTheFingerprint,
                                                                                                                Daldevel.RemoteDesktopManager.Properties.UIResources.butRegisterFingerprintAndCarryOnConnecting }));

            if (dialogRes == DialogResult.Cancel)
            {
                return SshServerAuthenticationResponse.Abort;
            }

            // Indexes follow the options array: 0 abandons, 1 connects without saving, and 2 saves
            // the fingerprint and connects. Any other index aborts.
            return i switch
            {
                1 => SshServerAuthenticationResponse.Accept,
                2 => SshServerAuthenticationResponse.AcceptAndSave,
                _ => SshServerAuthenticationResponse.Abort,
            };
        }

        #endregion
    }
}
