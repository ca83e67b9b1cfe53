/*
 * Builds, reads and handles events for a GTK tree of connections. Each row's Connection column
 * holds a StringTag with the group name for group rows and the Connection itself for entry rows;
 * builders append rows to ConnectionStore, while readers such as GetConnection and GetTagFromPath
 * go through the filter model. Group rows are cached in groupNodes, one dictionary per parent
 * node. The press and release handlers share flags and a temporary selection function, so a click
 * on an already selected row is resolved on release. A drop checks permissions, moves or copies
 * inside a data source batch, then refreshes and restores the tree state.
 */
using Client.Engine;
using Client.Services;
using Client.Utils;
using Client.Views.Dialogs;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Client.Views.Controls
{
	public partial class ConnectionTreeView : TreeView, ITreeConnectionSource
	{
		/// <summary>
		/// Finds or creates the row for groupName under root in three steps: the cached dictionary,
		/// then a scan of root's direct children by StringTag value, then a new folder row. A row
		/// found by the scan is returned without being added to the cache. fullGroupName is the
		/// same string as groupName, so both cache checks use one key.
		/// </summary>
		private TreeIter FindTreeNodeSubGroup(TreeIter root, string groupName, string text)
		{
			var fullGroupName = groupName;
			var groups = this.GetGroupsDictionary(root);
			if (groups.ContainsKey(fullGroupName))
			{
				return groups[fullGroupName];
			}

			var store = this.ConnectionStore;

			if (store.IterChildren(out TreeIter childNode, root))
			{
				do
				{
					var value = store.GetValue(childNode, (int)TreeViewColumnIndex.Connection) as StringTag;

					if (value != null && value.Value == groupName)
					{
						return childNode;
					}
				} while (store.IterNext(ref childNode));
			}

			// The group's connection, if found, is passed to GetEntryImage and GetForegroundColor
			// with the folder icon, whose palette depends on IsCustomFolderMode.
			var connection = this.FindConnectionGroup(groupName, true);

			var folderImage = (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Folder,
																		  this.IsCustomFolderMode ? ImagePaletteType.CustomFolder : ImagePaletteType.Folder,
																		  ImageEffect.None);

			// The displayed text can differ from groupName; the StringTag keeps the group name
			// that later lookups compare against.
			var nodeIter = store.AppendValues(root, this.GetEntryImage(connection, folderImage),
											  text,
											  new StringTag(groupName),
											  true,
											  false,
											  this.GetForegroundColor(connection),
											  this.showSelectCheckBox);


			if (!groups.ContainsKey(groupName))
			{
				groups.Add(fullGroupName, nodeIter);
			}


			return nodeIter;
		}

		/// <summary>
		/// The path is in filter-model coordinates. The result is null when the model is not a
		/// filter, the path does not resolve, the row is the sessions root, or the row holds
		/// neither tag type; group rows resolve through FindConnectionGroup with false.
		/// </summary>
		private Connection GetConnection(TreePath path)
		{
			if (!(base.Model is TreeModelFilter model) || !model.GetIter(out var filterTreeIter, path))
			{
				return null;
			}

			// SessionsRoot belongs to the underlying store, so the filter iter must be converted
			// before the two can be compared.
			var treeIter = model.ConvertIterToChildIter(filterTreeIter);

			if (treeIter.Equals(this.SessionsRoot))
			{
				return null;
			}

			switch (model.GetValue(filterTreeIter, (int)TreeViewColumnIndex.Connection))
			{
				case Connection connection:
					return connection;
				case StringTag tag:
					return this.FindConnectionGroup(tag.Value, false);
			}

			return null;
		}

		/// <summary>
		/// Walks the whole store; returning true from the callback stops the walk at the first row
		/// whose ID, GroupMain and remote app all match. TreeIter.Zero marks "not found".
		/// </summary>
		private bool GetConnectionIter(Guid id, string groupName, string remoteAppName, out TreeIter iter)
		{
			var connectionIter = TreeIter.Zero;

			this.ConnectionStore.Foreach((treeModel, path, treeIter) =>
				{
					if (!(treeModel.GetValue(treeIter, (int)TreeViewColumnIndex.Connection) is Connection connection))
					{
						return false;
					}

					if (connection.ID == id &&
						connection.GroupMain == groupName &&
						connection.IsRemoteApp(remoteAppName))
					{
						connectionIter = treeIter;

						return true;
					}

					return false;
				});


			iter = connectionIter;

			return connectionIter.Equals(TreeIter.Zero) == false;
		}

		/// <summary>
		/// Collects connections below nodeParam recursively. Nested group rows are searched with
		/// the same flag, so each one contributes its group connection first when the flag is set.
		/// Entry rows add themselves and then their child rows with the flag false. For example,
		/// group A holding entry e1 (with sub-entry s1) and group B (with e2) gives [A, e1, s1, B,
		/// e2] with the flag set and [e1, s1, e2] without it.
		/// </summary>
		private Connection[] GetGroupConnections(ITreeModel model, TreeIter nodeParam, bool includeConnectionGroup)
		{
			var connections = new List<Connection>();

			if (includeConnectionGroup)
			{
				var stringTag = model.GetValue(nodeParam, (int)TreeViewColumnIndex.Connection) as StringTag;

				if (stringTag != null)
				{
					// When no stored group connection exists, a virtual one is built: by
					// ConnectionManager in the private view, otherwise by the data source engine.
					var enterConnection = this.FindConnectionGroup(stringTag.Value, true)
										  ?? (this.ViewMode == ConnectionViewMode.Private
												  ? ConnectionManager.CreateVirtualGroupConnection(stringTag.Value)
												  : EngineCurrencyManager.DataSourceEngine.GetVirtualGroupConnection(stringTag.Value));

					connections.Add(enterConnection);
				}
			}

			if (model.IterChildren(out TreeIter childNode, nodeParam))
			{
				do
				{
					var value = model.GetValue(childNode, (int)TreeViewColumnIndex.Connection) as Connection;

					if (value == null)
					{
						var node = this.GetGroupConnections(model, childNode, includeConnectionGroup);

						if (node.Length > 0)
						{
							connections.AddRange(node);
						}
					}
					else
					{
						connections.Add(value);
						connections.AddRange(this.GetGroupConnections(model, childNode, false));
					}
				} while (model.IterNext(ref childNode));
			}

			return connections.ToArray();
		}

		/// <summary>
		/// Returns the group cache for treeNode, creating an empty one on first use.
		/// </summary>
		private Dictionary<string, TreeIter> GetGroupsDictionary(TreeIter treeNode)
		{
			var treeIter = treeNode;
			var model = this.ConnectionStore;

			// The out parameter overwrites treeIter. When treeNode has a parent, the parent
			// becomes the key, so a node and its siblings share one dictionary; a node without a
			// parent is its own key.
			if (model.IterParent(out treeIter, treeNode))
			{
				treeNode = treeIter;
			}

			if (!this.groupNodes.ContainsKey(treeNode))
			{
				this.groupNodes.Add(treeNode, new Dictionary<string, TreeIter>());
			}

			return this.groupNodes[treeNode];
		}

		/// <summary>
		/// Chooses the top-level root for a connection. A null connection goes to the sessions
		/// root, credential-only groups to the credentials root, and session-tool-only groups to
		/// their own root only while MergeSessionTools is false.
		/// </summary>
		private TreeIter GetGroupRoot(Connection connection)
		{
			if (connection == null)
			{
				return SessionsRoot;
			}

			if (connection.GroupDetails.IsCredendialOnly)
			{
				return CredentialsRoot;
			}

			if (DataSourceManager.MergeSessionTools == false &&
				connection.GroupDetails.IsSessionToolOnly)
			{
				return SessionToolsRoot;
			}

			return SessionsRoot;
		}

		/// <summary>
		/// Reads the tag column through the filter model and returns null when the path cannot be
		/// resolved there.
		/// </summary>
		private object GetTagFromPath(TreePath path)
		{
			return (ConnectionModelFilter.GetIterFromString(out var iter, path?.ToString())
					? ConnectionModelFilter.GetValue(iter, (int)TreeViewColumnIndex.Connection)
					: null);
		}

		/// <summary>
		/// Builds the label of the root row. Status messages take precedence in this order:
		/// unlicensed, then not loaded while online (not connected or locked), then offline and
		/// locked. Otherwise a name is built from the data source, root connection and vault. Some
		/// view modes replace it, and filter and favorites suffixes are appended last. For example,
		/// data source "Main" with vault "Team", the DataSourceAndVault label and an active filter
		/// gives "Main (Team)" followed by the filtered label.
		/// </summary>
		private string GetRootText()
		{
			var isLoaded = ConnectionManager.IsReady;

			// The private view is ready when the private connection service is, not the shared
			// connection manager.
			if (this.ViewMode == ConnectionViewMode.Private)
			{
				isLoaded = PrivateConnectionService.IsReady;
			}

			if (ConnectionTreeView.IsUnlicensed)
			{
				return UIResources.lblNoEnterpriseLicenseFound;
			}

			if (isLoaded == false && OfflineManager.IsOffline == false)
			{
				if (RepositoryManager.IsLocked == false)
				{
					return UIResources.lblNotConnected;
				}
				else
				{
					return UIResources.lblLocked;
				}
			}
			else
			{
				if (OfflineManager.IsOffline && RepositoryManager.IsLocked)
				{
					return UIResources.lblLocked;
				}
			}

			var name = Engine.DataSource.Name;

			// in RDM
			if (OptionManager.Options.ShowDataSourceNameInTreeView == false && ApplicationManager.IsRemoteDesktopManager)
			{
				name = UIResources.gbSessionList;
			}
			else if (ConnectionManager.IsReadyOrOffline(Engine) && Engine.DataSource.IsReady)
			{
				// The root connection is read only when the engine has one or the data source can
				// create it dynamically.
				Connection root = Engine.HasRootConnection || Engine.DataSource.SupportDynamicRootCreation ? Engine.RootConnection : null;

				// Check if the default group has a custom name
				if (root != null)
				{
					// A root named with the default name, compared case-insensitively, or with an
					// empty name is labelled from the data source and vault; any other name is
					// used as is.
					if (string.Equals(root.Name, RootConnectionManager.DEFAULT_ROOT_NAME, StringComparison.CurrentCultureIgnoreCase) || root.Name == string.Empty)
					{
						name = Engine.DataSource.Name;

						var vault = Engine.Repository;

						if (RepositoryConsts.IsNoneRepositoryID(vault?.ID))
						{
							name = UIResources.lblNoSharedVaultsAvailable;
						}
						else if (vault != null)
						{
							switch (Engine.DataSourceSettings.DefaultVaultRootLabel)
							{
								case VaultRootLabel.DataSourceAndVault:
								default:
									{
										var vaultName = vault.Name;

										// A vault whose name equals the default label adds no
										// suffix.
										if (!vaultName.IsNullOrEmpty() && vaultName != UIResources.lblDefault)
										{
											name += $" ({vault.Name})";
										}
										break;
									}
								case VaultRootLabel.DataSource:
									break;
								case VaultRootLabel.Vault:
									name = vault.Name;
									break;
							}
						}
					}
					else
					{
						name = root.Name;
					}
				}
			}

			// These view modes replace any name computed above; the suffixes below still apply.
			switch (this.ViewMode)
			{
				case ConnectionViewMode.Private:
					name = UIResources.lblPrivateVault;
					break;
				case ConnectionViewMode.Global:
					name = UIResources.gbGlobalVault;
					break;
				case ConnectionViewMode.Favorites:
					name = UIResources.lblFavorites;
					break;
			}

			// Add the applied filter name
			if (this.IsFiltered)
			{
				name += " " + UIResources.lblFilteredWithParenthesis;
			}

			if (this.IsFavorites)
			{
				name += " - " + UIResources.lblFavoritesOnly;
			}


			return name;
		}

		/// <summary>
		/// When option filtering is off and a connection is given, only the custom filter string
		/// applies: both the filter and the name go through ToCaseInsensitiveFilter, and the entry
		/// is included if the name contains the filter. An empty filter includes everything. In all
		/// other cases, including a null connection, FilterManager decides.
		/// </summary>
		private bool Include(Connection connection, bool disableCheckSubConnection = false)
		{
			if (this.UseOptionFilter == false && connection != null)
			{
				if (!CustomFilterString.IsNullOrEmpty())
				{
					var filter = FilterManager.ToCaseInsensitiveFilter(CustomFilterString);
					if (FilterManager.ToCaseInsensitiveFilter(connection.Name).Contains(filter))
					{
						return true;
					}

					return false;
				}

				return true;
			}

			return FilterManager.Include(connection, disableCheckSubConnection);
		}

		/// <summary>
		/// Adds an entry row. With a zero parent, the row goes under the group path below root;
		/// with a given parent, it goes directly beneath it. Group entries and group-only mode add
		/// nothing. A row is added again under the same parent only if that parent does not already
		/// hold this connection, and sub-entries are added afterward when the sub-connection option
		/// is on.
		/// </summary>
		private void LoadConnectionInTreeNode(TreeIter root, TreeIter parent, Connection connection)
		{
			var store = this.ConnectionStore;

			if (connection.ConnectionType == ConnectionType.Group)
			{
				return;
			}

			if (ShowGroupOnly)
			{
				return;
			}

			var isSubSubConnection = OptionManager.Options.LoadSubConnectionInTreeView;

			TreeIter node;
			var image = this.GetEntryImage(connection, null);

			if (parent.Equals(TreeIter.Zero))
			{
				var nodeParent = root;
				if (!string.IsNullOrEmpty(connection.GroupMain))
				{
					// The group rows are created here, before the credential manager check below,
					// so they can exist even when the entry itself is not added.
					nodeParent = this.FindTreeNodeGroup(root, connection.GroupMain, this.AsGroup(connection));
				}

				if (connection.ConnectionType == ConnectionType.CredentialManager)
				{
					return;
				}

				// Sub-connections are placed under their parent entry's row. They are skipped when
				// the option is off, when that row is not found, or when it already holds this
				// connection, compared with ==.
				if (connection.IsSubConnection)
				{
					if (isSubSubConnection == false)
					{
						return;
					}

					nodeParent = this.FindParentTreeNode(nodeParent, connection.ParentID);

					if (nodeParent.Equals(TreeIter.Zero))
					{
						return;
					}

					if (store.IterChildren(out TreeIter childNode, nodeParent))
					{
						do
						{
							if ((store.GetValue(childNode, (int)TreeViewColumnIndex.Connection) is Connection value) && value == connection)
							{
								return;
							}
						} while (store.IterNext(ref childNode));
					}
				}

				// The visible flag comes from Include here, while rows under an explicit parent
				// are always added with true.
				node = store.AppendValues(nodeParent, image, connection.GetNameFormatted(), connection, this.Include(connection, false), false, this.GetForegroundColor(connection), this.showSelectCheckBox);

				// Rows for connections already opened embedded are marked connected as soon as
				// they are created.
				if (OpenedConnectionManager.IsOpenedEmbedded(connection))
				{
					this.SetNodeConnected(node);
				}
			}
			else
			{
				if (connection.ConnectionType == ConnectionType.CredentialManager)
				{
					return;
				}

				if (store.IterChildren(out TreeIter childNode, parent))
				{
					do
					{
						if ((store.GetValue(childNode, (int)TreeViewColumnIndex.Connection) is Connection value) && value == connection)
						{
							return;
						}
					} while (store.IterNext(ref childNode));
				}

				node = store.AppendValues(parent, image, connection.GetNameFormatted(), connection, true, false, this.GetForegroundColor(connection), this.showSelectCheckBox);

				if (OpenedConnectionManager.IsOpenedEmbedded(connection))
				{
					this.SetNodeConnected(node);
				}
			}

			if (isSubSubConnection == false)
			{
				return;
			}

			this.AddSubConnections(root, connection, node);
		}

		/// <summary>
		/// Runs before the default handler, so setting RetVal to true stops the default click
		/// handling. A right press while several rows are selected is swallowed to keep the
		/// selection. Any other right press is stored and flagged for later handling.
		/// </summary>
		[GLib.ConnectBefore]
		private void OnButtonPressed(object sender, Gtk.ButtonPressEventArgs arg)
		{

			if (arg.Event.Button == 3 && this.Selection.GetSelectedRows().Length > 1)
			{
				arg.RetVal = true;
				return;
			}

			if (arg.Event.Button == 3)
			{
				this.shouldDoButtonReleaseEvent = true;
				this.storedButtonPressedArgs = new Tuple<object, ButtonPressEventArgs>(sender, arg);
				return;
			}
			else if (arg.Event.Button == 1)
			{
				// On a left double press, a set reachActivateHandler means the activation was
				// already handled, so the press is consumed and the flag reset. Group rows (a
				// StringTag, or an IntTag of 0) toggle expansion; other rows raise OnDoubleClick.
				if (arg.Event.Type == EventType.DoubleButtonPress)
				{
					if (this.reachActivateHandler)
					{
						this.reachActivateHandler = false;
						arg.RetVal = true;
						return;
					}

					if (this.GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out var path))
					{
						if (this.GetTagFromPath(path) is StringTag || (this.GetTagFromPath(path) as IntTag)?.Value == 0)
						{
							this.ExpandCollapse(path);
							return;
						}

						this.OnDoubleClick?.Invoke(this);
						arg.RetVal = true;
						return;
					}
				}
				else
				{
					//Custom single click management.
					//Encapsulate the single click handling, so double click can be handled correctly too.

					if (!ConnectionTreeView.ShiftPressed)
					{
						if (arg.Event.Button == 1)
						{
							if (arg.Event.Type == EventType.ButtonPress)
							{
								if (this.Selection.GetSelectedRows().Length > 1)
								{
									this.GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out var path);

									if (path != null)
									{
										if (this.Selection.PathIsSelected(path))
										{
											// Rejecting every selection change stops the default
											// handler from collapsing a multi-selection when an
											// already selected row is pressed. OnButtonReleased
											// then decides what the click means.
											this.Selection.SelectFunction = (selection, model, treePath, selected) =>
											{
												return false;
											};

											this.isClickWaiting = true;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Accepts either press or release arguments so that stored press arguments can also be
		/// passed in. A right button raises the header event with null when there are no columns
		/// and the tree event otherwise. A deferred left click is resolved here: with selection A,
		/// B, C and a click on B, Ctrl leaves A and C, and no Ctrl leaves only B.
		/// </summary>
		private void OnButtonReleased(object sender, EventArgs arg)
		{
			var x = 0D;
			var y = 0D;
			var button = 0;

			if (arg is Gtk.ButtonPressEventArgs pressEventArgs)
			{
				x = pressEventArgs.Event.X;
				y = pressEventArgs.Event.Y;
				button = (int)pressEventArgs.Event.Button;
			}
			else if (arg is Gtk.ButtonReleaseEventArgs releaseEventArgs)
			{
				x = releaseEventArgs.Event.X;
				y = releaseEventArgs.Event.Y;
				button = (int)releaseEventArgs.Event.Button;
			}

			if (button == 3)
			{
				if (this.Columns.IsEmpty())
				{
					this.OnHeaderRightClick?.Invoke(null);
				}
				else
				{
					OnTreeRightClick?.Invoke(this);
				}
			}

			if (!ConnectionTreeView.ShiftPressed)
			{
				if (this.isClickWaiting)
				{
					// Restores the default of accepting selection changes before applying the
					// deferred click.
					this.Selection.SelectFunction = (selection, model, treePath, selected) => { return true; };
					this.isClickWaiting = false;

					if (button == 1)
					{
						if (this.Selection.GetSelectedRows().Length > 1)
						{
							this.GetPathAtPos((int)x, (int)y, out var path);

							if (this.Selection.PathIsSelected(path))
							{
								if (UIService.ControlPressed)
								{
									this.Selection.UnselectPath(path);
								}
								else
								{
									this.Selection.UnselectAll();
									this.Selection.SelectPath(path);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles only right releases on a column header. The column is identified by the text of
		/// the first label in the header button and matched against the column titles, ignoring
		/// case. RetVal false leaves other releases to the default handling.
		/// </summary>
		[GLib.ConnectBefore]
		private void OnButtonReleasedHeader(object sender, ButtonReleaseEventArgs arg)
		{
			if (arg.Event.Button != 3)
			{
				arg.RetVal = false;
				return;
			}

			var columnName = string.Empty;
			Gtk.Button sortButton = sender as Gtk.Button;
			if (sortButton != null)
			{
				columnName = sortButton.GetFirstChildOfType<Label>().Text;
			}

			if (columnName.IsNullOrEmpty())
			{
				arg.RetVal = false;
				return;
			}

			arg.RetVal = true;
			OnHeaderRightClick?.Invoke(this.Columns.First(column => column.Title.Equals(columnName, StringComparison.OrdinalIgnoreCase)));
		}

		private void OnKeyReleased(object sender, KeyReleaseEventArgs arg)
		{
			// Clears the flag so that a later double press is not treated as already handled.
			this.reachActivateHandler = false;
		}

		private void OnRowActivated(object sender, RowActivatedArgs args)
		{
			// Marks the activation as handled for the double press check in OnButtonPressed.
			this.reachActivateHandler = true;

			// With checkboxes shown, group rows raise OnDoubleClick instead of toggling expansion.
			if (!this.showSelectCheckBox)
			{
				if (this.GetTagFromPath(args.Path) is StringTag || (this.GetTagFromPath(args.Path) as IntTag)?.Value == 0)
				{
					this.ExpandCollapse(args.Path);
					return;
				}
			}

			this.OnDoubleClick?.Invoke(this);
			args.RetVal = true;
		}

		private void OnDragBegin(object sender, DragBeginArgs args)
		{
			// A drag ends any deferred click, so selection changes are accepted again.
			this.Selection.SelectFunction = (selection, model, treePath, selected) => { return true; };
			this.isClickWaiting = false;

			// The drop is cancelled if nothing is selected, if the first visible row is selected,
			// or if drag and drop is disabled by the options, data source settings, security or
			// policy.
			this.dragCancelled = this.CurrentSelection.IsEmpty()
								 || this.Selection.PathIsSelected(this.ConnectionModelFilter.GetPath(this.FirstVisibleItem))
								 || OptionManager.Options.DisableDragAndDrop
								 || Engine.DataSourceSettings.DisableDragAndDrop
								 || Engine.DefaultEngine.Security.AllowDragAndDrop == false
								 || PolicyManager.Policy.DisableDragAndDrop;
		}

		[GLib.ConnectBefore]
		private void OnDragDrop(object sender, DragDropArgs args)
		{
			// RetVal is set first, so every early return below also suppresses the default drop
			// handling.
			args.RetVal = true;

			if (!this.canDragDrop || this.dragCancelled)
				return;

			DragContext context = args.Context;


			if ((context.Actions & Gdk.DragAction.Ask) != 0)
				return; // treat this in the default handler later

			#region stored connectionsIDs to restore selection at the end of the drag and drop

			// The tree state is saved before the move so expansion and selection can be restored
			// after the refresh.
			this.SaveTreeState();

			#endregion

			var isCopy = context.SelectedAction == DragAction.Copy;
			// Sub-connections are left out of the move; a selection made only of them does
			// nothing.
			List<Connection> connectionsToMove = CurrentSelection.Where(c => c.IsSubConnection == false).ToList();

			if (connectionsToMove.Count == 0)
				return;

			// Sealed entries are searched in the selection including groups, not only in the
			// entries being moved.
			var badConnection = CurrentConnectionsWithGroups.FirstOrDefault(x => x.SealState == SealState.Sealed);


			if (badConnection != null)
			{
				UIManager.ShowErrorMessage(string.Format(MsgResources.TheEntryXIsSealed, badConnection.Name));
				return;
			}

			if (connectionsToMove.Any(connection => ConnectionStateManager.IsCheckedOutByOtherUser(connection)))
			{
				UIService.ShowErrorMessage(MsgResources.TheSelectionCannotBeMovedBecauseItContainsAnEntryWhichIsCheckedOutByAnotherUser);
				return;
			}

			Connection destinationConnection = null; // null is root


			var x = args.X;
			var y = args.Y;
			// Drop coordinates are in widget space, and GetPathAtPos expects bin window
			// coordinates. A drop on the first visible row or on empty space keeps the destination
			// null, which means the root.
			this.ConvertWidgetToBinWindowCoords(x, y, out var xres1, out var yres1);
			this.GetPathAtPos(xres1, yres1, out var path);

			if (path != null && this.ConnectionModelFilter.GetIter(out var node, path))
			{
				if (!node.Equals(this.FirstVisibleItem))
				{
					destinationConnection = this.GetConnection(path);
				}
			}

			if (destinationConnection == null && RootConnectionManager.CanAddInRoot == false)
			{
				UIService.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
				return;
			}

			if (!Engine.Security.CanEdit(connectionsToMove.ToArray()).Result)
			{
				UIService.ShowErrorMessage(MsgResources.ShowAccessDenied);
				return;
			}

			if (!Engine.Role.CanMove(CurrentConnectionsWithGroups))
			{
				UIService.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
				return;
			}

			if (!Engine.Security.CanAddInGroup(destinationConnection == null ? string.Empty : destinationConnection.Group).Result)
			{
				UIService.ShowErrorMessage(MsgResources.ShowAccessDenied);
				return;
			}

			// Confirmation is asked only for moves, never for copies.
			if (OptionManager.Options.ConfirmOnDragAndDropMove && !isCopy)
			{
				if (!UIService.ShowConfirmationMessage(MsgResources.DoYouReallyWantToMoveThisSelection, false, MessageBoxIcon.Question))
				{
					return;
				}
			}

			var dataSource = EngineCurrencyManager.CurrentUIEngine.DataSource;

			// EndBatch is in the finally block, so the batch is closed even when the move throws.
			// The exception is only logged at debug level, and the refresh below still runs.
			dataSource.BeginBatch();

			try
			{

				// Selected paths are ordered by depth so that shallower rows come first; entries
				// and groups are both taken from this ordered list.
				var paths = this.Selection.GetSelectedRows().OrderBy(x => x.Depth).ToArray();

				GroupConnectionManager.MoveConnections(dataSource, this, destinationConnection == null ? string.Empty : destinationConnection.Group, paths.Select(GetTagFromPath).OfType<Connection>().ToArray(), paths.Select(x => this.GetGroupFromPath(x)).FilterOutNull().ToArray(), isCopy);
			}
			catch (Exception e)
			{
				LogManager.LogDebug(e);
			}
			finally
			{
				dataSource.EndBatch();
			}


			// After the refresh restores the saved state, the destination group is selected if
			// there is one; otherwise the moved entries are selected again. The state is then
			// saved once more so that it reflects the tree after the drop.
			this.RefreshView(false);
			LoadTreeState();

			if (destinationConnection != null)
			{
				this.SelectConnection(destinationConnection);
			}
			else
			{
				SelectConnections(connectionsToMove.ToArray(), true);
			}

			this.SaveTreeState();
		}
	}
}
