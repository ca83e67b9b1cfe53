/*
 * Shows the user's private connections as a flat list in a ConnectionTreeView and handles its
 * double-click, header and row right-click, and selection events. LoadPersonalConnections
 * refreshes PrivateConnectionManager before reading its Connections, so the tree shows the
 * manager's newest list. Drag and drop is enabled on the tree when the view is built.
 */
using Client.Helpers;
using Client.Menus;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Utils = Client.Utils.Utils;

namespace Client.Views.Navigation
{
    public class NavigationPersonalConnectionTreeView : Box
    {
        public NavigationPersonalConnectionTreeView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private NavigationPersonalConnectionTreeView(Builder builder) : base(builder.GetRawOwnedObject("NavigationPersonalConnectionTreeView"))
        {
            builder.Autoconnect(this);

            this.Translate();

            ConnectionTree = new ConnectionTreeView(ConnectionSourceContext.ConnectionPrivateTreeListView, OptionManager.OptionExtension.ConnectionPrivateTreeListViewInfo, builder.GetRawOwnedObject("connectionTree"))
            {
                ViewMode = ConnectionViewMode.RawConnectionList
            };

            ConnectionTree.OnDoubleClick += OnDoubleClick;
            ConnectionTree.OnTreeRightClick += OnTreeRightClick;
            ConnectionTree.OnHeaderRightClick += OnHeaderRightClick;
            ConnectionTree.OnSelectionChange += OnSelectionChange;
            ConnectionTree.EnableDragDrop();
        }

        public ConnectionTreeView ConnectionTree { get; }

        public void LoadPersonalConnections()
        {
            PrivateConnectionManager.Refresh();
            ConnectionTree.LoadConnectionList(PrivateConnectionManager.Connections, ConnectionViewMode.RawConnectionList);
        }

        /// <summary>
        /// A session is opened only when an actual connection is selected. An empty selection does
        /// nothing.
        /// </summary>
        private void OnDoubleClick(IConnectionSource? source)
        {
            if (source!.CurrentConnection != null)
            {
                ActionStateManager.OpenSessionState!.ExecuteCommand(source);
            }
        }

        /// <summary>
        /// Right-clicking a column header opens a menu built for that column and this tree.
        /// </summary>
        private void OnHeaderRightClick(TreeViewColumn column)
        {
            using TreeViewColumnMenu menu = new TreeViewColumnMenu(column, ConnectionTree);
            menu.Popup();
        }

        /// <summary>
        /// The row menu is chosen by SessionMenuManager from the current selection source.
        /// </summary>
        private void OnTreeRightClick(IConnectionSource? source)
        {
            SessionMenuManager.GetSessionMenu(source)!.Popup();
        }

        /// <summary>
        /// Follows the same focus flow as the PAM navigation view, with two differences. There is
        /// no CancelFocusDashboard flag, so the dashboard is focused each time an unfocusable
        /// connection is selected and the option is on. It also reads CurrentConnection rather than
        /// CurrentConnectionWithGroup.
        /// </summary>
        private void OnSelectionChange(IConnectionSource? source)
        {
            EmbeddedViewManager.ConnectionDidChange(source);

            Connection? connection = source!.CurrentConnection;

            if (EmbeddedViewManager.IsConnectionFocused(connection))
            {
                return;
            }

            if (!ConnectionManager.CanFocusConnection(connection))
            {
                if (connection != null && OptionManager.Options.AutoFocusDashboard)
                {
                    EmbeddedViewManager.FocusDashboard();
                }

                return;
            }

            if (OptionManager.Options.AutoFocusTabOnItemSelect)
            {
                ThreadManager.Push(() => ConnectionManager.FocusConnection(connection!), 100);
            }
        }
    }
}
