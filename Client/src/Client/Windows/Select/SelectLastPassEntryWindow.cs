/*
 * Shows password-manager accounts as a folder tree in a modal dialog so the user can pick one
 * entry. The accounts come either straight from the caller or, when only a CredentialsConnection
 * is given, from LastPassService after it has been initialised with that connection. BuildTree
 * fills the store under one root row named after the account, building folder rows from each
 * account's backslash-separated path through GetGroupNode. It runs again on every search change.
 * Only credential rows carry an Account, so SelectedAccount, and with it the OK button, stays
 * empty for the root and folder rows.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using PasswordManagerAccess.LastPass;
using System.Collections.Generic;
using System.Linq;
using Application = Gtk.Application;
using UI = Gtk.Builder.ObjectAttribute;
using Window = Gtk.Window;

namespace Client.Windows.Select
{
    public class SelectLastPassEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Column order of storeAccount: display name, icon, and the Account object, which is left
        /// unset on root and folder rows.
        /// </summary>
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_IMAGE = 1;
        private const int MODEL_COLUMN_ACCOUNT = 2;

        #region private

        [UI] private readonly SearchEntry txtSearch;
        [UI] private readonly TreeView treeAccount;
        [UI] private readonly TreeStore storeAccount;
        [UI] private readonly Button butOk;
        private readonly IEnumerable<Account> accountList;

        private readonly string accountName;

        #endregion

        public SelectLastPassEntryWindow(IEnumerable<Account> accountList, string accountName) : this(null, accountList, accountName, BuilderHelper.CreateBuilder(GetFilePath()))
        {

        }

        public SelectLastPassEntryWindow(CredentialsConnection credentialsConnection) : this(credentialsConnection, null, null, BuilderHelper.CreateBuilder(GetFilePath()))
        {

        }

        private SelectLastPassEntryWindow(CredentialsConnection credentialsConnection, IEnumerable<Account> accountList, string accountName, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectLastPassEntryWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.accountList = accountList;
            this.accountName = accountName;

            if (credentialsConnection != null)
            {
                // The service is queried only when the list or the name is missing. If
                // initialisation fails, accountList stays null and the tree stays empty.
                if (this.accountList == null || this.accountName == null)
                {
                    LastPassService.Init(credentialsConnection);

                    if (LastPassService.IsInitialized)
                    {
                        var key = LastPassService.AccountList();
                        this.accountList = key;
                        this.accountName = credentialsConnection.LastPassAccountName;
                    }
                }
            }

            BuildTree();
        }

        public Account SelectedAccount
        {
            get
            {
                if (treeAccount.Selection.GetSelected(out var model, out var iter))
                {
                    return model.GetValue(iter, MODEL_COLUMN_ACCOUNT) as Account;
                }

                return null;
            }
        }

        #region Private

        private void BuildTree()
        {
            // The store is cleared first because search changes call this again. With no list, the
            // store stays empty.
            storeAccount.Clear();
            if (accountList == null) return;
            var rootIter = storeAccount.AppendValues(accountName, ImageResources.GroupFolderSmall.ToPixbuf());

            foreach (var account in accountList)
            {
                // This is a case-insensitive substring match, and an empty search box matches
                // every account because Contains with an empty string is true.
                if (account.Name.ToUpper().Contains(txtSearch.Text.ToUpper()))
                {
                    // "(none)" is treated as no folder, so such accounts sit directly under the
                    // root.
                    string path = account.Path == "(none)" ? string.Empty : account.Path;

                    // Entries with this URL are folders rather than credentials. Only their path
                    // chain is ensured, and no selectable row is added for them.
                    if (account.Url == "http://group")
                    {
                        GetGroupNode(path, rootIter);
                    }
                    else
                    {
                        var parent = string.IsNullOrEmpty(path) ? rootIter : GetGroupNode(path, rootIter);

                        storeAccount.AppendValues(parent, account.Name, ImageResources.CredentialDefaultSmall.ToPixbuf(), account);
                    }
                }
            }
            treeAccount.ExpandAll();
        }

        /// <summary>
        /// Walks the path one segment at a time from rootNode, reusing a child row whose name
        /// matches and appending a new folder row otherwise, then returns the deepest row. For
        /// example, "Work\Servers" under an empty root creates Work and then Servers, while a later
        /// "Work\Db" reuses Work and adds only Db. An empty path returns rootNode itself.
        /// </summary>
        private TreeIter GetGroupNode(string groupString, TreeIter rootNode)
        {
            // Empty segments are dropped, so a path like A\B\ with a trailing separator gives only
            // A and B.
            var folders = new Queue<string>(groupString.Split(new[] { '\\' }, System.StringSplitOptions.RemoveEmptyEntries));

            var parentNode = rootNode;
            foreach (var name in folders)
            {
                //no child
                if (!storeAccount.IterHasChild(parentNode))
                {
                    parentNode = storeAccount.AppendValues(parentNode, name, ImageResources.GroupFolderSmall.ToPixbuf());
                    continue;
                }

                //find child
                TreeIter childIter;
                storeAccount.IterChildren(out childIter, parentNode);

                bool found;
                // Scans siblings until a name matches or IterNext runs past the last child. The
                // comparison is case-sensitive, so "work" and "Work" become separate folders.
                do
                {
                    found = (storeAccount.GetValue(childIter, MODEL_COLUMN_NAME)?.ToString() ?? string.Empty).Equals(name);
                } while (!found && storeAccount.IterNext(ref childIter));

                //found in child
                if (found)
                {
                    parentNode = childIter;
                    continue;
                }

                // if not found
                parentNode = storeAccount.AppendValues(parentNode, name, ImageResources.GroupFolderSmall.ToPixbuf());
            }

            return parentNode;
        }

        #endregion

        private void OnSearchChange(object sender, System.EventArgs args)
        {
            BuildTree();
        }

        private void OnSelectionChange(object sender, System.EventArgs args)
        {
            butOk.Sensitive = SelectedAccount != null;
        }
        private void OnSelect(object sender, Gtk.RowActivatedArgs args)
        {
            // Activating a row confirms the dialog only when the selection holds an account, by
            // clicking the OK button.
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }
    }
}
