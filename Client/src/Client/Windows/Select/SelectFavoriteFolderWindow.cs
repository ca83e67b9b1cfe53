/*
 * Shows favorite folders in a modal tree dialog and reports the path of the chosen folder. Load
 * adds one root row for favorites, then places each named folder from FavoriteManager.Folders
 * beneath it in case-insensitive name order. Backslash paths are split into nested rows, which are
 * created once and reused through the groupNodes dictionaries. Each row stores an icon, a display
 * name, a folder object and a flag, and rows are written to the TreeStore behind the view's filter
 * model. Selection changes enable or disable Ok, and CurrentCustomFolder rebuilds the selected
 * row's path by walking up to the root.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows.Select;

public class SelectFavoriteFolderWindow : BaseModalDialog
{
    /// <summary>
    /// Column indexes in the folder store: rows are written as icon, display name, folder object
    /// and flag, so the name is column 1 and the folder object is column 2.
    /// </summary>
    const int CONNECTIONSTORE_COLUMN_NAME = 1;
    const int CONNECTIONSTORE_COLUMN_VALUE = 2;
#pragma warning disable CS0649
    [Builder.Object]
    readonly Button butOk;
#pragma warning restore CS0649

    public SelectFavoriteFolderWindow() : this(Helpers.BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// Maps the iter returned by GetGroupsDictionary to the rows already created under it, keyed by
    /// accumulated backslash path such as Work\Clients, so folders that share a prefix reuse the
    /// same rows.
    /// </summary>
    readonly Dictionary<TreeIter, Dictionary<string, TreeIter>> groupNodes = new();
    readonly Connection[] connections;
    readonly Views.Controls.ConnectionTreeView treeFolders;

    SelectFavoriteFolderWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectFavoriteFolderWindow"))
    {
        builder.Autoconnect(this);
        Helpers.BuilderHelper.Translate(this);
        treeFolders = new Views.Controls.ConnectionTreeView(default(ConnectionSourceContext),
            builder.GetRawOwnedObject("treeFolders"));
        treeFolders.OnDoubleClick += OnDoubleClick;
        treeFolders.OnSelectionChange += OnSelectionChange;
        Load();
    }

    public string CurrentCustomFolder
    {
        get
        {
            var paths = treeFolders.Selection.GetSelectedRows(out var model);
            model.GetIterFirst(out var firstIter);
            // Returns empty when nothing is selected, when the path can't be resolved, or when the
            // favorites root row itself is selected.
            if (paths.Length == 0 || !model.GetIter(out var treeIter, paths[0]) || firstIter.Equals(treeIter))
            {
                return string.Empty;
            }

            var folder = model.GetValue(treeIter, CONNECTIONSTORE_COLUMN_VALUE) as ICustomConnectionFolder;
            var names = new List<string>();
            // Walks upward and prepends each row's name until the root is reached; a Clients row
            // under Work gives Work then Clients, which are joined below as Work\Clients.
            var iter = treeIter;
            while (!iter.Equals(firstIter))
            {
                names.Insert(0, model.GetValue(iter, CONNECTIONSTORE_COLUMN_NAME) as string);
                if (!model.IterParent(out iter, iter))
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
    /// The view shows a filter over this store, so rows are appended and set here rather than
    /// through the view's own model.
    /// </summary>
    TreeStore FoldersStore => (treeFolders.Model as TreeModelFilter)?.ChildModel as TreeStore;

    TreeIter SessionsRoot { get; set; }

    void Load()
    {
        // The root row holds no folder object, and CurrentCustomFolder treats selecting it as no
        // choice.
        var iter = FoldersStore.AppendValues(ImageResources.GetSvgSmallImage(SvgNames.Favorites).ToPixbuf(),
            UIResources.lblFavorites, null, true);
        SessionsRoot = iter;
        try
        {
            var folders = FavoriteManager.Folders;

            var read = new List<(ICustomConnectionFolder, TreeIter)>();

            foreach (var folder in folders.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrEmpty(folder.Name))
                {
                    var it = CreateGroupCustomFolder(SessionsRoot, folder);
                    read.Add((folder, it));
                }
            }
        }
        finally
        {
            // Runs in finally so the dialog is shown and the root row (path "0") is expanded even
            // when reading the favorites throws.
            ShowAll();
            treeFolders.ExpandToPath(new TreePath("0"));
        }
    }


    /// <summary>
    /// An empty name maps to the root itself; any other name is resolved into nested rows under the
    /// root.
    /// </summary>
    TreeIter CreateGroupCustomFolder(TreeIter root, ICustomConnectionFolder folder)
    {
        if (string.IsNullOrEmpty(folder.Name))
        {
            return root;
        }

        return FindTreeNodeCustomFolder(root, folder.Name, folder);
    }

    TreeIter FindTreeNodeCustomFolder(TreeIter treeNode, string groupName, ICustomConnectionFolder folder)
    {
        if (treeNode.Equals(null))
        {
            return TreeIter.Zero;
        }

        if (string.IsNullOrEmpty(groupName))
        {
            groupName = "(Default)";
        }

        // A trailing separator is dropped so that "Work\" and "Work" resolve to the same rows.
        groupName = groupName.TrimEnd('\\');

        var groupDictionary = GetGroupsDictionary(treeNode);

        if (groupDictionary.ContainsKey(groupName))
        {
            return groupDictionary[groupName];
        }

        // Example: Work\Clients is resolved as Work and then Work\Clients, each one level below
        // the previous row, which yields rows labelled Work and Clients.
        var groupNames = groupName.Split('\\');

        var accumulatedGroupName = string.Empty;

        foreach (var item in groupNames)
        {
            if (!string.IsNullOrEmpty(accumulatedGroupName))
            {
                accumulatedGroupName += $"\\{item}";
            }
            else
            {
                accumulatedGroupName = item;
            }

            treeNode = FindTreeNodeSubGroupCustomFolder(treeNode, accumulatedGroupName, item, folder);
        }

        // The final row takes this folder object. This replaces the object stored when the row was
        // created, which can be another folder that first created the row as an intermediate
        // level.
        FoldersStore.SetValue(treeNode, CONNECTIONSTORE_COLUMN_VALUE, folder);
        return treeNode;
    }


    /// <summary>
    /// Returns the existing row for the accumulated path from root's dictionary, or appends a child
    /// row labelled with the last path segment and records it.
    /// </summary>
    TreeIter FindTreeNodeSubGroupCustomFolder(TreeIter root, string groupName, string text,
        ICustomConnectionFolder folder)
    {
        var compositeName = groupName;

        var groupDictionary = GetGroupsDictionary(root);
        if (groupDictionary.ContainsKey(compositeName))
        {
            return groupDictionary[compositeName];
        }

        var temp = FoldersStore.AppendValues(root, ImageResources.GetSvgSmallImage(SvgNames.Folder).ToPixbuf(),
            TrimGroup(groupName), folder, true);
        if (!groupDictionary.ContainsKey(groupName))
        {
            groupDictionary.Add(compositeName, temp);
        }

        return temp;
    }


    /// <summary>
    /// This method must be called when we are trying to find nodes of group
    /// This method find the root of Iter, then find that dictionary (dictionary of dictionary)
    /// </summary>
    /// <param name="treeIter">Node iter</param>
    Dictionary<string, TreeIter> GetGroupsDictionary(TreeIter treeIter)
    {
        var rootIter = treeIter;
        FoldersStore.IterParent(out var iterParent, rootIter);

        if (!iterParent.Equals(null))
        {
            rootIter = iterParent;
        }

        // A dictionary is created on first use, so the lookup always succeeds, even for a parent
        // that has not been seen before.
        if (!groupNodes.ContainsKey(rootIter))
        {
            groupNodes.Add(rootIter, new Dictionary<string, TreeIter>());
        }

        return groupNodes[rootIter];
    }

    /// <summary>
    /// Returns the last backslash segment, so Work\Clients gives Clients; a name with no separator
    /// is returned whole.
    /// </summary>
    string TrimGroup(string groupName)
    {
        var splitItems = groupName.Split('\\');
        return splitItems[^1];
    }

    void OnCollapseAll(object sender, EventArgs args)
    {
        treeFolders.CollapseAll();
    }


    void OnDoubleClick(IConnectionSource source)
    {
        // Pressing Ok only while it is enabled means a double click on a group row, for which
        // OnSelectionChange disables Ok, does not confirm the dialog.
        if (butOk.Sensitive)
        {
            butOk.Click();
        }
    }

    void OnExpandAll(object sender, EventArgs args)
    {
        treeFolders.ExpandAll();
    }

    void OnOk(object sender, EventArgs args)
    {
        Respond(ResponseType.Ok);
    }

    void OnCancel(object sender, EventArgs args)
    {
        Respond(ResponseType.Cancel);
    }

    void OnSelectionChange(IConnectionSource source)
    {
        butOk.Sensitive = !treeFolders.IsGroupSelected;
    }
}
