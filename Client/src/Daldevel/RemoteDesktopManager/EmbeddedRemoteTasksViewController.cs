/*
 * Lists the scheduled tasks of one remote host in an embedded Cocoa view and lets the user create,
 * edit and delete them. A BackgroundWorker runs the remote list command and stores the raw result
 * in _tasks. GetAllTasks then filters that cache by the hide-built-in flag and the search text,
 * and the result becomes taskModels, which the array controller and table display. Exported
 * properties wrap every change in WillChangeValue/DidChangeValue so the action bar bindings made
 * in AwakeFromNib follow the loading and selection state. Each create, edit or delete builds a
 * ConnectionContext from the stored credentials and ends with RefreshData, which fetches the list
 * again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Security.Principal;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

using AppKit;

using Client;
using Client.Controls;
using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Security;
using Daldevel.Utils;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registers the class with the Objective-C runtime under this name, so the nib and native code
    /// can create and find it.
    /// </summary>
    [Foundation.Register("EmbeddedRemoteTasksViewController")]
    public class EmbeddedRemoteTasksViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Used when the runtime wraps an existing native object; it attaches no worker handlers
        /// and sets no connection.
        /// </summary>
        public EmbeddedRemoteTasksViewController(IntPtr handle) : base(handle)
        {

        }

        /// <summary>
        /// The worker handlers must be attached before RefreshData, because RefreshData calls
        /// Retrieve, which starts the worker at once. Initialize must run first too, because
        /// RefreshData reads the Connection and the credentials that Initialize sets.
        /// </summary>
        public EmbeddedRemoteTasksViewController(Connection connection) : base("EmbeddedRemoteTasksViewController")
        {
            this.Connection = connection;

            _bwMainThread.WorkerSupportsCancellation = true;
            _bwMainThread.DoWork += _bwMainThread_DoWork;
            _bwMainThread.RunWorkerCompleted += _bwMainThread_RunWorkerCompleted;

            this.Initialize(connection, connection.NameExpanded, connection.Host, false);
            this.RefreshData();
        }

        #region Outlets

        [Outlet]
        private ActionBar abActions { get; set; }

        [Outlet]
        private NSArrayController acTasks { get; set; }

        [Outlet]
        private NSTableView tvTasks { get; set; }

        [Outlet]
        private NSMenu tvTasksMenu { get; set; }

        /// <summary>
        /// Disposes each outlet and sets it to null, so a second call skips the outlets already
        /// released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acTasks != null)
            {
                acTasks.Dispose();
                acTasks = null;
            }

            if (tvTasks != null)
            {
                tvTasks.Dispose();
                tvTasks = null;
            }

            if (tvTasksMenu != null)
            {
                tvTasksMenu.Dispose();
                tvTasksMenu = null;
            }

            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Fetches the task list away from the UI thread. Disconnecting cancels it, and the display
        /// is loaded only when a run completes without cancellation.
        /// </summary>
        private readonly BackgroundWorker _bwMainThread = new BackgroundWorker();
        /// <summary>
        /// Both 250 ms timers act as one-shot debouncers: their Elapsed handlers stop them, and
        /// callers restart them with Stop then Start.
        /// </summary>
        private readonly System.Timers.Timer _timerSetControlStates = new System.Timers.Timer(250);
        private readonly System.Timers.Timer _searchTypingDelay = new System.Timers.Timer(250);

        /// <summary>
        /// Backing fields for the exported properties below; assign through the properties so bound
        /// controls receive change notifications.
        /// </summary>
        private bool _canCloseConnection;
        private bool _caseSensitive = false;
        private string _connectionName;
        private bool _hasSelection;
        private bool _hasSingleSelection;
        /// <summary>
        /// Starts true, so built-in system tasks are hidden on the first load.
        /// </summary>
        private bool _hideWindowsTasks = true;
        private string _host;
        private string _lastUpdatedTime;
        private bool _loadingTasks;
        private string _searchValue;
        private NSIndexSet _selectedTaskIndexes;
        private bool _supportOpen;
        /// <summary>
        /// _tasks holds the unfiltered result of the last fetch, while _taskModels holds only the
        /// filtered models that are shown; the counters report both.
        /// </summary>
        private RemoteTaskModel[] _taskModels;
        private RemoteTask[] _tasks;
        private string _tasksCount;
        private string _visiblesCount;

        #endregion

        #region Properties

        /// <summary>
        /// When true, a failed fetch is only logged and no message box appears.
        /// </summary>
        public bool IsSilent { get; set; } = false;

        public new EmbeddedRemoteTasksView View
        {
            get { return (EmbeddedRemoteTasksView)base.View; }
        }

        /// <summary>
        /// These credentials fill every ConnectionContext. Initialize sets them from the
        /// connection, and RefreshData replaces them when the prepared user name is not empty.
        /// </summary>
        protected string Domain { get; set; }
        protected SecureString Password { get; set; }
        protected string UserName { get; set; }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Turns off autoresizing-mask translation so the action bar is placed by constraints
            // only.
            this.abActions.TranslatesAutoresizingMaskIntoConstraints = false;

            // Edit, add, remove and refresh are enabled through the negated loadingTasks, so they
            // are disabled during a fetch. Edit and remove also carry an enabled2 binding, which
            // AppKit combines with enabled, so edit needs exactly one task and remove needs at
            // least one.
            NSButton butEdit = this.abActions.AddActionButton((o, e) => this.butEditTaskClick(o as NSObject), NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);
            butEdit.Bind("enabled", this, "loadingTasks", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            butEdit.Bind("enabled2", this, "hasSingleSelection", ObjectHelper.NSDictionaryEmpty);
            this.abActions.AddActionButton((o, e) => this.butCreateTaskClick(o as NSObject), NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd).
                Bind("enabled", this, "loadingTasks", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            NSButton butRemove = this.abActions.AddActionButton((o, e) => this.butDeleteTaskClick(o as NSObject), NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove);
            butRemove.Bind("enabled", this, "loadingTasks", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            butRemove.Bind("enabled2", this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            // Open and close depend only on the connection state, so they stay usable while tasks
            // are loading.
            this.abActions.AddActionButton((o, e) => this.mnuOpenConnectionClick(o, e), Properties.Resources.ConnectTemplate, UIResources.mnuOpenConnection).Bind("enabled", this, "supportOpen", ObjectHelper.NSDictionaryEmpty);
            this.abActions.AddActionButton((o, e) => this.mnuCloseClick(o, e), Properties.Resources.DisconnectTemplate, UIResources.mnuClose).Bind("enabled", this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);
            this.abActions.AddActionButton((o, e) => this.butRefreshClick(o, e), NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh).
                Bind("enabled", this, "loadingTasks", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            TableViewExportHelper.AddTableViewExportMenus(tvTasksMenu, this.tvTasks);

            // Elapsed fires on a thread-pool thread, so the handler passes SetControlStates to the
            // UI thread. Stopping the timer first makes it fire once per Start.
            _timerSetControlStates.Elapsed += (o, e) =>
            {
                _timerSetControlStates.Stop();
                Kernel.UIService.Invoke(() => this.SetControlStates(false));
            };

            // Runs 250 ms after the last search edit and filters the cached _tasks again without
            // fetching. It is skipped while a fetch runs, because RunWorkerCompleted applies the
            // current search value when it loads the new list.
            _searchTypingDelay.Elapsed += (o, e) =>
            {
                _searchTypingDelay.Stop();

                if (!_bwMainThread.IsBusy)
                {
                    Kernel.UIService.Invoke(() => LoadDataInControls(GetAllTasks()));
                }
            };

            // Recalculates button states when the context menu opens and again, delayed, after it
            // closes.
            this.tvTasksMenu.Delegate = new ConnectionMenuDelegate(this);
        }

        /// <summary>
        /// Restarting the timer merges a burst of calls into one SetControlStates(false), which
        /// runs on the UI thread 250 ms after the last call.
        /// </summary>
        public void DelayedSetControlStates()
        {
            _timerSetControlStates.Stop();
            _timerSetControlStates.Start();
        }

        /// <summary>
        /// Only requests cancellation. DoWork checks CancellationPending after the remote call
        /// returns, so the call itself finishes, and the completed handler then skips loading the
        /// result.
        /// </summary>
        public override void Disconnecting()
        {
            base.Disconnecting();

            if (_bwMainThread.IsBusy)
            {
                _bwMainThread.CancelAsync();
            }
        }

        /// <summary>
        /// A null argument leaves the display unchanged. The empty check tests the unfiltered
        /// _tasks: if the host returned no tasks, the credentials message appears, but if all tasks
        /// are only filtered out, the table is simply empty. Sorting is set on the array controller
        /// by Name, ascending. Counters are left to the caller.
        /// </summary>
        public void InitialLoadDataInControls(RemoteTask[] listTasks)
        {
            if (listTasks == null)
                return;

            this._clearTaskModels();

            if (this._tasks.Length == 0)
            {
                Kernel.UIService.ShowMessage(MsgResources.UnableToRetrieveTasksCheckYourCredentials);
                this.SetControlStates();
                return;
            }

            this.acTasks.SortDescriptors = new[] { new NSSortDescriptor("Name", true) };

            List<RemoteTaskModel> items = new List<RemoteTaskModel>();

            listTasks.ForEach(t => items.Add(new RemoteTaskModel(t)));

            this.taskModels = items.ToArray();
        }

        /// <summary>
        /// Host and connection name fall back to each other. For example, host "" and name "srv1"
        /// give _host "srv1". If both are empty, both stay empty.
        /// </summary>
        public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
        {
            // Reading View makes AppKit load the nib, so the outlets used by _clearTaskModels and
            // SetControlStates exist before those calls.
            var view = this.View;

            if (connection != null)
            {
                // Works on a prepared result of connection.Copy(), and takes the host credentials
                // from that prepared connection.
                this.Connection = SessionToolManager.PrepareConnection(connection.Copy(), true);

                this.UserName = this.Connection.HostUserName;
                this.Domain = this.Connection.HostDomain;
                this.Password = this.Connection.HostPassword.ToSecureString();
            }
            else
            {
                this.Connection = null;
            }

            this._host = host;
            this._connectionName = connectionName;

            if (string.IsNullOrEmpty(this._host))
            {
                this._host = this._connectionName;
            }

            if (string.IsNullOrEmpty(this._connectionName))
            {
                this._connectionName = this._host;
            }

            this.Text = UIResources.FreEmbeddedRemoteTasksTitle + this._connectionName;

            this._clearTaskModels();
            this.SetControlStates();
        }

        /// <summary>
        /// Differs from InitialLoadDataInControls: there is no empty-list message and no sort
        /// setup, and it updates the counters and control states itself. listTasks must not be
        /// null; GetAllTasks never returns null.
        /// </summary>
        public void LoadDataInControls(RemoteTask[] listTasks)
        {
            this._clearTaskModels();

            List<RemoteTaskModel> items = new List<RemoteTaskModel>();

            listTasks.ForEach(t => items.Add(new RemoteTaskModel(t)));

            this.taskModels = items.ToArray();
            this.UpdateCounters();

            this.SetControlStates();
        }

        /// <summary>
        /// Starts an asynchronous fetch and returns at once. The time recorded here is the start of
        /// the fetch, and SetControlStates still sees the old list until RunWorkerCompleted runs.
        /// </summary>
        public void RefreshData(bool async = true)
        {
            // Prepares the connection again on each refresh; non-empty prepared credentials
            // replace the ones Initialize stored.
            this.Connection = SessionToolManager.PrepareConnection(this.Connection, true);

            if (!string.IsNullOrEmpty(this.Connection.Tools.PreparedUserName))
            {
                this.UserName = this.Connection.Tools.PreparedUserName;
                this.Domain = this.Connection.Tools.PreparedDomain;
                this.Password = this.Connection.Tools.PreparedPassword.ToSecureString();
            }

            this.Retrieve();
            this.UpdateLastTimeUpdated();

            this.SetControlStates();
        }

        public override void SetControlStates()
        {
            this.SetControlStates(false);
        }

        /// <summary>
        /// hasSelection means one or more tasks to act on and hasSingleSelection means exactly one;
        /// the remove and edit enabled2 bindings read them.
        /// </summary>
        public void SetControlStates(bool ignoreClickedRow = false)
        {
            IEnumerable<RemoteTask> tasks = this.GetItemsToProcess(ignoreClickedRow);

            this.hasSelection = tasks.Count() > 0;
            this.hasSingleSelection = tasks.Count() == 1;
            this.supportOpen = Kernel.ConnectionTypeService.SupportOpen(this.Connection.ConnectionType, this.Connection.ConnectionSubType);
            this.canCloseConnection = ConnectionManager.CanCloseConnection(this.Connection);
        }

        #region Events Handler

        /// <summary>
        /// Runs on the worker thread. If the remote call throws, _tasks keeps the previous result,
        /// which is null on the first run, and the error is logged and, unless IsSilent, shown with
        /// the host name.
        /// </summary>
        private void _bwMainThread_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this._tasks = RemoteCommandManager.Execute<RemoteTask[], object>(this.Connection, RemoteCommands.RemoteTaskGetList, this._creationConnectionContext(), null);
            }
            catch (Exception ex)
            {
                bool isHandled = LogManager.LogSilentError(ex);

                if (!this.IsSilent)
                {
                    UIManager.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, this._host) + "\n" + ex.Message);
                }
            }

            if (this._bwMainThread.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Only a run that was not cancelled clears loadingTasks; a cancelled run leaves it set.
        /// When _tasks is still null, for example after the first fetch failed, the display is not
        /// touched.
        /// </summary>
        private void _bwMainThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                this.loadingTasks = false;

                if (this._tasks == null)
                    return;

                this.InitialLoadDataInControls(this.GetAllTasks());
                this.UpdateCounters();
                this.SetControlStates();
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Uses an empty array rather than null, so the bindings and the visible counter see zero
        /// items.
        /// </summary>
        private void _clearTaskModels()
        {
            this.taskModels = new RemoteTaskModel[0];
        }

        /// <summary>
        /// The dialog starts with the current user name. Cancelling it does nothing. After OK the
        /// create command is sent and the list is fetched again, but after an error it is only
        /// logged and reported, with no refresh.
        /// </summary>
        [Action("butCreateTaskClick:")]
        private void butCreateTaskClick(NSObject sender)
        {
            RegisteredTaskViewController dialog = new RegisteredTaskViewController(this.UserName);

            if (DialogHelper.RunSheetForController(dialog, this.View.Window) != DialogResult.OK)
                return;

            try
            {
                ConnectionContext context = new ConnectionContext
                {
                    Host = this._host,
                    HostUsername = this.UserName,
                    HostDomain = this.Domain,
                    HostPassword = this.Password.FromSecureString()
                };

                RemoteCommandManager.Execute<object, RemoteTask>(this.Connection, RemoteCommands.RemoteTaskCreate, context, dialog.Task);

                this.RefreshData();
            }
            catch (Exception ex)
            {
                bool isHandled = LogManager.LogSilentError(ex);
                UIManager.ShowErrorMessage(MsgResources.CouldntCreateTaskAnErrorOccured + "\n" + ex.Message);
            }
        }

        /// <summary>
        /// result starts as Yes, so the first task always prompts. YesAll deletes the remaining
        /// tasks without asking, NoAll skips them, Skip skips one task and Cancel leaves the loop.
        /// For example, with three tasks, Skip and then YesAll keeps the first and deletes the
        /// other two. If one delete throws, the remaining tasks are left untouched. The finally
        /// block fetches the list again on every path, including Cancel.
        /// </summary>
        [Action("butDeleteTaskClick:")]
        private void butDeleteTaskClick(NSObject sender)
        {
            List<RemoteTask> deletedTask = new List<RemoteTask>();

            try
            {
                OverrideMessageAction result = OverrideMessageAction.Yes;

                foreach (var item in this.GetItemsToProcess())
                {
                    var localItem = item;

                    if (result != OverrideMessageAction.YesAll)
                    {
                        if (result == OverrideMessageAction.NoAll)
                            continue;

                        // GetItemsToProcess is evaluated again here; the flag tells the dialog
                        // whether exactly one task is being deleted.
                        var dialog = new ImportOverrideConfirmationMessageViewController(string.Format(MsgResources.DoYouReallyWantToDeleteTheTaskX, localItem.Name), ImageResources.RibbonTaskSchedulerLarge, this.GetItemsToProcess().Count() == 1);
                        DialogHelper.RunSheetForController(dialog, this.View.Window);

                        result = dialog.Action;

                        if (result == OverrideMessageAction.Skip || result == OverrideMessageAction.NoAll)
                            continue;

                        if (result == OverrideMessageAction.Cancel)
                            return;
                    }

                    ConnectionContext context = new ConnectionContext
                    {
                        Host = this._host,
                        HostUsername = this.UserName,
                        HostDomain = this.Domain,
                        HostPassword = this.Password.FromSecureString()
                    };

                    var deleteResult = RemoteCommandManager.Execute<object, RemoteTask>(this.Connection, RemoteCommands.RemoteTaskDelete, context, localItem);
                    deletedTask.Add(localItem);
                }

            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                bool result = UIManager.ShowErrorMessage(MsgResources.CouldntDeleteTaskAnErrorOccurred + "\n" + ex.Message);
            }
            finally
            {
                this.RefreshData();
            }
        }

        /// <summary>
        /// Edits the first task from GetItemsToProcess, so a right-clicked row takes priority over
        /// the selection when fewer than two rows are selected. After OK the update is sent with
        /// the edited dialog.Task and the list is fetched again.
        /// </summary>
        [Action("butEditTaskClick:")]
        private void butEditTaskClick(NSObject sender)
        {
            if (!this.GetItemsToProcess().Any())
            {
                return;
            }

            var dialog = new RegisteredTaskViewController(this.GetItemsToProcess().ToArray()[0]);

            if (DialogHelper.RunSheetForController(dialog, this.View.Window) != DialogResult.OK)
                return;

            try
            {
                ConnectionContext context = new ConnectionContext
                {
                    Host = this._host,
                    HostUsername = this.UserName,
                    HostDomain = this.Domain,
                    HostPassword = this.Password.FromSecureString()
                };

                RemoteCommandManager.Execute<object, RemoteTask>(this.Connection, RemoteCommands.RemoteTaskUpdate, context, dialog.Task);

                this.RefreshData();
            }
            catch (Exception ex)
            {
                bool isHandled = LogManager.LogSilentError(ex);
                bool result = UIManager.ShowErrorMessage(MsgResources.CouldntEditTaskAnErrorOccured + "\n" + ex.Message);
            }
        }

        /// <summary>
        /// Builds the context for the list fetch from the same host and credentials that the
        /// create, edit and delete handlers set inline.
        /// </summary>
        private ConnectionContext _creationConnectionContext()
        {
            return new ConnectionContext
            {
                HostUsername = this.UserName,
                HostDomain = this.Domain,
                HostPassword = this.Password.FromSecureString(),
                Host = this._host
            };
        }

        /// <summary>
        /// Decides which tasks an action targets. Unless ignoreClickedRow is set, a clicked row
        /// (for example a right-click) with fewer than two selected rows returns only that row's
        /// task. With row 3 selected and row 5 right-clicked, row 5 is returned. With two or more
        /// rows selected, all selected tasks are returned. ClickedRow indexes the arranged objects,
        /// so table rows must follow the array controller's arranged order.
        /// </summary>
        private IEnumerable<RemoteTask> GetItemsToProcess(bool ignoreClickedRow = false)
        {
            List<RemoteTask> list = new List<RemoteTask>();

            NSObject[] arranged = this.acTasks.ArrangedObjects();

            if (arranged == null || arranged.Length == 0) return list;

            if (!ignoreClickedRow)
            {
                if (this.tvTasks.ClickedRow > -1)
                {
                    if (this.acTasks.SelectedObjects.Length < 2)
                    {
                        if (arranged[this.tvTasks.ClickedRow] is RemoteTaskModel vlt)
                            list.Add(vlt.RemoteTask);

                        return list.ToArray();
                    }
                }
            }

            foreach (NSObject item in this.acTasks.SelectedObjects)
            {
                if (item is RemoteTaskModel vlt)
                    list.Add(vlt.RemoteTask);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Sets loadingTasks before starting the worker, so the bound buttons are disabled at once.
        /// RunWorkerAsync throws InvalidOperationException if the worker is already busy, so this
        /// must not be called during a fetch.
        /// </summary>
        private void Retrieve()
        {
            this.loadingTasks = true;
            this._bwMainThread.RunWorkerAsync();
        }

        /// <summary>
        /// Filters the cached list again without fetching; the hideWindowsTasks setter uses it.
        /// </summary>
        private void RefreshDataInControls()
        {
            this.LoadDataInControls(this.GetAllTasks());
            this.UpdateCounters();
            this.SetControlStates();
        }

        /// <summary>
        /// tasksCount counts every fetched task and visiblesCount counts the shown models. For
        /// example, 12 fetched tasks with 3 left after filtering give "12" plus lblTasks and "3"
        /// plus lblVisible. The singular label is used only for exactly one task.
        /// </summary>
        private void UpdateCounters()
        {
            if (this._tasks == null)
            {
                tasksCount = 0.ToString() + " " + UIResources.lblTasks;
                visiblesCount = 0.ToString() + " " + UIResources.lblVisible;
                return;
            }

            tasksCount = this._tasks.Length.ToString() + " " + (this._tasks.Length == 1 ? UIResources.lblTask : UIResources.lblTasks);
            visiblesCount = this._taskModels.Length.ToString() + " " + UIResources.lblVisible;
        }

        private void UpdateLastTimeUpdated()
        {
            DateTime date = DateTime.Now;
            lastUpdatedTime = date.ToString(FormatManager.GetTimeFormat(true));
        }

        /// <summary>
        /// Applies two filters to the cached tasks. First, when hiding is on, it drops tasks whose
        /// folder or non-null author contains the tested strings; a null author is checked by
        /// folder only. Second, it keeps names that contain the search text, lowercasing both sides
        /// unless case-sensitive. A whitespace-only search keeps everything. For example, with
        /// "Back" and case folding, "Backup" and "nightly backup" match but "Cleanup" does not.
        /// </summary>
        private RemoteTask[] GetAllTasks()
        {
            if (this._tasks == null)
            {
                return new RemoteTask[0];
            }

            List<RemoteTask> list = new List<RemoteTask>();

            foreach (RemoteTask task in this._tasks)
            {
                RemoteTaskModel model = new RemoteTaskModel(task);
               
                if (this._hideWindowsTasks)
                {
                    if (model.Folder.Contains(@"\Microsoft"))
                    {
                        continue;
                    }

                    if (model.Definition.RegistrationInfo.Author != null)
                    {
                        if (model.Definition.RegistrationInfo.Author.Contains(@"Microsoft"))
                        {
                            continue;
                        }
                    }
                }

                list.Add(task);
            }

            if (string.IsNullOrWhiteSpace(this._searchValue))
            {
                return list.ToArray();
            }

            List<RemoteTask> tablist = new List<RemoteTask>();

            foreach (var item in list)
            {
                string name = item.Name;
                string value = this._searchValue;

                if (!this._caseSensitive)
                {
                    name = name.ToLower();
                    value = value.ToLower();
                }

                if (name.Contains(value))
                {
                    tablist.Add(item);
                }

            }

            return tablist.ToArray();
        }


        #endregion

        #region Actions

        /// <summary>
        /// Sets the checkmark of the item whose title matches the case-sensitive label, and
        /// disables every item validated here while a fetch runs.
        /// </summary>
        [Export("validateMenuItem:")]
        bool ValidateMenuItem(NSMenuItem item)
        {
            if (item.Title == UIResources.mnuCaseSensitive)
            {
                item.State = this._caseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;
            }

            return !this._loadingTasks;
        }

        private void mnuCloseClick(object sender, EventArgs e)
        {
            if (ConnectionManager.CanCloseConnection(this.Connection))
            {
                ConnectionManager.CloseConnection(this.Connection);
            }
        }

        /// <summary>
        /// Brings an already open session to the front when possible; otherwise it opens the
        /// connection in the default mode.
        /// </summary>
        private void mnuOpenConnectionClick(object sender, EventArgs e)
        {
            if (ConnectionManager.CanFocusConnection(this.Connection))
            {
                ConnectionManager.FocusConnection(this.Connection);
                return;
            }

            ConnectionManager.OpenConnection(this.Connection, OpenConnectionMode.Default);
        }

        /// <summary>
        /// Toggles through the property so its setter filters the list again and notifies bound
        /// menus.
        /// </summary>
        [Action("mnuCaseSensitiveClick:")]
        private void mnuCaseSensitiveClick(NSObject sender)
        {
            this.caseSensitive = !this.caseSensitive;
        }

        private void butRefreshClick(object sender, EventArgs e)
        {
            this.RefreshData();
        }

        #endregion

        #region Exports

        /// <summary>
        /// Each exported setter wraps its assignment in WillChangeValue/DidChangeValue with its
        /// Export key. Those keys must match the key paths bound in AwakeFromNib.
        /// </summary>
        [Export("lastUpdatedTime")]
        private string lastUpdatedTime
        {
            get
            {
                return this._lastUpdatedTime;
            }
            set
            {
                this.WillChangeValue("lastUpdatedTime");
                this._lastUpdatedTime = value;
                this.DidChangeValue("lastUpdatedTime");
            }
        }

        [Export("canCloseConnection")]
        private bool canCloseConnection
        {
            get
            {
                return this._canCloseConnection;
            }
            set
            {
                this.WillChangeValue("canCloseConnection");
                this._canCloseConnection = value;
                this.DidChangeValue("canCloseConnection");
            }
        }

        /// <summary>
        /// Besides notifying, the setter filters the list again at once, not after the 250 ms
        /// delay, and updates the counters.
        /// </summary>
        [Export("hideWindowsTasks")]
        private bool hideWindowsTasks
        {
            get
            {
                return this._hideWindowsTasks;
            }
            set
            {
                this.WillChangeValue("hideWindowsTasks");
                this._hideWindowsTasks = value;
                this.DidChangeValue("hideWindowsTasks");
                this.RefreshDataInControls();
            }
        }

        /// <summary>
        /// The list is filtered again before DidChangeValue, and only when no fetch is running;
        /// otherwise the completed fetch applies the new setting.
        /// </summary>
        [Export("caseSensitive")]
        private bool caseSensitive
        {
            get
            {
                return this._caseSensitive;
            }
            set
            {
                this.WillChangeValue("caseSensitive");
                this._caseSensitive = value;
                if (!this._bwMainThread.IsBusy) {
                    this.LoadDataInControls(this.GetAllTasks());
                }
                this.DidChangeValue("caseSensitive");
            }
        }

        [Export("tasksCount")]
        private string tasksCount
        {
            get
            {
                return this._tasksCount;
            }
            set
            {
                this.WillChangeValue("tasksCount");
                this._tasksCount = value;
                this.DidChangeValue("tasksCount");
            }
        }

        [Export("loadingTasks")]
        private bool loadingTasks
        {
            get
            {
                return this._loadingTasks;
            }
            set
            {
                this.WillChangeValue("loadingTasks");
                this._loadingTasks = value;
                this.DidChangeValue("loadingTasks");
            }
        }

        [Export("visiblesCount")]
        private string visiblesCount
        {
            get
            {
                return this._visiblesCount;
            }
            set
            {
                this.WillChangeValue("visiblesCount");
                this._visiblesCount = value;
                this.DidChangeValue("visiblesCount");
            }
        }

        /// <summary>
        /// Storing the text does not filter. Restarting the delay timer means filtering runs once,
        /// 250 ms after the last change.
        /// </summary>
        [Export("searchValue")]
        private string searchValue
        {
            get
            {
                return this._searchValue;
            }
            set
            {
                this.WillChangeValue("searchValue");
                this._searchValue = value;

                this._searchTypingDelay.Stop();
                this._searchTypingDelay.Start();

                this.DidChangeValue("searchValue");
            }
        }

        [Export("hasSelection")]
        private bool hasSelection
        {
            get
            {
                return this._hasSelection;
            }
            set
            {
                this.WillChangeValue("hasSelection");
                this._hasSelection = value;
                this.DidChangeValue("hasSelection");
            }
        }

        [Export("hasSingleSelection")]
        private bool hasSingleSelection
        {
            get
            {
                return this._hasSingleSelection;
            }
            set
            {
                this.WillChangeValue("hasSingleSelection");
                this._hasSingleSelection = value;
                this.DidChangeValue("hasSingleSelection");
            }
        }

        /// <summary>
        /// When the selection changes, button states are recalculated before observers are
        /// notified.
        /// </summary>
        [Export("selectedTaskIndexes")]
        private NSIndexSet selectedTaskIndexes
        {
            get
            {
                return this._selectedTaskIndexes;
            }
            set
            {
                this.WillChangeValue("selectedTaskIndexes");
                this._selectedTaskIndexes = value;

                this.SetControlStates();
                this.DidChangeValue("selectedTaskIndexes");
            }
        }

        /// <summary>
        /// Gives the same targets as GetItemsToProcess, including the clicked-row rule; it is not
        /// exported.
        /// </summary>
        private IEnumerable<RemoteTask> selectedTask
        {
            get
            {
                return this.GetItemsToProcess();
            }
        }

        [Export("supportOpen")]
        private bool supportOpen
        {
            get
            {
                return this._supportOpen;
            }
            set
            {
                this.WillChangeValue("supportOpen");
                this._supportOpen = value;
                this.DidChangeValue("supportOpen");
            }
        }

        /// <summary>
        /// Only ever replaced as a whole array, so each change produces exactly one notification
        /// for bound controls.
        /// </summary>
        [Export("taskModels")]
        private RemoteTaskModel[] taskModels
        {
            get
            {
                return this._taskModels;
            }
            set
            {
                this.WillChangeValue("taskModels");
                this._taskModels = value;
                this.DidChangeValue("taskModels");
            }
        }

        #endregion

        /// <summary>
        /// Holds the controller and recalculates its states when the menu opens. After the menu
        /// closes it recalculates through the delayed timer, which uses ignoreClickedRow false.
        /// </summary>
        private class ConnectionMenuDelegate : NSMenuDelegate
        {
            private readonly EmbeddedRemoteTasksViewController _controller;

            public ConnectionMenuDelegate(EmbeddedRemoteTasksViewController controller)
            {
                _controller = controller;
            }

            public override void MenuDidClose(NSMenu menu)
            {
                _controller.DelayedSetControlStates();
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void MenuWillOpen(NSMenu menu)
            {
                _controller.SetControlStates();
            }
        }
    }
}
