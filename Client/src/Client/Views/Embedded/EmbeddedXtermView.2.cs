/*
 * Embedded terminal view that hosts an xterm widget for Telnet or SSH shell connections. The
 * constructor picks the container and Terminal from the connection type, and OnShown adds that
 * container to the view. Setup configures the protocol, prepares the log file and wires mouse, key
 * and focus handlers. The key handlers track held keys in PressedKeys and send a synthetic Control
 * press or release when an event's modifier state disagrees with the tracked keys. Capture either
 * feeds record data to the recorder or records to a file, and Disconnect stops capture and
 * recording before closing the terminal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Client.Interfaces;
using Client.Managers;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Embedded
{
    public class EmbeddedXtermView : BaseEmbeddedView, IDaldevelTerminalView, IRecordingView
    {
        /// <summary>
        /// Set by the first Disconnect and never cleared in this class, so later calls return
        /// immediately.
        /// </summary>
        protected bool disconnecting;

        protected bool connected;
        protected bool connecting;

        protected bool sessionLoggingEnabled;

        protected string sessionLogFile;

        protected string logFile;

        protected bool loggingEnabled;

        protected bool isBroadcasting;

        private readonly XtermContainer xtermContainer;

        /// <summary>
        /// Keys seen pressed on the terminal and not yet released, kept without duplicates by the
        /// key handlers.
        /// </summary>
        protected readonly List<Gdk.Key> PressedKeys = new();

        protected EmbeddedXtermView(EmbeddedConnectionResult result) : base(result)
        {
            // Only Telnet and SSHShell assign Terminal and xtermContainer here.
            switch (result.ConnectionType)
            {
                case Daldevel.RemoteDesktopManager.ConnectionType.Telnet:
                    var terminal = new XtermTelnetContainer();

                    Terminal = terminal.Terminal;
                    xtermContainer = terminal;

                    break;

                case Daldevel.RemoteDesktopManager.ConnectionType.SSHShell:
                    var sshTerminal = new XtermSshContainer();

                    Terminal = sshTerminal.Terminal;
                    xtermContainer = sshTerminal;

                    break;
            }
        }

        public bool IsBroadcasting
        {
            get => isBroadcasting;
            set
            {
                isBroadcasting = value;
                // The flag is mirrored on the container. Setting true joins the terminal's group
                // and false leaves it, even when the value has not changed.
                EmbeddedContainer.IsBroadcasting = value;

                if (value)
                {
                    Terminal.JoinGroup();
                }
                else
                {
                    Terminal.LeaveGroup();
                }
            }
        }

        public Xterm Terminal { get; init; }

        public byte[] GetTerminalRecordData() => Terminal.RecordGet();

        public override bool Connect()
        {
            // Recording gateway IDs are set before the base connect runs.
            RecorderManager.SetRecordingGatewayIds(this);
            return base.Connect();
        }

        public override void Disconnect()
        {
            if (disconnecting) return;

            disconnecting = true;

            // Capture and recording are stopped before the protocol-specific disconnect and the
            // base disconnect.
            StopCapture();

            RecorderManager.StopRecording(this);

            switch (ConnectionResult.ConnectionType)
            {
                case Daldevel.RemoteDesktopManager.ConnectionType.Telnet:
                    (Terminal as XtermTelnet)?.Disconnect();
                    break;

                case Daldevel.RemoteDesktopManager.ConnectionType.SSHShell:
                    (Terminal as XtermSsh)?.Disconnect();
                    break;
            }

            base.Disconnect();
        }

        /// <summary>
        /// Order: base setup, protocol configuration, removal of the old session log, terminal log
        /// preparation, then handler wiring. Handlers are added again on every call.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode mode)
        {
            base.Setup(connection, mode);

            switch (Terminal)
            {
                case XtermTelnet telnet:
                    SetTelnetTerminal(telnet, connection);
                    break;

                case XtermSsh ssh:
                    SetSshTerminal(ssh, connection);
                    break;
            }

            SessionLogsManager.DeleteLogFile(connection);

            // The log file is deleted whenever answer stays true. With a non-manual log mode this
            // always happens if the file exists. In manual mode, loggingEnabled becomes false, the
            // terminal gets the file name, and Inherit is replaced by the global overwrite mode.
            // Ask with an existing file prompts, and only Yes overwrites. Append keeps the file,
            // and any other mode overwrites.
            if (connection.Terminal.EnableLogging)
            {
                loggingEnabled = true;
                logFile = connection.Terminal.LogPath;
                var answer = true;

                if (connection.Terminal.LogMode == TerminalLogMode.Manual)
                {
                    loggingEnabled = false;
                    Terminal.LogFileName = logFile;
                    var mode = connection.Terminal.LogOverwriteMode;
                    if (mode == TerminalLogOverwriteMode.Inherit)
                    {
                        mode = OptionManager.Options.Terminal.LogOverwriteMode;
                    }

                    if (mode == TerminalLogOverwriteMode.Ask && File.Exists(logFile))
                    {
                        answer = UIService.ShowYesNoCancelMessage(null,
                                                                  MsgResources
                                                                      .TheLogFileAlreadyExistsWhatDoYouWantToDo,
                                                                  MsgResources
                                                                      .OverwriteTheExistingFile,
                                                                  MsgResources
                                                                      .AppendToTheExistingFile,
                                                                  MsgResources
                                                                      .Cancel) == DialogResult.Yes;
                    }
                    else if (mode == TerminalLogOverwriteMode.Append)
                    {
                        answer = false;
                    }
                }

                // Uses LogPath directly, which holds the same value as logFile.
                if (answer && File.Exists(connection.Terminal.LogPath))
                {
                    File.Delete(connection.Terminal.LogPath);
                }
            }

            // The handlers carry GLib.ConnectBefore, so they run before the terminal's default
            // handling of the same events.
            Terminal.ButtonPressEvent += OnButtonPressed;

            Terminal.KeyPressEvent += OnKeyPressed;
            Terminal.KeyReleaseEvent += OnKeyReleased;

            // When focus returns, each tracked key is sent as a release and the list is then
            // emptied. The release handler is detached while sending. Otherwise a synchronously
            // raised KeyReleaseEvent would make OnKeyReleased remove items from PressedKeys during
            // this foreach.
            Terminal.FocusInEvent += (o, args) =>
            {
                foreach (var key in PressedKeys)
                {
                    Terminal.KeyReleaseEvent -= OnKeyReleased;
                    KeyboardManager.SendKey(key, false, Terminal);
                    Terminal.KeyReleaseEvent += OnKeyReleased;
                }

                PressedKeys.Clear();
            };

            return true;
        }

        /// <summary>
        /// For TRP targets the data source must also support remote TRP recording. In that case the
        /// terminal records in memory and each NewRecordData event is forwarded to RecorderManager.
        /// Otherwise it records to the given file, and exceptions are logged with false returned.
        /// </summary>
        public bool StartCapture(string filename, SessionRecordingTarget sessionRecordingTarget)
        {
            try
            {
                if (sessionRecordingTarget == SessionRecordingTarget.TRP &&
                    ConnectionManager.DataSource.SupportRemoteTRPRecording)
                {
                    Terminal.RecordStart();
                    Terminal.NewRecordData += TerminalOnNewRecordData;
                    return true;
                }

                Terminal.RecordStart(filename);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return false;
            }
        }

        /// <summary>
        /// Errors are logged rather than thrown, so Disconnect continues to the recorder and
        /// protocol steps.
        /// </summary>
        public void StopCapture()
        {
            try
            {
                if (Terminal == null)
                    return;

                Terminal.NewRecordData -= TerminalOnNewRecordData;
                Terminal.RecordStop();
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Handles an SSH server key check. A per-connection AlwaysAcceptFingerprint first promotes
        /// the tri-state setting to True. The key is accepted without prompting when that setting
        /// is True, or Inherit with the global option True. Otherwise the user is asked.
        /// </summary>
        protected SshServerAuthenticationResponse SshTerminalServerMismatch(object sender, SshServerAuthenticationCode code, string fingerprint)
        {
            if (Connection.Terminal.AlwaysAcceptFingerprint)
            {
                Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean = DefaultBoolean.True;
            }

            if (Connection != null)
            {
                if (Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.True ||
                    (Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.Inherit &&
                     OptionManager.Options.Terminal.AlwaysAcceptFingerprint == DefaultBoolean.True))
                {
                    return SshServerAuthenticationResponse.TrustAndChangeServerKey;
                }
            }

            if (Connection == null)
            {
                return SshServerAuthenticationResponse.AbortTheConnection;
            }

            var message = string.Format(MsgResources.SSHCheckFingerPrintWarning, Connection.Host, fingerprint);

            // The prompt runs through ThreadManager.InvokeAndReturn and yields both the dialog
            // result and the chosen option index.
            var (result, radioButtonsElement) = ThreadManager.InvokeAndReturn(() => UIManager.ShowGenericCommandLinkPrompt(ImageResources.WarningLarge, message,
                                                                   UIResources.butAbandonTheConnection,
                                                                   UIResources.butCarryOnConnectingWithoutRegisteringTheFingerprint,
                                                                   UIResources.butRegisterFingerprintAndCarryOnConnecting));

            if (result == DialogResult.Cancel)
            {
                return SshServerAuthenticationResponse.AbortTheConnection;
            }

            // Index 1 trusts and changes the stored server key, index 2 continues without changing
            // it, and any other value aborts.
            return radioButtonsElement switch
            {
                1 => SshServerAuthenticationResponse.TrustAndChangeServerKey,
                2 => SshServerAuthenticationResponse.OK,
                _ => SshServerAuthenticationResponse.AbortTheConnection,
            };
        }

        protected override void OnShown()
        {
            base.OnShown();

            // The container is added only when the view is shown, not in the constructor.
            Add(xtermContainer);

            xtermContainer.ShowAll();
        }

        private void SetSshTerminal(XtermSsh terminal, Connection connection)
        {
            if (terminal is null) return;

            // A Putty connection with SubMode 2 takes its terminal settings converted from its
            // Putty configuration; the Telnet path uses SubMode 1 instead.
            if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Putty && connection.SubMode == 2)
            {
                connection.Terminal = DaldevelTerminalManager.FromPuttyConnection(connection.Putty);
            }

            // Session logging paths are assigned only on the SSH path.
            if (OptionManager.Options.EnableSessionLogging)
            {
                sessionLoggingEnabled = true;
                sessionLogFile = SessionLogsManager.GetLogFilePath(connection);
            }

            DaldevelTerminalManager.SetupSshTerminal(terminal, connection);
        }

        private void SetTelnetTerminal(XtermTelnet terminal, Connection connection)
        {
            if (terminal is null) return;

            if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Putty && connection.SubMode == 1)
            {
                connection.Terminal = DaldevelTerminalManager.FromPuttyConnection(connection.Putty);
                // Converted Telnet settings never ask for the password every time.
                connection.Terminal.AlwaysAskForPassword = false;
            }

            DaldevelTerminalManager.SetupTelnetTerminal(terminal, connection);
        }

        /// <summary>
        /// Keeps the terminal's Control state consistent with the event state; Control key events
        /// themselves are skipped. On a press whose state shows Control but no Control key is
        /// tracked, a Control_L press is sent. Example: Control is held before focus arrives, then
        /// C is pressed. On a release whose state lacks Control while a Control key is still
        /// tracked, that key's release is sent.
        /// </summary>
        private void ProcessEventKey(Gdk.EventKey eventKey)
        {
            if (eventKey.Key == Gdk.Key.Control_L || eventKey.Key == Gdk.Key.Control_R) return;

            var modifier = Gdk.Key.Control_L;
            var isKeyPressed = eventKey.Type == Gdk.EventType.KeyPress;

            bool shouldSendPressLeft;
            if (isKeyPressed)
            {
                shouldSendPressLeft = (eventKey.State & Gdk.ModifierType.ControlMask) == Gdk.ModifierType.ControlMask && !PressedKeys.Contains(Gdk.Key.Control_L) && !PressedKeys.Contains(Gdk.Key.Control_R);
            }
            else
            {
                modifier = PressedKeys.FirstOrDefault(key => key == Gdk.Key.Control_L || key == Gdk.Key.Control_R);
                // FirstOrDefault returns the default key value, 0, when no Control key is tracked,
                // so nothing is sent.
                shouldSendPressLeft = (eventKey.State & Gdk.ModifierType.ControlMask) == 0 && modifier != 0;
            }

            if (shouldSendPressLeft)
            {
                KeyboardManager.SendKey(modifier, isKeyPressed, Terminal);
            }
        }

        private void TerminalOnNewRecordData(object sender, EventArgs e)
        {
            RecorderManager.RecordData(this);
        }

        [GLib.ConnectBefore]
        private void OnButtonPressed(object sender, Gtk.ButtonPressEventArgs args)
        {
            // Left and right clicks move focus to the content.
            if (args.Event.Button == 1 || args.Event.Button == 3)
            {
                FocusContent();
            }
        }

        [GLib.ConnectBefore]
        private void OnKeyPressed(object sender, Gtk.KeyPressEventArgs args)
        {
            Gdk.EventKey eventKey = args.Event;

            ProcessEventKey(eventKey);

            // The key is added after ProcessEventKey, so the Control check sees the list before
            // this key. Auto-repeated presses are not added twice.
            if (!PressedKeys.Contains(eventKey.Key))
            {
                PressedKeys.Add(eventKey.Key);
            }
        }

        [GLib.ConnectBefore]
        private void OnKeyReleased(object sender, Gtk.KeyReleaseEventArgs args)
        {
            Gdk.EventKey eventKey = args.Event;

            ProcessEventKey(eventKey);

            if (PressedKeys.Contains(eventKey.Key))
            {
                PressedKeys.Remove(eventKey.Key);
            }
        }
    }
}
