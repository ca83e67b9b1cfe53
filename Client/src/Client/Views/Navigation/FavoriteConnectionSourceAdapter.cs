/*
 * Lets code written against the tree-based connection source interface work with the favorites
 * list. Selection and reloads are forwarded to the favorites view model. That model has no groups,
 * tree nodes or tree widget, so group-related members return fixed values or reuse the plain
 * connection selection, and tree operations such as expanding, collapsing and renaming do nothing.
 */
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Favorites;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Navigation;

internal sealed class FavoriteConnectionSourceAdapter(FavoriteConnectionsViewModel viewModel) : ITreeConnectionSource
{
    public ConnectionSourceContext ConnectionSourceContext => ConnectionSourceContext.Favorite;

    public Connection? CurrentConnection => viewModel.CurrentConnection;

    public (ConnectionEngine, Connection) CurrentConnectionEx => viewModel.CurrentConnectionEx;

    public Connection[] CurrentConnections => viewModel.CurrentConnections;

    public ConnectionCollection CurrentConnectionsEx => viewModel.CurrentConnectionsEx;

    /// <summary>
    /// With no groups in favorites, the group-aware selections return the same values as the plain
    /// ones.
    /// </summary>
    public Connection[] CurrentConnectionsWithGroups => viewModel.CurrentConnections;

    public Connection? CurrentConnectionWithGroup => viewModel.CurrentConnection;

    public Connection? CurrentFocusedConnection => viewModel.CurrentConnection;

    /// <summary>
    /// An empty group name and a null group connection both mean that no group is selected.
    /// </summary>
    public string? CurrentGroup => string.Empty;

    public Connection? CurrentGroupConnection => null;

    public string? CurrentSelectedCustomFolder => viewModel.CurrentSelectedCustomFolder;

    /// <summary>
    /// This returns an empty array rather than null, so callers can iterate over it without a
    /// check.
    /// </summary>
    public ITreeListNode[]? CurrentSelectedNodes => [];

    public bool IsConnectionRootSelected => false;

    public bool IsCustomFolderSelected => !string.IsNullOrEmpty(viewModel.CurrentSelectedCustomFolder);

    /// <summary>
    /// True only when the selected favorite is itself a connection of type Group.
    /// </summary>
    public bool IsGroupSelected => viewModel.CurrentConnection?.ConnectionType == ConnectionType.Group;

    public ConnectionRootType RootType => ConnectionRootType.None;

    public ITreeList? TreeView => null;

    /// <summary>
    /// Each refresh variant reloads the whole favorites list at once; checkOnline is ignored, and
    /// EndRefreshView has nothing to finish.
    /// </summary>
    public void BeginRefreshView(bool checkOnline)
    {
        viewModel.LoadFavoriteConnections();
    }

    public void BeginRename() { }

    public void CollapseAll() { }

    public void EndRefreshView(bool checkOnline) { }

    public void ExpandAll() { }

    public void ExpandGroup(string groupName, ConnectionRootType connectionRootType) { }

    public Connection[] GetGroupConnections(ITreeListNode nodeParam, bool includeConnectionGroup) => [];

    public void NotifyCurrentConnectionListChanged()
    {
        viewModel.LoadFavoriteConnections();
    }

    public void RefreshView(bool checkOnline)
    {
        viewModel.LoadFavoriteConnections();
    }

    public void RefreshViewChangeRepository(bool checkOnline)
    {
        viewModel.LoadFavoriteConnections();
    }

    public void SelectConnection(Connection connection, bool expand)
    {
        viewModel.SelectConnection(connection);
    }

    public void SelectConnection(Connection connection)
    {
        viewModel.SelectConnection(connection);
    }

    /// <summary>
    /// Only the first entry is passed to the view model; includeGroups is ignored, and an empty
    /// array changes nothing.
    /// </summary>
    public void SelectConnections(Connection[] connections, bool includeGroups = false)
    {
        if (connections.Length > 0)
        {
            viewModel.SelectConnection(connections[0]);
        }
    }

    public void SelectGroup(string groupName, ConnectionRootType connectionRootType) { }

    public void SelectView() { }

    public void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName) { }

    public void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName) { }
}
