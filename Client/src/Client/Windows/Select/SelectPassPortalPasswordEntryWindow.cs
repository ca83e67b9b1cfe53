/*
 * Lets the user pick a stored password from a PassPortal account in a modal dialog. The
 * constructor saves the login values and builds a tree of clients and their nested folders through
 * RefreshClients. RefreshClients runs a fixed sequence of calls: request user, get authentication
 * token, get clients, then get folders, and it stops at the first failure. Selecting a folder or
 * pressing refresh runs RefreshPasswords, which authenticates again, fetches every password and
 * lists those that match the selected client and folder. The search entry only updates a
 * visibility flag that filterPassword reads, and the caller reads SelectedPassword after OK.
 */
using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows.Select
{
    public class SelectPassPortalPasswordEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Indexes into storeFolder rows, in the order AppendValues writes them: display name,
        /// icon, owning client, folder (null on a client's root row).
        /// </summary>
        private const int TREE_COLUMN_NAME = 0;
        private const int TREE_COLUMN_IMAGE = 1;
        private const int TREE_COLUMN_CLIENT = 2;
        private const int TREE_COLUMN_FOLDER = 3;

        /// <summary>
        /// Indexes into storePassword rows: username, description, credential name, the
        /// PassPortalPassword object itself, and a bool that filterPassword uses to show or hide
        /// the row.
        /// </summary>
        private const int LIST_COLUMN_USERNAME = 0;
        private const int LIST_COLUMN_DESCRIPTION = 1;
        private const int LIST_COLUMN_TYPE = 2;
        private const int LIST_COLUMN_PASSWORD = 3;
        private const int LIST_COLUMN_VISIBLE = 4;

        #pragma warning disable CS0649
        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly TreeView treeFolder;
        [Builder.Object] private readonly TreeStore storeFolder;
        [Builder.Object] private readonly TreeView listPassword;
        [Builder.Object] private readonly TreeModelFilter filterPassword;
        [Builder.Object] private readonly ListStore storePassword;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly Button butOk;
        #pragma warning restore CS0649

        private readonly string url;
        private readonly string username;
        private readonly string password;
        private readonly string passphrase;

        /// <summary>
        /// Holds the user request result so later refreshes can reuse its Key and Secret; it may
        /// come from the caller or be fetched lazily.
        /// </summary>
        private PassPortalRequestUserResult requestUserResult;
        /// <summary>
        /// Last full password list fetched, kept so a filtering refresh can rebuild rows without
        /// calling the service again.
        /// </summary>
        private PassPortalPasswordsResult passwordsResult;

        public SelectPassPortalPasswordEntryWindow(
            string url, string username, string password, string passphrase,
            PassPortalRequestUserResult requestUserResult)
            : this(url, username, password, passphrase, requestUserResult, BuilderHelper.CreateBuilder(GetThisCallerString()))
        {
        }

        private SelectPassPortalPasswordEntryWindow(
            string url, string username, string password, string passphrase,
            PassPortalRequestUserResult requestUserResult, Builder builder)
            : base(builder.GetRawOwnedObject("SelectPassPortalPasswordEntryWindow"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.url = url;
            this.username = username;
            this.password = password;
            this.passphrase = passphrase;
            this.requestUserResult = requestUserResult;

            // filterPassword hides every row whose LIST_COLUMN_VISIBLE value is false, so search
            // results never change storePassword's contents.
            this.filterPassword.VisibleColumn = LIST_COLUMN_VISIBLE;

            // A non-null result from the caller is treated as cached, so building the tree does
            // not send a second RequestUser call.
            this.RefreshClients(this.requestUserResult != null);
        }

        public PassPortalPassword SelectedPassword
        {
            get
            {
                // Returns null when no row is selected, which keeps the OK button disabled through
                // OnEntrySelectionChange.
                if (!this.listPassword.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return null;
                }

                return model.GetValue(iter, LIST_COLUMN_PASSWORD) as PassPortalPassword;
            }
        }

        private PassPortalFolder SelectedFolder
        {
            get
            {
                // Client root rows store null in the folder column, so this returns null when a
                // client itself is selected.
                if (!this.treeFolder.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return null;
                }

                return model.GetValue(iter, TREE_COLUMN_FOLDER) as PassPortalFolder;
            }
        }

        private PassPortalClient SelectedClient
        {
            get
            {
                // Every row, root or nested folder, stores its client, so this is non-null
                // whenever any tree row is selected.
                if (!this.treeFolder.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return null;
                }

                return model.GetValue(iter, TREE_COLUMN_CLIENT) as PassPortalClient;
            }
        }

        private void RefreshClients(bool fromCache = false)
        {
            try
            {
                // Clears the password list, because the rows it holds belong to whichever folder
                // was previously selected.
                this.storePassword.Clear();

                // Fetches a new user result unless a cached one exists and fromCache is true.
                if (this.requestUserResult == null || !fromCache)
                {
                    this.requestUserResult = PassPortalHelper.RequestUser(this.url, this.username, this.password, this.passphrase, string.Empty);
                }

                // A null result is only logged; the user sees no message and the tree stays empty.
                if (this.requestUserResult == null)
                {
                    LogManager.LogDebug("RefreshClients: this.requestUserResult is null.");
                    return;
                }

                if (this.requestUserResult.Response == false)
                {
                    Kernel.UIService.ShowErrorMessage(this.requestUserResult.Message);
                    return;
                }

                // Token and UserId from this step drive the clients call; only the token is needed
                // for folders.
                var authenticationResult = PassPortalHelper.GetAuthenticationToken(this.url, this.requestUserResult.Key, this.requestUserResult.Secret);
                if (authenticationResult.Response == false)
                {
                    Kernel.UIService.ShowErrorMessage(authenticationResult.Message);
                    return;
                }

                var clientsResult = PassPortalHelper.GetClients(this.url, authenticationResult.Token, authenticationResult.UserId);
                if (clientsResult.Response == false)
                {
                    Kernel.UIService.ShowErrorMessage(clientsResult.Message);
                    return;
                }

                PassPortalClient[] clients = clientsResult.Clients;
                // A null client array and an empty one are reported with different messages, and
                // both stop before the folder call.
                if (clients == null)
                {
                    Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToFetchTheClients);
                    return;
                }

                if (clients.Any() == false)
                {
                    Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.NoAssignedClientsCouldBeFound);
                    return;
                }

                // Folders for all clients come back in one call, and AddChildrenNodes splits them
                // by ClientId.
                var folderResult = PassPortalHelper.GetFolders(this.url, authenticationResult.Token);
                if (folderResult.Response == false)
                {
                    Kernel.UIService.ShowErrorMessage(folderResult.Message);
                    return;
                }
                
                foreach (PassPortalClient client in clients)
                {
                    // A null folder column marks this row as a client root, which AddChildrenNodes
                    // and SelectedFolder both depend on.
                    TreeIter iter = this.storeFolder.AppendValues(client.Name,
                        ImageResources.GetSvgSmallImage(SvgNames.Folder,ImagePaletteType.LightWithDarkBlueAccent).ToPixbuf(), client, null);

                    // ReSharper disable once AssignNullToNotNullAttribute
                    this.AddChildrenNodes(iter, client, folderResult.Folders);
                }

                this.treeFolder.ExpandAll();
            }
            catch (Exception error)
            {
                // Any exception is logged without a dialog, leaving whatever part of the tree was
                // already built.
                LogManager.LogSilentError(error);
            }
        }

        /// <summary>
        /// Fills the password list for the selected tree row; with isFiltering and a cached result
        /// it skips every network call, otherwise it authenticates again and fetches the full list.
        /// </summary>
        private void RefreshPasswords(bool isFiltering = false)
        {
            try
            {
                this.storePassword.Clear();

                PassPortalPasswordsResult passwordResult;

                if (isFiltering && this.passwordsResult != null)
                {
                    passwordResult = this.passwordsResult;
                }
                else
                {
                    // Reuses the user result from construction when there is one; only the token
                    // is requested each time.
                    if (this.requestUserResult == null)
                    {
                        this.requestUserResult = PassPortalHelper.RequestUser(this.url, this.username, this.password, this.passphrase, string.Empty);
                    }

                    if (this.requestUserResult == null)
                    {
                        LogManager.LogDebug("RefreshPasswords: this.requestUserResult is null.");
                        return;
                    }

                    if (this.requestUserResult.Response == false)
                    {
                        Kernel.UIService.ShowErrorMessage(this.requestUserResult.Message);
                        return;
                    }

                    var authenticationResult = PassPortalHelper.GetAuthenticationToken(this.url, this.requestUserResult.Key, this.requestUserResult.Secret);
                    if (authenticationResult.Response == false)
                    {
                        Kernel.UIService.ShowErrorMessage(authenticationResult.Message);
                        return;
                    }

                    // With no tree row selected there is nothing to match, so it returns before
                    // fetching passwords.
                    if (SelectedClient == null)
                    {
                        return;
                    }

                    passwordResult = PassPortalHelper.GetAllPasswords(this.url, authenticationResult.Token);
                    // Cached for the isFiltering path; it is updated only after a successful
                    // fetch.
                    this.passwordsResult = passwordResult;
                }

                if (passwordResult.Response == false)
                {
                    Kernel.UIService.ShowErrorMessage(passwordResult.Message);
                    return;
                }

                // A client root row has no folder, so its passwords are those whose FolderId is
                // "0"; for example, selecting client C itself lists C's passwords with FolderId
                // "0".
                string folderId = SelectedFolder?.Id ?? "0";
                foreach (PassPortalPassword p in passwordResult.Passwords
                                                               .Where(p => p.ClientId == SelectedClient?.Id && p.FolderId == folderId)
                                                               .ToArray())
                {
                    // The visibility flag uses the same test as OnSearchChange, upper-cased
                    // description or username containing the search text, so newly added rows
                    // respect the current search; empty search text shows every row.
                    storePassword.AppendValues(p.Username, p.Description, p.CredentialName, p,
                                               Daldevel.Utils.StringUtils.NullToEmpty(p.Description).ToUpper().Contains(this.txtSearch.Text.ToUpper()) ||
                                               Daldevel.Utils.StringUtils.NullToEmpty(p.Username).ToUpper().Contains(this.txtSearch.Text.ToUpper()));
                }
            }
            catch (Exception error)
            {
                LogManager.LogSilentError(error);
            }
        }

        /// <summary>
        /// Recursively adds the folder subtree under iter: below a client root it takes that
        /// client's folders with empty ParentId, below a folder it takes folders whose ParentId is
        /// that folder's Id. For example, folders A (no parent) and B (parent A) of client C
        /// produce C &gt; A &gt; B.
        /// </summary>
        private void AddChildrenNodes(TreeIter iter, PassPortalClient client, PassPortalFolder[] folders)
        {
            System.Collections.Generic.List<PassPortalFolder> children;
            if (this.storeFolder.GetValue(iter, TREE_COLUMN_FOLDER) == null)
            {
                children = folders.Where(f => string.IsNullOrEmpty(f.ParentId) && f.ClientId == client.Id).ToList();
            }
            else
            {
                children = folders.Where(f => f.ParentId == (this.storeFolder.GetValue(iter, TREE_COLUMN_FOLDER) as PassPortalFolder)?.Id && f.ClientId == client.Id).ToList();
            }

            foreach (PassPortalFolder folder in children)
            {
                TreeIter chilIter = this.storeFolder.AppendValues(iter, folder.Name, 
                    ImageResources.GetSvgSmallImage(SvgNames.Folder, ImagePaletteType.LightWithDarkBlueAccent).ToPixbuf(), client, folder);

                // Each child is passed the full folder array, so the recursion goes as deep as the
                // ParentId chain.
                this.AddChildrenNodes(chilIter, client, folders);
            }
        }

        /// <summary>
        /// Reloads only the password list; the client and folder tree is not rebuilt.
        /// </summary>
        private void OnRefresh(object sender, EventArgs args)
        {
            this.RefreshPasswords();
        }

        /// <summary>
        /// Recomputes each row's visibility flag in place without refetching; an empty list returns
        /// at once.
        /// </summary>
        private void OnSearchChange(object sender, EventArgs args)
        {
            if (!this.storePassword.GetIterFirst(out TreeIter iter))
            {
                return;
            }

            do
            {
                string name = (string)this.storePassword.GetValue(iter, LIST_COLUMN_USERNAME);
                string description = (string)this.storePassword.GetValue(iter, LIST_COLUMN_DESCRIPTION);

                this.storePassword.SetValue(iter, LIST_COLUMN_VISIBLE, Daldevel.Utils.StringUtils.NullToEmpty(name).ToUpper().Contains(this.txtSearch.Text.ToUpper()) ||
                                                                       Daldevel.Utils.StringUtils.NullToEmpty(description).ToUpper().Contains(this.txtSearch.Text.ToUpper()));
            }
            while (this.storePassword.IterNext(ref iter));
        }

        /// <summary>
        /// Every change of tree selection triggers a full authenticate-and-fetch cycle.
        /// </summary>
        private void OnFolderSelectionChange(object sender, EventArgs args)
        {
            this.RefreshPasswords();
        }

        private void OnEntrySelectionChange(object sender, EventArgs args)
        {
            this.butOk.Sensitive = this.SelectedPassword != null;
        }

        /// <summary>
        /// Row activation acts as OK only when a password is selected and the button is enabled.
        /// </summary>
        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }
    }
}
