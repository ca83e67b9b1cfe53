using System.Collections.Generic;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using PasswordManagerAccess.LastPass;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client
{
    /// <summary>
    /// The LastPass picker's tree: the account name at the root, then one node per account, filtered
    /// by name. Loaded from a connection (the vault's accounts) or from a given account list.
    /// </summary>
    public class LastPassTreeViewModel
    {
        #region Properties
        private readonly ITreeList _treeView = new TreeList();

        private IEnumerable<Account> _accountList;
        private string _accountName;
        private CredentialsConnection _credentialsConnection;
        private ImageList _imageList;

        public string Filter { get; set; }

        public ImageList ImageList
        {
            get
            {
                if (_imageList == null)
                {
                    // 0 is the folder of the root node, 1 the credential of each account.
                    _imageList = new ImageList();
                    _imageList.Images.Add(ImageResources.GroupFolderSmall);
                    _imageList.Images.Add(ImageResources.CredentialDefaultSmall);
                }
                return _imageList;
            }
        }

        public ITreeList TreeView => _treeView;
        #endregion

        #region Public Methods
        /// <summary>
        /// Rebuilds the tree; with a connection, the vault's accounts are read again.
        /// </summary>
        public void FilterEntries()
        {
            _treeView.Clear();

            if (_credentialsConnection != null)
            {
                LastPassService.Init(_credentialsConnection);
                _accountList = LastPassService.AccountList();
            }

            if (_accountList == null)
            {
                return;
            }

            ITreeListNode accountNode = null;

            foreach (Account account in _accountList)
            {
                // A case-insensitive substring test on the name; no filter keeps every account.
                if (!string.IsNullOrEmpty(Filter) && !(account.Name ?? string.Empty).ToUpper().Contains(Filter.ToUpper()))
                {
                    continue;
                }

                if (accountNode == null)
                {
                    accountNode = _treeView.AppendNode(new object[] { _credentialsConnection != null ? _credentialsConnection.LastPassAccountName : _accountName });
                    accountNode.ImageIndex = 0;
                }

                ITreeListNode node = _treeView.AppendNode(new object[] { account.Name }, accountNode);
                node.Tag = account;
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
