/*
 * Hosts a telnet terminal inside an embedded connection view and ties its lifetime to session
 * logging and recording. Setup configures the terminal from the connection and prepares the log
 * and recording paths. LoadView builds the view, hooks the terminal's Connected, Disconnected, Log
 * and NeedPassword events and registers the instance in a static list, and Connect then opens the
 * terminal. From there the terminal's events drive the rest: a connect starts recording, or closes
 * the view if recording cannot start, and a drop shows any error and closes. _isConnecting and
 * _activeInstance together decide whether a disconnect that arrives mid-connection only unhooks
 * handlers and leaves the list.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using AppKit;
using CoreGraphics;
using Client;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using DialogResult = System.Windows.Forms.DialogResult;

#endregion

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedTelnetTerminalViewController : BaseEmbeddedViewController, IDaldevelTerminalViewController, IRecordingViewController
    {
		// handle:
            //	The handle that was used to create this wrapper instance, and might be null if the instance was created from managed code.

        public EmbeddedTelnetTerminalViewController(IntPtr handle) : base(handle)
        {
			// Note: this .ctor is called when instantiating from XIB
        }

		public EmbeddedTelnetTerminalViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, "EmbeddedTelnetTerminalViewController")
		{
		}

		/// <summary>
		/// Holds every controller whose view has been loaded. LoadView adds to it; Disconnecting
		/// removes the instance when no connect is pending, and TelnetConnected or
		/// TelnetDisconnected remove it when _activeInstance is set.
		/// </summary>
		static readonly List<EmbeddedTelnetTerminalViewController> ActiveInstances = new List<EmbeddedTelnetTerminalViewController>();

		private readonly TelnetTerminal _telnetTerminal = new TelnetTerminal();
		public IDaldevelTerminal Terminal
		{
			get { return this._telnetTerminal; }
		}

		/// <summary>
		/// _activeInstance is set only by Disconnecting, and only when it runs while _isConnecting
		/// is still true; after that the terminal event handlers just unhook and leave the list.
		/// _isConnecting is set by Connect and cleared on the UI thread once the terminal reports
		/// connected or disconnected.
		/// </summary>
		bool _activeInstance = false;
        bool _isConnecting = false;
        /// <summary>
        /// Filled by Setup only when the session logging option is on, and TelnetLog writes nothing
        /// unless both are set.
        /// </summary>
        string _sessionLoggingPath;
        bool _sessionLogging;

		/// <summary>
		/// The pending connect is flagged before the terminal opens, so a Disconnecting call that
		/// comes before the Connected or Disconnected event takes the mid-connection branch. The
		/// terminal is made first responder so keystrokes reach it, and the result returned comes
		/// from base.Connect.
		/// </summary>
		public override bool Connect()
		{
            this._isConnecting = true;
            var r = this._telnetTerminal.Connect();

            bool b = this._telnetTerminal.BecomeFirstResponder();

            return base.Connect();
        }

		public override void Disconnecting()
		{
            // Capture and recording are stopped before the terminal disconnects; StopCapture only
            // logs its exceptions, so the disconnect carries on regardless.
            this.StopCapture();
            
			RecorderManager.StopRecording(this);
            
            this._telnetTerminal.Disconnect();
            
			base.Disconnecting();

			// With no connect pending, the instance leaves the active list at once; otherwise it
			// stays until the terminal raises Connected or Disconnected.
			if (!this._isConnecting)
			{
                EmbeddedTelnetTerminalViewController.ActiveInstances.Remove(this);
				return;
			}

			// During a connection attempt the log and password handlers are detached and the instance is flagged,
			// so a later Connected or Disconnected event only removes it from the active list.
			this._telnetTerminal.Log -= this.TelnetLog;
			this._telnetTerminal.NeedPassword -= this.TelnetNeedPassword;
			this._activeInstance = true;
        }

		public byte[] GetTerminalRecordData()
		{
			return this._telnetTerminal.TerminalControl.RecordGet();
		}

		public ThumbnailInfo GetThumbnailInfo(int recorderWidth, int recorderHeight)
		{
			// No thumbnail is offered for this terminal, so callers always receive null.
			return null;
		}

		public override void LoadView()
		{
			//Create the view from scratch
			this.View = new BaseView();
            this.View.Frame = new CGRect(0, 0, 300, 200);
			this.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MaxYMargin | NSViewResizingMask.MinXMargin | NSViewResizingMask.MinYMargin;

            // The terminal fills the 300 by 200 starting frame and resizes with it. Its events are
            // hooked here, so terminal notifications reach this controller only after the view has
            // been loaded.
            this.View.AddSubview(this._telnetTerminal);
            this._telnetTerminal.Frame = new CGRect(0, 0, 300, 200);
            this._telnetTerminal.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable;

			this._telnetTerminal.Connected += this.TelnetConnected;
			this._telnetTerminal.Disconnected += this.TelnetDisconnected;
			this._telnetTerminal.Log += this.TelnetLog;
			this._telnetTerminal.NeedPassword += this.TelnetNeedPassword;
            
			this.View.TranslatesAutoresizingMaskIntoConstraints = true;
            
			EmbeddedTelnetTerminalViewController.ActiveInstances.Add(this);
		}

		public bool StartCapture(string filename, SessionRecordingTarget sessionRecordingTarget)
		{
			try
			{
				// For RDM targets on a data source that supports remote TRP recording, recording
				// starts with no file, and each NewRecordData event reaches RecorderManager
				// through TelnetSendData. In every other case the terminal records straight to
				// filename. Any exception is logged silently and reported as false.
				if (sessionRecordingTarget == SessionRecordingTarget.RDM && Managers.ConnectionManager.DataSource.SupportRemoteTRPRecording)
				{
					this._telnetTerminal.TerminalControl.RecordStart((String)null);
					this._telnetTerminal.TerminalControl.NewRecordData += this.TelnetSendData;

					return true;
				}

				this._telnetTerminal.TerminalControl.RecordStart(filename);
				return true;
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				return false;
			}
		}

		public void StopCapture()
		{
			try
			{
				if (this._telnetTerminal == null)
					return;

				// Runs on every Disconnecting, whether or not a capture was started; errors are
				// logged and swallowed.
				this._telnetTerminal.TerminalControl.NewRecordData -= this.TelnetSendData;
				this._telnetTerminal.TerminalControl.RecordStop();
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
			}
		}

		public CGSize RecordingSize(CGSize recorderSize)
		{
			// Returns a zero width and height regardless of recorderSize.
			return new CGSize();
		}

		public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
		{
            var r = base.Setup(connection, openConnectionMode);

			// The terminal is configured from ConnectionResult.Connection once base.Setup has run.
			EmbeddedTelnetTerminalConnector.SetTerminal(this._telnetTerminal, this.ConnectionResult.Connection);
            
			// Any earlier log file for the connection is deleted, and the log path is kept only
			// when session logging is enabled.
			SessionLogsManager.DeleteLogFile(connection);
			if (OptionManager.Options.EnableSessionLogging)
			{
                this._sessionLogging = true;
                this._sessionLoggingPath = SessionLogsManager.GetLogFilePath(connection);
            }
            
			SessionLogsManager.DeleteRecordingFile(connection);
			// Only the recording's parent folder is created here, and a failure to create it is
			// logged at debug level without failing Setup.
			if (OptionManager.Options.EnableSessionRecording)
			{
				var recordingFilename = SessionLogsManager.GetRecordingFilePath(connection);
				try
				{
					var parentFolder = System.IO.Path.GetDirectoryName(recordingFilename);
					if (!string.IsNullOrEmpty(parentFolder) && !Directory.Exists(parentFolder))
					{
						var directoryInfo = Directory.CreateDirectory(parentFolder);
					}
				}
				catch (Exception ex)
				{
                    LogManager.LogDebug(ex, false, true);
				}
			}
			
            return true;
		}

		public void TelnetConnected(object sender, EventArgs args)
		{
			// A disconnect arrived while connecting: the remaining handlers are unhooked, the
			// instance leaves the active list and recording is skipped.
			if (this._activeInstance)
			{
				this._telnetTerminal.Connected -= this.TelnetConnected;
				this._telnetTerminal.Disconnected -= this.TelnetDisconnected;
				var removed = ActiveInstances.Remove(this);
				return;
			}

			// If recording cannot start, the session is closed through ThreadManager rather than
			// directly from this event.
			if (!RecorderManager.StartRecording(this))
			{
				ThreadManager.Push(this.Close, 100);
				return;
			}
            
			if (this._activeInstance)
			{
				var r = ActiveInstances.Remove(this);
			}
			else
			{
                // On the UI thread, Putty-type connections with SubMode 0 have
                // PuttyConnectionTypeDescriptor.SendCommands run, and then the pending flag is
                // cleared.
                Kernel.UIService.Invoke(() =>
				{
                    if (this.Connection.ConnectionType == ConnectionType.Putty)
					{
						if (this.Connection.SubMode == 0)
						{
							PuttyConnectionTypeDescriptor.SendCommands(this.Connection);
						}
					}

					this._isConnecting = false;
				});
            }
		}

		public void TelnetDisconnected(object sender, EventArgs args)
		{
			// This is the same mid-connection case as in TelnetConnected: the handlers are
			// unhooked and the instance leaves the active list, with no error message and no
			// Close.
			if (this._activeInstance)
			{
				this._telnetTerminal.Connected -= this.TelnetConnected;
				this._telnetTerminal.Disconnected -= this.TelnetDisconnected;
                var r = EmbeddedTelnetTerminalViewController.ActiveInstances.Remove(this);
				return;
			}

			Kernel.UIService.Invoke(() =>
			{
				this._telnetTerminal.Connected -= this.TelnetConnected;
                this._telnetTerminal.Disconnected -= this.TelnetDisconnected;
				this._telnetTerminal.Log -= this.TelnetLog;
                this._telnetTerminal.NeedPassword -= this.TelnetNeedPassword;

				this._isConnecting = false;
               
				// Any reason other than CompletionCode.Success is shown as an error before the
				// view closes; a successful disconnect closes without a message.
				if (_telnetTerminal.DisconnectionReason != CompletionCode.Success)
				{
					Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.UIResources.lblDisconnected, DaldevelProtocolsHelper.StringFromError(this._telnetTerminal.DisconnectionReason), false);
				}

				this.Close();
            });
		}

		EmbeddedConnectionResult IRecordingViewController.ConnectionResult
		{
			get { return base.ConnectionResult; }
			set { base.ConnectionResult = value; }
		}

		protected override void DoFocusContent()
		{
			base.DoFocusContent();
			if (this.View != null && this.View.Window != null)
			{
				// Focus goes to the inner TerminalControl rather than the wrapper view, and only
				// when the view is already in a window.
				bool b = this.View.Window.MakeFirstResponder(this._telnetTerminal.TerminalControl);
			}
		}

		private void TelnetLog(object sender, LogType type, string message)
		{
			// Nothing is written unless the connection has terminal settings, Setup enabled
			// session logging and the path has a directory part. The folder and file are created
			// on first use, and the method returns silently if either still does not exist
			// afterwards.
			if (this.Connection == null || this.Connection.Terminal == null) return;

			if (!this._sessionLogging)
				return;
			if (string.IsNullOrEmpty(this._sessionLoggingPath))
				return;

			var logDirectory = System.IO.Path.GetDirectoryName(this._sessionLoggingPath);
			if (string.IsNullOrEmpty(logDirectory))
				return;

			if (!Directory.Exists(logDirectory))
			{
				var directoryInfo = Directory.CreateDirectory(logDirectory);
				if (!Directory.Exists(logDirectory))
					return;
			}

			if (!File.Exists(_sessionLoggingPath))
            {
                using (var fs = File.Create(this._sessionLoggingPath))
                {
                    fs.Close();
                }

                if (!File.Exists(this._sessionLoggingPath))
                    return;
            }

			using (StreamWriter w = File.AppendText(this._sessionLoggingPath))
			{
                // Each entry is "::", then the local short date, a space, the long time, " -- "
                // and the message.
                var str = string.Format(@"::{0} {1} -- {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), message);
                w.Write(str);
                w.Close();
			}
		}

		void TelnetSendData(object sender, EventArgs args)
		{
			// Called for each NewRecordData event while streaming capture is on; RecorderManager
			// is handed this controller, not the event data.
			RecorderManager.RecordData(this);
		}

		private SecretString TelnetNeedPassword(object sender)
		{
			// The prompt runs through ThreadManager.InvokeAndReturn. A null or empty entry returns
			// null; any other text is wrapped as a SecretString.
			return ThreadManager.InvokeAndReturn(() => 
			{
				var password = Kernel.UIService.ShowLoginPassword(null, null);
				if (string.IsNullOrEmpty(password))
					return null;
            
				return password.ToSecretString();
			}, false, false);
		}
	};
}
