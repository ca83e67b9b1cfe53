/*
 * Hosts an Xterm terminal widget for Telnet or SSH connections inside an embedded view. A
 * constructor picks the matching container and terminal from the connection type; Setup then
 * configures the terminal from the connection, adds the container, prepares the terminal log file
 * and hooks the keyboard and mouse handlers. Recording is started and stopped through StartCapture
 * and StopCapture, either to a local file or streamed to the server through RecorderManager.
 * PressedKeys tracks which keys the container has seen held down, so Control state can be kept in
 * step with the terminal and held keys released when focus returns. Disconnect stops recording
 * before closing the terminal and is guarded against running twice.
 */
using Client.Managers;
using Gdk;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Exceptions;
using static Daldevel.RemoteDesktopManager.Extensions;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
using KeyboardManager = Client.Managers.KeyboardManager;
using Terminal = Daldevel.Protocols.Xterm;
using DefaultBoolean = Daldevel.RemoteDesktopManager.DefaultBoolean;
using TerminalLogOverwriteMode = Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode;
using TerminalLogMode = Daldevel.Hub.Interoperability.Common.TerminalLogMode;
using XtermSsh = Daldevel.Protocols.XtermSsh;
using XtermTelnet = Daldevel.Protocols.XtermTelnet;
using Key = Gdk.Key;
using RecorderManager = Daldevel.RemoteDesktopManager.Managers.RecorderManager;

namespace Client.Views.Embedded
{
    public class EmbeddedXtermView : BaseEmbeddedView, IDaldevelTerminalView, IRecordingView
    {
        /// <summary>
        /// Set on the first Disconnect call and never cleared here, so later calls return at once.
        /// </summary>
        protected bool disconnecting;

        protected bool connected;

        protected bool connecting;

        /// <summary>
        /// Set only by SetSshTerminal when session logging is enabled in the options; Telnet
        /// terminals leave it false.
        /// </summary>
        protected bool sessionLoggingEnabled;

        protected string sessionLogFile;

        protected string logFile;

        /// <summary>
        /// True only when terminal logging is on and the log mode is not AllPrintableOutput, in
        /// which case the terminal writes the log itself.
        /// </summary>
        protected bool loggingEnabled;

        protected bool isBroadcasting;

        protected readonly XtermContainer xtermContainer;

        /// <summary>
        /// Keys currently held according to the container's press and release events, without
        /// duplicates; Control keys are recorded here too.
        /// </summary>
        protected readonly List<Key> PressedKeys = new List<Key>();

        /// <summary>
        /// All three constructors build the same container and terminal for Telnet and SSH; any
        /// other connection type leaves both unset.
        /// </summary>
        protected EmbeddedXtermView(EmbeddedConnectionResult result, nint raw) : base(result, raw)
        {
            switch (result.ConnectionType)
            {
                case ConnectionType.Telnet:
                    var telnetContainer = new XtermTelnetContainer();
                    Terminal = telnetContainer.Terminal;
                    this.xtermContainer = telnetContainer;
                    break;
                case ConnectionType.SSH:
                    var sshContainer = new XtermSshContainer();
                    Terminal = sshContainer.Terminal;
                    this.xtermContainer = sshContainer;
                    break;
            }
        }

        protected EmbeddedXtermView(EmbeddedConnectionResult result) : base(result)
        {
            switch (result.ConnectionType)
            {
                case ConnectionType.Telnet:
                    var telnetContainer = new XtermTelnetContainer();
                    Terminal = telnetContainer.Terminal;
                    this.xtermContainer = telnetContainer;
                    break;
                case ConnectionType.SSH:
                    var sshContainer = new XtermSshContainer();
                    Terminal = sshContainer.Terminal;
                    this.xtermContainer = sshContainer;
                    break;
            }
        }

