/*
 * Two adapters let code written against the generic connection-source interfaces read and drive a
 * view model's selection. One wraps the favorite-connections view model and the other wraps a
 * second connection-list view model. Each adapter keeps only its view model and forwards calls to
 * it. Members with no counterpart in the view model return fixed values (empty arrays, null,
 * false) or do nothing. The favorites adapter reloads its whole list on every refresh or change
 * notification, while the second adapter reloads only on its two refresh methods and selects by
 * matching connection IDs.
 */
using Avalonia.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Favorites;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels.SELROVIA;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Linq;

namespace Client.Views.Navigation;

internal sealed class FavoriteConnectionSourceAdapter : ITreeConnectionSource, IConnectionSource, IConnectionSourceEx
{
	private readonly FavoriteConnectionsViewModel viewModel;

	public FavoriteConnectionSourceAdapter(FavoriteConnectionsViewModel viewModel)
	{
		this.viewModel = viewModel;
	}

	public ConnectionSourceContext ConnectionSourceContext => ConnectionSourceContext.Favorite;

	public Connection CurrentConnection => viewModel.CurrentConnection;

	public (ConnectionEngine, Connection) CurrentConnectionEx => viewModel.CurrentConnectionEx;

	public Connection[] CurrentConnections => viewModel.CurrentConnections;

	public ConnectionCollection CurrentConnectionsEx => viewModel.CurrentConnectionsEx;

	/// <summary>
	/// The with-group, focused and selection variants below return the same current connection or
	/// connections as the plain properties, unchanged.
	/// </summary>
	public Connection[] CurrentConnectionsWithGroups => viewModel.CurrentConnections;

	public Connection CurrentConnectionWithGroup => viewModel.CurrentConnection;

	public Connection CurrentFocusedConnection => viewModel.CurrentConnection;

	/// <summary>
	/// The group name is always empty and the group connection always null here, but
	/// IsGroupSelected can still be true.
	/// </summary>
	public string CurrentGroup => string.Empty;

	public Connection? CurrentGroupConnection => null;

	public string CurrentSelectedCustomFolder => viewModel.CurrentSelectedCustomFolder;

	public ITreeListNode[] CurrentSelectedNodes => Array.Empty<ITreeListNode>();

	public Connection[] CurrentSelection => viewModel.CurrentConnections;

	public bool IsConnectionRootSelected => false;

	/// <summary>
	/// A custom folder counts as selected only when the view model's folder name is neither null
	/// nor empty.
	/// </summary>
	public bool IsCustomFolderSelected => !string.IsNullOrEmpty(viewModel.CurrentSelectedCustomFolder);

	/// <summary>
	/// This is true when the current connection is itself of type Group. With no current
	/// connection, the null-conditional yields null, which does not equal Group, so the result is
	/// false.
	/// </summary>
	public bool IsGroupSelected => viewModel.CurrentConnection?.ConnectionType == ConnectionType.Group;

	public ConnectionRootType RootType => ConnectionRootType.Connections;

	/// <summary>
	/// With no tree and no selected nodes, callers that need tree nodes get nothing to act on.
	/// </summary>
	public ITreeList? TreeView => null;

	/// <summary>
	/// Beginning a refresh reloads immediately and ending it does nothing, so a begin/end pair
	/// costs one reload. The checkOnline argument is ignored.
	/// </summary>
	public void BeginRefreshView(bool checkOnline)
	{
		viewModel.LoadFavoriteConnections();
	}

	public void BeginRename()
	{
		// The rename command runs with no parameter, so it acts on whatever folder the view model
		// has selected.
		viewModel.RenameFolderCommand.Execute(null);
	}

	public void CollapseAll()
	{
	}

	public void EndRefreshView(bool checkOnline)
	{
	}

	public void ExpandAll()
	{
	}

	public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
	{
	}

	public Connection[] GetGroupConnections(ITreeListNode nodeParam, bool includeConnectionGroup)
	{
		return Array.Empty<Connection>();
	}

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

	public void SelectConnection(Connection? connection)
	{
		viewModel.SelectConnection(connection);
	}

	public void SelectConnections(Connection[] connections, bool includeGroups = false)
	{
		// Only the first connection is selected and the rest are ignored. An empty array leaves
		// the current selection as it was.
		if (connections.Length != 0)
		{
			viewModel.SelectConnection(connections[0]);
		}
	}

	public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
	{
	}

	public void SelectView()
	{
	}

	public void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName)
	{
	}

	public void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName)
	{
	}
}

internal sealed class SELROVIAConnectionSourceAdapter : IConnectionSource, IConnectionSourceEx
{
	private readonly SELROVIAConnectionsViewModel viewModel;

	public SELROVIAConnectionSourceAdapter(SELROVIAConnectionsViewModel viewModel)
	{
		this.viewModel = viewModel;
	}

	public Connection? CurrentConnection => viewModel.CurrentConnection;

	public (ConnectionEngine, Connection?) CurrentConnectionEx => viewModel.CurrentConnectionEx;

	public Connection?[] CurrentConnections => viewModel.CurrentConnections;

	public ConnectionCollection CurrentConnectionsEx => viewModel.CurrentConnectionsEx;

	public Connection?[] CurrentConnectionsWithGroups => CurrentConnections;

	public Connection? CurrentConnectionWithGroup => CurrentConnection;

	public Connection? CurrentFocusedConnection => CurrentConnection;

	/// <summary>
	/// The group comes from the current connection's GroupMain, so it is null when nothing is
	/// selected.
	/// </summary>
	public string? CurrentGroup => CurrentConnection?.GroupMain;

	/// <summary>
	/// The engine looks up the group connection from that name each time this property is read.
	/// </summary>
	public Connection? CurrentGroupConnection => Engine.GetVirtualGroupConnection(CurrentGroup);

	public Connection?[] CurrentSelection => CurrentConnections;

	public ConnectionEngine Engine => viewModel.Engine;

	public bool IsConnectionRootSelected => false;

	/// <summary>
	/// Unlike the favorites adapter, this adapter never reports a group as selected.
	/// </summary>
	public bool IsGroupSelected => false;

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

	public void SelectConnection(Connection? connection, bool expand)
	{
		// The selection is cleared first, so passing null or a connection missing from the list
		// leaves nothing selected. The expand argument is ignored.
		viewModel.SelectedItems.Clear();
		if (connection is null)
		{
			return;
		}

		// Items are matched by connection ID, not by reference, and only the first matching item
		// is added.
		var item = viewModel.Connections.FirstOrDefault(i => i.Connection?.ID == connection.ID);
		if (item != null)
		{
			viewModel.SelectedItems.Add(item);
		}
	}

	public void SelectConnection(Connection? connection)
	{
		SelectConnection(connection, false);
	}

	public void SelectConnections(Connection?[]? connections, bool includeGroups = false)
	{
		viewModel.SelectedItems.Clear();
		if (connections is null)
		{
			return;
		}

		// The query runs lazily inside the loop and keeps the view model's list order, not the
		// input order. For list items A, B, C and input [C, null, A], the null entry is skipped
		// and SelectedItems becomes A, C.
		var matchedItems = viewModel.Connections.Where(i => i.Connection is not null && connections.Any(c => c is not null && c.ID == i.Connection.ID));
		foreach (var item in matchedItems)
		{
			viewModel.SelectedItems.Add(item);
		}
	}

	public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
	{
	}
}
