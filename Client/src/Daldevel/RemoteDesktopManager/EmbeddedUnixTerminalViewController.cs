/*
 * Hosts a local xterm inside an embedded view, with a collapsible search bar above it, and writes
 * terminal output to optional connection and session log files. LoadView builds the layout and
 * hooks the terminal and search events. Setup configures the terminal from the connection and
 * decides which log files are live; Connect then sizes and starts the terminal. Terminal events
 * drive the rest: Connected clears the busy state and focuses the terminal, Log appends lines to
 * each enabled file, and Disconnected detaches the handlers and closes the view. The search bar is
 * shown and hidden only by changing one height constraint.
 */
using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Rpc;
using Daldevel.Protocols;
using Client;
using Client.Views;
using Client.Views.Messages;
using Kernel = Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Forms;
using System.Windows.Forms;
using Daldevel.Drawing;
using Daldevel.Utils;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using BaseView = Client.BaseView;
using TerminalLogMode = Daldevel.Hub.Interoperability.Common.TerminalLogMode;
using TerminalLogOverwriteMode = Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedUnixTerminalViewController : BaseEmbeddedViewController, IDaldevelTerminalViewController
    {
        /// <summary>
        /// One terminal instance per controller, exposed both as an Xterm through Terminal and as
        /// the NSView placed in the layout through TerminalView.
        /// </summary>
        readonly Daldevel.Protocols.XtermLocal terminal = new Daldevel.Protocols.XtermLocal();

        /// <summary>
        /// Connection log path and flag, filled in by Setup when the connection enables terminal
        /// logging; the flag is turned off again if the user cancels the existing-file prompt.
        /// </summary>
        private string logFile;
        private bool loggingEnabled = false;

        /// <summary>
        /// Height of the search bar: 0 keeps it collapsed, FindPanel sets 30 and SearchViewClose
        /// sets it back to 0.
        /// </summary>
        private AppKit.NSLayoutConstraint searchHeightConstraint;

        private SearchBar searchView;
        /// <summary>
        /// Session log path and flag, set by Setup from the global session logging option and
        /// independent of the connection log, so one message can go to both files.
        /// </summary>
        private string sessionLogFile;
        private bool sessionLoggingEnabled = false;

        public EmbeddedUnixTerminalViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
            
        }

        public EmbeddedUnixTerminalViewController(ConnectionEngine engine, EmbeddedConnectionResult embeddedConnectionResult) : base(engine, embeddedConnectionResult)
        {
        }

        public Daldevel.Protocols.Xterm Terminal
        {
            get { return this.terminal; }
        }

        AppKit.NSView TerminalView
        {
            get { return terminal; }
        }

        public override bool Connect()
        {
            // Marks the container busy; TerminalConnected clears this once the terminal reports it
            // is connected.
            this.EmbeddedContainer.IsProcessing = true;
            // Sizes the terminal to the view's frame before it starts.
            this.TerminalView.SetFrameSize(this.View.Frame.Size);
            terminal.Connect();
            // The view may not be in a window yet, so focus is only requested when both exist.
            if(this.View != null && this.View.Window !=null)
                this.View.Window.MakeFirstResponder(this.TerminalView);
            return base.Connect();
        }

        public override void Disconnecting()
        {
            // The terminal is stopped before the base class runs its own disconnect steps.
            terminal.Disconnect();
            base.Disconnecting();
        }

        public override void LoadView()
        {
            // Builds the view tree in code: a BaseView holding the search bar on top and the
            // terminal below it.
            this.View = new BaseView(this.Engine);

            searchView = new SearchBar(Engine);
            searchView.TranslatesAutoresizingMaskIntoConstraints = false;

            // Autoresizing masks are turned off for both subviews so only the constraints added
            // below position them.
            TerminalView.TranslatesAutoresizingMaskIntoConstraints = false;
            this.View.AddSubview(searchView);
            this.View.AddSubview(TerminalView);

            // These handlers are attached here; TerminalDisconnected detaches all five terminal
            // handlers, while Release detaches the search handlers and OnFindPanel.
            this.terminal.OnFindPanel += this.FindPanel;
            this.terminal.Connected += this.TerminalConnected;
            this.terminal.Disconnected += this.TerminalDisconnected;
            this.terminal.Log += this.TerminalLog;
            this.terminal.MultilineWarning += this.TerminalMultilineWarning;
            this.searchView.OnSearch += this.Search;
            this.searchView.OnClose += this.SearchViewClose;
            this.searchView.SupportsAdvancedSearchTypes = true;
            
            // Starts at height 0, so the bar is hidden and, because the terminal's top is pinned
            // to the bar's bottom, the terminal fills the whole view.
            searchHeightConstraint = AppKit.NSLayoutConstraint.Create(searchView, AppKit.NSLayoutAttribute.Height, AppKit.NSLayoutRelation.Equal, 1.0f, constant:0f);
            searchView.AddConstraint(searchHeightConstraint);
            
            this.View.AddConstraints(new[]
                                      {
                                          AppKit.NSLayoutConstraint.Create(searchView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Top, 1.0f, 0),
                                          AppKit.NSLayoutConstraint.Create(searchView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Right, 1.0f, 0),
                                          AppKit.NSLayoutConstraint.Create(searchView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Left, 1.0f, 0),

                                          AppKit.NSLayoutConstraint.Create(TerminalView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, searchView, AppKit.NSLayoutAttribute.Bottom, 1.0f, 0),
                                          AppKit.NSLayoutConstraint.Create(TerminalView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Right, 1.0f, 0),
                                          AppKit.NSLayoutConstraint.Create(TerminalView, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Bottom, 1.0f, 0),
                                          AppKit.NSLayoutConstraint.Create(TerminalView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Left, 1.0f, 0)
                                      });
        }

        public override bool Release()
        {
            // When the base release fails, nothing is detached and false is passed back.
            if (!base.Release())
                return false;

            if (null != this.searchView)
            {
                this.searchView.OnSearch -= this.Search;
                this.searchView.OnClose -= this.SearchViewClose;
            }
            if (null != this.terminal)
                this.terminal.OnFindPanel -= this.FindPanel;
            return true;
        }
        public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode openConnectionMode)
        {
            // The base result is not checked; this method returns true once the terminal and log
            // settings are prepared.
            base.Setup(engine, connection, openConnectionMode);
            DaldevelTerminalManager.SetupLocalTerminal(this.Engine, this.terminal, connection);
            // Runs before either logging check, whatever the logging options are.
            SessionLogsManager.DeleteLogFile(connection);
            if (connection.Terminal.EnableLogging)
            {
                this.loggingEnabled = true;
                this.logFile = DaldevelTerminalManager.GetTerminalLogPath(this.Engine, connection);
                // Only an existing file needs a decision; a missing one is created by
                // SendLogToPath on the first message.
                if (File.Exists(this.logFile))
                {
                    var deleteCurrentFile = true;
                    if (connection.Terminal.LogMode == TerminalLogMode.New)
                    {
                        // In New mode, connection logging stays on unless the user cancels the
                        // prompt.
                        TerminalLogOverwriteMode mode = connection.Terminal.LogOverwriteMode;
                        // Default defers to the global terminal option, so the global setting
                        // decides between Ask and Overwrite for such connections.
                        if (mode == TerminalLogOverwriteMode.Default)
                            mode = OptionManager.Options.Terminal.LogOverwriteMode;
                        if (mode == TerminalLogOverwriteMode.Ask)
                        {
                            var result = Daldevel.RemoteDesktopManager.Kernel.UIService.ShowYesNoCancelMessage(null, MsgResources.TheLogFileAlreadyExistsWhatDoYouWantToDo, MsgResources.OverwriteTheExistingFile, MsgResources.AppendToTheExistingFile, UIResources.lblCancel);
                            // Ask trace: Yes deletes the file and logs to a fresh one, No keeps it
                            // and appends, Cancel leaves the file untouched and turns connection
                            // logging off.
                            deleteCurrentFile = result == System.Windows.Forms.DialogResult.Yes;
                            this.loggingEnabled = result != System.Windows.Forms.DialogResult.Cancel;
                        }
                        else if (mode == TerminalLogOverwriteMode.Overwrite)
                        {
                            // The Overwrite mode deletes the existing file.
                            deleteCurrentFile = true;
                        }
                    }

                    if (deleteCurrentFile)
                        File.Delete(this.logFile);
                }
            }

            // Session logging follows the global option rather than the connection's settings.
            if (OptionManager.Options.EnableSessionLogging)
            {
                this.sessionLoggingEnabled = true;
                this.sessionLogFile = SessionLogsManager.GetLogFilePath(connection);
            }
            return true;
        }

        protected override void DoFocusContent()
        {
            base.DoFocusContent();
            // Hands keyboard focus to the terminal view once the view is in a window.
            if (this.View != null && this.View.Window != null)
                this.View.Window.MakeFirstResponder(this.TerminalView);
        }

        void FindPanel(object sender, EventArgs e)
        {   
            // Expands the search bar from its collapsed height of 0 and moves focus into it.
            this.searchHeightConstraint.Constant = 30;
            this.searchView.GetFocus();
        }
        
        void Search(string value, TextSearchType type, bool next, bool caseSensitive)
        {
            // The bar's next flag picks the direction: true searches forward, false backward.
            this.terminal.Search(value, next ? TextSearchDirection.Next : TextSearchDirection.Previous, type, caseSensitive);
        }

        void SearchViewClose()
        {
            this.searchHeightConstraint.Constant = 0;
            // Collapses the bar and returns focus to the terminal so typing goes back to the
            // session.
            this.TerminalView.BecomeFirstResponder();
        }

        void SendLogToPath(string logPath, string message, LogType type)
        {
            // Returns without writing when the path is empty or has no directory part; a bare file
            // name such as "a.log" gives an empty directory and is skipped.
            if (String.IsNullOrEmpty(logPath))
                return;

            var directory = Path.GetDirectoryName(logPath);
            if (String.IsNullOrEmpty(directory))
                return;
            
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                    // Re-checks after creation and gives up quietly if the directory still does
                    // not exist.
                    if (!Directory.Exists(directory))
                        return;
                }

                if (!File.Exists(logPath))
                {
                    // Creates an empty file first, then checks that it exists before appending.
                    using (var fs = File.Create(logPath))
                    {
                        fs.Close();
                    }

                    if (!File.Exists(logPath))
                        return;
                }

                // Each message opens, appends and closes the file, so nothing stays open between
                // log events.
                using (var w = File.AppendText(logPath))
                {
                    // Each entry becomes one line: the current short date and long time in the
                    // current culture's formats inside brackets, a space, the message and a
                    // newline, e.g. "[<date> <time>] ls -l".
                    var decoded = string.Format("[{0} {1}] {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), message + SystemEnvironment.NewLine);
                    w.Write(decoded);
                    w.Close();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged silently and the message is dropped, so a write error does
                // not propagate back to the terminal's Log event.
                LogManager.LogSilentError(ex, true);
            }
        }

        
        void TerminalConnected(object sender, EventArgs e)
        {
            // Ends the busy state set in Connect and focuses the terminal.
            this.EmbeddedContainer.IsProcessing = false;
            if (this.View != null && this.View.Window != null)
                this.View.Window.MakeFirstResponder(this.TerminalView);
        }

        void TerminalDisconnected(object sender, EventArgs e)
        {
            //remove the events
            this.terminal.OnFindPanel -= this.FindPanel;
            this.terminal.Connected -= this.TerminalConnected;
            this.terminal.Disconnected -= this.TerminalDisconnected;
            this.terminal.Log -= this.TerminalLog;
            this.terminal.MultilineWarning -= this.TerminalMultilineWarning;

            // Handlers are detached before closing, so no further terminal events reach this
            // controller; the close itself runs through UIService.Invoke.
            Daldevel.RemoteDesktopManager.Kernel.UIService.Invoke(() => { this.Close(); });
        }

        void TerminalLog(object sender, LogType type, string message)
        {
            // Messages are dropped when there is no connection or no terminal settings, even if a
            // log path was set.
            if (this.Connection == null || this.Connection.Terminal == null)
                return;

            // The two files are written independently; with both options on, the same message goes
            // to each.
            if (this.sessionLoggingEnabled)
                this.SendLogToPath(this.sessionLogFile, message, type);

            if (this.loggingEnabled)
                this.SendLogToPath(this.logFile, message, type);
        }

        (bool okPressed, string textResult) TerminalMultilineWarning(object sender, string text)
        {
            // Only an explicit False skips the prompt; any other setting shows the confirmation
            // sheet.
            if (Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.Terminal.WarnOnMultilinePaste == DefaultBoolean.False)
            {
                // The pasted text goes through unchanged.
                return (true, text);
            }
            else
            {
                var multilineidalog = new ConfirmationWithTextboxAndYesForEverCheckViewController(this.Engine, text);
                // OK returns the text as edited in the dialog; any other result returns false
                // alongside the original text.
                if (DialogHelper.RunSheetForController(multilineidalog, this.View.Window, true) == System.Windows.Forms.DialogResult.OK)
                {
                    return (true, multilineidalog.EditableText);
                }
                else
                {
                    return (false, text);
                }
            }
        }
    }
}
