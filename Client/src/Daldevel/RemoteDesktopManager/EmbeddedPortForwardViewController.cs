/*
 * Hosts an SSH port-forward session in an embedded tab. AwakeFromNib puts an SshTerminal into the
 * gbTerminal box and subscribes to its events, Setup configures the terminal from the connection
 * and builds the bound port-forward list, and Connect starts the session. Terminal callbacks
 * update the key-value observed status properties, ask for credentials or host-key acceptance, and
 * append to the session log. A static list holds each controller from AwakeFromNib until its
 * removal. _isConnecting and _closeRequested let a Disconnecting call made during a pending
 * connect leave that removal to the next terminal callback.
 */
using System;
using System.Collections.Generic;
using System.IO;

using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedPortForwardViewController")]
    public partial class EmbeddedPortForwardViewController : BaseEmbeddedViewController, IDaldevelTerminalViewController
    {
        #region Members

        /// <summary>
        /// Static, so one list is shared by every instance. Entries are added in AwakeFromNib and
        /// removed in Disconnecting, or in a later callback when the close was flagged mid-connect.
        /// </summary>
        private static readonly List<EmbeddedPortForwardViewController> PortForwardList = new List<EmbeddedPortForwardViewController>();

        /// <summary>
        /// _closeRequested is set only by Disconnecting, and only while _isConnecting is true.
        /// _isConnecting runs from Connect until the Connected or Disconnected handler clears it on
        /// the UI thread.
        /// </summary>
        private bool _closeRequested;
        private bool _isConnecting;
        private readonly SshTerminal _terminal = new SshTerminal();

        /// <summary>
        /// WillChangeValue and DidChangeValue surround each assignment, here and in the two
        /// properties below, so Cocoa bindings observing the exported key see the new value.
        /// </summary>
        private NSColor _connectionStatusColor;
        [Export("connectionStatusColor")]
        private NSColor ConnectionStatusColor
        {
            get { return _connectionStatusColor; }
            set
            {
                WillChangeValue("connectionStatusColor");
                _connectionStatusColor = value;
                DidChangeValue("connectionStatusColor");
            }
        }

        private string _connectionStatusMessage;
        [Export("connectionStatusMessage")]
        private string ConnectionStatusMessage
        {
            get { return _connectionStatusMessage; }
            set
            {
                WillChangeValue("connectionStatusMessage");
                _connectionStatusMessage = value;
                DidChangeValue("connectionStatusMessage");
            }
        }

        private bool _log;
        private string _logFilePath;
        private bool _logInitialized;

        public IDaldevelTerminal Terminal => _terminal;

        private PortForwardModel[] _portForwards;
        [Export("portForwards")]
        private PortForwardModel[] PortForwards
        {
            get { return _portForwards; }
            set
            {
                WillChangeValue("portForwards");
                _portForwards = value;
                DidChangeValue("portForwards");
            }
        }

		#endregion

		#region Constructors

		public EmbeddedPortForwardViewController(IntPtr handle) : base(handle)
		{
        }
		
		public EmbeddedPortForwardViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, "EmbeddedPortForward")
		{
			
		}

		public new EmbeddedPortForwardView View
		{
			get { return (EmbeddedPortForwardView)base.View; }
		}

        #endregion

        #region Base Class Override

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			// The terminal becomes the box's content and is sized to fill it; the autoresizing
			// mask keeps it filling the box when the box resizes.
			this.gbTerminal.ContentView = _terminal;
			_terminal.Frame = new CGRect(0, 0, this.gbTerminal.Frame.Width, this.gbTerminal.Frame.Height);
			_terminal.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            // Starts in the red not-connected state until _terminal_Connected switches it.
            ConnectionStatusMessage = UIResources.lblConnectionStatusNotConnected;
            ConnectionStatusColor = NSColor.Red;
            _terminal.Connected += _terminal_Connected;
            _terminal.Disconnected += _terminal_Disconnected;
            _terminal.SshServerAuthentication += _terminal_SshServerAuthentication;

            _terminal.Log += _terminal_Log;
            _terminal.NeedKeyPassword += _terminal_NeedKeyPassword;
            _terminal.NeedPassword += _terminal_NeedPassword;
            _terminal.NeedUser += _terminal_NeedUser;
            PortForwardList.Add(this);
        }

        public override bool Connect()
        {
            // Set before the terminal starts, so a Disconnecting call during the pending connect
            // takes the deferred-close path instead of removing the controller at once.
            _isConnecting = true;
            var result = _terminal.Connect();
            var f = _terminal.BecomeFirstResponder();
            // IsProcessing stays true until the Connected or Disconnected handler clears it.
            EmbeddedContainer.IsProcessing = true;
            return base.Connect();
        }

        public override void Disconnecting()
        {
            // When the connection carries inline key data, the file at PrivateKeyFileName is
            // deleted. _terminal_Connected runs the same deletion, so the file goes on a
            // successful connect or at teardown.
            if (!string.IsNullOrEmpty(this.Connection.Terminal.PrivateKeyData))
            {
                if (File.Exists(this.Connection.Terminal.PrivateKeyFileName))
                {
                    File.Delete(this.Connection.Terminal.PrivateKeyFileName);
                }
            }

            _terminal.Disconnect();

            base.Disconnecting();

            // While a connect is pending, the log and password callbacks are detached and the close is flagged. The
            // instance is then removed later, in whichever of Connected, Disconnected or
            // SshServerAuthentication sees _closeRequested.
            if (!_isConnecting)
            {
                var res = PortForwardList.Remove(this);
            }
            else
            {
                _closeRequested = true;
                _terminal.Log -= _terminal_Log;
                _terminal.NeedKeyPassword -= _terminal_NeedKeyPassword;
                _terminal.NeedPassword -= _terminal_NeedPassword;
            }
        }

        public override bool Setup(Daldevel.RemoteDesktopManager.Business.Connection connection, OpenConnectionMode openConnectionMode)
		{
			var result = base.Setup(connection, openConnectionMode);

			// SetTerminal receives the terminal together with the stored connection result's
			// connection before any Connect call.
			EmbeddedPortForwardConnector.SetTerminal(_terminal, ConnectionResult.Connection);

            var portForwardList = new List<PortForwardModel>();
            foreach (var portForward in connection.Terminal.PortForwards)
		    {
		        if (!string.IsNullOrEmpty(portForward.ToString()))
		        {
		            if (string.IsNullOrEmpty(portForward.Source))
		            {
		                portForward.Source = "127.0.0.1";
		            }
		            portForwardList.Add(new PortForwardModel(portForward));
		        }
		    }
		    PortForwards = portForwardList.ToArray();

            // With logs hidden, the terminal box collapses to zero height and the ports scroll
            // view takes its origin and width, growing to cover the gap while its top edge stays
            // put. For example, a box at Y=10 and a scroll view at Y=150 with height 200 give Y=10
            // and height 340, so the top stays at 350.
            if (!connection.Terminal.ShowLogs)
            {
                gbTerminal.Hidden = true;
                gbTerminal.SetFrameSize(new CGSize(this.gbTerminal.Frame.Width, 0));
                svPortsContainer.Frame = new CGRect(gbTerminal.Frame.X, gbTerminal.Frame.Y, gbTerminal.Frame.Width, svPortsContainer.Frame.Height + svPortsContainer.Frame.Y - gbTerminal.Frame.Y);
            }

            // The previous session log is deleted on every Setup, even when logging is off. The
            // path is kept only when session logging is enabled.
            SessionLogsManager.DeleteLogFile(connection);
            if (OptionManager.Options.EnableSessionLogging)
            {
                _log = true;
                _logFilePath = SessionLogsManager.GetLogFilePath(connection);
            }

            return true;
        }

        #endregion

        #region Events

        private void _terminal_Connected(object sender, EventArgs e)
        {
            // After a deferred close, only the list entry is dropped and no UI is touched.
            if (_closeRequested)
            {
                var res = PortForwardList.Remove(this);
            }
            else
            {
                Kernel.UIService.Invoke(() =>
                {
                    if (!string.IsNullOrEmpty(this.Connection.Terminal.PrivateKeyData))
                    {
                        if (File.Exists(this.Connection.Terminal.PrivateKeyFileName))
                        {
                            File.Delete(this.Connection.Terminal.PrivateKeyFileName);
                        }
                    }

                    ConnectionStatusMessage = UIResources.lblConnectionStatusConnected;
                    ConnectionStatusColor = ColorConstants.DarkGreen;

                    if (EmbeddedContainer != null)
                    {
                        EmbeddedContainer.IsProcessing = false;
                    }

                    // Clearing this lets a later Disconnecting remove the controller directly.
                    this._isConnecting = false;

                    if (this.Connection != null)
                    {
                        // The hosting tab is hidden only when HideOnConnect is set and the
                        // container is a BaseViewController.
                        if (this.Connection.Terminal.HideOnConnect)
                        {
                            var form = this.EmbeddedContainer as BaseViewController;
                            if (form != null)
                            {
                                form.HideTab();
                            }
                        }
                    }
                });
            }
        }

        private void _terminal_Disconnected(object sender, EventArgs e)
        {
            if (_closeRequested)
            {
                var res = PortForwardList.Remove(this);
            }
            else
            {
                Kernel.UIService.Invoke(() =>
                {
                     // Handlers are detached first, so the terminal raises nothing further into
                     // this controller while it closes.
                     DetachFromEvents();

                    if (EmbeddedContainer != null)
                    {
                        EmbeddedContainer.IsProcessing = false;
                    }

                    this._isConnecting = false;

                    // Success and Cancel end quietly. Any other completion code shows an error,
                    // with text from StringFromError, before the controller closes.
                    if (_terminal.DisconnectionReason != CompletionCode.Success && _terminal.DisconnectionReason != CompletionCode.Cancel)
                    {
                        Kernel.UIService.ShowErrorMessage(UIResources.lblDisconnected, DaldevelProtocolsHelper.StringFromError(_terminal.DisconnectionReason));
                    }

                    Close();
                });
            }
        }

        private void _terminal_Log(object sender, LogType logType, string message)
        {
            // Each check returns silently: no connection, logging off, no path, a path with no
            // directory part, or a directory or file that still does not exist after trying to
            // create it.
            if (this.Connection == null || this.Connection.Terminal == null)
                return;

            if (!_log)
				return;

			if (string.IsNullOrEmpty(this._logFilePath))
				return;

			var directory = Path.GetDirectoryName(this._logFilePath);

			if (string.IsNullOrEmpty(directory))
				return;

			if (!Directory.Exists(directory))
			{
				var dirInfo = Directory.CreateDirectory(directory);
				if (!Directory.Exists(directory))
					return;
			}

			if (!File.Exists(this._logFilePath))
			{
				// Creates an empty file and disposes the returned stream at once, so AppendText
				// below can open it.
				using (File.Create(this._logFilePath)) { }

				if (!File.Exists(this._logFilePath))
					return;
			}

			using (StreamWriter sw = File.AppendText(this._logFilePath))
            {
                // Prefixes the message with the local short date, the long time and " : "; no line
                // break is appended here.
                var logMessage = $"{DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()} : {message}";
                sw.Write(logMessage);
                sw.Close();
            }
        }

        private SecretString _terminal_NeedKeyPassword(object sender)
        {
            // InvokeAndReturn runs the prompt and hands its value back to the terminal's caller.
            // An empty or null entry becomes null.
            return ThreadManager.InvokeAndReturn(() =>
            {
                var password = Kernel.UIService.ShowLoginPassword(UIResources.FrmLoginPassword_KeyWizardTitle);
                if (string.IsNullOrEmpty(password))
                {
                    return null;
                }
                return password;
            });
        }

        private SecretString _terminal_NeedPassword(object sender)
        {
            return ThreadManager.InvokeAndReturn(() =>
            {
                var password = Kernel.UIService.ShowLoginPassword(UIResources.FrmLoginPassword_WizardTitle);
                // Only null is mapped to null here, so an empty password is passed to the terminal
                // as entered.
                if(null == password)
                {
                    return null;
                }
                return password;
            });
        }

        private string _terminal_NeedUser(object sender)
        {
            return ThreadManager.InvokeAndReturn(() =>
            {
                var username = Kernel.UIService.ShowLoginUsername(UIResources.FrmLoginUsername_WizardTitle);
                if (string.IsNullOrEmpty(username))
                {
                    return null;
                }
                return username;
            });
        }

        private SshServerAuthenticationResponse _terminal_SshServerAuthentication(object sender, SshServerAuthenticationCode authenticationCode, string fingerPrint)
        {
            SshServerAuthenticationResponse response;


            // After a deferred close, the host key is refused without a dialog and the controller
            // leaves the list.
            if (_closeRequested)
            {
                var res = PortForwardList.Remove(this);
                return SshServerAuthenticationResponse.StopProcessing;
            }

            // StopProcessing is the default, so any dialog result other than OK rejects the
            // server. With OK, RememberServer picks AcceptAndUpdate over AcceptOnce.
            response = SshServerAuthenticationResponse.StopProcessing;
            Kernel.UIService.Invoke(() =>
            {
                var form = new ServerMismatchViewController(_terminal.Host, _terminal.Port, fingerPrint);
                if (DialogHelper.RunSheetForController(form) == System.Windows.Forms.DialogResult.OK)
                {
                    if (form.RememberServer)
                    {
                        response = SshServerAuthenticationResponse.AcceptAndUpdate;
                    }
                    else
                    {
                        response = SshServerAuthenticationResponse.AcceptOnce;
                    }
                }
            });
            return response;
        }

        /// <summary>
        /// Called from the Disconnected handler. Removes the connect, disconnect, server-check, log
        /// and both password handlers that AwakeFromNib attached.
        /// </summary>
        private void DetachFromEvents()
        {
            _terminal.Connected -= _terminal_Connected;
            _terminal.Disconnected -= _terminal_Disconnected;
            _terminal.SshServerAuthentication -= _terminal_SshServerAuthentication;

            _terminal.Log -= _terminal_Log;
            _terminal.NeedKeyPassword -= _terminal_NeedKeyPassword;
            _terminal.NeedPassword -= _terminal_NeedPassword;
        }


        #endregion
    }
}
