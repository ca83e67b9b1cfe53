/*
 * Shows the programs installed on a connection's remote host in a filterable table. It lets the
 * user uninstall them, open or close the connection, and refresh the list. One BackgroundWorker
 * fetches the full list into ListPrograms; on completion the search-filtered subset is wrapped in
 * RemoteProgramModel objects that feed the NSArrayController behind the table. A second worker
 * uninstalls one program at a time, queuing further requests in pendingUninstalls and starting
 * them from its completion handler. Properties exported for key-value observing drive the action
 * bar buttons and progress indicator through bindings, while two 250 ms timers debounce search
 * typing and control-state refreshes.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Security;
    using System.Timers;
    using AppKit;
    using Client;
    using Client.Controls;
    using Client.Scaffolds;
    using Core.Graphics;
    using Foundation;
    using Managers;
    using Properties;
    using Utils;
    
    [Register(nameof(EmbeddedRemoteProgramsViewController))]
    public class EmbeddedRemoteProgramsViewController : BaseEmbeddedViewController
    {
        #region Variables Privates

        /// <summary>
        /// Fetches the remote program list off the UI thread; the fetched list lands in
        /// ListPrograms and the completion handler fills the table.
        /// </summary>
        private readonly BackgroundWorker backgroundLoader = new BackgroundWorker();
        /// <summary>
        /// Runs exactly one uninstall at a time; its result is a tuple of the remote return code
        /// and the program that was uninstalled.
        /// </summary>
        private readonly BackgroundWorker backgroundUninstaller = new BackgroundWorker();
        /// <summary>
        /// Uninstall requests that arrive while backgroundUninstaller is busy wait here in FIFO
        /// order; the completion handler dequeues one per finished run, and a cancelled run clears
        /// the queue.
        /// </summary>
        private readonly Queue<Business.RemoteProgram> pendingUninstalls = new Queue<Business.RemoteProgram>();
        private bool canCloseConnection;
        private bool caseSensitive = false;
        private bool executingAction;
        private bool hasValidSelection;
        private string lastUpdatedTime;
        private bool loadingPrograms;
        /// <summary>
        /// Full, unfiltered list from the last successful fetch; stays null until a fetch succeeds,
        /// and VisibleListPrograms derives the filtered view from it.
        /// </summary>
        private Business.RemoteProgram[] ListPrograms;
        private string mainHost;
        private string mainName;
        /// <summary>
        /// Models currently bound to the table; always the filtered subset, so its length is the
        /// visible count.
        /// </summary>
        private RemoteProgramModel[] programModels;
        private string programsCount;
        private string searchValue;
        /// <summary>
        /// Bound to the array controller's selection; setting it recomputes the button states.
        /// </summary>
        private NSIndexSet selectedProgramIndexes;
        private bool supportOpen;
        private string visiblesCount;
        /// <summary>
        /// Debounces SetControlStates: each restart pushes the call 250 ms further out, so a burst
        /// of triggers yields one update.
        /// </summary>
        private readonly Timer timerHoverTimer = new Timer(250);
        /// <summary>
        /// Debounces the search filter: each keystroke restarts it, and the table is refiltered
        /// only after 250 ms without typing.
        /// </summary>
        private readonly Timer timerHoverTimerInitialLoad = new Timer(250);
        private bool autoRefresh = true;

        #endregion
        
        public EmbeddedRemoteProgramsViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Wires both workers before Initialize and RefreshData, because RefreshData immediately
        /// starts backgroundLoader and its handlers must already be attached.
        /// </summary>
        public EmbeddedRemoteProgramsViewController(Business.Connection connection) : base(Resources.FreEmbeddedRemoteProgramsView)
        {
            this.Connection = connection;

            this.backgroundLoader.WorkerSupportsCancellation = true;
            this.backgroundLoader.DoWork += this.Background_DoWorkRetrieveListPrograms;
            this.backgroundLoader.RunWorkerCompleted += this.Background_RunWorkerCompletedRetrieveListPrograms;

            this.backgroundUninstaller.WorkerSupportsCancellation = true;
            this.backgroundUninstaller.DoWork += this.Background_DoWorkUninstallProgram;
            this.backgroundUninstaller.RunWorkerCompleted += this.Background_CompletedUninstallProgram;

            // Initialize replaces the Connection set above with a prepared copy and reads the host
            // credentials from it.
            this.Initialize(connection, connection.NameExpanded, connection.Host, false);
            this.RefreshData();
        }

        public bool IsSilent { get; set; }

        /// <summary>
        /// Narrows the base view to the concrete view type loaded from the nib.
        /// </summary>
        public new EmbeddedRemoteProgramsView View => (EmbeddedRemoteProgramsView)base.View;

        protected string Domain { get; set; }

        protected SecureString Password { get; set; }

        protected string UserName { get; set; }

        [Export("autoRefresh")]
        bool AutoRefresh
        {
            get => this.autoRefresh;
            set
            {
                // Each exported setter brackets the assignment with WillChangeValue/DidChangeValue
                // so that bindings on that key, such as the action bar buttons, see the new value.
                this.WillChangeValue("autoRefresh");
                this.autoRefresh = value;
                this.DidChangeValue("autoRefresh");
            }
        }

        [Export("canCloseConnection")]
        bool CanCloseConnection
        {
            get => this.canCloseConnection;
            set
            {
                this.WillChangeValue("canCloseConnection");
                this.canCloseConnection = value;
                this.DidChangeValue("canCloseConnection");
            }
        }

        [Export("caseSensitive")]
        bool CaseSensitive
        {
            get => this.caseSensitive;
            set
            {
                this.WillChangeValue("caseSensitive");
                this.caseSensitive = value;
                // Refilters immediately when the toggle changes, but not while a fetch is running,
                // since the completion handler loads the table from the fresh list anyway.
                if (!this.backgroundLoader.IsBusy)
                {
                    this.LoadDataInControls(this.VisibleListPrograms);
                }
                this.DidChangeValue("caseSensitive");
            }
        }

        [Export("displayCircularProgress")] 
        bool DisplayCircularProgress => LoadingPrograms || ExecutingAction;

        [Export("executingAction")]
        bool ExecutingAction
        {
            get => this.executingAction;
            set
            {
                this.WillChangeValue("executingAction");
                // Notifies the derived displayCircularProgress key around the change, because it
                // is computed from this value.
                this.WillChangeValue("displayCircularProgress");
                this.executingAction = value;
                this.DidChangeValue("displayCircularProgress");
                this.DidChangeValue("executingAction");
            }
        }

        [Export("hasValidSelection")]
        bool HasValidSelection
        {
            get => this.hasValidSelection;
            set
            {
                this.WillChangeValue("hasValidSelection");               
                this.hasValidSelection = value;
                this.DidChangeValue("hasValidSelection");
            }
        }

        [Export("lastUpdatedTime")]
        string LastUpdatedTime
        {
            get => this.lastUpdatedTime;
            set
            {
                this.WillChangeValue("lastUpdatedTime");
                this.lastUpdatedTime = value;
                this.DidChangeValue("lastUpdatedTime");
            }
        }

        [Export("loadingPrograms")]
        bool LoadingPrograms
        {
            get => this.loadingPrograms;
            set
            {
                this.WillChangeValue("loadingPrograms");
                // Same as ExecutingAction: the derived progress key must be notified here as well.
                this.WillChangeValue("displayCircularProgress");
                this.loadingPrograms = value;
                this.DidChangeValue("displayCircularProgress");
                this.DidChangeValue("loadingPrograms");
            }
        }

        [Export("programModels")]
        RemoteProgramModel[] ProgramModels
        {
            get => this.programModels;
            set
            {
                this.WillChangeValue("programModels");
                this.programModels = value;
                this.DidChangeValue("programModels");
            }
        }

        [Export("programsCount")]
        string ProgramsCount
        {
            get => this.programsCount;
            set
            {
                this.WillChangeValue("programsCount");
                this.programsCount = value;
                this.DidChangeValue("programsCount");
            }
        }

        [Export("searchValue")]
        string SearchValue
        {
            get => this.searchValue;
            set
            {
                this.WillChangeValue("searchValue");
                this.searchValue = value;
                // Restarting the timer means only the last keystroke within 250 ms triggers a
                // refilter; the timer handler then reads searchValue at that moment.
                this.timerHoverTimerInitialLoad.Stop();
                this.timerHoverTimerInitialLoad.Start();
                this.DidChangeValue("searchValue");
            }
        }

        [Export("selectedProgramIndexes")]
        NSIndexSet SelectedProgramIndexes
        {
            get => this.selectedProgramIndexes;
            set
            {
                this.WillChangeValue("selectedProgramIndexes");
                this.selectedProgramIndexes = value;
                // Selection changes from the table flow through this binding, so the uninstall
                // button's enabled state tracks the selection.
                this.SetControlStates();
                this.DidChangeValue("selectedProgramIndexes");
            }
        }

        [Export("supportOpen")]
        bool SupportOpen
        {
            get => this.supportOpen;
            set
            {
                this.WillChangeValue("supportOpen");
                this.supportOpen = value;
                this.DidChangeValue("supportOpen");
            }
        }

        [Export("visiblesCount")]
        string VisiblesCount
        {
            get => this.visiblesCount;
            set
            {
                this.WillChangeValue("visiblesCount");
                this.visiblesCount = value;
                this.DidChangeValue("visiblesCount");
            }
        }
        
        /// <summary>
        /// Re-read on each access from the current table state, so repeated enumerations within a
        /// dialog loop can differ if the selection changes.
        /// </summary>
        private IEnumerable<Business.RemoteProgram> SelectedPrograms => this.GetSelectedRemoteProgramList();
        
        //Outlet
        [Outlet] private ActionBar abActions { get; set; }
        [Outlet] private NSArrayController acPrograms { get; set; }
        [Outlet] private NSTableView tvPrograms { get; set; }
        [Outlet] private NSMenu tvProgramsMenu { get; set; }

        /// <summary>
        /// Disposes each designer-connected outlet and nulls it; afterwards nothing may touch the
        /// table, array controller, menu or action bar.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (this.acPrograms != null)
            {
                this.acPrograms.Dispose();
                this.acPrograms = null;
            }

            if (this.tvPrograms != null)
            {
                this.tvPrograms.Dispose();
                this.tvPrograms = null;
            }

            if (this.tvProgramsMenu != null)
            {
                this.tvProgramsMenu.Dispose();
                this.tvProgramsMenu = null;
            }

            if (this.abActions != null)
            {
                this.abActions.Dispose();
                this.abActions = null;
            }
        }

        //Actions
        [Action("butUninstallProgramClick:")]
        void ButtonUninstallProgramClick(NSObject sender)
        {
            ThreadManager.Invoke(this.UninstallPrograms, false, false);
        }

        [Action("mnuCaseSensitiveClick:")]
        void MenuCaseSensitive(NSObject sender)
        {
            // Flipping the property refilters the table through its setter; ValidateMenuItem
            // reflects the new state as the menu item's checkmark.
            this.CaseSensitive = !this.CaseSensitive;
        }
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.abActions.TranslatesAutoresizingMaskIntoConstraints = false;

            // The first action button starts the uninstall flow through uninstallbutton, although
            // its variable is named refreshButton.
            NSButton refreshButton = this.abActions.AddActionButton((sender, e) => this.uninstallbutton(), NSImage.ImageNamed(NSImageName.StopProgressTemplate), UIResources.butUninstallProgram);
            // The three bindings combine: AppKit ANDs "enabled" and "enabled2", so this button is
            // usable only when no fetch is running and exactly one program is selected, and it is
            // hidden while an uninstall runs.
            refreshButton.Bind(new NSString("enabled"), this, "loadingPrograms", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            refreshButton.Bind(new NSString("hidden"), this, "executingAction", ObjectHelper.NSDictionaryEmpty);
            refreshButton.Bind(new NSString("enabled2"), this, "hasValidSelection", ObjectHelper.NSDictionaryEmpty);
            
            NSButton openButton = this.abActions.AddActionButton((sender, e) => this.openconnection(), (NSImage)Resources.ConnectTemplate, UIResources.mnuOpenConnection);
            openButton.Bind(new NSString("enabled"), this, "supportOpen", ObjectHelper.NSDictionaryEmpty);

            NSButton closeButton = this.abActions.AddActionButton((sender, e) => this.ts_close(), (NSImage)Resources.DisconnectTemplate, UIResources.mnuClose);
            closeButton.Bind(new NSString("enabled"), this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);

            NSButton butrefresh = this.abActions.AddActionButton((sender, e) => this.refreshbutton(), NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);
            // The negate transformer disables refresh while loadingPrograms is true, which
            // prevents a second RunWorkerAsync on the busy loader.
            butrefresh.Bind(new NSString("enabled"), this, "loadingPrograms", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            butrefresh.Bind(new NSString("hidden"), this, "executingAction", ObjectHelper.NSDictionaryEmpty);

            TableViewExportHelper.AddTableViewExportMenus(this.tvProgramsMenu, this.tvPrograms);
            
            // Timer handlers are attached here rather than in the constructor; the timers are only
            // restarted from setters and menu callbacks, which need the loaded view.
            this.timerHoverTimer.Elapsed += this.TimerHoverTimer_Elapsed;
            this.timerHoverTimerInitialLoad.Elapsed += this.TimerHoverTimerInitialLoad_Elapsed;

            this.tvProgramsMenu.Delegate = new RemoteProgramMenuDelegate(this);
        }
        
        /// <summary>
        /// Requests cancellation only; each worker's DoWork still finishes its current remote call
        /// and then reports Cancelled, which makes the completion handlers skip updating the UI.
        /// </summary>
        public override void Disconnecting()
        {
            base.Disconnecting();

            if (this.backgroundLoader.IsBusy)
            {
                this.backgroundLoader.CancelAsync();
            }

            if (this.backgroundUninstaller.IsBusy)
            {
                this.backgroundUninstaller.CancelAsync();
            }
        }
        
        /// <summary>
        /// Used after a fetch completes: clears the table, warns when the fetched list is empty,
        /// and otherwise sorts by Name ascending before binding the filtered models.
        /// </summary>
        public void InitialLoadDataInControls(Business.RemoteProgram[] listPrograms)
        {
            if (listPrograms == null)
            {
                return;
            }

            this.DestroyProgramModels();

            // Checks the full fetched list, not the filtered argument, so the credentials warning
            // appears only when the host returned no programs at all.
            if (this.ListPrograms.Length == 0)
            {
                Kernel.UIService.ShowMessage(MsgResources.UnableToRetrieveProgramsCheckYourCredentials);
                this.SetControlStates();
                return;
            }

            // Sorting is applied on the array controller, so arrangedObjects (and the row indexes
            // used in GetSelectedRemoteProgramList) follow name order rather than fetch order.
            this.acPrograms.SortDescriptors = new[] {new NSSortDescriptor("Name", true)};
            
            List<RemoteProgramModel> lstModels = new List<RemoteProgramModel>();

            listPrograms.ForEach(row => lstModels.Add(new RemoteProgramModel(row)));
            this.ProgramModels = lstModels.ToArray();
        }

        public void Initialize(Business.Connection connection, string connectionName, string host, bool enableServerTextBox = true)
        {
            // Reading View forces the nib to load, so AwakeFromNib has run and the outlets exist
            // before DestroyProgramModels and SetControlStates use them.
            var _ = this.View;

            if (connection != null)
            {
                // Works on a prepared copy of the connection, so credential preparation does not
                // alter the caller's object; a null connection leaves Connection null.
                this.Connection = SessionToolManager.PrepareConnection(connection.Copy(), true);
                this.UserName = this.Connection.HostUserName;
                this.Domain = this.Connection.HostDomain;
                this.Password = StringUtils.ToSecureString(this.Connection.HostPassword);
            }
            else
            {
                this.Connection = null;
            }
            
            this.mainHost = host;
            this.mainName = connectionName;

            // Host and name fall back to each other, so a connection with only a name still gets a
            // host for the remote context and a window title.
            if (string.IsNullOrEmpty(this.mainHost)) this.mainHost = this.mainName;

            if (string.IsNullOrEmpty(this.mainName)) this.mainName = this.mainHost;

            this.Text = string.Concat(UIResources.FreEmbeddedRemoteProgramsTitle, this.mainName);

            this.DestroyProgramModels();

            this.SetControlStates();
        }

        /// <summary>
        /// Rebuilds the table from an already-fetched list without any remote call; used for
        /// refiltering and after local removals.
        /// </summary>
        public void LoadDataInControls(Business.RemoteProgram[] listPrograms)
        {
            this.DestroyProgramModels();

            List<RemoteProgramModel> lstModels = new List<RemoteProgramModel>();

            // A null argument would fail here; callers pass VisibleListPrograms, which returns an
            // empty array rather than null.
            listPrograms.ForEach(row => lstModels.Add(new RemoteProgramModel(row)));
            this.ProgramModels = lstModels.ToArray();

            this.SetDisplayCounts();
            this.SetControlStates();
        }

        /// <summary>
        /// Prepares the connection again on each refresh so that credentials gathered since the
        /// last run are picked up.
        /// </summary>
        public void RefreshData(bool async = true)
        {
            this.Connection = SessionToolManager.PrepareConnection(this.Connection, true);

            // Prepared tool credentials override the host credentials from Initialize only when a
            // user name was prepared; an empty one keeps the previous values.
            if (!string.IsNullOrEmpty(this.Connection.Tools.PreparedUserName))
            {
                this.UserName = this.Connection.Tools.PreparedUserName;
                this.Domain = this.Connection.Tools.PreparedDomain;
                this.Password = StringUtils.ToSecureString(this.Connection.Tools.PreparedPassword);
            }

            // Starts the background fetch and returns at once; the table is filled later in the
            // completion handler.
            this.RetrieveListPrograms();
            // The timestamp records when the refresh was requested, not when the list arrived.
            this.SetLastUpdatedTime();
            this.SetControlStates();
        }

        public void DelayedSetControlStates()
        {
            this.timerHoverTimer.Stop();
            this.timerHoverTimer.Start();
        }

        public override void SetControlStates()
        {
            this.SetControlStates(false);
        }
       
        /// <summary>
        /// Recomputes the bound flags; the uninstall button relies on HasValidSelection, which is
        /// true only for exactly one selected or right-clicked program.
        /// </summary>
        public void SetControlStates(bool ignoreClickedRow = false)
        {
            IEnumerable<Business.RemoteProgram> listSelectedPrograms = this.GetSelectedRemoteProgramList(ignoreClickedRow);
            
            this.HasValidSelection = listSelectedPrograms.Count() == 1;
            this.SupportOpen = Kernel.ConnectionTypeService.SupportOpen(this.Connection.ConnectionType, this.Connection.ConnectionSubType);
            this.CanCloseConnection = ConnectionManager.CanCloseConnection(this.Connection);
        }

        /// <summary>
        /// Runs on a worker thread; on failure the error is logged and, unless IsSilent, shown, and
        /// ListPrograms keeps its previous value (null before the first success).
        /// </summary>
        private void Background_DoWorkRetrieveListPrograms(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.ListPrograms = RemoteCommandManager.Execute<Business.RemoteProgram[], object>(this.Connection, Business.RemoteCommands.RemoteProgramGetList, this.GetConnectionContextForRemoteProgram(), null);
            }
            catch (Exception ex)
            {
                bool bLogIsEnabled = LogManager.LogSilentError(ex);
                if (!this.IsSilent)
                {
                    FormHelper.ShowError(string.Format(MsgResources.UnableToConnectToHostX, this.mainHost) + "\n\n" + ex.Message);
                }
            }

            // Cancellation is only checked after the remote call returns, so a cancelled fetch
            // still completes its request before reporting Cancelled.
            if (this.backgroundLoader.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        private void Background_RunWorkerCompletedRetrieveListPrograms(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled fetch leaves the table and flags as they were.
            if (e.Cancelled) return;

            this.LoadingPrograms = false;

            // A failed first fetch leaves ListPrograms null, so the table stays empty and counts
            // are not updated.
            if (this.ListPrograms == null)
            {
                return;
            }

            this.InitialLoadDataInControls(this.VisibleListPrograms);
            this.SetDisplayCounts();
            this.SetControlStates();
        }

        private void Background_DoWorkUninstallProgram(object sender, DoWorkEventArgs e)
        {
            // The program arrives via RunWorkerAsync's argument; exceptions from Execute propagate
            // and surface as e.Error in the completion handler.
            Business.RemoteProgram remoteProgram = e.Argument as Business.RemoteProgram;

            if (remoteProgram == null) return;

            // The remote return code is packed with the program so the completion handler knows
            // which entry to report on and remove.
            e.Result = new Tuple<uint, Business.RemoteProgram>(RemoteCommandManager.Execute<uint, string>(this.Connection, Business.RemoteCommands.RemoteProgramUninstall, this.GetConnectionContextForRemoteProgram(), remoteProgram.Name), remoteProgram);
        }

        /// <summary>
        /// Runs once per finished uninstall; it starts the next queued uninstall first, then
        /// reports this one's outcome.
        /// </summary>
        private void Background_CompletedUninstallProgram(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                this.pendingUninstalls.Clear();
                return;
            }

            this.ExecutingAction = false;

            if (this.pendingUninstalls.Count > 0)
            {
                // RunWorkerCompleted is raised after the worker is marked idle, so
                // UninstallProgram can start the next item directly; from here on
                // backgroundUninstaller.IsBusy means more uninstalls are still in progress.
                this.UninstallProgram(this.pendingUninstalls.Dequeue());
            }

            // Starting the next queued item happens before this early return, so a failed
            // uninstall does not stall the rest of the queue.
            if (e.Error != null)
            {
                LogManager.LogSilentError(e.Error);
                FormHelper.ShowError(MsgResources.UnableToUninstallProgram + "\n" + e.Error.Message);
                return;
            }

            Tuple<uint, Business.RemoteProgram> resultBg = e.Result as Tuple<uint, Business.RemoteProgram>;
            
            if (resultBg == null) return;

            // Return code 0 shows nothing; a nonzero code produces an error dialog naming the
            // program.
            this.DisplayMessageUninstallProgram(resultBg.Item1, MsgResources.UnableToUninstallProgram, resultBg.Item2.Name);

            // With auto-refresh, success triggers a full remote reload. Without it, or while more
            // uninstalls are pending, only the local copy is updated.
            if (this.AutoRefresh)
            {
                // Example: three programs queued with auto-refresh on; after the first and second,
                // IsBusy is true, so only local removal runs; after the third, IsBusy is false and
                // one remote reload happens.
                if (resultBg.Item1 == 0 && !this.backgroundUninstaller.IsBusy)
                {
                    this.RefreshData();
                }
            }

            if (!this.AutoRefresh || this.backgroundUninstaller.IsBusy)
            {
                if (resultBg.Item1 == 0)
                {
                    // Removes the uninstalled entry from the cached list so it disappears without
                    // refetching, then refilters and recounts.
                    List<Business.RemoteProgram> theList = this.ListPrograms.ToList();
                    theList.Remove(resultBg.Item2);
                    this.ListPrograms = theList.ToArray();
                    
                    this.RefreshDataWithoutBkg();
                }
            }
        }

        private void DestroyProgramModels()
        {
            // An empty array rather than null, so bindings and SetDisplayCounts can read its
            // Length safely.
            this.ProgramModels = new RemoteProgramModel[0];
        }

        /// <summary>
        /// Builds the per-call remote context from the current credentials, converting the
        /// SecureString password back to a plain string for the request.
        /// </summary>
        private Business.ConnectionContext GetConnectionContextForRemoteProgram()
        {
            return new Business.ConnectionContext
            {
                HostUsername = this.UserName,
                HostDomain = this.Domain,
                HostPassword = StringUtils.FromSecureString(this.Password),
                Host = this.mainHost,
            };
        }

        /// <summary>
        /// Returns the programs an action should apply to, preferring a right-clicked row over the
        /// selection when at most one row is selected.
        /// </summary>
        private IEnumerable<Business.RemoteProgram> GetSelectedRemoteProgramList(bool ignoreClickedRow = false)
        {
            List<Business.RemoteProgram> listSelectedRowPrograms = new List<Business.RemoteProgram>();

            var arrangedObjects = this.acPrograms.ArrangedObjects();

            if (arrangedObjects == null || arrangedObjects.Length == 0) return listSelectedRowPrograms;

            if (!ignoreClickedRow)
            {
                if (this.tvPrograms.ClickedRow > -1)
                {
                    if (this.acPrograms.SelectedObjects.Length < 2)
                    {
                        // ClickedRow indexes the arranged (sorted, filtered) objects, not the raw
                        // list. Example: one row selected and the user right-clicks row 5, so only
                        // row 5's program is returned.
                        RemoteProgramModel programModel = arrangedObjects[this.tvPrograms.ClickedRow] as RemoteProgramModel;
                        if (programModel != null)
                        {
                            listSelectedRowPrograms.Add(programModel.RemoteProgram);
                        }

                        // With two or more rows selected the right-click is ignored and the whole
                        // selection is returned, so a context menu acts on the multi-selection.
                        return listSelectedRowPrograms.ToArray();
                    }
                }
            }
            
            foreach (NSObject t in this.acPrograms.SelectedObjects)
            {
                RemoteProgramModel model = t as RemoteProgramModel;
                if (model != null)
                {
                    listSelectedRowPrograms.Add(model.RemoteProgram);
                }
            }

            return listSelectedRowPrograms.ToArray();
        }
        
        private void RetrieveListPrograms()
        {
            this.LoadingPrograms = true;
            this.backgroundLoader.RunWorkerAsync();
        }

        /// <summary>
        /// Example: 40 fetched programs with a filter showing 3 gives the total label with 40 and
        /// the visible label with 3; the singular program label is used only when exactly 1 was
        /// fetched.
        /// </summary>
        private void SetDisplayCounts()
        {
            if (this.ListPrograms == null)
            {
                this.ProgramsCount = 0.ToString() + @" " + UIResources.lblPrograms;
                this.VisiblesCount = 0.ToString() + @" " + UIResources.lblVisible;
                return;
            }

            // The total uses the fetched list while the visible count uses the bound models, so
            // both stay correct under a search filter.
            this.ProgramsCount = this.ListPrograms.Length.ToString() + @" " + (this.ListPrograms.Length == 1 ? UIResources.lblProgram : UIResources.lblPrograms);
            this.VisiblesCount = this.ProgramModels.Length.ToString() + @" " + UIResources.lblVisible;
        }

        private void RefreshDataWithoutBkg()
        {
            this.LoadDataInControls(this.VisibleListPrograms);
            this.SetDisplayCounts();
            this.SetControlStates();
        }

        private void SetLastUpdatedTime()
        {
            this.LastUpdatedTime = DateTime.Now.ToString(FormatManager.GetTimeFormat(true));
        }

        /// <summary>
        /// Filters the cached list by substring match on Name; a blank search returns the cached
        /// array itself, including programs with empty names, which any non-blank search excludes.
        /// </summary>
        private Business.RemoteProgram[] VisibleListPrograms
        {
            get
            {
                if (this.ListPrograms == null) return new Business.RemoteProgram[0];
                
                if (string.IsNullOrWhiteSpace(this.searchValue)) return this.ListPrograms;

                List<Business.RemoteProgram> listTmp = new List<Business.RemoteProgram>();

                foreach (Business.RemoteProgram row in this.ListPrograms)
                {
                    string title = row.Name;

                    if (!string.IsNullOrEmpty(title))
                    {
                        string searchValue = this.searchValue;
                        // Case-insensitive matching lowercases both sides. Example: search
                        // "office" matches "Microsoft Office" when insensitive, but not when
                        // CaseSensitive is on.
                        if (!this.CaseSensitive)
                        {
                            title = title.ToLower();
                            searchValue = searchValue.ToLower();
                        }

                        if (title.Contains(searchValue))
                        {
                            listTmp.Add(row);
                        }
                    }
                }

                return listTmp.ToArray();
            }
        }

        private void DisplayMessageUninstallProgram(uint errorCode, string errorMessage, string currentProgramName)
        {
            string errorExtra = null;

            // Return code 0 means success and produces no message; code 2 is shown as access
            // denied, and any other code as an unknown error with the number appended.
            if (errorCode != 0)
            {
                switch (errorCode)
                {
                    case 2:
                        errorExtra = MsgResources.AccessDenied;
                        break;
                    default:
                        errorExtra = MsgResources.UnknownError + @" (" + errorCode.ToString() + @")";
                        break;
                }
            }

            if (errorExtra != null)
            {
                FormHelper.ShowError(errorMessage + @" - " + currentProgramName + "\n" + errorExtra);
            }
        }

        /// <summary>
        /// Asks for confirmation per selected program and starts uninstalls; exceptions are logged
        /// silently rather than shown.
        /// </summary>
        private void UninstallPrograms()
        {
            try
            {
                // Starts in a prompting state; once the dialog returns TakeAll, the remaining
                // programs are uninstalled without further prompts, and KeepAll skips every
                // remaining one.
                var programsToUninstall = OverrideMessageAction.SelectAndRemember;
                foreach (var programToUninstall in this.SelectedPrograms)
                {
                    if (programsToUninstall != OverrideMessageAction.TakeAll)
                    {
                        if (programsToUninstall == OverrideMessageAction.KeepAll)
                            continue;

                        var message = new ImportOverrideConfirmationMessageViewController(
                            string.Format(MsgResources.DoYouReallyWantToUninstallX, programToUninstall.Name),
                            ImageResources.RibbonRemoteProgramLarge,
                            this.SelectedPrograms.Count() == 1
                        );

                        DialogHelper.RunSheetForController(message, this.View.Window);
                        programsToUninstall = message.Action;

                        // Keep skips only this program; Cancel abandons the rest, while uninstalls
                        // already started or queued continue.
                        if (programsToUninstall == OverrideMessageAction.Keep)
                            continue;

                        if (programsToUninstall == OverrideMessageAction.Cancel) 
                            return;
                    }

                    UninstallProgram(programToUninstall);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Sets ExecutingAction before queuing so the uninstall and refresh buttons hide even when
        /// the request only waits in the queue.
        /// </summary>
        private void UninstallProgram(Business.RemoteProgram remoteProgram)
        {
            this.ExecutingAction = true;

            if (this.backgroundUninstaller.IsBusy)
            {
                this.pendingUninstalls.Enqueue(remoteProgram);
                return;
            }

            this.backgroundUninstaller.RunWorkerAsync(remoteProgram);
        }

        #region MenuValidate
        [Export("validateMenuItem:")]
        bool ValidateMenuItem(NSMenuItem menuItem)
        {
            // The case-sensitivity item is recognised by its localized title and gets a checkmark
            // that mirrors the current setting.
            if (menuItem.Title == UIResources.mnuCaseSensitive)
            {
                menuItem.State = this.CaseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;
            }

            // Every menu item validated here is disabled while a fetch is in progress.
            return !this.LoadingPrograms;
        }
        #endregion
        
        /// <summary>
        /// Keeps the button states in line with the table's context menu, which changes the row
        /// GetSelectedRemoteProgramList treats as clicked.
        /// </summary>
        private class RemoteProgramMenuDelegate : NSMenuDelegate
        {
            readonly EmbeddedRemoteProgramsViewController parent;

            public RemoteProgramMenuDelegate(EmbeddedRemoteProgramsViewController parent)
            {
                this.parent = parent;
            }

            public override void MenuDidClose(NSMenu menu)
            {
                // On close the refresh goes through the 250 ms debounce timer instead of running
                // immediately.
                this.parent.DelayedSetControlStates();
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void MenuWillOpen(NSMenu menu)
            {
                // Recomputes when the menu opens so the states reflect the right-clicked row.
                this.parent.SetControlStates();
            }
        }

        #region Actions Event

        private void openconnection()
        {
            // Brings an already open session to the front when possible; otherwise opens a new
            // one.
            if (ConnectionManager.CanFocusConnection(this.Connection))
            {
                ConnectionManager.FocusConnection(this.Connection);
            }
            else
            {
                var result = ConnectionManager.OpenConnection(this.Connection, new OpenConnectionParameter());
            }
        }

        private void ts_close()
        {
            if (ConnectionManager.CanCloseConnection(this.Connection))
            {
                ConnectionManager.CloseConnection(this.Connection);
            }
        }

        private void refreshbutton()
        {
            this.RefreshData(true);
        }

        private void uninstallbutton()
        {
            ThreadManager.Invoke(this.UninstallPrograms, false, false);
        }

        #endregion

        #region Timer
        /// <summary>
        /// System.Timers.Timer fires on a thread-pool thread, so the handler stops the
        /// auto-resetting timer to make it one-shot and marshals SetControlStates onto the UI
        /// thread.
        /// </summary>
        private void TimerHoverTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.timerHoverTimer.Stop();
            Kernel.UIService.Invoke(() => this.SetControlStates());
        }

        private void TimerHoverTimerInitialLoad_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.timerHoverTimerInitialLoad.Stop();

            // Skips refiltering while a fetch runs, since its completion handler loads the table
            // and would replace this work anyway.
            if (this.backgroundLoader.IsBusy) return;

            // Filtering reads the current searchValue here, so only the text present 250 ms after
            // the last keystroke is applied.
            Kernel.UIService.Invoke(() => this.LoadDataInControls(this.VisibleListPrograms));
        }


        #endregion
    }
}
