/*
 * Shows a dialog page where the user picks a KeePass entry from a tree or, when the settings
 * allow, types custom credentials on a separate tab. Accounts come from the settings' preloaded
 * list or are read directly. LoadAccountList narrows them once with the settings filter, and they
 * are then rebuilt into a tree of TreeControllerNode objects split on backslashes, with the search
 * text applied at each rebuild. Key-value observing links the pieces: setting the search text
 * rebuilds the tree, and changes to the tab or to the tree selection enable or disable the host's
 * OK button. The chosen account is recorded on double-click or in OnBeforeOKClick.
 */
using AppKit;
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.Utils;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;
using MarkdownSharp;
using Foundation;
using AppKit;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectKeePassCredentialsViewController")]
    public class SelectKeePassCredentialsViewController : BaseViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public SelectKeePassCredentialsViewController(nint handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public SelectKeePassCredentialsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Only this constructor stores settings; the native-handle and coder constructors leave
        /// _settings null. The view is loaded from the nib of the same name in the main bundle.
        /// </summary>
        public SelectKeePassCredentialsViewController(KeePassSettings settings) : base("SelectKeePassCredentialsViewController", NSBundle.MainBundle)
        {
            _settings = settings;
        }

        #endregion

        #region Properties
        private readonly KeePassSettings _settings;
        private NSTabViewItem _checkoutTabItem = null;
        /// <summary>
        /// Holds the accounts left after LoadAccountList's settings filter; each tree rebuild
        /// applies the search text on top of this array without changing it.
        /// </summary>
        private KeePassAccount[] _filteredAccounts = null;
        private string _customUserName;
        private string _customDomain;
        private string _customPassword;
        private string _searchFilter;
        private readonly NSButton _butExpandAll = new NSButton();
        private readonly NSButton _butCollapseAll = new NSButton();
        private KeePassAccount _selectedAccount = null;

        /// <summary>
        /// Hands the dialog host the expand and collapse buttons, which are created in the field
        /// initializers and styled and wired in AwakeFromNib.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
            => new NSControl[] { _butExpandAll, _butCollapseAll };

        public KeePassAccount SelectedAccount
        {
            get { return _selectedAccount; }
            private set { _selectedAccount = value; }
        }

        /// <summary>
        /// Hides the base View with a cast to the concrete view type, so it throws if the loaded
        /// view is of another type.
        /// </summary>
        public new SelectKeePassCredentialsView View => (SelectKeePassCredentialsView)base.View;

        #region UI Variables

        // Instance variables accessed throughout. Observer pattern used to check state of these vars. Don't Access directly, use public properties below. :) 
        [Export("searchFilter")]

        private string SearchFilter
        {
            get
            {
                return _searchFilter;
            }
            // The setter brackets the assignment with WillChangeValue and DidChangeValue for
            // "searchFilter", which fires the observer registered in AwakeFromNib, and that
            // observer rebuilds the tree.
            set
            {
                WillChangeValue("searchFilter");
                _searchFilter = value;
                DidChangeValue("searchFilter");
            }
        }
        // Binded value for username
        [Export("userName")]

        private string CustomUserName
        {
            get
            {
                return _customUserName;
            }
            set
            {
                WillChangeValue("userName");
                _customUserName = value;
                DidChangeValue("userName");
            }
        }

        // Binded value for domain
        [Export("domain")]
        private string CustomDomain
        {
            get
            {
                return _customDomain;
            }
            set
            {
                WillChangeValue("domain");
                _customDomain = value;
                DidChangeValue("domain");
            }
        }

        // Binded value for password
        [Export("password")]

        private string CustomPassword
        {
            get
            {
                return _customPassword;
            }
            set
            {
                WillChangeValue("password");
                _customPassword = value;
                DidChangeValue("password");
            }
        }

        // Binded value for checkout tab item
        [Export("currentTab")]

        private NSTabViewItem CheckoutTabItem
        {
            get
            {
                return _checkoutTabItem;
            }
            // Reached through the binding to the tab view's selectedTabViewItem, so every tab
            // switch runs _tabViewItem_Changed after the notification to update the OK button.
            set
            {
                WillChangeValue("currentTab");
                _checkoutTabItem = value;
                DidChangeValue("currentTab");
                _tabViewItem_Changed();
            }
        }

        #region Properties

        /// <summary>
        /// Always false once AwakeFromNib has removed the custom tab, because that tab can then
        /// never be the selected one.
        /// </summary>
        public bool IsCustomCredentials => tabVKeePass.Selected == tabCustom;

        /// <summary>
        /// Returns null unless the custom tab is selected; otherwise it builds a new object from
        /// the values last pushed in through the bindings.
        /// </summary>
        public CredentialInfo CustomCredentials
        {
            get
            {
                if (!IsCustomCredentials)
                {
                    return null;
                }

                return new CredentialInfo()
                {
                    UserName = CustomUserName,
                    Domain = CustomDomain,
                    Password = CustomPassword,
                };
            }
        }

        /// <summary>
        /// Returns the tree controller's first selected object, or null when nothing is selected or
        /// that object is not a TreeControllerNode. Group nodes are returned too, so callers check
        /// KeePassAccount to tell a leaf.
        /// </summary>
        private TreeControllerNode SelectedNode
        {
            get
            {
                var result = tcKeePassEntries.SelectedObjects;
                if (result.Length == 0)
                {
                    return null;
                }

                return result[0] as TreeControllerNode;
            }
        }

        #endregion
        #endregion 
        #endregion

        #region Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Title = UIResources.lblKeePass;
            hvHeader.Image = ImageResources.CredentialKeepassLarge;

            // Setting bindings using internal variables defined above instead of GUI variables.
            tabVKeePass.Bind("selectedTabViewItem", this, "currentTab", null);
            // The tab binding just above makes each tab switch go through the CheckoutTabItem
            // setter. Accounts are loaded and the tree built here, before the observers below are
            // registered.
            RefreshAccountList();
            // Observer pattern used to monitor state.
            ObservingHandler.StartObserving(this, "searchFilter", NSKeyValueObservingOptions.New, () =>
            {
                RefreshAccounts();
            });
            // The Initial option runs the callback at once as well as on each later selection
            // change, so the OK button state is set from the start.
            ObservingHandler.StartObserving(tcKeePassEntries, "selectedObjects", NSKeyValueObservingOptions.Initial, () =>
            {
                _tcKeePassEntries_SelectedObjects_Changed();
            }
            );
            // Both buttons returned by AdditionalDialogControls are set up here as rounded
            // momentary push buttons in the system font.
            _butExpandAll.Title = UIResources.butExpandAll;
            _butExpandAll.BezelStyle = NSBezelStyle.Rounded;
            _butExpandAll.Bordered = true;
            _butExpandAll.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _butExpandAll.SetButtonType(NSButtonType.MomentaryPushIn);
            _butExpandAll.Activated += (sa, ea) =>
            {
                // The outlet is checked because the buttons live outside the view and could be
                // clicked after the outlets are released.
                if (ovKeePassList != null)
                {
                    ovKeePassList.ExpandAll();
                }
            };

            _butCollapseAll.Title = UIResources.butCollapseAll;
            _butCollapseAll.BezelStyle = NSBezelStyle.Rounded;
            _butCollapseAll.Bordered = true;
            _butCollapseAll.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _butCollapseAll.SetButtonType(NSButtonType.MomentaryPushIn);
            _butCollapseAll.Activated += (sa, ea) =>
            {
                if (ovKeePassList != null)
                {
                    ovKeePassList.CollapseAll();
                }
            };

            // Double-clicking a leaf records its account and closes the dialog with OK straight
            // away; double-clicking a group folder or an empty row does nothing.
            ovKeePassList.DoubleClick += (sa, ea) =>
            {
                if (SelectedNode == null || SelectedNode.KeePassAccount == null)
                {
                    return;
                }
                SelectedAccount = SelectedNode.KeePassAccount;
                DialogHost.Close(DialogResult.OK);
            };

            // ContinuouslyUpdatesValue pushes each keystroke into CustomPassword instead of
            // waiting for editing to end.
            pvPassword.TextField.Bind("value", this, "password", new NSObjectExtensions.BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            });

            // With no settings, or when custom credentials are not allowed, the custom tab is
            // removed so only the KeePass list is offered.
            if (_settings == null || !_settings.AllowCustomCredentials)
            {
                tabVKeePass.Remove(tabCustom);
            }

            // Run once more after the possible tab removal so the OK button matches the tab now
            // shown.
            _tabViewItem_Changed();
        }

        /// <summary>
        /// Returns false if the base check fails. With a KeePass leaf selected it records that
        /// account and accepts, whichever tab is showing; with no leaf selected it accepts only on
        /// the custom tab.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (SelectedNode == null || SelectedNode.KeePassAccount == null)
            {
                return IsCustomCredentials;
            }

            SelectedAccount = SelectedNode.KeePassAccount;
            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the tree controller content from _filteredAccounts and returns the new root, or
        /// null when nothing is loaded or nothing matches. The search is a case-insensitive
        /// substring match on the full backslash path. Example: with accounts "Db\Servers\Web" and
        /// "Db\Servers\Sql", the root is "Db", holding one group "Servers" with two leaves.
        /// </summary>
        private TreeControllerNode GenerateTcKeePassEntries()
        {
            // The tree controller is cleared first, so with no loaded accounts the tree is left
            // empty.
            tcKeePassEntries.Content = new NSMutableArray();
            if (ArrayUtils.IsNullOrEmpty(_filteredAccounts))
            {
                return null;
            }


            tcKeePassEntries.Content = new NSMutableArray();

            KeePassAccount[] filtered;

            if (string.IsNullOrEmpty(SearchFilter))
            {
                filtered = _filteredAccounts;
            }
            else
            {
                filtered = _filteredAccounts.Where(a => a.Name.ToUpper().Contains(_searchFilter.ToUpper())).ToArray();
            }

            if (filtered.Length == 0)
            {
                return null;
            }

            // A single root is named after the first segment of the first matching account, and
            // every account then has its own first segment dropped and the rest placed under this
            // root. A name without a backslash leaves nothing after Skip(1), so AddNode gets an
            // empty array and that account is not shown.
            var root = new TreeControllerNode(filtered[0].Name.Split('\\')[0]);

            foreach (var account in filtered)
            {
                var connectionNameArr = account.Name.Split('\\').Skip(1).ToList();
                root.AddNode(connectionNameArr.ToArray(), account);
            }

            tcKeePassEntries.AddObject(root);

            // Every rebuild ends with all groups expanded.
            ovKeePassList.ExpandAll();

            return root;
        }

        /// <summary>
        /// Reapplies only the search text to the list already loaded; this is what the searchFilter
        /// observer calls.
        /// </summary>
        private void RefreshAccounts()
        {
            GenerateTcKeePassEntries();
        }

        /// <summary>
        /// Reloads from the settings or the database and then rebuilds. It is called from
        /// AwakeFromNib and from the refresh button.
        /// </summary>
        private void RefreshAccountList()
        {
            LoadAccountList();
            GenerateTcKeePassEntries();
        }
        #endregion

        #region Event

        /// <summary>
        /// On the custom tab OK is always enabled; on the KeePass tab it is enabled only while a
        /// node with an account is selected.
        /// </summary>
        private void _tabViewItem_Changed()
        {
            if (tabVKeePass.Selected == tabCustom)
            {
                DialogHost.OKButton.Enabled = true;
            }
            else
            {
                if (DialogHost != null)
                {
                    DialogHost.OKButton.Enabled = (SelectedNode?.KeePassAccount != null);
                }
            }
        }

        /// <summary>
        /// Runs on each tree selection change. The DialogHost check skips the update while no host
        /// is attached.
        /// </summary>
        private void _tcKeePassEntries_SelectedObjects_Changed()
        {
            if (DialogHost != null)
            {
                DialogHost.OKButton.Enabled = (SelectedNode?.KeePassAccount != null);
            }
        }

        #endregion

        #region UI

        [Outlet]
        private HeaderView hvHeader { get; set; }

        [Outlet]
        private NSOutlineView ovKeePassList { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        [Outlet]
        private NSTabViewItem tabCustom { get; set; }

        [Outlet]
        private NSTabView tabVKeePass { get; set; }

        [Outlet]
        private NSTreeController tcKeePassEntries { get; set; }

        /// <summary>
        /// Unlike a search change, refresh reloads the account list from its source before
        /// rebuilding.
        /// </summary>
        [Action("butRefresh:")]
        private void _butRefresh_Action(Foundation.NSObject sender)
        {
            RefreshAccountList();
        }

        #endregion

        /// <summary>
        /// Disposes each designer outlet that is set and clears its reference.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (ovKeePassList != null)
            {
                ovKeePassList.Dispose();
                ovKeePassList = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (tabCustom != null)
            {
                tabCustom.Dispose();
                tabCustom = null;
            }

            if (tabVKeePass != null)
            {
                tabVKeePass.Dispose();
                tabVKeePass = null;
            }

            if (tcKeePassEntries != null)
            {
                tcKeePassEntries.Dispose();
                tcKeePassEntries = null;
            }
        }

        /// <summary>
        /// Fills _filteredAccounts. A preloaded list in the settings is used only if it has at
        /// least two entries; a null, empty or one-entry list falls back to
        /// KeePassManager.GetEntriesDirect. A non-empty settings filter then keeps only the
        /// accounts whose last path segment contains the expanded filter, ignoring case.
        /// </summary>
        private void LoadAccountList()
        {
            if (_settings.FilteredAccountList != null && _settings.FilteredAccountList.Length >= 2)
            {
                LogManager.LogDebug("_settings.FilteredAccountList != null", DebugLevel.Debug);
                _filteredAccounts = _settings.FilteredAccountList;
            }
            else
            {
                // Load from kdbx
                LogManager.LogDebug("_settings.FilteredAccountList == null", DebugLevel.Debug);
                _filteredAccounts = KeePassManager.GetEntriesDirect(_settings);
            }

            // When nothing is loaded, _filteredAccounts stays null or empty, and
            // GenerateTcKeePassEntries then leaves the tree empty.
            if (ArrayUtils.IsNullOrEmpty(_filteredAccounts))
            {
                return;
            }

            if (!string.IsNullOrEmpty(_settings.Filter))
            {
                LogManager.LogDebug("!string.IsNullOrEmpty(_settings.Filter)", DebugLevel.Debug);
                var filteredList = new List<KeePassAccount>();
                LogManager.LogDebug("_filteredAccounts.Length: " + _filteredAccounts.Length, DebugLevel.Debug);

                LogManager.LogDebug("_settings.FilterVariableExpanded: " + _settings.Filter, DebugLevel.Debug);

                foreach (var account in _filteredAccounts)
                {
                    // The settings filter is matched only against the last path segment, after
                    // lowercasing it. The filter is lowercased after its variables are expanded.
                    var split = account.Name.Split('\\');
                    var acctName = split[split.Length - 1];
                    LogManager.LogDebug("acctName.ToLower(): " + acctName.ToLower(), DebugLevel.Debug);

                    // Variables are expanded before lowercasing, once per account. Example: filter
                    // "web" keeps "Db\Servers\WebProd", whose last segment is "webprod", but drops
                    // "Db\Web\Sql", whose last segment is "sql".
                    if (acctName.ToLower().Contains(VariableManager.ExpandVariables(_settings.Filter).ToLower()))
                    {
                        LogManager.LogDebug("acctName.ToLower().Contains(VariableManager.ExpandVariables(_settings.FilterVariableExpanded.ToLower()))", DebugLevel.Debug);
                        filteredList.Add(account);
                    }
                }
                LogManager.LogDebug("filteredList.Count: " + filteredList.Count, DebugLevel.Debug);
                _filteredAccounts = filteredList.ToArray();
            }
        }
    }

    /// <summary>
    /// A tree node shown by the outline view through the tree controller, exposing name, children,
    /// count, image and leaf to key-value coding. A node that holds an account is a leaf; one
    /// without an account is a group folder.
    /// </summary>
    internal class TreeControllerNode : NSObject
    {
        public TreeControllerNode(string name)
        {
            _name = name;
            KeePassAccount = null;
        }

        public TreeControllerNode(string name, KeePassAccount keepass_account)
        {
            _name = name;
            KeePassAccount = keepass_account;
        }

        public KeePassAccount KeePassAccount { get; private set; }

        [Export("name")]
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Each read returns a new array copied from the subnode list.
        /// </summary>
        [Export("children")]
        private TreeControllerNode[] _Children
        {
            get
            {
                return _Subnodes.ToArray();
            }
        }

        [Export("count")]
        private int _Count
        {
            get
            {
                return _Subnodes.Count;
            }
        }

        [Export("image")]
        private NSImage _Image
        {
            get
            {
                // Leaves show the credential icon and groups show the folder icon, chosen from
                // whether an account is attached.
                return _IsLeaf ? ImageResources.CredentialDefaultSmall.ToNSImage() : ImageResources.GroupFolderSmall.ToNSImage();
            }
        }

        [Export("leaf")]
        private bool _IsLeaf
        {
            get
            {
                return KeePassAccount != null;
            }
        }

        /// <summary>
        /// Finds or creates a group for every component but the last, which becomes a new leaf
        /// holding the account. Groups are matched by exact, case-sensitive name, so "Servers" and
        /// "servers" become separate groups. Leaves are always appended, so two accounts with the
        /// same path give two leaves. Example: ["Servers","Web"] finds or makes group "Servers",
        /// then adds leaf "Web" under it. An empty array adds nothing.
        /// </summary>
        public void AddNode(string[] nameComponents, KeePassAccount account)
        {
            if (nameComponents.Length == 1)
            {
                _Subnodes.Add(new TreeControllerNode(nameComponents[0], account));
            }
            else
            {
                if (nameComponents.Length < 1)
                {
                    return;
                }

                var components = nameComponents.ToList();

                var firstComponent = components.First();

                components.RemoveAt(0);

                var subnode = _Subnodes.FirstOrDefault(x => x.Name == firstComponent);

                if (subnode == null)
                {
                    subnode = new TreeControllerNode(firstComponent);
                    _Subnodes.Add(subnode);
                }

                subnode.AddNode(components.ToArray(), account);
            }
        }

        private readonly string _name;
        private readonly List<TreeControllerNode> _Subnodes = new List<TreeControllerNode>();
    }
}
