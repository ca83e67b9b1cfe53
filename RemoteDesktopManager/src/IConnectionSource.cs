namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Interface for view that contain a connectionllist
    /// </summary>
    public interface IConnectionSource
    {
        /// <summary>
        /// Return the selected connection
        /// </summary>
        Business.Connection CurrentConnection { get; }

        /// <summary>
        /// Return the selected connections
        /// </summary>
        Business.Connection[] CurrentConnections { get; }

        /// <summary>
        /// Return the selected connections with the groups for Copy/paste
        /// </summary>
        Business.Connection[] CurrentConnectionsWithGroups { get; }

        /// <summary>
        /// Return the connection and his group parent
        /// </summary>
        Business.Connection CurrentConnectionWithGroup { get; }

        /// <summary>
        /// Return the connection that are focus in the view
        /// </summary>
        Business.Connection CurrentFocusedConnection { get; }

        /// <summary>
        /// Return the selected view
        /// </summary>
        string CurrentGroup { get; }

        /// <summary>
        /// Return the selected connection when only group are selected
        /// </summary>
        Business.Connection CurrentGroupConnection { get; }

        /// <summary>
        /// If the view connectionlist is the source for Repository
        /// </summary>
        bool IsConnectionRootSelected { get; }

        /// <summary>
        /// If the view is a group
        /// </summary>
        bool IsGroupSelected { get; }

        /// <summary>
        /// Get the RootType of the view 
        /// </summary>
        ConnectionRootType RootType { get; }

        /// <summary>
        /// checkOnline is passed through unchanged by every refresh method.
        /// </summary>
        void BeginRefreshView(bool checkOnline);

        void BeginRename();

        void EndRefreshView(bool checkOnline);

        /// <summary>
        /// A group is named together with its root type, so the same group name under different
        /// roots is a different target.
        /// </summary>
        void ExpandGroup(string groupName, ConnectionRootType connectionRootType);

        void ExpandGroup(string groupName) => ExpandGroup(groupName, ConnectionRootType.Default);

        void NotifyCurrentConnectionListChanged();

        void RefreshView(bool checkOnline = false);

        void RefreshViewChangeRepository(bool checkOnline);

        /// <param name="extendSelection">Determine if the select connection is extended with the previous selection or not</param>
        void SelectConnection(Business.Connection connection, bool extendSelection = false);

        /// <summary>
        /// Unlike SelectConnection, this has no extendSelection flag.
        /// </summary>
        void SelectConnections(Business.Connection[] connections);

        /// <summary>
        /// With includeGroups the entries' folders are selected too; a source that cannot do that selects
        /// the entries alone.
        /// </summary>
        void SelectConnections(Business.Connection[] connections, bool includeGroups) => SelectConnections(connections);

        void SelectGroup(string groupName, ConnectionRootType connectionRootType);

        void SelectGroup(string groupName) => SelectGroup(groupName, ConnectionRootType.Default);

        /// <summary>
        /// The context of the view, which tells which engine its entries come from.
        /// </summary>
        ConnectionSourceContext ConnectionSourceContext => ConnectionSourceContext.Default;
    }
}
