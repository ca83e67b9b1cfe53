/*
 * Shows a dialog for browsing a HashiCorp Vault server and picking one key/value entry of a secret
 * stored in a KeyValueV1 or KeyValueV2 engine. The constructor sets up the HashiCorpVaultManager
 * client. AwakeFromNib then lists the engines and gives them to the NSTreeController that feeds
 * the outline view. The tree loads lazily: the first time an engine, folder or secret node is
 * expanded, the outline view delegate calls its Reload. Reload calls back into the controller's
 * LoadSecrets or LoadVersions and stores the result as that node's children. The model classes
 * raise key-value change notifications so Cocoa bindings see loading changes. Only a
 * HashiCorpVaultVersionModel leaf enables OK, and the Selected... properties read that leaf from
 * the tree controller's selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using VaultSharp.V1.AuthMethods;
using VaultSharp.V1.SecretsEngines;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The Register attribute exposes the class to the Objective-C runtime under this name, which
    /// the outlets, actions and exported keys below depend on.
    /// </summary>
    [Foundation.Register("SelectHashiCorpVaultEntryViewController")]
    public class SelectHashiCorpVaultEntryViewController : Client.BaseViewController
    {
        /// <summary>
        /// These buttons are created in code rather than in the nib; AwakeFromNib sets their titles
        /// and handlers, and AdditionalDialogControls hands them to the base class.
        /// </summary>
        private readonly NSButton expandAllButton = new NSButton();
        private readonly NSButton collapseAllButton = new NSButton();
        private readonly NSButton refreshButton = new NSButton();

        /// <summary>
        /// Top-level nodes of the tree, one per key/value engine; each LoadEngines call rebuilds
        /// the list from scratch, and it is then copied into treeController.Content.
        /// </summary>
        private readonly List<HashiCorpVaultEngineModel> hashiCorpVaultEngines = new List<HashiCorpVaultEngineModel>();
        /// <summary>
        /// Holds at most the single root entry that LoadEngines adds, because LoadEngines clears it
        /// first. It stays empty when engine listing failed, and the three path getters then return
        /// an empty string.
        /// </summary>
        private readonly List<PathData> pathDatas = new List<PathData>();

        /// <summary>
        /// The runtime uses this constructor when it wraps an existing native instance.
        /// </summary>
        public SelectHashiCorpVaultEntryViewController(NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectHashiCorpVaultEntryViewController"/> class from a <see cref="NSCoder"/>.
        /// </summary>
        /// <param name="coder"><see cref="NSCoder"/> that references the serialized version of the class</param>
        [Export("initWithCoder:")]
        public SelectHashiCorpVaultEntryViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// All credential values are forwarded, and GenerateAuthenticationMethodInfo builds the
        /// auth info according to authenticationMethod. InitializeClient runs here, before the view
        /// loads, so the LoadEngines call in AwakeFromNib can use that client.
        /// </summary>
        public SelectHashiCorpVaultEntryViewController(Managers.ConnectionEngine engine, HashiCorpVaultAuthenticationMethod authenticationMethod, string server, string vaultNamespace, string username, string password, string token, string mountPoint) : base(engine, "SelectHashiCorpVaultEntryView", NSBundle.MainBundle)
        {
            IAuthMethodInfo authMethod = HashiCorpVaultManager.GenerateAuthenticationMethodInfo(authenticationMethod, token, username, password, mountPoint);
            HashiCorpVaultManager.InitializeClient(server, vaultNamespace, authMethod);
        }

        /// <summary>
        /// A new array is built on every read, always in the order expand all, collapse all,
        /// refresh.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[] { expandAllButton, collapseAllButton, refreshButton };

        public string SelectedEnginePath
        {
            get
            {
                // Only the first selected object is read, and it must be a version leaf; the
                // pathDatas check also gives an empty string after a failed engine listing.
                if (treeController.SelectedObjects.Length < 1 || !(treeController.SelectedObjects[0] is HashiCorpVaultVersionModel selectedEntry) || pathDatas.Count < 1)
                {
                    return string.Empty;
                }

                return HashiCorpVaultManager.EnsureTraillingSlash(selectedEntry.MountPoint);
            }
        }

        public HashiCorpVaultEngineType? SelectedEngineType
        {
            get
            {
                // Returns null rather than a default enum value, so callers can tell that no leaf
                // is selected.
                if (treeController.SelectedObjects.Length < 1 || !(treeController.SelectedObjects[0] is HashiCorpVaultVersionModel selectedEntry))
                {
                    return null;
                }

                return selectedEntry.EngineType;
            }
        }

        public string SelectedKey
        {
            get
            {
                if (treeController.SelectedObjects.Length < 1 || !(treeController.SelectedObjects[0] is HashiCorpVaultVersionModel selectedEntry))
                {
                    return string.Empty;
                }
                // A leaf's Name is a dictionary key returned by ListVersions for its secret, as
                // built in LoadVersions.
                return selectedEntry.Name;
            }
        }

        public string SelectedSecretPath
        {
            get
            {
                if (treeController.SelectedObjects.Length < 1 || !(treeController.SelectedObjects[0] is HashiCorpVaultVersionModel selectedEntry) || pathDatas.Count < 1)
                {
                    return string.Empty;
                }

                // A leaf's Path is the path of the secret it was loaded from, not a path of its
                // own. For example, secret db inside folder apps/ gives leaves whose Path is
                // apps/db.
                return HashiCorpVaultManager.EnsureTraillingSlash(selectedEntry.Path);
            }
        }

        public string SelectedValue
        {
            get
            {
                if (treeController.SelectedObjects.Length < 1 || !(treeController.SelectedObjects[0] is HashiCorpVaultVersionModel selectedEntry))
                {
                    return string.Empty;
                }                

                // This is the text form of the dictionary value, produced by ToString in
                // LoadVersions.
                return selectedEntry.Value;
            }
        }

        public string SelectedVersionPath
        {
            get
            {
                if (treeController.SelectedObjects.Length < 1 || !(treeController.SelectedObjects[0] is HashiCorpVaultVersionModel selectedEntry) || pathDatas.Count < 1)
                {
                    return string.Empty;
                }

                // Gives the same result as SelectedSecretPath, because both read the leaf's Path.
                return HashiCorpVaultManager.EnsureTraillingSlash(selectedEntry.Path);
            }
        }

        public SelectHashiCorpVaultEntryView View
        {
            get
            {
                // Hides the base View with a typed one; the cast throws InvalidCastException if
                // the loaded view is of another type.
                return (SelectHashiCorpVaultEntryView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Image = ImageResources.DashboardHashiCorpVaultLarge;
            hvHeader.Title = BusinessResources.CredentialResolverConnectionType_HashiCorpVault;

            // Children are only ever loaded from this delegate's ShouldExpandItem, so without it
            // no node would get children.
            ovEntryList.Delegate = new OutlineViewDelegate();

            expandAllButton.Title = UIResources.lblExpandAll;
            expandAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            expandAllButton.BezelStyle = NSBezelStyle.Rounded;
            // RegisterEventHandler receives both the subscribe and the unsubscribe action, so the
            // handler can be removed as well as attached; all three buttons use this pattern.
            EventSubscriptionHandler.RegisterEventHandler(ExpandAll, eventHandler => expandAllButton.Activated += eventHandler, eventHandler => expandAllButton.Activated -= eventHandler);

            refreshButton.Title = UIResources.lblRefresh;
            refreshButton.SetButtonType(NSButtonType.MomentaryPushIn);
            refreshButton.BezelStyle = NSBezelStyle.Rounded;
            EventSubscriptionHandler.RegisterEventHandler(Refresh, eventHandler => refreshButton.Activated += eventHandler, eventHandler => refreshButton.Activated -= eventHandler);

            collapseAllButton.Title = UIResources.lblCollapseAll;
            collapseAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            collapseAllButton.BezelStyle = NSBezelStyle.Rounded;
            EventSubscriptionHandler.RegisterEventHandler(CollapseAll, eventHandler => collapseAllButton.Activated += eventHandler, eventHandler => collapseAllButton.Activated -= eventHandler);

            
            // The Initial option makes SelectionChanged run once right away, so OK starts disabled
            // while the tree is still empty; after that it runs on every selection change.
            ObservingHandler.StartObserving(treeController, "selectionIndexPaths", NSKeyValueObservingOptions.Initial, SelectionChanged);

            // LoadEngines must run before Content is set, because Content is copied from the list
            // it fills. If listing fails, the dialog is closed with Cancel and Content becomes an
            // empty array.
            LoadEngines();
            treeController.Content = NSArray.FromNSObjects(hashiCorpVaultEngines.ToArray());
        }

        private void CollapseAll(object sender, EventArgs e)
        {
            ovEntryList.CollapseAll();
        }

        private void ExpandAll(object sender, EventArgs e)
        {
            ovEntryList.ExpandAll();
        }

        /// <summary>
        /// Both lists are rebuilt from a fresh ListEngines call. Each kept dictionary key becomes
        /// an engine node's name, and that engine's LoadChildren later passes the name as
        /// mountPoint.
        /// </summary>
        private void LoadEngines(bool savePath = true)
        {
            hashiCorpVaultEngines.Clear();
            pathDatas.Clear();

            VaultSharp.V1.Commons.Secret<Dictionary<string, SecretsEngine>> result = HashiCorpVaultManager.ListEngines();

            // A null response or null data closes the dialog with Cancel and returns before the
            // root PathData is added.
            if (result?.Data == null)
            {
                DialogHost.Close(System.Windows.Forms.DialogResult.Cancel);
                return;
            }

            // Engines of any type other than KeyValueV1 or KeyValueV2 are skipped. For example, a
            // KeyValueV2 engine and an engine of another type give one node.
            // GetKeyValueEngineVersion supplies the HashiCorpVaultEngineType that later listings
            // receive.
            foreach (KeyValuePair<string, SecretsEngine> pair in result.Data.Where((e) => e.Value.Type == SecretsEngineType.KeyValueV1 || e.Value.Type == SecretsEngineType.KeyValueV2))
            {
                hashiCorpVaultEngines.Add(new HashiCorpVaultEngineModel(pair.Key, HashiCorpVaultManager.GetKeyValueEngineVersion(pair.Value), this));
            }
            
            if (savePath)
            {
                pathDatas.Add(new PathData(UIResources.lblEngines, string.Empty, HashiCorpVaultEntityType.Folder, null));
            }
        }

        /// <summary>
        /// Lists one level under path in the given mount and wraps each key as a node. Engine nodes
        /// call it with an empty path and folder nodes with their own path. It returns null when
        /// the response or its data is null; ToArray in the caller then throws, and that caller's
        /// catch block logs the error.
        /// </summary>
        private List<Container> LoadSecrets(string path, string mountPoint, HashiCorpVaultEngineType engineType, SelectHashiCorpVaultEntryViewController controller, bool savePath = true)
        {
            List<Container> entries = new List<Container>();

            VaultSharp.V1.Commons.Secret<VaultSharp.V1.Commons.ListInfo> result = HashiCorpVaultManager.ListSecrets(path, mountPoint, engineType);

            if (result?.Data == null)
            {
                return null;
            }

            foreach (string entry in result.Data.Keys)
            {
                // A key ending in '/' is a sub-folder. The child path is the parent path plus the
                // key, so root key apps/ gives apps/, and key db under it gives apps/db. That
                // trailing slash also picks the folder icon in Container.
                if (entry.EndsWith("/"))
                {
                    entries.Add(new HashiCorpVaultSecretFolderModel(entry, path + entry, engineType, mountPoint, controller));
                }
                else
                {
                    entries.Add(new HashiCorpVaultSecretModel(entry, path + entry, engineType, mountPoint, controller));
                }
            }

            return entries;
        }

        /// <summary>
        /// Turns each key/value pair that ListVersions returns for one secret into a leaf. Every
        /// leaf keeps the secret's path, mount point and engine type, so the Selected... properties
        /// can report them. Returns null when ListVersions returns null.
        /// </summary>
        private List<HashiCorpVaultVersionModel> LoadVersions(string path, string mountPoint, HashiCorpVaultEngineType engineType, bool savePath = true)
        {
            List<HashiCorpVaultVersionModel> entries = new List<HashiCorpVaultVersionModel>();
            IDictionary<string, object> result = HashiCorpVaultManager.ListVersions(path, mountPoint, engineType);

            if (result == null)
            {
                return null;
            }

            foreach (KeyValuePair<string, object> entry in result)
            {
                // For example, a secret with keys user and pass gives two leaves named user and
                // pass, each holding its value as text.
                entries.Add(new HashiCorpVaultVersionModel(entry.Key, entry.Value.ToString(), path, mountPoint, engineType));
            }

            return entries;
        }

        /// <summary>
        /// Replaces the tree content with new, unloaded engine models, so every folder and secret
        /// is fetched again on its next expansion.
        /// </summary>
        private void Refresh(object sender, EventArgs e)
        {
            LoadEngines();
            treeController.Content = NSArray.FromNSObjects(hashiCorpVaultEngines.ToArray());
        }

        private void SelectionChanged() => SetControlsState();

        /// <summary>
        /// OK is enabled only when exactly one row is selected and it is a version leaf. Selecting
        /// an engine, folder or secret, several rows, or nothing disables it. This matches the
        /// Selected... properties, which read only the first selected object.
        /// </summary>
        private void SetControlsState()
        {
            if (treeController.SelectedObjects.Length == 1 && treeController.SelectedObjects[0] is HashiCorpVaultVersionModel)
            {
                DialogHost.OKButton.Enabled = true;
            }
            else
            {
                DialogHost.OKButton.Enabled = false;
            }
        }

        /// <summary>
        /// These outlets are connected from the nib and released by ReleaseDesignerOutlets.
        /// </summary>
        [Outlet]
        private NSArrayController arrayController { get; set; }

        [Outlet]
        private Client.HeaderView hvHeader { get; set; }

        [Outlet]
        private NSOutlineView ovEntryList { get; set; }

        [Outlet]
        private NSOutlineView ovEntryTree { get; set; }

        [Outlet]
        private NSTreeController treeController { get; set; }

        /// <summary>
        /// A double-click confirms the dialog only when OK is already enabled and ClickedRow is not
        /// negative. A double-click on empty space gives -1 and is ignored.
        /// </summary>
        [Action("ovEntryListDoubleClick:")]
        private void ovEntryListDoubleClick(NSObject sender)
        {
            if (DialogHost.OKButton.Enabled)
            {
                if (ovEntryList.ClickedRow < 0)
                {
                    return;
                }

                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            }
        }

        /// <summary>
        /// Each outlet that is set is disposed and then set to null, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (arrayController != null)
            {
                arrayController.Dispose();
                arrayController = null;
            }

            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (ovEntryTree != null)
            {
                ovEntryTree.Dispose();
                ovEntryTree = null;
            }

            if (treeController != null)
            {
                treeController.Dispose();
                treeController = null;
            }
            if (ovEntryList != null)
            {
                ovEntryList.Dispose();
                ovEntryList = null;
            }
        }

        /// <summary>
        /// Base for folder and secret nodes. The controller argument is stored by this
        /// constructor and exposed as Controller.
        /// </summary>
        private abstract class Container : NSObject
        {
            private readonly NSImage image;
            /// <summary>
            /// This is never changed, so Leaf is false for every folder and secret node, unlike
            /// HashiCorpVaultVersionModel.
            /// </summary>
            private readonly bool leaf = false;
            private readonly string name;
            private readonly string path;
            private SelectHashiCorpVaultEntryViewController controller;
            private HashiCorpVaultEngineType engineType;
            private bool loading = false;
            private string mountPoint;
            /// <summary>
            /// MountPoint is set through its property, which raises change notifications, while the
            /// other values go straight to fields.
            /// </summary>
            public Container(string name, string path, HashiCorpVaultEngineType engineType, string mountPoint, SelectHashiCorpVaultEntryViewController controller)
            {
                this.name = name;
                this.path = path;
                this.engineType = engineType;
                MountPoint = mountPoint;
                this.controller = controller;
                // The icon is chosen once from the path's trailing slash: folder paths get the
                // folder icon and secret paths get the document icon.
                if (this.path.EndsWith("/"))
                {
                    image = ImageResources.RibbonFolderSmall;
                }
                else
                {
                    image = ImageResources.RibbonDocumentSmall;
                }
            }

            [Export("controller")]
            public SelectHashiCorpVaultEntryViewController Controller
            {
                get
                {
                    return controller;
                }
                set
                {
                    // The WillChangeValue and DidChangeValue pair notifies key-value observers of
                    // 'controller'. Setters without the pair, such as EngineType, change the value
                    // without any notification.
                    WillChangeValue("controller");
                    controller = value;
                    DidChangeValue("controller");
                }
            }

            /// <summary>
            /// This property is not exported and raises no notification; C# code reads it when
            /// listing children.
            /// </summary>
            public HashiCorpVaultEngineType EngineType
            {
                get
                {
                    return engineType;
                }
                set
                {
                    engineType = value;
                }
            }

            [Export("image")]
            public NSImage Image
            {
                get
                {
                    return image;
                }
            }

            [Export("leaf")]
            public bool Leaf
            {
                get
                {
                    return leaf;
                }
            }

            /// <summary>
            /// The subclasses set this to true and back to false around each LoadChildren call.
            /// </summary>
            [Export("loading")]
            public bool Loading
            {
                get
                {
                    return loading;
                }
                set
                {
                    WillChangeValue("loading");
                    loading = value;
                    DidChangeValue("loading");
                }
            }

            [Export("mountPoint")]
            public string MountPoint
            {
                get
                {
                    return mountPoint;
                }
                set
                {
                    WillChangeValue("mountPoint");
                    mountPoint = value;
                    DidChangeValue("mountPoint");
                }
            }

            [Export("name")]
            public string Name
            {
                get
                {
                    return name;
                }
            }

            /// <summary>
            /// Unlike Name, this is not exported. It holds the full path within the mount and is
            /// used as the listing path for children.
            /// </summary>
            public string Path
            {
                get
                {
                    return path;
                }
            }
        }

        /// <summary>
        /// Root node for one engine. Its Name is the engine's key from ListEngines and serves as
        /// the mount point when its secrets are listed; Path is always empty.
        /// </summary>
        private class HashiCorpVaultEngineModel : NSObject
        {
            private readonly SelectHashiCorpVaultEntryViewController controller;
            private readonly NSImage image;
            private readonly string name;
            private readonly string path;
            /// <summary>
            /// Stays null until a load succeeds, so Count reports 0 and Children returns null
            /// before that.
            /// </summary>
            private SelectHashiCorpVaultEntryViewController.Container[] children;
            private HashiCorpVaultEngineType engineType;
            private readonly bool leaf = false;
            private bool isLoaded = false;
            private bool loading = false;

            public HashiCorpVaultEngineModel(string name, HashiCorpVaultEngineType engineType, SelectHashiCorpVaultEntryViewController controller)
            {
                path = string.Empty;
                this.name = name;
                this.engineType = engineType;
                this.controller = controller;
                image = ImageResources.RibbonPlayListSmall;
            }

            [Export("children")]
            public Container[] Children
            {
                get
                {
                    return children;
                }
            }

            [Export("count")]
            public int Count
            {
                get
                {
                    if (children == null)
                    {
                        return 0;
                    }

                    return children.Length;
                }
            }

            public HashiCorpVaultEngineType EngineType
            {
                get
                {
                    return engineType;
                }
                set
                {
                    engineType = value;
                }
            }

            [Export("image")]
            public NSImage Image
            {
                get
                {
                    return image;
                }
            }

            public bool IsLoaded
            {
                get
                {
                    return isLoaded;
                }
            }

            [Export("leaf")]
            public bool Leaf
            {
                get
                {
                    return leaf;
                }
            }

            [Export("loading")]
            public bool Loading
            {
                get
                {
                    return loading;
                }
                set
                {
                    WillChangeValue("loading");
                    loading = value;
                    DidChangeValue("loading");
                }
            }

            [Export("name")]
            public string Name
            {
                get
                {
                    return name;
                }
            }

            public string Path
            {
                get
                {
                    return path;
                }
            }

            /// <summary>
            /// Cocoa calls this class method to learn that 'children' depends on 'loading'.
            /// Toggling Loading in LoadChildren therefore makes observers of children read it again
            /// after the load.
            /// </summary>
            [Export("keyPathsForValuesAffectingChildren")]
            public static NSSet KeyPathForValuesAffectingChildren()
            {
                return new NSSet("loading");
            }

            /// <summary>
            /// isLoaded is set once LoadChildren returns, whether or not it caught an error, so
            /// ShouldExpandItem will not load this engine again. Refresh replaces it with a new
            /// engine model, which will load again.
            /// </summary>
            public void Reload()
            {
                LoadChildren();
                isLoaded = true;
            }

            /// <summary>
            /// Lists the engine's top level, using an empty path and this engine's name as the
            /// mount point. On an exception the error is logged, and children keep their previous
            /// value, which is null on the first attempt.
            /// </summary>
            private void LoadChildren()
            {
                try
                {
                    ThreadManager.Invoke(() => Loading = true);
                    children = controller.LoadSecrets(string.Empty, name, engineType, controller).ToArray();
                }
                catch (Exception ex)
                {
                    ThreadManager.Invoke(() =>
                    {
                        LogManager.LogSilentErrorWithoutErrorHandling(ex);
                    });
                }
                finally
                {
                    ThreadManager.Invoke(() => Loading = false);
                }
            }
        }

        /// <summary>
        /// Folder node: its children are the next level of folders and secrets under its path,
        /// loaded through LoadSecrets on first expansion.
        /// </summary>
        private class HashiCorpVaultSecretFolderModel : SelectHashiCorpVaultEntryViewController.Container
        {
            private SelectHashiCorpVaultEntryViewController.Container[] children;
            private bool childrenAreLoaded = false;
            public HashiCorpVaultSecretFolderModel(string name, string path, HashiCorpVaultEngineType engineType, string mountPoint, SelectHashiCorpVaultEntryViewController controller) : base(name, path, engineType, mountPoint, controller)
            {
            }

            [Export("children")]
            public Container[] Children
            {
                get
                {
                    return children;
                }
                set
                {
                    children = value;
                }
            }

            public bool ChildrenAreLoaded
            {
                get
                {
                    return childrenAreLoaded;
                }
            }

            [Export("count")]
            public int Count
            {
                get
                {
                    if (children == null)
                    {
                        return 0;
                    }

                    return children.Length;
                }
            }

            /// <summary>
            /// childrenAreLoaded is set even when LoadChildren caught an error, so a folder is
            /// loaded at most once.
            /// </summary>
            public void Reload()
            {
                LoadChildren();
                childrenAreLoaded = true;
            }

            private void LoadChildren()
            {
                try
                {
                    ThreadManager.Invoke(() => Loading = true);
                    // The folder passes its own Path, for example apps/, so each child path
                    // becomes apps/ plus the child key.
                    children = Controller.LoadSecrets(Path, MountPoint, EngineType, Controller).ToArray();
                }
                catch (Exception ex)
                {
                    ThreadManager.Invoke(() =>
                    {
                        LogManager.LogSilentErrorWithoutErrorHandling(ex);
                    });
                }
                finally
                {
                    ThreadManager.Invoke(() => Loading = false);
                }
            }
        }
        /// <summary>
        /// Secret node: its children are leaves built from the secret's key/value pairs by
        /// LoadVersions.
        /// </summary>
        private class HashiCorpVaultSecretModel : SelectHashiCorpVaultEntryViewController.Container
        {
            private SelectHashiCorpVaultEntryViewController.HashiCorpVaultVersionModel[] children;
            private bool childrenAreLoaded = false;
            public HashiCorpVaultSecretModel(string name, string path, HashiCorpVaultEngineType engineType, string mountPoint, SelectHashiCorpVaultEntryViewController controller) : base(name, path, engineType, mountPoint, controller)
            {
            }

            [Export("children")]
            public HashiCorpVaultVersionModel[] Children
            {
                get
                {
                    return children;
                }
                set
                {
                    children = value;
                }
            }

            public bool ChildrenAreLoaded
            {
                get
                {
                    return childrenAreLoaded;
                }
            }

            [Export("count")]
            public int Count
            {
                get
                {
                    if (children == null)
                    {
                        return 0;
                    }

                    return children.Length;
                }
            }

            /// <summary>
            /// childrenAreLoaded is set even when LoadChildren caught an error, so a secret is
            /// loaded at most once.
            /// </summary>
            public void Reload()
            {
                LoadChildren();
                childrenAreLoaded = true;
            }

            private void LoadChildren()
            {
                try
                {
                    ThreadManager.Invoke(() => Loading = true);
                    // Controller comes from the Container base, which stores the controller
                    // passed to this class's constructor.
                    children = Controller.LoadVersions(Path, MountPoint, EngineType).ToArray();
                }
                catch (Exception ex)
                {
                    ThreadManager.Invoke(() =>
                    {
                        LogManager.LogSilentErrorWithoutErrorHandling(ex);
                    });
                }
                finally
                {
                    ThreadManager.Invoke(() => Loading = false);
                }
            }
        }

        /// <summary>
        /// Leaf for one key/value pair of a secret. Its Path and MountPoint are those of the secret
        /// it came from, Children is always empty and Count is 0, so nothing can be expanded below
        /// it.
        /// </summary>
        private class HashiCorpVaultVersionModel : NSObject
        {
            private readonly NSImage image;
            private readonly bool leaf = true;
            private readonly string name;
            private readonly string value;
            private HashiCorpVaultEngineType engineType;
            private readonly string mountPoint;
            private readonly string path;
            private bool loading = false;

            public HashiCorpVaultVersionModel(string name, string value, string path, string mountPoint, HashiCorpVaultEngineType engineType)
            {
                this.name = name;
                this.value = value;
                this.path = path;
                this.engineType = engineType;
                this.mountPoint = mountPoint;
                image = ImageResources.RibbonDocumentSmall;
            }

            [Export("children")]
            public HashiCorpVaultVersionModel[] Children => new HashiCorpVaultVersionModel[0];

            [Export("count")]
            public int Count => 0;

            public HashiCorpVaultEngineType EngineType
            {
                get
                {
                    return engineType;
                }
                set
                {
                    engineType = value;
                }
            }

            [Export("image")]
            public NSImage Image
            {
                get
                {
                    return image;
                }
            }

            [Export("leaf")]
            public bool Leaf
            {
                get
                {
                    return leaf;
                }
            }

            [Export("loading")]
            public bool Loading
            {
                get
                {
                    return loading;
                }
                set
                {
                    WillChangeValue("loading");
                    loading = value;
                    DidChangeValue("loading");
                }
            }

            [Export("mountPoint")]
            public string MountPoint
            {
                get
                {
                    return mountPoint;
                }
            }

            [Export("name")]
            public string Name
            {
                get
                {
                    return name;
                }
            }

            [Export("path")]
            public string Path
            {
                get
                {
                    return path;
                }
            }

            public string Value
            {
                get
                {
                    return value;
                }
            }
        }

        /// <summary>
        /// Loads children synchronously inside ShouldExpandItem, so the Vault call completes before
        /// expansion proceeds.
        /// </summary>
        private class OutlineViewDelegate : NSOutlineViewDelegate
        {
            public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
            {
                // An outline view backed by an NSTreeController passes NSTreeNode wrappers;
                // RepresentedObject is the model object, and the cast throws for any other item
                // type.
                NSTreeNode node = (NSTreeNode)item;
                // Each node instance loads only once. Version leaves and nodes that are already
                // loaded match no case and are left alone.
                switch (node.RepresentedObject)
                {
                    case HashiCorpVaultEngineModel engine:
                        if (!engine.IsLoaded)
                        {
                            engine.Reload();
                        }
                        break;

                    case HashiCorpVaultSecretModel asset:
                        if (!asset.ChildrenAreLoaded)
                        {
                            asset.Reload();
                        }
                        break;

                    case HashiCorpVaultSecretFolderModel folder:
                        if (!folder.ChildrenAreLoaded)
                        {
                            folder.Reload();
                        }
                        break;

                }

                // Expansion is always allowed, even when loading failed and the node has no
                // children.
                return true;
            }
        }

        /// <summary>
        /// Record of a path, mount point, entity type and optional engine type. The only instance
        /// created here is the root entry from LoadEngines, which has an empty mount point and no
        /// engine type.
        /// </summary>
        private class PathData
        {
            public HashiCorpVaultEngineType? EngineType { get; private set; }

            public PathData(string path, string mountPoint, HashiCorpVaultEntityType type, HashiCorpVaultEngineType? engineType)
            {
                Path = path;
                MountPoint = mountPoint;
                Type = type;
                EngineType = engineType;
            }

            public string MountPoint { get; private set; }

            public string Path { get; private set; }

            public HashiCorpVaultEntityType Type { get; private set; }
        }
    }
}
