/*
 * Shows two live logs, debug and profiler, in tabs of the ProfilingViewerWindow xib, and takes
 * lines from other code through LogDebug and LogProfiler. Each incoming line is queued and
 * restarts a 100 ms timer, and when that timer fires the queue is drained on the UI thread into
 * the matching text view, so a burst is written in one pass. Initialize binds the exported visible
 * key to the window, and lines that arrive while it is false are dropped. The buttons clear, copy
 * or send the selected tab's text, and the level buttons edit saved options through sheets.
 */
using AppKit;
using CoreGraphics;
using Client;
using Client.Controls;
using Core;
using Core.Environments;
using Core.Graphics;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Interoperability;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Protocols;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ProfilingViewerWindowController")]
    public class ProfilingViewerWindowController : BaseWindowController, IProfilingViewer
    {
        /// <summary>
        /// Filled from any thread by LogDebug and drained on the UI thread. Queue&lt;T&gt; is not
        /// thread-safe, so enqueue and dequeue lock on the queue itself.
        /// </summary>
        private readonly Queue<string> waitingDebugMessages = new Queue<string>();

        /// <summary>
        /// Debounce timer for the debug queue: LogDebug stops and restarts it, so it fires 100 ms
        /// after the last line of a burst, and its handler stops it again so it does not repeat.
        /// </summary>
        private readonly Timer waitingDebugMessagesTimer = new Timer(100);

        private readonly Queue<string> waitingProfilerMessages = new Queue<string>();

        /// <summary>
        /// Same debounce for the profiler queue, handled by OnProfilerMessagesElapsed.
        /// </summary>
        private readonly Timer waitingProfilerMessagesTimer = new Timer(100);

        /// <summary>
        /// Backing field of Visible, which Initialize binds to the window's visible key.
        /// </summary>
        private bool visible;

        private bool debugLogEditable;

        private bool perfLogEditable;

        private string marker = string.Empty;

        public ProfilingViewerWindowController(IntPtr handle)
            : base(handle)
        {
        }

        /// <summary>Used when loading from the xib.</summary>
        [Export("initWithCoder:")]
        public ProfilingViewerWindowController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>Used when loading from code within the app.</summary>
        public ProfilingViewerWindowController()
            : base("ProfilingViewerWindow")
        {
        }

        /// <summary>
        /// Wrapping the write in WillChangeValue/DidChangeValue lets key-value observers and
        /// bindings of visible see each change.
        /// </summary>
        [Export("visible")]
        public bool Visible
        {
            get => visible;
            set
            {
                WillChangeValue("visible");
                visible = value;
                DidChangeValue("visible");
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the loaded window is of another type.
        /// </summary>
        public new ProfilingViewerWindow Window => (ProfilingViewerWindow)base.Window;

        /// <summary>
        /// Picks the thank-you text for the tab whose logs were sent, matching the tab test in
        /// ButSendLogToSupportClick.
        /// </summary>
        private string MsgReportSentForAnalysis
        {
            get
            {
                if (tabDebug.Selected == tpPerformance)
                    return MsgResources.YourProfilerLogsHasBeenSentForAnalysisThankYou;
                else
                    return MsgResources.YourDebugLogsHasBeenSentForAnalysisThankYou;
            }
        }

        /// <summary>
        /// Exposes the saved debug level to bindings; the setter writes and saves the options only
        /// when the value differs, so assigning the same level saves nothing.
        /// </summary>
        [Export("debugLevel")]
        private int DebugLevel
        {
            get => OptionManager.Options.DebugLevel;
            set
            {
                if (OptionManager.Options.DebugLevel != value)
                {
                    WillChangeValue("debugLevel");
                    OptionManager.Options.DebugLevel = value;
                    OptionManager.SaveOptions();
                    DidChangeValue("debugLevel");
                }
            }
        }

        /// <summary>
        /// Setting replaces the whole debug text, with the editable flag raised only for the
        /// duration of the write.
        /// </summary>
        private string DebugLogText
        {
            get => txtDebugLog.Value;
            set
            {
                DebugLogEditable = true;
                txtDebugLog.Value = value;
                DebugLogEditable = false;
            }
        }

        /// <summary>
        /// Exported so bindings can follow when code is writing the debug text view; every write
        /// raises it to true and drops it back to false.
        /// </summary>
        [Export("debugLogEditable")]
        private bool DebugLogEditable
        {
            get => debugLogEditable;
            set
            {
                WillChangeValue("debugLogEditable");
                debugLogEditable = value;
                DidChangeValue("debugLogEditable");
            }
        }

        [Export("marker")]
        private string Marker
        {
            get => marker;
            set
            {
                WillChangeValue("marker");
                marker = value;
                DidChangeValue("marker");
            }
        }

        /// <summary>
        /// Header sent along with the logs to RDMOManager.SendSupportMessage, chosen by the
        /// selected tab.
        /// </summary>
        private string MarkerDisplay => (tabDebug.Selected == tpPerformance) ? "*** START OF LOGS (PERF) ****" : "*** START OF LOGS ****";

        private string PerfLogText
        {
            get => txtPerformanceLog.Value;
            set
            {
                PerfLogEditable = true;
                txtPerformanceLog.Value = value;
                PerfLogEditable = false;
            }
        }

        [Export("performanceLogEditable")]
        private bool PerfLogEditable
        {
            get => perfLogEditable;
            set
            {
                WillChangeValue("performanceLogEditable");
                perfLogEditable = value;
                DidChangeValue("performanceLogEditable");
            }
        }

        /// <summary>
        /// Unlike DebugLevel, this setter saves the options on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        [Export("profilerLevel")]
        private int ProfilerLevel
        {
            get => OptionManager.Options.ProfilerLevel;
            set
            {
                WillChangeValue("profilerLevel");
                OptionManager.Options.ProfilerLevel = value;
                OptionManager.SaveOptions();
                DidChangeValue("profilerLevel");
            }
        }
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeaderView.Title = UIResources.FrmProfilingViewer_WizardTitle;
            hvHeaderView.Image = ImageResources.RibbonProfilerLarge;

            // manage double-clicks
            gbBottomBox.OnDoubleClick += GbBottomBox_DoubleClick;
        }

        /// <summary>
        /// Empties both text views and deletes the debug log file, so LoadFile has nothing to
        /// restore on the next ShowWindow; File.Delete does not throw when the file is already
        /// gone.
        /// </summary>
        public void ClearAll()
        {
            PerfLogText = string.Empty;
            DebugLogText = string.Empty;
            File.Delete(FileManager.LogDebugFileName);
        }

        /// <summary>
        /// Only the debug tab has a backing file, so clearing the performance tab changes the text
        /// view alone.
        /// </summary>
        public void ClearCurrent()
        {
            if (tabDebug.Selected == tpPerformance)
                PerfLogText = string.Empty;
            else
            {
                DebugLogText = string.Empty;
                File.Delete(FileManager.LogDebugFileName);
            }
        }

        /// <summary>
        /// Can be called from any thread; lines that arrive while the window is not visible are
        /// discarded, not stored for later.
        /// </summary>
        public void LogDebug(string text)
        {
            if (!Visible)
                return;

            lock (waitingDebugMessages)
                waitingDebugMessages.Enqueue(text);
            // Stop then Start restarts the interval: lines at 0, 40 and 90 ms are flushed together
            // at about 190 ms.
            waitingDebugMessagesTimer.Stop();
            waitingDebugMessagesTimer.Start();
        }

        /// <summary>
        /// Profiler counterpart of LogDebug: the line is dropped while the window is hidden,
        /// otherwise it is queued and the profiler timer is restarted.
        /// </summary>
        public void LogProfiler(string text)
        {
            if (!Visible)
                return;

            waitingProfilerMessages.Enqueue(text);
            waitingProfilerMessagesTimer.Stop();
            waitingProfilerMessagesTimer.Start();
        }

        /// <summary>
        /// Once the base has shown the window, the debug text is reloaded from the log file,
        /// replacing what the view held.
        /// </summary>
        public override void ShowWindow(NSObject sender)
        {
            base.ShowWindow(sender);
            LoadFile();
        }

        /// <summary>
        /// Binding this controller's visible to the window's visible keeps Visible in step with the
        /// window, which LogDebug and LogProfiler test before queuing.
        /// </summary>
        protected override void Initialize()
        {
            var w = Window;
            Bind(new NSString("visible"), w, "visible", ObjectHelper.NSDictionaryEmpty);

            // manage timers
            waitingDebugMessagesTimer.Elapsed += WaitingMessagesTimerOnElapsed;
            waitingProfilerMessagesTimer.Elapsed += OnProfilerMessagesElapsed;
        }

        /// <summary>
        /// Appends in the control text colour, raising the editable flag around the change as
        /// DebugLogText does.
        /// </summary>
        private void AppendDebugText(string text)
        {
            DebugLogEditable = true;
            txtDebugLog.TextStorage.Append(new NSAttributedString(text, NSDictionary.FromObjectAndKey(NSColor.ControlText, AppkitConstants.NSForegroundColorAttributeName)));
            DebugLogEditable = false;
        }

        private void AppendProfilerText(string text)
        {
            PerfLogEditable = true;
            txtPerformanceLog.TextStorage.Append(new NSAttributedString(text, NSDictionary.FromObjectAndKey(NSColor.ControlText, AppkitConstants.NSForegroundColorAttributeName)));
            PerfLogEditable = false;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the timer is stopped here
        /// and the text view work is passed to Kernel.UIService.Invoke.
        /// </summary>
        private void WaitingMessagesTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            waitingDebugMessagesTimer.Stop();
            Kernel.UIService.Invoke((Action)(() =>
            {
                // Takes one line at a time under the lock and appends it outside the lock, so
                // LogDebug callers wait only for a dequeue and not for the text view; each line
                // gets a CRLF ending.
                while (true)
                {
                    string logitem;
                    lock (waitingDebugMessages)
                    {
                        if (waitingDebugMessages.Count == 0)
                            break;
                        logitem = waitingDebugMessages.Dequeue();
                    }
                    AppendDebugText(logitem + "\r\n");
                }

                // Scrolls only when the debug tab is selected and the log is non-empty; the range
                // at DebugLogText.Length with length 0 is the end of the text.
                if (tabDebug.Selected != tpPerformance)
                {
                    // auto scroll down
                    if (!string.IsNullOrEmpty(DebugLogText))
                    {
                        if (txtDebugLog.VisibleRect().Height <= txtDebugLog.Bounds.Height)
                            txtDebugLog.ScrollRangeToVisible(new NSRange(DebugLogText.Length, 0));
                    }
                }
            }));
        }

        /// <summary>
        /// If the file does not exist, the current debug text is left as it is.
        /// </summary>
        private void LoadFile()
        {
            if (File.Exists(FileManager.LogDebugFileName))
                DebugLogText = FileUtils.ReadAllText(FileManager.LogDebugFileName);
        }

        /// <summary>
        /// Drains the profiler queue on the UI thread and scrolls the performance view to its end
        /// when that tab is selected, in the same way as WaitingMessagesTimerOnElapsed.
        /// </summary>
        private void OnProfilerMessagesElapsed(object sender, ElapsedEventArgs e)
        {
            waitingProfilerMessagesTimer.Stop();
            Kernel.UIService.Invoke((Action)(() =>
            {
                while (waitingProfilerMessages.Count > 0)
                {
                    string logitem = waitingProfilerMessages.Dequeue();
                    AppendProfilerText(logitem + "\r\n");
                }

                if (tabDebug.Selected == tpPerformance)
                {
                    // Auto scroll down
                    if (!string.IsNullOrEmpty(PerfLogText))
                    {
                        if (txtPerformanceLog.VisibleRect().Height <= txtPerformanceLog.Bounds.Height)
                            txtPerformanceLog.ScrollRangeToVisible(new NSRange(PerfLogText.Length, 0));
                    }
                }
            }));
        }

        /// <summary>
        /// On the performance tab only, writes a snapshot of the selected connection's state and
        /// its security and data-source flags through LogProfiler, so it appears after the timer
        /// fires and only while the window is visible.
        /// </summary>
        private void GbBottomBox_DoubleClick(object sender, EventArgs e)
        {
            if (tabDebug.Selected != tpPerformance) return;

            // Log current connection state
            var states = new ConnectionControlStates(GlobalManager.ContextMenuManager.Source);

            LogProfiler("Connection: ");
            LogProfiler("\tConnection: " + states.Connection);
            LogProfiler("\tConnectionManager.IsReady: " + ConnectionManager.IsReady);
            LogProfiler("\tConnectionCanConnect: " + !states.IsChildSelected);
            LogProfiler("\tAllows add: (Only View): " + SecurityManager.EnableAdd(states.Connection, false).ToString());
            LogProfiler("\tAllows add: (Import): " + SecurityManager.EnableAdd(states.Connection, true).ToString());
            LogProfiler("\tSecurityManager.AllowAdd: " + SecurityManager.AllowAdd.ToString());
            LogProfiler("\tSecurityManager.IsReadOnly: " + (!SecurityManager.IsReadOnly).ToString());
            LogProfiler("\tKernel.DataSourceService.IsReadOnly: " + Kernel.DataSourceService.DataSource.IsReadOnly.ToString());
            LogProfiler("\tOfflineManager.IsOnlineOrWritableOffline: " + (!OfflineManager.IsOnlineOrWritableOffline).ToString());
            LogProfiler("\tPrivateConnectionManager: " + PrivateConnectionManager.IsCurrent.ToString() +
                           "\tPrivateConnectionManager.IsReadOnly: " + PrivateConnectionManager.PrivateDataSource?.IsReadOnly.ToString());
            LogProfiler("**********");
        }

        #region Outlets

        [Outlet]
        private ClickableBox gbBottomBox { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSTabView tabDebug { get; set; }

        [Outlet]
        private NSTabViewItem tpDebug { get; set; }

        [Outlet]
        private NSTabViewItem tpPerformance { get; set; }

        [Outlet]
        private NSTextView txtDebugLog { get; set; }

        [Outlet]
        private NSTextView txtPerformanceLog { get; set; }
        #endregion

        #region Actions
        [Action("butClearLogClick:")]
        private void UtilsClearLogClick(NSObject sender)
        {
            ClearCurrent();
        }

        /// <summary>
        /// Copies the full text of the selected tab to the clipboard; the result of SetText is
        /// discarded.
        /// </summary>
        [Action("butCopyClick:")]
        private void ButSelectAllClick(NSObject sender)
        {
            if (tabDebug.Selected == tpPerformance)
                _ = Kernel.ClipboardService.SetText(PerfLogText);
            else
                _ = Kernel.ClipboardService.SetText(DebugLogText);
        }

        /// <summary>
        /// Opens a sheet seeded with the current level cast to the DebugLevel enum; only an OK
        /// result writes the chosen value back, and DebugLevel saves it only if it changed.
        /// </summary>
        [Action("butFlagsClick:")]
        private void ButFlagsClick(NSObject sender)
        {
            var controller = new DebugLevelViewController();
            controller.DebugLevel = (DebugLevel)DebugLevel;
            if (DialogHelper.RunSheetForController(controller, Window) != System.Windows.Forms.DialogResult.OK)
                return;
            DebugLevel = (int)controller.DebugLevel;
        }

        /// <summary>
        /// Same flow for the profiler level, except that on OK the value is saved even when it is
        /// unchanged.
        /// </summary>
        [Action("butProfilerFlagsClick:")]
        private void ButProfilerFlagsClick(NSObject sender)
        {
            var controller = new ProfilerLevelViewController();
            controller.ProfilerLevel = (ProfilerLevel)ProfilerLevel;
            if (DialogHelper.RunSheetForController(controller, Window) != System.Windows.Forms.DialogResult.OK)
                return;
            ProfilerLevel = (int)controller.ProfilerLevel;
        }

        /// <summary>
        /// Sends the selected tab's text with its MarkerDisplay header; empty text sends nothing,
        /// and the thank-you message appears only when SendSupportMessage returns true.
        /// </summary>
        [Action("butSendLogToSupportClick:")]
        private void ButSendLogToSupportClick(NSObject sender)
        {
            string logs = DebugLogText;
            if (tabDebug.Selected == tpPerformance)
                logs = PerfLogText;

            if (string.IsNullOrEmpty(logs))
                return;

            if (RDMOManager.SendSupportMessage(MarkerDisplay, logs, true))
                DialogHelper.ShowMessage(Window, this.MsgReportSentForAnalysis, NSAlertStyle.Informational);
        }
        #endregion

        /// <summary>
        /// Disposes each outlet that is still set and then nulls it, so a second call finds nothing
        /// to dispose.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (gbBottomBox != null)
            {
                gbBottomBox.Dispose();
                gbBottomBox = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (tabDebug != null)
            {
                tabDebug.Dispose();
                tabDebug = null;
            }

            if (tpDebug != null)
            {
                tpDebug.Dispose();
                tpDebug = null;
            }

            if (tpPerformance != null)
            {
                tpPerformance.Dispose();
                tpPerformance = null;
            }

            if (txtDebugLog != null)
            {
                txtDebugLog.Dispose();
                txtDebugLog = null;
            }

            if (txtPerformanceLog != null)
            {
                txtPerformanceLog.Dispose();
                txtPerformanceLog = null;
            }
        }
    }
}
