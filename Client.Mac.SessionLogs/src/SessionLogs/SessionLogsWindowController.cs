/*
 * Lists session log files and session recordings, filters them by a search string, shows the
 * selected log's text, and lets the user delete, share, reveal or open them. The list is rebuilt
 * on a background task when the window becomes key or the user reloads: entries are sorted newest
 * first into recordArray, then pushed through FilterRecords into the array controller on the main
 * thread. A KVO observer on the controller's selection calls LoadSelectedLog, which reads the
 * chosen text file off the main thread and cancels any earlier load through the shared CTS field.
 * The logging and recording switches are mirrored between bindable properties and the stored
 * preferences, and ButtonSetup repaints the toolbar and menu state from those preferences.
 */
using System;
using Foundation;
using AppKit;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.IO;

namespace SessionLogs
{
    //=================================================================================================
    [Register("SessionLogsWindowController")]
    public sealed class SessionLogsWindowController : WindowControllerBase
    {
        //=============================================================================================
        // Field

        SessionFileManager.FileEntry[] recordArray;
        /// <summary>
        /// Search text behind the exported "filter" property; null or empty shows every record.
        /// </summary>
        string currentFilter;
        /// <summary>
        /// Backing field of IsReloadingList, which also stops ReloadSessionLogs from overlapping
        /// itself.
        /// </summary>
        bool isReloadingList;
        bool reloadingLog;
        bool loggingEnabled;
        bool recordingEnabled;
        bool recordingSelected;
        /// <summary>
        /// Token source of the log load in flight; each LoadSelectedLog replaces it, and loadLock
        /// guards its cancellation and cleanup so a finished older load cannot clear a newer load's
        /// state.
        /// </summary>
        CancellationTokenSource CTS;
        readonly object loadLock = new object();

        /// <summary>
        /// Toggle menu images picked by ButtonSetup: both features on, exactly one on, and neither
        /// on.
        /// </summary>
        readonly NSImage img_e1 = NSImage.ImageNamed(NSImageName.StatusAvailable);
        readonly NSImage img_e2 = NSImage.ImageNamed(NSImageName.StatusPartiallyAvailable);
        readonly NSImage img_ne = NSImage.ImageNamed(NSImageName.StatusUnavailable);
        /// <summary>
        /// Holds the observation of the array controller's selectedObjects registered in
        /// AwakeFromNib.
        /// </summary>
        readonly KeyValueObserver KVO = new KeyValueObserver();

        //=============================================================================================
        #region Constructors

        // Called when created from unmanaged code
        public SessionLogsWindowController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public SessionLogsWindowController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public SessionLogsWindowController() : base("SessionLogsWindowController")
        {
        }

        #endregion

        //=============================================================================================
        #region Property

        [Export("filter")]
        public string filter
        {
            get { return this.currentFilter; }
            set
            {
                // The Will/DidChangeValue pair lets bindings such as the search field see the
                // change; the list is then refiltered at once with the new text.
                this.WillChangeValue("filter");
                this.currentFilter = value;
                this.DidChangeValue("filter");
                FilterRecords(this.currentFilter);
            }
        }

        /// <summary>
        /// Exported for bindings; LoadSelectedLog sets it true, and only the load that is still
        /// current clears it.
        /// </summary>
        [Export("isReloadingLog")]
        public bool isReloadingLog
        {
            get { return reloadingLog; }
            set
            {
                this.WillChangeValue("isReloadingLog");
                this.reloadingLog = value;
                this.DidChangeValue("isReloadingLog");
            }
        }

        /// <summary>
        /// A direct cast, so it throws if the window is not a SessionLogsWindow.
        /// </summary>
        public SessionLogsWindow ParentWindow => (SessionLogsWindow)base.Window;

        /// <summary>
        /// Private but exported, so bindings can observe it; ReloadSessionLogs also uses it as its
        /// reentrancy flag.
        /// </summary>
        [Export("isReloadingList")]
        private bool IsReloadingList
        {
            get { return isReloadingList; }
            set
            {
                this.WillChangeValue("isReloadingList");
                this.isReloadingList = value;
                this.DidChangeValue("isReloadingList");
            }
        }

