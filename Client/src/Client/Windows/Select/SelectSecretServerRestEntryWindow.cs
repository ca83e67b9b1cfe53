/*
 * A modal dialog for picking one secret from a remote secret store, with folders shown as a tree
 * on one side and secrets as a filtered list on the other. Folders are loaded before secrets
 * because each secret row looks up its folder path in the cached folder array. A change to the
 * folder search rebuilds the tree from that cache. A change to the secret search or the folder
 * selection only refilters the secret list against the selected folder. If loading fails during
 * construction, the dialog reports the error and dismisses itself.
 */
using System;
using System.Linq;

using Gtk;
using Gdk;

using Client.Helpers;
using Client.Dispatchers;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.SecretServer;

using Action = System.Action;
using Application = Gtk.Application;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Select
{
	public class SelectSecretServerRestEntryWindow : BaseModalDialog
	{
		/// <summary>
		/// Folder tree columns: icon, display name, and the FolderSummary, which is null on
		/// path-only nodes created by GetEntryNode.
		/// </summary>
		private const int MODEL_COLUMN_FOLDER_IMAGE	= 0;
		private const int MODEL_COLUMN_FOLDER_NAME	= 1;
		private const int MODEL_COLUMN_FOLDER_VALUE	= 2;

		/// <summary>
		/// Secret list columns as filled by LoadSecrets: the name, then the folder path, then the
		/// SecretSummary itself in column 2.
		/// </summary>
		private const int MODEL_COLUMN_ENTRY_NAME = 0;
		private const int MODEL_COLUMN_ENTRY_DESCRIPTION = 1;
		private const int MODEL_COLUMN_ENTRY_VALUE = 2;

		public SelectSecretServerRestEntryWindow(
			ISecretServerReader reader) : this(reader, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/Select/SelectSecretServerRestEntryWindow.cs"))
		{ }
		private SelectSecretServerRestEntryWindow(
			ISecretServerReader reader,
			Builder builder) : base(builder.GetRawOwnedObject("SelectSecretServerRestEntryWindow"))
		{
			builder.Autoconnect(this);
			
			BuilderHelper.Translate(this);

			secretServerReader = reader;

			// A row is visible only if it holds a SecretSummary, its name contains the search text
			// ignoring case (an empty search matches everything), and it belongs to the selected
			// folder.
			filterSecretServerEntries.VisibleFunc = delegate(ITreeModel model, TreeIter iter)
			{
				if (model.GetValue(iter, 2) is not SecretSummary secretSummary)
				{
					return false;
				}

				if (!secretSummary.Name.ToUpper().Contains(txtSearchEntries.Text.ToUpper()))
				{
					return false;
				}

				if (!IsSecretInCurrentFolder(secretSummary))
				{
					return false;
				}

				return true;
			};

			chkShowSubFolderEntries.Toggled += this.OnShowSubFolderEntriesToggle;

			try
			{
				DoFullLoad();
			}
			catch (Exception ex)
			{
				UIManager.ShowErrorMessage(ex.Message);
				Respond(ResponseType.DeleteEvent);
				Hide();
			}
		}

		/// <summary>
		/// Reads from the view's model, which is the filter rather than the store, so the iter
		/// matches the filtered rows; null when nothing is selected.
		/// </summary>
		public SecretSummary CurrentSecret
		{
			get
			{
				if (!tvSecretServerEntries.Selection.GetSelected(out _, out var treeIter))
				{
					return null;
				}

				return tvSecretServerEntries.Model.GetValue(treeIter, 2) as SecretSummary;
			}
		}

		/// <summary>
		/// Also null for a path-only node, because its value column is null and the as-cast fails.
		/// </summary>
		public FolderSummary CurrentFolder
		{
			get
			{
				if (!tvSecretServerFolders.Selection.GetSelected(out _, out var treeIter))
				{
					return null;
				}

				return tvSecretServerFolders.Model.GetValue(treeIter, 2) as FolderSummary;
			}
		}

		/// <summary>
		/// Order matters: LoadSecrets resolves folder paths from the folders field that LoadFolders
		/// sets.
		/// </summary>
		private void DoFullLoad()
		{
			LoadFolders();
			LoadSecrets();
		}

		private void LoadFolders()
		{
			folders = secretServerReader.GetFolders();

			this.FilterFolders();
		}

		private void LoadSecrets()
		{
			secrets = secretServerReader.GetSecrets(null);

			// The store is cleared before the null check, so a null result leaves an empty list
			// rather than stale rows.
			storeSecretServerEntries.Clear();

			if (secrets == null)
			{
				return;
			}

			foreach (var secret in secrets)
			{
				// FolderID -1 gives an empty path column. Any other value, including null, is
				// looked up by ID, and "\\" is used when no folder matches.
				storeSecretServerEntries.AppendValues(
					secret.Name,
					secret.FolderID != -1 ? (folders.FirstOrDefault(x => x.ID == secret.FolderID)?.FolderPath ?? "\\") : string.Empty,
					secret);
			}

			// Reapplies the filter so the new rows respect the current folder selection and search
			// text.
			filterSecretServerEntries.Refilter();
		}

		private void FilterFolders()
		{
			// The selection is kept by folder ID, because Clear invalidates every existing iter.
			var selectedFolder = CurrentFolder;
			var treeIter = TreeIter.Zero;

			storeSecretServerFolders.Clear();

			if (folders == null)
			{
				return;
			}

			var username = secretServerReader?.Configuration?.GetUsername(true);

			// The root row carries a sentinel FolderSummary with ID -1. IsSecretInCurrentFolder
			// treats that ID as "everything" when subfolders are shown.
			var rootTreeIter = storeSecretServerFolders.AppendValues(ImageResources.GroupRootSmall.ToPixbuf(), username, new FolderSummary { ID = -1 });

			foreach (var folder in folders)
			{
				// A folder filtered out here can still appear as a path-only node. For example,
				// with "A\\B" matching and "A" not, node A exists with a null folder.
				if(!folder.FolderName.ToUpper().Contains(txtSearchFolders.Text.ToUpper()))
				{
					continue;
				}

				storeSecretServerFolders.SetValues(GetEntryNode(folder.FolderPath.TrimEnd('\\'), rootTreeIter), ImageResources.GroupFolderSmall.ToPixbuf(), folder.FolderName, folder);
			}

			if (selectedFolder != null)
			{
				storeSecretServerFolders.Foreach((model, path, iter) =>
				{
					if (model.GetValue(iter, MODEL_COLUMN_FOLDER_VALUE) is FolderSummary rowFolder && rowFolder.ID == selectedFolder.ID)
					{
						treeIter = iter;
						return true;
					}

					return false;
				});
			}

			// With no previous selection or no match, the first row is selected, which is the root
			// since it is appended first.
			if (treeIter.Equals(TreeIter.Zero) && tvSecretServerFolders.Model.GetIterFirst(out var firstIter))
			{
				treeIter = firstIter;
			}

			tvSecretServerFolders.Selection.SelectIter(treeIter);
			tvSecretServerFolders.ExpandToPath(tvSecretServerFolders.Model.GetPath(treeIter));
		}

		/// <summary>
		/// Walks the backslash-separated path from the root, reusing a child whose name column
		/// equals the segment exactly (case-sensitive) and appending one otherwise, then returns
		/// the deepest node. "Team\\Prod" yields root &gt; Team &gt; Prod; an empty path returns
		/// the root itself.
		/// </summary>
		private TreeIter GetEntryNode(string directory, TreeIter rootNode)
		{
			var dirs = new System.Collections.Generic.Queue<string>(directory.Split('\\', StringSplitOptions.RemoveEmptyEntries));

			var currentNode = rootNode;
			
			foreach (var dir in dirs)
			{
				if (!storeSecretServerFolders.IterHasChild(currentNode))
				{
					currentNode = storeSecretServerFolders.AppendValues(currentNode,
						ImageResources.GroupFolderSmall.ToPixbuf(),
						dir,
						null);
				}
				else
				{
					storeSecretServerFolders.IterChildren(out var childNode, currentNode);

					bool isEntryNodeFound;
					// Scans the siblings until a name matches or IterNext runs off the end, which
					// leaves isEntryNodeFound false.
					do
					{
						isEntryNodeFound = (storeSecretServerFolders.GetValue(childNode, 1)?.ToString() ?? string.Empty).Equals(dir);
					} while (!isEntryNodeFound && storeSecretServerFolders.IterNext(ref childNode));

					if (isEntryNodeFound)
					{
						currentNode = childNode;
						continue;
					}

					currentNode = storeSecretServerFolders.AppendValues(currentNode,
						ImageResources.GroupFolderSmall.ToPixbuf(),
						dir,
						null);
				}
			}

			return currentNode;
		}

		/// <summary>
		/// With subfolders off, a secret is in the current folder only when its FolderID equals the
		/// selected ID. With subfolders on, the root accepts every secret, and other folders walk
		/// the parent chain. For example, a secret in folder 7 whose parent is 3 matches a
		/// selection of 3 on the second step.
		/// </summary>
		private bool IsSecretInCurrentFolder(SecretSummary secret)
		{
			if (CurrentFolder == null)
			{
				return false;
			}

			var secretFolderId = secret.FolderID;

			if (!chkShowSubFolderEntries.Active)
			{
				return secretFolderId.HasValue
					? secretFolderId == CurrentFolder.ID
					: false;
			}

			if (CurrentFolder.ID == -1)
			{
				return true;
			}

			while (secretFolderId.HasValue && secretFolderId != -1)
			{
				if (secretFolderId == CurrentFolder.ID)
				{
					return true;
				}

				// The walk ends at a null or -1 parent, or at an ID missing from folders.
				secretFolderId = folders.FirstOrDefault(f => f.ID == secretFolderId)?.ParentFolderID;
			}

			return false;
		}

		private void OnRefresh(object sender, EventArgs args)
		{
			try
			{
				this.DoFullLoad();
			}
			catch (Exception ex)
			{
				UIManager.ShowErrorMessage(ex.Message);
			}
		}

		private void OnExpandAll(object sender, EventArgs args)
		{
			tvSecretServerFolders.ExpandAll();
		}

		private void OnCollapseAll(object sender, EventArgs args)
		{
			tvSecretServerFolders.CollapseAll();
		}

		private void OnShowSubFolderEntriesToggle(object sender, EventArgs e)
		{
			// Without a configured host the toggle has no effect on the list.
			if (string.IsNullOrEmpty(secretServerReader?.Configuration?.Host))
			{
				return;
			}

			this.filterSecretServerEntries.Refilter();
		}

		private void OnSearchChangeEntries(object sender, EventArgs args)
		{
			this.filterSecretServerEntries.Refilter();
		}

		private void OnSearchChangeFolders(object sender, EventArgs args)
		{
			this.FilterFolders();
		}

		private void OnSelectionChangeEntries(object sender, EventArgs args)
		{
			// OK is enabled only while a secret row is selected; OnSelect relies on this to ignore
			// activation otherwise.
			this.butOk.Sensitive = this.CurrentSecret != null;
		}

		private void OnSelectionChangeFolders(object sender, EventArgs args)
		{
			this.filterSecretServerEntries.Refilter();
		}

		private void OnSelect(object sender, RowActivatedArgs args)
		{
			if (this.butOk.Sensitive)
			{
				this.butOk.Click();
			}
		}

		[Builder.ObjectAttribute]
		private readonly SearchEntry txtSearchFolders;
		
		[Builder.ObjectAttribute]
		private readonly TreeView tvSecretServerFolders;

		[Builder.ObjectAttribute]
		private readonly TreeStore storeSecretServerFolders;

		[Builder.ObjectAttribute]
		private readonly SearchEntry txtSearchEntries;

		[Builder.ObjectAttribute]
		private readonly TreeView tvSecretServerEntries;

		[Builder.ObjectAttribute]
		private readonly TreeModelFilter filterSecretServerEntries;
		
		[Builder.ObjectAttribute]
		private readonly ListStore storeSecretServerEntries;
		
		[Builder.ObjectAttribute]
		private readonly Button butExpandAll;
		
		[Builder.ObjectAttribute]
		private readonly Button butCollapseAll;
		
		[Builder.ObjectAttribute]
		private readonly CheckButton chkShowSubFolderEntries;
		
		[Builder.ObjectAttribute]
		private readonly Button butOk;
		
		[Builder.ObjectAttribute]
		private readonly Button butRefresh;
		
		/// <summary>
		/// Cached by the last load and reused by FilterFolders and the parent-chain walk without
		/// another fetch.
		/// </summary>
		private readonly ISecretServerReader secretServerReader;
		private FolderSummary[] folders;
		private SecretSummary[] secrets;
	}
}
