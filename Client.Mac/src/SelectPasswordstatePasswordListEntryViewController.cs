/*
 * Lets the user pick one password list, read from a credential's PasswordstateReader, in a
 * filterable outline tree. AwakeFromNib sets up an extra Clear button, the outline delegate and
 * the title sort. It then queues InitializeTree and starts observing the tree controller's
 * selection. InitializeTree loads the lists into _treeSource, which is exposed to key-value coding
 * as treeItems, and any change to filter marks that key as changed. Each selection change passes
 * through ObserveValue to UpdateOKButtonEnabled, and Release removes the observer that
 * AwakeFromNib added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Core.Graphics;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SelectPasswordstatePasswordListEntryViewController")]
    public class SelectPasswordstatePasswordListEntryViewController : BaseViewController
    {
        private readonly CredentialsConnection _credential;
        private readonly PasswordstateReader _reader;
        private readonly NSButton _clearButton = new NSButton();
        private readonly PasswordstatePasswordListTreeViewModel _treeSource = new PasswordstatePasswordListTreeViewModel();

        public SelectPasswordstatePasswordListEntryViewController(nint handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public SelectPasswordstatePasswordListEntryViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// With a null credential, both _credential and _reader stay null, so InitializeTree
        /// returns early and the tree stays empty.
        /// </summary>
        public SelectPasswordstatePasswordListEntryViewController(CredentialsConnection credential = null)
            : base(UIResources.SelectPasswordstatePasswordListEntryViewController, NSBundle.MainBundle)
        {
            if (credential != null)
            {
                this._credential = credential;
                this._reader = new PasswordstateReader(this._credential);
            }
        }

        #region Outlets
        [Outlet]
        private NSOutlineView ovEntryTree { get; set; }

        [Outlet]
        private NSTreeController tcEntryTree { get; set; }
        #endregion

        #region Actions
        [Action ("butRefreshClick:")]
        private void ButRefreshClickAction(NSObject sender)
        {
            this.InitData();
        }
        #endregion

        /// <summary>
        /// Disposes each outlet that is set and clears its property, so a repeated call does
        /// nothing.
        /// </summary>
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

        #region Properties

        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { this._clearButton };

        /// <summary>
        /// Reads only the first selected node and returns its Tag if that is an RDMPasswordList. It
        /// returns null when nothing is selected or the tag has another type.
        /// </summary>
        public RDMPasswordList CurrentPasswordList
        {
            get
            {
                if (ArrayUtils.IsNullOrEmpty(this.tcEntryTree.SelectedObjects))
                {
                    return null;
                }

                var item = this.tcEntryTree.SelectedObjects[0] as ITreeListNode;

                return item?.Tag as RDMPasswordList;
            }
        }

        [Export("filter")]
        public string Filter
        {
            get
            {
                return this._treeSource.Filter;
            }
            // WillChangeValue and DidChangeValue wrap the update so observers of filter, and
            // through the dependency below of treeItems, see the model only after it has been
            // re-filtered and expanded.
            set
            {
                this.WillChangeValue("filter");
                this._treeSource.Filter = value;
                this._treeSource.FilterEntries();
                this.ovEntryTree.ExpandAll();
                this.DidChangeValue("filter");
            }
        }

        public bool ShowClear
        {
            get { return !this._clearButton.Hidden; }
            set { this._clearButton.Hidden = !value; }
        }

        [Export("treeItems")]
        public TreeList TreeItems => (TreeList)this._treeSource.TreeView;

        public new SelectPasswordstatePasswordListEntryView View => (SelectPasswordstatePasswordListEntryView)base.View;

        /// <summary>
        /// Declares treeItems dependent on filter, so every Filter change makes anything bound to
        /// treeItems read TreeItems again.
        /// </summary>
        [Export("keyPathsForValuesAffectingTreeItems")]
        public static NSSet GetKeyValuePathsForValuesAffectingTreeItems()
        {
            return new NSSet("filter");
        }

        #endregion

        #region NSController overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this._clearButton.Title = UIResources.butClear;
            this._clearButton.BezelStyle = NSBezelStyle.Rounded;
            this._clearButton.Bordered = true;
            this._clearButton.Font = NSFont.SystemFontOfSize(13);
            this._clearButton.SetButtonType(NSButtonType.MomentaryPushIn);
            // Clearing the selection before closing with OK means CurrentPasswordList is null when
            // the caller reads the result.
            this._clearButton.Activated += (s, e) =>
            {
                this.tcEntryTree.SelectionIndexPaths = new NSIndexPath[0];
                this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            };

            // A double-click acts as OK only while OK is enabled, so it cannot close the dialog
            // without a valid list selected.
            this.ovEntryTree.DoubleClick += (sender, e) =>
            {
                if (this.DialogHost.OKButton.Enabled)
                {
                    this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                }
            };

            this.ovEntryTree.Delegate = new PasswordListDelegate(this._treeSource.ImageList);
            this.tcEntryTree.SortDescriptors = new[] { new NSSortDescriptor("title", true, new Selector("localizedCaseInsensitiveCompare:")) };

            this.InitData();

            this.UpdateOKButtonEnabled();

            this.tcEntryTree.AddObserver(this, "selectionIndexPaths", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        [Export("initializeTree")]
        public void InitializeTree()
        {
            if (this._reader == null)
            {
                return;
            }

            // Each list is keyed by its ToString text and the entries are ordered by that key
            // before loading.
            KeyValuePair<string, RDMPasswordList>[] passwordListEntries = this._reader.GetPasswordLists().Select(pl => new KeyValuePair<string, RDMPasswordList>(pl.ToString(), pl)).OrderBy(pl => pl.Key).ToArray();

            // Setting Filter first re-filters and expands the tree with an empty filter, so the
            // newly loaded items are not hidden by an earlier filter.
            this.Filter = string.Empty;
            this._treeSource.LoadItemsInTreeView(passwordListEntries);
            this.ovEntryTree.ExpandAll();
        }

        /// <summary>
        /// Only selection changes coming from tcEntryTree are handled here; every other
        /// notification goes to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, nint context)
        {
            if ((string)keyPath == "selectionIndexPaths" && control == this.tcEntryTree)
            {
                this.UpdateOKButtonEnabled();
            }
            else
            {
                base.ObserveValue(keyPath, control, change, context);
            }
        }

        public override bool Release()
        {
            // The observer is removed only when the base Release succeeds, and with the same key
            // path and zero context used in AwakeFromNib.
            if (!base.Release()) return false;
            this.tcEntryTree.RemoveObserver(this, "selectionIndexPaths", IntPtr.Zero);
            return true;
        }

        #endregion

        #region Private Methods

        private void InitData()
        {
            // PerformSelector with a zero delay queues initializeTree on the run loop instead of
            // calling it directly, so AwakeFromNib and the refresh action return before the lists
            // are read.
            this.PerformSelector(new Selector("initializeTree"), null, 0);
        }

        private void UpdateOKButtonEnabled()
        {
            var selection = this.CurrentPasswordList;
            // OK is enabled only for a selected list whose PasswordListID is not -1. For example,
            // a selection whose Tag is not an RDMPasswordList, or a list with ID -1, leaves OK
            // disabled.
            this.DialogHost.OKButton.Enabled = selection != null && selection.PasswordListID != -1;
        }

        #endregion

        /// <summary>
        /// Supplies the outline cells and turns each node's image index into an image from the tree
        /// model's ImageList.
        /// </summary>
        private class PasswordListDelegate : NSOutlineViewDelegate
        {
            private readonly ImageListIndexToImageTransformer _transformer;

            public PasswordListDelegate(ImageList imageList)
            {
                this._transformer = new ImageListIndexToImageTransformer(imageList);
            }

            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                // Reuses the "treeCellView" cell. It binds the text field to the node's title, and
                // binds the image view to its imageIndex through the transformer.
                var view = (NSTableCellView)outlineView.MakeView("treeCellView", this);

                view.TextField.Bind("value".ToNSString(), item, "title", ObjectHelper.NSDictionaryEmpty);
                view.ImageView.Bind("value".ToNSString(), item, "imageIndex", NSDictionary.FromObjectAndKey(this._transformer, AppkitConstants.NSValueTransformerBindingOption));

                return view;
            }
        }
    }
}
