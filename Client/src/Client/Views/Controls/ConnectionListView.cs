/*
 * Shows connections as rows in a GTK tree view and exposes the selection through the
 * IConnectionSource members. The rows live in a flat ListStore wrapped by a TreeModelFilter, and
 * after EnableSort that filter is also wrapped by a TreeModelSort. LoadConnectionList filters the
 * input, clears the store, appends each connection and its sorted children, then restores the
 * earlier selection through FindItem/FindNode and ExpandToSelectedEntry. Mouse and key handlers
 * share isClickWaiting and reachActivateHandler: the first keeps a multi-selection alive between
 * press and release, and the second keeps OnDoubleClick from being raised twice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Client.Managers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Client.Views.Controls
{
	/// <summary>
	/// Callers are notified through the OnDoubleClick, OnRightClick and OnSelectionChange
	/// callbacks; several IConnectionSource members here are empty or throw NotSupportedException.
	/// </summary>
	public class ConnectionListView : Gtk.TreeView, IConnectionSource, IEngine
	{
		/// <summary>
		/// Indexes into the columns of the ListStore built in the constructor: pixbuf, name,
		/// GLib.Value tag holding the Connection, visibility flag and description text.
		/// CONN_TREE_COLUMN_VALUE and the public CONN_TREE_COLUMN_TAG both equal 2, so both name
		/// the tag column.
		/// </summary>
		private const int CONN_TREE_COLUMN_IMAGE = 0;
		private const int CONN_TREE_COLUMN_NAME = 1;
		private const int CONN_TREE_COLUMN_VALUE = 2;
		private const int CONN_TREE_COLUMN_VISIBLE = 3;
		private const int CONN_TREE_COLUMN_DESCRIPTION = 4;

		public const int CONN_TREE_COLUMN_TAG = 2;
		public const int SESSION_ROOT_TAG = 0;
		/// <summary>
		/// Set when a plain left press lands on an already selected row while several rows are
		/// selected, so that press does not collapse the multi-selection; OnButtonReleased clears
		/// it and decides the final selection.
		/// </summary>
		private bool isClickWaiting;
		/// <summary>
		/// Set by OnRowActivated; when a left double press arrives while it is set, the press is
		/// consumed and OnDoubleClick is not raised again. Key release clears it.
		/// </summary>
		private bool reachActivateHandler;
		/// <summary>
		/// Emptied together with the store in ClearConnectionTree.
		/// </summary>
		private readonly Dictionary<Gtk.TreeIter, Dictionary<string, Gtk.TreeIter>> groupNodes = new();

		/// <summary>
		/// Used by Include only when UseOptionFilter is false, where it is matched as a substring
		/// of the connection name.
		/// </summary>
		public string CustomFilterString { get; set; } = string.Empty;
		public bool UseOptionFilter { get; set; } = true;

		public ConnectionListView(IntPtr raw) : base(raw)
		{
			// The base store is flat (rows have no children), and the filter hides rows through
			// its visible column set below. EnableSort may later wrap the filter, which is why the
			// store and the filter are reached through ConnectionStore and ConnectionModelFilter
			// and not through Model.
			base.Model = new Gtk.TreeModelFilter(new Gtk.ListStore(typeof(Gdk.Pixbuf), typeof(string), typeof(GLib.Value), typeof(bool), typeof(string)), null);

			// OnButtonPressed carries ConnectBefore, so it runs ahead of the default tree view
			// handling and setting RetVal can stop the default selection and activation.
			this.ButtonPressEvent += this.OnButtonPressed;
			this.ButtonReleaseEvent += this.OnButtonReleased;
			this.KeyReleaseEvent += this.OnKeyReleased;
			this.RowActivated += this.OnRowActivated;

			this.Selection.Changed += this.OnTreeSelectionChanged;
			// The keyboard popup-menu signal reuses the right-click callback.
			this.PopupMenu += (o, args) => { OnRightClick?.Invoke(this); };

			if (base.Model is Gtk.TreeModelFilter model)
			{
				// Rows whose visibility column is false are hidden by the filter and stay in the
				// store.
				model.VisibleColumn = CONN_TREE_COLUMN_VISIBLE;
			}
		}

		public bool AllowFilter { get; set; }
		public ConnectionSourceContext ConnectionSourceContext { get; set; }
		public ConnectionEngine Engine { get; private set; }

		/// <summary>
		/// Returns the first selected connection, or null when nothing is selected or no selected
		/// row carries a Connection.
		/// </summary>
		public Connection CurrentConnection
		{
			get
			{
				var connections = CurrentConnections;

				if (connections.Length == 0)
				{
					return null;
				}

				return connections[0];
			}
		}

		/// <summary>
		/// Resolves each selected path through the current Model (filter or sort) and skips rows
		/// whose tag is not a Connection, such as StringTag rows. Returns an empty array when
		/// nothing is selected, never null.
		/// </summary>
		public Connection[] CurrentConnections
		{
			get
			{
				var selectedPaths = Selection.GetSelectedRows();
				if (selectedPaths.IsEmpty())
				{
					return Array.Empty<Connection>();
				}

				var connections = new List<Connection>();
				foreach (var path in selectedPaths)
				{
					if (Model.GetIter(out Gtk.TreeIter iter, path))
					{
						if ((Model.GetValue(iter, CONN_TREE_COLUMN_TAG) as Connection) is {} entry)
						{
							connections.Add(entry);
						}
					}
				}

				return connections.ToArray();
			}
		}

		public Connection[] CurrentConnectionsWithGroups => CurrentConnections;

		public Connection CurrentConnectionWithGroup => CurrentConnectionsWithGroups.FirstOrDefault();

		public Connection CurrentFocusedConnection => CurrentConnection;
		/// <summary>
		/// Falls back to LoadedGroup when no connection is selected.
		/// </summary>
		public string CurrentGroup => CurrentConnection is not null ? CurrentConnection.GroupMain : LoadedGroup;
		public Connection CurrentGroupConnection => null;
		public Connection[] CurrentSelection => CurrentConnections;

		public bool HasSortModel => base.Model is Gtk.TreeModelSort;

		[DefaultValue(false)]
		public bool IgnoreGroups { get; set; }

		public bool IsConnectionRootSelected => false;

		public bool IsFavorites => this.UseOptionFilter && OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter;
		/// <summary>
		/// With UseOptionFilter off, only a non-empty CustomFilterString counts; with it on, either
		/// the favorites-only option or a non-empty global FilterManager.Filter makes the list
		/// filtered.
		/// </summary>
		public bool IsFiltered => !this.UseOptionFilter ? !string.IsNullOrEmpty(this.CustomFilterString) : this.IsFavorites || !string.IsNullOrEmpty(FilterManager.Filter);
		[DefaultValue(false)]
		public bool IsGroupConnectionDashboard { get; set; }

		/// <summary>
		/// True only in the VaultExplorer context, when CurrentGroup is non-empty and at least one
		/// selected connection has ConnectionType.Group.
		/// </summary>
		public bool IsGroupSelected
		{
			get
			{
				if (ConnectionSourceContext != ConnectionSourceContext.VaultExplorer)
				{
					return false;
				}

				if (string.IsNullOrEmpty(CurrentGroup))
				{
					return false;
				}

				foreach (var connection in this.CurrentConnectionsWithGroups)
				{
					if (connection.ConnectionType == ConnectionType.Group)
					{
						return true;
					}
				}

				return false;
			}
		}

		public string LoadedGroup { get; set; }
		public ConnectionRootType RootType => ConnectionRootType.None;
		public bool ShowCredentialGroupOnly { get; set; }
		public bool ShowSessionGroupOnly { get; set; }
		public bool ShowSessionToolGroupOnly { get; set; }

		public Action<IConnectionSource> OnDoubleClick { get; set; }
		public Action<IConnectionSource> OnRightClick { get; set; }
		public Action<IConnectionSource> OnSelectionChange { get; set; }

		public bool IgnoreSubConnection { get; set; }

		/// <summary>
		/// Steps down from the view model (sort if present, then filter) to the ListStore. Rows are
		/// appended, changed and removed here and not through the wrapping models.
		/// </summary>
		private Gtk.ListStore ConnectionStore => ((HasSortModel ? this.Model.GetChildModel() as Gtk.TreeModelFilter : this.Model as Gtk.TreeModelFilter)?.ChildModel as Gtk.ListStore);

		/// <summary>
		/// Iterators taken from this model are filter iterators; while sorting is on they are not
		/// valid for the view model.
		/// </summary>
		private Gtk.TreeModelFilter ConnectionModelFilter => (this.HasSortModel ? (this.Model as Gtk.TreeModelSort)?.GetChildModel() : this.Model) as Gtk.TreeModelFilter;
		private Gtk.TreeModelSort ConnectionModelSort => this.HasSortModel ? this.Model as Gtk.TreeModelSort : null;

		private bool ShiftPressed => KeyboardManager.ShiftPressed;

		public ConnectionViewMode ViewMode { get; set; }

		public void ClearEngine(bool doOnEngineChanged = true)
		{
			this.Engine = ConnectionEngine.Dummy;
		}

		/// <summary>
		/// AssertNotNull takes the engine by ref, so the value stored may differ from the one
		/// passed in.
		/// </summary>
		public void LoadEngine(ConnectionEngine engine)
		{
			EngineCurrencyManager.AssertNotNull(ref engine);
			this.Engine = engine;
		}

		/// <summary>
		/// Uses the supplied image or the connection's small image. When an overlay applies, it is
		/// composited over the full area at scale 1 and full alpha onto a copy, so the shared base
		/// image is left unchanged. Returns the given image untouched when connection is null.
		/// </summary>
		private static Gdk.Pixbuf GetEntryImage(ConnectionEngine engine, Connection connection, Gdk.Pixbuf image = null)
		{
			if (connection is null)
			{
				return image;
			}

			image ??= connection.GetSmallImage(engine);

			var overlay = GetEntryOverlay(engine, connection);

			if (overlay is not null)
			{
				image = image.Copy();
				overlay.Composite(image, 0, 0, image.Width, image.Height, 0, 0, 1, 1, Gdk.InterpType.Nearest, 255);
			}

			return image;
		}

		/// <summary>
		/// Picks at most one overlay, by priority: checkout (green when checked out by the current
		/// user, red otherwise), edit lock elsewhere, running elsewhere, shortcut per
		/// ShortcutOverlayMode, jump only when JumpDisplayClue is None or Unknown, then the
		/// favorite image. Returns null when none applies. Example: a shortcut that is also running
		/// elsewhere only gets the gray running overlay.
		/// </summary>
		private static Gdk.Pixbuf GetEntryOverlay(ConnectionEngine engine, Connection connection)
		{
			var checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection);

			if (checkoutInfo.IsCheckedOut)
			{
				return checkoutInfo.IsCheckedOutByMe(engine.Context.User.UserID)
					? (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.CheckOutOverlay, ImagePaletteType.Green)
					: (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.CheckOutOverlay, ImagePaletteType.Red);
			}

			if (ConnectionStateManager.IsLockEditElsewhere(engine, connection))
			{
				return (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.LockEditOverlay, ImagePaletteType.Red);
			}

			if (ConnectionStateManager.IsRunningElsewhere(engine, connection))
			{
				return (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.RunningOverlay, ImagePaletteType.Gray);
			}

			switch (OptionManager.Options.ShortcutOverlayMode)
			{
				case ShortcutOverlayMode.All:
					if (connection.IsShortcut)
					{
						return (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.ShortcutOverlay, ImagePaletteType.Gray);
					}

					break;
				// Marks every shortcut except the shortcut root itself.
				case ShortcutOverlayMode.AllChildrenOnly:
					if (connection.IsShortcut && !connection.IsShortcutRoot)
					{
						return (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.ShortcutOverlay, ImagePaletteType.Gray);
					}

					break;
			}

			switch (OptionManager.Options.JumpDisplayClue)
			{
				case JumpDisplayClue.None:
				case JumpDisplayClue.Unknown:
					if (connection.IsJump)
					{
						return (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.JumpOverlay, ImagePaletteType.Green);
					}

					break;
			}

			if (OptionManager.Options.ShowFavoriteInConnectionList && connection.FavoriteStatus != FavoriteStatus.Off)
			{
				return (Gdk.Pixbuf)connection.FavoriteImage;
			}

			return null;
		}

		/// <summary>
		/// Scrolls so the first selected row sits a quarter of the way down the visible area, with
		/// column alignment 0.
		/// </summary>
		public void ScrollToSelectedConnection()
		{
			var selectedPaths = Selection.GetSelectedRows();
			if (selectedPaths.Length == 0)
			{
				return;
			}

			ScrollToCell(selectedPaths[0], null, true, 0.25f, 0);
		}

		#region IConnectionSource Impl

		public void BeginRefreshView(bool checkOnline)
		{
			throw new NotSupportedException();
		}

		public void BeginRename()
		{
		}

		public void EndRefreshView(bool checkOnline)
		{
			throw new NotSupportedException();
		}

		public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
		{
		}

		/// <summary>
		/// Walks the top-level rows of the filter model, which exposes only visible rows, and
		/// searches each with FindNode. Returns TreeIter.Zero when there is no match or the model
		/// is empty. The result is a filter iterator, so its path must be taken from
		/// ConnectionModelFilter.
		/// </summary>
		public Gtk.TreeIter FindItem(Guid connectionId, string groupName, bool includeGroups = false)
		{
			if (!ConnectionModelFilter.GetIterFirst(out Gtk.TreeIter iter))
			{
				return Gtk.TreeIter.Zero;
			}
			else if (ConnectionModelFilter.IterNChildren() is 0)
			{
				return Gtk.TreeIter.Zero;
			}

			do
			{
				var result = FindNode(iter, connectionId, groupName, includeGroups);
				if (!result.Equals(Gtk.TreeIter.Zero))
				{
					return result;
				}
			} while (ConnectionModelFilter.IterNext(ref iter));

			return Gtk.TreeIter.Zero;
		}

		public void NotifyCurrentConnectionListChanged()
		{
		}

		/// <summary>
		/// Delegates to the main form, which acts as the IConnectionSource doing the refresh.
		/// </summary>
		public void RefreshView(bool checkOnline)
		{
			((IConnectionSource)UIManager.FrmMain).RefreshView(checkOnline);
		}

		public void RefreshViewChangeRepository(bool checkOnline)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Appends each non-null connection, skipping groups when IgnoreGroups is set. Unless
		/// IgnoreSubConnection is set, its children from GetChildrenSorted are appended right after
		/// it as further flat rows. With IncludeSubConnectionsOnlyInFilter, children failing
		/// Include are never added; otherwise they are added with their Include result in the
		/// visibility column.
		/// </summary>
		private void AddConnections(IEnumerable<Connection> connections)
		{
			foreach (var connection in connections)
			{
				if (connection == null)
				{
					continue;
				}

				if (connection.ConnectionType is ConnectionType.Group && this.IgnoreGroups)
				{
					continue;
				}

				AddConnection(connection);

				if (this.IgnoreSubConnection)
				{
					continue;
				}

				foreach (var children in connection.GetChildrenSorted(Engine))
				{
					if (OptionManager.Options.IncludeSubConnectionsOnlyInFilter)
					{
						if (Include(children))
						{
							AddConnection(children);
						}

						continue;
					}

					AddConnection(children);
				}
			}
		}

		/// <summary>
		/// Values follow the store's column order. In the PasswordManager context the description
		/// column shows the vault name. Connections open in an embedded view get the focus image in
		/// place of their icon.
		/// </summary>
		private void AddConnection(Connection connection)
		{
			var iter = this.ConnectionStore.AppendValues(GetEntryImage(Engine, connection), connection.Name, connection, Include(connection), this.ConnectionSourceContext is ConnectionSourceContext.PasswordManager ? connection.GetVaultName(this.Engine) : connection.Description);
			if (OpenedConnectionManager.IsOpenedEmbedded(connection))
			{
				SetNodeConnected(iter);
			}
		}

		/// <summary>
		/// Rebuilds the whole list. When AllowFilter is set and the list is filtered, connections
		/// failing Include are dropped here instead of hidden. Returns without touching the view
		/// when the filter shows no row and the new set is empty.
		/// </summary>
		public void LoadConnectionList(Connection[] connections, ConnectionViewMode viewMode = ConnectionViewMode.List)
		{
			this.ViewMode = viewMode;

			connections ??= Array.Empty<Connection>();
			if (this.AllowFilter && this.IsFiltered)
			{
				connections = connections.Where(this.Include).ToArray();
			}

			if (!this.ConnectionModelFilter.GetIterFirst(out _) && connections.Length is 0)
			{
				return;
			}

			// Read before ClearConnectionTree removes the rows it points at; afterward it is
			// restored by ID and group, so rows that are gone simply stay unselected.
			var selectedConnections = CurrentConnections;

			this.ClearConnectionTree();
			AddConnections(connections);

			// We restore the selection
			if (selectedConnections is not null && selectedConnections.Length > 0)
			{
				this.SelectConnections(selectedConnections, true);
			}
		}

		/// <summary>
		/// Keeps the existing selection when extendSelection is true, then scrolls to the first
		/// selected row.
		/// </summary>
		public void SelectConnection(Connection connection, bool extendSelection)
		{
			ExpandToSelectedEntry(connection, extendSelection);
			ScrollToSelectedConnection();
		}

		public void SelectConnection(Connection connection)
		{
			this.SelectConnection(connection, false);
		}

		public void SelectConnections(Connection[] connections) => SelectConnections(connections, false);

		/// <summary>
		/// Resolves every connection to an iterator first and skips those not found. The first hit
		/// replaces the selection and each later one extends it, because the flag turns true after
		/// the first pass.
		/// </summary>
		public void SelectConnections(Connection[] connections, bool includeGroups = false)
		{
			var isFirstSelectedConnection = false;
			foreach (var localIter in connections.Select(connection => this.FindItem(connection.ID, connection.GroupMain, includeGroups)).Where(localIter => !localIter.Equals(Gtk.TreeIter.Zero)).ToArray())
			{
				var path = this.ConnectionModelFilter.GetPath(localIter);
				this.SelectConnection(GetConnection(path), isFirstSelectedConnection);
				isFirstSelectedConnection = true;
			}
		}

		public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
		{
		}

		/// <summary>
		/// Wraps the filter in a TreeModelSort only once; later calls only change the sort column.
		/// From then on view paths are sort paths, and ConnectionStore and ConnectionModelFilter
		/// step down through the sort model.
		/// </summary>
		public void EnableSort(int column)
		{
			if (!this.HasSortModel)
			{
				this.Model = new Gtk.TreeModelSort(this.ConnectionModelFilter);
			}

			this.HeadersClickable = true;
			this.Columns.ForEach(viewColumn => viewColumn.SortIndicator = true);

			this.ConnectionModelSort.SetSortColumnId(column, Gtk.SortType.Ascending);
		}

		#endregion


		/// <summary>
		/// False for a null or empty array; true at the first matching type.
		/// </summary>
		protected static bool HasConnectionType(Connection[] connections, ConnectionType connectionType)
		{
			if (connections.IsNullOrEmpty())
			{
				return false;
			}

			foreach (var connection in connections)
			{
				if (connection.ConnectionType == connectionType)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True when any entry is a group whose details mark it as credential-only.
		/// </summary>
		protected static bool HasCredentialGroup(Connection[] connections)
		{
			if (connections.IsNullOrEmpty())
			{
				return false;
			}

			foreach (var connection in connections)
			{
				if (connection.ConnectionType == ConnectionType.Group && connection.GroupDetails.IsCredendialOnly)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The selection handler is detached during removal so OnSelectionChange is not raised once
		/// per removed row. Paths are collected first, copied because Foreach's path is only valid
		/// inside the callback, and removed in reverse so removals don't shift the paths still
		/// pending. Example: removing row 0 first would turn row 1 into row 0.
		/// </summary>
		private void ClearConnectionTree()
		{
			this.Selection.Changed -= this.OnTreeSelectionChanged;
			var paths = new List<Gtk.TreePath>();
			this.ConnectionStore.Foreach((_, path, _) =>
			{
				paths.Add(path.Copy());
				return false;
			});

			paths.Reverse();
			foreach (var path in paths)
			{
				if (this.ConnectionStore.GetIter(out var treeIter, path))
				{
					this.ConnectionStore.Remove(ref treeIter);
				}
			}

			this.groupNodes.Clear();
			this.Selection.Changed += this.OnTreeSelectionChanged;
		}

		/// <summary>
		/// Finds the first view row whose connection ID matches, resolving StringTag rows to their
		/// group connection. Does nothing when the entry is null or not found. Otherwise it clears
		/// the selection unless extending, then expands to the path and selects it.
		/// </summary>
		private void ExpandToSelectedEntry(Connection selectedEntry, bool extendSelection = false)
		{
			var path = new Gtk.TreePath("0");
			bool pathFound = false;

			if (selectedEntry != null)
			{
				Model?.Foreach((model, treePath, iter) =>
				{
					var connection = (model.GetValue(iter, CONN_TREE_COLUMN_TAG) as Connection) ?? (model.GetValue(iter, CONN_TREE_COLUMN_TAG) as StringTag is { } tag ? this.FindConnectionGroup(tag.Value, false) : null);
					if ((connection?.ID ?? Guid.Empty) != selectedEntry.ID)
					{
						return false;
					}

					path = treePath.Copy();
					pathFound = true;
					return true;
				});
			}

			if (!pathFound)
			{
				return;
			}

			if (!extendSelection)
			{
				Selection.UnselectAll();
			}

			ExpandToPath(path);
			Selection.SelectPath(path);
		}

		/// <summary>
		/// Uses the private vault engine in PasswordManager view mode and the data source engine
		/// otherwise.
		/// </summary>
		private Connection FindConnectionGroup(string currentGroup, bool allowNull = true)
		{
			if (Kernel.UIService.ViewMode is Daldevel.RemoteDesktopManager.ViewMode.PasswordManager)
			{
				return EngineCurrencyManager.PrivateVaultEngine.FindConnectionGroup(currentGroup, allowNull);
			}
			else
			{
				return EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(currentGroup, allowNull);
			}
		}
		
		/// <summary>
		/// Depth-first search. A row matches when its Connection, or with includeGroups the group
		/// looked up from its StringTag, has the same ID and GroupMain. Otherwise it recurses into
		/// children by index until IterNthChild fails. An empty ID or a Zero iterator returns Zero
		/// at once.
		/// </summary>
		private Gtk.TreeIter FindNode(Gtk.TreeIter nodeParam, Guid connectionID, string groupName, bool includeGroups = false)
		{
			if (connectionID == Guid.Empty || nodeParam.Equals(Gtk.TreeIter.Zero))
			{
				return Gtk.TreeIter.Zero;
			}

			var rowTag = ConnectionModelFilter.GetValue(nodeParam, CONN_TREE_COLUMN_TAG);
			var connection = rowTag as Connection;
			if (connection is null && includeGroups && rowTag is StringTag tag)
			{
				connection = EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(tag.Value);
			}

			if (connection != null && connection.ID == connectionID && connection.GroupMain == groupName)
			{
				return nodeParam;
			}

			var index = 0;
			while (ConnectionModelFilter.IterNthChild(out Gtk.TreeIter resultIter, nodeParam, index++))
			{
				var result = FindNode(resultIter, connectionID, groupName, includeGroups);
				if (!result.Equals(Gtk.TreeIter.Zero))
				{
					return result;
				}
			}

			return Gtk.TreeIter.Zero;
		}

		/// <summary>
		/// Resolves the path only when the view model is a TreeModelFilter. Returns the row's
		/// Connection, the group connection named by its StringTag, or null.
		/// </summary>
		private Connection GetConnection(Gtk.TreePath path)
		{
			if (!(this.Model is Gtk.TreeModelFilter model && model.GetIter(out Gtk.TreeIter iter, path)))
			{
				return null;
			}

			if (model.GetValue(iter, CONN_TREE_COLUMN_TAG) as Connection is { } connection)
			{
				return connection;
			}

			if (model.GetValue(iter, CONN_TREE_COLUMN_TAG) as StringTag is not { } tag)
			{
				return null;
			}

			return this.FindConnectionGroup(tag.Value, false);
		}

		/// <summary>
		/// Scans the whole store, hidden rows included, for a Connection with the same ID, group
		/// and remote-app name. The iterator handed back is a store iterator.
		/// </summary>
		private bool GetConnectionIter(Guid id, string groupName, string remoteAppName, out Gtk.TreeIter iter)
		{
			var connectionIter = Gtk.TreeIter.Zero;

			this.ConnectionStore.Foreach((treeModel, _, treeIter) =>
			{
				if (treeModel.GetValue(treeIter, CONN_TREE_COLUMN_TAG) is not Connection connection)
				{
					return false;
				}

				if (connection.ID != id || connection.GroupMain != groupName || !connection.IsRemoteApp(remoteAppName))
				{
					return false;
				}

				connectionIter = treeIter;
				return true;
			});

			iter = connectionIter;
			return !connectionIter.Equals(Gtk.TreeIter.Zero);
		}

		/// <summary>
		/// Resolves the path through its string form in the filter model; returns null when it does
		/// not resolve.
		/// </summary>
		private object GetTagFromPath(Gtk.TreePath path)
		{
			if (ConnectionModelFilter.GetIterFromString(out Gtk.TreeIter iter, path?.ToString()))
			{
				return ConnectionModelFilter.GetValue(iter, CONN_TREE_COLUMN_TAG);
			}

			return null;
		}

		/// <summary>
		/// With UseOptionFilter on, or for a null connection, the decision goes to FilterManager.
		/// Otherwise a non-empty CustomFilterString must occur in the name after both pass through
		/// ToCaseInsensitiveFilter, and an empty one includes every connection.
		/// </summary>
		private bool Include(Connection connection)
		{
			if (this.UseOptionFilter || connection is null)
			{
				return FilterManager.Include(this.Engine, connection);
			}
			else if (!string.IsNullOrEmpty(this.CustomFilterString))
			{
				var filterValue = FilterManager.ToCaseInsensitiveFilter(this.CustomFilterString);

				if (FilterManager.ToCaseInsensitiveFilter(connection.Name).Contains(filterValue))
				{
					return true;
				}

				return false;
			}

			return true;
		}

		/// <summary>
		/// A right press with several rows selected is consumed so the selection survives for the
		/// menu raised on release. A left double press raises OnDoubleClick except on StringTag
		/// rows, on IntTag rows with value 0, or when reachActivateHandler is set. A plain left
		/// press on a row inside a multi-selection freezes the selection until release.
		/// </summary>
		[GLib.ConnectBefore]
		private void OnButtonPressed(object sender, Gtk.ButtonPressEventArgs arg)
		{
			if (arg.Event.Button == 3 && this.Selection.GetSelectedRows().Length > 1)
			{
				arg.RetVal = true;
				return;
			}

			if (arg.Event.Button == 1 && arg.Event.Type == Gdk.EventType.TwoButtonPress)
			{
				if (this.reachActivateHandler)
				{
					this.reachActivateHandler = false;
					arg.RetVal = true;
				}
				else
				{
					if (this.GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out var path))
					{
						if (this.GetTagFromPath(path) is StringTag || (this.GetTagFromPath(path) as IntTag)?.Value == 0)
						{
							return;
						}

						this.OnDoubleClick?.Invoke(this);
						arg.RetVal = true;
					}
				}
			}
			else if (!this.ShiftPressed && arg.Event.Button == 1 && arg.Event.Type == Gdk.EventType.ButtonPress && this.Selection.GetSelectedRows().Length > 1)
			{
				this.GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out var clickedPath);
				if (clickedPath is not null && this.Selection.PathIsSelected(clickedPath))
				{
					// A SelectFunction returning false blocks every selection change the default
					// handler would make for this press.
					this.Selection.SelectFunction = (_, _, _, _) => false;
					this.isClickWaiting = true;
				}
			}
		}

		/// <summary>
		/// Right release raises OnRightClick. For a pending left click, selection changes are
		/// allowed again. Then Shift, or at most one selected row, leaves things as they are;
		/// Control unselects the clicked row; otherwise the selection collapses to the clicked row.
		/// Example: with three rows selected, a plain click on the second leaves only the second
		/// selected.
		/// </summary>
		private void OnButtonReleased(object sender, Gtk.ButtonReleaseEventArgs arg)
		{
			if (arg.Event.Button == 3)
			{
				this.OnRightClick?.Invoke(this);
			}

			if (!this.isClickWaiting || arg.Event.Button != 1)
			{
				return;
			}

			this.Selection.SelectFunction = (_, _, _, _) => true;
			this.isClickWaiting = false;
			if (this.ShiftPressed || this.Selection.GetSelectedRows().Length <= 1)
			{
				return;
			}

			this.GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out var clickedPath);
			if (!this.Selection.PathIsSelected(clickedPath))
			{
				return;
			}

			if (Kernel.UIService.ControlPressed)
			{
				this.Selection.UnselectPath(clickedPath);
				return;
			}

			this.Selection.UnselectAll();
			this.Selection.SelectPath(clickedPath);
		}

		private void OnKeyReleased(object sender, Gtk.KeyReleaseEventArgs arg)
		{
			this.reachActivateHandler = false;
		}

		/// <summary>
		/// The flag is set before the tag check. StringTag rows and IntTag rows with value 0 do not
		/// raise OnDoubleClick.
		/// </summary>
		private void OnRowActivated(object sender, Gtk.RowActivatedArgs args)
		{
			this.reachActivateHandler = true;
			if (this.GetTagFromPath(args.Path) is StringTag || (this.GetTagFromPath(args.Path) as IntTag)?.Value == 0)
			{
				return;
			}

			this.OnDoubleClick?.Invoke(this);
			args.RetVal = true;
		}

		private void OnTreeSelectionChanged(object sender, EventArgs args)
		{
			this.OnSelectionChange?.Invoke(this);
		}

		/// <summary>
		/// The iterator must come from ConnectionStore; the icon column is replaced with the green
		/// focus image.
		/// </summary>
		private void SetNodeConnected(Gtk.TreeIter node)
		{
			this.ConnectionStore?.SetValue(node, CONN_TREE_COLUMN_IMAGE, ImageResources.GetSvgSmallImage(SvgNames.Focus, ImagePaletteType.Green).ToPixbuf());
		}
	}
}
