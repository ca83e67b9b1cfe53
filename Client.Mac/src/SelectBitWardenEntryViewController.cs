/*
 * Shows a dialog for picking one Bitwarden account from the vault held by BitwardenManager,
 * displayed as a one-level tree under a single root node. The tree controller reads the nested
 * entry classes through their exported key-value properties. The root builds its account list on a
 * background task the first time its children are read. When loading finishes, it reports a change
 * to "loading", which observers also treat as a change to "children". Setting Filter makes the
 * root re-announce its children, so the bound outline re-reads and re-filters them. The OK button
 * follows whether the selection resolves to an account, and double-clicking such a row closes the
 * dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using PasswordManagerAccess.Bitwarden;
using PasswordManagerAccess;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;
using Core.Graphics;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectBitWardenEntryViewController")]
    public partial class SelectBitWardenEntryViewController : BaseViewController
    {
        /// <summary>
        /// Base node for the outline, exposing its state to bindings through key-value coding;
        /// Container gives children access to the current filter.
        /// </summary>
        private abstract class BitWardenEntry : NSObject
        {
            private bool _isLoading;

            [Export("children")]
            public abstract BitWardenEntryContainer[] Children { get; }

            [Export("count")]
            public abstract int Count { get; }

            [Export("image")]
            public NSImage Image { get; }

            [Export("leaf")]
            public abstract bool IsLeaf { get; }

            [Export("loading")]
            public bool IsLoading
            {
                get => _isLoading;
                // The change is wrapped in Will/DidChangeValue so observers of "loading" are
                // notified and, for the root, re-read "children".
                protected set
                {
                    WillChangeValue("loading");
                    _isLoading = value;
                    DidChangeValue("loading");
                }
            }
            [Export("name")]
            public string Name { get; }

            protected SelectBitWardenEntryViewController Container { get; private set; }

            public BitWardenEntry( string name, NSImage image, SelectBitWardenEntryViewController container)
            {
                Name = name;
                Image = image;
                Container = container;
            }

            /// <summary>
            /// Clearing Container makes later Children reads skip filtering.
            /// </summary>
            public virtual void Dispose()
            {
                Container = null;
            }
        }

        private class BitWardenEntryElement : BitWardenEntry
        {
            private readonly NSImage _image;
            /// <summary>
            /// Starts empty, so Children returns an empty list while loading and Dispose can
            /// iterate it even if nothing was loaded.
            /// </summary>
            private BitWardenEntryContainer[] _children = new BitWardenEntryContainer[0];
            /// <summary>
            /// The load is requested at most once per element; if it fails, _children stays empty
            /// and no retry happens.
            /// </summary>
            private bool _childrenRequested;


            public BitWardenEntryElement(string name, NSImage image, NSImage icon, SelectBitWardenEntryViewController container, Vault account) : base(name, image, container)
            {
                _image = icon;
                Vault = account;
            }

            public override BitWardenEntryContainer[] Children
            {
                get
                {
                    if (Vault != null && !_childrenRequested && !IsLoading) // Vault is loaded, but we did not load the children
                    {
                        _childrenRequested = true;
                        IsLoading = true;
                        // The account list is built off the main thread; the error report and the
                        // loading flag are marshalled back through ThreadManager.Invoke.
                        Task.Run(() =>
                        {
                            try
                            {
                                _children = Vault.Accounts.Select(x => new BitWardenEntryContainer(x, _image, Container)).OrderBy(x => x.Name).ToArray();
                            }
                            catch (Exception ex)
                            {
                                ThreadManager.Invoke(() =>
                                {
                                    LogManager.LogSilentErrorWithoutErrorHandling(ex);
                                    MessageBox.Warning(MsgResources.EntryNotFound);
                                });
                            }
                            finally
                            {
                                // Setting IsLoading back to false signals "children" through
                                // KeyPathsForValuesAffectingChildren, so the outline re-reads the
                                // now-filled list.
                                ThreadManager.Invoke(() => IsLoading = false);
                            }
                        });
                    }
                    // Matching is case-insensitive and by substring: a filter of "mail" keeps
                    // "Gmail Work", since both sides are upper-cased first.
                    return _children.Where(x => Container == null || string.IsNullOrEmpty(Container.Filter) || x.Name.ToUpper().Contains(Container.Filter.ToUpper())).ToArray();
                }
            }

            /// <summary>
            /// Without a vault this returns 1 and never reads Children. With a vault it reads
            /// Children, which can start the load.
            /// </summary>
            public override int Count => Vault == null ? 1 : Children.Length;

            public override bool IsLeaf => false;

            public Vault Vault { get; private set; }

            /// <summary>
            /// Tells key-value observing that a change to "loading" also changes "children".
            /// </summary>
            [Export("keyPathsForValuesAffectingChildren")]
            public static NSSet KeyPathsForValuesAffectingChildren()
            {
                return new NSSet("loading");
            }

            public override void Dispose()
            {
                base.Dispose();
                _children.ForEach(x=>x.Dispose());
            }

            /// <summary>
            /// Nothing changes here; the notifications alone make bindings re-read Children and
            /// re-apply the current filter.
            /// </summary>
            public void RefreshChildren()
            {
                WillChangeValue("children");
                DidChangeValue("children");
            }
        }

        private partial class BitWardenEntryContainer : BitWardenEntry
        {
            private readonly PasswordManagerAccess.Bitwarden.Account _account;

            /// <summary>
            /// A leaf node shows the account's name; Account gives the selection back to the
            /// dialog.
            /// </summary>
            public BitWardenEntryContainer(PasswordManagerAccess.Bitwarden.Account account, NSImage image, SelectBitWardenEntryViewController container) : base(account.Name, image, container)
            {
                _account = account;
            }

            public PasswordManagerAccess.Bitwarden.Account Account => _account;

            public override BitWardenEntryContainer[] Children => new BitWardenEntryContainer[0];

            public override int Count => 0;

            public override bool IsLeaf => true;
        }

        IEnumerable<Account> _accounts;
        string _filter;
        BitWardenEntryElement _root;
        readonly NSImage _credentialImage = ImageResources.CredentialDefaultSmall.ToNSImage();
        readonly NSButton _btnCollapseAll = new NSButton();
        readonly NSButton _btnExpandAll = new NSButton();
        readonly NSImage _folderImage = ImageResources.GroupFolderSmall.ToNSImage();

        public SelectBitWardenEntryViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectBitWardenEntryViewController(NSCoder coder) : base(coder)
        {
        }

        public SelectBitWardenEntryViewController()
            : base(UINibHelper.SelectBitWardenEntryViewName, NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The dialog host shows these expand and collapse buttons alongside its own.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { _btnExpandAll, _btnCollapseAll };

        [Export("filter")]
        public string Filter
        {
            get => _filter;
            // Relies on _root having been created in AwakeFromNib; the root re-announces its
            // children so the new filter takes effect.
            set
            {
                WillChangeValue("filter");
                _filter = value;
                DidChangeValue("filter");

                _root.RefreshChildren();
            }
        }

        /// <summary>
        /// Null when nothing is selected or the root is selected, since only leaf entries carry an
        /// account.
        /// </summary>
        public Account SelectedAccount => (SelectedCredential as BitWardenEntryContainer)?.Account;

        public new SelectBitWardenEntryView View => (SelectBitWardenEntryView)base.View;

        /// <summary>
        /// Only the first selected object counts.
        /// </summary>
        private BitWardenEntry SelectedCredential => treeController.SelectedObjects.Length > 0 ? treeController.SelectedObjects[0] as BitWardenEntry : null;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Image = ImageResources.DashboardBitwardenLarge;
            headerView.Title = BusinessResources.CredentialResolverConnectionType_Bitwarden;

            _btnCollapseAll.Title = UIResources.butCollapseAll;
            _btnCollapseAll.SetButtonType(NSButtonType.MomentaryPushIn);
            _btnCollapseAll.BezelStyle = NSBezelStyle.Rounded;
            _btnCollapseAll.Activated += BtnCollapseAll_Click;

			_btnExpandAll.Title = UIResources.butExpandAll;
			_btnExpandAll.SetButtonType(NSButtonType.MomentaryPushIn);
			_btnExpandAll.BezelStyle = NSBezelStyle.Rounded;
			_btnExpandAll.Activated += _btnExpandAll_Click;

            // The Initial option requests a notification right at registration, so the OK button's
            // state is set before any user selection.
            ObservingHandler.StartObserving(treeController, "selection", NSKeyValueObservingOptions.Initial, OnSelectionChanged);

            _accounts = BitwardenManager.GetAccounts();

            // The folder image is the root's own icon; the credential image is handed down as the
            // icon for every account leaf.
            _root = new BitWardenEntryElement(UIResources.lblHome, _folderImage, _credentialImage, this, BitwardenManager.Vault);
            treeController.Content = NSArray.FromNSObjects(_root);
            _btnExpandAll_Click(null, new EventArgs());
        }

        /// <summary>
        /// Does nothing beyond refetching accounts before AwakeFromNib has built a root. Otherwise
        /// it disposes the old tree and rebuilds it from the vault BitwardenManager currently
        /// holds.
        /// </summary>
        public void RefreshVault()
        {
            _accounts = BitwardenManager.GetAccounts();
            if (_root == null)
            {
                return;
            }
            _root.Dispose();
            _root = new BitWardenEntryElement(UIResources.lblHome, _folderImage, _credentialImage, this, BitwardenManager.Vault);
            treeController.Content = NSArray.FromNSObjects(_root);
            _btnExpandAll_Click(null, new EventArgs());
        }

        /// <summary>
        /// Cleanup runs only when the base reports a real release; the handlers are unhooked and
        /// the tree is disposed.
        /// </summary>
        public override bool Release()
        {
            if(!base.Release())
            {
                return false;
            }

			_btnCollapseAll.Activated -= BtnCollapseAll_Click;
			_btnExpandAll.Activated -= _btnExpandAll_Click;

            _root.Dispose();

            return true;
        }

		private void BtnCollapseAll_Click(object sender, EventArgs e)
		{
			ovEntryList.CollapseAll();
		}

		private void _btnExpandAll_Click(object sender, EventArgs e)
		{
			ovEntryList.ExpandAll();
		}

		private void OnSelectionChanged()
        {
            if (DialogHost != null)
            {
                DialogHost.OKButton.Enabled = SelectedAccount != null;
            }
        }

        [Action("CredentialListDoubleClick:")]
        private void CredentialListDoubleClick(NSObject sender)
        {
            // Row 0 is the root, and a click outside any row gives -1, so only account rows can
            // confirm the dialog.
            if (ovEntryList.ClickedRow < 1 || SelectedAccount == null)
            {
                return;
            }

            DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }
    }
}
