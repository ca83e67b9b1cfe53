#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("TodoTableViewController")]
    public class TodoTableViewController : BaseViewController, IToolStripMenuItemContainer
    {
        /// <summary>
        /// Runtime constructor that AppKit uses when wrapping an existing native instance.
        /// </summary>
        public TodoTableViewController (nint handle) : base (handle) { }




        [Export("initWithCoder:")]
        public TodoTableViewController (NSCoder coder) : base (coder) { }




        /// <summary>
        /// Code-created instance; the nib name passed to the base comes from an indexed string
        /// lookup and is loaded from the main bundle.
        /// </summary>
        public TodoTableViewController () : base ((string)NSStringHelper.GetString(50271), NSBundle.MainBundle) { }

        

        [Outlet]
        private AppKit.NSArrayController acTodos { get; set; }




        [Outlet]
        private AppKit.NSTableColumn colAssignedTo { get; set; }




        [Outlet]
        private AppKit.NSMenu mnuTableView { get; set; }




        [Outlet]
        private AppKit.NSTableView tvTodos { get; set; }

        /// <summary>
        /// Context-menu items are built in code in AwakeFromNib and added to the nib's menu; their
        /// enabled state is driven by SetControlStates.
        /// </summary>
        private readonly ToolStripMenuItem _mnuEdit = new ToolStripMenuItem ();

        private readonly ToolStripMenuItem _mnuAssignUser = new ToolStripMenuItem();

        private readonly ToolStripMenuItem _btnLocateRelatedEntry = new ToolStripMenuItem();

        private readonly ToolStripMenuItem _mnuStatus = new ToolStripMenuItem();

        private readonly ToolStripMenuItem _sep2 = new ToolStripSeparator ();

        private readonly ToolStripMenuItem _sep3 = new ToolStripSeparator ();

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why TimerTick
        /// routes its work through ThreadManager.Invoke.
        /// </summary>
        private readonly Timer _refreshTimer = new Timer ();

        /// <summary>
        /// Last filter passed to RefreshData; every action and the timer reuse it so a refresh
        /// keeps the user's current scope.
        /// </summary>
        private TodoFilter _currentFilter = new TodoFilter();

        /// <summary>
        /// Cache from connection ID to display name, filled lazily by CreateTodoListModel and kept
        /// across refreshes until a full refresh clears it.
        /// </summary>
        private Dictionary<Guid, string> _connectionNames;

        /// <summary>
        /// Cache from user ID to user name; stays null if loading fails, so assigned-to names show
        /// blank and loading is retried on the next refresh.
        /// </summary>
        private Dictionary<Guid, string> _userNames;

        #region Action

        /// <summary>
        /// Objective-C entry point for the menu selector; it forwards to the managed handler with
        /// no sender.
        /// </summary>
        [Export ("MnuEditTodo_Click:")]
        private void OnMnuEditTodo_Click(NSObject sender)
        {
            OnMnuEditTodo_Click(null, EventArgs.Empty);
        }

        private void OnMnuEditTodo_Click(object sender, System.EventArgs e)
        {
            var todo = CurrentTodo;
            if (todo == null)
                return;

            var todoEditorViewController = new TodoEditorViewController();
            todoEditorViewController.Initialize(todo);
            // The result is ignored: the list is refreshed whether the sheet was confirmed or
            // cancelled.
            var dialogResult = DialogHelper.RunSheetForController(todoEditorViewController);
            RefreshData(_currentFilter);
        }

        [Export ("MnuAssignUser_Click:")]
        private void OnMnuAssignUser_Click(NSObject sender)
        {
            OnMnuAssignUser_Click(null, EventArgs.Empty);
        }
        private void OnMnuAssignUser_Click(object sender, System.EventArgs e)
        {
            AssignUser();
        }

        [Export("MnuChangeStatus_Click:")]
        private void OnMnuChangeStatus_Click(NSObject sender)
        {
            // The sender is passed through because the managed handler reads the chosen status
            // from the menu item's Tag.
            OnMnuChangeStatus_Click(sender, EventArgs.Empty);
        }

        private void OnMnuChangeStatus_Click(object sender, System.EventArgs e)
        {
            var mnu = sender as ToolStripMenuItem;
            if (mnu == null)
                return;

            // Tag holds the integer status value set in AwakeFromNib, so picking a status item
            // writes that status to the current to-do.
            TodoManager.AssignTodoStatus(CurrentConnection, CurrentTodo, (TodoStatus)mnu.Tag);
            RefreshData(_currentFilter);
        }

        [Export("MnuLocateRelatedEntry_Click:")]
        private void OnMnuLocateRelatedEntry_Click(NSObject sender)
        {
            OnMnuLocateRelatedEntry_Click(null, EventArgs.Empty);
        }

        private void OnMnuLocateRelatedEntry_Click(object sender, System.EventArgs e)
        {
            if (CurrentTodo == null)
                return;

            // Resolves the to-do's connection and asks the main window, if one exists, to select
            // it.
            Kernel.UIService.FrmMain?.SelectConnections(new[] { EngineCurrencyManager.DataSourceEngine.FindConnection(CurrentTodo.ConnectionID) }, false);
        }

        [Action ("butAssignUser_Click:")]
        private void OnBntAssignUser_Click (Foundation.NSObject sender)
        {
            AssignUser ();
        }




        [Action ("butDeleteTodo_Click:")]
        private void OnBntDeleteTodo_Click (Foundation.NSObject sender)
        {
            if (CurrentTodo == null)
                return;

            // Deletion needs explicit confirmation; on refusal nothing changes.
            if (!Kernel.UIService.ShowConfirmationMessage(MsgResources.DeleteThisTodo))
                return;

            // Deleting is done by setting the Deleted status rather than removing the record; the
            // status submenu leaves Deleted out, so this button is the only way to reach it here.
            TodoManager.AssignTodoStatus(EngineCurrencyManager.DataSourceEngine.FindConnection(CurrentTodo.ConnectionID), CurrentTodo, TodoStatus.Deleted);
            RefreshData(_currentFilter);
        }




        [Action ("butEditTodo_Click:")]
        private void OnBntEditTodo_Click (Foundation.NSObject sender)
        {
            EditTodo ();
        }




        [Action ("butFilter_Click:")]
        private void OnBntFilter_Click (Foundation.NSObject sender)
        {
            var todoFilterViewController = new TodoFilterViewController();

            // Only a confirmed filter dialog changes anything; cancelling keeps the current filter
            // and data.
            if (DialogHelper.RunSheetForController(todoFilterViewController) != DialogResult.OK)
                return;

            TodoFilter todoFilter = todoFilterViewController.TodoFilter;
            // Keeps the connection scope of the current filter, so filtering inside one
            // connection's to-dos stays within that connection.
            todoFilter.ConnectionID = _currentFilter.ConnectionID;
            // The chosen filter option is persisted in the application options.
            OptionManager.Options.TodoFilterOption = todoFilterViewController.TodoFilterOption;
            RefreshData(todoFilter);
        }

        

        [Action ("butNewTodo_Click:")]
        private void OnBntNewTodo_Click (Foundation.NSObject sender)
        {
            var tmp = new TodoEntity();
            var tempId = tmp.ID;

            // A new to-do is first tied to the connection the current filter is scoped to, if any.
            if (_currentFilter != null)
            {
                tmp.ConnectionID = _currentFilter.ConnectionID;
            }

            // Without a scoped connection, the connection currently selected in the connection
            // tree is used; with none selected the command does nothing.
            if (!tmp.ConnectionID.HasValue)
            {
                if (UIHelper.ConnectionSource.CurrentConnectionWithGroup == null)
                    return;

                // For a virtual group the user needs both add and edit rights; the connection is
                // then saved before its ID is assigned to the to-do.
                if (UIHelper.ConnectionSource.CurrentConnectionWithGroup.GroupDetails.IsVirtual)
                {
                    if (!SecurityManager.CanAdd(UIHelper.ConnectionSource.CurrentConnectionWithGroup).Result || !SecurityManager.CanEdit(UIHelper.ConnectionSource.CurrentConnectionWithGroup).Result)
                    {
                        UIHelper.ShowInformationMessage(MsgResources.TheAddAndEditRightsAreRequiredWhenAddingATodoToAVirtualFolder);
                        return;
                    }

                    ConnectionManager.SaveConnection(ConnectionManager.DataSource, UIHelper.ConnectionSource.CurrentConnectionWithGroup);
                }

                tmp.ConnectionID = UIHelper.ConnectionSource.CurrentConnectionWithGroup.ID;
            }

            var todoEditorViewController = new TodoEditorViewController();
            todoEditorViewController.Initialize(tmp);

            // Unlike editing, a new to-do refreshes the list only when the editor sheet is
            // confirmed.
            if (DialogHelper.RunSheetForController(todoEditorViewController) == DialogResult.OK)
            {
                RefreshData(_currentFilter);
            }
        }

        

        [Action ("butRefresh_Click:")]
        private void OnBntRefresh_Click (Foundation.NSObject sender)
        {
            RefreshData(_currentFilter);
        }




        /// <summary>
        /// Disposes the nib outlets and nulls them, so a later CurrentTodo call sees acTodos as
        /// null and returns null.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (mnuTableView != null)
            {
                mnuTableView.Dispose ();
                mnuTableView = null;
            }

            if (acTodos != null)
            {
                acTodos.Dispose ();
                acTodos = null;
            }

            if (colAssignedTo != null)
            {
                colAssignedTo.Dispose ();
                colAssignedTo = null;
            }

            if (tvTodos != null)
            {
                tvTodos.Dispose ();
                tvTodos = null;
            }
        }
        #endregion Action

        #region Properties

        [Export ("autoRefreshTodo")]
        public bool AutoRefreshTodo
        {
            get
            {
                return OptionManager.Options.AutoRefreshTodo;
            }
            set
            {
                WillChangeValue ("autoRefreshTodo");
                OptionManager.Options.AutoRefreshTodo = value;
                DidChangeValue ("autoRefreshTodo");
                InitAutoRefreshTimer();
            }
        }



        /// <summary>
        /// Connection of the to-do under the click or selection; null when there is no current
        /// to-do.
        /// </summary>
        public Business.Connection CurrentConnection
        {
            get
            {
                if (CurrentTodo == null)
                    return null;

                return EngineCurrencyManager.DataSourceEngine.FindConnection(CurrentTodo.ConnectionID);
            }
        }




        /// <summary>
        /// Resolves the to-do the user is acting on. A clicked row (for example the row
        /// right-clicked to open the context menu) wins over the selection: with row 2 selected and
        /// row 5 right-clicked, the to-do of row 5 is returned. Without a clicked row, the first
        /// selected object is used; with neither, the result is null.
        /// </summary>
        public TodoEntity CurrentTodo
        {
            get
            {
                if (acTodos == null)
                    return null;

                if (acTodos.SelectedObjects.Length < 1)
                {
                    if (tvTodos.ClickedRow == -1)
                        return null;
                }

                TodoListModel todoEntity = null;

                if (tvTodos.ClickedRow > -1)
                {
                    // ClickedRow indexes the arranged (sorted and filtered) order, so it is looked
                    // up in ArrangedObjects, not in the raw model array.
                    todoEntity = acTodos.ArrangedObjects().Cast<TodoListModel>().ToArray()[(uint)tvTodos.ClickedRow];

                }
                else
                {
                    todoEntity = acTodos.SelectedObjects.Cast<TodoListModel>().FirstOrDefault();
                }

                if (todoEntity != null)
                    return todoEntity.TodoEntity;

                return null;
            }
        }




        /// <summary>
        /// KVO-compliant flag bound by the UI to enable to-do actions; it is set by
        /// SetControlStates.
        /// </summary>
        [Export ("hasCurrentTodo")]
        public bool HasCurrentTodo
        {
            get
            {
                return _hasCurrentTodo;
            }
            set
            {
                WillChangeValue ("hasCurrentTodo");
                _hasCurrentTodo = value;
                DidChangeValue ("hasCurrentTodo");
            }
        }

        private bool _hasCurrentTodo;



        /// <summary>
        /// KVO-compliant flag bound by the UI to show user-assignment features.
        /// </summary>
        [Export ("isUserSupported")]
        public bool IsUserSupported
        {
            get
            {
                return _isUserSupported;
            }
            set
            {
                WillChangeValue ("isUserSupported");
                _isUserSupported = value;
                DidChangeValue ("isUserSupported");
            }
        }

        private bool _isUserSupported;




        public new TodoTableView View
        {
            get
            {
                return (TodoTableView)base.View;
            }
        }




        /// <summary>
        /// Source array for the array controller's binding; replacing it through the setter sends
        /// the KVO notifications that make the table reload.
        /// </summary>
        [Export ("todoListModel")]
        private TodoListModel[] TodoListModels
        {
            get
            {
                return _todoListModel;
            }
            set
            {
                WillChangeValue ("todoListModel");
                _todoListModel = value;
                DidChangeValue ("todoListModel");
            }
        }

        private TodoListModel[] _todoListModel;

        #endregion

        #region Methods


        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();

            // The Elapsed handler is attached once here and detached in Release.
            _refreshTimer.Elapsed += TimerTick;

            InitAutoRefreshTimer ();

            // Double-clicking a row opens the same editor as the Edit actions.
            tvTodos.DoubleClick += (sender, args) => EditTodo();

            // Observing arrangedObjects lets the control states follow every data reload; Release
            // removes this observer.
            acTodos.AddObserver(this, new NSString("arrangedObjects"), NSKeyValueObservingOptions.New, IntPtr.Zero);
            
            _mnuEdit.Name = "mnuEdit";
            _mnuEdit.Text = UIResources.mnuEdit;
            _mnuEdit.Command = new Command { Target = this, Handler = OnMnuEditTodo_Click };

            _mnuAssignUser.Name = "mnuAssignUser";
            _mnuAssignUser.Text = UIResources.mnuAssignUser;
            _mnuAssignUser.Command = new Command { Target = this, Handler = OnMnuAssignUser_Click };

            _mnuStatus.Name = "mnuStatus";
            _mnuStatus.Text = UIResources.mnuStatus;

            _btnLocateRelatedEntry.Name = "mnuLocateRelatedEntry";
            _btnLocateRelatedEntry.Text = UIResources.mnuLocateRelatedEntry;
            _btnLocateRelatedEntry.Command = new Command { Target = this, Handler = OnMnuLocateRelatedEntry_Click };

            foreach (TodoStatus value in Enum.GetValues(typeof(TodoStatus)))
            {
                if (value == TodoStatus.None)
                    continue;

                switch (value)
                {
                    case TodoStatus.Deleted:
                        continue;
                }

                var menuItem = new ToolStripMenuItem();
                menuItem.Text = LocalizationManager.GetEnumText(value);
                menuItem.Tag = (int)value;
                menuItem.Command = new Command { Target = this, Handler = OnMnuChangeStatus_Click };
                menuItem.Enabled = true;
                _mnuStatus.DropDownItems.Add(menuItem);
            }

            mnuTableView.AddItem(_mnuEdit);      
            mnuTableView.AddItem(_sep2);
            mnuTableView.AddItem(_mnuAssignUser);
            mnuTableView.AddItem(_mnuStatus);
            mnuTableView.AddItem(_sep3);
            mnuTableView.AddItem(_btnLocateRelatedEntry);


            tvTodos.Menu = mnuTableView;
            // The delegate recomputes control states each time the context menu opens, so items
            // match the row that was just clicked.
            tvTodos.Menu.Delegate = new TableViewMenuDelegate(this);

            // Appends table export commands to the same context menu.
            TableViewExportHelper.AddTableViewExportMenus(tvTodos.Menu, tvTodos);

            SetControlStates();
        }




        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, nint context)
        {
            // Only arrangedObjects changes from this controller's array controller are handled
            // here; all other notifications go to the base implementation.
            if (keyPath == new NSString("arrangedObjects"))
            {
                if (ofObject == acTodos)
                {
                    SetControlStates();
                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        /// <summary>
        /// Reloads to-dos for the given filter and stores the filter for later refreshes. Nothing
        /// happens until the connection service is ready or while the table outlet is missing.
        /// fullRefresh clears both name caches first, so renamed connections or users are picked
        /// up.
        /// </summary>
        public void RefreshData(TodoFilter todoFilter, bool fullRefresh = false)
        {
            if(!Kernel.ConnectionService.IsReady)
                return;

            if (fullRefresh)
            {
                _connectionNames = null;
                _userNames = null;
            }

            if (tvTodos == null)
                return;

            // The selected row index is captured before the data is replaced and reapplied
            // afterwards; it is restored by position, not by to-do identity.
            var modelSelectedIndex = tvTodos.SelectedRow;

            _currentFilter = todoFilter;
            var todos = TodoManager.GetTodos(todoFilter);

            if (_connectionNames == null)
                _connectionNames = new Dictionary<Guid, string>();

            try
            {
                // The user list is fetched once and cached; on failure the exception is only
                // logged at debug level and the list still loads without user names.
                if (_userNames == null)
                    _userNames = UserManager.GetUsersList(true).ToDictionary(user => user.ID, user => user.Name);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            TodoListModels = todos.Select(CreateTodoListModel).ToArray();

            if (modelSelectedIndex != -1)
            {
                TableViewHelper.SelectRow(tvTodos, modelSelectedIndex);
            }

            // Restarts the countdown: setting Interval on a running System.Timers.Timer resets it,
            // so the next automatic refresh happens one full delay after this one.
            InitAutoRefreshTimer();

        }

        /// <summary>
        /// Default load showing the to-dos of the signed-in user, or an empty user list in the
        /// filter when no user ID is known.
        /// </summary>
        public void RefreshData()
        {
            RefreshData(new TodoFilter() { UserInfoID = SecurityManager.UserInfoID == null ? new Guid[] { } : new[] { SecurityManager.UserInfoID.GetValueOrDefault() } });
        }

        /// <summary>
        /// Recomputes the bound flags and menu item states from the current to-do and security data
        /// source; called on data changes, at load and when the context menu opens.
        /// </summary>
        public void SetControlStates()
        {
            var currentTodo = CurrentTodo;

            HasCurrentTodo = currentTodo != null;
            IsUserSupported = SecurityManager.SecurityDataSource?.IsUserSupported ?? false;

            colAssignedTo.Hidden = !IsUserSupported;
            _mnuAssignUser.Visible = TodoManager.IsUserSupported;

            _mnuAssignUser.Enabled = currentTodo != null;
            _mnuEdit.Enabled = currentTodo != null;
            _mnuStatus.Enabled = currentTodo != null;
            // Locating the related entry also needs the to-do to have a connection ID.
            _btnLocateRelatedEntry.Enabled = currentTodo != null && currentTodo.ConnectionID != null;
        }

        /// <summary>
        /// Exposes the controller as the native object for the menu container interface.
        /// </summary>
        public NSObject ToNSObject()
        {
            return this;
        }

        private void AssignUser()
        {
            // The to-do and its connection are read before the sheet runs and are the ones the
            // assignment is applied to.
            var TODO = CurrentTodo;
            var currentConnection = CurrentConnection;
            var todoAssignUserViewController = new TodoAssignUserViewController(TODO);
            var ma = DialogHelper.RunSheetForController(todoAssignUserViewController);
            // Cancel leaves everything unchanged; OK assigns the chosen user, with no user mapped
            // to Guid.Empty; any other result only refreshes.
            if (ma == DialogResult.Cancel)
                return;

            if (ma == DialogResult.OK)
            {
                TodoManager.AssignTodoUser(currentConnection, TODO, todoAssignUserViewController.TodoEntity.AssignedToUserID ?? Guid.Empty);
            }

            RefreshData(_currentFilter);
        }

        /// <summary>
        /// Enables the timer only when auto-refresh is on and the delay is positive. The option is
        /// in seconds, so a delay of 30 gives an Interval of 30000 ms; a delay of 0 disables it.
        /// </summary>
        private void InitAutoRefreshTimer()
        {
            if (_refreshTimer == null)
                return;

            if (OptionManager.Options.TodoRefreshDelay > 0 && OptionManager.Options.AutoRefreshTodo)
            {
                _refreshTimer.Interval = OptionManager.Options.TodoRefreshDelay * 1000;
                _refreshTimer.Enabled = true;
            }
            else
            {
                _refreshTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Shared by the toolbar Edit button and the table double-click.
        /// </summary>
        private void EditTodo()
        {
            var todo = CurrentTodo;

            if (todo == null)
                return;

            var todoEditorViewController = new TodoEditorViewController();
            todoEditorViewController.Initialize(todo);
            var dialogResult = DialogHelper.RunSheetForController(todoEditorViewController);
            RefreshData(_currentFilter);
        }

        /// <summary>
        /// Skips the refresh when no filter has been set.
        /// </summary>
        private void TimerTick(object sender, ElapsedEventArgs e)
        {
            ThreadManager.Invoke(() =>
            {
                if (_currentFilter == null)
                    return;

                RefreshData(_currentFilter);
            }, false, false);
        }

        /// <summary>
        /// Builds the row model, resolving the connection name through the cache; it relies on each
        /// to-do having a ConnectionID, since the Value accessor is used directly. A connection
        /// that cannot be found is cached as an empty name.
        /// </summary>
        private TodoListModel CreateTodoListModel(TodoEntity todo)
        {
            if (!_connectionNames.ContainsKey(todo.ConnectionID.Value))
            {
                var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(todo.ConnectionID);
                _connectionNames.Add(todo.ConnectionID.Value, connection == null ? string.Empty : connection.NameFormatted);
            }

            var connectionName = _connectionNames[todo.ConnectionID.Value];
            var userName = string.Empty;

            // The user name stays empty when names failed to load, the to-do is unassigned, or the
            // user is not in the cached list.
            if (_userNames != null && todo.AssignedToUserID.HasValue && _userNames.ContainsKey(todo.AssignedToUserID.Value))
            {
                userName = _userNames[todo.AssignedToUserID.Value];
            }

            return new TodoListModel(todo, userName, connectionName);
        }

        /// <summary>
        /// Every container menu item is allowed; enabling is handled by the Enabled flags set in
        /// SetControlStates.
        /// </summary>
        public bool ValidateMenuItem(ToolStripMenuItem item)
        {
            return true;
        }

        public bool ValidateToolbarItem(NSToolbarItem item, ToolStripMenuItem toolStripItem)
        {
            // Toolbar items take their enabled state from the linked menu item.
            item.Enabled = toolStripItem.ShouldEnable();
            return item.Enabled;
        }

        /// <summary>
        /// Cleanup runs only when the base release succeeds; it stops the timer and removes the
        /// observer and handler added in AwakeFromNib.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;
            acTodos.RemoveObserver(this, "arrangedObjects", IntPtr.Zero);
            _refreshTimer.Enabled = false;
            _refreshTimer.Elapsed -= TimerTick;
            return true;
        }

        #endregion Methods

        /// <summary>
        /// Context-menu delegate that refreshes the owner's control states just before the menu is
        /// shown.
        /// </summary>
        private class TableViewMenuDelegate : NSMenuDelegate
        {
            private readonly TodoTableViewController _owner;

            public TableViewMenuDelegate(TodoTableViewController owner)
            {
                _owner = owner;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {

            }

            public override void MenuWillOpen(NSMenu menu)
            {
                _owner.SetControlStates();
            }
        }

        /// <summary>
        /// Row wrapper exposing to-do fields under the key-value-coding names that the table
        /// columns bind to, plus pre-resolved user and connection names.
        /// </summary>
        private class TodoListModel: NSObject
        {
            private readonly string _userName;

            private readonly string _connectionName;

            private TodoEntity _todoEntity;

            public TodoListModel(TodoEntity todoEntity, string userName, string connectionName)
            {
                TodoEntity = todoEntity;
                _userName = userName;
                _connectionName = connectionName;
            }

            [Export("assignedTo")]
            public string AssignedToUserName
            {
                get
                {
                    return _userName;
                }
            }

            [Export("creationDate")]
            public NSDate CreationDate
            {
                get
                {
                    return TodoEntity.CreationDate.ToNSDate();
                }
            }

            [Export("dueDate")]
            public NSDate DueDate
            {
                get
                {
                    // Null when the to-do has no due date, leaving the cell empty.
                    return TodoEntity.DueDate?.ToNSDate();
                }
            }

            [Export("entry")]
            public string ConnectionName
            {
                get
                {
                    return _connectionName;
                }
            }

            [Export("name")]
            public string Name
            {
                get
                {
                    return TodoEntity.Name;
                }
            }

            [Export("priority")]
            public string Priority
            {
                get
                {
                    // An unset priority is shown as an empty string.
                    return TodoEntity.Priority?.ToString() ?? string.Empty;
                }
            }

            [Export("status")]
            public string Status
            {
                get
                {
                    // Finds the display text for the to-do's status among the enum values from
                    // UIHelper; null if no entry matches.
                    return UIHelper.GetEnumValues<TodoStatus>().ToManagedArray<Client.Scaffolds.EnumValueModel>().FirstOrDefault(_ => _.Value == (int)TodoEntity.Status)?.Text;
                }
            }

            public TodoEntity TodoEntity
            {
                get
                {
                    return _todoEntity;
                }
                private set
                {
                    _todoEntity = value;
                }
            }
        }

    }
}
