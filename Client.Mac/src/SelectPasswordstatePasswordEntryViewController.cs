/*
 * Shows Passwordstate password entries in a filterable outline view and lets the user pick one or
 * clear the choice. When a credential is given, the constructor builds a PasswordstateReader, and
 * InitializeTree, queued through RefreshTree, loads its passwords into a tree model that bindings
 * read as treeItems. Setting Filter re-filters that model and expands every node. AwakeFromNib
 * starts observing the tree controller's selection, and Release stops it. Each selection change
 * re-evaluates whether OK is allowed, which needs a selected node tagged with an RDMPassword whose
 * PasswordID is not -1. The extra Clear button empties the selection and closes with OK, so
 * CurrentPassword then reads null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ObjCRuntime;
using Client;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectPasswordstatePasswordEntryViewController")]
    public class SelectPasswordstatePasswordEntryViewController : BaseViewController
    {
        private readonly CredentialsConnection creds;
        private readonly PasswordstateReader reader;
        /// <summary>
        /// Created in code rather than in the nib, and handed to the dialog host through
        /// AdditionalDialogControls.
        /// </summary>
        private readonly NSButton btnClear = new NSButton();
        private readonly PasswordstatePasswordTreeViewModel treeView = new PasswordstatePasswordTreeViewModel();

        public SelectPasswordstatePasswordEntryViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectPasswordstatePasswordEntryViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Without a credential the reader stays null, so InitializeTree returns at once and the
        /// tree stays empty.
        /// </summary>
        public SelectPasswordstatePasswordEntryViewController(CredentialsConnection credential = null) : base("SelectPasswordstatePasswordEntryViewController", NSBundle.MainBundle)
        {
            if (credential != null)
            {
                creds = credential;
                reader = new PasswordstateReader(creds);
            }
        }

        #region IBOutlets

        [Outlet]
        AppKit.NSOutlineView ovEntryTree { get; set; }

        [Outlet]
        AppKit.NSTreeController tcEntryTree { get; set; }

        [Action("butRefreshClick:")]
        void ButRefreshClick(Foundation.NSObject sender)
        {
            RefreshTree();
        }

        void ReleaseDesignerOutlets()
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
        #endregion

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get { return new [] { btnClear }; }
        }

        public RDMPassword CurrentPassword
        {
            get
            {
                if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(tcEntryTree.SelectedObjects))
                {
                    return null;
                }
                // Nodes whose Tag is null or is not an RDMPassword count as no selection.
                if (tcEntryTree.SelectedObjects[0] is ITreeListNode node && node.Tag != null)
                {
                    return node.Tag as RDMPassword;
                }
                return null;
            }
        }

        [Export("filter")]
        public string Filter
        {
            get { return treeView.Filter; }
            set
            {
                // The filter change is bracketed by treeItems notifications so that bound controls
                // reload the filtered tree, and all nodes are expanded before observers refresh.
                WillChangeValue("treeItems");
                treeView.Filter = value;
                treeView.FilterEntries();
                ovEntryTree.ExpandAll();
                DidChangeValue("treeItems");
            }
        }

        [Export("treeItems")]
        public TreeList TreeItems
        {
            get { return (TreeList)treeView.TreeView; }
        }

        public SelectPasswordstatePasswordEntryView View
        {
            get { return (SelectPasswordstatePasswordEntryView)base.View; }
        }

        public bool ShowClear
        {
            get { return !btnClear.Hidden; }
            set { btnClear.Hidden = !value; }
        }

        /// <summary>
        /// Cocoa looks up this class method by name to learn which keys affect treeItems, and the
        /// set returned here names only treeItems.
        /// </summary>
        [Export("keyPathsForValuesAffectingTreeItems")]
        public static NSSet GetKeyValuePathsForValuesAffectingTreeItems()
        {
            return new NSSet(new [] { "treeItems" });
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            btnClear.Title = Properties.UIResources.butClear;
            btnClear.BezelStyle = NSBezelStyle.Rounded;
            btnClear.Bordered = true;

            btnClear.Font = NSFont.SystemFontOfSize(13);
            btnClear.SetButtonType(NSButtonType.MomentaryPushIn);
            // Clearing the selection before closing with OK makes the caller read a null
            // CurrentPassword, which signals that the choice was removed.
            btnClear.Activated += (sender, e) => {
                tcEntryTree.SelectionIndexPaths = new NSIndexPath[0];
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            };

            ovEntryTree.DoubleClick += (sender, e) => {
                // A double click closes the dialog only when the current selection would also
                // enable OK.
                if (DialogHost.OKButton.Enabled) {
                    DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                }
            };
            ovEntryTree.Delegate = new DelegateWithImageList(treeView.ImageList);
            // Entries are sorted by Name with a localized, case-insensitive comparison.
            tcEntryTree.SortDescriptors = new[] { new NSSortDescriptor("Name", true, new Selector("localizedCaseInsensitiveCompare:")) };
            
            RefreshTree();
            SetControlStates();
            // The observer is registered after the first refresh and has to be removed in Release,
            // which is why Release is overridden.
            tcEntryTree.AddObserver(this, new NSString("selectedObjects"), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        private class DelegateWithImageList : NSOutlineViewDelegate {
            private readonly ImageListIndexToImageTransformer imageListTransformer;
            public DelegateWithImageList(ImageList imageList) {
                imageListTransformer = new ImageListIndexToImageTransformer(imageList);
            }
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                // Each row reuses the nib cell named TreeListColumn, binding its text to the
                // item's Name and its image to ImageIndex, which the transformer maps to a picture
                // from the tree's image list.
                NSTableCellView result = (NSTableCellView)outlineView.MakeView("TreeListColumn", this);
                result.TextField.Bind("value", item, "Name", ObjectHelper.NSDictionaryEmpty);
                result.ImageView.Bind("value", item, "ImageIndex", NSDictionary.FromObjectAndKey(imageListTransformer, Client.AppkitConstants.NSValueTransformerBindingOption));
                return result;
            }
        }

        //We update the search field content in code instead of binding it because when in WhenChanged mode, it is impossible to force the update of the
        //control bindings
        [Export("initializeTree")]
        public void InitializeTree()
        {
            if (reader == null)
            {
                return;
            }
            // Each password is keyed by its ToString text, and entries are ordered by that text
            // before they are loaded.
            var passwords = reader.GetPasswords()
                .Select(password => new KeyValuePair<string, RDMPassword>(password.ToString(), password))
                .OrderBy(entry => entry.Key).ToArray();
                
            // Resetting Filter first runs its setter, so the existing entries are re-filtered with
            // an empty filter before the new items are loaded.
            Filter = String.Empty;
            treeView.LoadItemsInTreeView(passwords);
            ovEntryTree.ExpandAll();
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            // Only selection changes from tcEntryTree are handled here, and every other
            // notification goes to the base class.
            if (keyPath == "selectedObjects")
            {
                if (ofObject == tcEntryTree)
                {
                    this.SetControlStates();
                    return;
                }
            }
            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool Release()
        {
            // The observer is removed only when the base release succeeds, and false is passed
            // back unchanged.
            if (!base.Release())
            {
                return false;
            }
            tcEntryTree.RemoveObserver(this, new NSString("selectedObjects"), IntPtr.Zero);
            return true;
        }

        #region Control state

        private void RefreshTree()
        {
            // A zero delay queues initializeTree on the run loop instead of calling it directly,
            // so loading from AwakeFromNib happens after the current pass finishes.
            PerformSelector(new Selector("initializeTree"), null, 0);
        }

        private void SetControlStates()
        {
            var pwd = CurrentPassword;
            // An entry whose PasswordID is -1 cannot be confirmed even when it is selected.
            DialogHost.OKButton.Enabled = pwd != null && pwd.PasswordID != -1;
        }

        #endregion
    }
}
