/*
 * Runs the window that lists session log and recording files, previews the selected text log, and
 * lets the user toggle logging and recording, delete, open, reveal or share files. AwakeFromNib
 * wires the toolbar, popover, table and selection observer. From then on, each time the window
 * becomes key, ReloadList runs GetList on a background task. GetList stores the sorted files in
 * allLogs and hands them to SetLogs on the UI thread, which fills acSessionLogs. Each selection
 * change calls RefreshSelectedLog, which reads the file on another task and uses
 * cancellationTokenSource so that only the newest load updates the view. The toggle state is read
 * from and written back to OptionManager.Options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Daldevel.UIGrid;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Services;
using System.Threading;
using Client;
using System.IO;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SessionLogsWindowController")]
    public partial class SessionLogsWindowController : BaseWindowController
    {
        /// <summary>
        /// Status icons that ResetToggle puts on mnuToggle: green when logging and recording are
        /// both on, green-yellow when only one is on, red when both are off.
        /// </summary>
        readonly NSImage greenImage = NSImage.ImageNamed(NSImageName.StatusAvailable);
        readonly NSImage greenYellowImage = NSImage.ImageNamed(NSImageName.StatusPartiallyAvailable);
        readonly NSImage redImage = NSImage.ImageNamed(NSImageName.StatusUnavailable);

        /// <summary>
        /// Byte limit for the in-window preview. A text log above 40,000,000 bytes is not read, and
        /// IsFileTooLarge is set instead.
        /// </summary>
        const int MaxFileSize = 40 * 1000 * 1000; // 40 MB
        /// <summary>
        /// Byte limit on the combined size of all files attached by the send-to-support service. It
        /// is checked against the running total, not against each file.
        /// </summary>
        const int SupportMaxFileSize = 20 * 1000 * 1000; // 20 MB

        /// <summary>
        /// Settings popover whose content is popController. It is created once and reused, so
        /// ExitSettings and butSettingsClick can use it without a null check.
        /// </summary>
        readonly NSPopover popover = new NSPopover();
        readonly Controller popController = new Controller();

        /// <summary>
        /// Current search text. SetLogs matches it case-insensitively against each file's Name.
        /// </summary>
        string filter;
        bool isReloadingLog;
        bool isFileTooLarge;
        bool isReloadingList;
        bool loggingEnabled;
        bool recordingEnabled;
        bool recordingSelected;
        /// <summary>
        /// Source for the preview load currently in flight, or null when none is running. Another
        /// load replaces it, and a finished load clears it only if it is still the same instance.
        /// Access is guarded by cancellationLock.
        /// </summary>
        CancellationTokenSource cancellationTokenSource;
        readonly object cancellationLock = new object();
        /// <summary>
        /// Every log and recording found by the last GetList, newest LastModified first. It is
        /// written on a background task and read by SetLogs on the UI thread; it stays null until
        /// the first list load finishes.
        /// </summary>
        SessionLogsManager.SessionFile[] allLogs;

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
        public SessionLogsWindowController() : base("SessionLogsWindow")
        {
        }

        #endregion

        #region Properties Binding

        [Export("filter")]
        public string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                // The KVO notifications keep bound controls in sync. SetLogs then re-filters the
                // list at once, so each change to the text narrows or widens the table.
                WillChangeValue("filter");
                filter = value;
                DidChangeValue("filter");
                SetLogs(filter);
            }
        }

        [Export("isReloadingLog")]
        public bool IsReloadingLog
        {
            get
            {
                return isReloadingLog;
            }
            set
            {
                WillChangeValue("isReloadingLog");
                isReloadingLog = value;
                DidChangeValue("isReloadingLog");
            }
        }

        /// <summary>
        /// Casts base.Window, so this throws InvalidCastException if the loaded window is not a
        /// SessionLogsWindow.
        /// </summary>
        public new SessionLogsWindow Window
        {
            get
            {
                return (SessionLogsWindow)base.Window;
            }
        }

        [Export("isFileTooLarge")]
        bool IsFileTooLarge
        {
            get
            {
                return isFileTooLarge;
            }
            set
            {
                WillChangeValue("isFileTooLarge");
                isFileTooLarge = value;
                DidChangeValue("isFileTooLarge");
            }
        }

        [Export("isReloadingList")]
        bool IsReloadingList
        {
            get
            {
                return isReloadingList;
            }
            set
            {
                WillChangeValue("isReloadingList");
                isReloadingList = value;
                DidChangeValue("isReloadingList");
            }
        }

        [Export("loggingEnabled")]
        bool LoggingEnabled
        {
            get
            {
                return loggingEnabled;
            }
            set
            {
                // KVO fires only on a real change, but the options check and ResetToggle below run
                // on every set. Assigning the same value still refreshes the toolbar and menu.
                if (value != loggingEnabled)
                {
                    WillChangeValue("loggingEnabled");
                    loggingEnabled = value;
                    DidChangeValue("loggingEnabled");
                }

                // Options are written and saved only when they differ from the new state. This
                // keeps the repeated syncs in AwakeFromNib and ReloadList from saving options when
                // nothing changed.
                if (loggingEnabled != OptionManager.Options.EnableSessionLogging)
                {
                    OptionManager.Options.EnableSessionLogging = value;
                    OptionManager.SaveOptions(false);
                }

                ResetToggle();
            }
        }

        [Export("recordingEnabled")]
        bool RecordingEnabled
        {
            get
            {
                return recordingEnabled;
            }
            set
            {
                // Same pattern as LoggingEnabled: notify only on a change, persist only when the
                // options differ, and always refresh the toggle UI.
                if (value != recordingEnabled)
                {
                    WillChangeValue("recordingEnabled");
                    recordingEnabled = value;
                    DidChangeValue("recordingEnabled");
                }

                if (recordingEnabled != OptionManager.Options.EnableSessionRecording)
                {
                    OptionManager.Options.EnableSessionRecording = value;
                    OptionManager.SaveOptions(false);
                }

                ResetToggle();
            }
        }

        [Export("recordingSelected")]
        bool RecordingSelected
        {
            get
            {
                return recordingSelected;
            }
            set
            {
                WillChangeValue("recordingSelected");
                recordingSelected = value;
                DidChangeValue("recordingSelected");
            }
        }

        #endregion

        #region Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Each time the window becomes key, the list is reloaded, so files written while the
            // window was in the background show up.
            Window.DidBecomeKey += Window_DidBecomeKey;

            popover.ContentViewController = popController;
            // The popover's Done button and the Enter key in its field both raise Close, which
            // ends up in ExitSettings.
            popController.Close += ExitSettings;
            popover.ContentSize = popover.ContentViewController.View.Frame.Size;
            popover.Animates = true;
            popover.Behavior = NSPopoverBehavior.Semitransient;

            butDelete.Label = UIResources.butDelete;
            butDelete.PaletteLabel = UIResources.butDelete;
            butDelete.Enabled = true;

            butReload.Label = UIResources.butReload;
            butReload.PaletteLabel = UIResources.butReload;

            butShare.Label = UIResources.butShare;
            butShare.PaletteLabel = UIResources.butShare;
            butShare.Enabled = true;

            butSettings.Label = UIResources.butSettings;
            butSettings.PaletteLabel = UIResources.butSettings;
            butSettings.Enabled = true;
            // The share item's view is configured only when it is an NSButton. butShareClick needs
            // that button as the anchor for the picker.
            var btn = butShare.View as NSButton;
            if (btn != null)
            {
                btn.SendActionOn(NSEventType.KeyDown);
            }

            // Double-clicking a row opens it the same way as the Open action. The null sender is
            // fine because the handler ignores it.
            tvSessionLogs.DoubleClick += delegate { butOpenClick(null); };
            tvSessionLogs.SetSearchAction((x) => Window.MakeFirstResponder(searchField));

            svSessionLogs.Delegate = new SplitViewDelegate(this);

            // Each change to the array controller's selection, from the user or from SetLogs,
            // starts a new preview load.
            ObservingHandler.StartObserving(acSessionLogs, "selectedObjects", NSKeyValueObservingOptions.New, (path, o, change) => RefreshSelectedLog());

            // Loads the controls from the saved options. The setters see no difference from the
            // options, so nothing is saved here.
            LoggingEnabled = OptionManager.Options.EnableSessionLogging;
            RecordingEnabled = OptionManager.Options.EnableSessionRecording;
            popController.SSHVerboseLevel = OptionManager.Options.SessionLoggingSSHVerboseLevel;
            ResetToggle();
        }

        #endregion

        #region Public Methods

        public void ReloadList()
        {
            // The toggles and SSH level are re-read from options on every reload, even if a list
            // load is already running. This picks up changes made outside this window.
            LoggingEnabled = OptionManager.Options.EnableSessionLogging;
            RecordingEnabled = OptionManager.Options.EnableSessionRecording;
            popController.SSHVerboseLevel = OptionManager.Options.SessionLoggingSSHVerboseLevel;
            ResetToggle();

            // Allows only one background list load at a time. IsReloadingList is cleared on the UI
            // thread in GetList's finally block.
            if (IsReloadingList)
                return;

            IsReloadingList = true;

            // The task is not awaited. GetList posts its results back to the UI thread itself.
            Task getLogList = Task.Factory.StartNew(GetList);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs on a thread-pool task. It combines session logs and recordings into one list sorted
        /// newest first, then refreshes the table through the UI thread.
        /// </summary>
        void GetList()
        {
            try
            {
                var logs = new List<SessionLogsManager.SessionFile>();
                logs.AddRange(SessionLogsManager.GetAllSessionLogs());
                logs.AddRange(SessionLogsManager.GetAllSessionRecordings());

                if (logs == null || logs.Count < 1)
                    allLogs = new SessionLogsManager.SessionFile[] { };
                else
                    allLogs = logs.OrderByDescending(x => x.LastModified).ToArray();

                // SetLogs touches the array controller, so it must run on the UI thread. It uses
                // the current Filter, so a search typed during the load still applies.
                ThreadManager.Invoke(() => SetLogs(Filter), false);
            }
            finally
            {
                // Runs even if fetching the files throws, so a failed load does not block every
                // later ReloadList.
                ThreadManager.Invoke(() => { IsReloadingList = false; }, false);
            }
        }

        /// <summary>
        /// Returns the first entry of GetSelectedLogs, or null when nothing is selected or clicked.
        /// </summary>
        SessionLogsManager.SessionFile GetSelectedLog()
        {
            var logs = GetSelectedLogs();

            if (logs == null || logs.Length < 1)
                return null;

            return logs[0];
        }

        /// <summary>
        /// Decides which files an action applies to. If a row was clicked and at most one row is
        /// selected, it returns the clicked row, so a context-menu action hits the row under the
        /// pointer. For example, with row 2 selected and row 5 right-clicked, it returns row 5.
        /// With several rows selected, it returns the whole selection. It returns an empty array,
        /// never null, when nothing matches.
        /// </summary>
        SessionLogsManager.SessionFile[] GetSelectedLogs()
        {
            Foundation.NSObject[] nsLogs = null;

            // The selection is read through ThreadManager so this can also be called from
            // RefreshSelectedLog's background task.
            ThreadManager.Invoke(() => nsLogs = acSessionLogs.SelectedObjects, false);

            if (tvSessionLogs.ClickedRow >= 0 && (nsLogs == null || nsLogs.Length <= 1))
            {
                var arrangedObjects = acSessionLogs.ArrangedObjects();

                // If the clicked row is outside the arranged objects, the code falls through to
                // the empty array; the selection is not used in that case.
                if (arrangedObjects != null && arrangedObjects.Length > tvSessionLogs.ClickedRow)
                    return new SessionLogsManager.SessionFile[] { arrangedObjects[tvSessionLogs.ClickedRow] as SessionLogsManager.SessionFile };
            }
            else
            if (nsLogs != null)
                return nsLogs.Select(x => x as SessionLogsManager.SessionFile).ToArray();

            return new SessionLogsManager.SessionFile[] { };
        }

        /// <summary>
        /// Moves every selected or clicked file to the Trash, then reloads so the removed entries
        /// disappear from the table.
        /// </summary>
        void DeleteSelectedLog()
        {
            var logs = GetSelectedLogs();

            if (logs == null)
                return;

            FileHelper.MoveToTrash(logs.Select(x => x.File), Window.ToIWindow());

            ReloadList();
        }

        /// <summary>
        /// Recordings open in the built-in player; any other file opens with the system's default
        /// app for its type. A missing file is ignored, and any exception is logged rather than
        /// shown.
        /// </summary>
        void OpenSelectedLogOrRecording()
        {
            var log = GetSelectedLog();

            if (log == null)
                return;

            try
            {
                if (File.Exists(log.File))
                {
                    if (log.Type == SessionLogsManager.FileType.Recording)
                        Kernel.ActionService.ShowTrpPlayer(log.File);
                    else
                        NSWorkspace.SharedWorkspace.OpenFile(log.File);
                }
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
            }
        }

        /// <summary>
        /// Rebuilds the table from allLogs using the filter and tries to keep the selection. The
        /// previously selected file is found again by its File path. If it was filtered out, the
        /// fallback is: clear the selection when the list is empty, select row 0 when nothing was
        /// selected, otherwise keep the lowest old index, clamped to the last row. For example, old
        /// index 7 with 3 rows left selects row 2.
        /// </summary>
        void SetLogs(string filter)
        {
            // The selection is captured before the controller is cleared; after Clear it would be
            // gone.
            var logs = GetSelectedLog();
            var selectedIndexSet = acSessionLogs.SelectionIndexes;

            var objects = (allLogs ?? new SessionLogsManager.SessionFile[] { }).Where(x =>
                {
                    // A null or empty filter keeps every file. Otherwise both sides are
                    // upper-cased, so "srv" matches a Name of "MySrv".
                    if (!string.IsNullOrEmpty(filter))
                        return x.Name.ToUpper().Contains(filter.ToUpper());
                    else
                        return true;
                }).ToArray();

            SessionLogsManager.SessionFile selectObject = null;

            if (logs != null)
                selectObject = objects.FirstOrDefault(x => x.File == logs.File);

            acSessionLogs.Clear();

            if (allLogs != null && allLogs.Length > 0)
                acSessionLogs.AddObjects(NSArray.FromObjects(objects));

            if (selectObject == null)
            {
                NSObject[] newObjects = acSessionLogs.ArrangedObjects();

                if (newObjects.Length < 1)
                {
                    acSessionLogs.SelectionIndexes = new NSIndexSet();
                    return;
                }

                if (selectedIndexSet.Count < 1)
                {
                    // Selecting a row here changes the selection, which triggers
                    // RefreshSelectedLog through the observer set up in AwakeFromNib.
                    acSessionLogs.SelectionIndexes = new NSIndexSet(0);
                    return;
                }

                var min = selectedIndexSet.AsEnumerable().Min();

                if (min < (nuint)newObjects.Length)
                    acSessionLogs.SelectionIndexes = new NSIndexSet(min);
                else
                    acSessionLogs.SelectionIndexes = new NSIndexSet((nuint)(newObjects.Length - 1));
            }
            else
                acSessionLogs.SelectedObjects = new NSObject[] { selectObject };
        }

        /// <summary>
        /// Loads the selected text log into txtLog on a background task. Any earlier load is
        /// cancelled first, so quick selection changes do not race to write the view. Only the load
        /// that is still current when it finishes resets IsReloadingLog, RecordingSelected and
        /// IsFileTooLarge.
        /// </summary>
        void RefreshSelectedLog()
        {
            // Checked outside the lock first; the lock then guards the cancel and the reset
            // against the finally block of a running task.
            if (cancellationTokenSource != null)
            {
                lock (cancellationLock)
                {
                    cancellationTokenSource?.Cancel();
                    cancellationTokenSource = null;
                }
            }

            cancellationTokenSource = new CancellationTokenSource();
            // Kept as a reference so the finally block can tell whether this load is still the
            // current one.
            var currentCancellationToken = cancellationTokenSource;
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            IsReloadingLog = true;
            // These locals are written by the task and read in its finally block, so the flags
            // reflect this load's own result.
            bool isRecording = false;
            bool tooLarge = false;

            var logLogs = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        SessionLogsManager.SessionFile tmpLog = null;

                        // The selection is read again inside the task, so the preview follows the
                        // selection at the time the task runs.
                        ThreadManager.Invoke(() => tmpLog = GetSelectedLog(), false);

                        if (tmpLog == null)
                            return;

                        cancellationToken.ThrowIfCancellationRequested();

                        isRecording = tmpLog.Type == SessionLogsManager.FileType.Recording;

                        // Recordings have no text preview. The task returns early and the finally
                        // block sets RecordingSelected.
                        if (isRecording)
                            return;

                        string currentLog = string.Empty;

                        try
                        {
                            if (File.Exists(tmpLog.File))
                            {
                                var fileInfo = new FileInfo(tmpLog.File);

                                tooLarge = fileInfo.Length > MaxFileSize;

                                // A file over MaxFileSize is never read, and txtLog is left
                                // unchanged. The UI relies on IsFileTooLarge, set in finally.
                                if (tooLarge)
                                {
                                    return;
                                }

                                currentLog = File.ReadAllText(tmpLog.File);
                            }

                            // Checked after the possibly slow read, so a load that has been
                            // replaced does not overwrite the newer text.
                            cancellationToken.ThrowIfCancellationRequested();

                            // A missing file leaves currentLog empty, which clears the preview.
                            ThreadManager.Invoke(() =>
                            {
                                txtLog.Value = currentLog;
                                txtLog.NeedsDisplay = true;
                            }, false);

                        }
                        catch (OperationCanceledException)
                        {
                            // Rethrown so cancellation ends the task as cancelled instead of being
                            // logged as an error by the handler below.
                            throw;
                        }
                        catch (Exception e)
                        {
                            ThreadManager.Invoke(() =>
                            {
                                bool log = LogManager.LogError(e);
                            }, false);
                        }
                    }
                    finally
                    {
                        // A newer load has already replaced cancellationTokenSource when this one
                        // was cancelled, so a stale task skips the flag reset and cannot switch
                        // off the newer load's spinner.
                        lock (cancellationLock)
                        {
                            if (cancellationTokenSource == currentCancellationToken)
                            {
                                cancellationTokenSource = null;

                                ThreadManager.Invoke(() =>
                                {
                                    IsReloadingLog = false;
                                    RecordingSelected = isRecording;
                                    IsFileTooLarge = tooLarge;
                                }, false);
                            }
                        }
                    }
                }, cancellationToken);
        }

        /// <summary>
        /// Derives the toggle state from the saved options rather than from the fields: both
        /// enabled gives On, exactly one gives Mixed, neither gives Off.
        /// </summary>
        void ResetToggle()
        {
            NSCellStateValue currentState = NSCellStateValue.Off;

            if (OptionManager.Options.EnableSessionLogging && OptionManager.Options.EnableSessionRecording)
            {
                currentState = NSCellStateValue.On;
            }
            else if (OptionManager.Options.EnableSessionLogging || OptionManager.Options.EnableSessionRecording)
            {
                currentState = NSCellStateValue.Mixed;
            }

            // On and Mixed both show the enabled label; only Off shows disabled. The icon below
            // tells full from partial.
            butToggle.Label = currentState == NSCellStateValue.On || currentState == NSCellStateValue.Mixed ? UIResources.lblEnabled : UIResources.lblDisabled;
            butToggle.PaletteLabel = butToggle.Label;

            switch (currentState)
            {
                case NSCellStateValue.On:
                    mnuToggle.Image = greenImage;
                    break;
                case NSCellStateValue.Mixed:
                    mnuToggle.Image = greenYellowImage;
                    break;
                case NSCellStateValue.Off:
                    mnuToggle.Image = redImage;
                    break;
            }

            // Each menu item offers the opposite of the option's current state.
            mnuLogging.Title = OptionManager.Options.EnableSessionLogging ? UIResources.butDisableLogging : UIResources.butEnableLogging;
            mnuRecording.Title = OptionManager.Options.EnableSessionRecording ? UIResources.butDisableRecording : UIResources.butEnableRecording;
        }

        #endregion

        #region Event Handlers

        void Window_DidBecomeKey(object sender, EventArgs e)
        {
            ReloadList();
        }

        #endregion

        #region Events

        // For SSHVerbose popover
        class Controller : BaseViewController
        {
            /// <summary>
            /// Raised by the Done button and by Enter in the number field. It is invoked without a
            /// null check, so it must be assigned before the view is used, as AwakeFromNib does.
            /// </summary>
            public EventHandler Close { get; set; }
            int _sshVerboseLevel;
            [Export("sshVerboseLevel")]
            public int SSHVerboseLevel
            {
                // Bound to both the number field and the stepper, so editing either updates the
                // other through KVO.
                get => _sshVerboseLevel;
                set
                {
                    if (value != _sshVerboseLevel)
                    {
                        WillChangeValue("sshVerboseLevel");
                        _sshVerboseLevel = value;
                        DidChangeValue("sshVerboseLevel");
                    }
                    // Changes are saved to options right away; there is no separate apply step
                    // when the popover closes.
                    if (_sshVerboseLevel != OptionManager.Options.SessionLoggingSSHVerboseLevel)
                    {
                        OptionManager.Options.SessionLoggingSSHVerboseLevel = value;
                        OptionManager.SaveOptions(false);
                    }
                }
            }

            public Controller() { }

            protected internal Controller(IntPtr handle) : base(handle) { }
            public Controller(NSCoder coder) : base(coder) { }
            public Controller(string nibNameOrNil, NSBundle nibBundleOrNil) : base(nibNameOrNil, nibBundleOrNil) { }

            /// <summary>
            /// Builds the popover content in code: a row with the label, a number field limited to
            /// 1–4 and a stepper with the same range, then a row with a Done button.
            /// </summary>
            public override void LoadView()
            {
                var grid = new Daldevel.UIGrid.UIGrid("popover");
                var box = grid.CreateBox(null);

                var lbl = new UILabelCell(UIResources.lblSSHVerboseLevel, 150, true);
                var txt = new UINumFieldCell(50, 1, 4) { RightPadding = 1 };
                // The transformer turns an empty field into 0 when writing to sshVerboseLevel,
                // instead of passing null to an int property.
                txt.NativeTextField.Bind("integerValue", this, "sshVerboseLevel", new NSObjectExtensions.BindingOptions() { ValueTransformer = new NullToZeroTransformer() });
                // Value is not setted on enter key pressed
                txt.NativeTextField.Activated += delegate { Close(this, EventArgs.Empty); };
                var stepper = new UIStepperCell(1, 4);
                stepper.NativeStepper.Bind("integerValue", this, "sshVerboseLevel");
                var row = box.CreateStandardRow(lbl, txt, stepper);

                // For space between OK and windows' side if OK is there
                var _btnSent = new UIButtonCell(UIResources.butDone, false) {
                    RightPadding = 0
                };
                _btnSent.NativeButton.BezelStyle = NSBezelStyle.RoundRect;
                _btnSent.NativeButton.Activated += delegate { Close(this, EventArgs.Empty); };
                box.CreateStandardRow(new UISpaceCell(), _btnSent);

                // Fixed 280 by 94 content size. AwakeFromNib copies this frame into
                // popover.ContentSize.
                View = new BaseView(new CGRect(0, 0, 280, 94));
                var v1 = grid.EmbedUnder(View);
            }
        }

        #endregion

        #region Actions

        partial void butDeleteClick(NSObject sender)
        {
            DeleteSelectedLog();
        }

        partial void butOpenClick(NSObject sender)
        {
            OpenSelectedLogOrRecording();
        }

        partial void butPlayRecording(NSObject sender)
        {
            OpenSelectedLogOrRecording();
        }

        partial void butReloadClick(NSObject sender)
        {
            ReloadList();
        }

        partial void butSettingsClick(NSObject sender)
        {
            // The settings button toggles the popover: a second click closes it.
            if (popover.Shown)
            {
                popover.Close();
            }
            else
            {
                popover.Show(butSettings.View.Bounds, butSettings.View, NSRectEdge.MaxYEdge);
            }
        }

        /// <summary>
        /// Builds the items for the system share picker as pairs: a label made of the file's Name
        /// and its file name without extension, followed by the file's URL. The support service in
        /// SharingServicePickerDelegate relies on this order.
        /// </summary>
        partial void butShareClick(NSObject sender)
        {
            var button = sender as NSButton;

            // The sender must be an NSButton because its bounds anchor the picker.
            if (button == null)
                return;

            var logs = GetSelectedLogs();

            if (logs == null || logs.Length < 1)
                return;

            var servicesItems = new List<Foundation.NSObject>();

            foreach (var log in logs)
            {
                servicesItems.Add(new Foundation.NSString($"{log.Name} {Path.GetFileNameWithoutExtension(log.File)}"));
                servicesItems.Add(new Foundation.NSUrl(log.File, false));
            }

            var servicesMenu = new NSSharingServicePicker(servicesItems.ToArray()) { Delegate = new SharingServicePickerDelegate(this) };

            servicesMenu.ShowRelativeToRect(button.Bounds, button, NSRectEdge.MinYEdge);
        }

        partial void mnuMoveToTrashClick(NSObject sender)
        {
            DeleteSelectedLog();
        }

        /// <summary>
        /// Shows the selected or clicked file in Finder when it still exists; errors are logged.
        /// </summary>
        partial void mnuRevealInFinderClick(NSObject sender)
        {
            var log = GetSelectedLog();

            if (log == null)
                return;

            try
            {
                if (File.Exists(log.File))
                    FileHelper.RevealInFinder(log.File);
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
            }
        }

        void ExitSettings(object sender, EventArgs e)
        {
            if (popover != null)
                popover.Close();
        }

        /// <summary>
        /// Puts a send-to-support entry first in the share picker, ahead of the services the system
        /// proposes.
        /// </summary>
        class SharingServicePickerDelegate : NSSharingServicePickerDelegate
        {
            private readonly SessionLogsWindowController windowController;

            public SharingServicePickerDelegate(SessionLogsWindowController windowController)
            {
                this.windowController = windowController;
            }

            public override NSSharingService[] SharingServicesForItems(NSSharingServicePicker sharingServicePicker, NSObject[] items, NSSharingService[] proposedServices)
            {
                var appIcon = ApplicationManager.Descriptor.ApplicationSmall.ToNSImage();

                var servicesMenu = new List<NSSharingService>();
                // Reads each shared file and attaches it. Each attachment is named after the label
                // that came before it plus " - ", or after the file name when no label came
                // before. For example, label "Srv a" gives "Srv a - ". If one file cannot be read,
                // it is logged and skipped along with its label.
                servicesMenu.Add(new NSSharingService(UIResources.butSendtoSupport, appIcon, appIcon, () =>
                    {
                        var message = string.Empty;
                        var attachments = new List<RDMOEmailAttachment>();

                        long fileSize = 0;

                        foreach (var obj in items)
                        {
                            if (obj is Foundation.NSString)
                            {
                                message = ((Foundation.NSString)obj).ToString();
                            }
                            else if (obj is Foundation.NSUrl)
                            {
                                var url = obj as Foundation.NSUrl;

                                if (string.IsNullOrEmpty(message))
                                    message = System.IO.Path.GetFileName(url.Path);
                                else
                                    message = $"{message} - ";

                                byte[] bytes;
                                try
                                {
                                    bytes = File.ReadAllBytes(url.Path);
                                }
                                catch (Exception e)
                                {
                                    LogManager.LogError(e);
                                    message = string.Empty;
                                    continue;
                                }

                                fileSize += bytes.Length;

                                // The running total decides. For example, two files of 12,000,000
                                // bytes reach 24,000,000 at the second file, so an error is shown
                                // and nothing is sent.
                                if (fileSize > SupportMaxFileSize)
                                {
                                    Kernel.UIService.ShowErrorMessage(MsgResources.FilesAreTooLargeToBeSentToSupport, false);
                                    return;
                                }

                                attachments.Add(new RDMOEmailAttachment() { Name = message, Bytes = bytes });

                                message = string.Empty;
                            }
                        }

                        // If no file could be read, nothing is sent and no message is shown.
                        if (attachments.Count < 1)
                            return;

                        if (RDMOManager.SendSupportMessage("SessionLogs", string.Empty, true, attachments))
                        {
                            var ret = DialogHelper.ShowMessage(windowController.Window, MsgResources.YourSessionLogsWereSentToUsThankYou, NSAlertStyle.Informational);
                        }
                    }));

                if (proposedServices != null && proposedServices.Length > 0)
                    servicesMenu.AddRange(proposedServices);

                return servicesMenu.ToArray();
            }
        }

        /// <summary>
        /// Controls how the split view between the file list and the preview resizes.
        /// </summary>
        class SplitViewDelegate : NSSplitViewDelegate
        {
            const float PanelMinWidth = 120;

            private readonly SessionLogsWindowController viewController;

            public SplitViewDelegate(SessionLogsWindowController viewController)
            {
                this.viewController = viewController;
            }

            public override nfloat ConstrainSplitPosition(NSSplitView splitView, nfloat proposedPosition, nint subviewDividerIndex)
            {
                // Applies only to the last divider. It stops that divider at 120 points from the
                // right edge of the split view. For example, at 800 points wide the divider stops
                // at 680.
                if (subviewDividerIndex == splitView.ArrangedSubviews.Length - 2)
                {
                    var max = splitView.Frame.Width - PanelMinWidth;

                    if (proposedPosition > max)
                        return max;
                }

                return proposedPosition;
            }

            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                // The left pane keeps its width when the window is resized; the other panes absorb
                // the change.
                return view != viewController.svSessionLogsLeft;
            }
        }

        #endregion
    }
}
