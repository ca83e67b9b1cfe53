/*
 * Runs an SSH port-forwarding session inside an embedded tab. Setup binds the SshTerminal to the
 * connection and publishes the forward list through key-value-observed properties. AwakeFromNib
 * places the terminal in its box and attaches its events, and Connect starts it. Terminal
 * callbacks reach the UI through Kernel.UIService.Invoke or ThreadManager.InvokeAndReturn. A
 * static Sessions list holds each controller from AwakeFromNib until its session ends, and _closed
 * and _connected decide whether Disconnecting removes it at once or leaves that to the next
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedPortForwardViewController")]
    public class EmbeddedPortForwardViewController : BaseEmbeddedViewController, IDaldevelTerminalViewController
    {
        #region Properties

        /// <summary>
        /// Entries are added in AwakeFromNib. They are removed by Disconnecting when no attempt is
        /// pending, or by the first Connected, Disconnected or host-key callback after _closed is
        /// set.
        /// </summary>
        private static readonly List<EmbeddedPortForwardViewController> Sessions = new List<EmbeddedPortForwardViewController>();

        [Outlet("acPortForwards")]
        private NSArrayController acPortForwards { get; set; }

        [Outlet("gbTerminal")]
        private NSBox gbTerminal { get; set; }

        [Outlet("svPortsContainer")]
        private NSScrollView svPortsContainer { get; set; }

        /// <summary>
        /// Set only by Disconnecting while an attempt is still pending; later callbacks then just
        /// unregister the controller.
        /// </summary>
        private bool _closed;
        /// <summary>
        /// True from Connect until Connected or Disconnected arrives, so it marks a connection
        /// attempt in progress.
        /// </summary>
        private bool _connected;
        private NSColor _connectionStatusColor;
        private string _connectionStatusMessage;
        private bool _isLogging;
        /// <summary>
        /// Despite its name this holds the full log file path; its directory is taken from it in
        /// _terminal_Log.
        /// </summary>
        private string _logDirectory;
        private Client.Scaffolds.PortForwardModel[] _portForwards;
        /// <summary>
        /// Created together with the controller, so Terminal is non-null before the nib loads.
        /// </summary>
        private readonly SshTerminal _terminal = new SshTerminal();

        #endregion

        public EmbeddedPortForwardViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>The view (EmbeddedPortForwardView) loads on first use, as a nib named for it does.</summary>
        public EmbeddedPortForwardViewController(EmbeddedConnectionResult embeddedConnectionResult) : base("EmbeddedPortForwardView")
        {
            // A null result gives null here, but a window of another type makes this direct cast
            // throw, unlike the as-cast below.
            EmbeddedContainingWindow = (AppUIEditorTabControllerItem)embeddedConnectionResult?.EmbeddedContainingWindow;
            EmbeddedContainer = embeddedConnectionResult?.EmbeddedContainer as IFormConnectionContainer;
            ConnectionResult = embeddedConnectionResult;
            Connection = embeddedConnectionResult?.Connection;
        }

        private void ReleaseDesignerOutlets()
        {
            if (this.acPortForwards != null)
            {
                this.acPortForwards.Dispose();
                this.acPortForwards = null;
            }

            if (this.gbTerminal != null)
            {
                this.gbTerminal.Dispose();
                this.gbTerminal = null;
            }

            if (this.svPortsContainer != null)
            {
                this.svPortsContainer.Dispose();
                this.svPortsContainer = null;
            }
        }

        public IDaldevelTerminal Terminal => _terminal;

        public new EmbeddedPortForwardView View => (EmbeddedPortForwardView)base.View;

        [Export("connectionStatusColor")]
        private NSColor connectionStatusColor
        {
            get => this._connectionStatusColor;
            set
            {
                // Wrapping the assignment in Will/DidChangeValue with the exported key lets Cocoa
                // bindings observing that key pick up the new value.
                WillChangeValue("connectionStatusColor");
                _connectionStatusColor = value;
                DidChangeValue("connectionStatusColor");
            }
        }

        [Export("connectionStatusMessage")]
        private string connectionStatusMessage
        {
            get => this._connectionStatusMessage;
            set
            {
                WillChangeValue("connectionStatusMessage");
                _connectionStatusMessage = value;
                DidChangeValue("connectionStatusMessage");
            }
        }

        [Export("portForwards")]
        private Client.Scaffolds.PortForwardModel[] portForwards
        {
            get => this._portForwards;
            set
            {
                // Replacing the whole array under KVO notifies observers of the exported
                // portForwards key.
                WillChangeValue("portForwards");
                _portForwards = value;
                DidChangeValue("portForwards");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The terminal fills the box and resizes with it in both directions.
            gbTerminal.ContentView = _terminal;
            _terminal.Frame = new CGRect(0, 0, gbTerminal.Frame.Width, gbTerminal.Frame.Height);
            _terminal.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable;

            this.connectionStatusMessage = UIResources.lblConnectionStatusNotConnected;
            this.connectionStatusColor = NSColor.Red;

            // These handlers are attached once per controller; Session_Close detaches them when
            // the session ends.
            _terminal.Connected += Session_Connected;
            _terminal.Disconnected += Session_Disconnected;
            _terminal.SshServerAuthentication += _terminal_SshServerAuthentication;
            _terminal.Log += _terminal_Log;
            _terminal.NeedKeyPassword += _terminal_NeedKeyPassword;
            _terminal.NeedPassword += _terminal_NeedPassword;
            _terminal.NeedUser += _terminal_NeedUser;

            Sessions.Add(this);
        }

        public override bool Connect()
        {
            // Marked pending before the terminal starts, so any callback raised during Connect
            // already sees the attempt in progress.
            _connected = true;
            bool ret = _terminal.Connect();
            _terminal.BecomeFirstResponder();
            // Stays processing until Session_Connected or Session_Disconnected clears it.
            EmbeddedContainer.IsProcessing = true;
            return base.Connect();
        }

        public override void Disconnecting()
        {
            // Only a key supplied inline as PrivateKeyData has a file to remove; a missing file is
            // skipped.
            if (!string.IsNullOrEmpty(Connection.Terminal.PrivateKeyData))
            {
                if (System.IO.File.Exists(Connection.Terminal.PrivateKeyFileName))
                {
                    System.IO.File.Delete(Connection.Terminal.PrivateKeyFileName);
                }
            }

            _terminal.Disconnect();
            base.Disconnecting();

            // No attempt pending means no callback will come to unregister the controller, so it
            // is removed here.
            if (!_connected)
            {
                Sessions.Remove(this);
                return;
            }

            // The connect, disconnect and host key callbacks stay, so the one that comes after
            // the close drops the controller from the registry.
            this._terminal.Log -= _terminal_Log;
            this._terminal.NeedKeyPassword -= _terminal_NeedKeyPassword;
            this._terminal.NeedPassword -= _terminal_NeedPassword;

            _closed = true;
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var ret = base.Setup(connection, openConnectionMode);

            // Hands the terminal and the connection to EmbeddedPortForwardConnector before the
            // forwards are read.
            EmbeddedPortForwardConnector.SetTerminal(_terminal, ConnectionResult.Connection);

            var pfs = new List<Client.Scaffolds.PortForwardModel>();
            foreach (var pf in connection.Terminal.PortForwards)
            {
                if (!string.IsNullOrEmpty(pf.ToString()))
                {
                    if (string.IsNullOrEmpty(pf.Source))
                    {
                        pf.Source = "127.0.0.1";
                    }

                    pfs.Add(new Client.Scaffolds.PortForwardModel(pf));
                }
            }

            this.portForwards = pfs.ToArray();

            // With logs hidden, the box collapses to zero height and the ports view grows down to
            // its Y. For example, box Y 20 and ports Y 200, height 150 give ports Y 20, height
            // 330. SetFrameSize leaves the box's Y unchanged.
            if (!connection.Terminal.ShowLogs)
            {
                this.gbTerminal.Hidden = true;
                this.gbTerminal.SetFrameSize(new CGSize(this.gbTerminal.Frame.Width, 0));
                this.svPortsContainer.Frame = new CGRect(this.gbTerminal.Frame.X, this.gbTerminal.Frame.Y, this.gbTerminal.Frame.Width, this.svPortsContainer.Frame.Height + this.svPortsContainer.Frame.Y - this.gbTerminal.Frame.Y);
            }

            // The previous log is deleted on every setup, even when logging is off.
            SessionLogsManager.DeleteLogFile(connection);

            if (OptionManager.Options.EnableSessionLogging)
            {
                // Logging is fixed at setup; changing the option afterwards does not affect a
                // running session.
                _isLogging = true;
                _logDirectory = SessionLogsManager.GetLogFilePath(connection);
            }

            return true;
        }

        private void Session_Connected(object sender, EventArgs e)
        {
            // After close the callback only unregisters; it touches no UI.
            if (_closed)
            {
                Sessions.Remove(this);
                return;
            }

            Kernel.UIService.Invoke(() =>
            {
                // Once connected, the temporary key file written from PrivateKeyData is deleted.
                if (!string.IsNullOrEmpty(Connection.Terminal.PrivateKeyData))
                {
                    if (System.IO.File.Exists(Connection.Terminal.PrivateKeyFileName))
                    {
                        System.IO.File.Delete(Connection.Terminal.PrivateKeyFileName);
                    }
                }

                this.connectionStatusMessage = UIResources.lblConnectionStatusConnected;
                this.connectionStatusColor = ColorConstants.DarkGreen;

                if (this.EmbeddedContainer != null)
                {
                    this.EmbeddedContainer.IsProcessing = false;
                }

                // Clearing the flag means a later Disconnecting removes the controller from
                // Sessions directly.
                _connected = false;

                if (this.Connection != null)
                {
                    // HideOnConnect hides the tab only when the container is a BaseViewController.
                    if (Connection.Terminal.HideOnConnect)
                    {
                        (this.EmbeddedContainer as BaseViewController)?.HideTab();
                    }
                }
            });
        }

        private void Session_Disconnected(object sender, EventArgs e)
        {
            if (_closed)
            {
                Sessions.Remove(this);
                return;
            }

            Kernel.UIService.Invoke(() =>
            {

                // Detaches the terminal handlers before the error message and Close run.
                Session_Close();

                if (this.EmbeddedContainer != null)
                {
                    this.EmbeddedContainer.IsProcessing = false;
                }

                _connected = false;

                // Both Success and FAIL_ABORTED close silently; any other code shows its text from
                // StringFromError.
                if (_terminal.DisconnectionReason != CompletionCode.Success && _terminal.DisconnectionReason != CompletionCode.FAIL_ABORTED)
                {
                    Kernel.UIService.ShowErrorMessage(UIResources.lblDisconnected, DaldevelProtocolsHelper.StringFromError(_terminal.DisconnectionReason));
                }

                this.Close();
            });
        }

        private void _terminal_Log(object sender, LogType type, string message)
        {
            // Every guard below returns silently, so a missing connection, disabled logging or an
            // unusable path simply drops the message.
            if (this.Connection == null || this.Connection.Terminal == null)
            {
                return;
            }

            if (!_isLogging)
            {
                return;
            }

            if (string.IsNullOrEmpty(_logDirectory))
            {
                return;
            }

            var path = System.IO.Path.GetDirectoryName(_logDirectory);

            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // The directory is created when missing; if it still does not exist afterwards, the
            // message is dropped.
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);

                if (!System.IO.Directory.Exists(path))
                {
                    return;
                }
            }

            // An empty file is created first, and the message is dropped if that fails.
            if (!System.IO.File.Exists(_logDirectory))
            {
                using (System.IO.FileStream fs = System.IO.File.Create(_logDirectory))
                {
                    fs.Close();
                }

                if (!System.IO.File.Exists(_logDirectory))
                {
                    return;
                }
            }

            using (System.IO.StreamWriter sw = System.IO.File.AppendText(_logDirectory))
            {
                // Each entry is the short date, the long time and the message, joined by " - ".
                string line = $"{DateTime.Now.ToShortDateString()} - {DateTime.Now.ToLongTimeString()} - {message}";
                sw.Write(line);
                sw.Close();
            }
        }

        private Daldevel.Protocols.SecretString _terminal_NeedKeyPassword(object sender)
        {
            // The passphrase sheet runs through ThreadManager.InvokeAndReturn; a cancelled sheet
            // returns null to the terminal.
            return ThreadManager.InvokeAndReturn(() =>
            {
                var passphrase = new PrivateKeyPassphraseViewController();
                if (passphrase.RunSheetForController() != DialogResult.OK)
                {
                    return null;
                }

                return passphrase.Passphrase.ToSecretString();
            }, false, false);
        }

        private Daldevel.Protocols.SecretString _terminal_NeedPassword(object sender)
        {
            return ThreadManager.InvokeAndReturn(() =>
            {
                // An empty or null password is returned to the terminal as null.
                var pass = Kernel.UIService.ShowLoginPassword(null, null);

                if (string.IsNullOrEmpty(pass))
                {
                    return null;
                }

                return pass.ToSecretString();
            }, false, false);
        }

        private string _terminal_NeedUser(object sender)
        {
            return ThreadManager.InvokeAndReturn(() =>
            {
                // An empty or null username is returned as null.
                var user = Kernel.UIService.ShowLoginUsername(UIResources.FrmLoginUsername_WizardTitle, null);

                if (string.IsNullOrEmpty(user))
                {
                    return null;
                }

                return user;
            }, false, false);
        }

        private SshServerAuthenticationResponse _terminal_SshServerAuthentication(object sender, SshServerAuthenticationCode code, string hostKey)
        {
            // A closed controller refuses the host key and leaves the registry.
            if (_closed)
            {
                Sessions.Remove(this);
                return SshServerAuthenticationResponse.CancelConnection;
            }

            // The lambda writes the sheet's answer into response; any result other than OK leaves
            // CancelConnection.
            SshServerAuthenticationResponse response = SshServerAuthenticationResponse.CancelConnection;

            Kernel.UIService.Invoke(() =>
            {
                var mismatch = new ServerMismatchViewController(this._terminal.Host, this._terminal.Port, hostKey);
                if (mismatch.RunSheetForController() == DialogResult.OK)
                {
                    // RememberServer picks AuthorizeAndRemember; otherwise the key is accepted
                    // with Accept.
                    if (mismatch.RememberServer)
                    {
                        response = SshServerAuthenticationResponse.AuthorizeAndRemember;
                    }
                    else
                    {
                        response = SshServerAuthenticationResponse.Accept;
                    }
                }
            });

            return response;
        }

        private void Session_Close()
        {
            // Detaches the six handlers, so no further terminal events reach this controller.
            this._terminal.Connected -= Session_Connected;
            this._terminal.Disconnected -= Session_Disconnected;
            this._terminal.SshServerAuthentication -= _terminal_SshServerAuthentication;
            this._terminal.Log -= _terminal_Log;
            this._terminal.NeedKeyPassword -= _terminal_NeedKeyPassword;
            this._terminal.NeedPassword -= _terminal_NeedPassword;
        }
    }
}
