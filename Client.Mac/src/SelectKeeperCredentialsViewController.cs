/*
 * Shows Keeper records as a folder tree in a selection dialog and keeps the one the user picks.
 * Records are fetched with the constructor's email and password when the view awakes or on
 * refresh, and stored in _accounts. They are filtered by the search string and rebuilt as NodeItem
 * trees under a Home node in the tree controller. Selecting a node enables OK only when its Uid
 * matches a fetched record; OK or a double-click then copies that record into
 * KeeperRecordCredentials. Handlers attached in AwakeFromNib are detached in Release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectKeeperCredentialsViewController")]
    public partial class SelectKeeperCredentialsViewController : BaseViewController
    {
        /// <summary>
        /// Credentials for the Keeper query in Load; they stay null when the controller is made
        /// through the handle or coder constructors.
        /// </summary>
        private readonly string _email;
        private readonly string _password;
        /// <summary>
        /// All records from the last successful fetch; while null, GetAccounts yields an empty
        /// array.
        /// </summary>
        private IKeeperRecord[] _accounts;
        private string _searchString;
        private IKeeperRecord _selectedCredentials;
        /// <summary>
        /// Built in code rather than loaded from the nib; configured in AwakeFromNib and handed out
        /// through AdditionalDialogControls.
        /// </summary>
        private NSButton _butCollapseAll = new NSButton();
        private NSButton _butExpandAll = new NSButton();
        
        public SelectKeeperCredentialsViewController(nint handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectKeeperCredentialsViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named by the Resources entry from the main bundle; the credentials are
        /// only stored here and are first used when AwakeFromNib calls Load.
        /// </summary>
        public SelectKeeperCredentialsViewController(string email, string password)
            : base(Resources.SelectKeeperCredentialsViewController, NSBundle.MainBundle)
        {
            _password = password;
            _email = email;
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get { return new[]{_butExpandAll, _butCollapseAll}; } 
        }

        public IKeeperRecord KeeperRecordCredentials
        {
            get { return _selectedCredentials; }
            private set 
            { 
                _selectedCredentials = value;
            }
        }
            
        /// <summary>
        /// Typed access to the root view; the cast throws if the root view is of another class.
        /// </summary>
        public new SelectKeeperCredentialsView View => (SelectKeeperCredentialsView)base.View;

        private void _butCollapseAll_Click(object sender, EventArgs e)
        {
            if (_ovCredentialList != null)
            {
                _ovCredentialList.CollapseAll();
            }
        }
            
        private void _butExpandAll_Click(object sender, EventArgs e)
        {
            if (_ovCredentialList != null)
            {
                _ovCredentialList.ExpandAll();
            }
        }

        /// <summary>
        /// Exported under the key searchString so key-value coding and bindings can set it; the
        /// Will/DidChangeValue pair notifies observers of that key, and every change rebuilds the
        /// tree with the new filter.
        /// </summary>
        [Export("searchString")]
        private string SearchString
        {
            get { return _searchString; }
            set 
            {
                WillChangeValue("searchString");
                _searchString = value;
                DidChangeValue("searchString");

                ReloadList();
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from GetAccounts: records without a folder UID become top-level
        /// leaves, the others are hung under folder nodes built from the last path segment up to
        /// the first, and all top-level nodes end up under one Home node.
        /// </summary>
        private void ReloadList()
        {
            // Resetting the content first drops the previous tree, so repeated reloads do not
            // stack several Home nodes.
            _tcCredTree.Content = new NSMutableArray();

            var currentNode = new List<NodeItem>();
            var accounts = GetAccounts();
            if (accounts.Length > 0)
            {
                foreach (var credential in accounts)
                {
                    if (string.IsNullOrWhiteSpace(credential.Folder?.FolderUid))
                    {
                        currentNode.Add(new NodeItem(credential.Title, credential.Uid));
                        continue;
                    }

                    // Example: folder name "Work/Servers" gives ["Work", "Servers"]; the loop
                    // handles "Servers" first, attaches the record to it, then attaches that
                    // folder to "Work".
                    var paths = credential.Folder.Name.Split('/');

                    var lastNode = new NodeItem(credential.Title, credential.Uid);
                    // Walking from the deepest segment to the root keeps lastNode as the finished
                    // subtree that must be attached to the current segment's folder.
                    for (var i = paths.GetUpperBound(0); i >= 0; --i)
                    {
                        var gotPath = false;
                        NodeItem node = null;
                        foreach (var nodePath in currentNode)
                        {
                            var folderNode = nodePath;
                            // Folders are matched by name alone, first among the top-level nodes
                            // and then anywhere inside each top-level subtree via GetNode; when
                            // currentNode is empty the loop does not run and a new folder is made.
                            var foundNode = currentNode.FirstOrDefault(x => x.TreeName == paths[i]) ?? folderNode.GetNode(paths[i]);
                            if (foundNode != null)
                            {
                                node = foundNode;
                                break;
                            }
                        }
                        // gotPath marks this segment's folder as newly made; it is reset for every
                        // segment, so only the value for the root segment matters below.
                        if (node == null)
                        {
                            gotPath = true;
                            node = new NodeItem(paths[i]);
                        }

                        // AddNode ignores a child whose name and UID are already present, so two
                        // records with the same title in the same folder both show.
                        node.AddNode(lastNode);
                        lastNode = node;

                        // Only a newly made root folder joins the top level; a found one is
                        // already somewhere in the tree, and adding it again would show it twice.
                        if (i == 0 && gotPath)
                        {
                            currentNode.Add(lastNode);
                        }
                    }
                }
            }

            // Home is built as a folder node, so it carries the same placeholder Uid as every
            // other folder.
            var homeNode = new NodeItem(UIResources.lblHome);
            foreach (var nodePath in currentNode)
            {
                homeNode.AddNode(nodePath);
            }

            _tcCredTree.AddObject(homeNode);
            _ovCredentialList.ExpandItem(homeNode);
        }

        /// <summary>
        /// Returns a new array on each call: empty before any fetch, every record when there is no
        /// search text, otherwise the records whose title contains the text ignoring case, e.g.
        /// search "SQL" keeps the title "prod-sql-01".
        /// </summary>
        private IKeeperRecord[] GetAccounts()
        {
            if (_accounts == null)
            {
                return new IKeeperRecord[0];
            }

            if (!string.IsNullOrEmpty(SearchString))
            {
                List<IKeeperRecord> retList = new List<IKeeperRecord>();

                foreach (var credential in _accounts)
                {
                    if (credential.Title.ToLower().Contains(SearchString.ToLower()))
                    {
                        retList.Add(credential);
                    }
                }
                
                return retList.ToArray();
            }
            
            return _accounts.ToArray();
        }

        /// <summary>
        /// Uses the default login type; a thrown error and a null record set show the same
        /// connection-failed message, and only a non-null set triggers ReloadList.
        /// </summary>
        private void Load()
        {
            try
            {
                // Any failure is logged and reported; _accounts then keeps its earlier value.
                _accounts = KeeperManager.GetAccounts(KeeperLoginType.Default, _email, this._password, false, null).records;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                Kernel.UIService.ShowErrorMessage(MsgResources.ConnectionFailed, false);
                return;
            }

            if (_accounts != null)
            {
                ReloadList();
            }
            else
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ConnectionFailed, false);
            }
        }

        [Action("butRefresh_Click:")]
        private void _butRefresh_Click(NSObject sender)
        {
            Load();
        }

        /// <summary>
        /// Closes the dialog with OK only when SaveData accepts the clicked selection; otherwise
        /// the double-click has no effect.
        /// </summary>
        private void _ovCredentialList_DoubleClick(object sender, EventArgs e)
        {
            if (SaveData())
            {
                this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            }
        }

        /// <summary>
        /// Accepts the first selected node only when it is a NodeItem whose Uid equals a fetched
        /// record's Uid, then stores that record; in every other case it returns false and leaves
        /// KeeperRecordCredentials unchanged.
        /// </summary>
        private bool SaveData()
        {
            if (_tcCredTree.SelectedObjects.Length == 0)
            {
                return false;
            }

            var selectedNode = _tcCredTree.SelectedObjects[0] as NodeItem;
            if (selectedNode == null)
            {
                return false;
            }

            var record = this._accounts.FirstOrDefault(x => x.Uid == selectedNode.Uid);
            if (record == null)
            {
                return false;
            }

            this.KeeperRecordCredentials = record;
            return true;
        }

        /// <summary>
        /// The base check runs first; OK still fails afterwards unless SaveData finds a record for
        /// the selection.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            return this.SaveData();
        }

        /// <summary>
        /// Outlets are connected by the time this runs, which Load and ReloadList need because they
        /// use the tree controller and outline view.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
                
            _hvHeader.Image = Managers.ImageResources.CredentialKeeperLarge;
            _hvHeader.Title = BusinessResources.CredentialResolverConnectionType_KeeperEnterprise;
            _butExpandAll.Title = UIResources.butExpandAll;
            _butExpandAll.BezelStyle = NSBezelStyle.Rounded;
            _butExpandAll.Bordered = true;
            _butExpandAll.Font = NSFont.SystemFontOfSize(13);
            _butExpandAll.SetButtonType(NSButtonType.MomentaryPushIn);
                
            _butExpandAll.Activated += _butExpandAll_Click;

            _butCollapseAll.Title = UIResources.butCollapseAll;
            _butCollapseAll.BezelStyle = NSBezelStyle.Rounded;
            _butCollapseAll.Bordered = true;
            _butCollapseAll.Font = NSFont.SystemFontOfSize(13);
            _butCollapseAll.SetButtonType(NSButtonType.MomentaryPushIn);
                
            _butCollapseAll.Activated += _butCollapseAll_Click;

            // Fetching here fills the tree before the selection observer is attached and before
            // everything is expanded.
            Load();
            
            this.ObservingHandler.StartObserving(_tcCredTree, "selectedObjects", NSKeyValueObservingOptions.New,
                OnSelectedObjectsChange);

            _ovCredentialList.DoubleClick += _ovCredentialList_DoubleClick;
            _ovCredentialList.ExpandAll();
        }

        /// <summary>
        /// Keeps the OK button in step with the selection: enabled for a node whose Uid matches a
        /// fetched record, disabled otherwise; with no selection or a non-NodeItem selection the
        /// button is left as it was.
        /// </summary>
        private void OnSelectedObjectsChange(string observedKeyPath, NSObject subject, NSDictionary changes)
        {
            if (_tcCredTree.SelectedObjects.Length == 0)
            {
                return;
            }

            var selectedNode = _tcCredTree.SelectedObjects[0] as NodeItem;
            if (selectedNode == null)
            {
                return;
            }

            var vaultValue = _accounts.FirstOrDefault(x => x.Uid == selectedNode.Uid);

            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Enabled = vaultValue != null;
            }
        }
        
        /// <summary>
        /// Handlers are detached only when the base release succeeds; a false result returns early
        /// and leaves them attached.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            _ovCredentialList.DoubleClick -= _ovCredentialList_DoubleClick;
            _butCollapseAll.Activated -= _butCollapseAll_Click;
            _butExpandAll.Activated -= _butExpandAll_Click;

            return true;
        }
    }
}
