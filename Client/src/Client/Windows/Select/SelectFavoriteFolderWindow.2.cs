/*
 * Lets the user pick a favorite folder from a tree whose top row is Favorites. Load reads
 * FavoriteManager.Folders in name order and turns each backslash-separated name into nested rows,
 * one per segment, reusing rows already made through the groupNodes cache. CurrentCustomFolder
 * rebuilds the chosen folder's name by joining the row names from the selected row up to the root.
 * OK follows the view's IsGroupSelected flag, and double-clicking presses OK only when it is
 * enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Helpers;
using Client.Views.Controls;
using UI = Gtk.Builder.ObjectAttribute;
using Gtk;

namespace Client.Windows.Select
{
    public class SelectFavoriteFolderWindow : BaseModalDialog
    {
        /// <summary>
        /// Store columns read here: 1 is the row text, 2 the ICustomConnectionFolder, which is null
        /// on the root row.
        /// </summary>
        private const int CONNECTIONSTORE_COLUMN_NAME = 1;
        private const int CONNECTIONSTORE_COLUMN_VALUE = 2;

        [UI] private readonly Button butOk;

        private readonly Connection[] connections;
        private readonly ConnectionTreeView treeFolders;


        public SelectFavoriteFolderWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SelectFavoriteFolderWindow(Builder builder) : base (builder.GetRawOwnedObject("SelectFavoriteFolderWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // The ConnectionTreeView wraps the builder's treeFolders widget; its callbacks are
            // hooked before Load fills the tree.
            this.treeFolders = new ConnectionTreeView(ConnectionSourceContext.None, builder.GetRawOwnedObject("treeFolders"));
            this.treeFolders.OnDoubleClick += this.OnDoubleClick;
            this.treeFolders.OnSelectionChange += this.OnSelectionChange;
            this.Load();
        }
        /// <summary>
        /// Caches rows by their full running path, such as A or A\B. Each dictionary is keyed by
        /// the parent of the row passed to GetGroupsDictionary, or by the row itself when it has no
        /// parent, so children and grandchildren of the root share one dictionary.
        /// </summary>
        private readonly Dictionary<TreeIter, Dictionary<string, TreeIter>> groupNodes = new();

        /// <summary>
        /// Gets the name of the current custom folder.
        /// If it's the root folder or no selection, returns an empty string.
        /// </summary>
        public string CurrentCustomFolder
        {
	        get
	        {
		        // The first top-level row is the Favorites root; selecting it, selecting nothing
		        // or holding a path that no longer resolves gives the empty string.
		        TreePath[] paths = this.treeFolders.Selection.GetSelectedRows(out ITreeModel model);
		        model.GetIterFirst(out TreeIter root);
		        if (paths.Length == 0 || !model.GetIter(out TreeIter iter, paths[0]) || root.Equals(iter))
		        {
			        return string.Empty;
		        }
		        var folder = model.GetValue(iter, CONNECTIONSTORE_COLUMN_VALUE) as ICustomConnectionFolder;
		        var names = new List<string>();
		        var current = iter;
		        // Walks up from the selected row and prepends each name until it reaches the root,
		        // so row B under A under the root gives A\B.
		        while (!current.Equals(root))
		        {
			        names.Insert(0, model.GetValue(current, CONNECTIONSTORE_COLUMN_NAME) as string);
			        if (!model.IterParent(out current, current))
			        {
				        break;
			        }
		        }

		        var path = string.Join("\\", names);
		        // Intermediate rows may hold a descendant folder, so the row's own path wins when the
		        // stored folder does not match it.
		        return folder?.Name != null && folder.Name.TrimEnd('\\') == path ? folder.Name : path;
	        }
        }
        
        /// <summary>
        /// The view shows a TreeModelFilter over a TreeStore, so rows have to be appended to the
        /// underlying store.
        /// </summary>
        private TreeStore FoldersStore => (this.treeFolders.Model as TreeModelFilter)?.ChildModel as TreeStore;
        private TreeIter SessionsRoot { get; set; }

        private void Load()
        {
	        // The root row stores no folder value and is kept in SessionsRoot as the parent under
	        // which every folder is built.
	        TreeIter root = this.FoldersStore.AppendValues(ImageResources.NavFavoritesSmall.ToPixbuf(), UIResources.lblFavorites, null, true);
	        this.SessionsRoot = root;
	        
	        try
	        {
		        ICustomConnectionFolder[] connectionFolders = FavoriteManager.Folders;

		        // Ordinal case-insensitive ordering puts a parent such as A before A\B, so A's row
		        // is created with its own folder before its children reuse it.
		        var orderedFolders = connectionFolders.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase).ToList();

		        foreach (var customConnectionFolder in orderedFolders)
		        {
			        if (!string.IsNullOrEmpty(customConnectionFolder.Name))
			        {
				        this.CreateGroupCustomFolder(this.SessionsRoot, customConnectionFolder);
			        }
		        }
	        }
	        finally
	        {
		        // Runs in finally, so the window is shown and the root expanded even if reading
		        // the favorite folders throws.
		        this.ShowAll();
		        this.treeFolders.ExpandToPath(new TreePath("0"));
	        }
        }
        
        /// <summary>
        /// A folder with an empty name gets no row, and the parent is returned unchanged.
        /// </summary>
        private TreeIter CreateGroupCustomFolder(TreeIter root, ICustomConnectionFolder folder)
        {
            if (string.IsNullOrEmpty(folder.Name))
            {
                return root;
            }
        
            return this.FindTreeNodeCustomFolder(root, folder.Name, folder);
        }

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
            
            // Trailing backslashes are dropped, so A\ and A map to the same row; a name already in
            // this cache returns its row without storing a new folder on it.
            groupName = groupName.TrimEnd('\\');

            var groups = this.GetGroupsDictionary(treeNode);
            if (groups.ContainsKey(groupName))
            {
                return groups[groupName];
            }

            // Each segment extends the running path and descends one level; for A\B\C the lookups
            // are A, A\B and A\B\C, and each one creates its row if it is missing.
            var subGroups = groupName.Split('\\');
            var runningGroup = string.Empty;
            foreach (var subGroup in subGroups)
            {
                if (!string.IsNullOrEmpty(runningGroup))
                {
                    runningGroup += "\\" + subGroup;
                }
                else
                {
                    runningGroup = subGroup;
                }

                treeNode = this.FindTreeNodeSubGroupCustomFolder(treeNode, runningGroup, subGroup, folder);
            }

            // When the loop runs, the final row ends up holding this folder even if it already
            // existed; intermediate rows keep the folder they were created with.
            this.FoldersStore.SetValue(treeNode, 2, folder);
            
            return treeNode;
        }

        private TreeIter FindTreeNodeSubGroupCustomFolder(TreeIter root, string groupName, string text, ICustomConnectionFolder folder)
        {
            string trimedGroupName = groupName;

            var groups = this.GetGroupsDictionary(root);
            if (groups.ContainsKey(trimedGroupName))
            {
                return groups[trimedGroupName];
            }

            // The row text is only the last segment of the running path, so A\B shows as B, while
            // the cache key stays the full path.
            var groupNode = this.FoldersStore.AppendValues(root, ImageResources.GroupFolderSmall.ToPixbuf(), this.TrimGroup(groupName), folder, true);
            if (!groups.ContainsKey(groupName))
            {
                groups.Add(trimedGroupName, groupNode);
            }
            return groupNode;
        }
        
        private Dictionary<string, TreeIter> GetGroupsDictionary(TreeIter treeIter)
        {
            TreeIter rootTarget = treeIter;
            // When IterParent reports no parent as the zero iterator, the row itself becomes the
            // dictionary key.
            this.FoldersStore.IterParent(out TreeIter parent, rootTarget);
            if (!TreeIter.Zero.Equals(parent))
            {
                rootTarget = parent;
            }

            if (!this.groupNodes.ContainsKey(rootTarget))
            {
                this.groupNodes.Add(rootTarget, new Dictionary<string, TreeIter>());
            }

            return this.groupNodes[rootTarget];
        }

        private string TrimGroup(string groupName)
        {
            var split = groupName.Split('\\');
            return split[split.Length - 1];
        }

        private void OnCollapseAll(object sender, EventArgs args)
        {
            this.treeFolders.CollapseAll();
        }

        private void OnDoubleClick(IConnectionSource source)
        {
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }
        
        private void OnExpandAll(object sender, EventArgs args)
        {
            this.treeFolders.ExpandAll();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // -5 and -6 are GTK's Ok and Cancel responses; these handlers answer without hiding
            // the dialog.
            Respond(-5);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(-6);
        }
        
        private void OnSelectionChange(IConnectionSource source)
        {
            // OK is enabled only while the view reports that no group is selected.
            this.butOk.Sensitive = !this.treeFolders.IsGroupSelected;
        }
    }
}
