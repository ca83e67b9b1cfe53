/*
 * Hosts a serial terminal in an embedded session and routes its log output to files. Setup
 * configures the terminal from the connection and decides, through the fields below, which files
 * Terminal_Log appends to, so it has to run before the terminal produces output. LoadView pins the
 * terminal to the view's edges and subscribes the Log and Disconnected handlers, which Release
 * removes again. On disconnection the controller reports a failure code if asked to and closes
 * itself.
 */
using System;
using System.IO;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Connectors.Protocols;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Core;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using AppKit;
using TerminalLogMode = Daldevel.Hub.Interoperability.Common.TerminalLogMode;
using TerminalLogOverwriteMode = Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedNativeSerialViewController")]
	public class EmbeddedNativeSerialViewController : BaseEmbeddedViewController, IDaldevelTerminalViewController
	{
		/// <summary>
		/// Set on the first Disconnecting call so that later calls return without closing again.
		/// </summary>
		bool disconnecting = false;
		
		/// <summary>
		/// True when this controller writes the terminal log itself from Log events; false when the
		/// terminal control writes its own log file.
		/// </summary>
		bool terminalLogToFileArgs;
		string terminalLogToFileFilename;

		bool trafficToFileArgs;
		string trafficToFilePath;

		string terminalLogToRecordingFilename;

		readonly SerialTerminal terminal = new SerialTerminal();
		
		#region Constructors

		public EmbeddedNativeSerialViewController (IntPtr handle) : base (handle)
		{
		}

		public EmbeddedNativeSerialViewController(EmbeddedConnectionResult embeddedConnectionResult)
			: base(embeddedConnectionResult, "EmbeddedNativeSerialViewController")
		{
		}

		#endregion Constructors

		#region Properties

		public IDaldevelTerminal Terminal => terminal as IDaldevelTerminal;

		#endregion Properties

		#region Methods

		/// <summary>
		/// The terminal connects first; because &amp;&amp; short-circuits, base.Connect runs only
		/// when that succeeded. Focus is requested either way.
		/// </summary>
		public override bool Connect()
		{
			bool success = terminal.Connect();
            bool result = terminal.BecomeFirstResponder();
			return success && base.Connect();
		}

		public override void Disconnecting()
		{
			if (disconnecting)
				return;
			
			disconnecting = true;
			
			Close();
		}

		public override void LoadView()
		{
			View = new BaseView();

			// Autoresizing translation is turned off while the edge constraints are added and
			// turned back on at the end, so the container places this view by its frame while the
			// terminal follows the constraints.
			View.TranslatesAutoresizingMaskIntoConstraints = false;
			terminal.TranslatesAutoresizingMaskIntoConstraints = false;

			View.AddSubview(terminal);

			// Multiplier 1 and constant 0 on all four edges make the terminal fill the view
			// exactly.
			View.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(terminal,NSLayoutAttribute.Left, NSLayoutRelation.Equal,View, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(terminal,NSLayoutAttribute.Right, NSLayoutRelation.Equal,View, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(terminal,NSLayoutAttribute.Top, NSLayoutRelation.Equal,View, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(terminal,NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,View, NSLayoutAttribute.Bottom, 1, 0),
			});

			terminal.Disconnected += Terminal_Disconnected;
			terminal.Log += Terminal_Log;

			View.TranslatesAutoresizingMaskIntoConstraints = true;
		}

		public override bool Release()
		{
			// If the base refuses to release, the handlers stay attached and false is returned.
			if (!base.Release())
				return false;

			terminal.Disconnected -= Terminal_Disconnected;
			terminal.Log -= Terminal_Log;

			return true;
		}

		public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
		{
			bool baseResult = base.Setup(connection, openConnectionMode);

			EmbeddedNativeSerialConnector.SetTerminal(terminal, Connection);

			// Session logging and recording below are prepared only inside this branch, when
			// terminal logging is enabled.
			if (connection.Terminal.EnableLogging)
			{
				terminalLogToFileArgs = true;
				terminalLogToFileFilename = connection.Terminal.LogFilename;
				bool overwrite = true;

				// In this mode the terminal control writes the file itself, so this controller's
				// own appending is switched off.
				if (connection.Terminal.LogMode == TerminalLogMode.AllPrintableOutput)
				{
					terminalLogToFileArgs = false;
					terminal.TerminalControl.LogFileName = connection.Terminal.LogFilename;

					TerminalLogOverwriteMode logMode = connection.Terminal.LogOverwriteMode;

					// Default defers to the global terminal option.
					if (logMode == TerminalLogOverwriteMode.Default)
						logMode = OptionManager.Options.Terminal.LogOverwriteMode;

					// Prompt asks only when the file already exists; only a Yes answer overwrites,
					// and any other answer keeps the file.
					if (logMode == TerminalLogOverwriteMode.Prompt && File.Exists(connection.Terminal.LogFilename))
					{
						overwrite = (Kernel.UIService.ShowYesNoCancelMessage(null, MsgResources.TheLogFileAlreadyExistsWhatDoYouWantToDo, MsgResources.OverwriteTheExistingFile, MsgResources.AppendToTheExistingFile, MsgResources.Cancel) == DialogResult.Yes);
					}
					else if (logMode == TerminalLogOverwriteMode.Append)
					{
						overwrite = false;
					}
				}

				// overwrite starts true, so outside AllPrintableOutput an existing log file is
				// always deleted. In that mode it is also deleted under Overwrite, or under Prompt
				// when the file is absent.
				if (overwrite)
				{
					if (File.Exists(connection.Terminal.LogFilename))
						File.Delete(connection.Terminal.LogFilename);
				}

				if (OptionManager.Options.EnableSessionLogging)
				{
					trafficToFileArgs = true;
					trafficToFilePath = SessionLogsManager.GetLogFilePath(connection);
				}

				// Any previous recording file for this connection is deleted whether or not
				// recording is enabled.
				SessionLogsManager.DeleteRecordingFile(connection);

				if (OptionManager.Options.EnableSessionRecording)
				{
					terminalLogToRecordingFilename = SessionLogsManager.GetRecordingFilePath(connection);

					// A failure to create the recording directory is only logged, and Setup
					// carries on.
					try
					{
						string recordingDir = Path.GetDirectoryName(terminalLogToRecordingFilename);
						if (!string.IsNullOrEmpty(recordingDir))
						{
							if (!Directory.Exists(recordingDir))
							{
								DirectoryInfo dirInfo = Directory.CreateDirectory(recordingDir);
							}
						}
					}
					catch (Exception ex)
					{
						bool logged = LogManager.LogDebug(ex, false, true);
					}
				}
			}

			return true;
		}

		#endregion Methods

		#region Overridden Methods

		/// <summary>
		/// Focus goes to the inner terminal control, and only once the view sits in a window.
		/// </summary>
		protected override void DoFocusContent()
		{
			base.DoFocusContent();

			if (View != null && View.Window != null)
			{
				View.Window.MakeFirstResponder(terminal.TerminalControl);
			}
		}

		#endregion Overridden Methods

		#region Private Methods

		/// <summary>
		/// Appends one entry to the file at filename, creating its directory and the file first
		/// when missing. A bare file name with no directory part is skipped, and so is a failed
		/// create, without any error. Other exceptions are logged and not rethrown.
		/// </summary>
		void AppendTrafficTo(string filename, string text, LogType logType)
		{
			if (string.IsNullOrEmpty(filename))
				return;

			string filepath = Path.GetDirectoryName(filename);
			if (string.IsNullOrEmpty(filepath))
				return;
			
			try
			{
				if (!System.IO.Directory.Exists(filepath))
				{
					DirectoryInfo dirInfo = Directory.CreateDirectory(filepath);

					if (!System.IO.Directory.Exists(filepath))
						return;
				}

				if (!System.IO.File.Exists(filename))
				{
					using (System.IO.FileStream fs = System.IO.File.Create(filename))
					{
						fs.Close();
					}

					if (!System.IO.File.Exists(filename))
						return;
				}

				using (System.IO.StreamWriter w = System.IO.File.AppendText(filename))
				{
					// Each entry is a header line with the local date and time and the fixed
					// source tag, then the text as received, with no newline added after it.
					string log = $"[{DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}] From: PuTTY;{Environment.NewLine}{text}";
					w.Write(log);
                    w.Close();
				}

			}
			catch (Exception ex)
			{
				LogManager.LogError(ex);
			}
		}
		#endregion Private Methods

		#region Event Handlers

		/// <summary>
		/// The same text can go to both the session traffic file and the terminal log file when
		/// both are set.
		/// </summary>
		void Terminal_Log(object sender, LogType type, string text)
		{
			if (Connection == null || Connection.Terminal == null)
				return;

			if (trafficToFileArgs)
			{
				AppendTrafficTo(trafficToFilePath, text, type);
			}
			
			if (terminalLogToFileArgs)
			{
				AppendTrafficTo(terminalLogToFileFilename, text, type);
			}
		}

		void Terminal_Disconnected(object sender, EventArgs e)
		{
			// Any code other than Success is treated as a failure and reported before the
			// controller closes.
			CompletionCode exitCode = terminal.DisconnectionReason;

			if (exitCode != CompletionCode.Success)
			{
				string error	=	string.Format(MsgResources.AnUnexpectedErrorOccuredErrorCodeX, exitCode) + Environment.NewLine +
									DaldevelProtocolsHelper.StringFromError(exitCode);

				LogManager.LogDebug(error, DebugLevel.Error, false);

                // Example: a connection set to Default with the global option Yes shows the
                // message; a connection set to No never does.
                bool show =	 Connection.Terminal.ErrorDisplayMode == DefaultBoolean.Yes ||
                            (Connection.Terminal.ErrorDisplayMode == DefaultBoolean.Default && OptionManager.Options.Terminal.ErrorDisplayMode == DefaultBoolean.Yes);

                if (!Connection.Terminal.SilentMode && show)
				{
                    DialogHelper.ShowMessage(error);
				}
			}

			// Closes on every disconnection, whether it succeeded or failed.
			Close();
		}

		#endregion Event Handlers
	}
}
