using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TodoTableViewController")]
    public class TodoTableViewController : BaseViewController, IToolStripMenuItemContainer
    {
        /// <summary>
        /// The value lives in the shared options, not in this controller. The setter wraps the
        /// change in Will/DidChangeValue so bound controls update, then calls SetTimer so the timer
        /// starts or stops at once.
        /// </summary>
        [Export("autoRefreshTodo")]
        public bool AutoRefreshTodo
        {
            get => OptionManager.Options.AutoRefreshTodo;
            set
            {
                WillChangeValue("autoRefreshTodo");

                OptionManager.Options.AutoRefreshTodo = value;

                DidChangeValue("autoRefreshTodo");

                SetTimer();
            }
        }

        public Connection CurrentConnection => CurrentTodo == null ? null : (Connection)EngineCurrencyManager.DataSourceEngine.FindConnection(CurrentTodo.ConnectionID);

        public TodoEntity CurrentTodo
        {
            get
            {
                if (acTodos == null) { return null; }
                if (acTodos.SelectedObjects.Length < 1)
                {
                    if (tvTodos.ClickedRow == -1) {
                        return null;
                    }
                }

                TodoListModel item = null;
                if (tvTodos.ClickedRow > -1)
                {
                    // The index goes into ArrangedObjects, the order the table displays, rather
                    // than into the raw content, because the row number refers to the displayed
                    // order.
                    item = acTodos.ArrangedObjects().Cast<TodoListModel>().ToArray()[(long)tvTodos.ClickedRow];
                }
                else
                {
                    item = acTodos.SelectedObjects.Cast<TodoListModel>().FirstOrDefault();
                }

                return item?.TodoEntity;
            }
        }

        /// <summary>
        /// Exported for nib bindings and set only from SetControlStates.
        /// </summary>
        [Export("hasCurrentTodo")]
        public bool HasCurrentTodo
        {
            get => hasCurrentTodo;

            set
            {
                WillChangeValue("hasCurrentTodo");

                hasCurrentTodo = value;

                DidChangeValue("hasCurrentTodo");
            }
        }

        [Export("isUserSupported")]
        public bool IsUserSupported
        {
            get => isUserSupported;

            set
            {
                WillChangeValue("isUserSupported");

                isUserSupported = value;

                DidChangeValue("isUserSupported");
            }
        }

        public new TodoTableView View => (TodoTableView)base.View;

        /// <summary>
        /// The whole array is replaced inside Will/DidChangeValue, which is how observers bound to
        /// this key learn that new data arrived.
        /// </summary>
        [Export("todoListModel")]
        TodoListModel[] todoListModel
        {
            get => todoListModelInternal;

            set
            {
                WillChangeValue("todoListModel");

                todoListModelInternal = value;

                DidChangeValue("todoListModel");
            }
        }

		public TodoTableViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public TodoTableViewController (NSCoder coder) : base (coder)
		{
		}

		public TodoTableViewController () : base ("TodoTableViewController", NSBundle.MainBundle)
		{
		}

        /// <summary>
        /// Outlets are null until the nib loads, which is why CurrentTodo and RefreshData check for
        /// null.
        /// </summary>
        [Outlet]
        AppKit.NSArrayController acTodos { get; set; }

        [Outlet]
        AppKit.NSTableColumn colAssignedTo { get; set; }

        [Outlet]
        AppKit.NSMenu mnuTableView { get; set; }

        [Outlet]
        AppKit.NSTableView tvTodos { get; set; }

        [Action("butAssignUser_Click:")]
        void butAssignUser_Click(Foundation.NSObject sender)
        {
            AssignUser();
        }

        [Action("butDeleteTodo_Click:")]
        void butDeleteTodo_Click(Foundation.NSObject sender)
        {
            if (CurrentTodo == null)
                return;

            if (!Kernel.UIService.ShowConfirmationMessage(MsgResources.DeleteThisTodo))
                return;

            TodoManager.AssignTodoStatus(EngineCurrencyManager.DataSourceEngine.FindConnection(CurrentTodo.ConnectionID), CurrentTodo, TodoStatus.Deleted);
			RefreshData(todoFilter);
		}

        [Action("butEditTodo_Click:")]
        void butEditTodo_Click(Foundation.NSObject sender)
        {
            EditTodo();
        }

		[Action("butFilter_Click:")]
		void butFilter_Click(Foundation.NSObject sender)
		{
			TodoFilterViewController viewController = new TodoFilterViewController();
			var dialogResult = DialogHelper.RunSheetForController(viewController);
			if (dialogResult != DialogResult.OK) { return; }

			var filter = viewController.TodoFilter;
			filter.ConnectionID = todoFilter.ConnectionID;
			OptionManager.Options.TodoFilterOption = viewController.TodoFilterOption;

			RefreshData(filter);
		}

		[Action("butNewTodo_Click:")]
        void butNewTodo_Click(Foundation.NSObject sender)
        {
            TodoEntity todoEntity = new TodoEntity();

            if (this.todoFilter != null)
                todoEntity.ConnectionID = this.todoFilter.ConnectionID;

            if (todoEntity.ConnectionID == null)
            {
                if (UIManager.FrmMain.CurrentConnectionWithGroup == null)
                    return;
                if (UIManager.FrmMain.CurrentConnectionWithGroup.GroupDetails.IsVirtual)
                {
                    if (!SecurityManager.CanAdd(UIManager.FrmMain.CurrentConnectionWithGroup).Result || !SecurityManager.CanEdit(UIManager.FrmMain.CurrentConnectionWithGroup).Result)
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheAddAndEditRightsAreRequiredWhenAddingATodoToAVirtualFolder);
                        return;
                    }

                    ConnectionManager.SaveConnection(ConnectionManager.DataSource, UIManager.FrmMain.CurrentConnectionWithGroup);
                }
                todoEntity.ConnectionID = UIManager.FrmMain.CurrentConnectionWithGroup.ID;
            }

            TodoEditorViewController viewController = new TodoEditorViewController();
            viewController.Initialize(todoEntity);
            var result = DialogHelper.RunSheetForController(viewController);

            // The list is reloaded only when the editor closes with OK.
            if (result == DialogResult.OK)
				RefreshData(this.todoFilter);
        }

        [Action("butRefresh_Click:")]
        void butRefresh_Click(Foundation.NSObject sender)
        {
			RefreshData(todoFilter);
        }

        /// <summary>
        /// Each outlet is disposed and nulled, and the null checks make a second call do nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
		{
            if (this.mnuTableView != null) {
				this.mnuTableView.Dispose ();
				this.mnuTableView = null;
			}

			if (this.acTodos != null) {
				this.acTodos.Dispose ();
				this.acTodos = null;
			}
            if (this.colAssignedTo != null)
            {
                this.colAssignedTo.Dispose ();
                this.colAssignedTo = null;
            }
            if (this.tvTodos != null)
            {
                this.tvTodos.Dispose ();
                this.tvTodos = null;
            }
		}

        /// <summary>
        /// The context-menu items are created once per controller and configured in AwakeFromNib.
        /// The two separators are typed as ToolStripMenuItem but built as ToolStripSeparator.
        /// </summary>
        readonly ToolStripMenuItem mnuAssignUser = new ToolStripMenuItem();
        readonly ToolStripMenuItem mnuEdit = new ToolStripMenuItem();
        readonly ToolStripMenuItem mnuLocateEntry = new ToolStripMenuItem();
        readonly ToolStripMenuItem mnuChangeStatus = new ToolStripMenuItem();
        readonly ToolStripMenuItem mnuSeparator1 = new ToolStripSeparator();
        readonly ToolStripMenuItem mnuSeparator2 = new ToolStripSeparator();
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
        /// RefreshTimer_Elapsed marshals its work through ThreadManager.
        /// </summary>
        readonly System.Timers.Timer refreshTimer = new System.Timers.Timer();
        /// <summary>
        /// The filter used by the last refresh. Every action and the timer reload the list with it.
        /// </summary>
        TodoFilter todoFilter = new TodoFilter();
        private bool hasCurrentTodo;
		private bool isUserSupported;
		private TodoListModel[] todoListModelInternal;
		/// <summary>
		/// Keyed by connection ID and by user ID. Both survive across refreshes and are dropped
		/// only by a full refresh.
		/// </summary>
		private Dictionary<Guid, string> connectionNameCache;
		private Dictionary<Guid, string> userNameCache;

		/// <summary>
		/// Hooks the timer and starts it according to the options, hooks double-click editing,
		/// observes selection changes on the array controller, and builds the context menu.
		/// </summary>
		public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			refreshTimer.Elapsed += RefreshTimer_Elapsed;
			SetTimer();

            tvTodos.DoubleClick += TvTodos_DoubleClick;
            acTodos.AddObserver(this, "selectionIndexes".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);

			mnuEdit.Name = "mnuEdit";
			mnuEdit.Text = UIResources.mnuEdit;
			mnuEdit.Command = new Command { Target = this, Handler = MnuEditTodo_Click };

			mnuAssignUser.Name = "mnuAssignUser";
			mnuAssignUser.Text = UIResources.mnuAssignUser;
			mnuAssignUser.Command = new Command { Target = this, Handler = MnuAssignUser_Click };

			mnuChangeStatus.Name = "mnuStatus";
			mnuChangeStatus.Text = UIResources.mnuStatus;

			mnuLocateEntry.Name = "mnuLocateRelatedEntry";
			mnuLocateEntry.Text = UIResources.mnuLocateRelatedEntry;
			mnuLocateEntry.Command = new Command { Target = this, Handler = MnuLocateRelatedEntry_Click };

			foreach (TodoStatus todoStatus in Enum.GetValues(typeof(TodoStatus)))
            {
                switch (todoStatus)
                {
                    case TodoStatus.Deleted:
                    case TodoStatus.UnDefined:
                        continue;
                }

                var toolStripMenuItem = new ToolStripMenuItem
                {
                    Text = LocalizationManager.GetEnumText<TodoStatus>(todoStatus),
                    Command = new Command { Target = this, Handler = MnuChangeStatus_Click },
                    Enabled = true,
                };
                ((IToolStripMenuItem)toolStripMenuItem).Tag = todoStatus;

                mnuChangeStatus.DropDownItems.Add(toolStripMenuItem);
            }

			mnuTableView.AddItem(mnuEdit);
			mnuTableView.AddItem(mnuSeparator1);
			mnuTableView.AddItem(mnuAssignUser);
			mnuTableView.AddItem(mnuChangeStatus);
			mnuTableView.AddItem(mnuSeparator2);
			mnuTableView.AddItem(mnuLocateEntry);
			tvTodos.Menu = mnuTableView;
			// The delegate calls SetControlStates each time the menu opens, so the enabled items
			// match the row that was clicked.
			tvTodos.Menu.Delegate = new CustomMenuDelegate(this);

			// The export menu items are appended after the controller's own items.
			TableViewExportHelper.AddTableViewExportMenus(tvTodos.Menu, tvTodos);

			SetControlStates();
        }

        /// <summary>
        /// Handles only selectionIndexes changes from acTodos. Every other notification goes to the
        /// base class, as KVO requires for notifications this class did not register for.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if (keyPath == "selectionIndexes".ToNSString())
            {
                if (ofObject == this.acTodos)
                {
                    SetControlStates();
                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public void RefreshData(TodoFilter todoFilter, bool fullRefresh = false)
        {
            if (!Kernel.ConnectionService.IsReady)
                return;

            if (fullRefresh)
            {
                connectionNameCache = null;
                userNameCache = null;
            }

            if (tvTodos == null)
                return;

            var selectedRow = tvTodos.SelectedRow;
            // The filter is stored before the fetch, so later actions and the timer reuse it.
            this.todoFilter = todoFilter;
            var todos = TodoManager.GetTodos(todoFilter);

            if (connectionNameCache == null)
                connectionNameCache = new Dictionary<Guid, string>();

            try
            {
                // A failure to load the user list is logged and swallowed. The cache then stays
                // null and is tried again on the next refresh; until then CreateListModel leaves
                // AssignedTo empty.
                if (userNameCache == null)
                    userNameCache = UserManager.GetUsersList(true).ToDictionary(user => user.ID, user => user.Name);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }

            todoListModel = todos.Select(CreateListModel).ToArray();

            if (selectedRow != -1)
                TableViewHelper.SelectRow(tvTodos, selectedRow, false);

            // Setting the interval on a running System.Timers.Timer restarts its count, so the
            // next automatic refresh comes one full delay after this one.
            SetTimer();
        }

        public void RefreshData()
        {
            TodoFilter filter = new TodoFilter();
            filter.UserInfoID = SecurityManager.UserInfoID.HasValue ? new[] { SecurityManager.UserInfoID.Value } : new Guid[0];
            RefreshData(filter);
        }

        public void SetControlStates()
        {
            var todo = CurrentTodo;
            HasCurrentTodo = todo != null;
            IsUserSupported = SecurityManager.SecurityDataSource != null && SecurityManager.SecurityDataSource.IsUserSupported;
            colAssignedTo.Hidden = !IsUserSupported;

            mnuAssignUser.Visible = TodoManager.IsUserSupported;
            mnuAssignUser.Enabled = todo != null;
            mnuEdit.Enabled = todo != null;
            mnuChangeStatus.Enabled = todo != null;
            mnuLocateEntry.Enabled = todo != null && todo.ConnectionID.HasValue;
        }

        public NSObject ToNSObject()
        {
            return this;
        }

        /// <summary>
        /// Always true; enablement is set directly on the items by SetControlStates.
        /// </summary>
        public bool ValidateMenuItem(ToolStripMenuItem item)
        {
            return true;
        }

        public bool ValidateToolbarItem(NSToolbarItem item, ToolStripMenuItem toolStripItem)
        {
            item.Enabled = toolStripItem.ShouldEnable();
            return item.Enabled;
        }

        /// <summary>
        /// The observer and timer are unhooked only when the base release succeeds; on false they
        /// stay in place.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            acTodos.RemoveObserver(this, "selectionIndexes", IntPtr.Zero);
            refreshTimer.Enabled = false;
            refreshTimer.Elapsed -= RefreshTimer_Elapsed;
            return true;
        }

        void AssignUser()
        {
            var todo = CurrentTodo;
            var connection = CurrentConnection;
            TodoAssignUserViewController viewController = new TodoAssignUserViewController(todo);
            var result = DialogHelper.RunSheetForController(viewController);
            if (result == DialogResult.Cancel)
                return;

            if (result == DialogResult.OK)
            {
                var assignedToUserID = viewController.TodoEntity.AssignedToUserID;
                TodoManager.AssignTodoUser(connection, todo, assignedToUserID ?? Guid.Empty);
            }

            RefreshData(todoFilter);
        }

        /// <summary>
        /// The delay in the options is in seconds; for example, 30 becomes an Interval of 30000 ms.
        /// A delay of zero or less, or auto refresh turned off, disables the timer.
        /// </summary>
        void SetTimer()
        {
            if (refreshTimer == null)
                return;

            if (OptionManager.Options.TodoRefreshDelay > 0 && OptionManager.Options.AutoRefreshTodo)
            {
                refreshTimer.Interval = OptionManager.Options.TodoRefreshDelay * 1000;
                refreshTimer.Enabled = true;
            }
            else
            {
                refreshTimer.Enabled = false;
            }
        }

        /// <summary>
        /// The list is reloaded whatever the editor's result.
        /// </summary>
        void EditTodo()
        {
            var todo = CurrentTodo;
            if (todo == null)
                return;

            TodoEditorViewController viewController = new TodoEditorViewController();
            viewController.Initialize(todo);
            DialogHelper.RunSheetForController(viewController);
            RefreshData(todoFilter);
        }

        /// <summary>
        /// Each exported overload is the Objective-C selector target and forwards to the (object,
        /// EventArgs) overload. Only the status handler passes its sender on, because it needs the
        /// item's Tag.
        /// </summary>
        [Export("MnuAssignUser_Click:")]
        void MnuAssignUser_Click(NSObject sender)
        {
            MnuAssignUser_Click(null, EventArgs.Empty);
        }

        void MnuAssignUser_Click(object sender, EventArgs e)
        {
            AssignUser();
        }

        [Export("MnuChangeStatus_Click:")]
        void MnuChangeStatus_Click(NSObject sender)
        {
            MnuChangeStatus_Click((object)sender, EventArgs.Empty);
        }

        void MnuChangeStatus_Click(object sender, EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
                return;

            TodoManager.AssignTodoStatus(CurrentConnection, CurrentTodo, (TodoStatus)((IToolStripMenuItem)menuItem).Tag);
            RefreshData(todoFilter);
        }

        [Export("MnuEditTodo_Click:")]
        void MnuEditTodo_Click(NSObject sender)
        {
            MnuEditTodo_Click(null, EventArgs.Empty);
        }

        void MnuEditTodo_Click(object sender, EventArgs e)
        {
            EditTodo();
        }

        [Export("MnuLocateRelatedEntry_Click:")]
        void MnuLocateRelatedEntry_Click(NSObject sender)
        {
            MnuLocateRelatedEntry_Click(null, EventArgs.Empty);
        }

        void MnuLocateRelatedEntry_Click(object sender, EventArgs e)
        {
            if (CurrentTodo == null)
                return;

            if (Kernel.UIService.FrmMain != null)
                Kernel.UIService.FrmMain.SelectConnections(new Connection[] { EngineCurrencyManager.DataSourceEngine.FindConnection(CurrentTodo.ConnectionID) }, false);
        }

        void RefreshFromTimer()
        {
            if (todoFilter == null)
                return;

            RefreshData(todoFilter);
        }

        /// <summary>
        /// Runs on the timer's thread and hands the refresh to ThreadManager.Invoke.
        /// </summary>
        void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ThreadManager.Invoke(new Action(RefreshFromTimer), false, false);
        }

        void TvTodos_DoubleClick(object sender, EventArgs e)
        {
            EditTodo();
        }

        TodoListModel CreateListModel(TodoEntity todo)
        {
            if (!connectionNameCache.ContainsKey(todo.ConnectionID.Value))
            {
                var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(todo.ConnectionID);
                connectionNameCache.Add(todo.ConnectionID.Value, connection == null ? string.Empty : connection.NameFormatted);
            }

            string entry = connectionNameCache[todo.ConnectionID.Value];
            string assignedTo = string.Empty;
            if (userNameCache != null && todo.AssignedToUserID.HasValue && userNameCache.ContainsKey(todo.AssignedToUserID.Value))
                assignedTo = userNameCache[todo.AssignedToUserID.Value];

            return new TodoListModel(todo, assignedTo, entry);
        }

        /// <summary>
        /// Menu delegate that refreshes the controller's control states when the menu opens; it
        /// does nothing on highlight.
        /// </summary>
        class CustomMenuDelegate : NSMenuDelegate
        {
            private readonly TodoTableViewController controller;

            public CustomMenuDelegate(TodoTableViewController controller)
            {
                this.controller = controller;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void MenuWillOpen(NSMenu menu)
            {
                this.controller.SetControlStates();
            }
        }

        class TodoListModel : NSObject
        {
            private readonly string assignedTo;
            private readonly string entry;

            public TodoListModel(TodoEntity todoEntity, string assignedTo, string entry)
            {
                TodoEntity = todoEntity;
                this.assignedTo = assignedTo;
                this.entry = entry;
            }

            [Export("assignedTo")]
            public string AssignedTo { get { return this.assignedTo; } }

            [Export("entry")]
            public string Entry { get { return this.entry; } }
            
            [Export("name")]
            public string Name { get { return TodoEntity.Name; } }

            [Export("priority")]
            public string Priority { get { return TodoEntity.Priority.HasValue ? TodoEntity.Priority.ToString() : string.Empty; } }
            
            public TodoEntity TodoEntity { get; private set; }
        }
    }
}
