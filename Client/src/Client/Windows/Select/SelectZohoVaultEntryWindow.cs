/*
 * Signs into a Zoho Vault with the given credentials, lists its accounts and lets the user pick
 * one. The constructor clicks the refresh button. A load through OnRefreshVaultEntries stores the
 * accounts, and RefreshTree rebuilds the rows from them through the search filter. Selection
 * changes enable OK only while a row is selected, and SelectedAccount reads that row's account.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.OpenScripting;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Client.Helpers;
using PasswordManagerAccess.ZohoVault;

namespace Client.Windows.Select
{
    public class SelectZohoVaultEntryWindow : BaseModalDialog
    {
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_IMAGE = 1;
        private const int MODEL_COLUMN_ACCOUNT = 2;

        [BuilderObject]
        private readonly SearchEntry txtSearch;
        [BuilderObject]
        private readonly TreeView treeVault;
        [BuilderObject]
        private readonly TreeStore storeVault;
        [BuilderObject]
        private readonly Button butOk;
        [BuilderObject]
        private readonly Button butRefresh;

        private readonly string username;
        private readonly string password;
        private readonly string passphrase;

        private Account[] zohoVaultEntries;

        public SelectZohoVaultEntryWindow(string userName, string password, string passphrase) : this(userName, password, passphrase, BuilderHelper.CreateBuilder())
        {
        }

        private SelectZohoVaultEntryWindow(string userName, string password, string passphrase, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectZohoVaultEntryWindow)) )
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Null credentials become empty strings before they are handed to the vault service.
            this.username = userName ?? string.Empty;
            this.password = password ?? string.Empty;
            this.passphrase = passphrase ?? string.Empty;

            // Clicking here runs the button's click handlers while the dialog is still being
            // built.
            butRefresh.Click();
        }

        public Account SelectedAccount
        {
            get
            {
                // Null when no row is selected.
                if (!treeVault.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }

                return (Account)model.GetValue(iter, MODEL_COLUMN_ACCOUNT);
            }
        }
        private void RefreshTree()
        {
            // Before any successful load there are no entries, and the current rows are left as
            // they are.
            if (zohoVaultEntries == null)
            {
                return;
            }

            storeVault.Clear();
            foreach (var account in zohoVaultEntries)
            {
                // Case-insensitive substring filter; an empty search matches every account, since
                // every string contains "".
                if (account.Name.ToUpper().Contains(txtSearch?.Text.ToUpper() ?? string.Empty))
                {
                    storeVault.AppendValues(account.Name, ImageResources.CredentialDefaultSmall.ToPixbuf(), account);
                }
            }
            treeVault.ExpandAll();
        }

        private void OnRefreshVaultEntries(object sender, EventArgs args)
        {
            try
            {
                // When initialization returns false, the previous entries, if any, are kept and
                // shown again.
                if (ZohoVaultService.InitializeVault(username, password, passphrase))
                {
                    zohoVaultEntries = ZohoVaultService.GetAccounts();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
                // Clearing entries makes RefreshTree return early, so the rows are removed here.
                zohoVaultEntries = null;
                storeVault.Clear();
                Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(ex.Message);
            }

            RefreshTree();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            RefreshTree();
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            // Keeps OK disabled while nothing is selected, so activating a row can't confirm an
            // empty choice.
            butOk.Sensitive = SelectedAccount != null;
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            // Row activation confirms through the OK button, and only when a row is selected.
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }
    }
}
