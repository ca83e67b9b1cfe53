using AppKit;
using PasswordManagerAccess.OnePassword;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The constructors of the picker's outline nodes: a vault folder (its entries load on first
    /// read) and an entry of a vault.
    /// </summary>
    public partial class SelectOnePasswordWebEntryViewController
    {
        private partial class SelectOnePasswordWebEntryViewController_Account
        {
            public SelectOnePasswordWebEntryViewController_Account(Account account, string vaultID, NSImage image, SelectOnePasswordWebEntryViewController c)
                : base(account.Name, vaultID, image, c)
            {
                _account = account;
            }
        }

        private partial class SelectOnePasswordWebEntryViewController_VaultFolderList
        {
            /// <summary>
            /// No entry until the vault is opened.
            /// </summary>
            public SelectOnePasswordWebEntryViewController_VaultFolderList(VaultInfo vaultInfo, Session session, NSImage groupIcon, NSImage credentialIcon, SelectOnePasswordWebEntryViewController c)
                : base(vaultInfo.Name, vaultInfo.Id, groupIcon, c)
            {
                _vaultInfo = vaultInfo;
                _session = session;
                _credentialIcon = credentialIcon;
                _credentials = new SelectOnePasswordWebEntryViewController_Account[0];
            }
        }
    }
}
