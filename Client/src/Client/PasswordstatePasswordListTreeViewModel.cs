/*
 * Builds a tree of password lists under a single root row. Lists are placed into group folders
 * taken from their backslash-separated TreePath. LoadItemsInTreeView stores the items and clears
 * the filter. FilterEntries rebuilds the whole tree from the stored items, keeping only those
 * whose text contains the filter, ignoring case. Images come from a lazily built ImageList whose
 * entries are paired by position with file names, so a custom image is added only once per file
 * name.
 */
using System;
using System.Collections.Generic;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    public class PasswordstatePasswordListTreeViewModel
    {
        /// <summary>
        /// Row label from the list's name and ID; for example, name "Servers" and ID 12 give
        /// "Servers (12)".
        /// </summary>
        public const string NAME_FORMAT = "{0} ({1})";
        public const int NamePropertyIndex = 0;

        private ImageList _imageList;
        private KeyValuePair<string, RDMPasswordList>[] _itemKeyValuePairs;
        private string _filter;
        /// <summary>
        /// Kept parallel to ImageList.Images: the name at index i labels the image at index i. This
        /// lets a custom image be reused by name.
        /// </summary>
        private readonly List<string> _imageFileNames = new List<string>();
        private readonly ITreeList _treeView = new TreeList();

        public PasswordstatePasswordListTreeViewModel()
        {
        }

        public string Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        public ImageList ImageList
        {
            get
            {
                // Built once, on first read. Indices 0, 1 and 2 hold the list-row image, the root
                // image and the group-folder image, each paired with its name.
                if (_imageList == null)
                {
                    _imageList = new ImageList();
                    _imageList.Images.Add(Daldevel.RemoteDesktopManager.Kernel.ImageUtilsService.GetImageFromBytes(Convert.FromBase64String(ImageManager.DashboardCredentialsyncPasswordstateSampleListTree)));
                    
                    _imageFileNames.Add(string.Empty);

                    _imageList.Images.Add(ImageResources.CredentialPasswordstateSmall);
                    _imageFileNames.Add("PasswordstateEntry.rdmi");
                    
                    _imageList.Images.Add(Daldevel.RemoteDesktopManager.Kernel.ImageUtilsService.GetImageFromBytes(Convert.FromBase64String(ImageManager.VaultOpen16)));
                    _imageFileNames.Add("Folder.VaultOpen16.rdmi");
                }

                return _imageList;
            }
        }

        public ITreeList TreeView
        {
            get { return _treeView; }
        }

        public static ITreeListNode FindTreeNodeGroup(ITreeListNode treeNode, string groupName, int groupImageIndex)
        {
            // A null or empty group name leaves the starting node as the result.
            if (string.IsNullOrEmpty(groupName))
            {
                return treeNode;
            }

            // Trailing separators are removed so "A\B\" does not end in an empty segment. Each
            // segment then goes one level deeper; for "A\B", A is found or added under treeNode,
            // then B is found or added under A.
            groupName = groupName.TrimEnd('\\');

            var paths = groupName.Split('\\');
            foreach (var path in paths)
            {
                treeNode = FindTreeListChildrenNode(treeNode, path, groupImageIndex);
            }

            return treeNode;
        }

        public void FilterEntries()
        {
            _treeView.Clear();
            // The root row is always added first, even when nothing is loaded, so
            // AddItemToTreeList can use Nodes[0] as the top parent.
            _treeView.AppendNode(new [] { PasswordsTask.PASSWORD_LISTS }).ImageIndex = 1;

            if (_itemKeyValuePairs == null)
            {
                return;
            }

            foreach (var itemKeyValuePair in _itemKeyValuePairs)
            {
                if (!string.IsNullOrEmpty(Filter))
                {
                    // Both sides are upper-cased before an ordinal search, so filter "prod" keeps
                    // an item whose text contains "Prod".
                    var indexOf = itemKeyValuePair.Value.ToString().ToUpper().IndexOf(Filter.ToUpper(), StringComparison.Ordinal);
                    if (indexOf < 0)
                    {
                        continue;
                    }
                }

                var repo = itemKeyValuePair.Value;

                AddItemToTreeList(repo);
            }
        }

        public void LoadItemsInTreeView(KeyValuePair<string, RDMPasswordList>[] itemKeyValuePairs)
        {
            _itemKeyValuePairs = itemKeyValuePairs;

            // Loading clears the filter, so all loaded items appear until Filter is set and
            // FilterEntries is called again.
            Filter = string.Empty;
            FilterEntries();
        }

        /// <summary>
        /// Returns the first child whose Name matches, or whose tag is an RDMPasswordList with that
        /// Name. This means an existing list row can serve as a group. Otherwise a new untagged
        /// group node is appended. A null parent yields null.
        /// </summary>
        private static ITreeListNode FindTreeListChildrenNode(ITreeListNode parentTreeNode, string treeNodeName, int groupImageIndex)
        {
            if (parentTreeNode == null)
            {
                return null;
            }

            foreach (ITreeListNode treeChildrenNode in parentTreeNode.Nodes.Nodes)
            {
                // Children that are not TreeListNode instances are skipped entirely.
                var instance = treeChildrenNode as TreeListNode;
                if (instance != null)
                {
                    if (instance.Name != treeNodeName)
                    {
                        var rdmPasswordList = treeChildrenNode.Tag as RDMPasswordList;
                        if (rdmPasswordList == null)
                        {
                            continue;
                        }

                        if (rdmPasswordList.Name != treeNodeName)
                        {
                            continue;
                        }
                    }

                    return treeChildrenNode;
                }
            }

            var groupNode = parentTreeNode.Nodes.AppendNode(new[] { treeNodeName });
            groupNode.Tag = null;
            groupNode.ImageIndex = groupImageIndex;
            return groupNode;
        }

        private void AddItemToTreeList(RDMPasswordList item)
        {
            var parent = _treeView.Nodes[0];
            var pathList = item.TreePath;
            if (!string.IsNullOrEmpty(pathList))
            {
                // Group folders created along the path use image index 2.
                parent = FindTreeNodeGroup(_treeView.Nodes[0], pathList, 2);
            }

            var rowItem = parent.Nodes.AppendNode(new[] { string.Format(NAME_FORMAT, item.Name, item.PasswordListID) });
            rowItem.Tag = item;
            // Index 0 is the default list image. A custom image below can replace it.
            rowItem.ImageIndex = 0;
            if (string.IsNullOrEmpty(item.ImageFileName) == false)
            {
                // If ImageList has not been read yet, this lookup misses. Reading ImageList below
                // then builds the three base entries first, so the custom image lands at index 3.
                // The second lookup finds it at that index.
                var idx = _imageFileNames.IndexOf(item.ImageFileName);
                if (idx == -1)
                {
                    ImageList.Images.Add(Daldevel.RemoteDesktopManager.Kernel.ImageUtilsService.GetImageFromBytes(Convert.FromBase64String(item.CustomImage)));
                    _imageFileNames.Add(item.ImageFileName);
                }

                idx = _imageFileNames.IndexOf(item.ImageFileName);
                if (idx != -1)
                {
                    rowItem.ImageIndex = idx;
                }
            }
        }

    }
}