        [Export("loggingEnabled")]
        bool LoggingEnabled
        {
            get => loggingEnabled;
            set
            {
                // Notifies observers only on a real change, so values pushed in from preferences
                // cause no spurious KVO traffic.
                if (value != loggingEnabled)
                {
                    WillChangeValue("loggingEnabled");
                    loggingEnabled = value;
                    DidChangeValue("loggingEnabled");
                }

                // After the block above, loggingEnabled already equals value, so this compares the
                // new value with the stored preference. Example: a binding sets true while the
                // preference is false, so true is written and saved; setting it from preferences
                // matches and saves nothing.
                if (loggingEnabled != Preferences.SessionPreferences.EnableSessionLogging)
                {
                    Preferences.SessionPreferences.EnableSessionLogging = value;
                    Preferences.SaveUserSettings(false);
                }

                // Runs on every set, even when nothing changed, so toolbar and menu titles always
                // reflect the preferences.
                ButtonSetup();
            }
        }

        [Export("recordingEnabled")]
        bool RecordingEnabled
        {
            get => recordingEnabled;
            set
            {
                // Same pattern as LoggingEnabled: notify only on change, then save the preference
                // only when it differs from the new value.
                if (value != recordingEnabled)
                {
                    WillChangeValue("recordingEnabled");
                    recordingEnabled = value;
                    DidChangeValue("recordingEnabled");
                }

                if (recordingEnabled != Preferences.SessionPreferences.EnableSessionRecording)
                {
                    Preferences.SessionPreferences.EnableSessionRecording = value;
                    Preferences.SaveUserSettings(false);
                }

                ButtonSetup();
            }
        }

        /// <summary>
        /// Set on the main thread by LoadSelectedLog from the selected entry's type, and exposed to
        /// bindings.
        /// </summary>
        [Export("recordingSelected")]
        bool RecordingSelected
        {
            get => recordingSelected;
            set
            {
                this.WillChangeValue("recordingSelected");
                recordingSelected = value;
                this.DidChangeValue("recordingSelected");
            }
        }

        #endregion

        //=============================================================================================
        #region Outlets

        [Outlet]
        AppKit.NSArrayController acSessionLogs { get; set; }

        [Outlet]
        AppKit.NSToolbarItem butDelete { get; set; }

        [Outlet]
        AppKit.NSToolbarItem butReload { get; set; }

        [Outlet]
        AppKit.NSToolbarItem butShare { get; set; }

        [Outlet]
        AppKit.NSToolbarItem butToggle { get; set; }

        [Outlet]
        AppKit.NSMenuItem mnuLogging { get; set; }

        [Outlet]
        AppKit.NSMenuItem mnuRecording { get; set; }

        [Outlet]
        AppKit.NSMenuItem mnuToggle { get; set; }

        [Outlet]
        AppKit.NSSearchField searchField { get; set; }

        [Outlet]
        AppKit.NSSplitView svSessionLogs { get; set; }

        [Outlet]
        AppKit.NSView svSessionLogsLeft { get; set; }

        /// <summary>
        /// Custom table view that supplies the DoubleClick event and the MouseButtonDown hook used
        /// in AwakeFromNib.
        /// </summary>
        [Outlet]
        LogsTableView tvSessionLogs { get; set; }

        [Outlet]
        AppKit.NSTextView txtLog { get; set; }

        #endregion

