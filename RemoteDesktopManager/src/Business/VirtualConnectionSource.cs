using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A connection source that is no view: it holds the given entries as its selection, so an
    /// action can run on entries that no list or tree shows. There is no tree, so refreshing,
    /// renaming and group selection do nothing.
    /// </summary>
    public class VirtualConnectionSource : IConnectionSource
    {
        private Connection[] connections;

        public VirtualConnectionSource(params Connection[] connections)
        {
            this.connections = connections?.Where(c => c != null).ToArray() ?? Array.Empty<Connection>();
        }

        public Connection CurrentConnection => this.connections.FirstOrDefault();

        public Connection[] CurrentConnections => this.connections;

        public Connection[] CurrentConnectionsWithGroups => this.connections;

        public Connection CurrentConnectionWithGroup => this.CurrentConnection;

        public Connection CurrentFocusedConnection => this.CurrentConnection;

        public string CurrentGroup => this.CurrentConnection?.Group;

        public Connection CurrentGroupConnection => null;

        public bool IsConnectionRootSelected => false;

        public bool IsGroupSelected => false;

        public ConnectionRootType RootType => ConnectionRootType.Default;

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

        public void RefreshView(bool checkOnline = false)
        {
        }

        public void RefreshViewChangeRepository(bool checkOnline)
        {
        }

        public void SelectConnection(Connection connection, bool extendSelection = false)
        {
            var selection = extendSelection ? this.connections.Append(connection) : new[] { connection };
            this.connections = selection.Where(c => c != null).Distinct().ToArray();
        }

        public void SelectConnections(Connection[] connections)
        {
            this.connections = connections?.Where(c => c != null).ToArray() ?? Array.Empty<Connection>();
        }

        public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
        {
        }
    }
}
