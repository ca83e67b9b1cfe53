/*
 * Hosts an SSH terminal inside an embedded session tab and reports its progress through bindable
 * status properties. AwakeFromNib places the terminal in its box and subscribes to its events.
 * Setup configures the terminal from the connection and reads the port-forward and logging
 * settings, and Connect starts the session. The terminal then calls back for credentials, host-key
 * decisions, log lines and connect or disconnect, and any UI work in those callbacks goes through
 * Kernel.UIService.Invoke or ThreadManager.InvokeAndReturn. A static list holds each controller
 * from AwakeFromNib until disconnect, or, when the tab closes mid-connect, until the terminal's
 * next connect, disconnect or host-key callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppKit;
using CoreGraphics;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedSshTerminalTunnelViewController")]
    public class EmbeddedSshTerminalTunnelViewController : BaseEmbeddedViewController, IDaldevelTerminalViewController
    {
        /// <summary>
        /// The terminal view itself: AwakeFromNib makes it the content of gbTerminal and wires its
        /// events, and the Terminal property exposes it through IDaldevelTerminal.
        /// </summary>
        readonly Protocols.SshTerminal _terminal = new Protocols.SshTerminal();

        /// <summary>
        /// True from Connect until the terminal reports connected or disconnected; Disconnecting
        /// uses it to decide whether the controller can leave the static list right away.
        /// </summary>
        bool _connecting;
        /// <summary>
        /// Set by Disconnecting when the tab closes while still connecting; after that, the
        /// connect, disconnect and host-key callbacks only remove this controller from the static
        /// list and skip all UI work.
        /// </summary>
        bool _leaveCloseConnectionRunning;
        private NSColor _connectionStatusColor;
        private string _connectionStatusMessage;
        /// <summary>
        /// _showLogs and _logFile are set together in Setup, and only when session logging is
        /// enabled; TerminalLog writes nothing unless both are set.
        /// </summary>
        private bool _showLogs;
        private string _logFile;
        /// <summary>
        /// Wraps only the first entry of the terminal's port forwards and stays null when there are
        /// none.
        /// </summary>
        private PortForwardModel _portForward;

        public EmbeddedSshTerminalTunnelViewController(IntPtr handle) : base(handle)
        {
        }

        public EmbeddedSshTerminalTunnelViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, Session.SshTerminalSession)
        {
        }

		public IDaldevelTerminal Terminal
		{
			get { return _terminal; }
		}

		public new EmbeddedSshTerminalTunnelView View
		{
			get { return (EmbeddedSshTerminalTunnelView)base.View; }
		}

        /// <summary>
        /// Bindable status colour; the WillChangeValue/DidChangeValue pair around the store
        /// notifies key-value observers, and the message and port-forward properties below work the
        /// same way.
        /// </summary>
        [Export("connectionStatusColor")]
        NSColor ConnectionStatusColor
        {
            get
            {
                return _connectionStatusColor;
            }
            set
            {
                WillChangeValue("connectionStatusColor");
                _connectionStatusColor = value;
                DidChangeValue("connectionStatusColor");
            }
        }

        [Export("connectionStatusMessage")]
        string ConnectionStatusMessage
        {
            get
            {
                return _connectionStatusMessage;
            }
            set
            {
                WillChangeValue("connectionStatusMessage");
                _connectionStatusMessage = value;
                DidChangeValue("connectionStatusMessage");
            }
        }

        /// <summary>
        /// Shared by all instances. AwakeFromNib adds each controller, and it is removed either in
        /// Disconnecting or, after a close during connect, in the next terminal callback, so the
        /// list keeps a reference while the terminal may still call the controller.
        /// </summary>
        static readonly List<EmbeddedSshTerminalTunnelViewController> _ConnectingConnections = new List<EmbeddedSshTerminalTunnelViewController>();

        private Business.TerminalConnection TerminalConnection
        {
            get
            {
                // Uses TerminalMac when the VPN is not unified and runs in Internal mode,
                // otherwise Terminal; the private-key cleanup and TerminalLog read their settings
                // through this choice.
                return !this.Connection.VPN.UseUnifiedVPN && this.Connection.VPN.Mode == VPNMode.Internal ? this.Connection.TerminalMac : this.Connection.Terminal;
            }
        }

        [Export("portForward")]
        PortForwardModel PortForward
        {
            get
            {
                return _portForward;
            }
            set
            {
                WillChangeValue("portForward");
                _portForward = value;
                DidChangeValue("portForward");
            }

        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            gbTerminal.ContentView = _terminal;
            // Sizes the terminal to fill the box, and the mask below lets it stretch with the box.
            _terminal.Frame = new CGRect(0, 0, gbTerminal.Frame.Width, gbTerminal.Frame.Height);
            _terminal.AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable);
            // Starts in the red not-connected state until SshTerminalConnected switches it to
            // green.
            ConnectionStatusMessage = UIResources.lblConnectionStatusNotConnected;
            ConnectionStatusColor = NSColor.Red;
            // All seven handlers subscribed here are removed together only in
            // DetachSshTerminalEvents; Disconnecting during a pending connect removes just the
            // last four.
            _terminal.Connected += SshTerminalConnected;
            _terminal.Disconnected += SshTerminalDisconnected;
            _terminal.SshServerAuthentication += SshTerminalServerMismatch;
			_terminal.Log += TerminalLog;
			_terminal.NeedKeyPassword += TerminalNeedKeyPassword;
			_terminal.NeedPassword += TerminalNeedPassword;
			_terminal.NeedUser += TerminalNeedUsername;

			_ConnectingConnections.Add(this);
        }

        public override bool Connect()
        {
            // Marked before the terminal starts, so a Disconnecting that arrives before any
            // callback takes the pending-connect path.
            _connecting = true;

            bool result = _terminal.Connect();
            bool r = _terminal.BecomeFirstResponder();

            // The container shows work in progress until SshTerminalConnected or
            // SshTerminalDisconnected clears it.
            EmbeddedContainer.IsProcessing = true;

            return base.Connect();
        }

        public override void Disconnecting()
        {
            //Delete the auto generated key
            if (!string.IsNullOrEmpty(this.TerminalConnection.PrivateKeyData))
            {
                // The key file is removed only when the connection carries inline private key
                // data; a file that is already gone is skipped.
                if (File.Exists(this.TerminalConnection.PrivateKeyFileName))
                {
                    File.Delete(this.TerminalConnection.PrivateKeyFileName);
                }
            }
            // Stops the terminal before the base teardown; if a connect was pending, its callback
            // can still arrive afterwards.
            this._terminal.Disconnect();
            base.Disconnecting();

            // While a connect is still pending, the prompt and log events are detached and the entry
            // stays in _ConnectingConnections; the next terminal callback then removes it without
            // touching the closed UI.
            if (_connecting)
            {
                _terminal.Log -= TerminalLog;
                _terminal.NeedKeyPassword -= TerminalNeedKeyPassword;
                _terminal.NeedPassword -= TerminalNeedPassword;
                _terminal.NeedUser -= TerminalNeedUsername;
                _leaveCloseConnectionRunning = true;
            }
            else
            {
                _ConnectingConnections.Remove(this);
            }
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var result = base.Setup(connection, openConnectionMode);
            if (!result)
            {
                return false;
            }
            // Applies the settings held by ConnectionResult to the terminal before the
            // port-forward and logging settings are read.
            EmbeddedSshTerminalTunnelConnector.SetTerminal(this._terminal, ConnectionResult.Connection);

            if (connection.Terminal.PortForwards != null)
            {
                if (connection.Terminal.PortForwards.Length > 0)
                {
                    if (string.IsNullOrEmpty(connection.Terminal.PortForwards[0].Source))
                    {
                        //Preset the first port forward to be the custom TCP port by default
                        connection.Terminal.PortForwards[0].Source = "SSHPortForwardSourcePortCustom";
                    }

                    // Only index 0 is exposed for binding; any further forwards are not wrapped
                    // here.
                    this.PortForward = new PortForwardModel(connection.Terminal.PortForwards[0]);
                }

            }

            if ((connection.Terminal.ShowLogs == false))
            {
                gbTerminal.Hidden = true;
            }

            // The connection's log file is deleted on every setup, even when session logging is
            // off.
            SessionLogsManager.DeleteLogFile(connection);

            if (OptionManager.Options.EnableSessionLogging == true)
            {
                _showLogs = true;
                _logFile = SessionLogsManager.GetLogFilePath(connection);
            }

            return result;
        }

        public void SshTerminalConnected(object sender, EventArgs args)
        {
            // Runs on whatever thread the terminal calls from; when the tab was closed
            // mid-connect, this cleanup is the only thing that happens.
            if (_leaveCloseConnectionRunning)
            {
                _ConnectingConnections.Remove(this);
                return;
            }

            // The rest runs through Kernel.UIService.Invoke because it changes bound properties
            // and the tab.
            Kernel.UIService.Invoke(() =>
            {
                //Delete the auto generated key for security matters
                if (!string.IsNullOrEmpty(this.TerminalConnection.PrivateKeyData))
                {
                    if (File.Exists(this.TerminalConnection.PrivateKeyFileName))
                    {
                        File.Delete(this.TerminalConnection.PrivateKeyFileName);
                    }
                }

                ConnectionStatusMessage = UIResources.lblConnectionStatusConnected;
                ConnectionStatusColor = ColorConstants.DarkGreen;

                if (EmbeddedContainer != null)
                {
                    EmbeddedContainer.IsProcessing = false;
                }

                // With the flag cleared, a later Disconnecting removes the controller from the
                // static list directly.
                _connecting = false;

                if (this.Connection != null)
                {
                    // HideOnConnect hides the tab only when the container is a BaseViewController;
                    // other containers are left as they are.
                    if (this.Connection.Terminal.HideOnConnect == true)
                    {
                        BaseViewController tabVc = this.EmbeddedContainer as BaseViewController;
                        if (null != tabVc)
                        {
                            tabVc.HideTab();
                        }
                    }
                }
            });
        }

        public void SshTerminalDisconnected(object sender, EventArgs args)
        {
            if (_leaveCloseConnectionRunning)
            {
                _ConnectingConnections.Remove(this);
                return;
            }

            Kernel.UIService.Invoke(() =>
            {
                // All handlers are removed first, so no further terminal event reaches a
                // controller that is about to close.
                DetachSshTerminalEvents();

                if (EmbeddedContainer != null)
                {
                    EmbeddedContainer.IsProcessing = false;
                }

                _connecting = false;

                // A clean disconnect or a user cancel closes silently; any other code shows its
                // text from DaldevelProtocolsHelper. Either way the tab is then closed.
                if (_terminal.DisconnectionReason != CompletionCode.Success && _terminal.DisconnectionReason != (CompletionCode)EventCode.USER_CANCELLED)
                {
                    Kernel.UIService.ShowErrorMessage(UIResources.lblDisconnected, DaldevelProtocolsHelper.StringFromError(_terminal.DisconnectionReason));
                }

                this.Close();
            });
        }

        public SshServerAuthenticationResponse SshTerminalServerMismatch(object sender, SshServerAuthenticationCode code, string fingerprint)
        {
            if (_leaveCloseConnectionRunning)
            {
                // In the closed-mid-connect case, the server is rejected without a dialog and the
                // controller leaves the static list.
                this.DangerousRelease();
                _ConnectingConnections.Remove(this);
                return SshServerAuthenticationResponse.Reject;
            }

            // Reject is the default, so Disconnect or any result other than OK refuses the host
            // key; the value returned is whatever the block set before Invoke returned.
            SshServerAuthenticationResponse response = SshServerAuthenticationResponse.Reject;
            
			Kernel.UIService.Invoke(() =>
			{
                // The sheet shows the terminal's host and port together with the fingerprint the
                // server offered.
                var vc = new ServerMismatchViewController(_terminal.Host, _terminal.Port, fingerprint);
                System.Windows.Forms.DialogResult result = DialogHelper.RunSheetForController(vc);

				if (result == System.Windows.Forms.DialogResult.OK)
				{
                    // The remember button also closes with OK, so RememberServer is what separates
                    // saving the fingerprint from a one-time retry.
                    if(vc.RememberServer == true)
                        response = SshServerAuthenticationResponse.RetryAndSaveFingerprint;
                    else
                        response = SshServerAuthenticationResponse.Retry;
				}
			});

			return response;
        }

        private void TerminalLog(object sender, LogType type, string message)
        {
            // Each guard returns silently: no connection, logging disabled, no path, no directory
            // part, or a directory or file that still does not exist after trying to create it.
            if ((Connection == null) || (this.TerminalConnection == null))
            {
                return;
            }

            if (_showLogs == false)
            {
                return;
            }

            if (string.IsNullOrEmpty(_logFile))
            {
                return;
            }

            string dirname = Path.GetDirectoryName(_logFile);
            if (string.IsNullOrEmpty(dirname))
            {
                return;
            }

            if (!Directory.Exists(dirname))
            {
                DirectoryInfo di = Directory.CreateDirectory(dirname);
                if (!Directory.Exists(dirname))
                {
                    return;
                }
            }

            if (!File.Exists(_logFile))
            {
                // File.Create opens a stream, so it is disposed at once, leaving an empty file for
                // AppendText.
                using (FileStream fs = File.Create(_logFile))
                {
                    fs.Close();
                }

                if (!File.Exists(_logFile))
                {
                    return;
                }
            }

            // Each call opens the file, appends one line and closes it, and the log type is not
            // written. A message "x" becomes the local short date, the long time and "x", joined
            // by commas and ended with \n.
            using (StreamWriter sw = File.AppendText(_logFile))
            {
                string str = string.Format("{0},{1},{2}\n", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), message);

                sw.Write(str);
                sw.Close();
            }

        }

		private SecretString TerminalNeedKeyPassword(object sender)
		{
			// Waits on the calling thread until the user answers the key-password prompt, then
			// hands the entered secret back to the terminal.
			return ThreadManager.InvokeAndReturn<SecretString>(() =>
			{
                return (SecretString)Kernel.UIService.ShowLoginPassword(UIResources.LblPrivateKeyPassword, null);
            }, false, false);
		}

		private SecretString TerminalNeedPassword(object sender)
		{
			// Same pattern as the key-password prompt, here for the account password.
			return ThreadManager.InvokeAndReturn<SecretString>(() =>
			{
                return (SecretString)Kernel.UIService.ShowLoginPassword(UIResources.FrmLoginPassword_WizardTitle, null);
            }, false, false);
		}

		private string TerminalNeedUsername(object sender)
		{
			return ThreadManager.InvokeAndReturn<string>(() =>
			{
                var result = Kernel.UIService.ShowLoginUsername(UIResources.FrmLoginUsername_WizardTitle, null);
                // An empty username is returned as null rather than as an empty string.
                return string.IsNullOrEmpty(result) ? default(string) : result;
            }, false, false);
		}

		/// <summary>
		/// Removes every handler AwakeFromNib attached; only the disconnected callback calls it.
		/// </summary>
		private void DetachSshTerminalEvents()
        {
            _terminal.Connected -= SshTerminalConnected;
            _terminal.Disconnected -= SshTerminalDisconnected;
            _terminal.SshServerAuthentication -= SshTerminalServerMismatch;
			_terminal.Log -= TerminalLog;
			_terminal.NeedKeyPassword -= TerminalNeedKeyPassword;
			_terminal.NeedPassword -= TerminalNeedPassword;
			_terminal.NeedUser -= TerminalNeedUsername;
		}

		#pragma warning disable 169, 414, 649
		[Outlet]
		AppKit.NSBox gbPortForward { get; set; }

		/// <summary>
		/// Designer outlet that AwakeFromNib fills with the terminal view and Setup hides when logs
		/// are off.
		/// </summary>
		[Outlet]
		AppKit.NSBox gbTerminal { get; set; }

		#pragma warning restore 169, 414, 649

		/// <summary>
		/// Disposes each outlet and clears it, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (gbPortForward != null) {
				gbPortForward.Dispose ();
				gbPortForward = null;
			}

			if (gbTerminal != null) {
				gbTerminal.Dispose ();
				gbTerminal = null;
			}
		}

	}

}
