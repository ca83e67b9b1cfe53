/*
 * Builds a flat tree of passwords: one "PasswordState" root row with every shown password as a
 * direct child. LoadItemsInTreeView stores the items and clears the filter. FilterEntries rebuilds
 * the tree from the stored items, keeping only those whose text contains the filter, ignoring
 * case. Rows are labelled with the item's ToString and all use the first image of a lazily built
 * three-image ImageList.
 */
using System;
using System.Collections.Generic;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    public class PasswordstatePasswordTreeViewModel
    {
        public const int NamePropertyIndex = 0;

        private ImageList _imageList;
        private KeyValuePair<string, RDMPassword>[] _itemKeyValuePairs;
        private string _filter;
        private readonly ITreeList _treeView = new TreeList();

        public PasswordstatePasswordTreeViewModel()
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
                // Built once, on first read, with three fixed images. Rows use index 0 and the
                // root uses index 1.
                if (_imageList == null)
                {
                    _imageList = new ImageList();
                    _imageList.Images.Add(Daldevel.RemoteDesktopManager.Kernel.ImageUtilsService.GetImageFromBytes(Convert.FromBase64String(ImageManager.DashboardCredentialsyncPasswordstateSampleListTree)));
                    _imageList.Images.Add(ImageResources.CredentialPasswordstateSmall);
                    _imageList.Images.Add(Daldevel.RemoteDesktopManager.Kernel.ImageUtilsService.GetImageFromBytes(Convert.FromBase64String(ImageManager.VaultOpen16)));
                }

                return _imageList;
            }
        }

        public ITreeList TreeView
        {
            get { return _treeView; }
        }

        public void FilterEntries()
        {
            _treeView.Clear();
            // The root row is always added first, even when nothing is loaded, so
            // AddItemToTreeList can use Nodes[0] as the parent.
            _treeView.AppendNode(new [] { "PasswordState" }).ImageIndex = 1;

            if (_itemKeyValuePairs == null)
            {
                return;
            }

            foreach (var itemKeyValuePair in _itemKeyValuePairs)
            {
                if (!string.IsNullOrEmpty(Filter))
                {
                    // Both sides are upper-cased before an ordinal search, so filter "web" keeps
                    // an item whose text contains "Web".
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

        public void LoadItemsInTreeView(KeyValuePair<string, RDMPassword>[] itemKeyValuePairs)
        {
            _itemKeyValuePairs = itemKeyValuePairs;

            // Loading clears the filter, so all loaded items appear until Filter is set and
            // FilterEntries is called again.
            Filter = string.Empty;
            FilterEntries();
        }

        private void AddItemToTreeList(RDMPassword item)
        {
            // No grouping here: each item goes directly under the root, labelled with its
            // ToString.
            var rowItem = _treeView.Nodes[0].Nodes.AppendNode(new[] { item.ToString() });
            rowItem.Tag = item;
            rowItem.ImageIndex = 0;
        }

    }
}
