/*
 * Lets the user pick one Secret Server entry from a tree. AwakeFromNib sets up expand and collapse
 * buttons, which the dialog host gets through AdditionalDialogControls, installs the outline
 * view's cell delegate and case-insensitive sorting, and defers InitializeTree, which loads
 * entries from the reader's proxy into a shared tree view model. The model's tree is exported as
 * treeItems, and a filter change refilters the model and, through
 * keyPathsForValuesAffectingTreeItems, makes treeItems observers reload. AwakeFromNib also
 * observes the tree controller's selectedObjects, which ObserveValue uses to enable OK only while
 * an entry is selected, and Release removes that observer.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.PasswordManagers;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("SelectSecretServerEntryViewController")]
    public class SelectSecretServerEntryViewController : Client.BaseViewController
    {
        [Outlet]
        private AppKit.NSOutlineView ovEntryTree = null;


        [Outlet]
        private AppKit.NSTreeController tcEntryTree = null;


        public SelectSecretServerEntryViewController(IntPtr handle)
            : base(handle)
        {
        }


        [Foundation.Export("initWithCoder:")]
        public SelectSecretServerEntryViewController(NSCoder coder)
            : base(coder)
        {
        }


        /// <summary>
        /// Set only by the two-argument constructor; InitializeTree uses both, so it needs an
        /// instance built that way.
        /// </summary>
        private readonly Daldevel.RemoteDesktopManager.Business.CredentialsConnection m_credentialsConnection;
        private readonly Daldevel.RemoteDesktopManager.Business.SecretServerReader m_secretServerReader;

        private readonly NSButton m_btUnexpandAll = new NSButton();
        private readonly NSButton m_btExpandAll = new NSButton();

        /// <summary>
        /// Shared by Filter, TreeItems, InitializeTree and the cell delegate's image list.
        /// </summary>
        private readonly Client.SecretServerTreeViewModel m_SecretServerViewModel = new Client.SecretServerTreeViewModel();


        public SelectSecretServerEntryViewController(CredentialsConnection credential, SecretServerReader secretServerReader)
            : base("SelectSecretServerEntryViewController", NSBundle.MainBundle)
        {
            this.m_credentialsConnection = credential;
            this.m_secretServerReader = secretServerReader;
        }


        private void ReleaseDesignerOutlets()
        {
            if (this.tcEntryTree != null)
            {
                this.tcEntryTree.Dispose();
                this.tcEntryTree = null;
            }

            if (this.ovEntryTree != null)
            {
                this.ovEntryTree.Dispose();
                this.ovEntryTree = null;
            }
        }


        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            // Returns a new array on each call, but always the same two button instances
            // configured in AwakeFromNib.
            get { return new NSControl[] { m_btExpandAll, m_btUnexpandAll }; }
        }


        [Export("filter")]
        public string Filter
        {
            get { return this.m_SecretServerViewModel.Filter; }
            [Preserve]
            set
            {
                WillChangeValue("filter");
                this.m_SecretServerViewModel.Filter = value;
                // Refilters right after storing the filter and then expands the outline, so
                // matches under collapsed nodes become visible; the did-change notification comes
                // last, once the model already holds the filtered tree.
                this.m_SecretServerViewModel.FilterEntries();
                this.ovEntryTree.ExpandAll();
                DidChangeValue("filter");
            }
        }


        public SecretServerEntry SelectedSecretServerEntry
        {
            get
            {
                SecretServerEntry ssEntry = null;

                // Only the first selected object counts; the result is null when nothing is
                // selected, when that object is not an ITreeListNode, or when its Tag is not a
                // SecretServerEntry.
                if (this.tcEntryTree.SelectedObjects.Length > 0)
                {
                    var item = this.tcEntryTree.SelectedObjects[0] as Client.ITreeListNode;
                    if (item != null)
                    {
                        ssEntry = item.Tag as SecretServerEntry;
                    }
                }

                return ssEntry;
            }
        }


        [Export("treeItems")]
        public Client.TreeList TreeItems
        {
            get { return (Client.TreeList)this.m_SecretServerViewModel.TreeView; }
        }


        /// <summary>
        /// Declares that treeItems depends on filter, so each Filter change is also reported to
        /// bindings as a treeItems change.
        /// </summary>
        [Export("keyPathsForValuesAffectingTreeItems")]
        public static NSSet GetKeyValuePathsForValuesAffectingTreeItems()
        {
            return new NSSet("filter");
        }


        new public SelectSecretServerEntryView View
        {
            [Preserve]
            get { return (SelectSecretServerEntryView)base.View; }
        }


        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            m_btExpandAll.Title = UIResources.butExpandAll;
            m_btExpandAll.BezelStyle = NSBezelStyle.Rounded;
            m_btExpandAll.Bordered = true;
            m_btExpandAll.Font = NSFont.SystemFontOfSize(13);
            m_btExpandAll.SetButtonType(NSButtonType.MomentaryPushIn);
            m_btExpandAll.Activated += (s, e) => this.ovEntryTree.ExpandAll();

            this.m_btUnexpandAll.Title = UIResources.butCollapseAll;
            this.m_btUnexpandAll.BezelStyle = NSBezelStyle.Rounded;
            this.m_btUnexpandAll.Bordered = true;
            this.m_btUnexpandAll.Font = NSFont.SystemFontOfSize(13);
            this.m_btUnexpandAll.SetButtonType(NSButtonType.MomentaryPushIn);
            this.m_btUnexpandAll.Activated += (s, e) => this.ovEntryTree.CollapseAll();

            ovEntryTree.Delegate = new ListDelegate(this.m_SecretServerViewModel.ImageList);

            // Sorts nodes by their Content key, ascending and ignoring case.
            this.tcEntryTree.SortDescriptors = new[] { new NSSortDescriptor("Content", true, new ObjCRuntime.Selector("caseInsensitiveCompare:")) };

            // A zero delay queues InitializeTree on the run loop instead of calling it now, so the
            // tree loads after AwakeFromNib returns.
            this.PerformSelector(new ObjCRuntime.Selector("initializeTree"), null, 0);

            // Registered here and removed in Release; the two must stay paired.
            this.tcEntryTree.AddObserver(this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }


        [Export("initializeTree")]
        public void InitializeTree()
        {
            var entries = this.m_secretServerReader.Proxy.GetEntries();
            // A null or empty result leaves the model untouched, but the outline is still
            // expanded.
            if (entries != null)
            {
                if (entries.Length > 0)
                {
                    this.m_SecretServerViewModel.LoadItemsInTreeView(entries, this.m_credentialsConnection.SecretServerUsername);
                }
            }


            this.ovEntryTree.ExpandAll();
        }


        public override void ObserveValue(Foundation.NSString keyPath, Foundation.NSObject observedObject, Foundation.NSDictionary change, System.IntPtr context)
        {
            if (keyPath == "selectedObjects")
            {
                if (observedObject == this.tcEntryTree)
                {
                    // DialogHost can be null, in which case the selection change is ignored.
                    if (this.DialogHost != null)
                    {
                        this.DialogHost.OKButton.Enabled = (this.SelectedSecretServerEntry != null);
                    }

                    return;
                }
            }

            // Key paths and objects not handled above go to the base implementation.
            base.ObserveValue(keyPath, observedObject, change, context);
        }


        public override bool Release()
        {
            // If the base release fails, the observer stays registered and false is returned.
            if (!base.Release())
            {
                return false;
            }

            this.tcEntryTree.RemoveObserver(this, "selectedObjects", IntPtr.Zero);

            return true;
        }


        /// <summary>
        /// Outline delegate that builds each row from the ImageTextCell view template, binding its
        /// text to the node's Content and its image to the node's ImageIndex, which the transformer
        /// turns into an image from the view model's image list.
        /// </summary>
        class ListDelegate : NSOutlineViewDelegate
        {
            private readonly ImageListIndexToImageTransformer m_transformer;


            public ListDelegate(ImageList imageList)
            {
                this.m_transformer = new ImageListIndexToImageTransformer(imageList);
            }


            public override NSView GetView(NSOutlineView outlineView, AppKit.NSTableColumn tableColumn, NSObject item)
            {
                var view = (NSTableCellView)outlineView.MakeView("ImageTextCell", this);

                view.TextField.Bind("stringValue", item, "Content", (NSObjectExtensions.BindingOptions)null);
                view.ImageView.Bind("image", item, "ImageIndex", new NSObjectExtensions.BindingOptions { ValueTransformer = this.m_transformer });

                return view;
            }
        }
    }
}