        /// <summary>
        /// The root widget comes from the builder definition located through the caller's file
        /// path, and Autoconnect binds this view's attributed members before the terminal is
        /// created.
        /// </summary>
        protected EmbeddedXtermView(EmbeddedConnectionResult result, Builder builder, [CallerFilePath] string path = null!) : base(result, BuilderHelper.GetRootWidget(builder, path))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            switch (result.ConnectionType)
            {
                case ConnectionType.Telnet:
                    var telnetContainer = new XtermTelnetContainer();
                    Terminal = telnetContainer.Terminal;
                    this.xtermContainer = telnetContainer;
                    break;
                case ConnectionType.SSH:
                    var sshContainer = new XtermSshContainer();
                    Terminal = sshContainer.Terminal;
                    this.xtermContainer = sshContainer;
                    break;
            }
        }

        /// <summary>
        /// Sets the container's broadcasting flag and makes the terminal join or leave its
        /// broadcast group, so input can be shared with other terminals in that group.
        /// </summary>
        public bool IsBroadcasting
        {
            get => isBroadcasting;
            set
            {
                isBroadcasting = value;
                this.EmbeddedContainer.IsBroadcasting = value;
                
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

        public Terminal Terminal { get; }

        public byte[] GetTerminalRecordData()
        {
            return Terminal.RecordGet();
        }

        /// <summary>
        /// Gateway ids for recording are set before the base connect starts the session.
        /// </summary>
        public override bool Connect()
        {
            RecorderManager.SetRecordingGatewayIds(this);

            return base.Connect();
        }

        public override void Disconnect()
        {
            // Re-entry guard: StopCapture, StopRecording and the terminal disconnect run only on
            // the first call.
            if (disconnecting) { return; }
            disconnecting = true;
            // Recording is stopped first so the last data is captured before the terminal closes.
            StopCapture();
            RecorderManager.StopRecording(this);
            switch (ConnectionResult.ConnectionType)
            {
                case ConnectionType.Telnet:
                    (this.Terminal as XtermTelnet)?.Disconnect();
                    break;
                case ConnectionType.SSH:
                    (this.Terminal as XtermSsh)?.Disconnect();
                    break;
            }
            base.Disconnect();
        }

        public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
        {
            // The base setup runs before the terminal is configured and before the log path is
            // resolved from this.Engine and this.Connection.
            base.Setup(engine, connection, mode);

            switch (this.Terminal)
            {
                case XtermTelnet telnetTerminal:
                    SetTelnetTerminal(telnetTerminal, connection);
                    break;
                case XtermSsh sshTerminal:
                    SetSshTerminal(sshTerminal, connection);
                    break;
            }
            // The container is added only after the terminal has its connection settings.
            this.AddTerminalContainer(this.xtermContainer);

            // Removes any existing session log for this connection before the terminal starts
            // writing.
            SessionLogsManager.DeleteLogFile(connection);

            if (connection.Terminal.EnableLogging)
            {
                loggingEnabled = true;
                this.logFile = DaldevelTerminalManager.GetTerminalLogPath(this.Engine, this.Connection);

                bool delete = true;

                // In Advanced mode the terminal writes the log itself through LogFileName, so
                // loggingEnabled is turned back off. In other modes delete stays true and any file
                // at the resolved log path is always removed.
                if (connection.Terminal.LogMode == TerminalLogMode.AllPrintableOutput)
                {
                    loggingEnabled = false;
                    Terminal.LogFileName = logFile;

                    var logOverwriteMode = connection.Terminal.LogOverwriteMode;

                    if (logOverwriteMode == TerminalLogOverwriteMode.Default)
                    {
                        logOverwriteMode = OptionManager.Options.Terminal.LogOverwriteMode;
                    }

                    // With Default the global option decides. A Prompt mode with an existing file
                    // asks the user: Yes overwrites, while No (append) and Cancel both keep the
                    // file and setup goes on.
                    if (logOverwriteMode == TerminalLogOverwriteMode.Prompt && File.Exists(logFile))
                    {
                        delete = UIService.ShowYesNoCancelMessage(null, MsgResources.TheLogFileAlreadyExistsWhatDoYouWantToDo, MsgResources.OverwriteTheExistingFile, MsgResources.AppendToTheExistingFile, UIResources.lblCancel) == System.Windows.Forms.DialogResult.Yes;
                    }
                    else if (logOverwriteMode == TerminalLogOverwriteMode.Append)
                    {
                        delete = false;
                    }
                }

                if (delete && File.Exists(this.logFile))
                {
                    File.Delete(this.logFile);
                }
            }

            // Handlers are attached with ConnectBefore so they see events before the terminal
            // widget's default handling.
            this.xtermContainer.ButtonPressEvent += OnButtonPressed;
            this.xtermContainer.KeyPressEvent += OnKeyPressed;
            this.xtermContainer.KeyReleaseEvent += OnKeyReleased;
            // On focus in, each key still recorded as held gets a release sent to the terminal, so
            // keys let go while focus was elsewhere do not stay pressed.
            this.xtermContainer.FocusInEvent += (o, args) =>
            {
                foreach (var key in this.PressedKeys)
                {
                    // OnKeyReleased is detached around the synthetic release so it cannot remove
                    // entries from PressedKeys while the list is being enumerated.
                    this.xtermContainer.KeyReleaseEvent -= OnKeyReleased;
                    KeyboardManager.SendKey(key, false, this.xtermContainer);
                    this.xtermContainer.KeyReleaseEvent += OnKeyReleased;
                }
                this.PressedKeys.Clear();
            };

            return true;
        }

        public bool StartCapture(string filename, SessionRecordingTarget sessionRecordingTarget)
        {
            try
            {
                // Server recording needs both the server target and data source support; the
                // terminal then records in memory and raises NewRecordData, which forwards each
                // chunk through RecorderManager. Otherwise it records straight to the given file.
                if (sessionRecordingTarget == SessionRecordingTarget.Server && ConnectionManager.DataSource.SupportRemoteTRPRecording)
                {
                    Terminal.RecordStart();
                    Terminal.NewRecordData += TerminalOnNewRecordData;
                    return true;
                }
                else
                {
                    Terminal.RecordStart(filename);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and reported as false instead of throwing to the caller.
                LogManager.LogSilentError(ex, true);
            }

            return false;
        }

        public void StopCapture()
        {
            try
            {
                if (this.Terminal == null) { return; }

                // Unsubscribing a handler that was never added has no effect, so this is called
                // for both recording targets.
                Terminal.NewRecordData -= TerminalOnNewRecordData;
                Terminal.RecordStop();
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
            }
        }

        protected SshServerAuthenticationResponse SshTerminalServerMismatch(Object sender, SshServerAuthenticationCode code, string fingerprint)
        {
            // A per-connection always-accept flag is promoted to the explicit True setting before
            // the check below.
            if (Connection.Terminal.AlwaysAcceptFingerprint)
                Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean = DefaultBoolean.True;

            // Either an explicit True on the connection, or Default on the connection with True in
            // the global options, accepts the new fingerprint with no prompt.
            if (this.Connection != null && (Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.True || (Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.Default && OptionManager.Options.Terminal.AlwaysAcceptFingerprint == DefaultBoolean.True)))
                return SshServerAuthenticationResponse.Retry;
            if (this.Connection == null) { return SshServerAuthenticationResponse.Abort; }

            var message = string.Format(MsgResources.SSHCheckFingerPrintWarning, this.Connection.Host, fingerprint);
            (System.Windows.Forms.DialogResult result, int index) = ThreadManager.InvokeAndReturn(() => UIManager.ShowGenericCommandLinkPrompt(ImageResources.GetSvgLargeImage(SvgNames.Warning), message, new[] {
                    UIResources.lblAbortTheConnection, UIResources.lblCarryOnConnectingWithoutRegisteringTheFingerprint, UIResources.butRegisterFingerprintAndCarryOnConnecting}));
            if (result == System.Windows.Forms.DialogResult.Cancel) { return SshServerAuthenticationResponse.Abort; }

            // Choice 0 aborts, choice 1 goes on without saving the fingerprint, and choice 2 saves
            // it and goes on; any other index aborts.
            return index switch
            {
                1 => SshServerAuthenticationResponse.Retry,
                2 => SshServerAuthenticationResponse.RetryAndRegister,
                _ => SshServerAuthenticationResponse.Abort
            };
        }

        /// <summary>
        /// Virtual so subclasses can place the terminal container in their own layout.
        /// </summary>
        protected virtual void AddTerminalContainer(XtermContainer container)
        {
            Add(this.xtermContainer);
            this.xtermContainer.ShowAll();
        }

        private void SetSshTerminal(XtermSsh terminal, Connection connection)
        {
            if (terminal is null) { return; }
            
            // A PuTTY connection in SSH sub-mode has its PuTTY settings converted to terminal
            // settings, which replace connection.Terminal before the SSH terminal is set up.
            if (connection.ConnectionType == ConnectionType.Putty && connection.SubMode == (int)PuttyConnectionType.Ssh)
            {
                connection.Terminal = DaldevelTerminalManager.FromPuttyConnection(connection.Putty);
            }

            if (OptionManager.Options.EnableSessionLogging)
            {
                sessionLoggingEnabled = true;
                sessionLogFile = SessionLogsManager.GetLogFilePath(connection);
            }

            DaldevelTerminalManager.SetupSshTerminal(Engine, terminal, connection);
        }

        private void SetTelnetTerminal(XtermTelnet terminal, Connection connection)
        {
            if (terminal is null) { return; }
            
            if (connection.ConnectionType == ConnectionType.Putty && connection.SubMode == (int)PuttyConnectionType.Telnet)
            {
                // Same conversion for PuTTY Telnet; the password prompt is also turned off for
                // these converted settings.
                connection.Terminal = DaldevelTerminalManager.FromPuttyConnection(connection.Putty);
                connection.Terminal.AlwaysAskForPassword = false;
            }

            DaldevelTerminalManager.SetupTelnetTerminal(terminal, connection);
        }

        private void ProcessEventKey(EventKey eventKey)
        {
            // Control key events are not processed here; OnKeyPressed and OnKeyReleased still
            // record them in PressedKeys.
            if (eventKey.Key is Key.Control_L or Key.Control_R)
                return;

            var modifier = Key.Control_L;

            bool process;

            if (eventKey.Type == EventType.KeyPress)
            {
                // On press, a Control press is sent when the event carries the Control modifier
                // but no Control key is recorded as held, for example Ctrl held down before the
                // terminal got focus.
                process = (eventKey.State & ModifierType.ControlMask) == ModifierType.ControlMask && !this.PressedKeys.Contains(Key.Control_L) && !this.PressedKeys.Contains(Key.Control_R);
            }
            else
            {
                // FirstOrDefault gives 0 when no Control key is held, which makes process false
                // below.
                modifier = this.PressedKeys.FirstOrDefault(key => key is Key.Control_L or Key.Control_R);
                // On release, a Control release is sent for the held Control key when the event no
                // longer carries the modifier, so the terminal does not keep Control pressed.
                process = (eventKey.State & ModifierType.ControlMask) != ModifierType.ControlMask && modifier != 0;
            }

            if (process)
            {
                KeyboardManager.SendKey(modifier, eventKey.Type == EventType.KeyPress, this.xtermContainer);
            }
        }

        private void TerminalOnNewRecordData(object sender, EventArgs e)
        {
            RecorderManager.RecordData(this);
        }

        [GLib.ConnectBefore]
        private void OnButtonPressed(object sender, ButtonPressEventArgs args)
        {
            // GDK numbers the left button 1 and the right button 3; either one moves focus to the
            // terminal content.
            if (args.Event.Button is 1 or 3)
            {
                FocusContent();
            }
        }

        [GLib.ConnectBefore]
        private void OnKeyPressed(object sender, KeyPressEventArgs args)
        {
            var key = args.Event;
            ProcessEventKey(key);

            // The check keeps one entry per key even when auto-repeat raises several press events.
            if (!this.PressedKeys.Contains(key.Key))
            {
                this.PressedKeys.Add(key.Key);
            }
        }

        [GLib.ConnectBefore]
        private void OnKeyReleased(object sender, KeyReleaseEventArgs args)
        {
            var key = args.Event;
            ProcessEventKey(key);

            if (this.PressedKeys.Contains(key.Key))
            {
                this.PressedKeys.Remove(key.Key);
            }
        }
    }
}
