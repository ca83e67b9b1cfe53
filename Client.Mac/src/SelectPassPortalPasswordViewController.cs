/*
 * Lets the user pick a PassPortal password for the URL and credentials given to the constructor.
 * On load it fetches the user's clients and folders into a tree. Each tree selection shows that
 * node's passwords in a table, narrowed by the bound filter text. The full password list is
 * fetched once and cached in _passPasswordsResult, so typing a filter only re-filters locally.
 * Double-clicking a row, or pressing OK, stores the chosen password in PassPortalPassword for the
 * caller to read.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectPassPortalPasswordViewController")]
    public class SelectPassPortalPasswordViewController : BaseViewController
    {
        private readonly string _passphrase;
        private readonly string _password;
        private readonly string _url;
        private readonly string _username;
        private string _filter;
        /// <summary>
        /// Stays false while AwakeFromNib fills the tree, so the selection observer does not fetch
        /// passwords for the selection changes made during that first load.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Cached result of the last full password fetch for all clients; filter changes reuse it
        /// instead of calling the service again.
        /// </summary>
        private PassPortalPasswordsResult _passPasswordsResult;
        private Business.PassPortalPassword _passPortalPassword;
        private PassPortalRequestUserResult _passPortalRequestUserResult;

        #region Constructors

        public SelectPassPortalPasswordViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectPassPortalPasswordViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Loads the "SelectPassPortalPasswordView" nib; the four values are kept for every later
        /// service request.
        /// </summary>
        public SelectPassPortalPasswordViewController(string url, string username, string password, string passphrase)
            : base("SelectPassPortalPasswordView", NSBundle.MainBundle)
        {
            _url = url;
            _username = username;
            _password = password;
            _passphrase = passphrase;
        }

        #endregion

        public PassPortalPassword PassPortalPassword
        {
            get => _passPortalPassword;
            set => _passPortalPassword = value;
        }

        /// <summary>
        /// Can be set by the caller before the view loads; AwakeFromNib then reuses it rather than
        /// requesting the user again.
        /// </summary>
        public PassPortalRequestUserResult RequestUserResult
        {
            get => _passPortalRequestUserResult;
            set => _passPortalRequestUserResult = value;
        }

        public new SelectPassPortalPasswordView View => (SelectPassPortalPasswordView) base.View;

        /// <summary>
        /// Exported for key-value coding so a binding can drive it. The manual Will/DidChangeValue
        /// calls notify observers of the new value. RefreshPasswords(true) then re-filters the
        /// cached list without showing the wait progress.
        /// </summary>
        [Export("filter")]
        private string Filter
        {
            get => _filter;
            set
            {
                WillChangeValue("filter");
                _filter = value;
                DidChangeValue("filter");
                RefreshPasswords(true);
            }
        }

        /// <summary>
        /// Uses the first selected tree node; folder nodes also carry their owning client, so
        /// selecting a folder still yields that folder's client.
        /// </summary>
        private PassPortalClient CurrentClient
        {
            get
            {
                if (tcClients.SelectedObjects == null || tcClients.SelectedObjects.Length < 1)
                    return null;

                var itemClient = tcClients.SelectedObjects[0] as ItemClient;

                if (itemClient == null)
                    return null;

                return itemClient.Client;
            }
        }

        /// <summary>
        /// Non-null only when the first selected node is a folder; a client node gives null, which
        /// RefreshPasswords maps to the all-passwords folder id.
        /// </summary>
        private PassPortalFolder CurrentFolder
        {
            get
            {
                if (tcClients.SelectedObjects == null || tcClients.SelectedObjects.Length < 1)
                    return null;

                var itemClient = tcClients.SelectedObjects[0] as ItemFolder;

                if (itemClient == null)
                    return null;

                return itemClient.Folder;
            }
        }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }
        [Outlet]
        private NSArrayController acPasswords { get; set; }
        [Outlet]
        private NSOutlineView ovClients { get; set; }
        [Outlet]
        private NSTreeController tcClients { get; set; }
        [Outlet]
        private NSTableView tvPasswords { get; set; }
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Style
            hvHeaderView.NSImage = ImageResources.CredentialPassPortalLarge.ToNSImage();
            hvHeaderView.Title = UIResources.FrmSelectPassPortalPassword_WizardTitle;

            // Bind Events
            tvPasswords.DoubleClick += (sender, e) =>
            {
                if (OnAfterPasswordSelected())
                {
                    if (DialogHost != null)
                        DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                }
            };

            if (DialogHost != null)
            {
                // OK is enabled only while the password array controller has a selection, through
                // the selection count passed through HasSelectionTransformer.
                DialogHost.OKButton.Bind(new NSString(@"enabled"), acPasswords, @"selectedObjects.@count", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }

            // Every tree selection change triggers a full (non-cached) password refresh once
            // loading has finished.
            ObservingHandler.StartObserving(tcClients, @"selection", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) =>
            {

                if (_isLoaded)
                {
                    RefreshPasswords();
                }
            });

            // Initial State
            acPasswords.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor(@"itemDescription", true) };

            // Passes true when a RequestUserResult was supplied up front, so that result is
            // reused; otherwise a new user request is made.
            RefreshClients(RequestUserResult != null);

            _isLoaded = true;
        }

        /// <summary>
        /// Cancels the OK click when no password row is selected.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            return OnAfterPasswordSelected();
        }

        /// <summary>
        /// Recursively builds the folder subtree under a node. For a client node it adds that
        /// client's top-level folders, those with an empty ParentId. For a folder node it adds
        /// folders whose ParentId equals that folder's id. Both cases match only folders of the
        /// same client. Example: folders A (no parent, client 7) and B (parent A, client 7) give
        /// client 7 → A → B.
        /// </summary>
        private void SetClient(ItemClient itemClient, PassPortalClient client, PassPortalFolder[] folders)
        {
            if (itemClient == null)
                return;

            PassPortalFolder[] folder = new PassPortalFolder[0];

            if (itemClient is ClientItem)
            {
                folder = folders.Where(f => String.IsNullOrEmpty(f.ParentId) && (f.ClientId == client.Id)).ToArray();
            }

            if (itemClient is ItemFolder)
            {
                var itemFolder = (itemClient as ItemFolder);
                folder = folders.Where(f => f.ParentId == itemFolder.Folder.Id && f.ClientId == client.Id).ToArray();
            }

            foreach (var passPortalFolder in folder)
            {
                var itemFolder = new ItemFolder(passPortalFolder, client);

                itemClient.AddChildren(itemFolder);

                SetClient(itemFolder, client, folders);
            }
        }


        /// <summary>
        /// Copies only the first selected row into PassPortalPassword. It returns false, leaving
        /// the property unchanged, when nothing or a non-ItemPassword is selected.
        /// </summary>
        private bool OnAfterPasswordSelected()
        {
            if (acPasswords.SelectedObjects == null || acPasswords.SelectedObjects.Length < 1)
                return false;

            var itemPassword = acPasswords.SelectedObjects[0] as ItemPassword;

            if (itemPassword == null)
                return false;

            PassPortalPassword = itemPassword.Password;

            return true;
        }

        /// <summary>
        /// Passes true, so an existing user request result is kept while the token, clients and
        /// folders are fetched again.
        /// </summary>
        [Action("mnuRefreshClick:")]
        private void mnuRefreshClick(NSObject sender)
        {
            RefreshClients(true);
        }

        /// <summary>
        /// Rebuilds the client/folder tree through the chain user request → authentication token →
        /// clients → folders. Each failed step shows the service message, or logs when the user
        /// request is null, and returns, leaving the tree empty. Exceptions are logged silently,
        /// and the wait progress is always hidden in finally.
        /// </summary>
        private void RefreshClients(bool byPassCache = false)
        {
            Kernel.UIService.ShowWaitProgress(MsgResources.PleaseWaitWhileTheClientsAreLoading);

            try
            {
                // Cleared before any request, so any early return leaves an empty tree rather than
                // stale nodes. Once loaded, this can also change the selection and so fire the
                // password observer.
                tcClients.Content = new NSMutableArray();

                // A new user request is made when none exists or byPassCache is false. From the
                // menu (true) with an existing result, it is reused.
                if (RequestUserResult == null || !byPassCache)
                {
                    RequestUserResult = PassPortalHelper.RequestUser(_url, _username, _password, _passphrase, string.Empty);
                }

                if (RequestUserResult == null)
                {
                    LogManager.LogDebug(@"Unable to request the user.");
                    return;
                }

                if (!RequestUserResult.Response)
                {
                    Kernel.UIService.ShowErrorMessage(RequestUserResult.Message);
                    return;
                }

                var authentication = PassPortalHelper.GetAuthenticationToken(_url, RequestUserResult.Key, RequestUserResult.Secret);

                if (!authentication.Response)
                {
                    Kernel.UIService.ShowErrorMessage(authentication.Message);
                    return;
                }

                var clients = PassPortalHelper.GetClients(_url, authentication.Token, authentication.UserId);

                if (!clients.Response)
                {
                    Kernel.UIService.ShowErrorMessage(clients.Message);
                    return;
                }

                var passPortalClients = clients.Clients;

                if (passPortalClients == null)
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.UnableToFetchTheClients);
                    return;
                }

                if (!passPortalClients.Any())
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.NoAssignedClientsCouldBeFound);
                    return;
                }

                var response = PassPortalHelper.GetFolders(_url, authentication.Token);

                if (!response.Response)
                {
                    Kernel.UIService.ShowErrorMessage(response.Message);
                    return;
                }

                foreach (var client in passPortalClients)
                {
                    var itemClient = new ClientItem(client);
                    tcClients.AddObject(itemClient);
                    // Each client becomes a root node, and its folders are attached beneath it
                    // from the single folders list.
                    SetClient(itemClient, client, response.Folders);
                }

                // Passing null with true expands every node in the outline view.
                ovClients.ExpandItem(null, true);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
            finally
            {
                Kernel.UIService.HideWaitProgress();
            }
        }

        /// <summary>
        /// When byPassCache is true and a cached list exists, no network call or wait progress
        /// happens. Otherwise it authenticates, fetches every password and caches it. Either way
        /// the list is then narrowed to the selected node and the filter text.
        /// </summary>
        private void RefreshPasswords(bool byPassCache = false)
        {
            if (!byPassCache)
                Kernel.UIService.ShowWaitProgress(MsgResources.PleaseWaitWhileThePasswordsAreLoading);

            try
            {
                // Cleared first, so every early return below leaves the table empty.
                acPasswords.Clear();

                PassPortalPasswordsResult passPasswordsResult;

                // byPassCache true with no cache yet still falls through to a fetch, but without
                // the wait progress.
                if (byPassCache && _passPasswordsResult != null)
                {
                    passPasswordsResult = _passPasswordsResult;
                }
                else
                {
                    if (RequestUserResult == null)
                    {
                        RequestUserResult = PassPortalHelper.RequestUser(_url, _username, _password, _passphrase, string.Empty);
                    }

                    if (RequestUserResult == null)
                    {
                        LogManager.LogDebug(@"Unable to request the user.");
                        return;
                    }

                    if (!RequestUserResult.Response)
                    {
                        Kernel.UIService.ShowErrorMessage(RequestUserResult.Message);
                        return;
                    }

                    var authenticationToken = PassPortalHelper.GetAuthenticationToken(_url, RequestUserResult.Key, RequestUserResult.Secret);

                    if (!authenticationToken.Response)
                    {
                        Kernel.UIService.ShowErrorMessage(authenticationToken.Message);
                        return;
                    }

                    // With no client selected there is nothing to show. This returns before
                    // fetching, so the cache is left unchanged.
                    if (CurrentClient == null)
                        return;

                    passPasswordsResult = PassPortalHelper.GetAllPasswords(_url, authenticationToken.Token);
                    _passPasswordsResult = passPasswordsResult;
                }

                if (!passPasswordsResult.Response)
                {
                    Kernel.UIService.ShowErrorMessage(passPasswordsResult.Message);
                    return;
                }

                // Example: selecting client 7's own node requires FolderId to equal ALL_PASSWORD.
                // Selecting folder 12 under it requires FolderId 12, and both cases require
                // ClientId 7.
                var currentFolderId = CurrentFolder?.Id ?? Business.PassPortalConstants.ALL_PASSWORD;
                var passwords = passPasswordsResult.Passwords.Where(p => p.ClientId == CurrentClient?.Id && p.FolderId == currentFolderId)
                    .ToArray();

                if (passwords == null)
                    return;

                var itemPasswords = new System.Collections.Generic.List<ItemPassword>();
                // Matching is a case-insensitive substring test on description or username. A null
                // or empty filter becomes "", which every value contains, so all passwords of the
                // node are shown.
                var filter = Daldevel.Utils.StringUtils.NullToEmpty(Filter).ToLower();

                foreach (var password in passwords)
                {
                    if (Daldevel.Utils.StringUtils.NullToEmpty(password.Description).ToLower().Contains(filter) || Daldevel.Utils.StringUtils.NullToEmpty(password.Username).ToLower().Contains(filter))
                    {
                        itemPasswords.Add(new ItemPassword(password));
                    }
                }


                acPasswords.AddRange(itemPasswords);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
            finally
            {
                // Mirrors the condition at the start, so progress is hidden only when it was
                // shown.
                if (!byPassCache)
                    Kernel.UIService.HideWaitProgress();
            }
        }

        /// <summary>
        /// Disposes each outlet and nulls it, so a repeated call skips the ones already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acPasswords != null)
            {
                acPasswords.Dispose();
                acPasswords = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (ovClients != null)
            {
                ovClients.Dispose();
                ovClients = null;
            }

            if (tcClients != null)
            {
                tcClients.Dispose();
                tcClients = null;
            }

            if (tvPasswords != null)
            {
                tvPasswords.Dispose();
                tvPasswords = null;
            }
        }

        #region ItemClient

        /// <summary>
        /// Root tree node for a client; its label is the client's name.
        /// </summary>
        private class ClientItem : ItemClient
        {
            public ClientItem(PassPortalClient client) : base(client)
            {
            }

            public override string Name => Client.Name;
        }

        /// <summary>
        /// Tree node for a folder; it keeps the owning client so CurrentClient still resolves when
        /// a folder is selected.
        /// </summary>
        private class ItemFolder : ItemClient
        {
            private readonly PassPortalFolder _folder;

            public ItemFolder(PassPortalFolder folder, PassPortalClient client) :
                base(client)
            {
                _folder = folder;
            }

            public PassPortalFolder Folder => _folder;

            public override string Name => _folder.Name;
        }

        /// <summary>
        /// Base tree node. The exported keys (children, count, image, leaf, name) are what Cocoa
        /// key-value coding, and so the tree bindings, read.
        /// </summary>
        private abstract class ItemClient : NSObject
        {
            private readonly PassPortalClient _client;
            /// <summary>
            /// Static, so one image instance is shared by every node.
            /// </summary>
            private static readonly NSImage _image = ImageResources.GroupFolderSmall.ToNSImage();
            private readonly System.Collections.Generic.List<ItemClient> _itemClients = new System.Collections.Generic.List<ItemClient>();

            protected ItemClient(PassPortalClient client)
            {
                _client = client;
            }

            [Export(@"children")]
            public ItemClient[] Children => _itemClients.ToArray();
            public PassPortalClient Client => _client;

            [Export("count")]
            public int Count => _itemClients.Count;

            [Export("image")]
            public NSImage Image => _image;

            /// <summary>
            /// A node is a leaf until SetClient adds a child.
            /// </summary>
            [Export("leaf")]
            public bool IsLeaf => _itemClients.Count == 0;

            [Export("name")]
            public abstract string Name { get; }

            public void AddChildren(ItemClient itemClient)
            {
                _itemClients.Add(itemClient);
            }

        }

        #endregion ItemClient

        #region Item

        /// <summary>
        /// Table row wrapper; "itemDescription" is the key the password sort descriptor in
        /// AwakeFromNib sorts on, ascending.
        /// </summary>
        private class ItemPassword : NSObject
        {
            private readonly PassPortalPassword _password;

            public ItemPassword(PassPortalPassword password)
            {
                _password = password;
            }

            [Export("itemDescription")]
            public string ItemDescription
            {
                get { return _password.Description; }
            }

            public PassPortalPassword Password
            {
                get { return _password; }
            }

            [Export("type")]
            public string PasswordType
            {
                get { return _password.CredentialName; }
            }

            [Export("username")]
            public string Username
            {
                get { return _password.Username; }
            }
        }

        #endregion
    }
}
