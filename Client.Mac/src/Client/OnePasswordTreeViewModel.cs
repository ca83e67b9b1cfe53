using System;
using System.Collections.Generic;
using System.Linq;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using OnePasswordManagement;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client
{
    /// <summary>
    /// The 1Password picker's tree: the keychain's name at the root, then one node per item (folders and trashed
    /// items left out), filtered by title. Loaded from a credential entry (its keychain) or from an opened keychain.
    /// </summary>
    public class OnePasswordTreeViewModel
    {
        private readonly ITreeList _treeView = new TreeList();

        private KeychainItem[] _items;
        private string _keychainName;
        private ImageList _imageList;

        public string Filter { get; set; }

        public ImageList ImageList
        {
            get
            {
                if (_imageList == null)
                {
                    // 0 is the folder of the root node, 1 the credential of each item.
                    _imageList = new ImageList();
                    _imageList.Images.Add(ImageResources.GroupFolderSmall);
                    _imageList.Images.Add(ImageResources.CredentialDefaultSmall);
                }
                return _imageList;
            }
        }

        public ITreeList TreeView => _treeView;

        /// <summary>
        /// Rebuilds the tree from the loaded items; a case-insensitive substring test on the title, no filter keeping
        /// every item.
        /// </summary>
        public void FilterEntries()
        {
            _treeView.Clear();

            if (_items == null)
            {
                return;
            }

            ITreeListNode keychainNode = null;

            foreach (var item in _items)
            {
                if (!string.IsNullOrEmpty(Filter) && (item.Title ?? string.Empty).IndexOf(Filter, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }

                if (keychainNode == null)
                {
                    keychainNode = _treeView.AppendNode(new object[] { _keychainName });
                    keychainNode.ImageIndex = 0;
                }

                var node = _treeView.AppendNode(new object[] { item.Title }, keychainNode);
                node.Tag = item;
                node.ImageIndex = 1;
            }
        }

        /// <summary>
        /// The keychain of the credential entry, as the 1Password service opens it; none gives an empty tree.
        /// </summary>
        public void LoadOnePasswordEntry(CredentialsConnection credentialsConnection)
        {
            Load(credentialsConnection.OnePasswordDatabase, OnePasswordService?.GetKeyChain(credentialsConnection));
        }

        public void LoadOnePasswordEntry(string database, Keychain keychain)
        {
            Load(database, keychain);
        }

        private void Load(string database, Keychain keychain)
        {
            _keychainName = System.IO.Path.GetFileNameWithoutExtension(database ?? string.Empty);
            _items = keychain?.Items.Where(i => !i.IsFolder && !i.IsDeleted).ToArray();

            Filter = string.Empty;
            FilterEntries();
        }
    }
}
