using System;
using PasswordManagerAccess.ZohoVault;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client
{
    /// <summary>
    /// The Zoho Vault picker's tree: one node per account of the vault opened with the given
    /// credentials, filtered by name.
    /// </summary>
    public class ZohoVaultTreeViewModel
    {
        private readonly ITreeList _treeView = new TreeList();
        private readonly string _userName;
        private readonly string _password;
        private readonly string _passphrase;

        private Account[] _accounts;
        private string _filter;

        public ZohoVaultTreeViewModel(string userName, string password, string passphrase)
        {
            _userName = userName;
            _password = password;
            _passphrase = passphrase;
        }

        public ITreeList TreeView => _treeView;

        /// <summary>
        /// Opens the vault and reads its accounts again; a vault that can't be opened gives an empty
        /// tree. The current filter is kept.
        /// </summary>
        public void LoadItemsInTree()
        {
            _accounts = ZohoVaultService.InitializeVault(_userName, _password, _passphrase)
                ? ZohoVaultService.GetAccounts()
                : null;

            FilterEntries(_filter);
        }

        /// <summary>
        /// A case-insensitive substring test on the account name; no filter keeps every account.
        /// </summary>
        public void FilterEntries(string filter)
        {
            _filter = filter;
            _treeView.Clear();

            if (_accounts == null)
            {
                return;
            }

            foreach (var account in _accounts)
            {
                if (!string.IsNullOrEmpty(filter) && (account.Name ?? string.Empty).IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }

                var node = _treeView.AppendNode(new object[] { account.Name });
                node.Tag = account;
            }
        }
    }
}
