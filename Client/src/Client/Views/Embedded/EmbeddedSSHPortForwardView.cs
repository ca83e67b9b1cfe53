/*
 * Hosts an SSH terminal that carries port forwards, with a list of the forwarded ports, a status
 * label and a split between the list and the terminal. The constructor builds the terminal and
 * wires its events. Setup must run before Connect: it copies connection settings into the
 * terminal, checks the host and the log path, hands the terminal to the port-forward connector and
 * fills the list. From then on, terminal events drive the view. A connect updates the status and
 * resizes the split. A disconnect reports errors and then keeps the view open, reconnects or
 * closes the connection. The log, log-overwrite, host-key and fingerprint callbacks answer from
 * the entry's settings, fall back to global options, or ask the user. Close and the event handlers
 * share the flags hasConnected, disconnecting and isClosing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Services.Helpers;
using Action = System.Action;
using TerminalLogMode = Daldevel.Hub.Interoperability.Common.TerminalLogMode;
using TerminalLogOverwriteMode = Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode;

namespace Client.Views.Embedded
{
    public class EmbeddedSSHPortForwardView : BaseEmbeddedView
    {
        /// <summary>
        /// These status texts are read from the resources once, when the view is built, and the
        /// event handlers reuse them.
        /// </summary>
        private readonly string statusConnected = UIResources.lblConnectionStatusConnected;
        private readonly string statusNotConnected = UIResources.lblConnectionStatusNotConnected;
        private readonly string statusReconnecting = UIResources.lblConnectionStatusReconnecting;

        /// <summary>
        /// Fields marked [UI] hold null until builder.Autoconnect in the constructor fills them
        /// from the builder definition.
        /// </summary>
        [UI]
        private readonly Gtk.Box boxTerminal = null;

        [UI]
        private readonly Gtk.Image imgLsofWarning = null;

        [UI]
        private readonly Gtk.Label lblConnectionStatusConnecting = null;

        [UI]
        private readonly Gtk.ListStore storePortForward = null;

        [UI]
        private readonly Gtk.Paned panedView = null;

        [UI]
        private readonly Gtk.TreeView tvPortForward = null;

        /// <summary>
        /// Set on the first Connected event and never cleared, so the layout resize in
        /// TerminalConnected runs at most once.
        /// </summary>
        private bool hasConnected;
        /// <summary>
        /// Set by Close and by the disconnect handler before they act, so a second terminal
        /// disconnect or OpenedConnectionManager.Close is not issued.
        /// </summary>
        private bool disconnecting;
        private bool hasNativeContextClosed;
        /// <summary>
        /// True only while Close calls terminal.Disconnect, so a Disconnected event raised during
        /// that call returns at once.
        /// </summary>
        private bool isClosing;
        /// <summary>
        /// Holds the last message-type log line, which is added to the error dialog for the
        /// algorithm error codes.
        /// </summary>
        private string lastLogMessage;
        /// <summary>
        /// Counts consecutive reconnect attempts; each successful connect resets it to zero, and
        /// TerminalDisconnected stops retrying after five.
        /// </summary>
        private int reconnectCount;
        private XtermSsh terminal;

        /// <summary>
        /// Creates a fresh builder, and the second constructor takes this view's root object from
        /// it.
        /// </summary>
        public EmbeddedSSHPortForwardView(EmbeddedConnectionResult result) : this(result, BuilderHelper.CreateBuilder())
        {
        }

        public EmbeddedSSHPortForwardView(EmbeddedConnectionResult result, Gtk.Builder builder) : base(result, builder.GetRawOwnedObject(nameof(EmbeddedSSHPortForwardView)))
        {
            // Autoconnect must run first, because every statement below reads fields that it
            // fills.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // A Putty-type entry is turned into SSH terminal settings here, before CreateTerminal
            // copies values from Connection.Terminal.
            if (Connection != null && Connection.ConnectionType == ConnectionType.Putty)
            {
                Connection.Terminal = DaldevelTerminalManager.FromPuttyConnection(Connection.Putty);
                Connection.ConnectionType = ConnectionType.SSH;
            }

            CreateTerminal();

            lblConnectionStatusConnecting.StyleContext.ClearClasses();
            lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusConnecting");
            lblConnectionStatusConnecting.Text = UIResources.lblConnectionStatusConnecting;
            imgLsofWarning.Pixbuf = ImageResources.WarningSmall.ToPixbuf();
        }

        public override void Close()
        {
            // The base close runs first. The terminal is then disconnected only if no disconnect
            // is already under way, and isClosing makes TerminalDisconnected skip the status,
            // error and reconnect handling for that disconnect.
            base.Close();

            if (terminal != null && !disconnecting)
            {
                isClosing = true;
                disconnecting = true;
                terminal.Disconnect();
            }
            isClosing = false;
        }

        public override bool Connect()
        {
            // Starts the terminal session, then returns whatever the base class returns.
            terminal.Connect();
            return base.Connect();
        }

        /// <summary>
        /// Returns false, with nothing else set up, when the host is empty or an absolute log path
        /// fails its check; otherwise it completes the setup and returns true.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // An existing Connection is kept. The host check reads Connection, but the terminal
            // and log settings below read the connection parameter.
            if (Connection == null)
            {
                Connection = connection;
            }

            // CreateTerminal already set these two values from Connection; copying them again
            // takes the values of the connection passed in here.
            terminal.PreConnectionBlob = connection.Terminal.PreConnectionBlob;
            terminal.UserSpecifiedServerName = connection.UserSpecifiedServerName;

            if (string.IsNullOrEmpty(Connection.Terminal.Host))
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired, null, null);
                return false;
            }

            base.Setup(connection, openConnectionMode);

            if (connection.Terminal.EnableLogging)
            {
                var logUri = DaldevelTerminalManager.GetTerminalLogPath(connection);
                // For example, a log path "./logs/s.log" is not checked, while "/var/log/s.log"
                // passes only if its root "/" exists as a directory.
                if (!logUri.StartsWith(".")) // Validate only absolute paths
                {
                    try
                    {
                        // Any exception while resolving the root is caught below and becomes a
                        // warning and a failed setup, not a crash.
                        string directoryPathRoot = System.IO.Path.GetPathRoot(logUri);

                        if (string.IsNullOrEmpty(directoryPathRoot) || !Directory.Exists(directoryPathRoot))
                        {
                            UIManager.ShowErrorMessage(MsgResources.UnableToResolveTheLogPathPleaseMakeSureTheDriveExists);
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        LogManager.LogDebug(e.Message);
                        UIManager.ShowWarningMessage(MsgResources.TheLogPathIsInvalidPleaseVerifyYourSettings);
                        return false;
                    }
                }
            }

            // The connector receives the terminal together with the connection held by the result,
            // not the parameter.
            EmbeddedPortForwardConnector.SetTerminal(terminal, ConnectionResult.Connection);

            // Entries that are null, or whose text form is empty, are skipped. An empty source is
            // set to localhost, which changes the stored PortForward object itself.
            foreach (PortForward pf in connection.Terminal.PortForwards)
            {
                if (!string.IsNullOrEmpty(pf?.ToString()))
                {
                    if (String.IsNullOrEmpty(pf.Source))
                    {
                        pf.Source = "localhost";
                    }

                    // The order of the row values must match the store's column order, and the
                    // object itself goes last.
                    storePortForward.AppendValues(PortForwardToValues(pf));
                }
            }

            var interactiveAuthOnTerminal = connection.Terminal.InteractiveAuthOnTerminal;
            // A Default setting on the entry falls back to the global terminal option.
            if (interactiveAuthOnTerminal == DefaultBoolean.Default)
            {
                interactiveAuthOnTerminal = OptionManager.Options.Terminal.InteractiveAuthOnTerminal;
            }

            // The terminal area stays visible while logs are shown or while interactive
            // authentication may happen in it; otherwise it is hidden before connecting.
            if (!connection.Terminal.ShowLogs && interactiveAuthOnTerminal == DefaultBoolean.False)
            {
                boxTerminal.Visible = false;
            }

            return true;
        }

        /// <summary>
        /// Ports become strings for text columns, the mode is shown translated, and the last column
        /// keeps the PortForward object so a row can lead back to its entry.
        /// </summary>
        private static object[] PortForwardToValues(PortForward portForward)
        {
            return new object[]
            {
                portForward.Source, portForward.SourcePort.ToString(), portForward.Destination,
                portForward.DestinationPort.ToString(),
                LocalizationManager.TranslateEnum(portForward.Mode), portForward.Description, portForward
            };
        }

        private void CreateTerminal()
        {
            // Vexpand lets the terminal take the leftover vertical space in boxTerminal.
            var container = new XtermSshContainer
            {
                Vexpand = true
            };

            terminal = container.Terminal;
            terminal.Connected += TerminalConnected;
            terminal.Disconnected += TerminalDisconnected;
            terminal.Log += TerminalLog;
            terminal.LogOverwrite += TerminalLogOverwrite;
            terminal.SshServerAuthentication += TerminalSshServerAuthentication;
            terminal.SshIsServerKnown += TerminalSshIsServerKnown;
            // The key data and Connection are read when each prompt arrives, so later changes to
            // them are used.
            terminal.Interactive += delegate(object sender, Interactive interactive)
            {
                DaldevelTerminalManager.OnInteractive(sender, interactive, new TerminalInteractiveParameters
                {
                    KeyData = terminal.KeyData,
                    Connection = Connection,
                    IsAuthOnTerminal = terminal.InteractiveAuthOnTerminal,
                });
            };
            terminal.PreConnectionBlob = Connection.Terminal.PreConnectionBlob;
            terminal.UserSpecifiedServerName = Connection.UserSpecifiedServerName;

            container.Name = "terminal";
            boxTerminal.Add(container);
        }

        /// <summary>
        /// Called from a terminal event. The label and visibility changes are marshalled through
        /// ThreadManager.Invoke.
        /// </summary>
        private void TerminalConnected(object sender, EventArgs e)
        {
            // This is captured before hasConnected is set, so only the first successful connect
            // grows the list.
            var firstConnect = !hasConnected;
            hasConnected = true;
            reconnectCount = 0;
            ThreadManager.Invoke(() =>
            {
                lblConnectionStatusConnecting.Text = statusConnected;
                lblConnectionStatusConnecting.StyleContext.ClearClasses();
                lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusConnected");
            });

            if (Connection != null && Connection.Terminal.HideOnConnect && UIManager.FrmMain != null)
            {
                ThreadManager.Invoke(() => Hide());
            }

            // When logs are off, the terminal is hidden after login even if it stayed visible for
            // interactive authentication.
            if (!Connection.Terminal.ShowLogs && hasConnected)
            {
                ThreadManager.Invoke(() => boxTerminal.Visible = false);
            }

            // Adds 20 per forward: three forwards give 60, which is added to the list's request
            // and taken from the terminal box's request.
            var h = Connection.Terminal.PortForwards.Length * 20;

            if (firstConnect)
            {
                tvPortForward.SetSizeRequest(tvPortForward.AllocatedWidth, tvPortForward.AllocatedHeight + h);
                boxTerminal.SetSizeRequest(boxTerminal.AllocatedWidth, boxTerminal.AllocatedHeight - h);
            }

            // This is required for `tvPortForward.AllocatedHeight` to return updated values
            panedView.PositionSet = true;
            panedView.Position = tvPortForward.AllocatedHeight;

            boxTerminal.QueueDraw();
            tvPortForward.QueueDraw();
        }

        /// <summary>
        /// Updates the status, reports a failure code, and then settles the disconnect action in
        /// this order: the entry's action, overridden to KeepOpen when CloseOnDisconnect is off,
        /// then the global option if the result is still Default.
        /// </summary>
        private void TerminalDisconnected(object sender, EventArgs e)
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

            // Only a code other than Ok produces a message; an Ok code goes straight to the
            // disconnect action.
            var reason = terminal.DisconnectionReason;
            if (reason != CompletionCode.Ok)
            {
                var message = string.Format(MsgResources.AnUnexpectedErrorOccuredErrorCodeX, reason) +
                              "\r\n" +
                              DaldevelProtocolsHelper.StringFromError(reason);

                LogManager.LogDebug(message);

                //check if we need to show the disconnection error message or not
                bool displayErrorBox = Connection.Terminal.ErrorDisplayMode == DefaultBoolean.True ||
                                       (Connection.Terminal.ErrorDisplayMode == DefaultBoolean.Default && OptionManager.Options.Terminal.ErrorDisplayMode == DefaultBoolean.True);


                // client does not support algorithms that server provides
                if ((int)reason == -3005 ||
                    (int)reason == -3006)
                {
                    // For these two codes the dialog is shown even in silent mode and whatever the
                    // display setting, and it adds the last log line and a help link.
                    var messageBoxMessage = MsgResources.ToConfigureAlgorithmSupportSee;
                    var link = @"https://help.example/redirection/algorithm-support";
                    UIManager.ShowErrorMessage(message, $"{lastLogMessage}{Environment.NewLine}{messageBoxMessage}{Environment.NewLine}{link}", null);
                }
                else if (!Connection.Terminal.SilentMode && displayErrorBox)
                {
                    // Any other error shows the message only when the entry is not silent and the
                    // entry setting, or the global one for Default, asks for error boxes.
                    UIManager.ShowMessage(message);
                }
            }

            // Example: an entry set to Reconnect with CloseOnDisconnect off ends up KeepOpen; an
            // entry set to Default with CloseOnDisconnect on takes the global action.
            TerminalDisconnectAction disconnectAction = Connection.Terminal.DisconnectAction;
            if (!Connection.Terminal.CloseOnDisconnect)
            {
                disconnectAction = TerminalDisconnectAction.KeepOpen;
            }

            if (disconnectAction == TerminalDisconnectAction.Default)
            {
                disconnectAction = OptionManager.Options.Terminal.DisconnectAction;
            }

            // KeepOpen leaves the view in place, with the status showing not connected.
            if (disconnectAction == TerminalDisconnectAction.KeepOpen)
            {
                return;
            }

            if (disconnectAction == TerminalDisconnectAction.Reconnect)
            {
                // After five consecutive failed attempts with no connect in between, reconnecting
                // stops and the view stays open.
                reconnectCount++;
                if (reconnectCount <= 5)
                {
                    // Waits ReconnectDelay seconds in one-second steps; for example, a delay of 3
                    // gives three sleeps before the reconnect is queued.
                    for (var i = 0; i < Connection.Terminal.ReconnectDelay; i++)
                    {
                        UIManager.Sleep(1000);
                    }

                    ThreadManager.Invoke(() =>
                    {
                        lblConnectionStatusConnecting.Text = statusReconnecting;
                        lblConnectionStatusConnecting.StyleContext.ClearClasses();
                        lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusConnecting");
                        // The view or the terminal box may have been destroyed during the wait,
                        // and then no reconnect is attempted.
                        if (InDestruction() || terminal == null || boxTerminal.InDestruction())
                        {
                            return;
                        }

                        terminal.Connect();
                    });
                }
            }
            else
            {
                // Any other action closes the connection once; the flag stops repeated events or a
                // later Close from closing it again.
                if (!disconnecting)
                {
                    disconnecting = true;
                    OpenedConnectionManager.Close(Connection);
                }
            }
        }

        /// <summary>
        /// Each line goes to the global terminal log file when that option is on. It is appended,
        /// with a timestamp, to the entry's log file only when logging is enabled in Event mode.
        /// </summary>
        private void TerminalLog(object sender, LogType logtype, string logMessage)
        {
            // Every line ends in CRLF, so lines appended one after another do not run together.
            if (!logMessage.EndsWith("\r\n"))
            {
                logMessage += "\r\n";
            }

            if (OptionManager.Options.EnableDaldevelTerminalLogging)
            {
                DaldevelTerminalManager.LogEventToFile(logMessage);
            }

            // The timestamp uses local time and the culture's short date and long time formats.
            var message = $"[{DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}] {logMessage}";

            if (Connection?.Terminal == null)
            {
                return;
            }

            // Only message-type lines are kept for the disconnect error dialog.
            if (logtype == LogType.LOG_TYPE_MESSAGE)
            {
                lastLogMessage = logMessage;
            }

            if (!Connection.Terminal.EnableLogging || Connection.Terminal.LogMode != TerminalLogMode.Event)
            {
                return;
            }

            var logPath = DaldevelTerminalManager.GetTerminalLogPath(Connection);

            if (string.IsNullOrEmpty(logPath))
            {
                return;
            }

            var directory = System.IO.Path.GetDirectoryName(logPath);

            if (string.IsNullOrEmpty(directory))
            {
                return;
            }

            try
            {
                // A missing directory or file is created and checked again; if it still does not
                // exist, the line is dropped. Exceptions are only logged at debug level, so file
                // problems never reach the session.
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);

                    if (!Directory.Exists(directory))
                    {
                        return;
                    }
                }

                if (!File.Exists(logPath))
                {
                    using (var fs = File.Create(logPath))
                    {
                        fs.Close();
                    }

                    if (!File.Exists(logPath))
                    {
                        return;
                    }
                }

                // The file is opened and closed for every line, so it is not held open between
                // events.
                using (var sw = File.AppendText(logPath))
                {
                    sw.Write(message);
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
        }

        /// <summary>
        /// Answers the terminal when its log file already exists. An entry set to Default takes the
        /// global mode, and if that is Default as well, the user is prompted, as in Prompt mode.
        /// </summary>
        private LogOverwriteResponse TerminalLogOverwrite(object sender)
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

                    // Cancel is the answer if the dialog sets nothing. Yes overwrites, No appends,
                    // and anything else disconnects the terminal and still returns Append.
                    var result = DialogResult.Cancel;
                    ThreadManager.Invoke(() =>
                    {
                        result = UIManager.ShowYesNoCancelMessage(null, MsgResources.TheLogFileAlreadyExistsWhatDoYouWantToDo, MsgResources.OverwriteTheExistingFile, MsgResources.AppendToTheExistingFile, MsgResources.Cancel);
                    });
                    // The result is read right after the Invoke call returns.
                    if (result == DialogResult.Yes)
                    {
                        return LogOverwriteResponse.Overwrite;
                    }
                    else if (result == DialogResult.No)
                    {
                        return LogOverwriteResponse.Append;
                    }
                    else
                    {
                        terminal.Disconnect();
                        return LogOverwriteResponse.Append;
                    }

                case TerminalLogOverwriteMode.Append:
                    return LogOverwriteResponse.Append;

                case TerminalLogOverwriteMode.Overwrite:
                    return LogOverwriteResponse.Overwrite;
                // Any other mode value is handled like a cancelled prompt: the terminal is
                // disconnected and Append is returned.
                default:
                    terminal.Disconnect();
                    return LogOverwriteResponse.Append;
            }
        }


        /// <summary>
        /// Shows the name window and returns the entered name only for an Ok response; any other
        /// response gives null.
        /// </summary>
        private string InvokeWindow(string label, string title, Gdk.Pixbuf image)
        {
            using var frm = new NewNameWindow();
            frm.Label = label;
            frm.HeaderTitle = title;
            frm.HeaderImage = image;

            return frm.Run() != (int)ResponseType.Ok ? null : frm.NewName;
        }

        /// <summary>
        /// Finds lsof through which and trims the trailing newline; if it is not found, the warning
        /// icon is shown. Otherwise it runs lsof for the port, kills each process matched in the
        /// output, and refreshes the view.
        /// </summary>
        private void UnlockSourcePort(int port)
        {
            var lsofPath = TerminalHelper.GetCommandPathFromWhich("lsof")?.TrimEnd(Environment.NewLine.ToCharArray());
            if (String.IsNullOrEmpty(lsofPath))
            {
                imgLsofWarning.Visible = true;
                return;
            }

            var p = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = lsofPath,
                    Arguments = "-i :" + port,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                }
            };

            string r;
            using (p)
            {
                try
                {
                    p.Start();
                }
                catch (Exception ex)
                {
                    // A failure to start lsof is logged silently, and nothing is killed.
                    LogManager.LogSilentError(ex); //Asked not to show error message to the user
                    return;
                }

                p.WaitForExit();
                r = p.StandardOutput.ReadToEnd();
            }

            // Captures the number that follows the matched command name in an lsof output line,
            // ignoring case.
            var regexPattern = @"WebKitNet\s+(?<process>\d+)";

            var results = Regex.Matches(r, regexPattern, RegexOptions.IgnoreCase).Select(m => m.Groups["process"].Value).ToArray();

            if (!results.Any())
            {
                return;
            }

            foreach (string processIdString in results)
            {
                try
                {
                    var processId = Convert.ToInt32(processIdString);
                    // A process that has already exited makes GetProcessById throw
                    // ArgumentException, which is logged silently before the loop moves on to the
                    // next process.
                    var process = Process.GetProcessById(processId);
                    process.Kill();
                }
                catch (ArgumentException ex)
                {
                    LogManager.LogSilentError(ex);
                    //The process is not running
                }
                catch (FormatException)
                {
                    //process id is not an Int, noop
                }
            }

            UIManager.RefreshView();
        }

        /// <summary>
        /// Checks the host key against the key stored on the entry. No stored key gives NOT_KNOWN,
        /// an exact string match gives ACCEPTED, and a mismatch shows an error and gives DENIED.
        /// </summary>
        private SshIsServerKnownResponse TerminalSshIsServerKnown(object sender, string host, int port, string key)
        {
            if (Connection == null || String.IsNullOrEmpty(Connection.Terminal.PublicKeyValue))
            {
                return SshIsServerKnownResponse.NOT_KNOWN;
            }

            if (Connection.Terminal.PublicKeyValue == key)
            {
                return SshIsServerKnownResponse.ACCEPTED;
            }

            UIManager.ShowErrorMessage(MsgResources.UnableToEstablishConnectionTheEntrysPublicKeyDoesntMatchTheServersKey);

            return SshIsServerKnownResponse.DENIED;
        }

        /// <summary>
        /// Accepts without asking when the three-state setting is True, or is Default while the
        /// global option is True; otherwise the user chooses. A cancelled dialog aborts.
        /// </summary>
        private SshServerAuthenticationResponse TerminalSshServerAuthentication(object sender, SshServerAuthenticationCode sshServerAuthenticationCode, string fingerprint)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            if (Connection.Terminal.AlwaysAcceptFingerprint)
            {
                // The obsolete flag is copied into the three-state setting, so the check below
                // covers both.
                Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean = DefaultBoolean.True;
            }
#pragma warning restore CS0618 // Type or member is obsolete

            if (Connection != null)
            {
                if (Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.True
                    || (Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.Default && OptionManager.Options.Terminal.AlwaysAcceptFingerprint == DefaultBoolean.True))
                {
                    return SshServerAuthenticationResponse.Accept;
                }
            }

            if (Connection == null)
            {
                return SshServerAuthenticationResponse.Abort;
            }


            var messageBoxMessage = string.Format(MsgResources.SSHCheckFingerPrintWarning, Connection.Host, fingerprint);

            // The prompt runs through InvokeAndReturn. Item1 is the dialog result and Item2 is the
            // index of the chosen command link.
            var result = ThreadManager.InvokeAndReturn(() => UIManager.ShowGenericCommandLinkPrompt(ImageResources.WarningLarge, messageBoxMessage, UIResources.butAbandonTheConnection, UIResources.butCarryOnConnectingWithoutRegisteringTheFingerprint, UIResources.butRegisterFingerprintAndCarryOnConnecting));

            if (result.Item1 == DialogResult.Cancel)
            {
                return SshServerAuthenticationResponse.Abort;
            }

            // Index 1 accepts for this session only, index 2 accepts and saves, and any other
            // index aborts.
            return result.Item2 switch
            {
                1 => SshServerAuthenticationResponse.Accept,
                2 => SshServerAuthenticationResponse.AcceptAndSave,
                _ => SshServerAuthenticationResponse.Abort
            };
        }
    }
}
