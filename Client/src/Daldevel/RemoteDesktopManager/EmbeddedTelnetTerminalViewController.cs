/*
 * Hosts a TelnetTerminal view inside an embedded connection tab and drives its lifecycle. Setup
 * prepares the session log and recording paths, LoadView places the terminal and subscribes to its
 * Connected, Disconnected, Log and NeedPassword events, and Connect starts the session. The flags
 * bInternalClose and bTelnetClosed are shared between Connect, Disconnecting and the event
 * handlers; when the tab closes during connection, later terminal callbacks only drop the
 * controller from the static list. TelnetConnected starts recording and sends startup commands,
 * and TelnetDisconnected unhooks the events, reports a nonzero disconnection reason and closes the
 * tab. Log appends timestamped text to the session log file, and the capture methods start or stop
 * terminal recording to a file or to a remote recorder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public partial class EmbeddedTelnetTerminalViewController : BaseEmbeddedViewController, IDaldevelTerminalViewController, ITrpRecordingViewController
    {

        /// <summary>
        /// Set only in Disconnecting while the connection is still being set up (bInternalClose
        /// true); after that, TelnetConnected and TelnetDisconnected just remove this controller
        /// from SViewControllers and return.
        /// </summary>
        bool bTelnetClosed = false;
        /// <summary>
        /// True from Connect until the UI-thread part of TelnetConnected or TelnetDisconnected
        /// runs; Disconnecting reads it to decide whether to unhook the terminal events and mark
        /// the session closed.
        /// </summary>
        bool bInternalClose = false;
        /// <summary>
        /// bLogging and LogFilePath are set in Setup when session logging is enabled; Log writes
        /// nothing unless both are set.
        /// </summary>
        bool bLogging = false;
        string LogFilePath;

        /// <summary>
        /// One terminal view per controller. LoadView adds it to the view and wires its events, so
        /// LoadView must run before Connect for the callbacks to reach this controller.
        /// </summary>
        private readonly TelnetTerminal telnetTerminal = new TelnetTerminal();

        // Called when created from unmanaged code
        public EmbeddedTelnetTerminalViewController(IntPtr handle)
            : base(handle)
        {
        }

        public EmbeddedTelnetTerminalViewController(EmbeddedConnectionResult embeddedConnectionResult)
            : base(embeddedConnectionResult, L._("Terminal: {0}"))
        {
        }

        /// <summary>
        /// Shared by all instances: LoadView adds each controller, and Disconnecting or the
        /// terminal callbacks remove it, so a controller stays referenced while its terminal may
        /// still raise events.
        /// </summary>
        private static readonly List<EmbeddedTelnetTerminalViewController> SViewControllers = new List<EmbeddedTelnetTerminalViewController>();

        #region IDaldevelTerminalViewController

        public IDaldevelTerminal Terminal { get { return telnetTerminal; } }

        /// <summary>
        /// Marks the connection as in progress before starting it, so a Disconnecting that arrives
        /// before TelnetConnected finishes takes the full cleanup path. The return value comes from
        /// base.Connect() alone.
        /// </summary>
        public override bool Connect()
        {
            bInternalClose = true;
            var connected = telnetTerminal.Connect();
            var bFocus = telnetTerminal.BecomeFirstResponder();
            return base.Connect();
        }

        /// <summary>
        /// Capture and recording stop before the terminal disconnects, and then the base class is
        /// told. When bInternalClose is false, the connected or disconnected handler has already
        /// run, so only the list entry is removed here.
        /// </summary>
        public override void Disconnecting()
        {
            StopCapture();
            RecorderManager.StopRecording(this);
            telnetTerminal.Disconnect();
            base.Disconnecting();

            if (!bInternalClose)
            {
                SViewControllers.Remove(this);
                return;
            }

            // Reached only while still connecting. The events are unhooked and bTelnetClosed is
            // set, so a callback already queued by the terminal does nothing else.
            telnetTerminal.Connected -= TelnetConnected;
            telnetTerminal.Disconnected -= TelnetDisconnected;
            telnetTerminal.Log -= Log;
            telnetTerminal.NeedPassword -= needPassword;

            bTelnetClosed = true;
            SViewControllers.Remove(this);
        }

        /// <summary>
        /// Returns the bytes the terminal control currently holds for recording.
        /// </summary>
        public byte[] GetTerminalRecordData()
        {
            return telnetTerminal.TerminalControl.RecordGet();
        }

        #endregion

        #region View

        public override void LoadView()
        {
            // Builds a 300x200 container that resizes with its superview; the terminal is sized to
            // fill it.
            View = new BaseView
            {
                Frame = new CGRect(0, 0, 300, 200),
                AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin
                    | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin,
            };

            View.AddSubview(telnetTerminal);

            telnetTerminal.Frame = new CGRect(0, 0, 300, 200);
            telnetTerminal.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            // These subscriptions are undone either in Disconnecting (closed while connecting) or
            // in TelnetDisconnected.
            telnetTerminal.Connected += TelnetConnected;
            telnetTerminal.Disconnected += TelnetDisconnected;
            telnetTerminal.Log += Log;
            telnetTerminal.NeedPassword += needPassword;

            View.TranslatesAutoresizingMaskIntoConstraints = true;

            SViewControllers.Add(this);
        }
        #endregion


        #region ITrpRecordingViewController

        /// <summary>
        /// Returns false for an empty or whitespace filename, even for remote recording. Remote
        /// recording needs both the RemoteManaged target and data-source support; it records
        /// without a file and forwards each NewRecordData event to RecorderManager. Every other
        /// case, including RemoteManaged without that support, records to filename. An exception is
        /// logged and gives false.
        /// </summary>
        public bool StartCapture(string filename, SessionRecordingTarget sessionRecordingTarget)
        {
            try
            {
                if(string.IsNullOrWhiteSpace(filename))
                {
                    return false;
                }

                //if remote trp recording is enabled 
                if (sessionRecordingTarget == SessionRecordingTarget.RemoteManaged)
                {
                    if (ConnectionManager.DataSource.SupportRemoteTRPRecording)
                    {
                        telnetTerminal.TerminalControl.RecordStart();
                        telnetTerminal.TerminalControl.NewRecordData += TerminalControl_NewRecordData;
                        return true;
                    }

                }

                telnetTerminal.TerminalControl.RecordStart(filename);
                return true;
            }
            catch (Exception e)
            {
                bool bSafe = LogManager.LogSilentError(e);
            }

            return false;
        }

        /// <summary>
        /// Detaches the remote-recording handler and stops recording; errors are logged rather than
        /// rethrown, so Disconnecting carries on.
        /// </summary>
        public void StopCapture()
        {
            try
            {
                if (telnetTerminal == null)
                {
                    return;
                }
                telnetTerminal.TerminalControl.NewRecordData -= TerminalControl_NewRecordData;
                telnetTerminal.TerminalControl.RecordStop();
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);               
            }
        }

        #endregion

        #region BaseEmbeddedViewController

        /// <summary>
        /// Always returns true. The previous log and recording files for the connection are deleted
        /// on every setup, whatever the options say. When recording is enabled, only the target
        /// directory is created here; a failure to create it is logged at debug level and does not
        /// stop setup.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            base.Setup(connection, openConnectionMode);

            // Hands the terminal and connection to EmbeddedTelnetTerminalConnector.SetTerminal
            // before Connect starts the terminal.
            EmbeddedTelnetTerminalConnector.SetTerminal(telnetTerminal, ConnectionResult.Connection);

            //Delete previous log file
            SessionLogsManager.DeleteLogFile(connection);
            if (OptionManager.Options.EnableSessionLogging)
            {
                bLogging = true;
                LogFilePath = SessionLogsManager.GetLogFilePath(connection);
            }

            SessionLogsManager.DeleteRecordingFile(connection);
            
            //Prepare recording
            if (OptionManager.Options.EnableSessionRecording)
            {
                var recordingFilePath = SessionLogsManager.GetRecordingFilePath(connection);

                //Make sure path exist
                try
                {
                    var directoryPath = System.IO.Path.GetDirectoryName(recordingFilePath);

                    //Make sure path exist
                    if (!string.IsNullOrEmpty(directoryPath))
                    {
                        if (!System.IO.Directory.Exists(directoryPath))
                        {
                            var di = System.IO.Directory.CreateDirectory(directoryPath);
                        }
                    }

                }
                catch (Exception e)
                {
                    bool bCheck = LogManager.LogDebug(e, false, true);
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// If RecorderManager.StartRecording fails, the tab is closed through ThreadManager.Push
        /// with a delay argument of 100, and nothing else runs. This recording check comes before
        /// the bTelnetClosed check.
        /// </summary>
        public void TelnetConnected(object sender, EventArgs args)
        {
          

            if (!RecorderManager.StartRecording(this))
            {
                ThreadManager.Push(() => Close(), 100);
                return;
            }

            if (bTelnetClosed)
            {
                SViewControllers.Remove(this);
                return;
            }

            // Runs on the UI thread. Only Putty connections with SubMode 0 get startup commands
            // sent, and bInternalClose is cleared here in every case.
            Kernel.UIService.Invoke(() =>
            {
                //
                // Send Telnet commands, if needed.
                //
                if (Connection.ConnectionType == ConnectionType.Putty)
                {
                    if (Connection.SubMode == 0 /*Telnet*/)
                    {
                        PuttyConnectionTypeDescriptor.SendCommands(Connection);
                    }
                }

                bInternalClose = false;
            });
        }

        /// <summary>
        /// If Disconnecting already closed the session, only the list entry is removed. Otherwise
        /// cleanup and Close are posted to the UI thread.
        /// </summary>
        public void TelnetDisconnected(object sender, EventArgs args)
        {

            if (bTelnetClosed)
            {
                SViewControllers.Remove(this);
                return;
            }
            // Post event to UI
            Kernel.UIService.Invoke(() =>
            {

                telnetTerminal.Connected -= TelnetConnected;
                telnetTerminal.Disconnected -= TelnetDisconnected;
                telnetTerminal.Log -= Log;
                telnetTerminal.NeedPassword -= needPassword;

                bInternalClose = false;

                // Propagate "Disconnected" if an error
                if (telnetTerminal.DisconnectionReason != 0)
                {
                    Kernel.UIService.ShowErrorMessage(UIResources.lblDisconnected, telnetTerminal.DisconnectionReason.StringFromError());
                }
                Close();
            });
        }

        /// <summary>
        /// Moves keyboard focus to the inner terminal control, but only once the view is in a
        /// window.
        /// </summary>
        protected override void DoFocusContent()
        {
            base.DoFocusContent();

            //
            // Focus the telnetTerminal control.
            //
            if (View != null)
            {
                if (View.Window != null)
                {
                    bool bfocus = View.Window.MakeFirstResponder(telnetTerminal.TerminalControl);
                }
            }
        }

        /// <summary>
        /// Drops the message unless the connection has a Terminal, logging is on and the log path
        /// has a directory part. The directory and file are created when missing, and each call
        /// opens, appends to and closes the file.
        /// </summary>
        private void Log(object sender, LogType logType, string s)
        {
            if (Connection == null || Connection.Terminal == null)
            {
                return;
            }

            if (!bLogging)
            {
                return;
            }

            if (string.IsNullOrEmpty(LogFilePath))
            {
                return;
            }

            var directoryPath = System.IO.Path.GetDirectoryName(LogFilePath);
            if (string.IsNullOrEmpty(directoryPath))
            {
                return;
            }

            if (!System.IO.Directory.Exists(directoryPath))
            {
                var dInfo = System.IO.Directory.CreateDirectory(directoryPath);
                if (!System.IO.Directory.Exists(directoryPath))
                {
                    return;
                }
            }

            if (!System.IO.File.Exists(LogFilePath))
            {
                using (FileStream fs = System.IO.File.Create(LogFilePath))
                {
                    fs.Close();
                }

                if (!System.IO.File.Exists(LogFilePath))
                {
                    return;
                }
            }

            using (StreamWriter sw = System.IO.File.AppendText(LogFilePath))
            {
                // Prefixes the current short date and long time, separated by spaces: with s =
                // "login ok" the text is "<date> <time> login ok". No newline is added, so line
                // breaks come only from s.
                var logString = String.Format("{0} {1} {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), s);
                sw.Write(logString);
                sw.Close();
            }

        }

        /// <summary>
        /// Subscribed only by a RemoteManaged StartCapture; tells RecorderManager that new
        /// recording data is available.
        /// </summary>
        void TerminalControl_NewRecordData(object sender, EventArgs e)
        {
            RecorderManager.RecordTrpData(this);
        }

        /// <summary>
        /// Answers the terminal's password request by running DoNeedPassword through
        /// ThreadManager.InvokeAndReturn and returning its SecretString. The progress flag passed
        /// by ref starts false and is not read afterwards.
        /// </summary>
        private SecretString needPassword(object sender)
        {
            return ThreadManager.InvokeAndReturn(()=>
            {
                bool bProgress = false;
                SecretString retString = this.DoNeedPassword(ref bProgress);
                return retString;
            });
        }

    }
}
