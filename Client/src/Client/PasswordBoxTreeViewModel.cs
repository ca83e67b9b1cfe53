/*
 * Builds a two-level tree of accounts for display, with one root node for the account holder and
 * one child for each account whose name matches the filter. Accounts come from a list passed in
 * directly or, when a credentials connection is set, from PasswordBoxService, which is initialised
 * and queried again on every rebuild. Both load methods clear the filter before rebuilding.
 * FilterEntries can be called again after Filter changes. Image index 0 (folder) marks the root
 * and index 1 (credential) marks each account, matching the order in ImageList.
 */
using System.Collections.Generic;
using Core.Graphics;
using Daldevel.PasswordBoxManagement;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    public class PasswordBoxTreeViewModel
    {
        public const int NamePropertyIndex = 0;

        #region Properties
        private readonly ITreeList _treeView = new TreeList();

        private IEnumerable<Account> _accountList;
        private string _accountName;
        private CredentialsConnection _credentialsConnection;
        private ImageList _imageList;
        private string _filter;

        public PasswordBoxTreeViewModel()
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
                // Built once on first use; the order of images must match the indices used in
                // FilterEntries.
                if (_imageList == null)
                {
                    _imageList = new ImageList();
                    _imageList.Images.Add(ImageResources.GroupFolderSmall);
                    _imageList.Images.Add(ImageResources.CredentialDefaultSmall);
                }
                return _imageList;
            }
        }

        public ITreeList TreeView
        {
            get { return _treeView; }
        }

        #endregion

        #region Public Methods
        public void FilterEntries()
        {
            // Clearing first means repeated calls rebuild the tree rather than append duplicate
            // nodes.
            _treeView.Clear();

            // When a connection is set, the service's list replaces any list passed earlier,
            // including one given to the list-based overload after a connection was set.
            if (_credentialsConnection != null)
            {
                PasswordBoxService.Init(_credentialsConnection);
                _accountList = PasswordBoxService.AccountList();
            }

            ITreeListNode accountNode = null;

            // No account list leaves the tree empty, without even a root node.
            if (_accountList == null)
            {
                return;
            }

            foreach (Account i in _accountList)
            {
                // Case-insensitive substring match made by upper-casing both strings; for example,
                // the filter "bank" keeps "MyBank".
                if (!string.IsNullOrEmpty(Filter))
                {
                    string nodeName = i.Name;

                    if (!nodeName.ToUpper().Contains(Filter.ToUpper()))
                    {
                        continue;
                    }
                }

                // The root is added when the first matching account is found, so no matches means
                // an empty tree. A connection's account name overrides the name passed in.
                if (_treeView.Nodes.Length == 0)
                {
                    string name = _accountName;
                    if (_credentialsConnection != null)
                    {
                        name = _credentialsConnection.PasswordBoxAccountName;
                    }
                    _treeView.AppendNode(new[] { name }).ImageIndex = 0;

                    accountNode = _treeView.Nodes[0];
                }

                ITreeListNode node = _treeView.AppendNode(new[] { i.Name }, accountNode);
                // Tag keeps the Account object with its node.
                node.Tag = i;
                node.ImageIndex = 1;
            }
        }

        public void LoadItemsInTreeView(IEnumerable<Account> accountList, string accountName)
        {
            _accountList = accountList;
            _accountName = accountName;

            Filter = string.Empty;
            FilterEntries();
        }

        public void LoadItemsInTreeView(CredentialsConnection credentialsConnection)
        {
            _credentialsConnection = credentialsConnection;

            Filter = string.Empty;
            FilterEntries();
        }
        #endregion
    }
}
