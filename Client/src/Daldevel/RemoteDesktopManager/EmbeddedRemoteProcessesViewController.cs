/*
 * Shows the processes running on a connection's remote host in a sortable, filterable table and
 * lets the user terminate them, open the connection or close it. A BackgroundWorker fetches the
 * process list into m_RemoteProcesses. GetFilteredData narrows that list by the search text, and
 * the result is wrapped in RemoteProcessModel objects exported as processModels for the bound
 * array controller. The exported properties raise key-value change notifications so that the
 * action bar buttons and labels bound in AwakeFromNib follow the controller's state. Two 250 ms
 * timers debounce filtering and control-state updates, then marshal the work back through
 * Kernel.UIService.Invoke.
 */
using Client.Scaffolds;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Timers;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Foundation;
using Client;
using Client.Controls;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedRemoteProcessesViewController")]
	public class EmbeddedRemoteProcessesViewController : BaseEmbeddedViewController
	{
        #region Members

	    /// <summary>
	    /// Runs the remote process-list query off the UI thread. DoWork fills m_RemoteProcesses,
	    /// and RunWorkerCompleted pushes the result into the table.
	    /// </summary>
	    private readonly BackgroundWorker m_BgLoader = new BackgroundWorker();
	    /// <summary>
	    /// Debounces SetControlStates after the context menu closes. Each Stop/Start restarts the
	    /// 250 ms countdown, and the Elapsed handler stops the timer, so it fires once per burst.
	    /// </summary>
	    private readonly System.Timers.Timer m_ActionDelayTimer = new System.Timers.Timer(250);
	    /// <summary>
	    /// Debounces filtering while the user types. If "a", "ab" and "abc" are entered within 250
	    /// ms of each other, only one filter pass runs, 250 ms after the last keystroke.
	    /// </summary>
	    private readonly System.Timers.Timer m_Filter_DelayTimer = new System.Timers.Timer(250);

	    private bool m_AutoRefresh = true;
	    private bool m_CanCloseConnection;
	    private bool m_CaseSensitive;
	    private string m_ConnectionName;
	    private bool m_HasSelection;
	    private string m_Hostname;
	    private string m_LastUpdatedTime;
	    private bool m_LoadingProcesses;
	    /// <summary>
	    /// Rows currently shown, which is the filtered subset wrapped as models. The array
	    /// controller reads this through the processModels export.
	    /// </summary>
	    private RemoteProcessModel[] m_ProcessModels;
	    /// <summary>
	    /// Full, unfiltered list from the last successful load; it stays null until a load
	    /// succeeds. Filtering always starts from this array, so clearing the search restores every
	    /// row without a new remote call.
	    /// </summary>
	    private RemoteProcess[] m_RemoteProcesses;
        private string m_ProcessesCount;
	    private string m_SearchValue;
	    private NSIndexSet m_SelectedProcessIndexes;
	    private string m_Username;
        private string m_VisiblesCount;
	    private bool m_SupportOpen;
        #endregion

        /// <summary>
        /// Casts the base view to the concrete view type; the cast throws if the loaded view is of
        /// another type.
        /// </summary>
        public EmbeddedRemoteProcessesView View => (EmbeddedRemoteProcessesView)base.View;

        #region Outlets

        [Outlet]
        private ActionBar abActions { get; set; }

        [Outlet]
        private NSArrayController acProcesses { get; set; }

        [Outlet]
        private NSTableView tvProcesses { get; set; }

        [Outlet]
        private NSMenu tvProcessesMenu { get; set; }

        /// <summary>
        /// Disposes each designer-connected outlet that is set and nulls it, so a second call does
        /// nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acProcesses != null)
            {
                acProcesses.Dispose();
                acProcesses = null;
            }

            if (tvProcesses != null)
            {
                tvProcesses.Dispose();
                tvProcesses = null;
            }

            if (tvProcessesMenu != null)
            {
                tvProcessesMenu.Dispose();
                tvProcessesMenu = null;
            }

            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }
        }
        #endregion

        #region Properties

        protected string Domain { get; set; }
        /// <summary>
        /// Host password kept as a SecureString. GetConnectionContext converts it back to plain
        /// text for each remote command.
        /// </summary>
        protected SecureString Password { get; set; }
        protected string UserName { get; set; }
        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public EmbeddedRemoteProcessesViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// The worker must be configured before RefreshData, because RefreshData starts the worker
        /// immediately. Without WorkerSupportsCancellation, CancelAsync in Disconnecting would
        /// throw.
        /// </summary>
        public EmbeddedRemoteProcessesViewController(Connection connection) : base(AppkitConstants.EmbeddedRemoteProcessesViewController)
		{
		    Connection = connection;

            m_BgLoader.WorkerSupportsCancellation = true;
            m_BgLoader.DoWork += M_BgLoader_DoWork;
            m_BgLoader.RunWorkerCompleted += M_BgLoader_RunWorkerCompleted;

            Initialize (connection, connection.NameExpanded, connection.Host, false);
            RefreshData(true);
        }
		
        #endregion

        #region Actions
        [Action ("butTerminateProcessClick:")]
	    private void ButTerminateProcessClick(NSObject sender)
	    {
	        TerminateProcesses();
	    }

	    [Action ("mnuCaseSensitiveClick:")]
	    private void mnuCaseSensitiveClick(NSObject sender)
	    {
	        // Goes through the property so the checkmark binding is notified and the rows are
	        // refiltered.
	        CaseSensitive = !CaseSensitive;
        }
	    #endregion

        public bool IsSilent { get; set; }


	    #region Binding VM

        #region Binding Model


        /// <summary>
        /// Each exported property wraps its assignment in
        /// WillChangeValueForKey/DidChangeValueForKey with the same key as the Export attribute.
        /// Cocoa bindings only see the new value through these notifications, and renaming a key
        /// breaks every Bind call that uses the old string.
        /// </summary>
        [Export("autoRefresh")]
        private bool AutoRefresh
        {
            get { return m_AutoRefresh; }
            set
            {
                WillChangeValueForKey("autoRefresh");
                m_AutoRefresh = value;
                DidChangeValueForKey("autoRefresh");
            }
        }

        [Export ("canCloseConnection")]
	    bool _canCloseConnection		
		{
			get { return m_CanCloseConnection; }
			set
			{
                WillChangeValueForKey("canCloseConnection");
                m_CanCloseConnection = value;
                DidChangeValueForKey("canCloseConnection");
            }
        }

	    [Export("caseSensitive")]
	    private bool CaseSensitive
	    {
	        get { return m_CaseSensitive; }
	        set
	        {
                WillChangeValueForKey("caseSensitive");
                m_CaseSensitive = value;
                // Refilters straight away from the cached list, but only when no load is running;
                // while a load runs, its completion handler applies the new case setting.
                if (!m_BgLoader.IsBusy)
                {
                    LoadDataInControls(GetFilteredData());
                }
                DidChangeValueForKey("caseSensitive");
            }
        }

	    [Export ("hasSelection")]
		bool _hasSelection		
		{
			get { return m_HasSelection; }
			set
			{
                WillChangeValueForKey("hasSelection");
                m_HasSelection = value;
                DidChangeValueForKey("hasSelection");
            }
        }

	    [Export("lastUpdatedTime")]
	    string _lastUpdatedTime	
		{
			get { return m_LastUpdatedTime; }
			set
			{
                WillChangeValueForKey("lastUpdatedTime");
                m_LastUpdatedTime = value;
                DidChangeValueForKey("lastUpdatedTime");
            }
        }

        [Export ("loadingProcesses")]
		bool _loadingProcesses		
		{
			get { return m_LoadingProcesses; }
			set
			{
                WillChangeValueForKey("loadingProcesses");
                m_LoadingProcesses = value;
                DidChangeValueForKey("loadingProcesses");
            }
        }
        
        [Export("processModels")]
        RemoteProcessModel[] _processModels
        {
            get { return m_ProcessModels; }
            set
            {
                WillChangeValueForKey("processModels");
                m_ProcessModels = value;
                DidChangeValueForKey("processModels");
            }
        }

	    [Export("processesCount")]
	    string _processesCount
	    {
			get { return m_ProcessesCount; }
			set
			{
                WillChangeValueForKey("processesCount");
                m_ProcessesCount = value;
                DidChangeValueForKey("processesCount");
            }
        }

        [Export("searchValue")]
	    string SearchValue
	    {
			get { return m_SearchValue; }
	        set
	        {
	            WillChangeValueForKey("searchValue");
	            
                m_SearchValue = value;
	            // Restarting the timer instead of filtering here keeps every keystroke from
	            // rebuilding the table. The actual filtering happens in
	            // M_Filter_DelayTimer_Elapsed.
	            m_Filter_DelayTimer.Stop();
	            m_Filter_DelayTimer.Start();

                DidChangeValueForKey("searchValue");
            }
        }

	    [Export ("selectedProcessIndexes")]
	    NSIndexSet _selectedProcessIndexes		
		{
			get { return m_SelectedProcessIndexes; }
			set
			{
                WillChangeValueForKey("selectedProcessIndexes");
                m_SelectedProcessIndexes = value;
                // A selection change in the table recomputes hasSelection, which shows or hides
                // the terminate button.
                SetControlStates();
                DidChangeValueForKey("selectedProcessIndexes");
            }
        }

        /// <summary>
        /// Recomputed on every read, so each access reflects the current selection or clicked row.
        /// </summary>
        private IEnumerable<RemoteProcess> _selectedRemoteProcesses => GetSelectedRemoteProcesses();

        [Export ("supportOpen")]
	    bool SupportOpen		
		{
			get { return m_SupportOpen; }
			set
			{
                WillChangeValueForKey("supportOpen");
                m_SupportOpen = value;
                DidChangeValueForKey("supportOpen");
            }
        }

        [Export("visiblesCount")]
	    string _visiblesCount
	    {
			get { return m_VisiblesCount; }
			set
			{
                WillChangeValueForKey("visiblesCount");
                m_VisiblesCount = value;
                DidChangeValueForKey("visiblesCount");
            }
        }
        #endregion
        #endregion
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            abActions.TranslatesAutoresizingMaskIntoConstraints = false;

            NSButton but = abActions.AddActionButton(new EventHandler(cb_TerminateProcessClick), Resources.StopServiceTemplate, UIResources.butTerminateProcess);
            // Disables terminate while a load is in progress.
            but.Bind(new NSString("enabled"), this, "loadingProcesses", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            // The terminate button is bound to hasSelection through hidden, with the negate transformer.
            but.Bind(new NSString("hidden"), this, "hasSelection", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));


            // Open, close and refresh buttons are enabled by supportOpen, canCloseConnection and
            // the negated loadingProcesses. These values are set in SetControlStates and in the
            // loader.
            abActions.AddActionButton(open_Action, Resources.ConnectTemplate, UIResources.mnuOpenConnection).Bind(new NSString("enabled"), this, "supportOpen", ObjectHelper.NSDictionaryEmpty);
            abActions.AddActionButton(close_Action, Resources.DisconnectTemplate, UIResources.mnuClose).Bind(new NSString("enabled"), this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);
            abActions.AddActionButton(refresh_Action, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh).Bind(new NSString("enabled"), this, "loadingProcesses", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            TableViewExportHelper.AddTableViewExportMenus(tvProcessesMenu, tvProcesses);



            // Both timers raise Elapsed on a thread-pool thread, so their handlers must marshal UI
            // work back through Kernel.UIService.Invoke.
            m_ActionDelayTimer.Elapsed += M_TimerTick;
	        m_Filter_DelayTimer.Elapsed += M_Filter_DelayTimer_Elapsed;

            // The menu delegate refreshes the control states around the context menu, because the
            // clicked row changes which processes count as selected.
            tvProcessesMenu.Delegate = new delegate_menuEvent(this);


        }


        public override void Disconnecting()
        {
            base.Disconnecting();

            // Only sets the cancellation flag. The remote call in DoWork still runs to its end,
            // and the completion handler then skips loading the rows.
            if (m_BgLoader.IsBusy)
            {
                m_BgLoader.CancelAsync();
            }
        }

        #region Public Methods


        /// <summary>
        /// Runs at the end of a background load. It clears the rows, warns about credentials when
        /// the host returned no processes at all, and otherwise sorts by name and rebuilds the
        /// models from the given list. The counts are left to the caller.
        /// </summary>
        public void InitialLoadDataInControls(RemoteProcess[] listProcesses)
        {
            if (listProcesses == null || m_RemoteProcesses == null)
            {
                return;
            }

            LoadDataInControlsInit();

            // Tests the unfiltered list, so a search that matches nothing does not raise the
            // credentials warning.
            if (m_RemoteProcesses.Length == 0)
            {
                Kernel.UIService.ShowMessage(MsgResources.UnableToRetrieveProcessesCheckYourCredentials);
                SetControlStates();
                return;
            }

            // Sorts ascending by the model's RemoteProcess.Name key path. The sort is applied by
            // the array controller, not in the arrays built here.
            this.acProcesses.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("RemoteProcess.Name", true) };
            List<RemoteProcessModel> modelList = new List<RemoteProcessModel>();
            listProcesses.ForEach((cProcess) =>
            {
                modelList.Add(new RemoteProcessModel(cProcess));
            });

	        _processModels = modelList.ToArray();
        }

        /// <summary>
        /// Prepares a copy of the connection and takes its host credentials. It settles the host
        /// and display name, sets the title and clears the rows, but loads nothing by itself.
        /// </summary>
        public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
        {
			EmbeddedRemoteProcessesView view = View;
            if (connection != null)
            {
                // Works on a copy, so preparing and storing credentials does not change the
                // caller's connection object.
                Connection = SessionToolManager.PrepareConnection(connection.Copy(), true);

                UserName = Connection.HostUserName;
                Domain = Connection.HostDomain;
                Password = Connection.HostPassword.ToSecureString();
            }
            else
            {
                Connection = null;
            }

            m_Hostname = host;
            m_ConnectionName = connectionName;

            // The host and the connection name fill in for each other. For example, a host of ""
            // and a name of "srv1" leave both as "srv1".
            if (string.IsNullOrEmpty(m_Hostname))
            {
                m_Hostname = m_ConnectionName;
            }

            if (string.IsNullOrEmpty(m_ConnectionName))
            {
                m_ConnectionName = m_Hostname;
            }

            Text = UIResources.FreEmbeddedRemoteProcessesTitle + m_ConnectionName;
            
            LoadDataInControlsInit();


            SetControlStates();

        }

        /// <summary>
        /// Synchronously replaces the rows with models for the given processes, then updates the
        /// counts and the button states.
        /// </summary>
        public void LoadDataInControls(RemoteProcess[] listProcesses)
        {
            LoadDataInControlsInit();

            List<RemoteProcessModel> modelList = new List<RemoteProcessModel>();
            listProcesses.ForEach((cProcess) =>
            {
                modelList.Add(new RemoteProcessModel(cProcess));
            });

            _processModels = modelList.ToArray();

            LoadDataInControlsEnd();

            SetControlStates();
        }

	    /// <summary>
	    /// Prepared tool credentials override the host credentials only when a prepared user name
	    /// exists. Otherwise the values set in Initialize stay in use.
	    /// </summary>
	    public void RefreshData(bool @async = true)
        {
            Connection = SessionToolManager.PrepareConnection(Connection, true);
            if (!string.IsNullOrEmpty(Connection.Tools.PreparedUserName))
            {
                UserName = Connection.Tools.PreparedUserName;
                Domain = Connection.Tools.PreparedDomain;
                Password = Connection.Tools.PreparedPassword.ToSecureString();
            }

            GetProcess();
            // The time is stamped when the load starts, not when the rows arrive.
            GetTime();
            SetControlStates();
        }

        /// <summary>
        /// Restarts the 250 ms action timer, so several calls in quick succession lead to one
        /// SetControlStates.
        /// </summary>
        public void DelayedSetControlStates()
        {
            m_ActionDelayTimer.Stop();
            m_ActionDelayTimer.Start();
        }

        public override void SetControlStates()
        {
            SetControlStates(false);
	    }

        
	    /// <summary>
	    /// Pass true to count only the table selection and ignore a right-clicked row. hasSelection
	    /// is true when at least one process resolves, and it controls whether the terminate button
	    /// is hidden.
	    /// </summary>
	    public void SetControlStates(bool ignoreClickedRow = false)
        {
            IEnumerable<RemoteProcess> remoteProcesses = GetSelectedRemoteProcesses(ignoreClickedRow);
            _hasSelection = remoteProcesses.Count() > 0;
            SupportOpen = Kernel.ConnectionTypeService.SupportOpen(Connection.ConnectionType, Connection.ConnectionSubType);
            _canCloseConnection = ConnectionManager.CanCloseConnection(Connection);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs on the worker thread. On failure the error is logged and, unless IsSilent is set,
        /// shown to the user. m_RemoteProcesses then keeps its previous value, which is null on the
        /// first load.
        /// </summary>
        private void M_BgLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                m_RemoteProcesses = RemoteCommandManager.Execute<RemoteProcess[], object>(Connection, RemoteCommands.RemoteProcessGetList, GetConnectionContext(), null);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                if (!IsSilent)
                    UIManager.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, m_Hostname) + ": " + ex.Message);
            }

            // The flag is checked only after the remote call returns. Setting e.Cancel makes
            // RunWorkerCompleted report Cancelled, and that skips updating the rows.
            if (m_BgLoader.CancellationPending)
            {
                e.Cancel = true;
            }
        }
        
        private void M_BgLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On cancellation only loadingProcesses is cleared, so the refresh and terminate
            // buttons are enabled again while the rows stay untouched.
            _loadingProcesses = false;
            if (!e.Cancelled)
            {

                // Stays null when every load so far has failed. The rows and counts are then left
                // as they are.
                if (m_RemoteProcesses == null)
                {
                    return;
                }

                // Applies the current search and case setting to the freshly loaded list before it
                // is shown.
                InitialLoadDataInControls(GetFilteredData());
                
                LoadDataInControlsEnd();
                
                SetControlStates();
            }
        }

        /// <summary>
        /// Assigns an empty array rather than null, so bound controls and the visible-count code
        /// always find an array.
        /// </summary>
        private void LoadDataInControlsInit()
        {
            _processModels = new RemoteProcessModel[0];
        }
        
        /// <summary>
        /// Builds a new context for each remote command, carrying the current credentials and
        /// m_Hostname.
        /// </summary>
        private ConnectionContext GetConnectionContext()
        {
            return new ConnectionContext()
            {
                HostUsername = UserName,
                HostDomain = Domain,
                HostPassword = Password.FromSecureString(),
                Host = m_Hostname
            };
        }

        /// <summary>
        /// Resolves the processes to act on from the arranged rows. Returns an empty list when the
        /// controller has no rows.
        /// </summary>
        private IEnumerable<RemoteProcess> GetSelectedRemoteProcesses(bool ignoreClickedRow = false)
        {
            List<RemoteProcess> remoteProcesses = new List<RemoteProcess>();

            if (acProcesses.ArrangedObjects() == null)
            {
                return remoteProcesses;
            }

            object[] arranged = acProcesses.ArrangedObjects();

            if (arranged.Length == 0)
            {
                return remoteProcesses;
            }


            // A right-clicked row takes precedence unless two or more rows are selected. With row
            // 3 right-clicked and one other row selected, only row 3's process is used; with rows
            // 1 and 2 selected, both are used.
            if (!ignoreClickedRow && tvProcesses.ClickedRow > -1 && acProcesses.SelectedObjects.Length < 2)
			{
                var item = arranged[(long)tvProcesses.ClickedRow] as RemoteProcessModel;
                if (item != null)
                {
                    remoteProcesses.Add(item.RemoteProcess);
                }
			}
			else
            {
                foreach (NSObject selected in acProcesses.SelectedObjects)
                {
                    var item = selected as RemoteProcessModel;
                    if (item != null)
                    {
                        remoteProcesses.Add(item.RemoteProcess);
                    }
                }
            }

            return remoteProcesses.ToArray();
        }
        
        /// <summary>
        /// Sets loadingProcesses first, so the bound buttons disable before the worker starts.
        /// </summary>
        private void GetProcess()
        {
            _loadingProcesses = true;
            m_BgLoader.RunWorkerAsync();
        }

        /// <summary>
        /// Fills the two bound count labels. Both read 0 when nothing has loaded yet.
        /// </summary>
        private void LoadDataInControlsEnd()
        {
            if (m_RemoteProcesses == null)
            {
                _processesCount = 0 + " " + UIResources.lblProcesses;
                _visiblesCount = 0 + " " + UIResources.lblVisible;
            }
            else
            {
                // The total comes from the unfiltered list and the visible count from the shown
                // models. The plural label is used only for more than one process, so 5 gives "5 "
                // plus lblProcesses and 1 gives "1 " plus lblProcess.
                _processesCount = m_RemoteProcesses.Length + " " + ((m_RemoteProcesses.Length > 1) ? UIResources.lblProcesses : UIResources.lblProcess);
                _visiblesCount = _processModels.Length + " " + UIResources.lblVisible;
            }
        }

        private void ReloadFilteredData()
        {
            LoadDataInControls(GetFilteredData());
            LoadDataInControlsEnd();
            SetControlStates();
        }

        /// <summary>
        /// Stopping first turns the auto-resetting timer into a one-shot. The filtering is skipped
        /// while a load runs, because the load's completion handler filters anyway.
        /// </summary>
        private void M_Filter_DelayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_Filter_DelayTimer.Stop();

            if (!m_BgLoader.IsBusy)
            {
                Kernel.UIService.Invoke(new Action(() => {
                    LoadDataInControls(GetFilteredData());
                }));
            }
        }

	    private void GetTime()
        {
            _lastUpdatedTime = DateTime.Now.ToString(FormatManager.GetTimeFormat(true));
        }

        /// <summary>
        /// Returns an empty array before the first successful load, and the cached array itself
        /// when the search is blank or whitespace. Processes without a name are excluded once a
        /// search is active.
        /// </summary>
        private RemoteProcess[] GetFilteredData()
        {
            if (m_RemoteProcesses == null)
            {
                return new RemoteProcess[0];
            }

            if (string.IsNullOrWhiteSpace(m_SearchValue))
            {
                return m_RemoteProcesses;
            }

            var m_Filtered = new List<RemoteProcess>();

            foreach (RemoteProcess process in m_RemoteProcesses)
            {
                string procname = process.Name;

                if (!string.IsNullOrEmpty(procname))
                {
                    string search = m_SearchValue;
                    // Without case sensitivity, both sides are lowercased before the substring
                    // test. For example, "Backup" matches "ack", but with case sensitivity on,
                    // "Ack" does not match it.
                    if (!m_CaseSensitive)
                    {
                        procname = procname.ToLower();
                        search = search.ToLower();
                    }
                    if (procname.Contains(search))
                    {
                        m_Filtered.Add(process);
                    }
                }
                
            }
            return m_Filtered.ToArray();
        }

        /// <summary>
        /// A return value of 0 means success and shows nothing. A value of 2 maps to the
        /// access-denied text, and any other value, for example 5, shows the unknown-error text
        /// followed by " (5)".
        /// </summary>
        private void ShowMessageError(uint retValue, string groupDesc, string errorDesc)
        {
            string msg = null;
            if (retValue != 0)
            {
                switch (retValue)
                {
                    case 2:
                        msg = MsgResources.AccessDenied;
                        break;
                    default:
                        msg = MsgResources.UnknownError + " (" + retValue.ToString() + ")";
                        break;
                }
            }

            if (msg != null)
            {
                UIManager.ShowWarningMessage(groupDesc + " '" + errorDesc + "': " + msg);
            }
        }

        /// <summary>
        /// Asks for confirmation and terminates each selected process in turn, remembering those
        /// that ended with a zero return value. It then either reloads from the host or removes the
        /// terminated processes from the cached list.
        /// </summary>
        private void TerminateProcesses()
        {
            var processes = new List<RemoteProcess>();
            try
            {
                OverrideMessageAction action = OverrideMessageAction.None;
                
                foreach (var process in _selectedRemoteProcesses)
                {
                    // The dialog's choice carries over to later processes. All stops further
                    // prompts and terminates the rest, SkipAll skips the rest, Skip skips only
                    // this process, and Cancel leaves the method.
                    if (action != OverrideMessageAction.All)
                    {
                        if (action == OverrideMessageAction.SkipAll)
                        {
                            continue;
                        }

                        // The last argument is true when only one process is selected.
                        var ret = new ImportOverrideConfirmationMessageViewController(
                            string.Format(
                                MsgResources.DoYouReallyWantToTerminateTheProcessX,
                                process.Name), ImageResources.RibbonRemoteProcessLarge,
                            _selectedRemoteProcesses.Count() == 1);


                        DialogResult queryResult = DialogHelper.RunSheetForController(ret, View.Window);
                        action = ret.Action;
                        switch (action)
                        {
                            case OverrideMessageAction.Skip:
                                continue;
                            case OverrideMessageAction.Cancel:
                                return;
                        }
                    }


                    // The process ID is sent as an invariant-culture string, so the format does
                    // not depend on the user's locale.
                    uint retValue = RemoteCommandManager.Execute<uint, string>(Connection, RemoteCommands.RemoteProcessTerminate, GetConnectionContext(), process.ProcessId.ToString(CultureInfo.InvariantCulture));
                    
                    ShowMessageError(retValue, MsgResources.UnableToTerminateProcess, process.Name);

                    if (retValue == 0u)
                    {
                        processes.Add(process);
                    }
                }


                // An asynchronous reload only starts when at least one termination succeeded.
                if (AutoRefresh)
                {
                    if (processes.Count > 0)
                    {
                        RefreshData(true);
                    }
                }
            }
            catch (Exception e)
            {
                bool ret = LogManager.LogSilentError(e, true);
                if (!IsSilent)
                    UIManager.ShowWarningMessage(MsgResources.UnableToTerminateProcess + ": " + e.Message);
            }
            finally
            {
                // Also runs after Cancel or an exception. With auto-refresh off, processes that
                // were already terminated are removed from the cache and the table is refiltered
                // without a remote call.
                if (!AutoRefresh && m_RemoteProcesses != null)
                {
                    m_RemoteProcesses = m_RemoteProcesses.Except(processes).ToArray();
                    ReloadFilteredData();
                }
            }

        }
        
        /// <summary>
        /// The case-sensitive menu item is found by its localized title and gets a checkmark that
        /// mirrors CaseSensitive.
        /// </summary>
        [Export("validateMenuItem:")]
        bool ValidateMenuItem(NSMenuItem aMenuItem)
        {
            if (aMenuItem.Title == UIResources.mnuCaseSensitive)
			    aMenuItem.State = CaseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;

            // Every menu item validated here is disabled while a load is in progress.
            return !m_LoadingProcesses;
        }
        #endregion

        private void close_Action(object sender, EventArgs e)
        {
            if (ConnectionManager.CanCloseConnection(Connection))
            {
                ConnectionManager.CloseConnection(Connection);
            }
        }

        /// <summary>
        /// Brings an already open connection to the front when possible. Otherwise it opens the
        /// connection.
        /// </summary>
        private void open_Action(object sender, EventArgs e)
        {
            if (ConnectionManager.CanFocusConnection(Connection))
            {
                ConnectionManager.FocusConnection(Connection);
            }
            else
            {
                ConnectionResult ret = ConnectionManager.OpenConnection(Connection);
            }
        }

        private void refresh_Action(object sender, EventArgs e)
        {
            RefreshData();
        }

        

        private void cb_TerminateProcessClick(object sender, EventArgs e)
        {
            TerminateProcesses();
        }

        
        #region timer
        
        /// <summary>
        /// Runs on a thread-pool thread. SetControlStates reads table and controller state, so it
        /// is marshalled to the UI thread.
        /// </summary>
        private void M_TimerTick(object sender, ElapsedEventArgs e)
        {
            m_ActionDelayTimer.Stop();
            
            Kernel.UIService.Invoke(new Action(() =>
            {
                SetControlStates();
            }));
	    }

        #endregion

        /// <summary>
        /// Keeps the button states in step with the table's context menu through the controller
        /// reference it holds.
        /// </summary>
        private class delegate_menuEvent : NSMenuDelegate
        {
            private readonly EmbeddedRemoteProcessesViewController m_Controller;

            public delegate_menuEvent(EmbeddedRemoteProcessesViewController controller)
            {
                m_Controller = controller;
            }

            /// <summary>
            /// Reevaluates the selection after the 250 ms action delay instead of inside the close
            /// callback.
            /// </summary>
            public override void MenuDidClose(NSMenu menu)
            {
                m_Controller.DelayedSetControlStates();
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            /// <summary>
            /// Computes the states with the clicked row counted, so the menu acts on the row that
            /// was right-clicked.
            /// </summary>
            public override void MenuWillOpen(NSMenu menu)
            {
                m_Controller.SetControlStates(false);
            }
        }
    }
}
