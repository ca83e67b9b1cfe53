/*
 * Builds the GTK tree model behind the connection tree and keeps check-box state consistent across
 * its rows. The CanLoad* methods decide which root sections to load from view-mode flags and
 * options. LoadConnections picks a connection source from ViewMode, refreshes it, and hands it on
 * for loading. Rows are appended to ConnectionStore as seven-value arrays: image, display text,
 * tag object, two flags, foreground colour and a check-box flag. Group rows are cached per parent
 * row in groupNodes, which ClearConnectionTree empties when it swaps in a fresh store. The check
 * and uncheck helpers write the IsSelected column and can cascade to descendants, ancestors or a
 * sub-connection's parent.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.Business;
using Daldevel.Cadeau;
using Daldevel.ComponentInterfaces.DragNDrop;
using Daldevel.Crypto;
using Daldevel.Images;
using Daldevel.Protocols.Business.RDP;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VirtualDatasources.Memory;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Forms.SettingsTab;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.MacroScript;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.OptionExtensions;
using Daldevel.RemoteDesktopManager.Views.ImportExport.MigrationWizard;
using Daldevel.RemoteDesktopManager.Views.MainForm.MenuControls;
using Daldevel.RemoteDesktopManager.Views.Settings;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Controls
{
	public partial class ConnectionTreeView : TreeView, ITreeConnectionSource
	{
		/// <summary>
		/// Stops at the first Group whose GroupDetails marks it credential-only. A null or empty
		/// collection gives false.
		/// </summary>
		protected static bool HasCredentialGroup(ICollection<Connection> connections)
		{
			if (connections.IsNullOrEmpty())
				return false;

			foreach (var connection in connections)
			{
				if (connection.ConnectionType == ConnectionType.Group && connection.GroupDetails.IsCredendialOnly)
					return true;
			}

			return false;
		}
        /// <summary>
        /// The flags are tested in priority order. Merging credentials into sessions rules out a
        /// separate root, and credential-only mode forces one. Session-only and tool-only modes
        /// suppress it. Otherwise the root needs content, plus either the option filter turned off
        /// or credentials included in it.
        /// </summary>
        protected virtual bool CanLoadCredentialRoot(ICollection<Connection> connections)
		{
			if (LoadCredentialsInSessions)
				return false;
            
            if (ShowCredentialGroupOnly)
                return true;
            
            if (ShowSessionGroupOnly)
				return false;

			if (ShowSessionToolGroupOnly)
				return false;

			// Example: with UseOptionFilter on and IncludeCredentialsInFilter off, this is false
			// even when credential entries exist.
			return (
				HasConnectionType(connections, ConnectionType.Credential) || 
				HasCredentialGroup(connections))
			       && (OptionManager.Options.IncludeCredentialsInFilter || !UseOptionFilter);
		}
		/// <summary>
		/// ShowSessionGroupOnly is tested first, so it wins over the credential-only and tool-only
		/// flags.
		/// </summary>
		protected virtual bool CanLoadSessionRoot(ICollection<Connection> connections)
		{
			if (ShowSessionGroupOnly)
				return true;

			if (LoadCredentialsInSessions && ShowCredentialGroupOnly)
				return false;

			if (ShowSessionToolGroupOnly)
				return false;

			// The collection is scanned only when the option filter is off. With the filter on,
			// the session root is loaded without looking at the entries.
			if (!UseOptionFilter)
			{
				foreach (var connection in connections)
				{
					if (connection.IsSessionType(true) ||
						connection.IsDataEntryType(true) ||
						connection.IsContactType(true) ||
						connection.IsDocumentType(true))
					{
						return true;
					}
				}

				// Credentials count as session content only when they are merged into sessions.
				if (LoadCredentialsInSessions)
				{
					foreach (var connection in connections)
					{
						if (connection.IsCredentialType(true))
							return true;
					}
				}

				// Script tools count as session content only when the data source merges session
				// tools into sessions.
				if (DataSourceManager.MergeSessionTools)
				{
					foreach (var connection in connections)
					{
						if (connection.IsSessionScriptToolType(true))
							return true;
					}
				}

				return false;
			}

			return true;
		}
		/// <summary>
		/// The mode flags take precedence over content. A tool-only view always gets the root, and
		/// the HideMacroScriptToolNode option suppresses it in every other mode.
		/// </summary>
		protected virtual bool CanLoadSessionToolRoot(ICollection<Connection> connections)
		{
			if (ShowSessionToolGroupOnly)
				return true;

			if (ShowSessionGroupOnly)
				return false;

			if (ShowCredentialGroupOnly)
				return false;

			if (OptionManager.Options.HideMacroScriptToolNode)
				return false;

			return HasConnectionType(connections, ConnectionType.SessionScript) &&
			       (OptionManager.Options.IncludeSessionToolsInFilter ||
			        !UseOptionFilter);
		}

		/// <summary>
		/// Gives an empty cell for a null connection or a default status. Otherwise it gives the
		/// localized text of the status behaviour.
		/// </summary>
		private static string GetStatusColumValue(Connection connection)
		{
			if (connection is null || ConnectionStatusManager.IsDefault(connection.Status))
				return string.Empty;

			return LocalizationManager.TranslateEnum(ConnectionStatusManager.GetConnectionStatusBehavior(connection));
		}
		private static string ToConnectionIsAvailableString(ConnectionIsAvailable isOnline)
		{
			// Only Online and Offline produce text. Any other value leaves the column blank.
			switch (isOnline)
			{
				case ConnectionIsAvailable.Online:
				case ConnectionIsAvailable.Offline:
					return LocalizationManager.TranslateEnum(isOnline);

				default:
					return string.Empty;
			}
		}
        

		private void LoadConnections()
		{
			// Each mode refreshes its own source before loading, so the tree reflects that
			// source's current contents.
			switch (ViewMode)
			{
				case ConnectionViewMode.PrivateConnection:
					PrivateConnectionService.Refresh(Engine);
					this.LoadConnectionList(Engine, Engine.UserEngine.Connections, ConnectionViewMode.PrivateConnection);
					break;
				case ConnectionViewMode.GlobalVault:
					GlobalConnectionManager.Refresh(Engine);	
					Connection[] connections;
					// The global vault filter narrows the load to contacts, script tools or VPNs,
					// each list including their groups. Any other filter value loads every vault
					// connection.
					switch (OptionManager.OptionExtension.GlobalVaultFilter)
					{
						case GlobalVaultConnectionType.Contacts:
							connections =GlobalConnectionManager.GlobalVaultDataSource.Engine.GlobalContactsWithGroups;
							break;
						case GlobalVaultConnectionType.ScriptTools:
							connections = GlobalConnectionManager.GlobalVaultDataSource.Engine.GlobalMacroScriptToolsWithGroups;
							break;
						case GlobalVaultConnectionType.VPNs:
							connections = GlobalConnectionManager.GlobalVaultDataSource.Engine.GlobalVPNsWithGroups;
							break;
						default:
							connections = GlobalConnectionManager.GlobalVaultDataSource.Engine.Connections;		
							break;
					}
					this.LoadConnectionList(Engine, connections, ConnectionViewMode.GlobalVault);
					break;
				case ConnectionViewMode.Favorites:
					// The selection is captured before the reload and reapplied afterwards.
					var currentSelection = CurrentConnections;
					var connectionsFavs = FavoriteManager.GetFavoritesEx(Engine);

					foreach (var tuple in connectionsFavs)
					{
						tuple.Item2.ResetNameFormatted();
					}
                    
					// A new folder manager is created on every Favorites load. Its Folders are
					// what LoadConnectionListInCustomFolders arranges entries into.
					CustomFolderManager = new FavoriteCustomFolderManager();
					this.LoadConnectionList(Engine, connectionsFavs, ConnectionViewMode.Favorites);
					this.SelectConnections(currentSelection);
					break;
				default:
					// The default mode reloads only when the refresh reports a change or a forced
					// refresh is pending. The flag is cleared so a forced refresh happens just
					// once.
					if (ConnectionManager.RefreshConnections(Engine) || forceRefreshConnectionView)
					{
						forceRefreshConnectionView = false;
						this.LoadConnectionList(Engine, ConnectionManager.Connections);
					}
					break;
			}
		}
        

		/// <summary>
		/// Only the direct children of groupNode are searched, matching the row tag's ID string
		/// against parentID. If no child matches, or there are no children, groupNode itself is
		/// returned.
		/// </summary>
		private TreeIter FindParentTreeNode(TreeIter groupNode, string parentID)
		{
			var newTreeNode = groupNode;
            var treeStore = ConnectionStore;

			if (treeStore.IterChildren(out var iter, groupNode))
			{
				do
				{
					if (treeStore.GetValue(iter, ItemDataIndex.CustomField) is Connection connection &&
					    connection.ID.ToString() == parentID)
					{
						newTreeNode = iter;
						break;
					}
				}
				while (treeStore.IterNext(ref iter));
			}

			return newTreeNode;
		}
		private void FilterConnections(ConnectionCollection connections)
		{
			// The predicate ignores the first tuple element and judges only the connection.
			connections.Filter((_, connection) => IsIncludedInTreeView(connection));
		}
		private Connection[] FilterConnections(Connection[] connections)
		{
			// A null array yields an empty array rather than null.
			return connections?.Where(IsIncludedInTreeView).ToArray() ?? Array.Empty<Connection>();
		}
		/// <summary>
		/// Status-based hiding never applies to groups. A non-group entry is dropped when it is
		/// Expired, Archived or Disabled and the matching hide option is on for the current user.
		/// With no Engine, a null user entity is passed to the option lookups.
		/// </summary>
		private bool IsIncludedInTreeView(Connection connection)
		{
			if (connection is null)
				return false;

			var isSupported = SharedSettingsManager.IsSupported(null);

			if (OptionManager.GetTreeViewHideExpiredEntries(isSupported, Engine?.Context.User.UserEntity) && connection.ConnectionType != ConnectionType.Group && connection.Status == ConnectionStatus.Expired)
				return false;

			if (OptionManager.GetTreeViewHideArchivedEntries(isSupported, Engine?.Context.User.UserEntity) && connection.ConnectionType != ConnectionType.Group && connection.Status == ConnectionStatus.Archived)
				return false;

			if (OptionManager.GetTreeViewHideDisabledEntries(isSupported,Engine?.Context.User.UserEntity) && connection.ConnectionType != ConnectionType.Group && connection.Status == ConnectionStatus.Disabled)
				return false;
            
			return true;
		}

		/// <summary>
		/// Filters the collection, rebuilds the store, then places entries under one root. Entries
		/// listed in a custom folder go under that folder's node, and all the rest go directly
		/// under the root.
		/// </summary>
		private void LoadConnectionListInCustomFolders(ConnectionCollection connections)
		{
			// Filtered
			FilterConnections(connections);

			LogManager.LogDebug($"Tree view is loading {connections.Length} connections");
			using (DebugStopwatchManager.Create("BeginUpdate", true))
			{
				try
				{
					ClearConnectionTree();

					// This return still passes through the finally block, so ShowAll runs on an
					// empty tree too.
					if (IsLoadedEmpty())
						return;

					// Entries are ordered by formatted name before the folder lookups. Leftover
					// entries are sorted again later, by raw Name.
					var connectionsList = connections.OrderBy(tuple => tuple.Item2.GetNameFormatted(Engine), StringComparer.OrdinalIgnoreCase).ToList();
                    
					var customFolders = CustomFolderManager.Folders;
					this.GetRootText();
                    
					 SessionsRoot = InsertRoot();
					 // With two or more folders, the first and last trade places, so the last
					 // folder in Folders gets its node built first. With one folder the swap
					 // changes nothing.
					 if (customFolders.Length > 0)
					 {
						 (customFolders[^1], customFolders[0]) = (customFolders[0], customFolders[^1]);
					 }

					 foreach (var customFolder in customFolders)
					 {
						 var root = this.CreateGroupCustomFolder(SessionsRoot, customFolder);
						 
						 // A matched entry is removed from the working list, so it is not added
						 // again among the leftovers at the root.
						 foreach (var id in customFolder.IDs)
						 {
							 var (engine, connection) = connectionsList.Find(c => c.Item2 != null && (c.Item2.ID.ToString().AreCaseInsensitiveEquals(id)));
							 if (connection != null)
							 {
								 connectionsList.Remove((engine, connection));
								 this.CreateConnectionNode(root, connection);
							 }
							 else
							 {
								 // When no loaded entry has this ID, the folder rebuilds one from
								 // its stored payload. It is shown only if the user can access its
								 // repository.
								 connection = customFolder.CreateFromPayload(id);
								 if(connection != null && Engine.DataSource.Context.HasAccessToRepository(connection.RepositoryID, true))
									 this.CreateConnectionNode(root, connection);
							 }
						 }
					 }

					 foreach (var coItem in connectionsList.OrderBy(c => c.Item2.Name, StringComparer.OrdinalIgnoreCase))
					 {
						 this.CreateConnectionNode(SessionsRoot, coItem.Item2);
					 }
                     
					 // Path "0" is the first top-level row. That is the root inserted above,
					 // because the store was replaced by ClearConnectionTree.
					 this.ExpandToPath(new TreePath("0"));
				}
				finally
				{
					// In the finally block so the widget is shown even after an early return or an
					// exception.
					this.ShowAll();
				}
			}
		}
		/// <summary>
		/// Appends a top-level Favorites row with a null tag and its check box off, and stores it
		/// as SessionsRoot before returning it.
		/// </summary>
		private TreeIter InsertRoot()
		{
			var node = ConnectionStore.AppendValues(new object[]
			{
				SvgNames.Favorites.GetSvgSmallImage(ImagePaletteType.LightGoldenrodYellow).ToPixbuf(),
				UIResources.lblFavorites,
				null,
				true,
				false,
				GetForegroundColor(null),
				false,
			});
			SessionsRoot = node;
			return node;
		}
		/// <summary>
		/// A zero iterator or an already checked node is a no-op. Normally the node, all its
		/// descendants and all its ancestors get checked. With DisableRecursiveNodeChecking only
		/// the node itself changes. Sub-connection sync runs in both cases, before the ancestors
		/// are updated.
		/// </summary>
		private void CheckNode(TreeIter node)
		{
			if (node.Equals(TreeIter.Zero))
				return;

			if (IsNodeChecked(node))
				return;

			if (DisableRecursiveNodeChecking)
			{
				ConnectionStore.SetValue(node, ItemDataIndex.IsSelected, true);
			}
			else
			{
				this.CheckAll(node);
			}

			if (ForceSubConnectionCheckSync)
			{
				this.DoForceSubConnectionCheckSync(node);
			}

			if (DisableRecursiveNodeChecking)
				return;

			// Recursively set ancestor as checked.
			ConnectionStore.IterParent(out node, node);
			// Climbs one parent at a time and stops at a zero iterator or when IterParent reports
			// no parent.
			while (!node.Equals(TreeIter.Zero))
			{
				ConnectionStore.SetValue(node, ItemDataIndex.IsSelected, true);
				if (!ConnectionStore.IterParent(out node, node))
					break;
			}
		}
		public void CheckAll()
		{
			// Returning false from the callback keeps Foreach visiting every row.
			ConnectionStore.Foreach((model, _, iter) =>
			{
				model.SetValue(iter, ItemDataIndex.IsSelected, true);
				return false;
			});
		}
		public void CheckAll(TreeIter iter)
		{
			if (iter.Equals(TreeIter.Zero))
				return;

			ConnectionStore.SetValue(iter, ItemDataIndex.IsSelected, true);

			if (ConnectionStore.IterChildren(out var childIter, iter))
			{
				this.CheckAllChildren(childIter, true);
			}
		}
		/// <summary>
		/// The iterator must point at a valid first child. The method walks its siblings with
		/// IterNext and recurses depth-first into each one's children. Example: for children A
		/// (with child A1) and B, the order is A, A1, B.
		/// </summary>
		public void CheckAllChildren(TreeIter iter, bool checkStatus)
		{
			// Recursively check all nodes.
			do
			{
				ConnectionStore.SetValue(iter, ItemDataIndex.IsSelected, checkStatus);

				if (ConnectionStore.IterChildren(out var childIter, iter))
				{
					this.CheckAllChildren(childIter, checkStatus);
				}
			}
			while (ConnectionStore.IterNext(ref iter));
		}
        /// <summary>
        /// A folder without a name adds no node, so its entries go directly under root.
        /// </summary>
        private TreeIter CreateGroupCustomFolder(TreeIter root, ICustomConnectionFolder folder)
		{
			if (string.IsNullOrEmpty(folder.Name))
				return root;

			return this.FindTreeNodeCustomFolder(root, folder.Name, folder);
		}
		/// <summary>
		/// An empty name becomes "(Default)", and trailing backslashes are trimmed. Each path level
		/// is then found or created. Example: "A\B\" becomes "A\B", giving the keys "A" and then
		/// "A\B", and a node labelled B under a node labelled A.
		/// </summary>
		private TreeIter FindTreeNodeCustomFolder(TreeIter treeNode, string groupName,ICustomConnectionFolder folder)
		{
			// Check if the tree has been loaded, if not skip it.
			if (treeNode.Equals(null))
				return TreeIter.Zero;

			// If groupName is empty, use the default group.
			if (string.IsNullOrEmpty(groupName))
				groupName = "(Default)";

			groupName = groupName.TrimEnd('\\');

			// The whole path is looked up first through GetGroupsDictionary. Each level below uses
			// GetGroupsDictionaryFavs instead.
			if (GetGroupsDictionary(treeNode).TryGetValue(groupName, out var item))
				return item;
            

			var groups = groupName.Split('\\');
			var groupNameTemp = string.Empty;

			foreach (var group in groups)
			{
				if (!string.IsNullOrEmpty(groupNameTemp))
				{
					groupNameTemp += @"\" + group;
				}
				else
				{
					groupNameTemp += group;
				}
				// Add a node for each sub-group.
				treeNode = this.FindTreeNodeSubGroupCustomFolder(treeNode, groupNameTemp, group,folder);
				
			}
			// The deepest node's tag is set to the folder even when that node already existed.
			ConnectionStore.SetValue(treeNode, ItemDataIndex.CustomField, folder);
			return treeNode;
		}
        
		/// <summary>
		/// Reuses a cached row keyed by the full path. Otherwise it appends a child labelled with
		/// the last segment only, tagged with the folder, and caches it.
		/// </summary>
		private TreeIter FindTreeNodeSubGroupCustomFolder(TreeIter root, string groupName, string text, ICustomConnectionFolder folder)
		{
			var group = groupName;
			var dico = GetGroupsDictionaryFavs(root);
			if (dico.ContainsKey(group))
			{
				return dico[group];
			}

			var iter = ConnectionStore.AppendValues(root, new object[]
			{
				SvgNames.Group.GetSvgSmallImage(ImagePaletteType.TiresiasBlue).ToPixbuf(),
				TrimGroup(groupName),
				folder,
				true,
				false,
				GetForegroundColor(null),
				showSelectCheckBox,
			});

			if (!dico.ContainsKey(groupName))
				dico.Add(group, iter);

			return iter;
		}


		/// <summary>
		/// Returns the groupNodes dictionary for the row IterParent yields, adding an empty one the
		/// first time that key appears. ClearConnectionTree empties groupNodes.
		/// </summary>
		private Dictionary<string, TreeIter> GetGroupsDictionaryFavs(TreeIter treeIter)
		{
			var group = treeIter;
			ConnectionStore.IterParent(out var parent, group);
			if (!parent.Equals(null))
				group = parent;

			if (!groupNodes.ContainsKey(group))
				groupNodes.Add(group ,new Dictionary<string, TreeIter>());

			return groupNodes[group];
		}
		/// <summary>
		/// Gives the text after the last backslash: "A\B\C" gives "C". A name without backslashes
		/// comes back whole.
		/// </summary>
		private string TrimGroup(string groupName)
		{
			var groups = groupName.Split('\\');

			return groups[groups.Length - 1];
		}
        

		/// <summary>
		/// Mirrors CheckNode but never touches ancestors, so a parent stays checked after one of
		/// its children is unchecked.
		/// </summary>
		private void UncheckNode(TreeIter node)
		{
			if (node.Equals(TreeIter.Zero))
				return;

			if (!IsNodeChecked(node))
				return;

			if (DisableRecursiveNodeChecking)
			{
				ConnectionStore.SetValue(node, ItemDataIndex.IsSelected, false);
			}
			else
			{
				this.UncheckAll(node);
	        }


			if (ForceSubConnectionCheckSync)
			{
				this.DoForceSubConnectionCheckSync(node);
			}
		}
		public void UncheckAll()
		{
			ConnectionStore.Foreach((model, _, iter) =>
			{
				model.SetValue(iter, ItemDataIndex.IsSelected, false);
				return false;
			});
		}
		public void UncheckAll(TreeIter iter)
		{
			ConnectionStore.SetValue(iter, ItemDataIndex.IsSelected, false);

			if (ConnectionStore.IterChildren(out var childIter, iter))
			{
				// Reuses the recursive walk with false to clear every descendant.
				this.CheckAllChildren(childIter, false);
			}
		}
		private bool IsNodeChecked(TreeIter node)
		{
			// A missing or non-bool value counts as unchecked.
			return ConnectionStore.GetValue(node, ItemDataIndex.IsSelected) as bool? ?? false;
		}
		/// <summary>
		/// Reads the node's checked state. For a sub-connection, that state is applied to its
		/// parent row and all of the parent's descendants, siblings included. Any other connection
		/// hands the call to its parent row, which then uses its own state. The walk stops at a row
		/// whose tag is not a Connection.
		/// </summary>
		private void DoForceSubConnectionCheckSync(TreeIter node, bool? isChecked = null)
		{
			if (!(GetTagFromPath(ConnectionStore.GetPath(node)) is Connection connection))
				return;

			isChecked = IsNodeChecked(node);

			if (connection.IsSubConnection)
			{
				if (ConnectionStore.IterParent(out TreeIter iterParent, node))
				{
					if (isChecked.Value)
					{
						this.CheckAll(iterParent);
					}
					else
					{
						this.UncheckAll(iterParent);
					}
				}
			}
			else
			{
				if (ConnectionStore.IterParent(out TreeIter outIter, node))
				{
					this.DoForceSubConnectionCheckSync(outIter, isChecked);
				}
			}
		}
		/// <summary>
		/// ProgramGroup entries get no row. TreeIter.Zero is returned in their place.
		/// </summary>
		private TreeIter CreateConnectionNode(TreeIter parent, Connection connection)
		{
			// Don't show Application/ProgramGroup in the ConnectionTreeView.
			if (connection.ConnectionType == ConnectionType.ProgramGroup)
				return TreeIter.Zero;

			return ConnectionStore.AppendValues(parent, ConnectionToValues(connection));
		}

		/// <summary>
		/// The value order must match the column types in ConnectionTreeTypes, which
		/// ClearConnectionTree uses to build the store. GTK rejects values that do not fit their
		/// columns.
		/// </summary>
		private object[] ConnectionToValues(Connection connection)
		{
			return new object[]
			{
				connection.GetSmallImage(Engine).ToPixbuf(),
				connection.GetNameFormatted(Engine),
				connection,
				true,
				false,
				this.GetForegroundColor(connection),
				showSelectCheckBox,
			};
		}
        

		/// <summary>
		/// The top-level row is tagged with a StringTag of its text, which tells it apart from rows
		/// tagged with a Connection.
		/// </summary>
		private TreeIter AddNode(string text)
		{
			return ConnectionStore.AppendValues(new object[]
			{
				SvgNames.Root.GetSvgSmallImage(ImagePaletteType.TiresiasBlue).ToPixbuf(),
				text,
				new StringTag(text),
				true,
				false,
				this.GetForegroundColor(null),
				showSelectCheckBox,
			});
		}

		

		/// <summary>
		/// Returns the connection as a group if the connection type is Group, null otherwise.
		/// </summary>
		private Connection AsGroup(Connection connection)
		{
			if (connection is null || connection.ConnectionType != ConnectionType.Group)
				return null;

			return connection;
		}

		/// <summary>
		/// The entry's sub-connections, as the engine holds them.
		/// </summary>
		private static Connection[] GetSubConnections(Connection connection, ConnectionEngine engine)
		{
			return engine.FindSubConnections(connection);
		}

		/// <summary>
		/// Nothing is added for a null entry or for an entry that is itself a sub-connection. With
		/// IncludeSubConnectionsOnlyInFilter on, each sub-connection must also pass Include before
		/// it gets a row under item.
		/// </summary>
		private void AddSubConnections(TreeIter root, Connection connection, TreeIter item)
		{
			if (connection is null)
				return;

			if (connection.IsSubConnection)
				return;

			foreach (var coSubConnection in GetSubConnections(connection, Engine))
			{
				if (OptionManager.Options.IncludeSubConnectionsOnlyInFilter)
				{
					if (this.Include(coSubConnection, false))
					{
						this.LoadConnectionInTreeNode(root, item, coSubConnection);
					}
				}
				else
				{
					this.LoadConnectionInTreeNode(root, item, coSubConnection);
				}
			}
		}

		/// <summary>
		/// Refreshes the group row's image and label. The formatted group name replaces the text
		/// when it differs from GroupMain. A non-default status then overwrites it with the
		/// formatted entry name, because the last write wins.
		/// </summary>
		private void AssignGroupValues(TreeIter treeNode, Connection connectionGroup)
		{
			if (treeNode.Equals(TreeIter.Zero) || connectionGroup is null)
				return;

			var store = ConnectionStore;

			store.SetValue(treeNode, ItemDataIndex.Image, GetEntryImage(Engine, connectionGroup, null));
			if (connectionGroup.GroupMain != connectionGroup.GetGroupNameFormatted(Engine))
				store.SetValue(treeNode, ItemDataIndex.NameFormatted, connectionGroup.GetGroupNameFormatted(Engine));

			if (ConnectionStatusManager.IsDefault(connectionGroup.Status) == false)
				store.SetValue(treeNode, ItemDataIndex.NameFormatted, connectionGroup.GetNameFormatted(Engine));
		}
		/// <summary>
		/// The selection handler is detached while the model is swapped so the swap does not
		/// trigger it. The old store is disposed only after the new filter model is in place.
		/// groupNodes is cleared because its cached iterators belong to the old store.
		/// </summary>
		private void ClearConnectionTree()
		{
			Selection.Changed -= OnTreeSelectionChanged;

			SessionsRoot = TreeIter.Zero;
			CredentialsRoot = TreeIter.Zero;
			SessionToolsRoot = TreeIter.Zero;
			GlobalRoot = TreeIter.Zero;

			previousConnectionGuid = null; 

			var oldTreeStore = ConnectionStore;
			Model = new TreeModelFilter(new TreeStore(ConnectionTreeTypes), null) { VisibleColumn = ItemDataIndex.Visible };

			Selection.Changed += OnTreeSelectionChanged;
			oldTreeStore.Dispose();

			this.groupNodes.Clear(); 
		}
		private void CreateGroup(TreeIter root, string groupName, Connection connectionGroup)
		{
			// An empty group name creates nothing.
			if (string.IsNullOrEmpty(groupName))
				return;

			this.FindTreeNodeGroup(root, groupName, connectionGroup);
		}
        

        
		/// <summary>
		/// The path refers to the filtered model. Rows without children are ignored, and others
		/// toggle between expanded and collapsed.
		/// </summary>
		private void ExpandCollapse(TreePath path)
		{
			ConnectionModelFilter.GetIter(out var iter, path);

			if(!ConnectionModelFilter.IterHasChild(iter))
				return;

			if (GetRowExpanded(path))
			{
				CollapseRow(path);
			}
			else
			{
				ExpandRow(path, false);
			}
		}
		/// <summary>
		/// Expands the first visible row if it has children, and selects it unless told not to.
		/// </summary>
		private void ExpandRoot(bool selectRoot = true)
		{
			var path = ConnectionModelFilter.GetPath(FirstVisibleItem);
			if (ConnectionModelFilter.IterHasChild(FirstVisibleItem))
			{
				ExpandRow(path, false);
			}

			if (selectRoot)
			{
				Selection.SelectPath(path);
			}
		}
		/// <summary>
		/// Returning true stops Foreach at the first row whose tag has the same ID. If the entry is
		/// null or not found, the tree and selection are left untouched. Otherwise the selection is
		/// cleared unless extending, and the row is revealed and selected.
		/// </summary>
		private void ExpandToSelectedEntry(Connection selectedEntry, bool extendSelection = false)
		{
			var path = new TreePath("0");
			var treeIter = TreeIter.Zero;
			var pathFound = false;

			if (selectedEntry != null)
			{
				Model?.Foreach((model, p, iter) =>
				{
					if (this.GetTagFromIter(iter) is Connection coCurrent && selectedEntry.ID == coCurrent.ID)
					{
						model.IterParent(out treeIter, iter);
						path = p;
						pathFound = true;
						return true;
					}

					return false;
				});
			}
			if (!pathFound)
				return;

            if (extendSelection == false)
			    this.UnSelectAll();

			ExpandToPath(path);
			Selection.SelectPath(path);
		}
        private Connection FindConnectionGroup(string currentGroup, bool allowNull = true)
        {
	        // Resolves the engine for the current ConnectionSourceContext before delegating the
	        // group lookup to it.
	        var engine = EngineCurrencyManager.FromConnectionSourceContext(Engine, ConnectionSourceContext);
	        return engine.FindConnectionGroup(currentGroup, allowNull);
        }
	}
}
