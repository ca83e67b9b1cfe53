/*
 * Hosts a SerialTerminal view in an embedded connection controller, pins it to all four edges and
 * listens to its Log and Disconnected events. Setup configures the terminal from the connection
 * after the base succeeds. It then reads the connection's terminal settings to decide which log
 * files to clear and which flags OnLog uses to route later lines. OnLog appends timestamped lines
 * to the session log, the connection's log file, or both. Both a requested and a terminal-raised
 * disconnect end in Close, and a non-success reason is logged and may be shown. Release unhooks
 * the handlers added in LoadView.
 */
using System;
using Foundation;
using AppKit;
using Daldevel;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils.Mac;
using Client.ViewControllers;
using Kernel = Daldevel.RemoteDesktopManager.Managers.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedNativeSerialViewController")]
	public class EmbeddedNativeSerialViewController : BaseEmbeddedViewController, IDaldevelTerminalViewController
	{
		/// <summary>
		/// Set the first time Disconnecting runs, so later calls return without closing again;
		/// OnDisconnected does not check it.
		/// </summary>
		private bool _closeFlag;
		
		private string _logFilename;
		/// <summary>
		/// True only when session logging was enabled at Setup; OnLog then writes to
		/// _sessionLogFilename.
		/// </summary>
		private bool _logWorking;
		private string _recordingFilename;
		/// <summary>
		/// True when logging is enabled and the mode is not Embedded, so OnLog writes _logFilename
		/// itself; in Embedded mode the terminal control is given the file name instead and this
		/// stays false.
		/// </summary>
		private bool _recordingSetup;
		private string _sessionLogFilename;

		private readonly SerialTerminal _terminal = new SerialTerminal();

		public EmbeddedNativeSerialViewController(IntPtr handle) : base(handle)
		{ }
		public EmbeddedNativeSerialViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, "EmbeddedNativeSerialViewController") { }

		/// <summary>
		/// Null if SerialTerminal does not implement IDaldevelTerminal, because of the as cast.
		/// </summary>
		public IDaldevelTerminal Terminal => _terminal as IDaldevelTerminal;

		/// <summary>
		/// The result of BecomeFirstResponder is ignored; a failed terminal Connect returns false,
		/// otherwise the base result is returned.
		/// </summary>
		public override bool Connect()
		{
			// The terminal connects and takes focus before base.Connect, and the && skips
			// base.Connect when the terminal connect fails.
			bool success = _terminal.Connect();
			bool change = _terminal.BecomeFirstResponder();

			return success && base.Connect();
		}

		public override void Disconnecting()
		{
			if (_closeFlag)
				return;
			_closeFlag = true;
			Close();
		}

		public override void LoadView()
		{
			View = new BaseView { TranslatesAutoresizingMaskIntoConstraints = false };
            _terminal.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddSubview(_terminal);
            // Four constraints with multiplier 1 and constant 0 make the terminal fill the
            // container exactly.
            View.AddConstraints(new[]{
                NSLayoutConstraint.Create(_terminal,NSLayoutAttribute.Left,NSLayoutRelation.Equal,View,NSLayoutAttribute.Left,1f,0f),
                NSLayoutConstraint.Create(_terminal,NSLayoutAttribute.Bottom,NSLayoutRelation.Equal,View,NSLayoutAttribute.Bottom,1f,0f),
                NSLayoutConstraint.Create(_terminal,NSLayoutAttribute.Right,NSLayoutRelation.Equal,View,NSLayoutAttribute.Right,1f,0f),
                NSLayoutConstraint.Create(_terminal,NSLayoutAttribute.Top,NSLayoutRelation.Equal,View,NSLayoutAttribute.Top,1f,0f)
            });
			// Subscribed here and removed in Release; if base.Release returns false, the handlers
			// stay attached.
			_terminal.Disconnected += OnDisconnected;
			_terminal.Log += OnLog;
			// The container goes back to autoresizing-mask layout, so its host can size it by
			// frame while the terminal keeps its constraints.
			View.TranslatesAutoresizingMaskIntoConstraints = true;
		}
		
		public override bool Release()
		{
			if (!base.Release())
				return false;

			_terminal.Disconnected -= OnDisconnected;
			_terminal.Log -= OnLog;
			return true;
		}

		public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
		{
			bool ret = base.Setup(connection, openConnectionMode);
			if (!ret)
				return false;

			// Runs only after base.Setup succeeded, so a failed setup never reaches the terminal
			// configuration.
			EmbeddedNativeSerialConnector.SetTerminal(_terminal, Connection);

			if (connection.Terminal.EnableLogging)
			{
				_recordingSetup = true;

				_logFilename = connection.Terminal.LogFilename;

				var shouldDeleteLogFile = true;

				// The terminal control is handed the log file directly, and _recordingSetup is
				// cleared so OnLog does not write the same file a second time.
				if (connection.Terminal.LogMode == TerminalLogMode.Embedded)
				{
					_recordingSetup = false;
					_terminal.TerminalControl.LogFileName = connection.Terminal.LogFilename;

					// Inherit defers to the global terminal option before the Prompt and Append
					// checks.
					var mode = connection.Terminal.LogOverwriteMode;
					if (mode == TerminalLogOverwriteMode.Inherit)
						mode = OptionManager.Options.Terminal.LogOverwriteMode;

					// Prompt asks only when the file exists; Yes
					// overwrites, while No and Cancel both append.
					if (mode == TerminalLogOverwriteMode.Prompt && File.Exists(connection.Terminal.LogFilename))
					{
						shouldDeleteLogFile =
							Kernel.UIService.ShowYesNoCancelMessage(null,
								MsgResources.TheLogFileAlreadyExistsWhatDoYouWantToDo,
								MsgResources.OverwriteTheExistingFile, MsgResources.AppendToTheExistingFile,
								MsgResources.Cancel, null) == System.Windows.Forms.DialogResult.Yes;
					}
					else if (mode == TerminalLogOverwriteMode.Append)
					{
						shouldDeleteLogFile = false;
					}
				}

				// In every mode except Append, and Prompt answered with Yes, the flag stays true,
				// so any existing file is removed and logging starts empty; a missing file is
				// skipped.
				if (shouldDeleteLogFile)
				{
					if (File.Exists(connection.Terminal.LogFilename))
						File.Delete(connection.Terminal.LogFilename);
				}

				if (OptionManager.Options.EnableSessionLogging)
				{
					_logWorking = true;
					_sessionLogFilename = SessionLogsManager.GetLogFilePath(connection);
				}

				SessionLogsManager.DeleteRecordingFile(connection); // always delete the session file

				if (OptionManager.Options.EnableSessionRecording)
				{
					_recordingFilename = SessionLogsManager.GetRecordingFilePath(connection);
					// Only the recording directory is created here; a failure is logged at debug
					// level and Setup still returns true.
					try
					{
						var recordingDirectory = Path.GetDirectoryName(_recordingFilename);
						if (!string.IsNullOrEmpty(recordingDirectory))
						{
							if (!Directory.Exists(recordingDirectory))
							{
								var directoryInfo = Directory.CreateDirectory(recordingDirectory);
							}
						}
					}
					catch (Exception ex)
					{
						LogManager.LogDebug(ex, false, true);
					}
				}
			}

			// Reached only when base.Setup reported success.
			return true;
		}

		protected override void DoFocusContent()
		{
			base.DoFocusContent();
			if (View != null && View.Window != null)
			{
				var toFocus = View.Window.MakeFirstResponder(_terminal.TerminalControl);
			}
		}

		/// <summary>
		/// Returns without writing when the file name is empty or has no directory part. It creates
		/// the directory and the file when absent and rechecks each, giving up if either still does
		/// not exist. It then appends one line of local short date, long time and text, ending in a
		/// newline. Any exception goes to LogManager.LogError, so a failed write never reaches the
		/// terminal event that called it.
		/// </summary>
		private void LogEventText(string filename, string text, LogType logType)
		{
			if (string.IsNullOrEmpty(filename)) return;

			var logDirectory = Path.GetDirectoryName(filename);
			if (string.IsNullOrEmpty(logDirectory)) return;

			try
			{
				if (!Directory.Exists(logDirectory))
				{
					var directoryInfo = Directory.CreateDirectory(logDirectory);
					if (!Directory.Exists(logDirectory))
					{
						return;
					}
				}

				if (!File.Exists(filename))
				{
					using (var fileStream = File.Create(filename))
					{
						fileStream.Close();
					}

					if (!File.Exists(filename))
					{
						return;
					}
				}

				using (var sw = File.AppendText(filename))
				{
					var line = string.Format("{0} {1} {2}\n", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), text);

					sw.Write(line);
					sw.Close();
				}
			}
			catch (Exception ex)
			{
				LogManager.LogError(ex);
			}
		}

		private void OnLog(object sender, LogType logType, string text)
		{
			// Both targets can receive the same line when session logging and non-embedded logging
			// are both on.
			if (Connection == null || Connection.Terminal == null) return;

			if (_logWorking)
			{
				LogEventText(_sessionLogFilename, text, logType);
			}

			if (_recordingSetup)
			{
				LogEventText(_logFilename, text, logType);
			}
		}

		private void OnDisconnected(object sender, EventArgs e)
		{
			// Only a non-success reason is reported; Close runs in every case.
			var completionCode = _terminal.DisconnectionReason;
			if (completionCode != CompletionCode.Success)
			{
				var text = string.Format(MsgResources.AnUnexpectedErrorOccuredErrorCodeX, completionCode) + "\n" +
							DaldevelProtocolsHelper.StringFromError(completionCode);

				LogManager.LogDebug(text, DebugLevel.Error, false);

				// A dialog is shown when the connection says True, or says Default while the
				// global option says True; SilentMode suppresses it either way, while the debug
				// log entry is still written.
				var showErrorDialog =
					Connection.Terminal.ErrorDisplayMode == DefaultBoolean.True ||
					(Connection.Terminal.ErrorDisplayMode == DefaultBoolean.Default &&
						OptionManager.Options.Terminal.ErrorDisplayMode == DefaultBoolean.True);

				if (!Connection.Terminal.SilentMode && showErrorDialog)
					UIManager.ShowMessage(text);
			}

			Close();
		}
	}
}