        //=============================================================================================
        public override void AwakeFromNib()
        {
            // Outlets are connected by this point, so wiring and initial captions are done here
            // rather than in the constructors.
            base.AwakeFromNib();
            // Core
            this.ParentWindow.DidBecomeKey += OnWindowDidBecomeKeyNotification;

            // PaletteLabel gets the same caption so the toolbar customization palette matches the
            // visible label.
            this.butDelete.Label = Captions.butDelete;
            this.butDelete.PaletteLabel = Captions.butDelete;
            this.butDelete.Enabled = true;

            this.butReload.Label = Captions.butReload;
            this.butReload.PaletteLabel = Captions.butReload;

            this.butShare.Label = Captions.butShare;
            this.butShare.PaletteLabel = Captions.butShare;
            this.butShare.Enabled = true;
            if (butShare.View is NSButton butShareControl)
            {
                // Makes the share button send its action on left or right mouse-down instead of
                // its default trigger, so the share picker opens on press, including on right
                // click.
                var fooResult = butShareControl.SendActionOn((NSEventType)(NSEventMask.LeftMouseDown | NSEventMask.RightMouseDown));
            }

            // SessionLogsTableView
            this.tvSessionLogs.DoubleClick += OnTvSessionLogsDoubleClick;
            // Any mouse-down in the table moves keyboard focus to the search field.
            this.tvSessionLogs.MouseButtonDown(new Action<NSObject>(OnTvSessionLogsMouseButtonDown));

            // SessionLogsSplitView
            this.svSessionLogs.Delegate = new SplitViewDelegate(this);

            // Every selection change, including those FilterRecords makes when it replaces the
            // contents, reloads the log text.
            this.KVO.AddObserver(this.acSessionLogs, "selectedObjects", NSKeyValueObservingOptions.New, OnAcSessionLogsSelectedObjectsChanged);

            // Controller
            this.LoggingEnabled = Preferences.SessionPreferences.EnableSessionLogging;
            // Seeding from preferences through the setters updates the UI without saving, because
            // the values already match the preferences.
            this.RecordingEnabled = Preferences.SessionPreferences.EnableSessionRecording;
            ButtonSetup();
        }

