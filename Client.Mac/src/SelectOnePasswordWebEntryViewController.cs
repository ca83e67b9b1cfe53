/*
 * Shows a dialog that lets the user pick one 1Password account entry from a tree of vaults. Each
 * vault is a folder node whose entries are loaded in the background the first time its children
 * are read. All vault loads run one after another on a single shared queue, and clearing a node's
 * loading flag on the UI thread prompts the tree bindings to read its children again. Typing in
 * the filter restarts a 500 ms one-shot timer; when it fires, every vault node raises a children
 * change so the tree re-reads its entries with name matching applied, then everything is expanded.
 * The OK button is enabled only while the selected node is an account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using PasswordManagerAccess.OnePassword;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectOnePasswordWebEntryViewController")]
    public partial class SelectOnePasswordWebEntryViewController : BaseViewController
    {
        /// <summary>
        /// Session used to open each vault; it is handed to every vault folder node.
        /// </summary>
        private readonly Session _session;

        private readonly VaultInfo[] _vaults;
        private readonly NSImage _defaultCredentialIcon = (NSImage)ImageResources.CredentialDefaultSmall;

        private string _filter;

        private readonly NSButton _btnCollapse = new NSButton()
            ;

        private readonly NSButton _btnExpand = new NSButton()
            ;
        private readonly NSImage _defaultGroupIcon = (NSImage)ImageResources.GroupFolderSmall;

        /// <summary>
        /// Debounce timer for the filter; AutoReset is turned off in AwakeFromNib, so it fires once
        /// per burst of edits.
        /// </summary>
        private readonly Timer _filterTimer = new Timer(500);
        /// <summary>
        /// Built and sorted by name in AwakeFromNib; it is null before that, which FilterCredential
        /// checks.
        /// </summary>
        private SelectOnePasswordWebEntryViewController_VaultFolderList[] _vaultFolderList;
        /// <summary>
        /// Shared by all vault nodes, so vault opens run one at a time rather than in parallel.
        /// </summary>
        private readonly SelectOnePasswordWebEntryViewController_VaultLoadQueue _vaultLoadQueue = new SelectOnePasswordWebEntryViewController_VaultLoadQueue();

        public SelectOnePasswordWebEntryViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectOnePasswordWebEntryViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Only this constructor sets _vaults and _session, which AwakeFromNib needs to build the
        /// tree.
        /// </summary>
        public SelectOnePasswordWebEntryViewController(VaultInfo[] vaults, Session session) : base(UIResources.SelectOnePasswordWebEntryView_XIB, NSBundle.MainBundle)
        {
            _vaults = vaults;
            _session = session;
        }

        /// <summary>
        /// Expand-all and collapse-all buttons that the dialog host shows next to the content.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { _btnExpand, _btnCollapse };

        [Export("filter")]
        public string Filter
        {
            get => _filter;
            set
            {
                // The KVO notifications keep bindings to the exported "filter" key in step with
                // the stored value.
                WillChangeValue(nameof(Filter));
                _filter = value;
                DidChangeValue(nameof(Filter));

                // Restarting the timer debounces typing: three keystrokes 200 ms apart filter
                // once, 500 ms after the last one.
                _filterTimer.Stop();
                _filterTimer.Start();
            }
        }

        /// <summary>
        /// Null when nothing is selected or the selection is a vault folder, so the OK-button check
        /// and double-click both reject folders.
        /// </summary>
        public Account SelectedAccount => (_SelectedItem as SelectOnePasswordWebEntryViewController_Account)?.Account;

        public string SelectedVaultID => _SelectedItem?.VaultID;

        public new SelectOnePasswordWebEntryView View => (SelectOnePasswordWebEntryView)base.View;

        private SelectOnePasswordWebEntryViewController_Child _SelectedItem
        {
            get
            {
                // Only the first selected object counts.
                if (tcCredentialList.SelectedObjects.Length > 0)
                {
                    return tcCredentialList.SelectedObjects[0] as SelectOnePasswordWebEntryViewController_Child;
                }
                return null;
            }
        }

        private SelectOnePasswordWebEntryViewController_VaultLoadQueue VaultLoadQueue => _vaultLoadQueue;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeaderView.Image = ImageResources.CredentialOnePasswordLarge;
            hvHeaderView.Title = BusinessResources.CredentialResolverConnectionType_OnePassword;
            _btnExpand.Title = UIResources.butExpandAll;
            _btnExpand.SetButtonType(NSButtonType.MomentaryPushIn);
            _btnExpand.BezelStyle = NSBezelStyle.Rounded;
            _btnExpand.Activated += (sender, e) => ovCredentialList.ExpandAll();
            _btnCollapse.Title = UIResources.butCollapseAll;
            _btnCollapse.SetButtonType(NSButtonType.MomentaryPushIn);
            _btnCollapse.BezelStyle = NSBezelStyle.Rounded;
            _btnCollapse.Activated += (sender, e) => ovCredentialList.CollapseAll();
            _filterTimer.AutoReset = false;
            // Elapsed is raised off the UI thread, so the filtering is marshalled onto it before
            // the outline is touched.
            _filterTimer.Elapsed += (sender, e) => ThreadManager.Invoke(FilterCredential);

            // The Initial option runs the handler once right away, so the OK button's state
            // matches the starting selection.
            ObservingHandler.StartObserving(tcCredentialList, nameof(tcCredentialList.SelectedObjects), NSKeyValueObservingOptions.Initial, () =>
            {
                if (DialogHost != null)
                {
                    DialogHost.OKButton.Enabled = SelectedAccount != null;
                }
            });

            // No vault is opened here; loading begins when the tree first reads a folder's
            // children.
            _vaultFolderList = _vaults.Select(v => new SelectOnePasswordWebEntryViewController_VaultFolderList(v, _session, _defaultGroupIcon, _defaultCredentialIcon, this)).OrderBy(c => c.Name).ToArray();
            tcCredentialList.Content = NSArray.FromNSObjects(_vaultFolderList);
        }

        public override bool Release()
        {
            // If the base refuses to release, nothing is torn down.
            if (!base.Release())
            {
                return false;
            }

            _filterTimer.Stop();
            _filterTimer.Dispose();
            // Clears each node's back reference to this controller.
            _vaultFolderList.ForEach(c => c.PrepareRelease());
            return true;
        }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSOutlineView ovCredentialList { get; set; }

        [Outlet]
        private NSTreeController tcCredentialList { get; set; }

        [Action("ovCredentialListDoubleClick:")]
        private void DoFileListDoubleClick(Foundation.NSObject sender)
        {
            // A negative ClickedRow means the double-click hit no row; double-clicking a folder
            // also does nothing.
            if ((ovCredentialList.ClickedRow < 0) || SelectedAccount == null)
            {
                return;
            }
            DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }

        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (ovCredentialList != null)
            {
                ovCredentialList.Dispose();
                ovCredentialList = null;
            }

            if (tcCredentialList != null)
            {
                tcCredentialList.Dispose();
                tcCredentialList = null;
            }
        }

        /// <summary>
        /// Sends change notifications only; the filter itself is applied when Children is read.
        /// </summary>
        private void FilterCredential()
        {
            if (_vaultFolderList != null)
            {
                _vaultFolderList.ForEach(c => c.ReloadChildren());
                // Expands every folder so that matches inside collapsed vaults become visible.
                ovCredentialList?.ExpandAll();
            }
        }

        private partial class SelectOnePasswordWebEntryViewController_Account : SelectOnePasswordWebEntryViewController_Child
        {
            private readonly Account _account;

            public Account Account => _account;

            /// <summary>
            /// A leaf with no children and a count of zero.
            /// </summary>
            public override SelectOnePasswordWebEntryViewController_Account[] Children => new SelectOnePasswordWebEntryViewController_Account[] { };

            public override int Count => 0;

            public override bool IsLeaf => true;
        }

        private partial class SelectOnePasswordWebEntryViewController_VaultFolderList : SelectOnePasswordWebEntryViewController_Child
        {
            private readonly NSImage _credentialIcon;
            private readonly Session _session;
            private SelectOnePasswordWebEntryViewController_Account[] _credentials;
            private Vault _vault;
            private readonly VaultInfo _vaultInfo;

            public Vault Vault
            {
                get => _vault;
                private set => _vault = value;
            }

            public VaultInfo VaultInfo => _vaultInfo;

            public override SelectOnePasswordWebEntryViewController_Account[] Children
            {
                get
                {
                    // The first read queues the load, and the IsLoading check stops a second
                    // queueing while one is pending. If a load fails, Vault stays null and
                    // IsLoading goes back to false, so a later read queues another attempt.
                    if (Vault == null && !IsLoading && VaultInfo != null)
                    {
                        IsLoading = true;
                        Container.VaultLoadQueue.AddTask(CreateChildren);
                    }

                    // Returns an empty array until the entries are loaded.
                    return _credentials?.Where(c => IsMatch(c)).ToArray() ?? new SelectOnePasswordWebEntryViewController_Account[] { };
                }
            }

            /// <summary>
            /// Reports 1 until the vault is opened, then the number of entries that pass the
            /// current filter.
            /// </summary>
            public override int Count => Vault != null ? Children.Length : 1;

            public override bool IsLeaf => false;

            [Export("keyPathsForValuesAffectingChildren")]
            public static NSSet ChildrenProperties()
            {
                return new NSSet(nameof(IsLoading));
            }

            public override void PrepareRelease()
            {
                base.PrepareRelease();
                _credentials?.ForEach(c => c.PrepareRelease());
            }

            public void ReloadChildren()
            {
                // A will/did pair with no data change makes observers re-query Children, which
                // applies the current filter.
                WillChangeValue("children");
                DidChangeValue("children");
            }

            /// <summary>
            /// Runs on the queue's background task. Vault and _credentials are assigned off the UI
            /// thread, while IsLoading is cleared on the UI thread in finally, on success and on
            /// failure alike.
            /// </summary>
            private void CreateChildren()
            {
                try
                {
                    Vault = PasswordManagerAccess.OnePassword.Client.OpenVault(VaultInfo, _session);
                    // Each account gets this folder's VaultID, so SelectedVaultID works for
                    // accounts and folders alike.
                    _credentials = Vault.Accounts.Select(a => new SelectOnePasswordWebEntryViewController_Account(a, VaultID, _credentialIcon, Container)).OrderBy(c => c.Name).ToArray();
                }
                catch (Exception e)
                {
                    // The error is logged and shown on the UI thread; _credentials is left as it
                    // was, null on a first load, so the folder shows no entries.
                    ThreadManager.Invoke(() =>
                    {
                        var actionSucceed = LogManager.LogSilentErrorWithoutErrorHandling(e);
                        var res = MessageBoxHelper.ShowError(MsgResources.OnePasswordUnableToOpenVaultPleaseMakeSureYourSettingsAreValid);
                    });
                }
                finally
                {
                    ThreadManager.Invoke(() => { IsLoading = false; });
                }
            }

            private bool IsMatch(SelectOnePasswordWebEntryViewController_Child child)
            {
                // Case-insensitive substring match through ToUpper. For example, the filter "srv"
                // matches "Web SRV 01". A null or empty filter, or a missing Container, matches
                // everything.
                return !String.IsNullOrEmpty(Container?.Filter) ? child.Name.ToUpper().Contains(Container.Filter.ToUpper()) : true;
            }
        }

        /// <summary>
        /// A serial runner in which at most one background task drains the queue at a time.
        /// </summary>
        private class SelectOnePasswordWebEntryViewController_VaultLoadQueue
        {
            private Task _currentTask;
            private readonly Queue<Action> _taskQueue = new Queue<Action>();
            private readonly object _taskQueueLock = new object();

            public void AddTask(Action task)
            {
                lock (_taskQueueLock)
                {
                    _taskQueue.Enqueue(task);
                    // A drain is started only when none is running. Because this check and the
                    // empty check in ProcessQueue share the lock, an item added as the drain ends
                    // is either taken by it or starts a new task.
                    if (_currentTask == null)
                    {
                        _currentTask = Task.Run(ProcessQueue);
                    }
                }
            }

            /// <summary>
            /// Takes one item under the lock and runs it outside the lock, so AddTask is not
            /// blocked during a long vault open. It then recurses for the next item and clears
            /// _currentTask once the queue is empty.
            /// </summary>
            private void ProcessQueue()
            {
                Action task;
                lock (_taskQueueLock)
                {
                    if (_taskQueue.Count == 0)
                    {
                        _currentTask = null;
                        return;
                    }

                    task = _taskQueue.Dequeue();
                }

                if (task != null)
                {
                    task();
                }

                ProcessQueue();
            }
        }

        /// <summary>
        /// Base class for the tree nodes; the exported keys are the names the tree controller
        /// bindings read.
        /// </summary>
        private abstract class SelectOnePasswordWebEntryViewController_Child : NSObject
        {
            private bool _isLoading;
            private readonly NSImage _image;
            private readonly string _name;
            private readonly string _vaultID;

            public SelectOnePasswordWebEntryViewController_Child(string name, string vaultID, NSImage image, SelectOnePasswordWebEntryViewController c)
            {
                _name = name;
                _vaultID = vaultID;
                _image = image;
                Container = c;
            }

            [Export("children")]
            public abstract SelectOnePasswordWebEntryViewController_Account[] Children { get; }

            [Export("count")]
            public abstract int Count { get; }

            [Export("image")]
            public NSImage Image => _image;

            [Export("leaf")]
            public abstract bool IsLeaf { get; }

            [Export("loading")]
            public bool IsLoading
            {
                get => _isLoading;
                protected set
                {
                    // The notifications let bound loading indicators and dependent keys update;
                    // CreateChildren sets this value only on the UI thread.
                    WillChangeValue(nameof(IsLoading));
                    _isLoading = value;
                    DidChangeValue(nameof(IsLoading));
                }
            }

            [Export("name")]
            public string Name => _name;

            public string VaultID => _vaultID;

            protected SelectOnePasswordWebEntryViewController Container { get; private set; }

            /// <summary>
            /// Drops the back reference to the controller during Release.
            /// </summary>
            public virtual void PrepareRelease()
            {
                Container = null;
            }
        }
    }
}
