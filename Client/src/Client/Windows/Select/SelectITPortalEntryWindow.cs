/*
 * Shows a modal picker of credentials fetched from ITPortalManager for one API key and host,
 * grouped by company under a single root row. LoadAccounts runs from the constructor and again on
 * every search. Each run clears the store, fetches the list anew and rebuilds the root, the
 * company groups and the account leaves, using FindGroupNode and AddNode for the rows. Activating
 * a group row toggles its expansion, while activating or confirming an account leaf responds Ok so
 * the caller can read SelectedAccount. When the fetch yields nothing, the dialog responds Cancel
 * and hides itself.
 */
using System;
using System.Collections.Generic;
using GLib;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client.Helpers;

namespace Client.Windows.Select
{
    public class SelectITPortalEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Store columns are icon, display name and credential. Only account leaves hold a
        /// credential in the value column, so a null there marks the root or a company group.
        /// </summary>
        private const int TREE_NAME_COLUMN = 1; 
        private const int TREE_VALUE_COLUMN = 2;
        
        
#pragma warning disable CS0649
        [Builder.Object] private readonly TreeStore entryStore;
        [Builder.Object] private readonly TreeView tvEntries;
        [Builder.Object] private readonly Entry txtSearch;
#pragma warning restore CS0649

        /// <summary>
        /// Kept so that each reload can call ITPortalManager.GetAccounts again with the same
        /// arguments.
        /// </summary>
        private readonly string host;
        private readonly string apiKey;

        public SelectITPortalEntryWindow(string apiKey, string host) : 
            this(apiKey, host, BuilderHelper.CreateBuilder())
        {
        }
        
        private SelectITPortalEntryWindow(string apiKey, string host, Builder builder) : 
            base(builder.GetRawOwnedObject(nameof(SelectITPortalEntryWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.host = host;
            this.apiKey = apiKey;
            
            LoadAccounts();
        }

        /// <summary>
        /// Null when the selected row is the root or a company group.
        /// </summary>
        public ITPortalCredential SelectedAccount => entryStore.GetValue(SelectedIter, TREE_VALUE_COLUMN) as ITPortalCredential;
        
        private TreeIter SelectedIter
        {
            get
            {
                var iter = TreeIter.Zero;

                if (tvEntries.Selection.GetSelected(out iter))
                {
                    return iter;
                }

                // Falls back to TreeIter.Zero when no row is selected.
                return TreeIter.Zero;
            }
        }

        private void LoadAccounts()
        {
            entryStore.Clear();
            // Fetched on every call, so each search triggers a new fetch rather than filtering a
            // cached list.
            List<ITPortalCredential> accounts = ITPortalManager.GetAccounts(this.apiKey, this.host);

            // Null and empty lists both end the dialog with Cancel. When this happens during
            // construction, the dialog is already hidden before the constructor returns.
            if (accounts == null || accounts.Count <= 0)
            {
                Daldevel.RemoteDesktopManager.Kernel.UIService.ShowErrorMessage(MsgResources.NoPasswordsFound);
                Respond(ResponseType.Cancel);
                Hide();
                return;
            }

            var rootIter = AddRootNode(UIResources.gbAccounts);

            foreach (ITPortalCredential account in accounts)
            {
                // Case-insensitive substring match on account or company name. For the search
                // "ab", an account named "Lab-admin" passes, and an empty box keeps every account.
                // The root row is added even when nothing matches.
                if (string.IsNullOrEmpty(txtSearch.Text) ||
                    account.AccountName.ToUpper().Contains(txtSearch.Text.ToUpper()) ||
                    account.CompanyName.ToUpper().Contains(txtSearch.Text.ToUpper()))
                {
                    var groupIter = FindGroupNode(account.CompanyName);

                    // Company groups are created on first use, so accounts of the same company
                    // share one group.
                    if (groupIter.Equals(TreeIter.Zero))
                    {
                        groupIter = AddNode(rootIter, account.CompanyName);
                    }

                    AddNode(groupIter, account.AccountName, account);
                }
            }
            
            // Opens the root row so the company groups are visible after each rebuild.
            tvEntries.ExpandToPath(TreePath.NewFirst());
        }

        private TreeIter AddRootNode(string name)
        {
            // The root row also sets a fourth column to true, which group and account rows leave
            // unset.
            return entryStore.AppendValues(ImageResources.GroupFolderSmall.ToPixbuf(),
                name, null, true);
        }

        private TreeIter AddNode(TreeIter parent, string name, ITPortalCredential value = null)
        {
            return entryStore.AppendValues(parent,
                value == null? ImageResources.GroupFolderSmall.ToPixbuf() : ImageResources.CredentialDefaultSmall.ToPixbuf(),
                name,
                value);
        }

        private TreeIter FindGroupNode(string name)
        {
            TreeIter root = TreeIter.Zero;

            // Walks every row and stops at the first row that has no credential and carries the
            // given name. This can be the root if a company shares its label. Returns Zero when no
            // row matches.
            entryStore.Foreach(delegate (ITreeModel model, TreePath path, TreeIter iter)
            {
                string nodeName = (string)entryStore.GetValue(iter, TREE_NAME_COLUMN);
                ITPortalCredential value = entryStore.GetValue(iter, TREE_VALUE_COLUMN) as ITPortalCredential; ;

                if (value != null)
                    return false;

                if (nodeName != name)
                    return false;

                root = iter;

                return true;
            });
            return root;
        }

        private void OnSearch(object sender, EventArgs args)
        {
            LoadAccounts();
            
            // After a search, every group is opened to show the matches. Clearing the search
            // restores the collapsed view with only the root open.
            if (!string.IsNullOrEmpty(txtSearch.Text))
            {
                tvEntries.ExpandAll();
            }
            else
            {
                tvEntries.CollapseAll();
                tvEntries.ExpandToPath(TreePath.NewFirst());
            }
        }

        private void OnActivatedRow(object sender, RowActivatedArgs args)
        {
            // Root and group rows toggle open or closed instead of confirming.
            if (SelectedAccount == null)
            {
                var path = tvEntries.Model.GetPath(SelectedIter);
                
                if (tvEntries.GetRowExpanded(path))
                {
                    tvEntries.CollapseRow(path);
                }
                else
                {
                    tvEntries.ExpandRow(path, false);
                }
            }
            else
            {
                OnOk();
            }
        }

        private void OnOk(object sender = null, EventArgs args = null)
        {
            // Ok is ignored until an account leaf is selected, so this handler never responds Ok
            // with a null SelectedAccount.
            if (SelectedAccount == null)
                return;

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnClickedCollapseAll(object sender, EventArgs args)
        {
            tvEntries.CollapseAll();
        }
        
        private void OnClickedExpandAll(object sender, EventArgs args)
        {
            tvEntries.ExpandAll();
        }
    }
}
