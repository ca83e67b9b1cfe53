/*
 * Shows 1Password vaults as expandable folders with their accounts beneath, lets the user filter
 * accounts by name and returns the chosen account and its vault id. Vault contents load lazily:
 * when the tree controller asks a VaultNode for its children, the node queues an OpenVault call on
 * a background worker and returns an empty list. When the load ends, the Loading flag changes and
 * observers re-read the children. Typing in the filter restarts a 500 ms one-shot timer. When it
 * fires, the UI thread re-announces every vault's children and expands the outline. The OK button
 * is enabled only while an account node is selected.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using PasswordManagerAccess.OnePassword;
using System.Threading.Tasks;
using System.Timers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectOnePasswordWebEntryViewController")]
    public class SelectOnePasswordWebEntryViewController : BaseViewController
    {
        private readonly Session m_session;
        private readonly VaultInfo[] m_vaults;
        private HeaderView m_hvHeaderView;
        private NSOutlineView m_ovCredentialList;
        private NSTreeController m_tcCredentialList;
        private readonly NSImage m_credentialImage = (NSImage)ImageResources.CredentialDefaultSmall;
        private readonly NSButton m_btnCollapseAll = new NSButton();
        private readonly NSButton m_btnExpandAll = new NSButton();
        private readonly NSImage m_groupFolderImage = (NSImage)ImageResources.GroupFolderSmall;
        /// <summary>
        /// One-shot timer (AwakeFromNib sets AutoReset to false) that delays the filter refresh
        /// until typing pauses for 500 ms.
        /// </summary>
        private readonly Timer m_timer = new Timer(500);
        private readonly VaultLoadQueue m_vaultLoadQueue = new VaultLoadQueue();
        private string m_filter;
        /// <summary>
        /// Sorted vault nodes built in AwakeFromNib; the timer handler tolerates null because the
        /// filter can change before they exist.
        /// </summary>
        private VaultNode[] m_nodes;

        public SelectOnePasswordWebEntryViewController (nint handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectOnePasswordWebEntryViewController(NSCoder coder) : base(coder)
        {
        }
        
        /// <summary>
        /// Loads the nib named after this class; vaults and session are kept for building nodes in
        /// AwakeFromNib and for opening vaults later.
        /// </summary>
        public SelectOnePasswordWebEntryViewController(VaultInfo[] vaults, Session session) :
            base(nameof(SelectOnePasswordWebEntryViewController), NSBundle.MainBundle)
        {
            m_vaults = vaults;
            m_session = session;
        }

        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { m_btnExpandAll, m_btnCollapseAll };

        /// <summary>
        /// Exported so a binding can observe "filter"; the will/did pair in the setter tells those
        /// observers about each change.
        /// </summary>
        [Export("filter")]
        public string Filter
        {
            get => m_filter;
            set
            {
                WillChangeValue(nameof(Filter));
                m_filter = value;
                DidChangeValue(nameof(Filter));

                // Stop then Start restarts the countdown, so only the last keystroke counts: keys
                // at 0, 200 and 400 ms give one refresh at 900 ms.
                m_timer.Stop();
                m_timer.Start();
            }
        }

        /// <summary>
        /// Null when nothing is selected or when the selection is a vault folder.
        /// </summary>
        public Account SelectedAccount => (SelectedNode as AccountNode)?.Account;

        /// <summary>
        /// An account yields the vault id stored on its node; a vault folder yields its
        /// VaultInfo.Id.
        /// </summary>
        public string SelectedVaultID =>
            SelectedNode == null ? null : (SelectedNode as AccountNode)?.VaultID ?? (SelectedNode as VaultNode)?.VaultInfo.Id;

        public new SelectOnePasswordWebEntryView View => (SelectOnePasswordWebEntryView)base.View;

        private Node SelectedNode
        {
            get
            {
                // Only the first selected object is used; anything that is not a Node becomes
                // null.
                return tcCredentialList.SelectedObjects.Length == 0 ? null : tcCredentialList.SelectedObjects[0] as Node;
            }
        }

        /// <summary>
        /// One queue for all vault nodes, reached through each node's Container, so vault opens run
        /// one after another.
        /// </summary>
        private VaultLoadQueue LoadQueue => m_vaultLoadQueue;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeaderView.Image = ImageResources.CredentialOnePasswordLarge;
            this.hvHeaderView.Title = BusinessResources.CredentialResolverConnectionType_OnePassword;

            this.m_btnExpandAll.Title = UIResources.butExpandAll;
            this.m_btnExpandAll.SetButtonType(NSButtonType.MomentaryPushIn);
            this.m_btnExpandAll.BezelStyle = NSBezelStyle.Rounded;
            this.m_btnExpandAll.Activated += (sender, args) => ovCredentialList.ExpandAll();

            this.m_btnCollapseAll.Title = UIResources.butCollapseAll;
            this.m_btnCollapseAll.SetButtonType(NSButtonType.MomentaryPushIn);
            this.m_btnCollapseAll.BezelStyle = NSBezelStyle.Rounded;
            this.m_btnCollapseAll.Activated += (sender, args) => ovCredentialList.CollapseAll();

            // Elapsed is raised off the UI thread, so the handler hops to the UI thread before
            // touching nodes or the outline.
            this.m_timer.AutoReset = false;
            this.m_timer.Elapsed +=
                (sender, args) => ThreadManager.Invoke(() =>
                    {
                        if (m_nodes != null)
                        {
                            // Re-announcing "children" makes each VaultNode getter run again,
                            // which applies the current Filter.
                            foreach (VaultNode vault in m_nodes)
                                vault.RefreshChildrenNodes();
                        }
                        ovCredentialList.ExpandAll();
                    }, sync: false, inBackground: false);

            // The Initial option runs the callback at once, so the OK button state is set before
            // the user's first selection.
            ObservingHandler.StartObserving(this.tcCredentialList, "selectionIndexPaths", NSKeyValueObservingOptions.Initial, () =>
            {
                if (this.DialogHost != null)
                {
                    this.DialogHost.OKButton.Enabled = SelectedAccount != null;
                }
            });

            this.m_nodes = m_vaults.Select(v => new VaultNode(v, m_session, m_groupFolderImage, m_credentialImage, this))
                                   .OrderBy(n => n.Name).ToArray();
            // Hands the vault nodes to the tree controller, which then asks each node for its
            // exported values.
            tcCredentialList.Content = NSArray.FromNSObjects(m_nodes);
        }

        public override bool Release()
        {
            // If the base refuses to release, nothing here is torn down and false is returned.
            if (!base.Release())
                return false;

            m_timer.Stop();
            m_timer.Dispose();
            // Clears each node's back-reference to this controller; vault nodes also clear it on
            // their account nodes.
            m_nodes.ForEach(n => n.Release());
            return true;
        }

        [Outlet]
        private HeaderView hvHeaderView
        {
            get => this.m_hvHeaderView;
            set => this.m_hvHeaderView = value;
        }

        [Outlet]
        private NSOutlineView ovCredentialList
        {
            get => this.m_ovCredentialList;
            set => this.m_ovCredentialList = value;
        }

        [Outlet]
        private NSTreeController tcCredentialList
        {
            get => this.m_tcCredentialList;
            set => this.m_tcCredentialList = value;
        }

        [Action("ovCredentialListDoubleClick:")]
        private void ovCredentialListDoubleClick(NSObject sender)
        {
            // ClickedRow is negative when the double-click hits empty space; double-clicking a
            // vault folder also does nothing.
            if (this.ovCredentialList.ClickedRow < 0 || SelectedAccount == null)
                return;

            this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }

        private void ReleaseDesignerOutlets()
        {
            if (this.hvHeaderView != null) {
                this.hvHeaderView.Dispose ();
                this.hvHeaderView = null;
            }

            if (this.ovCredentialList != null) {
                this.ovCredentialList.Dispose ();
                this.ovCredentialList = null;
            }

            if (this.tcCredentialList != null) {
                this.tcCredentialList.Dispose ();
                this.tcCredentialList = null;
            }
        }

        /// <summary>
        /// Base for the outline items; its exported properties are the keys the tree controller
        /// reads. Container links a node back to the controller for the load queue and the filter.
        /// </summary>
        private abstract class Node : NSObject
        {
            private bool m_loading;
            private readonly NSImage m_image;
            private readonly string m_name;
            private readonly string m_vaultID;
            
            public Node(string name, string vaultID, NSImage image, SelectOnePasswordWebEntryViewController container)
            {
                m_name = name;
                m_vaultID = vaultID;
                m_image = image;
                Container = container;
            }

            [Export("children")]
            public abstract AccountNode[] Children { get; }
            [Export("count")]
            public abstract int Count { get; }
            [Export("image")]
            public NSImage Image => m_image;
            [Export("leaf")]
            public abstract bool Leaf { get; }
            [Export("loading")]
            public bool Loading
            {
                get => m_loading;
                protected set
                {
                    // Manual notifications are needed because VaultNode declares that "children"
                    // depends on Loading, so this change also prompts a re-read of children.
                    WillChangeValue(nameof(Loading));
                    m_loading = value;
                    DidChangeValue(nameof(Loading));
                }
            }
            [Export("name")]
            public string Name => m_name;
            public string VaultID => m_vaultID;

            protected SelectOnePasswordWebEntryViewController Container { get; private set; }

            public virtual void Release()
            {
                Container = null;
            }
        }

        private class AccountNode : Node
        {
            private readonly Account m_account;

            public AccountNode(Account account, string vaultID, NSImage image, SelectOnePasswordWebEntryViewController container) :
                base(account.Name, vaultID, image, container)
            {
                this.m_account = account;
            }

            public Account Account => m_account;

            /// <summary>
            /// Accounts are leaves with no children and a count of zero.
            /// </summary>
            public override AccountNode[] Children => new AccountNode[0];

            public override int Count => 0;

            public override bool Leaf => true;
        }

        private class VaultNode : Node
        {
            private readonly NSImage m_credentialImage;
            private readonly Session m_session;
            private AccountNode[] m_children;
            private readonly VaultInfo m_vaultInfo;

            public VaultNode(VaultInfo vault, Session session, NSImage groupFolderImage, NSImage credentialImage,
                SelectOnePasswordWebEntryViewController container) :
                base(vault.Name, vault.Id, groupFolderImage, container)
            {
                this.m_session = session;
                this.m_vaultInfo = vault;
                this.m_credentialImage = credentialImage;
            }

            /// <summary>
            /// The first read of an unopened vault starts a background load and returns the
            /// current, possibly empty, list. When the load finishes, Loading turns false, and
            /// observers read this getter again and get the accounts.
            /// </summary>
            public override AccountNode[] Children
            {
                get
                {
                    // The Loading check stops a second open from being queued while one is
                    // pending. If the open fails, Vault stays null, so a later read tries again.
                    if (Vault == null && !Loading && m_vaultInfo != null)
                    {
                        Loading = true;
                        Container.LoadQueue.Enqueue(() =>
                        {
                            try
                            {
                                // Runs on the queue's background task; m_children is set only if
                                // the whole open and projection succeed.
                                Vault = PasswordManagerAccess.OnePassword.Client.OpenVault(m_vaultInfo, m_session);
                                this.m_children = this.Vault.Accounts
                                                            .Select(a => new AccountNode(a, VaultID, m_credentialImage, Container))
                                                            .OrderBy(a => a.Name)
                                                            .ToArray();
                            }
                            catch (Exception exc)
                            {
                                // The error is logged and shown on the UI thread without blocking
                                // the background worker.
                                ThreadManager.Invoke(() =>
                                {
                                    var exceptionWasHandled = LogManager.LogSilentErrorWithoutErrorHandling(exc);
                                    UIManager.ShowErrorMessage(MsgResources.OnePasswordUnableToOpenVaultPleaseMakeSureYourSettingsAreValid);
                                }, sync: false, inBackground: false);
                            }
                            finally
                            {
                                // The finally block clears Loading after success and after failure
                                // alike, on the UI thread, so the change notification that
                                // refreshes children starts there.
                                ThreadManager.Invoke(() => { Loading = false; });
                            }
                        });
                    }

                    // Case-insensitive substring match done by upper-casing both sides; a null or
                    // empty filter keeps all children, as does a detached node whose Container is
                    // null. Example: filter "mail" keeps "Gmail" but not "Bank".
                    return (m_children ?? new AccountNode[0])
                        .Where(c => string.IsNullOrEmpty(Container?.Filter) || c.Name.ToUpper().Contains(Container.Filter.ToUpper()))
                        .ToArray();
                }
            }

            /// <summary>
            /// Reports 1 until the vault is opened; after that it reports the filtered child count,
            /// which runs the Children getter.
            /// </summary>
            public override int Count => Vault != null ? Children.Length : 1;

            public override bool Leaf => false;

            public Vault Vault { get; private set; }

            public VaultInfo VaultInfo => m_vaultInfo;

            /// <summary>
            /// Declares to key-value observing that a change to Loading also changes "children".
            /// </summary>
            [Export("keyPathsForValuesAffectingChildren")]
            public static NSSet KeyPathsForValuesAffectingChildren()
            {
                return new NSSet(nameof(Loading));
            }

            public override void Release()
            {
                base.Release();
                m_children?.ForEach(c => c.Release());
            }

            /// <summary>
            /// An empty will/did pair changes nothing but makes observers of "children" call the
            /// getter again.
            /// </summary>
            public void RefreshChildrenNodes()
            {
                WillChangeValue("children");
                DidChangeValue("children");
            }
        }

        /// <summary>
        /// Serial work queue: actions run one at a time, in the order they were queued, on at most
        /// one background task.
        /// </summary>
        private class VaultLoadQueue
        {
            private readonly object m_lockObject = new object();
            private readonly Queue<Action> m_queue = new Queue<Action>();
            private Task m_task;

            public void Enqueue(Action action)
            {
                lock (m_lockObject)
                {
                    m_queue.Enqueue(action);
                    // Starts a worker only when none is active; an active worker picks up the new
                    // item before it finishes.
                    if (m_task == null)
                    {
                        m_task = Task.Run(() => ProcessQueue());
                    }
                }
            }

            /// <summary>
            /// Takes the next item under the lock but runs it outside, so Enqueue is not blocked.
            /// Clearing m_task under the same lock when the queue is empty means a later Enqueue
            /// always starts a new task, so no item is left waiting.
            /// </summary>
            private void ProcessQueue()
            {
                Action nextAction;
                lock (m_lockObject)
                {
                    if (m_queue.Count == 0)
                    {
                        m_task = null;
                        return;
                    }

                    nextAction = m_queue.Dequeue();
                }

                nextAction?.Invoke();
                // Calls itself once per completed action until the queue is empty.
                ProcessQueue();
            }
        }
    }
}
