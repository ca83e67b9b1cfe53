/*
 * Shows a filterable, title-sorted tree of entries read through a SecretServerReader. It keeps the
 * host dialog's OK button enabled only while an entry is selected. AwakeFromNib sets up two extra
 * Expand All and Collapse All buttons, offered to the dialog through AdditionalDialogControls. It
 * then installs the cell delegate and sort order, starts observing the tree controller's
 * selection, and schedules InitializeTree. InitializeTree fetches entries from the reader's proxy
 * and loads them into the view model with the credential's username. Release removes the selection
 * observer added in AwakeFromNib.
 */
using AppKit;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Foundation;
using ObjCRuntime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectSecretServerEntryViewController")]
    public class SelectSecretServerEntryViewController : BaseViewController
    {
        /// <summary>
        /// Provides the username passed to the view model when entries are loaded.
        /// </summary>
        private readonly CredentialsConnection credential;
        private readonly SecretServerReader secretServerReader;

        /// <summary>
        /// These buttons are created in code rather than in the nib. AwakeFromNib styles and wires
        /// them, and AdditionalDialogControls hands them to the dialog.
        /// </summary>
        private readonly NSButton expand = new NSButton();
        private readonly NSButton collapse = new NSButton();

        private readonly SecretServerTreeViewModel secretServerTreeViewModel = new SecretServerTreeViewModel();

        // called when loaded from xib
        public SelectSecretServerEntryViewController(IntPtr handle) : base(handle)
        {
            
        }

        // called when loaded from storyboard
        [Export("initWithCoder:")]
        public SelectSecretServerEntryViewController(NSCoder coder) : base(coder)
        {
            
        }

        /// <summary>
        /// InitializeTree reads both secretServerReader and credential, and this is the only
        /// constructor that sets them.
        /// </summary>
        public SelectSecretServerEntryViewController(CredentialsConnection credential, SecretServerReader secretServerReader) : base("SelectSecretServerEntryView", NSBundle.MainBundle)
        {
            this.credential = credential;
            this.secretServerReader = secretServerReader;
        }

        [Outlet]
        private NSOutlineView ovEntryTree { get; set; }

        [Outlet]
        private NSTreeController tcEntryTree { get; set; }

        /// <summary>
        /// Disposes both outlets and sets them to null. The null checks make repeated calls do
        /// nothing.
        /// </summary>
        private void objectDispose()
        {
            if (tcEntryTree != null)
            {
                tcEntryTree.Dispose();
                tcEntryTree = null;
            }

            if (ovEntryTree != null)
            {
                ovEntryTree.Dispose();
                ovEntryTree = null;
            }            
        }

        /// <summary>
        /// Each read builds a new array, but the array always holds the same two button instances.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { expand, collapse };

        [Export("filter")]
        public string Filter
        {
            get => secretServerTreeViewModel.Filter;
            set
            {
                // The view model refilters between the will-change and did-change notices, so
                // observers read treeItems again. The tree is expanded so every match is visible.
                WillChangeValue("treeItems");
                secretServerTreeViewModel.Filter = value;
                secretServerTreeViewModel.FilterEntries();
                ovEntryTree.ExpandAll();
                DidChangeValue("treeItems");
            }
        }    

        public SecretServerEntry SelectedSecretServerEntry
        {            
            get
            {
                // Returns the Tag of the first selected node if it is a SecretServerEntry, and
                // null otherwise. ObserveValue uses this result to enable or disable OK.
                if (tcEntryTree.SelectedObjects.Length > 0 && tcEntryTree.SelectedObjects[0] is ITreeListNode node)
                    return node.Tag as SecretServerEntry;

                return null;
            }
        }

        [Export("treeItems")]
        public TreeList TreeItems => (TreeList)secretServerTreeViewModel.TreeView;

        public SelectSecretServerEntryView View => (SelectSecretServerEntryView)base.View;

        [Export("keyPathsForValuesAffectingTreeItems")]
        public static NSSet GetKeyValuePathsForValuesAffectingTreeItems()
        {
            return new NSSet("filter");
        }
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            expand.Title = Properties.UIResources.butExpandAll;
            expand.BezelStyle = NSBezelStyle.Rounded;
            expand.Bordered = true;
            expand.Font = NSFont.SystemFontOfSize(13);
            expand.SetButtonType(NSButtonType.MomentaryPushIn);

            // The handler reads the ovEntryTree outlet each time the button is clicked, not once
            // when the handler is attached.
            expand.Activated += (object sender, EventArgs e) =>
            {
                ovEntryTree.ExpandAll();
            };

            collapse.Title = Properties.UIResources.butCollapseAll;
            collapse.BezelStyle = NSBezelStyle.Rounded;
            collapse.Bordered = true;
            collapse.Font = NSFont.SystemFontOfSize(13);
            collapse.SetButtonType(NSButtonType.MomentaryPushIn);

            collapse.Activated += (object sender, EventArgs e) =>
            {
                ovEntryTree.CollapseAll();
            };

            ovEntryTree.Delegate = new TreeDelegate(secretServerTreeViewModel.ImageList);
            tcEntryTree.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("Title", true, new Selector("localizedStandardCompare:")) };
            // Registers this controller for new values of selectedObjects with a zero context.
            // Release must remove it again.
            tcEntryTree.AddObserver(this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);
            // A zero delay runs initializeTree on a later turn of the run loop, after setup here
            // has finished.
            PerformSelector(new Selector("initializeTree"), null, 0);
        }

        [Export("initializeTree")]
        public void InitializeTree()
        {
            var entries = secretServerReader.Proxy.GetEntries();

            // A null or empty result leaves the tree unloaded, but ExpandAll still runs.
            if (entries != null && entries.Length > 0)
            {
                secretServerTreeViewModel.LoadItemsInTreeView(entries, credential.SecretServerUsername);
            }

            ovEntryTree.ExpandAll();
        }

        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
        {
            // Handles only selection changes from this tree controller. Every other notification
            // goes to the base implementation.
            if (keyPath == "selectedObjects".ToNSString())
            {
                if (observedObject == tcEntryTree)
                {
                    // When the controller is not hosted in a dialog, DialogHost is null and
                    // selection changes have no effect.
                    if (DialogHost != null)
                    {
                        DialogHost.OKButton.Enabled = SelectedSecretServerEntry != null;
                    }

                    return;
                }
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        public override bool Release()
        {
            // The observer is removed only after the base release succeeds. When the base returns
            // false, the observer stays registered.
            if (!base.Release())
                return false;

            tcEntryTree.RemoveObserver(this, "selectedObjects");
            return true;
        }

        private class TreeDelegate : NSOutlineViewDelegate
        {
            private readonly ImageListIndexToImageTransformer indexInImageListTransformer;

            public TreeDelegate(ImageList imageList)
            {
                indexInImageListTransformer = new ImageListIndexToImageTransformer(imageList);
            }

            /// <summary>
            /// Each cell comes from the "dataTemplate" view, with its text bound to Title and its
            /// image to ImageIndex through the image-list transformer.
            /// </summary>
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                NSTableCellView view = (NSTableCellView)outlineView.MakeView("dataTemplate", this);
                view.TextField.Bind("value", item, "Title", ObjectHelper.NSDictionaryEmpty);
                view.ImageView.Bind("value", item, "ImageIndex", NSDictionary.FromObjectAndKey(indexInImageListTransformer, AppkitConstants.NSValueTransformerBindingOption));
                return view;
            }
        }
    }
}
