/*
 * Hosts an SSH terminal inside an embedded connection tab, next to a port-forward box, and
 * publishes the connection status through key-value-observed properties. The constructor takes the
 * connection and container from the connection result. AwakeFromNib places the terminal in its box
 * and subscribes to its events, Setup configures the terminal and session logging, and Connect
 * starts the session. Terminal callbacks run UI work through Kernel.UIService to update the
 * status, delete a temporary key file, ask for credentials or host-key acceptance, and close the
 * tab on disconnect. A static list holds a reference to each controller from AwakeFromNib until a
 * disconnect path removes it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;


using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Forms;


using Client;
using Client.Mac;
using Client.Scaffolds;

using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager
{
	[SuppressMessage("ReSharper", "RedundantNameQualifier")]
	[Register("EmbeddedSshTerminalTunnelViewController")]
	public class EmbeddedSshTerminalTunnelViewController : BaseEmbeddedViewController, IDaldevelTerminalViewController
	{
		/// <summary>
		/// Entries are added in AwakeFromNib and removed by Disconnecting, or by a terminal
		/// callback that arrives once closing is set.
		/// </summary>
		[SuppressMessage("ReSharper", "PrivateFieldCanBeConvertedToLocalVariable")]
		[SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Local")]
		static readonly List<EmbeddedSshTerminalTunnelViewController> OpenChildControllers = new List<EmbeddedSshTerminalTunnelViewController>();

		/// <summary>
		/// Created with the controller, it becomes the content view of gbTerminal and is exposed as
		/// Terminal.
		/// </summary>
		readonly SshTerminal _terminal = new SshTerminal();

		public EmbeddedSshTerminalTunnelViewController(nint handle) : base (handle)
		{
		}

		/// <summary>The view loads on first use, as the nib named for the controller does.</summary>
		public EmbeddedSshTerminalTunnelViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(nameof(EmbeddedSshTerminalTunnelViewController))
		{
			// Each value uses ?., so a null result leaves all four null. A containing window that
			// is not an AppUIEditorTabControllerItem throws InvalidCastException, while a
			// container that is not IFormConnectionContainer only yields null.
			EmbeddedContainingWindow = (AppUIEditorTabControllerItem)embeddedConnectionResult?.EmbeddedContainingWindow;
			EmbeddedContainer = embeddedConnectionResult?.EmbeddedContainer as IFormConnectionContainer;
			ConnectionResult = embeddedConnectionResult;
			Connection = embeddedConnectionResult?.Connection;
		}
		
		[Outlet]
		NSBox gbPortForward { get; set; }

		[Outlet]
		NSBox gbTerminal { get; set; }
		
		/// <summary>
		/// Each outlet is disposed and then set to null, so a repeated call skips it.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (gbPortForward != null)
			{
				gbPortForward.Dispose();
				gbPortForward = null;
			}

			if (gbTerminal != null)
			{
				gbTerminal.Dispose();
				gbTerminal = null;
			}
		}

		public IDaldevelTerminal Terminal => _terminal;

		public new EmbeddedSshTerminalTunnelView View => (EmbeddedSshTerminalTunnelView) base.View;

	    /// <summary>
	    /// Set only by Disconnecting when it runs before any Connected or Disconnected callback.
	    /// Later callbacks then only drop the list entry.
	    /// </summary>
	    bool closing;
	    /// <summary>
	    /// True from Connect until a Connected or Disconnected callback clears it on the UI thread.
	    /// Disconnecting uses it to choose how to clean up.
	    /// </summary>
	    bool _constructing;
	    NSColor _connectionStatusColor;
		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local")]
		[Export("connectionStatusColor")]
		NSColor ConnectionStatusColor
		{
			get { return _connectionStatusColor; }
			// WillChangeValue and DidChangeValue wrap the assignment so that observers of the
			// exported key see the new value.
			set { WillChangeValue("connectionStatusColor");
				_connectionStatusColor = value;
				DidChangeValue("connectionStatusColor"); }
		}

		string _connectionStatusMessage;
		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local")]
		[Export("connectionStatusMessage")]
		string  ConnectionStatusMessage
		{
			get { return _connectionStatusMessage;}
			set { WillChangeValue("connectionStatusMessage");
				_connectionStatusMessage = value;
				DidChangeValue("connectionStatusMessage"); }
		}
		/// <summary>
		/// Uses TerminalMac only when the VPN is not unified and its mode is EntryPointMac. For
		/// example, UseUnifiedVPN false with EntryPointMac gives TerminalMac, and UseUnifiedVPN
		/// true gives Terminal whatever the mode.
		/// </summary>
		TerminalConnection sshConnection => Connection.VPN.UseUnifiedVPN || Connection.VPN.Mode != VPNMode.EntryPointMac ? Connection.Terminal : Connection.TerminalMac;

		/// <summary>
		/// Both the path and the flag are set in Setup only when session logging is enabled, and
		/// OnTerminalLog writes only when both are set.
		/// </summary>
		string _logFile;
		bool _isLogging;
		PortForwardModel _portForward;
		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local")]
		[Export("portForward")]
		PortForwardModel PortForward
		{
			get { return _portForward; }
			set { WillChangeValue("portForward");
				_portForward = value;
				DidChangeValue("portForward"); }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			gbTerminal.ContentView = this._terminal;
			// The terminal fills the box, and the autoresizing mask keeps it that size when the
			// box resizes.
			_terminal.Frame = new CGRect(0, 0, gbTerminal.Frame.Width, gbTerminal.Frame.Height);
			_terminal.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;


			ConnectionStatusMessage = UIResources.lblConnectionStatusNotConnected;
			ConnectionStatusColor = NSColor.Red;
			// These subscriptions are undone one for one by RemoveEventHandlers.
			_terminal.Connected += SshTerminalConnected;
			_terminal.Disconnected += SshTerminalDisconnected;
			_terminal.SshServerAuthentication += SshTerminalServerMismatch;
			_terminal.Log += OnTerminalLog;
			_terminal.NeedKeyPassword += OnNeedKeyPassword;
			_terminal.NeedPassword += OnNeedPassword;
			_terminal.NeedUser += OnNeedUsername;

            OpenChildControllers.Add(this);

		}

		public override bool Connect()
		{
			// Set before the terminal starts, so a Disconnecting that comes before any callback
			// takes the branch that detaches the handlers.
			_constructing = true;
			this._terminal.Connect();

			bool focused = _terminal.BecomeFirstResponder();
			EmbeddedContainer.IsProcessing = true;
			return base.Connect();
		}

		public override void Disconnecting()
		{
			// When the connection carries inline private key data, the file at PrivateKeyFileName
			// is deleted if it exists, the same cleanup that SshTerminalConnected does.
			if (!string.IsNullOrEmpty(this.sshConnection.PrivateKeyData))
			{
				if (File.Exists(this.sshConnection.PrivateKeyFileName))
				{
					File.Delete(this.sshConnection.PrivateKeyFileName);
				}
			}

			this._terminal.Disconnect();
			base.Disconnecting();

		    // Once a callback has cleared _constructing, only the list entry is dropped here.
		    if (!_constructing)
		    {
                OpenChildControllers.Remove(this);

            }
		    else
		    {
		        // If disconnected before the Connected or Disconnected callback has cleared
		        // _constructing, the handlers are detached, so no terminal callback will
		        // remove the controller from OpenChildControllers; it is removed here.
		        RemoveEventHandlers();
		        closing = true;
		        OpenChildControllers.Remove(this);
		    }
		    
        }


		public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
		{
			bool isConfigured = base.Setup(connection, openConnectionMode);
			// The terminal is configured from ConnectionResult.Connection, not from the connection
			// argument.
			EmbeddedSshTerminalTunnelConnector.SetTerminal(_terminal, ConnectionResult.Connection);

			if(connection.Terminal.PortForwards != null)
			{
				if (connection.Terminal.PortForwards.Length > 0)
				{
					if (string.IsNullOrEmpty(connection.Terminal.PortForwards[0].Source))
					{
						connection.Terminal.PortForwards[0].Source = "0.0.0.0";
					}
					this.PortForward = new PortForwardModel(connection.Terminal.PortForwards[0]);
				}
			}
			

			// With ShowLogs off, the terminal box is hidden and the port-forward box is left
			// visible.
			if (!connection.Terminal.ShowLogs)
			{
				this.gbTerminal.Hidden = true;
			}

		    // The connection's existing log file is deleted on each Setup, so entries from a
		    // previous session are not kept.
		    SessionLogsManager.DeleteLogFile(connection);

			if (OptionManager.Options.EnableSessionLogging)
			{
				this._isLogging = true;
				this._logFile = SessionLogsManager.GetLogFilePath(connection);
			}

			// Returns whether base.Setup reports the connection as configured.
			return isConfigured;
		}


	    public void SshTerminalConnected(object sender, EventArgs args)
	    {
            // A callback that arrives after Disconnecting has set closing only removes the
            // controller from the list.
            if (closing)
            {
                OpenChildControllers.Remove(this);
                return;
            }

	        Kernel.UIService.Invoke(() =>
	        {
                // We delete our temporary key
                if (!string.IsNullOrEmpty(this.sshConnection.PrivateKeyData))
                {
                    if (File.Exists(this.sshConnection.PrivateKeyFileName))
                    {
                        File.Delete(this.sshConnection.PrivateKeyFileName);
                    }
                }


                ConnectionStatusMessage = UIResources.lblConnectionStatusConnected;
		        ConnectionStatusColor = ColorConstants.DarkGreen;

		        if (EmbeddedContainer != null)
                EmbeddedContainer.IsProcessing = false;
		        // Cleared here so that a later Disconnecting only drops the list entry.
		        _constructing = false;

                // HideOnConnect hides the tab, but only when the container is a
                // BaseViewController.
                if (Connection != null && Connection.Terminal.HideOnConnect)
                {
                    var controller = EmbeddedContainer as BaseViewController;

                    controller?.HideTab();
                }
            });
		}

		public void SshTerminalDisconnected(object sender, EventArgs args)
		{
            if (closing)
            {
                OpenChildControllers.Remove(this);
                return;
            }

            Kernel.UIService.Invoke(() =>
            {
                // Handlers are detached before Close, so no further terminal callbacks reach this
                // controller.
                RemoveEventHandlers();

		        if (EmbeddedContainer != null)
                EmbeddedContainer.IsProcessing = false;
		        _constructing = false;

		        // An error is shown only when the reason is neither None nor FAIL_ABORTED.
		        // FAIL_ABORTED closes the tab without a message.
		        if (_terminal.DisconnectionReason != CompletionCode.None)
		        {
		            if (_terminal.DisconnectionReason != CompletionCode.FAIL_ABORTED)
		            {
		                var res = Kernel.UIService.ShowErrorMessage(UIResources.lblDisconnected, DaldevelProtocolsHelper.StringFromError(_terminal.DisconnectionReason));
		            }
		        }
		        Close();
            });
		}


		public SshServerAuthenticationResponse SshTerminalServerMismatch(object sender, SshServerAuthenticationCode code, string fingerprint)
		{			
		    // Stays CancelConnection unless the dialog returns OK. It is also returned without a
		    // prompt when closing is set.
		    SshServerAuthenticationResponse res = SshServerAuthenticationResponse.CancelConnection;

            if (closing)
            {

                DangerousRelease();
                OpenChildControllers.Remove(this);
                return res;
            }
        
		    Kernel.UIService.Invoke(() =>
		    {

		        // OK with RememberServer gives AcceptAndSave, OK without it gives Accept, and any
		        // other dialog result leaves CancelConnection. The value is read from res after
		        // Invoke returns.
		        var viewController = new ServerMismatchViewController(this._terminal.Host, this._terminal.Port, fingerprint);
		        if (DialogHelper.RunSheetForController(viewController) == System.Windows.Forms.DialogResult.OK)
		        {
		            if (viewController.RememberServer)
		            {
		                res = SshServerAuthenticationResponse.AcceptAndSave;
		            }
		            else
		            {
		                res = SshServerAuthenticationResponse.Accept;
		            }
		        }
		    });

		    return res;
		}

		/// <summary>
		/// Each guard returns silently: no connection, no SSH settings, logging off, no path, or no
		/// directory part in the path.
		/// </summary>
		void OnTerminalLog(object sender, LogType type, string message)
		{
			if (this.Connection == null)
				return;

			if (this.sshConnection == null)
				return;

			if (!this._isLogging)
				return;

			if (string.IsNullOrEmpty(this._logFile))
				return;

			var directoryName = System.IO.Path.GetDirectoryName(this._logFile);

			if (string.IsNullOrEmpty(directoryName))
				return;

			// A missing directory or file is created and checked again, and logging stops if it is
			// still absent.
			if (!Directory.Exists(directoryName))
			{
				Directory.CreateDirectory(directoryName);
				if (!Directory.Exists(directoryName))
				{
					return;
				}
			}

			if (!File.Exists(this._logFile))
			{
				using (var fs = File.Create(this._logFile))
				{
				    fs.Close();
				}

				if (!File.Exists(this._logFile))
				{
					return;
				}
			}

			using (var sw = File.AppendText(this._logFile))
			{
                // Each message becomes one line, such as "<short date> <long time>: message",
                // formatted with the current culture.
                string logLine = string.Format("{0} {1}: {2}" + Environment.NewLine, DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), message);

				sw.Write(logLine);
				sw.Close();
			}

		}

		SecretString OnNeedKeyPassword(object sender)
		{
			// The passphrase sheet runs through ThreadManager.InvokeAndReturn, and a dialog result
			// other than OK returns null.
			return ThreadManager.InvokeAndReturn(() =>
			{
                PrivateKeyPassphraseViewController viewController = new PrivateKeyPassphraseViewController();
                bool result = DialogHelper.RunSheetForController(viewController) == System.Windows.Forms.DialogResult.OK;
				
				return !result ? null : viewController.Passphrase.ToSecretString();
			}, false, false);

		}

		SecretString OnNeedPassword(object sender)
		{
			return ThreadManager.InvokeAndReturn(() =>
			{
			    var result = Kernel.UIService.ShowLoginPassword();
                
			    // An empty password is treated like a cancel and returns null.
			    return string.IsNullOrEmpty(result) ? null : result.ToSecretString();

			}, false, false);
		}

		string OnNeedUsername(object sender)
		{
			
			return ThreadManager.InvokeAndReturn(() =>
			{
			    var result = Kernel.UIService.ShowLoginUsername(UIResources.FrmLoginUsername_WizardTitle);

			    // An empty username also returns null instead of an empty string.
			    return string.IsNullOrEmpty(result) ? null : result;

            }, false, false);
		}

	    /// <summary>
	    /// Called by the Disconnected callback and by a Disconnecting that comes before any
	    /// callback.
	    /// </summary>
	    void RemoveEventHandlers()
	    {
	        _terminal.Connected -= SshTerminalConnected;
	        _terminal.Disconnected -= SshTerminalDisconnected;
	        _terminal.SshServerAuthentication -= SshTerminalServerMismatch;
	        _terminal.Log -= OnTerminalLog;
	        _terminal.NeedKeyPassword -= OnNeedKeyPassword;
	        _terminal.NeedPassword -= OnNeedPassword;
	        _terminal.NeedUser -= OnNeedUsername;
	    }

    }
}
