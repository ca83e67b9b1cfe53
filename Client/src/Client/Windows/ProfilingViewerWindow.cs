/*
 * Shows profiler entries and debug text on two notebook pages of a GTK window. LogProfiler can be
 * called from any thread and adds entries to a capped list guarded by profilerLock. A 20 ms
 * System.Timers.Timer calls RefreshProfiler, which moves to the main thread, copies the list and
 * rebuilds the view only when a content hash changes. LogDebug appends text directly while the
 * debug page is shown; otherwise it queues the text until the page is switched to. Levels and
 * display choices are read from OptionManager at construction and saved back only when they
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Client.Helpers;
using Client.Views;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Task = System.Threading.Tasks.Task;
using File = System.IO.File;

namespace Client.Windows
{
    public class ProfilingViewerWindow : BaseWindow, Core.IProfilingViewer
    {
        /// <summary>
        /// Starts from the array length, then for each item multiplies by 23 and adds the item's
        /// hash, with 0 for null items; a null array gives 0. Example: two items hashing to 5 and 7
        /// give 2, then 2*23+5=51, then 51*23+7=1180. An empty array also gives 0.
        /// </summary>
        public static int GetHashCode<T>(T[] array)
        {
            if (array == null)
            {
                return 0;
            }

            var hash = array.Length;
            foreach (var item in array)
            {
                hash = hash * 23 + (item == null ? 0 : item.GetHashCode());
            }

            return hash;
        }

        /// <summary>
        /// One captured profiler line, split into a thread number and the remaining text when the
        /// line has the form "number - text".
        /// </summary>
        public class ProfilerLog
        {
            /// <summary>
            /// "12 - Query done" becomes ThreadID 12 and Text "Query done". "abc - x", a line with
            /// no " - ", or a null or empty line keeps the whole text with ThreadID -1. Timestamp
            /// is when the viewer receives the line, not when the line was produced.
            /// </summary>
            public ProfilerLog(string text)
            {
                Text = text;
                ThreadID = -1;
                Timestamp = DateTime.Now;
                if (string.IsNullOrEmpty(text))
                {
                    return;

                }
                var ts = text.IndexOf(" - ", StringComparison.Ordinal);
                if (ts == -1)
                {
                    return;
                }

                if (!int.TryParse(text.Substring(0, ts), out var threadID))
                {
                    return;
                }

                ThreadID = threadID;
                // Adding 3 skips the " - " separator, and the length takes everything after it.
                Text = text.Substring(ts + 3, text.Length - ts - 3);

            }
            public string Text { get; set; }
            public int ThreadID { get; set; }
            public DateTime Timestamp { get; set; }

            /// <summary>
            /// The hash includes the formatted timestamp, so repeated identical text still changes
            /// the list hash and triggers a redraw.
            /// </summary>
            public override int GetHashCode() { return ToString(true).GetHashCode(); }

            /// <summary>
            /// Only a positive ThreadID is printed, so entries left at -1 show as bare text.
            /// Example with timestamp: ThreadID 7 and Text "x" give "7 - HH:mm:ss.ffffff", a tab,
            /// then "x".
            /// </summary>
            public string ToString(bool timestamp)
            {
                if (!timestamp)
                {
                    return ThreadID > 0 ? $"{ThreadID} - {Text}" : Text;
                }

                return ThreadID > 0 ? $"{ThreadID} - {Timestamp:HH:mm:ss.ffffff}\t{Text}" : $"{Timestamp:HH:mm:ss.ffffff}\t{Text}";
            }

        }
        /// <summary>
        /// Notebook page indices used to decide which log a command or incoming text applies to.
        /// </summary>
        private const int PAGE_PROFILER = 0;
        private const int PAGE_DEGBUG = 1;
        [Client.Utils.UI] private readonly Gtk.SpinButton sbProfilerLevel;
        [Client.Utils.UI] private readonly Gtk.SpinButton sbDebugLevel;
        [Client.Utils.UI] private readonly Gtk.CheckButton chkAutoClear;
        [Client.Utils.UI] private readonly Gtk.CheckButton chkTimestamp;
        [Client.Utils.UI] private readonly Gtk.CheckButton chkEnabled;
        [Client.Utils.UI] private readonly Gtk.CheckButton chkDisplayByThread;
        [Client.Utils.UI] private readonly Gtk.Entry txtMarker;
        [Client.Utils.UI] private readonly Gtk.Button butFetchRemoteLogs;
        [Client.Utils.UI] private readonly Gtk.MenuButton butBrowseLevel;
        [Client.Utils.UI] private readonly Gtk.MenuButton butBrowseDebugLevel;
        [Client.Utils.UI] private readonly Gtk.Notebook notebook;
        /// <summary>
        /// Shared by callers of LogProfiler on any thread and by RefreshProfiler; every read and
        /// write here happens inside profilerLock.
        /// </summary>
        private readonly List<ProfilerLog> profilerLogs = new List<ProfilerLog>();
        private readonly object profilerLock = new object();
        /// <summary>
        /// Its Elapsed handler runs off the main thread, which is why RefreshProfiler invokes
        /// itself on the main thread.
        /// </summary>
        private readonly System.Timers.Timer profilerTimer = new System.Timers.Timer();
        private readonly ScrolledTextView txtProfilerLog;
        private readonly ScrolledTextView txtDebugLog;
        private readonly ProfilerLevelPopover profilerLevelPopover;
        private readonly DebugLevelPopover debugLevelPopover;
        /// <summary>
        /// Hash of the last rendered snapshot. Setting it to 0 forces a redraw on the next tick,
        /// except for an empty list, which also hashes to 0; OnClear and ClearAll clear the buffer
        /// themselves for that case.
        /// </summary>
        private int currentHash;
        /// <summary>
        /// Skips a tick while the previous tick's call to RefreshProfiler has not yet returned on
        /// the timer thread.
        /// </summary>
        private bool isRefreshing;

        public ProfilingViewerWindow() : this(BuilderHelper.CreateBuilder())
        {

        }

        /// <summary>
        /// Concurrent because LogDebug queues text before it switches to the main thread, so
        /// callers on any thread can enqueue.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentQueue<string> pendingDebugLogs = new System.Collections.Concurrent.ConcurrentQueue<string>();

        /// <summary>
        /// Autoconnect fills the UI fields and wires the handlers. The popovers must exist before
        /// LoadData, because the level setters write to them, and LoadData is what starts the
        /// timer.
        /// </summary>
        private ProfilingViewerWindow(Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(ProfilingViewerWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtProfilerLog = new ScrolledTextView(builder.GetRawOwnedObject(nameof(txtProfilerLog)));
            this.txtDebugLog = new ScrolledTextView(builder.GetRawOwnedObject(nameof(txtDebugLog)));
            this.profilerLevelPopover = new ProfilerLevelPopover(this.butBrowseLevel);
            this.debugLevelPopover = new DebugLevelPopover(this.butBrowseDebugLevel);

            this.butBrowseDebugLevel.Popover = this.debugLevelPopover;
            this.butBrowseLevel.Popover = this.profilerLevelPopover;

            this.txtProfilerLog.Monospace = true;


            this.profilerLevelPopover.Closed += (sender, args) =>
            {
                this.ProfilerLevel = this.profilerLevelPopover.ProfilerLevel;
            };

            this.debugLevelPopover.Closed += (sender, args) =>
            {
                this.DebugLevel = this.debugLevelPopover.DebugLevel;
            };

            notebook.SwitchPage += (o, args) =>
            {
                // The page is checked again on each pass, so dequeuing stops once the debug page
                // is not current and the remaining text stays queued.
                while (notebook.CurrentPage == PAGE_DEGBUG && pendingDebugLogs.TryDequeue(out var text))
                {
                    LogDebug(text);
                }
            };

            this.LoadData();

            // Unhooks and disposes the timer before the window itself is disposed, so that no
            // later tick refreshes a disposed window.
            this.Hidden += (sender, args) =>
            {
                ProfileManager.Viewer = null;
                this.profilerTimer.Stop();
                this.profilerTimer.Elapsed -= this.ProfilerTimerOnTick;
                this.profilerTimer.Dispose();
                this.Dispose();
            };

        }

        private Gtk.TextView CurrentTextView => this.notebook.CurrentPage == PAGE_PROFILER ? this.txtProfilerLog : this.txtDebugLog;

        private string ConfirmationMessage => this.notebook.CurrentPage == PAGE_PROFILER ? MsgResources.YourProfilerLogsHasBeenSentForAnalysisThankYou : MsgResources.YourDebugLogsHasBeenSentForAnalysisThankYou;

        private string MessageTitle => this.notebook.CurrentPage == PAGE_PROFILER ? "Profiler Logs" : "Debug Logs";

        /// <summary>
        /// Resets the profiler hash and list, empties both views and deletes the debug log file.
        /// </summary>
        public void ClearAll()
        {
            this.txtProfilerLog.Buffer.Clear();
            this.currentHash = 0;
            lock (this.profilerLock)
            {
                this.profilerLogs.Clear();
            }

            this.txtDebugLog.Buffer.Clear();
            File.Delete(FileManager.LogDebugFileName);
        }

        /// <summary>
        /// The order matters. The page check runs on the calling thread, then the call moves to the
        /// main thread, and text is dropped only when the window is hidden. Each call rebuilds the
        /// whole buffer text with "\r\n" appended.
        /// </summary>
        public void LogDebug(string text)
        {
            if (notebook.CurrentPage != PAGE_DEGBUG)
            {
                pendingDebugLogs.Enqueue(text);
                return;
            }

            if (!ThreadManager.IsMainThread)
            {
                ThreadManager.Invoke(() =>
                {
                    LogDebug(text);
                });
                return;
            }

            if (!Visible)
            {
                return;
            }

            var buffer = this.txtDebugLog.Buffer;
            buffer.Text = buffer.Text + text + "\r\n";
        }

        public void LogProfiler(string text)
        {
            // Entries are discarded rather than kept while the window is hidden or capture is
            // disabled.
            if (!Visible || !this.chkEnabled.Active)
            {
                return;
            }

            lock (this.profilerLock)
            {
                // The "~~CLEAR~~" marker, matched case-insensitively, is never stored. It empties
                // the list only when auto-clear is checked.
                if (string.Compare(text, "~~CLEAR~~", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (this.chkAutoClear.Active)
                    {
                        this.profilerLogs.Clear();
                    }
                    return;
                }

                // Keeps at most 1000 entries. At 1000, the oldest 100 are removed before the add,
                // leaving 901.
                if (this.profilerLogs.Count >= 1000)
                {
                    this.profilerLogs.RemoveRange(0, 100);
                }

                this.profilerLogs.Add(new ProfilerLog(text));
            }
        }

        public ProfilerLevel ProfilerLevel
        {
            get => (ProfilerLevel)(int)this.sbProfilerLevel.ValueAsInt;
            // Keeps the spin button and the popover in step, then persists the level if it differs
            // from the saved option.
            set
            {
                this.sbProfilerLevel.Value = (int)value;
                this.profilerLevelPopover.ProfilerLevel = value;
                this.ProfilerLevelChanged();
            }
        }

        public DebugLevel DebugLevel
        {
            get => (DebugLevel)(int)this.sbDebugLevel.ValueAsInt;
            set
            {
                this.sbDebugLevel.Value = (int)value;
                this.debugLevelPopover.DebugLevel = value;
                this.DebugLevelChanged();
            }
        }

        /// <summary>
        /// The setters compare against the stored options, so loading saved values does not write
        /// the options again.
        /// </summary>
        private void LoadData()
        {
            this.ProfilerLevel = (ProfilerLevel)OptionManager.Options.ProfilerLevel;
            this.DebugLevel = (DebugLevel)OptionManager.Options.DebugLevel;
            this.chkDisplayByThread.Active = OptionManager.Options.ProfilerShowByThread;
            this.chkTimestamp.Active = OptionManager.Options.ProfilerIncludeTimestamp;


            this.SetControlState();

            this.profilerTimer.Interval = 20;
            this.profilerTimer.Elapsed += this.ProfilerTimerOnTick;
            this.profilerTimer.Start();
        }

        private void SetControlState()
        {
            this.butFetchRemoteLogs.Visible = ConnectionManager.DataSource.Log.IsRemoteProfilerSupported;
        }

        /// <summary>
        /// Rendering happens only on the profiler page and only on the main thread; force skips the
        /// unchanged-hash check.
        /// </summary>
        private void RefreshProfiler(bool force = false)
        {
            if (notebook.CurrentPage != PAGE_PROFILER)
            {
                return;
            }

            if (!ThreadManager.IsMainThread)
            {
                ThreadManager.Invoke(() =>
                {
                    RefreshProfiler(force);
                });
                return;
            }

            this.butFetchRemoteLogs.Visible = ConnectionManager.DataSource.Log.IsRemoteProfilerSupported;

            ProfilerLog[] array;
            // The list is copied under the lock so that rendering, the slowest part, runs without
            // blocking LogProfiler.
            lock (this.profilerLock)
            {
                array = this.profilerLogs.ToArray();
            }

            var hashCode = GetHashCode(array);

            if (!force && this.currentHash == hashCode)
            {
                return;
            }

            this.currentHash = hashCode;

            if (this.chkDisplayByThread.Active)
            {
                if (array.IsNullOrEmpty())
                {
                    this.txtProfilerLog.Buffer.Text = string.Empty;
                    return;
                }

                // Groups entries by ThreadID in ascending order, so -1 ("Main thread (UI)") comes
                // first. Each group gets a header and a dashed rule, each line is preceded by a
                // newline, and two newlines end the group.
                this.txtProfilerLog.Buffer.Text = array.GroupBy(i => i.ThreadID, t => t.ToString(this.chkTimestamp.Active))
                    .OrderBy(kv => kv.Key).Select(q => (q.Key == -1 ? "Main thread (UI)" : "Thread : " + q.Key) + Environment.NewLine + "----------------------------------------" + Environment.NewLine + q.Aggregate(string.Empty, (p, n) => p + Environment.NewLine + n) + Environment.NewLine + Environment.NewLine).Aggregate(string.Empty, (p, n) => p + n);
            }
            else
            {
                // Each entry is preceded by a newline, so the text starts with an empty line.
                this.txtProfilerLog.Buffer.Text = array.Select(t => t.ToString(this.chkTimestamp.Active)).Aggregate(string.Empty, (p, n) => p + Environment.NewLine + n);
            }

        }

        /// <summary>
        /// Saves options only when the spin button value differs from the stored debug level.
        /// </summary>
        private void DebugLevelChanged()
        {
            var value = this.sbDebugLevel.ValueAsInt;
            if (OptionManager.Options.DebugLevel == value)
            {
                return;
            }

            OptionManager.Options.DebugLevel = value;
            OptionManager.SaveOptions(false);
        }

        /// <summary>
        /// Also refreshes the remote-fetch button's visibility, since remote support is checked on
        /// every level change.
        /// </summary>
        private void ProfilerLevelChanged()
        {
            this.SetControlState();
            if (OptionManager.Options.ProfilerLevel == (int)this.ProfilerLevel)
            {
                return;
            }

            OptionManager.Options.ProfilerLevel = (int)this.ProfilerLevel;
            OptionManager.SaveOptions(false);
        }

        private void ProfilerTimerOnTick(object sender, EventArgs eventArgs)
        {
            if (this.isRefreshing)
            {
                return;
            }

            this.isRefreshing = true;
            this.RefreshProfiler(false);
            this.isRefreshing = false;
        }

        /// <summary>
        /// Only the hash is reset here, so the new layout appears on the next timer tick rather
        /// than immediately.
        /// </summary>
        private void OnDisplayByThreadChecked(object sender, EventArgs args)
        {
            this.currentHash = 0;
            if (this.chkDisplayByThread.Active != OptionManager.Options.ProfilerShowByThread)
            {
                OptionManager.Options.ProfilerShowByThread = this.chkDisplayByThread.Active;
                OptionManager.SaveOptions(false);
            }
        }

        private void OnTimestampChecked(object sender, EventArgs args)
        {
            if (this.chkTimestamp.Active != OptionManager.Options.ProfilerIncludeTimestamp)
            {
                OptionManager.Options.ProfilerIncludeTimestamp = this.chkTimestamp.Active;
                OptionManager.SaveOptions(false);
            }

            // Forced, because a timestamp toggle changes the output without changing the list.
            this.RefreshProfiler(true);
        }

        #region UI Controls

        private void OnDebugLevelChanged(object sender, EventArgs args)
        {
            this.DebugLevelChanged();

        }
        private void OnProfilerLevelChanged(object sender, EventArgs args)
        {
            this.ProfilerLevelChanged();
        }

        /// <summary>
        /// Profiler clearing resets the hash and the list; debug clearing deletes the log file.
        /// Either way only the visible page's text view is emptied.
        /// </summary>
        private void OnClear(object sender, EventArgs args)
        {
            var currentPage = notebook.CurrentPage;
            switch (currentPage)
            {
                case PAGE_PROFILER:
                    this.currentHash = 0;
                    lock (this.profilerLock)
                    {
                        this.profilerLogs.Clear();
                    }

                    break;

                case PAGE_DEGBUG:
                    File.Delete(FileManager.LogDebugFileName);
                    break;
            }
            CurrentTextView.Buffer.Clear();
        }

        /// <summary>
        /// Fetched lines go through LogProfiler, so they are dropped while capture is off. "REMOTE:
        /// 12 - x" fails the thread parse on "REMOTE: 12" and lands under ThreadID -1 with its full
        /// text.
        /// </summary>
        private void OnFetchRemoteLogs(object sender, EventArgs args)
        {
            var logs = ConnectionManager.DataSource.Log.GetRemoteProfilerLogs();
            if (logs.IsNullOrEmpty())
            {
                return;
            }
            logs.ForEach(l => this.LogProfiler("REMOTE: " + l));
        }

        /// <summary>
        /// On the debug page the marker is shown and also appended to the debug log file. On the
        /// profiler page it is only added to the in-memory list.
        /// </summary>
        private void OnAddMarker(object sender, EventArgs args)
        {
            string text = $"===================== {this.txtMarker.Text}{Environment.NewLine}";

            if (notebook.CurrentPage == PAGE_PROFILER)
            {
                LogProfiler(text);
            }
            else
            {
                LogDebug(text);
                LogManager.WriteToFile(FileManager.LogDebugFileName, text);
            }
        }

        private void OnCopy(object sender, EventArgs args)
        {
            var buffer = this.CurrentTextView.Buffer;
            ClipboardManager.Copy(buffer.Text);
        }

        /// <summary>
        /// Sends the visible page's text under a page-specific title; the thank-you message appears
        /// only when the send reports success.
        /// </summary>
        private void OnSendTraceToSupport(object sender, EventArgs args)
        {
            var text = this.CurrentTextView.Buffer.Text;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            if (CloudManager.SendSupportMessage(MessageTitle, text, true, null))
            {
                UIManager.ShowMessage(ConfirmationMessage);
            }

        }


        /// <summary>
        /// Exposes the window's visibility through the viewer interface.
        /// </summary>
        bool Core.IProfilingViewer.Visible => this.Visible;
        #endregion
    }
}
