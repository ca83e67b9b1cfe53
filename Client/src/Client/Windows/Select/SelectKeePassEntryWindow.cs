/*
 * Shows a modal picker of KeePass entries laid out as a folder tree built from backslash-separated
 * entry names. The constructor takes the entries from the settings' filtered list or, if that is
 * null, from KeePassManager directly, and keeps them. LoadTreeView rebuilds the whole store from
 * that cached array at start and on every search. GetChildNode and FindOrAddNode reuse existing
 * folder rows, so entries that share a path land under one branch. Activating a folder toggles it,
 * and activating an entry responds Ok so the caller can read SelectedAccount.
 */
using System;
using GLib;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client.Helpers;
using Client.Managers;

namespace Client.Windows.Select
{
    public class SelectKeePassEntryWindow : BaseModalDialog
    {
#pragma warning disable CS0649

        /// <summary>
        /// Store columns are icon, name and account. Folder rows keep null in the account column.
        /// </summary>
        [Builder.Object] private readonly TreeStore credentialStore;
        [Builder.Object] private readonly TreeView tvCredentials;
        [Builder.Object] private readonly SearchEntry txtSearch;
#pragma warning restore CS0649
        
        private KeePassAccount[] Accounts { get; set; }
        private KeePassSettings Settings { get; set; }

        /// <summary>
        /// Null when a folder row is selected.
        /// </summary>
        public KeePassAccount SelectedAccount => credentialStore.GetValue(SelectedIter, 2) as KeePassAccount;
        
        private TreeIter SelectedIter
        {
            get
            {
                tvCredentials.Selection.GetSelected(out TreeIter iter);
                return iter;
            }
        }

        public SelectKeePassEntryWindow(KeePassSettings settings) :
            this(settings, BuilderHelper.CreateBuilder())
        {
        }

        private SelectKeePassEntryWindow(KeePassSettings settings, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectKeePassEntryWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();

            Settings = settings;
            // Fetched once here; later searches only filter this array.
            Accounts = Settings.FilteredAccountList ?? KeePassManager.GetEntriesDirect(Settings);

            LoadTreeView();
        }

        private void LoadTreeView()
        {
            credentialStore.Clear();

            foreach (var account in Accounts)
            {
                // The first backslash segment becomes the top folder: for "Work\Servers\db01" it
                // is "Work". A name with no backslash becomes its own top folder.
                var domain = account.Name.Split('\\')[0];

                TreeIter parent;

                // Only top-level folders are searched, so a nested folder with this name is not
                // reused as the top node.
                if (GetChildNode(TreeIter.Zero, domain).Equals(TreeIter.Zero))
                {
                    parent = AddNode(domain);
                }
                else
                {
                    parent = GetChildNode(TreeIter.Zero, domain);
                }
                
                // Runs on every pass, so the first top row stays open after each rebuild.
                tvCredentials.ExpandToPath(TreePath.NewFirst());

                // The top folder already exists at this point, so an empty name or a search miss
                // can still leave an empty top folder.
                if (string.IsNullOrEmpty(account.Name))
                    continue;

                // Strips the top folder and its separator, so "Work\Servers\db01" gives
                // "Servers\db01". When the name has no backslash, the whole name is kept.
                string path = domain.Length < account.Name.Length
                    ? account.Name.Substring(domain.Length + 1)
                    : account.Name;
                string fileName = FileManager.GetFileName(path);
                bool search = !string.IsNullOrEmpty(txtSearch.Text);

                // Matches only the file name, case-insensitively; folder names never make an entry
                // match.
                if (search && !fileName.ToLowerInvariant().Contains(txtSearch.Text.ToLowerInvariant()))
                    continue;

                // Adds one folder level for each segment before the one equal to the file name.
                // With a file name of "db01", the example adds "Servers" under "Work". The loop
                // stops at the first segment equal to the file name, even if that segment is in
                // the middle.
                foreach (string s in path.Split('\\'))
                {
                    if (s == fileName) // if 's' is the last element
                        break;

                    // Folder lookup is by name among the children of the current parent only.
                    parent = FindOrAddNode(parent, s);
                }
                // Entries are appended without a lookup, so two accounts with the same path both
                // appear.
                AddNode(parent, fileName, account);

                // During a search every branch is opened so the matches are visible.
                if (search)
                {
                    tvCredentials.ExpandAll();
                }
            }
        }

        private TreeIter FindOrAddNode(TreeIter parent, string nodeName, KeePassAccount account = null)
        {
            // Only a node directly under the given parent is reused.
            var node = GetChildNode(parent, nodeName, account);
            return node.Equals(TreeIter.Zero) ? AddNode(parent, nodeName, account) : node;
        }

        /// <summary>
        /// Zero as parent means the top level. A row matches when its name equals nodeName and, for
        /// a folder lookup (account null), its account column is also null, so a folder and an
        /// entry with the same name are kept apart. Otherwise the stored account must equal the
        /// given one.
        /// </summary>
        private TreeIter GetChildNode(TreeIter parent, string nodeName, KeePassAccount account = null)
        {
            TreeIter iter;
            bool found = parent.Equals(TreeIter.Zero)
                ? credentialStore.GetIterFirst(out iter)
                : credentialStore.IterChildren(out iter, parent);

            while (found)
            {
                var currentAccount = (KeePassAccount) credentialStore.GetValue(iter, 2);
                if ((string) credentialStore.GetValue(iter, 1) == nodeName &&
                    (account == null ? currentAccount == null : account.Equals(currentAccount)))
                    return iter;

                found = credentialStore.IterNext(ref iter);
            }

            return TreeIter.Zero;
        }

        private TreeIter AddNode(TreeIter parent, string name, KeePassAccount account = null)
        {
            return credentialStore.AppendValues(parent,
                account == null
                    ? ImageResources.GroupRootSmall.ToPixbuf()
                    : ImageResources.CredentialDefaultSmall.ToPixbuf(), name,
                account);
        }

        /// <summary>
        /// Appends a row at the top level, with no parent, as a folder row.
        /// </summary>
        private TreeIter AddNode(string name)
        {
            return credentialStore.AppendValues(ImageResources.GroupRootSmall.ToPixbuf(), name, null);
        }

        private void OnClickedExpandAll(object sender, EventArgs args)
        {
            tvCredentials.ExpandAll();
        }

        private void OnClickedCollapseAll(object sender, EventArgs args)
        {
            tvCredentials.CollapseAll();
        }

        /// <summary>
        /// Responds Ok whatever row is selected; if a folder row is the selection, SelectedAccount
        /// is null.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnSearch(object sender, EventArgs args)
        {
            // Rebuilds from the cached accounts, which drops any expansion the user had set.
            LoadTreeView();
        }

        private void OnActivatedRow(object sender, RowActivatedArgs args)
        {
            // Folder rows toggle expansion instead of confirming.
            if (SelectedAccount == null)
            {
                var path = tvCredentials.Model.GetPath(SelectedIter);

                if (tvCredentials.GetRowExpanded(path))
                {
                    tvCredentials.CollapseRow(path);
                }
                else
                {
                    tvCredentials.ExpandRow(path, false);
                }
            }
            else
            {
                OnOk(null, null);
            }
        }

    }
}