        /// <summary>
        /// Re-reads the switches from preferences, then rebuilds the file list on a background
        /// task, with at most one rebuild running at a time.
        /// </summary>
        public void ReloadSessionLogs()
        {
            // Keeps the bound switches in step with any change to the stored preferences since the
            // last reload.
            LoggingEnabled = Preferences.SessionPreferences.EnableSessionLogging;
            RecordingEnabled = Preferences.SessionPreferences.EnableSessionRecording;
            ButtonSetup();

            // Only one at a time
            if (this.IsReloadingList)
            {
                // A call made while a rebuild runs is dropped, not queued; the running rebuild's
                // result stands.
                return;
            }

            // Set on the calling thread before the task starts, so a second call made immediately
            // afterwards is already rejected.
            this.IsReloadingList = true;
            var fooTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    // Log files come first, then recordings; that order survives for entries with
                    // equal timestamps.
                    var records = new System.Collections.Generic.List<SessionFileManager.FileEntry>();
                    records.AddRange(SessionFileManager.GetLogFiles());
                    records.AddRange(SessionFileManager.GetRecordingFiles());

                    if (records == null || records.Count < 1)
                    {
                        this.recordArray = new SessionFileManager.FileEntry[0];
                    }
                    else
                    {
                        // Newest first by LastWriteUtc. OrderByDescending is a stable sort, so a
                        // log and a recording written at the same instant keep
                        // logs-before-recordings order.
                        this.recordArray = records.OrderByDescending(record => record.LastWriteUtc).ToArray();
                    }

                    MainThread.Invoke(() =>
                    {
                        // Refiltering touches the array controller, so it is marshalled to the
                        // main thread with the current filter text.
                        FilterRecords(this.filter);
                    }, false);
                }
                finally
                {
                    // The finally block clears the flag even if enumerating files throws; without
                    // it every later reload would return early.
                    MainThread.Invoke(() =>
                    {
                        this.IsReloadingList = false;
                    }, false);
                }
            });
        }

        /// <summary>
        /// Returns the first entry of SelectedRecords, or null when that array is empty.
        /// </summary>
        SessionFileManager.FileEntry SelectedRecord()
        {
            var fooResult = this.SelectedRecords();
            if (fooResult == null)
            {
                return null;
            }

            return fooResult.FirstOrDefault();
        }

        /// <summary>
        /// Builds the entries an action should work on. The selection is read on the main thread.
        /// When the selection holds zero or one item and a row was clicked, the clicked row wins.
        /// Example: selection {2} and clicked row 5 gives the entry at arranged index 5, while
        /// selection {1,3} and clicked row 5 gives entries 1 and 3.
        /// </summary>
        SessionFileManager.FileEntry[] SelectedRecords()
        {
            SessionFileManager.FileEntry[] fooResult = new SessionFileManager.FileEntry[0];
            NSObject[] selectedObjects = null;
            MainThread.Invoke(() =>
            {
                selectedObjects = this.acSessionLogs.SelectedObjects;
            }, false);

            if ((selectedObjects == null || selectedObjects.Length <= 1) && this.tvSessionLogs.ClickedRow >= 0)
            {
                var arrangedObjects = this.acSessionLogs.ArrangedObjects();
                // The bounds check avoids an index error when the clicked row lies past the
                // arranged objects.
                if (arrangedObjects != null && arrangedObjects.Length > this.tvSessionLogs.ClickedRow)
                {
                    // The as cast yields a null element for anything that is not a FileEntry.
                    fooResult = new SessionFileManager.FileEntry[] { arrangedObjects[(int)this.tvSessionLogs.ClickedRow] as SessionFileManager.FileEntry };
                }
            }
            else if (selectedObjects != null)
            {
                fooResult = selectedObjects.Select(o => o as SessionFileManager.FileEntry).ToArray();
            }

            // Never null: an empty array is returned when there is neither a selection nor a
            // usable clicked row.
            return fooResult;
        }

        void RemoveSelection()
        {
            var selectedRecords = this.SelectedRecords();
            if (selectedRecords == null)
            {
                return;
            }

            // Deletion goes through FileHelpers with the parent window, and the list is then
            // rebuilt so it reflects the files actually removed.
            FileHelpers.DeleteFiles(selectedRecords.Select(record => record.FilePath), ArrayConverter.ForWindow(this.ParentWindow));

            ReloadSessionLogs();
        }

        /// <summary>
        /// Replaces the array controller's contents with recordArray, narrowed by a
        /// case-insensitive substring match on Name, and keeps the selection as stable as possible.
        /// </summary>
        void FilterRecords(string filterString)
        {
            // Captured before the contents are cleared, because clearing discards both the
            // selected object and its indexes.
            SessionFileManager.FileEntry chosenRecord = SelectedRecord();
            var selectionIndexes = this.acSessionLogs.SelectionIndexes;

            SessionFileManager.FileEntry[] newArray = null;
            if (this.recordArray != null && this.recordArray.Length >= 1)
            {
                newArray = this.recordArray;
                if (!string.IsNullOrEmpty(filterString))
                {
                    // Both sides are uppercased, so the filter "rdp" matches a record named
                    // "MyRDP.log".
                    newArray = newArray.Where(record => record.Name.ToUpper().Contains(filterString.ToUpper())).ToArray();
                }
            }

            SessionFileManager.FileEntry foundRecord = null;

            if (chosenRecord != null && newArray != null)
            {
                // Matched by FilePath rather than by reference, because a reload creates new
                // FileEntry objects for the same files.
                foundRecord = newArray.FirstOrDefault(record => record.FilePath == chosenRecord.FilePath);
            }

            IconConverter.RemoveAllObjects(this.acSessionLogs);

            if (this.recordArray != null && this.recordArray.Length >= 1)
            {
                // newArray is non-null here because the guard is the same one that assigned it.
                this.acSessionLogs.AddObjects(NSArray.FromObjects(newArray));
            }

            // The previous record is gone or was never set. An empty list clears the selection;
            // with no prior selection the first row is chosen; otherwise the lowest old index is
            // kept if still in range, else the last row is chosen.
            if (foundRecord == null)
            {
                var ArrangedObjects = this.acSessionLogs.ArrangedObjects();
                if (ArrangedObjects.Length < 1)
                {
                    this.acSessionLogs.SelectionIndexes = new NSIndexSet();
                    return;
                }

                if (selectionIndexes.Count < 1)
                {
                    this.acSessionLogs.SelectionIndexes = new NSIndexSet(0);
                    return;
                }

                // Example: old selection {4,7} with 3 rows left gives minimum 4, which is not
                // below 3, so index 2 is selected; old selection {1} with 3 rows keeps index 1.
                var x = selectionIndexes.AsEnumerable().Min();
                if (x < (nuint)ArrangedObjects.Length)
                {
                    this.acSessionLogs.SelectionIndexes = new NSIndexSet(x);
                    return;
                }

                this.acSessionLogs.SelectionIndexes = new NSIndexSet(ArrangedObjects.Length - 1);
                return;
            }

            // Reselecting by object keeps the same file selected even when filtering or sorting
            // moved its index.
            this.acSessionLogs.SelectedObjects = new SessionFileManager.FileEntry[] { foundRecord };
        }

        /// <summary>
        /// Loads the selected log's text into txtLog on a background task, cancelling any load
        /// still running.
        /// </summary>
        void LoadSelectedLog()
        {
            // Cancels the previous load, so its remaining cancellation checks stop it before it
            // writes stale text.
            lock (loadLock)
            {
                if (CTS != null)
                {
                    CTS.Cancel();
                    CTS = null;
                }
            }

            var cancellationSource = new CancellationTokenSource();
            CTS = cancellationSource;
            var cancelToken = CTS.Token;
            // Set on the calling thread; only the finally block of the load that is still current
            // clears it.
            this.isReloadingLog = true;
            var fooTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    SessionFileManager.FileEntry logEntry = null;
                    // Selection is read on the main thread because it goes through the array
                    // controller.
                    MainThread.Invoke(() =>
                    {
                        logEntry = SelectedRecord();
                    }, false);

                    if (logEntry == null)
                    {
                        // Returning with no selection still runs the finally block, which clears
                        // the busy flag.
                        return;
                    }

                    // Throwing with the task's own token ends the task as cancelled, skipping UI
                    // updates for a superseded selection.
                    cancelToken.ThrowIfCancellationRequested();
                    // Recordings are not read as text; the flag is published for bindings, and
                    // txtLog is left untouched.
                    MainThread.Invoke(() => this.RecordingSelected = logEntry.Type == SessionFileManager.FileType.Recording, false);
                    if (this.RecordingSelected)
                    {
                        return;
                    }

                    try
                    {
                        string fileText = string.Empty;
                        // A missing file shows as an empty log rather than raising an error.
                        if (File.Exists(logEntry.FilePath))
                        {
                            fileText = File.ReadAllText(logEntry.FilePath);
                        }

                        // Checked again after the read, which may be slow, so a superseded file's
                        // text never overwrites a newer load's.
                        cancelToken.ThrowIfCancellationRequested();
                        MainThread.Invoke(() =>
                        {
                            this.txtLog.Value = fileText;
                            this.txtLog.NeedsDisplay = true;
                        }, false);
                    }
                    catch (OperationCanceledException)
                    {
                        // Rethrown so cancellation passes through the general handler below
                        // without being reported as an error.
                        throw;
                    }
                    catch (Exception exception)
                    {
                        // Other failures, such as a read error, are reported on the main thread,
                        // and the text view keeps its previous content.
                        MainThread.Invoke(() => ErrorLogger.ManageException(exception), false);
                    }
                }
                finally
                {
                    // Only the load that still owns CTS clears it and the busy flag. Example: load
                    // A starts, then load B; A's finally sees CTS equal to B's source and leaves
                    // both alone.
                    lock (loadLock)
                    {
                        if (CTS == cancellationSource)
                        {
                            CTS = null;
                            MainThread.Invoke(() =>
                            {
                                this.isReloadingLog = false;
                            }, false);
                        }
                    }
                }
            }, cancelToken);
        }

        void OnAcSessionLogsSelectedObjectsChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            LoadSelectedLog();
        }

        /// <summary>
        /// Works only when the sender is an NSButton, because the picker is anchored to it. For
        /// each record the string description is added before the file URL, and
        /// SharingPickerDelegate relies on that order.
        /// </summary>
        [Action("butShareClick:")]
        void ShareSelectedFiles(NSObject sender)
        {
            if (!(sender is NSButton shareButton))
            {
                return;
            }

            SessionFileManager.FileEntry[] selectedRecords = this.SelectedRecords();

            if (selectedRecords == null || selectedRecords.Length < 1)
            {
                return;
            }

            List<NSObject> itemList = new List<NSObject>();
            foreach (SessionFileManager.FileEntry record in selectedRecords)
            {
                // The description is Captions.SessionLogFileDescription formatted with the record
                // name and the file name without its extension.
                itemList.Add(new NSString(String.Format(Captions.SessionLogFileDescription, record.Name, Path.GetFileNameWithoutExtension(record.FilePath))));
                itemList.Add(new NSUrl(record.FilePath, false));
            }
            
            // The picker is shown against the button's bounds on its MinY edge, with a delegate
            // that adds the support service.
            new NSSharingServicePicker(itemList.ToArray())
            {
                Delegate = new SharingPickerDelegate(this)
            }.ShowRelativeToRect(shareButton.Bounds, shareButton, NSRectEdge.MinYEdge);
        }

        [Action("mnuRevealInFinderClick:")]
        void RevealSelectedFileInFinder(NSObject sender)
        {
            var record = this.SelectedRecord();
            if (record == null)
            {
                return;
            }

            try
            {
                // Reveals only files that still exist; other failures are logged instead of
                // propagating out of the action.
                if (File.Exists(record.FilePath))
                {
                    FileHelpers.RevealInFinder(record.FilePath);
                }
            }
            catch (Exception exception)
            {
                ErrorLogger.ManageException(exception);
            }
        }

        [Action("butDeleteClick:")]
        void ButDeleteClick(NSObject sender)
        {
            RemoveSelection();
        }

        [Action("butReloadClick:")]
        void ButReloadClick(NSObject sender)
        {
            ReloadSessionLogs();
        }

        [Action("mnuMoveToTrashClick:")]
        void MnuMoveToTrashClick(NSObject sender)
        {
            // The menu item and the toolbar delete button share the same path, including the
            // clicked-row rule of SelectedRecords.
            RemoveSelection();
        }

        /// <summary>
        /// Derives toolbar and menu state from the stored preferences, not from the backing fields.
        /// Both on gives On, exactly one gives Mixed, neither gives Off. Example: logging on and
        /// recording off gives Mixed, the enabled label and img_e2.
        /// </summary>
        void ButtonSetup()
        {
            NSCellStateValue toggleState = NSCellStateValue.Off;
            if (Preferences.SessionPreferences.EnableSessionLogging && Preferences.SessionPreferences.EnableSessionRecording)
            {
                toggleState = NSCellStateValue.On;
            }
            else if (Preferences.SessionPreferences.EnableSessionLogging || Preferences.SessionPreferences.EnableSessionRecording)
            {
                toggleState = NSCellStateValue.Mixed;
            }

            // Mixed counts as enabled for the label, so the label reads disabled only when both
            // features are off.
            this.butToggle.Label = toggleState == NSCellStateValue.On || toggleState == NSCellStateValue.Mixed ? Captions.lblEnabled : Captions.lblDisabled;
            this.butToggle.PaletteLabel = this.butToggle.Label;

            switch (toggleState)
            {
                case NSCellStateValue.On:
                    this.mnuToggle.Image = this.img_e1;
                    break;
                case NSCellStateValue.Mixed:
                    this.mnuToggle.Image = this.img_e2;
                    break;
                case NSCellStateValue.Off:
                    this.mnuToggle.Image = this.img_ne;
                    break;
            }

            // Each menu title offers the opposite of the current state, such as a disable-logging
            // caption while logging is on.
            this.mnuLogging.Title = Preferences.SessionPreferences.EnableSessionLogging ? Captions.butDisableLogging : Captions.butEnableLogging;
            this.mnuRecording.Title = Preferences.SessionPreferences.EnableSessionRecording ? Captions.butDisableRecording : Captions.butEnableRecording;
        }

        void OnTvSessionLogsDoubleClick(object sender, EventArgs ea)
        {
            var record = this.SelectedRecord();
            if (record == null)
            {
                return;
            }

            try
            {
                if (File.Exists(record.FilePath))
                {
                    // Opens the file with its default application through NSWorkspace, and only if
                    // the file still exists.
                    NSWorkspace.SharedWorkspace.OpenFile(record.FilePath);
                }
            }
            catch (Exception exception)
            {
                ErrorLogger.ManageException(exception);
            }
        }

        void OnTvSessionLogsMouseButtonDown(NSObject obj)
        {
            this.ParentWindow.MakeFirstResponder(this.searchField);
        }

        void OnWindowDidBecomeKeyNotification(object sender, EventArgs ea)
        {
            // Every activation of the window rebuilds the list, which picks up files written while
            // it was in the background.
            ReloadSessionLogs();
        }

        /// <summary>
        /// Disposes each outlet and sets it to null, so no method that uses an outlet may run
        /// afterwards.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acSessionLogs != null)
            {
                acSessionLogs.Dispose();
                acSessionLogs = null;
            }

            if (butDelete != null)
            {
                butDelete.Dispose();
                butDelete = null;
            }

            if (butReload != null)
            {
                butReload.Dispose();
                butReload = null;
            }

            if (butShare != null)
            {
                butShare.Dispose();
                butShare = null;
            }

            if (searchField != null)
            {
                searchField.Dispose();
                searchField = null;
            }

            if (svSessionLogs != null)
            {
                svSessionLogs.Dispose();
                svSessionLogs = null;
            }

            if (svSessionLogsLeft != null)
            {
                svSessionLogsLeft.Dispose();
                svSessionLogsLeft = null;
            }

            if (tvSessionLogs != null)
            {
                tvSessionLogs.Dispose();
                tvSessionLogs = null;
            }

            if (txtLog != null)
            {
                txtLog.Dispose();
                txtLog = null;
            }

            if (butToggle != null)
            {
                butToggle.Dispose();
                butToggle = null;
            }

            if (mnuToggle != null)
            {
                mnuToggle.Dispose();
                mnuToggle = null;
            }

            if (mnuLogging != null)
            {
                mnuLogging.Dispose();
                mnuLogging = null;
            }

            if (mnuRecording != null)
            {
                mnuRecording.Dispose();
                mnuRecording = null;
            }
        }

        //=============================================================================================
        private sealed class SplitViewDelegate : NSSplitViewDelegate
        {
            readonly SessionLogsWindowController controller;

            public SplitViewDelegate(SessionLogsWindowController controller)
            {
                this.controller = controller;
            }

            /// <summary>
            /// Returning false for the left pane keeps its width fixed when the split view resizes,
            /// so the other pane takes up the change.
            /// </summary>
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                if (view == this.controller.svSessionLogsLeft)
                {
                    return false;
                }

                return true;
            }
        }

        //=============================================================================================
        private sealed class SharingPickerDelegate : NSSharingServicePickerDelegate
        {
            readonly SessionLogsWindowController controller;

            public SharingPickerDelegate(SessionLogsWindowController controller)
            {
                this.controller = controller;
            }

            /// <summary>
            /// Puts a custom send-to-support service first and follows it with the services the
            /// system proposed.
            /// </summary>
            public override NSSharingService[] SharingServicesForItems(NSSharingServicePicker sharingServicePicker, NSObject[] items, NSSharingService[] proposedServices)
            {
                var img = IconConverter.GetImage(ShareImages.ShareIconSet.Support);
                var services = new List<NSSharingService>();

                services.Add(
                    new NSSharingService(Captions.butSendtoSupport, img, img, () =>
                    {
                        var email = string.Empty;
                        var attachments = new List<RDMOEmailAttachment>();
                        foreach (var item in items)
                        {
                            if (item is NSString)
                            {
                                email = item.ToString();
                            }
                            else if (item is NSUrl)
                            {
                                var url = item as NSUrl;
                                if (string.IsNullOrEmpty(email))
                                {
                                    email = Path.GetFileName(url.Path);
                                }
                                else
                                {
                                    email = string.Format("{0}" + Environment.NewLine, email);
                                }

                                byte[] datas;
                                try
                                {
                                    datas = File.ReadAllBytes(url.Path);
                                }
                                catch (Exception exception)
                                {
                                    // An unreadable file is logged and skipped, and the pending
                                    // name is reset so the next file cannot inherit it.
                                    ErrorLogger.ManageException(exception);
                                    email = string.Empty;
                                    continue;
                                }

                                attachments.Add(new RDMOEmailAttachment()
                                {
                                    Name = email,
                                    Bytes = datas
                                });
                                // Reset after each attachment so every file needs its own
                                // preceding description.
                                email = string.Empty;
                            }
                        }

                        // Nothing is sent when no file could be read.
                        if (attachments.Count < 1)
                        {
                            return;
                        }

                        // The thank-you message appears only when EmailSender.Send reports
                        // success.
                        if (EmailSender.Send("support@vendor.example", string.Empty, true, attachments))
                        {
                            DialogPresenter.ShowMessage(this.controller.ParentWindow, MessageKey.YourSessionLogsWereSentToUsThankYou, NSAlertStyle.Informational);
                        }
                    }));

                // Append what the default proposed.
                if (proposedServices != null && proposedServices.Length > 0)
                {
                    // The system's proposed services are appended after the custom one.
                    services.AddRange(proposedServices);
                }

                return services.ToArray();
            }
        }
    }
}
