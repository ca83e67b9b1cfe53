/*
 * Builds and maintains the rows of the connection tree: it picks a connection list for the current
 * view mode, filters it, and rebuilds the backing TreeStore. Group paths such as "A\B" become
 * nested rows, with a per-parent cache in groupNodes so each path gets one row. It also walks the
 * tree to find rows by connection ID or group name, and spreads check marks over subtrees and
 * ancestors. ClearConnectionTree must run before any rebuild, because it replaces the model and
 * empties the cached iters that the group lookups depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using GLib;
using Gtk;
using Daldevel.Send.Dotnet;
using Daldevel.Utils;
using Daldevel.Vnc.Linux;
using Pango;

namespace Client.Views.Controls
{
	public partial class ConnectionTreeView : TreeView, ITreeConnectionSource, IConnectionSource
    {
		/// <summary>
		/// Checks the rules in a fixed order, and the first one that applies decides.
		/// ShowSessionGroupOnly wins over everything else. Without the option filter, the root is
		/// needed only if some entry is a session, data entry, contact or document, a credential
		/// when LoadCredentialsInSessions is set, or a script tool when session tools are merged.
		/// </summary>
		protected virtual bool CanLoadSessionRoot(Connection[] connections)
		{
			if (this.ShowSessionGroupOnly)
			{
				return true;
			}
			if ((this.LoadCredentialsInSessions && this.ShowCredentialGroupOnly))
			{
				return false;
			}
			if (this.ShowSessionToolGroupOnly)
			{
				return false;
			}
			if (!this.UseOptionFilter)
			{
				Connection[] array = connections;
				foreach (var connection in array)
				{
					if (ConnectionDefinitionManager.IsSessionType(connection, true) || (ConnectionDefinitionManager.IsDataEntryType(connection, true)) || (ConnectionDefinitionManager.IsContactType(connection, true) || ConnectionDefinitionManager.IsDocumentType(connection, true)))
					{
						return true;
					}
				}

				if (this.LoadCredentialsInSessions)
				{
					array = connections;
					foreach (var connection in array)
					{
						if (ConnectionDefinitionManager.IsCredentialType(connection, true))
						{
							return true;
						}
					}
				}
				if (DataSourceManager.MergeSessionTools)
				{
					var array2 = connections;
					foreach (var connection in array2)
					{
						if (ConnectionDefinitionManager.IsSessionScriptToolType(connection, true))
						{
							return true;
						}
					}
				}
				return false;
			}
			// With the option filter on, the sessions root is always loaded once none of the
			// "only" flags have ruled it out.
			return true;
		}

		/// <summary>
		/// Any of the three "only" flags, or the hide option, rules out the tool root. Otherwise it
		/// needs at least one Tool entry, and it also needs either tools to be included in the
		/// filter or no option filter at all.
		/// </summary>
		protected virtual bool CanLoadSessionToolRoot(Connection[] connections)
		{
			if (this.ShowSessionToolGroupOnly)
			{
				return true;
			}
			if (this.ShowSessionGroupOnly)
			{
				return false;
			}
			if (this.ShowCredentialGroupOnly)
			{
				return false;
			}
			if (OptionManager.Options.HideMacroScriptToolNode)
			{
				return false;
			}
            var hasScriptTool = this.HasConnectionType(connections, ConnectionType.Tool);
            return hasScriptTool && (OptionManager.Options.IncludeSessionToolsInFilter || !this.UseOptionFilter);
		}

		/// <summary>
		/// Null or default-status connections give an empty cell, so only non-default statuses show
		/// text in the status column.
		/// </summary>
		private static string GetStatusColumValue(Connection connection)
		{
			if (connection == null || ConnectionStatusManager.IsDefault(connection.Status))
			{
				return string.Empty;
			}
			return LocalizationManager.TranslateEnum(ConnectionStatusManager.GetConnectionStatusBehavior(connection));
		}

		/// <summary>
		/// Only Online and Offline are translated. Every other availability value shows as an empty
		/// string.
		/// </summary>
		private static string ToConnectionIsAvailableString(ConnectionIsAvailable isOnline)
		{
			bool flag;
			if (isOnline == ConnectionIsAvailable.Online || isOnline == ConnectionIsAvailable.Offline)
			{
				flag = true;
			} 
			else
			{
				flag = false;
			}
			if (!flag)
			{
				return string.Empty;
			}
			return LocalizationManager.TranslateEnum(isOnline);
		}

		
		/// <summary>
		/// Each view mode reloads from its own source and refreshes that source first. In the Vault
		/// mode, the global vault filter chooses which list the vault engine supplies.
		/// </summary>
		private void LoadConnections()
		{
			switch (this.ViewMode)
			{
				case ConnectionViewMode.ConnectionPicker:
				{
					PrivateConnectionService.Refresh(null);
					this.LoadConnectionList(PrivateConnectionService.Connections, ConnectionViewMode.ConnectionPicker, true);
					return;
				}
				case ConnectionViewMode.Vault:
				{
					GlobalConnectionManager.Refresh(null);
					switch (OptionManager.OptionExtension.GlobalVaultFilter)
					{
						case GlobalVaultConnectionType.Credentials:
						{
							this.LoadConnectionList(GlobalConnectionManager.GlobalVaultDataSource.Engine.GlobalContactsWithGroups, ConnectionViewMode.Vault, true);
							break;
						}
						case GlobalVaultConnectionType.Tools:
						{
							this.LoadConnectionList(GlobalConnectionManager.GlobalVaultDataSource.Engine.GlobalMacroScriptToolsWithGroups, ConnectionViewMode.Vault, true);
							break;
						}
						case GlobalVaultConnectionType.Vpn:
						{
							this.LoadConnectionList(GlobalConnectionManager.GlobalVaultDataSource.Engine.GlobalVPNsWithGroups, ConnectionViewMode.Vault, true);
							break;
						}
						default:
						{
							this.LoadConnectionList(GlobalConnectionManager.GlobalVaultDataSource.Engine.Connections, ConnectionViewMode.Vault, true);
							break;
						}
					}
					return;
				}
				case ConnectionViewMode.Favorites:
				{
					// The current selection is captured before the tree is cleared, so it can be
					// restored on the rebuilt rows.
					Connection[] currentConnections = this.CurrentConnections;
					Connection[] favorites = FavoriteManager.GetFavorites(FavoriteView.Favorites, null);
					foreach (Connection c in favorites)
					{
						// Cached formatted names are reset so the rebuild sorts and shows freshly
						// formatted names.
						c.ResetNameFormatted();
					}
					LoadConnectionListInCustomFolders(favorites);
					this.SelectConnections(currentConnections, false);
					return;
				}
				default:
				{
					// The standard view is rebuilt only when the refresh reports a change or a
					// forced refresh is pending. The flag is cleared so that the next call does
					// not rebuild again without a change.
					if (ConnectionManager.RefreshConnections(null) || forceRefreshConnectionView)
					{
						forceRefreshConnectionView = false;
						this.LoadConnectionList(ConnectionManager.Connections, ConnectionViewMode.Standard, true);
					}
					return;
				}
			}
		}

		
		/// <summary>
		/// Searches only the direct children of groupNode for a row whose Connection ID, as a
		/// string, equals parentID. If no child matches, it returns groupNode itself, so callers
		/// always get a usable parent.
		/// </summary>
		private TreeIter FindParentTreeNode(TreeIter groupNode, string parentID)
		{
			TreeStore connectionStore = this.ConnectionStore;
			TreeIter result = groupNode;
			TreeIter treeIter;
			if (connectionStore.IterChildren(out treeIter, groupNode))
			{
				while (true)
				{
					Connection connection = connectionStore.GetValue(treeIter, 2) as Connection;
					if (connection != null)
					{
						if (connection.ID.ToString() == parentID)
						{
							break;
						}
					}
					if (!connectionStore.IterNext(ref treeIter))
					{
						return result;
					}
				}
				result = treeIter;
			}
			return result;
		}

		/// <summary>
		/// A null input gives an empty array rather than null, so callers can read Length without
		/// checking.
		/// </summary>
		private Connection[] FilterConnections(Connection[] connections)
		{
			var array = ((connections != null) ? connections.Where(this.IsIncludedInTreeView).ToArray() : null);
			return (array ?? Array.Empty<Connection>());
		}

		/// <summary>
		/// Group rows are never hidden here. A non-group entry is dropped when a hide option is on
		/// and its Status equals the fixed identifier compared for that option.
		/// </summary>
		private bool IsIncludedInTreeView(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}

			var shared = SharedSettingsManager.IsSupported(null);
			if (OptionManager.GetTreeViewHideExpiredEntries(shared, EngineCurrencyManager.DataSourceEngine?.Context.User.UserEntity) && (connection.ConnectionType != ConnectionType.Group) && (connection.Status == "{7B926104-9C7E-4c91-BDAC-DFCCC36B8D70}"))
			{
				return false;
			}
			if (OptionManager.GetTreeViewHideArchivedEntries(shared, EngineCurrencyManager.DataSourceEngine?.Context.User.UserEntity) && (connection.ConnectionType != ConnectionType.Group) && (connection.Status == "{333FB448-F180-448E-BE46-4773AD0F1679}"))
			{
				return false;
			}
			if (OptionManager.GetTreeViewHideDisabledEntries(shared, EngineCurrencyManager.DataSourceEngine?.Context.User.UserEntity) && (connection.ConnectionType != ConnectionType.Group) && (connection.Status == "{380B6ED9-94F9-4e1e-B4F6-72714B9D44CD}"))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the favorites tree: a single root row, one subtree per custom folder, and then
		/// every remaining connection directly under the root.
		/// </summary>
		private void LoadConnectionListInCustomFolders(Connection[] connections)
		{
			connections = FilterConnections(connections);

			LogManager.LogDebug("Tree view is loading " + connections.Length + " connections", DebugLevel.Low);
			using (DebugStopwatchManager.Create("BeginUpdate", true))
			{
				try
				{
					this.ClearConnectionTree();
					// The early return still runs the finally block, so ShowAll happens even when
					// nothing is loaded.
					if (this.IsLoadedEmpty())
					{
						return;
					}
					var list = new List<Connection>();
					list.AddRange(connections.OrderBy(c => c.GetNameFormatted(), StringComparer.OrdinalIgnoreCase));
					var connectionList = list;
					var customConnectionFolders = this.CustomFolderManager.Folders;
					this.GetRootText();
					TreeIter root = this.InsertRoot();
					// Swaps the first and last folders, so the last folder's nodes are created
					// first. With one folder the swap changes nothing.
					if (customConnectionFolders.Length != 0)
					{
						ICustomConnectionFolder customConnectionFolder = customConnectionFolders[customConnectionFolders.Length - 1];
						ICustomConnectionFolder customConnectionFolder2 = customConnectionFolders[0];
						customConnectionFolders[0] = customConnectionFolder;
						customConnectionFolders[customConnectionFolders.Length - 1] = customConnectionFolder2;
					}
					foreach (ICustomConnectionFolder customConnectionFolder3 in customConnectionFolders)
					{
						TreeIter parent = this.CreateGroupCustomFolder(root, customConnectionFolder3);
						string[] ids = customConnectionFolder3.IDs;
						int k = 0;
						while (k < ids.Length)
						{
							string id = ids[k];
							// Each match is removed from connectionList, so a connection placed in
							// a folder is not added again under the root. An ID that appears in
							// two folders is found from the list only the first time.
							Connection conn = connectionList.Find((Connection c) => c != null && c.ID.ToString().AreCaseInsensitiveEquals(id));
							if (conn != null)
							{
								connectionList.Remove(conn);
								this.CreateConnectionNode(parent, conn);
							}
							else
							{
								// An ID not in the loaded list is rebuilt from the folder's
								// payload. It is shown only if its repository exists and is
								// accessible.
								conn = customConnectionFolder3.CreateFromPayload(id);
								if (conn != null)
								{
									if (RepositoryManager.HasAccessToRepositoryAndExists(conn.RepositoryID))
									{
										this.CreateConnectionNode(parent, conn);
									}
								}
							}
							k++;
						}
					}
					// Leftovers are reordered by raw Name here, not by the formatted name used for
					// the first sort.
					foreach (Connection conn2 in connectionList.OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase))
					{
						this.CreateConnectionNode(root, conn2);
					}
					// Path "0" is the favorites root that InsertRoot appends, so this expands the
					// whole top level of the favorites view.
					this.ExpandToPath(new TreePath("0"));
				}
				finally
				{
					this.ShowAll();
				}
			}
		}

		private TreeIter InsertRoot()
		{
			// Appended as a top-level row with no tag in column 2, and recorded as SessionsRoot so
			// the other code treats it as the sessions root.
			var item = this.ConnectionStore.AppendValues(ImageResources.NavFavoritesSmall.ToPixbuf(), UIResources.lblFavorites, null, true, false, this.GetForegroundColor(null), false);
			SessionsRoot = item;
			return item;
		}

		/// <summary>
		/// Column 7 holds the check state. When recursion is enabled, the whole subtree is checked
		/// and then every ancestor is marked checked as well. When recursion is disabled, only the
		/// node itself changes.
		/// </summary>
		private void CheckNode(TreeIter node)
		{
			if (node.Equals(TreeIter.Zero))
			{
				return;
			}
			if (IsNodeChecked(node))
			{
				return;
			}
			if (DisableRecursiveNodeChecking)
			{
				this.ConnectionStore.SetValue(node, 7, true);
			}
			else
			{
				CheckAll(node);
			}
			if (ForceSubConnectionCheckSync)
			{
				DoForceSubConnectionCheckSync(node, null);
			}
			if (DisableRecursiveNodeChecking)
			{
				return;
			}
			// Climbs until IterParent fails at the top level, marking each ancestor without
			// touching its other children.
			this.ConnectionStore.IterParent(out node, node);
			while (!node.Equals(TreeIter.Zero))
			{
				this.ConnectionStore.SetValue(node, 7, true);
				if (!this.ConnectionStore.IterParent(out node, node))
				{
					break;
				}
			}
		}

		public void CheckAll()
		{
			// Returning false keeps Foreach going, so every row in the store is checked.
			this.ConnectionStore.Foreach((model, _, iter) =>
			{
				model.SetValue(iter, 7, true);
				return false;
			});
		}

		public void CheckAll(TreeIter iter)
		{
			if (iter.Equals(TreeIter.Zero))
			{
				return;
			}
			this.ConnectionStore.SetValue(iter, 7, true);
			if (this.ConnectionStore.IterChildren(out TreeIter treeIter, iter))
			{
				this.CheckAllChildren(treeIter, true);
			}
		}

		/// <summary>
		/// Writes the state to iter and to each later sibling reached by IterNext, recursing into
		/// each one's children. It should be given a first child, because earlier siblings are
		/// skipped.
		/// </summary>
		public void CheckAllChildren(TreeIter iter, bool checkStatus)
		{
			do
			{
				this.ConnectionStore.SetValue(iter, 7, checkStatus);
				if (this.ConnectionStore.IterChildren(out TreeIter treeIter, iter))
				{
					this.CheckAllChildren(treeIter, checkStatus);
				}
			}
			while (this.ConnectionStore.IterNext(ref iter));
		}

		/// <summary>
		/// A folder without a name puts its connections directly under the root.
		/// </summary>
		private TreeIter CreateGroupCustomFolder(TreeIter root, ICustomConnectionFolder folder)
		{
			if (string.IsNullOrEmpty(folder.Name))
			{
				return root;
			}
			return this.FindTreeNodeCustomFolder(root, folder.Name, folder);
		}

		/// <summary>
		/// Resolves a backslash path to a nested row and creates the missing levels. For "A\B\",
		/// trimming gives "A\B", and the loop resolves "A" and then "A\B" under it. The folder is
		/// stored in column 2 of the last row.
		/// </summary>
		private TreeIter FindTreeNodeCustomFolder(TreeIter treeNode, string groupName, ICustomConnectionFolder folder)
		{
			if (treeNode.Equals(null))
			{
				return TreeIter.Zero;
			}
			if (string.IsNullOrEmpty(groupName))
			{
				groupName = "(Default)";
			}
			groupName = groupName.TrimEnd(new char[]
			{
				'\\'
			});
			var groupsDictionary = GetGroupsDictionary(treeNode);
			TreeIter treeIter;
			if (groupsDictionary.TryGetValue(groupName, out treeIter))
			{
				return treeIter;
			}
			var array = groupName.Split('\\');
			var text = string.Empty;
			var array2 = array;
			foreach (var text2 in array2)
			{
				if (!string.IsNullOrEmpty(text))
				{
					text = text + "\\" + text2;
				}
				else
				{
					text = text2;
				}
				treeNode = this.FindTreeNodeSubGroupCustomFolder(treeNode, text, text2, folder);
			}
			this.ConnectionStore.SetValue(treeNode, 2, folder);
			return treeNode;
		}

		/// <summary>
		/// The cache key is the full path (e.g. "A\B"), while the row shows only its last segment
		/// through TrimGroup. New group rows carry the folder object as their tag.
		/// </summary>
		private TreeIter FindTreeNodeSubGroupCustomFolder(TreeIter root, string groupName, string text, ICustomConnectionFolder folder)
		{
			string key = groupName;
			
			var groupsDictionary = this.GetGroupsDictionaryFavs(root);
			if (groupsDictionary.ContainsKey(key))
			{
				return groupsDictionary[key];
			}

			var item = ConnectionStore.AppendValues(root, ImageResources.GroupFolderSmall.ToPixbuf(), TrimGroup(groupName), folder, true, false, GetForegroundColor(null), showSelectCheckBox);
			if (!groupsDictionary.ContainsKey(groupName))
			{
				groupsDictionary.Add(key, item);
			}
			return item;
		}
		

		/// <summary>
		/// One dictionary is cached in groupNodes per iter that IterParent returns for the given
		/// node. ClearConnectionTree empties this cache.
		/// </summary>
		private Dictionary<string, TreeIter> GetGroupsDictionaryFavs(TreeIter treeIter)
		{
			var root = treeIter;
            this.ConnectionStore.IterParent(out var parent, root);
			if (!parent.Equals(null))
			{
				root = parent;
			}
			if (!this.groupNodes.ContainsKey(root))
			{
				this.groupNodes.Add(root, new Dictionary<string, TreeIter>());
			}
			return this.groupNodes[root];
		}
		/// <summary>
		/// Returns the last path segment, so "A\B" gives "B" and a name without a backslash is
		/// returned unchanged.
		/// </summary>
		private string TrimGroup(string groupName)
		{
			var strings = groupName.Split('\\');
			return strings[strings.Length - 1];
		}

		/// <summary>
		/// Unlike CheckNode, this never changes ancestor rows. It only clears the node, or its
		/// subtree when recursion is enabled.
		/// </summary>
		private void UncheckNode(TreeIter node)
		{
			if (node.Equals(TreeIter.Zero))
			{
				return;
			}
			if (!IsNodeChecked(node))
			{
				return;
			}
			if (DisableRecursiveNodeChecking)
			{
				this.ConnectionStore.SetValue(node, 7, false);
			}
			else
			{
				UncheckAll(node);
			}
			if (ForceSubConnectionCheckSync)
			{
				DoForceSubConnectionCheckSync(node);
			}
		}

		public void UncheckAll() 
		{
			this.ConnectionStore.Foreach((model, _, iter) =>
			{
				model.SetValue(iter, 7, false);
				return false;
			});
		}

		public void UncheckAll(TreeIter iter)
		{
			this.ConnectionStore.SetValue(iter, 7, false);
			if (this.ConnectionStore.IterChildren(out TreeIter treeIter, iter))
			{
				this.CheckAllChildren(treeIter, false);
			}
		}

		/// <summary>
		/// A missing or non-bool column value counts as unchecked.
		/// </summary>
		private bool IsNodeChecked(TreeIter node) => (this.ConnectionStore.GetValue(node, 7) as bool?).GetValueOrDefault();

		/// <summary>
		/// The isChecked argument is replaced by the node's own state. For a sub-connection, its
		/// state is applied to its parent and to that parent's whole subtree, siblings included.
		/// Other connection rows pass the call up to their parent until a sub-connection, a row
		/// without a Connection tag, or the top is reached.
		/// </summary>
		private void DoForceSubConnectionCheckSync(TreeIter node, bool? isChecked = null)
		{
			var connection = this.GetTagFromPath(this.ConnectionStore.GetPath(node)) as Connection;
			if (connection == null)
			{
				return;
			}
			isChecked = new bool?(this.IsNodeChecked(node));
			if (connection.IsSubConnection)
			{
				if (!this.ConnectionStore.IterParent(out TreeIter parentOfSubConnection, node))
				{
					return;
				}
				if (isChecked.Value)
				{
					this.CheckAll(parentOfSubConnection);
					return;
				}
				this.UncheckAll(parentOfSubConnection);
				return;
			}
			if (this.ConnectionStore.IterParent(out TreeIter parentOfConnection, node))
			{
				this.DoForceSubConnectionCheckSync(parentOfConnection, isChecked);
				return;
			}
		}

		/// <summary>
		/// Terminal entries get no row. TreeIter.Zero is returned, which the iter-based helpers
		/// treat as "no node".
		/// </summary>
		private TreeIter CreateConnectionNode(TreeIter parent, Connection connection)
		{
			if (connection.ConnectionType == ConnectionType.Terminal)
			{
				return TreeIter.Zero;
			}
			return this.ConnectionStore.AppendValues(parent, this.ConnectionToValues(connection));
		}

		/// <summary>
		/// The order must match the store's column layout: 0 image, 1 text, 2 tag, 3 visibility
		/// (the filter's VisibleColumn), 4 a false flag, 5 colour, 6 checkbox visibility.
		/// </summary>
		private object[] ConnectionToValues(Connection connection)
		{
			return new object[]
			{
				connection.GetSmallImage().ToPixbuf(),
				connection.GetNameFormatted(),
				connection,
				true,
				false,
				this.GetForegroundColor(connection),
				showSelectCheckBox
			};
		}

		/// <summary>
		/// Top-level rows made here carry a StringTag of their own text. FindNode matches group
		/// rows against this tag.
		/// </summary>
		private TreeIter AddNode(string text)
		{
			var item = this.ConnectionStore.AppendValues(ImageResources.GroupRootSmall.ToPixbuf(), text, new StringTag(text),
				true, false, this.GetForegroundColor(null), showSelectCheckBox);
			return item;
		}

		private Connection AsGroup(Connection connection)
		{
			if (connection == null || connection.ConnectionType != ConnectionType.Group)
			{
				return null;
			}
			return connection;
		}

		/// <summary>
		/// Sub-connections are not expanded further, so nesting stops at one level. With
		/// IncludeSubConnectionsOnlyInFilter set, only the sub-connections that pass Include are
		/// added.
		/// </summary>
		private void AddSubConnections(TreeIter root, Connection connection, TreeIter item)
		{
			if (connection == null)
			{
				return;
			}
			if (connection.IsSubConnection)
			{
				return;
			}
			var subConnections = this.GetSubConnections(connection, this.Engine);
			foreach (var subConn in subConnections)
			{
				if (OptionManager.Options.IncludeSubConnectionsOnlyInFilter)
				{
					if (this.Include(subConn, false))
					{
						this.LoadConnectionInTreeNode(root, item, subConn);
					}
				}
				else
				{
					this.LoadConnectionInTreeNode(root, item, subConn);
				}
			}
		}

		private void AssignGroupValues(TreeIter treeNode, Connection connectionGroup)
		{
			if (treeNode.Equals(TreeIter.Zero) || connectionGroup == null)
			{
				return;
			}

			var treeStore = this.ConnectionStore;
			treeStore.SetValue(treeNode, 0, this.GetEntryImage(connectionGroup, null));
			// Shows the formatted group name only when it differs from GroupMain. A non-default
			// status then overwrites column 1 with the entry's formatted name, so the status wins.
			if (connectionGroup.GroupMain != connectionGroup.GetGroupNameFormatted())
			{
				treeStore.SetValue(treeNode, 1, connectionGroup.GetGroupNameFormatted());		
			}
			
			if (!ConnectionStatusManager.IsDefault(connectionGroup.Status))
			{
				treeStore.SetValue(treeNode, 1, connectionGroup.GetNameFormatted());
			}
		}

		/// <summary>
		/// The selection handler is detached while the model is swapped so the rebuild raises no
		/// selection events. Root iters and groupNodes belong to the old store and become invalid,
		/// so they are reset before the old store is disposed.
		/// </summary>
		private void ClearConnectionTree()
		{
			this.Selection.Changed -= this.OnTreeSelectionChanged;

			SessionsRoot = TreeIter.Zero;
			CredentialsRoot = TreeIter.Zero;
			SessionToolsRoot = TreeIter.Zero;
			GlobalRoot = TreeIter.Zero;

			this.previousConnectionGuid = null;
			var oldModel = this.ConnectionStore;
			// Column 3 drives visibility in the filter, and every row is appended with true there.
			this.Model = new TreeModelFilter
			(
				new TreeStore(ConnectionTreeTypes)
				, null)
			{
				VisibleColumn = 3
			};
			oldModel.Dispose();

			this.groupNodes.Clear();
			this.Selection.Changed += this.OnTreeSelectionChanged;
		}

		private void CreateGroup(TreeIter root, string groupName, Connection connectionGroup)
		{
			if (string.IsNullOrEmpty(groupName))
			{
				return;
			}
			this.FindTreeNodeGroup(root, groupName, connectionGroup);
		}

		/// <summary>
		/// Toggles a row that has children. Leaf rows are ignored.
		/// </summary>
		private void ExpandCollapse(TreePath path)
		{
			this.ConnectionModelFilter.GetIter(out TreeIter iter, path);
			if (!this.ConnectionModelFilter.IterHasChild(iter))
			{
				return;
			}
			if (this.GetRowExpanded(path))
			{
				this.CollapseRow(path);
				return;
			}
            this.ExpandRow(path, false);
        }

		private void ExpandRoot(bool selectRoot = true)
		{
			// FirstVisibleItem is resolved through the filter model, so the path is in filter
			// coordinates, as ExpandRow and SelectPath expect.
			TreePath path = this.ConnectionModelFilter.GetPath(this.FirstVisibleItem);
			if (this.ConnectionModelFilter.IterHasChild(this.FirstVisibleItem))
			{
				this.ExpandRow(path, false);
			}
			if (selectRoot)
			{
				this.Selection.SelectPath(path);
			}
		}

		private void ExpandToSelectedEntry(Connection selectedEntry, bool extendSelection = false)
		{
			var path = new TreePath("0");
			var treeIter = TreeIter.Zero;
			var pathFound = false;

			if (selectedEntry != null)
			{
				// Stops at the first row whose Connection has the same ID. If no row matches, the
				// method returns without touching the current selection.
				this.Model?.Foreach((model, p, iter) =>
				{
					var value = model.GetValue(iter, 2);
					if (value is Connection c && c.ID == selectedEntry.ID)
					{
						treeIter = iter;
						pathFound = true;
						path = p;
						return true;
					}

					return false;
				});
			}

			if (!pathFound)
			{
				return;
			}

			if (!extendSelection)
			{
				UnSelectAll();
			}

			this.ExpandToPath(path);
			this.Selection.SelectPath(path);
		}

		private Connection FindConnectionGroup(string currentGroup, bool allowNull = true)
		{
			return EngineCurrencyManager.FromConnectionSourceContext(this.ConnectionSourceContext)
				.FindConnectionGroup(currentGroup, allowNull);
		}

		/// <summary>
		/// A depth-first search through the filter model. A row matches only if its ID and its
		/// GroupMain both equal the arguments, so the same entry shown under another group is not
		/// returned. With includeGroups, rows tagged with a StringTag are resolved to their group
		/// connection first.
		/// </summary>
		private TreeIter FindNode(TreeIter nodeParam, Guid connectionID, string groupName, bool includeGroups = false)
		{
			if (connectionID == Guid.Empty || nodeParam.Equals(TreeIter.Zero))
			{
				return TreeIter.Zero;
			}
			var value = this.ConnectionModelFilter.GetValue(nodeParam, 2);
			var connection = value as Connection;
			if (includeGroups && connection == null && value is StringTag tag)
			{
				connection = EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(tag.Value, true);
			}
			if (connection != null && connection.ID == connectionID && connection.GroupMain == groupName)
			{
				return nodeParam;
			}
			int i = 0;
			while (true)
			{
                if (!this.ConnectionModelFilter.IterNthChild(out TreeIter newTree, nodeParam, i++))
				{
					break;
				}

				TreeIter treeIter = FindNode(newTree, connectionID, groupName, includeGroups);
				if (!treeIter.Equals(TreeIter.Zero))
				{
					return treeIter;
				}
			}
			return TreeIter.Zero;
		}

		private TreeIter FindNode(TreeIter nodeParam, string groupParam)
		{
			if (nodeParam.Equals(TreeIter.Zero))
			{
				return TreeIter.Zero;
			}
			var value = this.ConnectionModelFilter.GetValue(nodeParam, 2);
			string text;
			// In the favorites view, group rows carry connections or folders instead of
			// StringTags, so the match uses the connection Name.
			if (FavoriteManager.IsCurrent)
			{
				var connection = value as Connection;
				text = connection?.Name;
			}
			else
			{
				text = (value as StringTag)?.Value;
			}
			string text2 = text;
			if (text2 != null && text2 == groupParam)
			{
				return nodeParam;
			}
			int i = 0;
			while (true)
			{
				if (!this.ConnectionModelFilter.IterNthChild(out TreeIter newTree, nodeParam, i++))
				{
					break;
				}
				TreeIter treeIter = this.FindNode(newTree, groupParam);
				if (!treeIter.Equals(TreeIter.Zero))
				{
					return treeIter;
				}
			}
			return TreeIter.Zero;
		}

		/// <summary>
		/// Same path walk as FindTreeNodeCustomFolder, using the standard group cache. After the
		/// last level is resolved, a group connection, if one is given, restyles the final row
		/// through AssignGroupValues.
		/// </summary>
		private TreeIter FindTreeNodeGroup(TreeIter treeNode, string groupName, Connection connectionGroup)
		{
			if (string.IsNullOrEmpty(groupName))
			{
				groupName = "(Default)";
			}
			groupName = groupName.TrimEnd(new char[]
			{
				'\\'
			});
			var groupsDictionary = this.GetGroupsDictionary(treeNode);
			if (groupsDictionary.ContainsKey(groupName))
			{
				return groupsDictionary[groupName];
			}
			string[] array = groupName.Split('\\');
			string text = string.Empty;
			foreach (string text2 in array)
			{
				if (!string.IsNullOrEmpty(text))
				{
					text = text + "\\" + text2;
				}
				else
				{
					text = text2;
				}
				treeNode = this.FindTreeNodeSubGroup(treeNode, text, text2);
			}
			if (connectionGroup != null && !treeNode.Equals(TreeIter.Zero))
			{
				this.AssignGroupValues(treeNode, connectionGroup);
			}
			return treeNode;
		}
    }
}
