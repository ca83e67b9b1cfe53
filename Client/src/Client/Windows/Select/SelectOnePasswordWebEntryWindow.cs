/*
 * Lists the accounts of each given vault under one root row so the user can pick an account,
 * exposing both the chosen Account and the id of its vault. RefreshTree rebuilds the whole store.
 * Each vault with a non-blank name gets a folder row, and LoadAccounts opens that vault with the
 * stored Session and adds the accounts that match the search text beneath it. A search change
 * triggers the same rebuild, so every vault is opened again each time. Vault rows hold no Account,
 * which keeps OK disabled until an account row is chosen.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using PasswordManagerAccess.OnePassword;
using System.Collections.Generic;
using Application = Gtk.Application;
using UI = Gtk.Builder.ObjectAttribute;
using Window = Gtk.Window;

namespace Client.Windows.Select
{
    public class SelectOnePasswordWebEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Store columns: name, icon, Account (null on root and vault rows), and vault id (set on
        /// vault and account rows, absent on the root).
        /// </summary>
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_IMAGE = 1;
        private const int MODEL_COLUMN_ACCOUNT = 2;
        private const int MODEL_COLUMN_VAULTID = 3;

        #region private

        [UI] private readonly SearchEntry txtSearch;
        [UI] private readonly TreeView treeVault;
        [UI] private readonly TreeStore storeVault;
        [UI] private readonly Button butOk;
        private readonly Session session;
        private readonly VaultInfo[] vaultsInfo;
        private readonly List<Vault> vaults;

        #endregion

        public SelectOnePasswordWebEntryWindow(VaultInfo[] vaults, Session session) : this(vaults, session, BuilderHelper.CreateBuilder(GetFilePath()))
        {

        }

        private SelectOnePasswordWebEntryWindow(VaultInfo[] vaults, Session session, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectOnePasswordWebEntryWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.session = session;
            this.vaultsInfo = vaults;
            this.vaults = new List<Vault>();

            RefreshTree();
        }

        public Account SelectedAccount
        {
            get
            {
                if (treeVault.Selection.GetSelected(out var model, out var iter))
                {
                    return model.GetValue(iter, MODEL_COLUMN_ACCOUNT) as Account;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the id for either a vault row or an account row, but null for the root row,
        /// which has no id value.
        /// </summary>
        public string SelectedVaultID
        {
            get
            {
                if (treeVault.Selection.GetSelected(out var model, out var iter))
                {
                    return model.GetValue(iter, MODEL_COLUMN_VAULTID) as string;
                }

                return null;
            }
        }

        #region Private

        private void RefreshTree()
        {
            // With no vault list the method returns before clearing, so whatever the store already
            // holds remains.
            if (vaultsInfo == null) return;
            storeVault.Clear();
            var rootIter = storeVault.AppendValues(UIResources.lblCredential, ImageResources.GroupFolderSmall.ToPixbuf());

            foreach (var vaultInfo in vaultsInfo)
            {
                LoadVaultInfo(vaultInfo, rootIter);
            }
            treeVault.ExpandAll();
        }

        private void LoadVaultInfo(VaultInfo vaultInfo, TreeIter parentNode)
        {
            // Vaults with a blank name are skipped along with all their accounts, because
            // LoadAccounts is only reached from here.
            if (string.IsNullOrWhiteSpace(vaultInfo.Name)) return;

            var iterVault = storeVault.AppendValues(parentNode, vaultInfo.Name, ImageResources.GroupFolderSmall.ToPixbuf(), null, vaultInfo.Id);
            LoadAccounts(vaultInfo, iterVault);
        }

        private void LoadAccounts(VaultInfo vaultInfo, TreeIter parentNode)
        {
            if (vaultInfo == null) return;

            var vault = PasswordManagerAccess.OnePassword.Client.OpenVault(vaultInfo, session);
            vaults.Add(vault);

            foreach (var account in vault.Accounts)
            {
                // An empty search shows all accounts. Otherwise the name must contain the text,
                // compared after upper-casing both sides.
                var hasTitle = !string.IsNullOrEmpty(txtSearch.Text);
                if (!hasTitle || account.Name.ToUpper().Contains(txtSearch.Text.ToUpper()))
                {
                    storeVault.AppendValues(parentNode, account.Name, ImageResources.CredentialDefaultSmall.ToPixbuf(), account, vaultInfo.Id);
                }
            }
        }

        #endregion

        private void OnExpendAll(object sender, System.EventArgs args)
        {
            treeVault.ExpandAll();
        }

        private void OnCollapseAll(object sender, System.EventArgs args)
        {
            treeVault.CollapseAll();
        }

        private void OnSearchChange(object sender, System.EventArgs args)
        {
            RefreshTree();
        }

        private void OnSelectionChange(object sender, System.EventArgs args)
        {
            butOk.Sensitive = SelectedAccount != null;
        }

        private void OnSelect(object sender, Gtk.RowActivatedArgs args)
        {
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }
    }
}
