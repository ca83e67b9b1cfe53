/*
 * Shows a modal picker of Keeper vault records arranged by the vault's folder hierarchy. It is
 * given a vault and records, or fetches both through KeeperManager when the vault is null.
 * RefreshList builds the tree once, and later edits of the search box set SearchString, whose
 * setter calls BuildTree again. BuildTree mirrors the folders into KeeperNode objects through
 * LoadFolderNode, then copies that node tree into the store, keeping each node in the value
 * column. Confirming or activating a row stores the matching record in KeeperRecordCredentials and
 * responds Ok, while a user-cancelled fetch sets isCanceled, which a one-shot timer turns into a
 * Cancel response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using GLib;
using KeeperSecurity.Vault;
using Image = Daldevel.Drawing.Image;
using Task = System.Threading.Tasks.Task;
using Timeout = GLib.Timeout;

namespace Client.Windows.Select
{
    public class SelectKeeperCredentialsWindow : BaseModalDialog
    {
#pragma warning disable CS0649
        [Builder.Object] Button butClear;
        [Builder.Object] Button butOk;
        [Builder.Object] Button butCollapseAll;
        [Builder.Object] Button butExpandAll;
        [Builder.Object] Entry txtSearch;
        [Builder.Object] Gtk.Image imgHeader;
        [Builder.Object] Label lblHeader;
        [Builder.Object] TreeView tvCredTree;
        [Builder.Object] private readonly TreeStore tsCredentials;

        /// <summary>
        /// Passed to KeeperManager.GetAccounts only when the vault must be fetched.
        /// </summary>
        private readonly Connection loadedConnection;
        /// <summary>
        /// Column holding the KeeperNode; columns 0 and 1 hold its icon and display name.
        /// </summary>
        private const int MODEL_COLUMN_VALUE = 2;

        private readonly string email;
        private readonly KeeperLoginType loginType;
        private readonly string password;
        private readonly bool useAlternatePassword;

        /// <summary>
        /// Snapshot of vault.Folders taken in RefreshList; while it is null, LoadFolderNode adds
        /// nothing.
        /// </summary>
        private FolderNode[] folders;
        private IKeeperRecord[] records;
        private string searchString;
        /// <summary>
        /// Path of the root row from the latest BuildTree, which RefreshList uses to open and
        /// select the root.
        /// </summary>
        private TreePath selectedCredPath;
        
        private VaultOnline vault;

        /// <summary>
        /// Set when the fetch fails with UserCancelConnectionException; read by CloseIfCanceled.
        /// </summary>
        private bool isCanceled;
        
        public SelectKeeperCredentialsWindow(VaultOnline vault, IKeeperRecord[] records, KeeperLoginType loginType, string email, string password, bool useAlternatePassword, Connection connection = null) :
            this(vault, records, loginType, email, password, useAlternatePassword, connection, BuilderHelper.CreateBuilder())
        {
        }
        
        private SelectKeeperCredentialsWindow(VaultOnline vault, IKeeperRecord[] records, KeeperLoginType loginType, string email, string password, bool useAlternatePassword, Connection connection, Builder builder) : 
            base(builder.GetRawOwnedObject(nameof(SelectKeeperCredentialsWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();

            loadedConnection = connection;
            this.vault = vault;
            this.records = records;
            this.loginType = loginType;
            this.password = password;
            this.useAlternatePassword = useAlternatePassword;
            this.email = email;
            lblHeader.Text = BusinessResources.CredentialResolverConnectionType_KeeperEnterprise;
            // Called before the timer is added, so a cancel during the fetch is already flagged
            // when CloseIfCanceled first runs.
            RefreshList();

            // Checks once after 100 ms; the callback returns false, so the timer is then removed.
            Timeout.Add(100, CloseIfCanceled);
        }

        /// <summary>
        /// Record chosen by SelectKeeperRecord; stays null unless a record row was confirmed.
        /// </summary>
        public IKeeperRecord KeeperRecordCredentials { get; set; }
        /// <summary>
        /// The setter rebuilds the whole tree, so every change of the search text causes a full
        /// rebuild.
        /// </summary>
        private string SearchString
        {
            get => searchString;
            set
            {
                searchString = value;
                BuildTree();
            }
        }

        /// <summary>
        /// Case-insensitive title substring filter; an empty search returns a copy of all records.
        /// Searching "web" keeps a record titled "Corp Webmail".
        /// </summary>
        private IKeeperRecord[] FilterListBySearchResult()
        {
            if (string.IsNullOrEmpty(SearchString)) return records.ToArray();

            List<IKeeperRecord> filteredRecords = new();
            foreach (IKeeperRecord record in records)
            {
                if (record.Title.ToLower().Contains(SearchString.ToLower()))
                {
                    filteredRecords.Add(record);
                }
            }

            return filteredRecords.ToArray();
        }
        
        /// <summary>
        /// Builds the node tree depth-first. Each subfolder is filled recursively before it is
        /// attached, and then records stored directly in this folder are added. Folders stay in the
        /// tree even when no filtered record lies under them.
        /// </summary>
        private void LoadFolderNode(KeeperNode parentNode, IKeeperRecord[] records)
        {
            if (folders == null) return;
            string parentID = parentNode.Uid;

            // Subfolders are matched with AreMatchingIDs, so a null parent UID and an empty one
            // count as equal. Folders without a UID are left out.
            foreach (var folder in folders.Where(x => AreMatchingIDs(x.ParentUid, parentID) && !string.IsNullOrEmpty(x.FolderUid)))
            {
                KeeperNode node = new(folder);
                LoadFolderNode(node, records);
                parentNode.AddChildren(node);
            }

            // Records are matched with plain UID equality, unlike folders.
            foreach (var record in records.Where(r => r.Folder.FolderUid == parentNode.Uid))
            {
                KeeperNode node = new(record);
                parentNode.AddChildren(node);
            }
        }

        /// <summary>
        /// Closes with Ok only when SelectKeeperRecord finds a record. On a folder row or with no
        /// selection, the dialog stays open.
        /// </summary>
        void SelectAndClose(object sender, EventArgs e)
        {
            if (SelectKeeperRecord())
            {
                Respond(ResponseType.Ok);
                Hide();
            }
        }

        /// <summary>
        /// Overload for row activation; forwards to the button handler.
        /// </summary>
        void SelectAndClose(object sender, RowActivatedArgs e)
        {
            SelectAndClose(sender, EventArgs.Empty);
        }
        
        void OnSearchChanged(object sender, EventArgs args)
        {
            SearchString = txtSearch.Text;
        }

        private bool SelectKeeperRecord()
        {
            // Called only after row activation or Ok; model and iter reflect the current
            // selection, if any.
            if (!tvCredTree.Selection.GetSelected(out var model, out var iter))
                return false;

            var node = (KeeperNode)model.GetValue(iter, MODEL_COLUMN_VALUE);
            if (node == null)
                return false;

            // Looks up the node's UID in the full record list, not the filtered one. A folder node
            // passes only if a record shares its UID.
            var credential = records.FirstOrDefault(k => k.Uid == node.Uid);
            if (credential == null)
                return false;

            KeeperRecordCredentials = credential;

            return true;
        }

        void RefreshList()
        {
            if (vault == null)
            {
                // Fetch errors are logged and swallowed; only a user cancel is remembered.
                try
                {
                    (vault, records) = KeeperManager.GetAccounts(loginType, email, password, useAlternatePassword, loadedConnection);
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                    if (ErrorManager.IsException<UserCancelConnectionException>(e))
                    {
                        isCanceled = true;
                    }
                }
            }

            if (records != null)
            {
                folders = vault.Folders.ToArray();
                BuildTree();
                // selectedCredPath was just set by BuildTree to the root row, so these calls open
                // and select the root.
                tvCredTree.ExpandToPath(selectedCredPath);
                tvCredTree.Selection.SelectPath(selectedCredPath);
            }
            else
            {
                // The tree is not built on this path.
                Kernel.UIService.ShowErrorMessage(MsgResources.ConnectionFailed);
            }
        }
        
        /// <summary>
        /// Enables Ok only when the selected node's UID matches a record. With nothing selected,
        /// the button keeps its last state.
        /// </summary>
        void SelectedNodeChanged(object sender, EventArgs args)
        {
            if (tvCredTree.Selection.CountSelectedRows() > 0)
            {
                tvCredTree.Selection.GetSelected(out var model, out var iter);
                var node = model.GetValue(iter, MODEL_COLUMN_VALUE) as KeeperNode;

                var credential = records.FirstOrDefault(k => k.Uid == node?.Uid);
                butOk.Sensitive = credential != null;
            }
        }

        /// <summary>
        /// Equal strings match, and any mix of null and empty also matches: (null, "") gives true,
        /// while ("a", "") gives false.
        /// </summary>
        private bool AreMatchingIDs(string id1, string id2)
        {
            return string.Equals(id1,id2) || (string.IsNullOrEmpty(id1) && string.IsNullOrEmpty(id2));
        }

        /// <summary>
        /// Builds nothing until both vault and records exist. The node tree is rebuilt from scratch
        /// before the store is cleared and refilled.
        /// </summary>
        private void BuildTree()
        {
            if (vault == null || records == null) return;
            IKeeperRecord[] filteredRecords = FilterListBySearchResult();
            KeeperNode rootNode = new(vault.RootFolder);
            LoadFolderNode(rootNode, filteredRecords);

            tsCredentials.Clear();

            var rootIter = tsCredentials.AppendValues(rootNode.Image.ToPixbuf(), rootNode.Name, rootNode);
            selectedCredPath = tsCredentials.GetPath(rootIter);
            AddChildNodes(rootNode.Children, rootIter);
        }

        /// <summary>
        /// Recursively copies the node tree into the store below parentIter.
        /// </summary>
        private void AddChildNodes(KeeperNode[] children, TreeIter parentIter)
        {
            foreach (var child in children)
            {
                var iter = tsCredentials.AppendValues(parentIter, child.Image.ToPixbuf(), child.Name, child);
                if (child.Children.Length > 0)
                {
                    AddChildNodes(child.Children, iter);
                }
            }
        }

        public void Cancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        /// <summary>
        /// Shared handler for both buttons; any sender whose Name differs from the expand button's
        /// collapses the tree.
        /// </summary>
        void OnCollapseExpandAll(object sender, EventArgs args)
        {
            var button = (Button)sender;
            if (button.Name == butExpandAll.Name)
            {
                tvCredTree.ExpandAll();
            }
            else
            {
                tvCredTree.CollapseAll();
            }
        }
        /// <summary>
        /// Runs from the main loop after the constructor has returned, so the Cancel response is
        /// not sent during construction.
        /// </summary>
        private bool CloseIfCanceled()
        {
            if (isCanceled)
            {
                Respond(ResponseType.Cancel);
                Hide();
            }

            return false;
        }
        
        /// <summary>
        /// Node of the in-memory tree, wrapping either a record or a folder. Uid holds the record
        /// or folder UID that the window matches against records.
        /// </summary>
        class KeeperNode
        {
            private readonly bool isFolder;
            private readonly string name;
            private readonly List<KeeperNode> children = new();

            public KeeperNode(IKeeperRecord record)
            {
                Record = record;
                name = record.Title;
                Uid = record.Uid;
                isFolder = false;
            }

            public KeeperNode(FolderNode folder)
            {
                Folder = folder;
                // Shared folders get the shared label appended to their display name, so name
                // lookups see the suffixed text.
                name = folder.FolderType == FolderType.SharedFolder ? $"{folder.Name} {UIResources.lblKeeperShared}" : folder.Name;
                Uid = folder.FolderUid;
                isFolder = true;
            }

            /// <summary>
            /// Returns a fresh array on each call, so changing it does not change the node.
            /// </summary>
            public KeeperNode[] Children => children.ToArray();

            public int Count => children.Count;

            public FolderNode Folder { get; }

            public Image Image =>
                isFolder
                    ? ImageResources.GroupFolderSmall
                    : ImageResources.CredentialKeeperSmall;

            public bool Leaf => children.Count == 0;

            public string Name => name;

            public IKeeperRecord Record { get; }

            public string Uid { get; private set; }

            public void AddChildren(KeeperNode child)
            {
                // Children with a repeated UID are dropped, so the same entry is listed only once
                // in one folder.
                if (children.All(c => c.Uid != child.Uid))
                {
                    children.Add(child);
                }
            }

            /// <summary>
            /// Returns this node when its name matches. Otherwise, for each child that has
            /// children, it checks this node's own children for the name and then searches that
            /// child, stopping at the first hit. Returns null when nothing matches or when no child
            /// has children.
            /// </summary>
            public KeeperNode CheckForFolder(string name)
            {
                KeeperNode folder = null;

                if (this.name == name)
                    return this;

                foreach (KeeperNode child in children)
                {
                    if (!child.Leaf)
                    {
                        folder = Children.FirstOrDefault(f => f.Name == name);
                        if (folder != null)
                            break;
                        folder = child.CheckForFolder(name);
                        if (folder != null)
                            break;
                    }
                }

                return folder;
            }
        }
    }
}
