/*
 * Exposes a SELROVIAConnectionsViewModel through IConnectionSource so shared actions can read and
 * change its selection. Reads are forwarded to the view model. The members for groups, focus and
 * selection return the same plain connection values, because this source never reports a group or
 * root as selected. Both refresh members reload the connections, and the group, rename and
 * begin/end refresh members do nothing.
 */
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels.SELROVIA;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Navigation
{
    internal sealed class SELROVIAConnectionSourceAdapter : IConnectionSource
    {
        private readonly SELROVIAConnectionsViewModel viewModel;

        public SELROVIAConnectionSourceAdapter(SELROVIAConnectionsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// ConnectionSourceContext and RootType have no setter and no initializer, so they always
        /// hold their default values.
        /// </summary>
        public ConnectionSourceContext ConnectionSourceContext { get; }

        public Connection CurrentConnection => viewModel.CurrentConnection;
        public (ConnectionEngine engine, Connection connection) CurrentConnectionEx => viewModel.CurrentConnectionEx;
        public Connection[] CurrentConnections => viewModel.CurrentConnections;
        public ConnectionCollection CurrentConnectionsEx => viewModel.CurrentConnectionsEx;
        public Connection[] CurrentConnectionsWithGroups => CurrentConnections;
        public Connection CurrentConnectionWithGroup => CurrentConnection;
        public Connection CurrentFocusedConnection => CurrentConnection;
        public string CurrentGroup => CurrentConnection?.GroupMain;
        /// <summary>
        /// CurrentGroup is the current connection's GroupMain and is null when nothing is current.
        /// The virtual group connection is looked up on the engine from that value.
        /// </summary>
        public Connection CurrentGroupConnection => Engine.GetVirtualGroupConnection(CurrentGroup);
        public Connection[] CurrentSelection => CurrentConnections;
        public ConnectionEngine Engine => viewModel.Engine;
        public bool IsConnectionRootSelected => false;
        public bool IsGroupSelected => false;
        public ConnectionRootType RootType { get; }

        public void BeginRefreshView(bool checkOnline)
        {
        }

        public void BeginRename()
        {
        }

        public void EndRefreshView(bool checkOnline)
        {
        }

        public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
        {
        }

        public void NotifyCurrentConnectionListChanged()
        {
        }

        public void RefreshView(bool checkOnline)
        {
            viewModel.LoadConnections();
        }

        public void RefreshViewChangeRepository(bool checkOnline)
        {
            viewModel.LoadConnections();
        }

        /// <summary>
        /// The selection is always cleared first, so a null connection or one not in the list
        /// leaves nothing selected. Items are matched by ID, only the first match is selected, and
        /// expand is ignored.
        /// </summary>
        public void SelectConnection(Connection connection, bool expand)
        {
            viewModel.SelectedItems.Clear();
            if (connection == null)
            {
                return;
            }

            var item = viewModel.Connections.FirstOrDefault(i => i.Connection?.ID == connection.ID);
            if (item != null)
            {
                viewModel.SelectedItems.Add(item);
            }
        }

        public void SelectConnection(Connection connection)
        {
            SelectConnection(connection, false);
        }

        /// <summary>
        /// A null array clears the selection and stops. Otherwise every list item whose ID is in
        /// connections is selected. Null entries are skipped, and includeGroups is ignored. Each
        /// item is checked against the whole array, so 200 items and 50 connections take up to
        /// 10,000 comparisons.
        /// </summary>
        public void SelectConnections(Connection[] connections, bool includeGroups = false)
        {
            viewModel.SelectedItems.Clear();
            if (connections == null)
            {
                return;
            }

            foreach (var item in viewModel.Connections.Where(i =>
                         i.Connection != null && connections.Any(c => c != null && c.ID == i.Connection.ID)))
            {
                viewModel.SelectedItems.Add(item);
            }
        }

        public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
        {
        }
    }
}
