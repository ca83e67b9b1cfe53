/*
 * Modal dialog for choosing a Bitwarden vault account. A left tree holds three fixed roots: all
 * vaults, the personal vault with its folders, and organizations with their collections. The right
 * list shows the accounts that belong to the selected node and match the search text. Refreshing
 * fetches the accounts, maps each one to the organizations reached through its collection ids, and
 * rebuilds the tree between saving and resetting the selected nodes. A change of tree selection or
 * of the search then reloads the account list. The OK button follows the account selection, and
 * activating a row clicks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PasswordManagerAccess.Bitwarden;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using static Client.Utils.WidgetUtils;
using static PasswordManagerAccess.Bitwarden.Vault;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Windows.Select
{
    public class SelectBitwardenEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Tree column that receives the value attached to each group node; LoadAccounts reads that
        /// value back to decide which accounts to show.
        /// </summary>
        private const int MODEL_COLUMN_GROUP = 2;

        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly SearchEntry txtSearchCollections;
        [Builder.Object] private readonly TreeView treeAccount;
        [Builder.Object] private readonly TreeView tvCollections;
        [Builder.Object] private readonly TreeStore storeAccount;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butRefresh;

        /// <summary>
        /// Full account list from the last refresh; while it is null, LoadAccounts shows nothing.
        /// </summary>
        private IEnumerable<Account> accountList;
        /// <summary>
        /// Maps an account to the organizations reached through its collections. Only accounts with
        /// at least one such organization are stored, and an account missing here counts as a
        /// personal-vault entry.
        /// </summary>
        private readonly Dictionary<Account, Organization[]> dictAccounts = [];

        // Things used to track the position of special menu entries
        private TreeIter allVaultsIter;
        /// <summary>
        /// These iters are reassigned every time LoadCollections clears the tree, and LoadAccounts
        /// compares the selected iter with them to recognise the three root nodes.
        /// </summary>
        private TreeIter myVaultsIter;
        private TreeIter organizationIter;

        public SelectBitwardenEntryWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SelectBitwardenEntryWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectBitwardenEntryWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Autoconnect has already run, so clicking refresh invokes whatever handler the
            // builder bound to it, and the initial load goes through the same path as a manual
            // refresh.
            butRefresh.Click();
        }

        public Account SelectedAccount
        {
            get
            {
                return treeAccount.GetSelectedValue<Account>();
            }
        }

        private void LoadCollections()
        {
            // The tree is cleared and refilled on each call. The three roots are always appended,
            // even when the collection search matches nothing.
            tvCollections.Clear();

            // Populate the list with the special sections
            allVaultsIter = tvCollections.AppendValues(UIResources.butAllVaults, ImageResources.GroupRootSmall.ToPixbuf(), null);
            myVaultsIter = tvCollections.AppendValues(UIResources.gbMyVault, ImageResources.NavContactSmall.ToPixbuf(), null);
            organizationIter = tvCollections.AppendValues(UIResources.lblOrganization, ImageResources.GroupRootSmall.ToPixbuf(), null);

            // Add my vaults folders (every accounts that is not bound to an organization)
            var folderList = BitwardenManager.GetFolders();
            if (!folderList.IsNullOrEmpty())
            {
                foreach (var folders in folderList)
                {
                    var folderString = folders;
                    // An empty folder name is listed under the localized no-folder label.
                    // LoadAccounts applies the same substitution, so accounts without a folder
                    // match that node.
                    if (string.IsNullOrEmpty(folderString))
                    {
                        folderString = UIResources.gbNoFolder;
                    }

                    // Create a new string to reverse the division slash to a backslash
                    // BitWarden Collection doesn't really support occurrences of backlashes into
                    // models like Organization and Collections.
                    StringBuilder sb = new();
                    // Slashes and backslashes are swapped, so 'Work/Servers' becomes
                    // 'Work\Servers' and 'A\B' becomes 'A/B'; LoadAccounts builds the identical
                    // string to match an account to this node.
                    foreach (char c in folderString)
                    {
                        sb.Append(c switch
                        {
                            '/' => '\\',
                            '\\' => '/',
                            _ => c,
                        });
                    }

                    // The search filters folder nodes by the swapped path, ignoring case; an empty
                    // search keeps every folder.
                    if (string.IsNullOrEmpty(txtSearchCollections.Text) || sb.ToString().Contains(txtSearchCollections.Text, StringComparison.CurrentCultureIgnoreCase))
                    {
                        var path = sb.ToString();
                        // The swapped path is both the node label and its stored value, and the
                        // folder branch of LoadAccounts compares against that value.
                        tvCollections.FindOrAddNodeGroup(myVaultsIter, path, MODEL_COLUMN_GROUP, path);
                    }
                }
            }

            // Add every organization and their collections
            var organizations = BitwardenManager.GetOrganizations();
            if (organizations.IsNullOrEmpty())
            {
                return;
            }

            Dictionary<string, TreeIter> parentIters = [];

            foreach (var organization in organizations)
            {
                // Forward slashes in organization names are replaced by backslashes
                var name = organization.Name.Replace('/', '\\');
                if (string.IsNullOrEmpty(txtSearchCollections.Text) || name.Contains(txtSearchCollections.Text, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Organization nodes store the Organization object itself, so LoadAccounts can
                    // recognise them with 'is Organization'.
                    tvCollections.FindOrAddNodeGroup(organizationIter, name, MODEL_COLUMN_GROUP, organization);
                }
            }

            var collectionList = BitwardenManager.GetCollections();
            if (!collectionList.IsNullOrEmpty())
            {
                // Add collections in an Organization
                foreach (var collection in collectionList)
                {
                    // Collections whose organization id matches no loaded organization are
                    // skipped.
                    var organization = organizations.FirstOrDefault(o => o.Id == collection.OrganizationId);
                    if (organization != null)
                    {
                        // Reverse the '/' for BitWarden search
                        var key = FileUtils.Combine(organization.Name, collection.Name.Replace('/', '\\'), "\\" );
                        var parentIter = organizationIter;
                        // The lookup uses every segment but the last, which is the parent path.
                        // The node goes under organizationIter unless parentIters holds a non-zero
                        // iter for that path.
                        var pathSplitted = key.Split("\\");
                        if (parentIters.TryGetValue(string.Join("\\", pathSplitted[0..^1]), out var iter))
                        {
                            if (!iter.Equals(TreeIter.Zero))
                            {
                                parentIter = iter;
                            }
                        }

                        if (string.IsNullOrEmpty(txtSearchCollections.Text) || key.Contains(txtSearchCollections.Text, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Collection nodes store the Collection object, which the collection
                            // branch of LoadAccounts compares with each account's resolved
                            // collections.
                            tvCollections.FindOrAddNodeGroup(parentIter, key, MODEL_COLUMN_GROUP, collection);
                        }
                    }
                }
            }
        }

        public void RefreshVault()
        {
            // Accounts are fetched again, and the organization map is rebuilt from scratch.
            accountList = BitwardenManager.GetAccounts();

            dictAccounts.Clear();

            foreach (var account in accountList)
            {
                // This is true only for a non-null account with at least one collection id. For a
                // null account the null-conditional yields null, its negation stays null, and null
                // == true is false.
                if (!account?.CollectionIds.IsNullOrEmpty() == true)
                {
                    // Each collection id is resolved to a collection and then to its organization;
                    // ids or organization ids that resolve to null are dropped.
                    var organizations = account.CollectionIds.Select(collectionIds => BitwardenManager.GetCollection(collectionIds)).Where(collection => collection != null).Select(collection => BitwardenManager.GetOrganization(collection.OrganizationId)).Where(organzation => organzation != null).ToList();
                    if (!organizations.IsNullOrEmpty())
                    {
                        dictAccounts.Add(account, organizations.ToArray());
                    }
                }
            }
        }

        private void LoadAccounts()
        {
            treeAccount.Clear();

            if (accountList == null)
            {
                return;
            }

            // Display the correct account into the TreeView based of the selected Folder/Collection/Organization
            var (item, value) = SelectedCollection;
            // When no node is selected, the account list stays empty.
            if (item.Equals(TreeIter.Zero))
            {
                return;
            }

            // To aviod issues with the ListStore API, load the accounts into memory, then
            // filter out the ones we need insted of looping repeatedly ont the ListStore
            if (item.Equals(allVaultsIter))
            {
                // All vaults lists every account whose name contains the search text, ignoring
                // case.
                foreach (var account in accountList)
                {
                    if (string.IsNullOrEmpty(txtSearch.Text) || account.Name.Contains(txtSearch.Text, StringComparison.CurrentCultureIgnoreCase))
                    {
                        LoadItemInListView(account);
                    }
                }
            }
            else if (item.Equals(myVaultsIter))
            {
                foreach (var account in accountList)
                {
                    if (string.IsNullOrEmpty(txtSearch.Text) || account.Name.Contains(txtSearch.Text, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // My vault keeps only the accounts that have no organization entry in
                        // dictAccounts.
                        if (!dictAccounts.TryGetValue(account, out var accountOrganizations) || accountOrganizations.Length == 0)
                        {
                            LoadItemInListView(account);
                        }
                    }
                }
            }
            else if (item.Equals(organizationIter))
            {
                // The organizations root lists every account mapped to at least one organization,
                // iterating the map rather than accountList.
                foreach (var account in dictAccounts.Where(loadedAccounts => (string.IsNullOrEmpty(txtSearch.Text) || loadedAccounts.Key.Name.Contains(txtSearch.Text, StringComparison.CurrentCultureIgnoreCase))).Where(loadedAccounts => loadedAccounts.Value.Length != 0))
                {
                    LoadItemInListView(account.Key);
                }
            }
            else
            {
                foreach (var account in accountList)
                {
                    if (string.IsNullOrEmpty(txtSearch.Text) || account.Name.Contains(txtSearch.Text, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // For any other node, its stored value decides the test: by organization,
                        // by collection, or otherwise by folder path.
                        if (value is Organization)
                        {
                            // Scans the map for this account's entry and shows the account if any
                            // of its organizations equals the selected one. The scan stops after
                            // that entry, whether or not it matched.
                            foreach (var kv in dictAccounts)
                            {
                                bool result = false;

                                if (kv.Key == account)
                                {
                                    result = true;

                                    if (kv.Value.Any(loadedOrganization => SelectedCollection.Item2 == loadedOrganization))
                                    {
                                        LoadItemInListView(account);
                                    }
                                }

                                if (result)
                                {
                                    break;
                                }
                            }
                        }
                        else if (value is Collection)
                        {
                            // The account is shown when any of its collection ids resolves to the
                            // selected Collection.
                            if (account.CollectionIds.Any(collectionId => value == BitwardenManager.GetCollection(collectionId)))
                            {
                                LoadItemInListView(account);
                            }
                        }
                        else
                        {
                            // For folder nodes, the account's folder goes through the same
                            // empty-name substitution and slash swap as in LoadCollections, and it
                            // must equal the node value exactly.
                            var folder = account.Folder;
                            if (string.IsNullOrEmpty(folder))
                            {
                                folder = UIResources.gbNoFolder;
                            }

                            // Create a new string to reverse the division slash to a backslash
                            // BitWarden Collection doesn't really support occurrences of backlashes into
                            // models like Organization and Collections.
                            StringBuilder sb = new();
                            foreach (char c in folder)
                            {
                                sb.Append(c switch
                                {
                                    '/' => '\\',
                                    '\\' => '/',
                                    _ => c,
                                });
                            }
                            
                            // A node value stored as a StringTag is compared through its ToString,
                            // a string is used as is, and any other value becomes an empty string.
                            var itemString = value switch
                            {
                                StringTag stringTag => stringTag.ToString(),
                                string str => str,
                                _ => "",
                            };

                            if (itemString == sb.ToString())
                            {
                                LoadItemInListView(account);
                            }
                        }
                    }
                }
            }


        }

        private void LoadItemInListView(Account account)
        {
            treeAccount.AppendValues(account.Name, account);
        }

        /// <summary>
        /// Pairs the selected tree iter with its stored value. With nothing selected it returns
        /// TreeIter.Zero and null, which LoadAccounts treats as nothing to show.
        /// </summary>
        public (TreeIter, object) SelectedCollection
        {
            get
            {
                if (!tvCollections.Selection.GetSelected(out var collectionIter))
                {
                    return (TreeIter.Zero, null);
                }

                return (collectionIter, tvCollections.GetSelectedValue<object>());
            }
        }

        private void OnRefreshVaultEntries(object sender, EventArgs args)
        {
            accountList = BitwardenManager.GetAccounts().ToList();
            RefreshVault();
            RefreshTree();
        }

        private void RefreshTree()
        {
            // Saving the selected nodes before LoadCollections and resetting them afterwards
            // brackets the clear-and-refill of the tree.
            tvCollections.SaveSelectedNodes();
            LoadCollections();
            tvCollections.ResetSelectedNodes();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            LoadAccounts();
        }

        private void OnSearchCollectionChange(object sender, EventArgs args)
        {
            LoadCollections();
            // Everything is expanded after filtering, so matches deep in the tree are visible.
            tvCollections.ExpandAll();
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            // OK is enabled only while an account row is selected.
            butOk.Sensitive = SelectedAccount != null;
        }

        private void OnCollectionsChanged(object sender, EventArgs args)
        {
            LoadAccounts();
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            // Row activation goes through the OK button, so it does nothing while no account is
            // selected.
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }

        private void OnCollapseAll(object sender, EventArgs args)
        {
            tvCollections.CollapseAll();
        }

        private void OnExpandAll(object sender, EventArgs args)
        {
            tvCollections.ExpandAll();
        }

    }
}
