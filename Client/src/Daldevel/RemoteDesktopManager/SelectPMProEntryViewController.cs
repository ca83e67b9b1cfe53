/*
 * Presents a filterable tree of PMPro entries for a CredentialsConnection. It exposes the selected
 * entry's account and resource IDs and names to the caller. A PMProServerTreeViewModel holds the
 * items, and TreeItems exposes them to bindings. Setting Filter re-filters the model, and
 * keyPathsForValuesAffectingTreeItems makes bindings re-read TreeItems afterwards. AwakeFromNib
 * sets up the extra dialog buttons, the outline delegate and the sorting. It then schedules
 * InitializeTree and ties the host's OK button to having a selection. The selectedObjects observer
 * it adds is removed again in Release.
 */
using System;
using System.Collections.Generic;

using AppKit;
using Foundation;
using ObjCRuntime;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Core.ViewModels;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectPMProEntryViewController")]
    public class SelectPMProEntryViewController : BaseViewController
    {
        #region Members

        /// <summary>
        /// Set only by the constructor that takes a connection. When it is null, InitializeTree
        /// loads no items.
        /// </summary>
        private CredentialsConnection _connection;
        private readonly PMProServerTreeViewModel _treeViewModel = new PMProServerTreeViewModel();

        /// <summary>
        /// Created when the controller is built and configured in AwakeFromNib.
        /// AdditionalDialogControls hands them to the dialog host.
        /// </summary>
        readonly NSButton _expandAllButton = new NSButton();
        readonly NSButton _collapseAllButton = new NSButton();

        #endregion

        #region Properties

        public SelectPMProEntryViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SelectPMProEntryViewController(NSCoder coder) : base(coder) { }

        public SelectPMProEntryViewController(CredentialsConnection connection) : base(nameof(SelectPMProEntryViewController), NSBundle.MainBundle)
        {
            _connection = connection;
        }

        public new SelectPMProEntryView View
        {
            get
            {
                return (SelectPMProEntryView)base.View;
            }
        }

        #endregion

        #region Outlets

        [Outlet]
        NSOutlineView ovEntryTree { get; set; }

        [Outlet]
        NSTreeController tcEntryTree { get; set; }

        #endregion

        #region Control Accessors

        /// <summary>
        /// This accessor and the three below return null when no credential row is selected.
        /// </summary>
        public string AccountID
        {
            get
            {
                var credential = SelectedPMCredential;

                if (credential == null) return null;

                return credential.AccountID;
            }
        }

        public string AccountName
        {
            get
            {
                var credential = SelectedPMCredential;

                if (credential == null) return null;

                return credential.AccountName;
            }
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                // Returns the same two button instances on every call.
                return new[] { _expandAllButton, _collapseAllButton };
            }
        }

        [Export("filter")]
        public string Filter
        {
            get
            {
                return _treeViewModel.Filter;
            }
            set
            {
                // The order is: store the filter, re-filter the model, expand the tree so matches
                // are visible, then notify. The treeItems dependency refreshes the bound tree
                // controller.
                WillChangeValue("filter");
                _treeViewModel.Filter = value;
                _treeViewModel.FilterEntries();
                ((NSOutlineView)ovEntryTree).ExpandAll();
                DidChangeValue("filter");
            }
        }

        public string ResourceID
        {
            get
            {
                var credential = SelectedPMCredential;

                if (credential == null) return null;

                return credential.ResourcesID;
            }
        }

        public string ResourceName
        {
            get
            {
                var credential = SelectedPMCredential;

                if (credential == null) return null;

                return credential.ResourcesName;
            }
        }

        public Client.PMProCredentialInfo SelectedPMCredential
        {
            get
            {
                // Only the first selected object is considered. A node that is not an
                // ITreeListNode, or whose Tag is not a PMProCredentialInfo, yields null.
                if (tcEntryTree.SelectedObjects.Length > 0)
                {
                    ITreeListNode node = tcEntryTree.SelectedObjects[0] as ITreeListNode;
                    if (node != null)
                    {
                        return node.Tag as PMProCredentialInfo;
                    }
                }

                return null;
            }
        }

        #endregion

        #region Bindings

        [Export("treeItems")]
        public Client.TreeList TreeItems
        {
            get
            {
                // Throws InvalidCastException if the model's TreeView is not a Client.TreeList.
                return (Client.TreeList)_treeViewModel.TreeView;
            }
        }

        [Export("keyPathsForValuesAffectingTreeItems")]
        public static NSSet GetKeyValuePathsForValuesAffectingTreeItems()
        {
            // Declares treeItems as dependent on filter, so every filter change notification also
            // tells observers of treeItems to re-read it.
            return new NSSet(new string[] { ("filter") });
        }

        #endregion

        #region Lifecycle
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            _expandAllButton.Title = UIResources.butExpandAll;
            _expandAllButton.BezelStyle = NSBezelStyle.Rounded;
            _expandAllButton.Bordered = true;
            _expandAllButton.Font = NSFont.SystemFontOfSize(13);
            _expandAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _expandAllButton.Activated += delegate
            {
                ((NSOutlineView)ovEntryTree).ExpandAll();
            };

            _collapseAllButton.Title = UIResources.butCollapseAll;
            _collapseAllButton.BezelStyle = NSBezelStyle.Rounded;
            _collapseAllButton.Bordered = true;
            _collapseAllButton.Font = NSFont.SystemFontOfSize(13);
            _collapseAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _collapseAllButton.Activated += delegate
            {
                ((NSOutlineView)ovEntryTree).CollapseAll();
            };

            // The delegate builds each row's cell and resolves the row image through the model's
            // image list.
            ovEntryTree.Delegate = new EntryOutlineViewDelegate(_treeViewModel.ImageList);
            // Sorts ascending on each item's "Sort" key using compare:.
            tcEntryTree.SortDescriptors = new[] { new NSSortDescriptor("Sort", true, new Selector("compare:")) };

            // A zero delay defers tree loading to a later run-loop pass, after AwakeFromNib has
            // returned and the outlets and bindings are in place.
            this.PerformSelector(new Selector("initializeTree"), null, 0);

            if (DialogHost != null)
            {
                // Binds the OK button's enabled state to the tree controller's selectedObjects
                // through the NSIsNotNil transformer.
                DialogHost.OKButton.Bind(nameof(NSButton.EnabledBool).ToNSString(), tcEntryTree, "selectedObjects", NSDictionary.FromObjectAndKey((NSObject)
                AppkitConstants.NSIsNotNilTransformerName, (NSObject)AppkitConstants.NSValueTransformerNameBindingOption));
            }

            // Registered here and removed in Release with the same key path and context.
            tcEntryTree.AddObserver(this, "selectedObjects".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        [Export("initializeTree")]
        public void InitializeTree()
        {
            // The tree is still expanded when no connection was given.
            if (_connection != null)
            {
                _treeViewModel.LoadItemsInTreeView(_connection);
            }

            ((NSOutlineView)ovEntryTree).ExpandAll();
        }

        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
        {
            if (keyPath == "selectedObjects".ToNSString())
            {
                // Only notifications coming from this controller's own tree controller are handled
                // here.
                if (observedObject == tcEntryTree)
                {
                    if (DialogHost != null)
                        DialogHost.OKButton.Enabled = SelectedPMCredential != null;
                    return;
                }
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        public override bool Release()
        {
            // The observer is removed only after a successful base release.
            if (!base.Release()) return false;

            tcEntryTree.RemoveObserver(this, "selectedObjects", IntPtr.Zero);

            return true;
        }
        #endregion

        void ReleaseDesignerOutlets()
        {
            // Disposes the tree controller and then the outline view, clearing each reference so a
            // repeated call skips them.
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
        /// Builds the outline view's cells and binds them to each node's text and image index.
        /// </summary>
        private class EntryOutlineViewDelegate : NSOutlineViewDelegate
        {
            private readonly ImageListIndexToImageTransformer _imageTransformer;

            public EntryOutlineViewDelegate(Core.Graphics.ImageList imageList)
            {
                _imageTransformer = new ImageListIndexToImageTransformer(imageList);
            }

            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                // Reuses the "DataCell" view from the nib. The text binds to
                // representedObject.Text, and the image binds to ImageIndex, which the image-list
                // transformer turns into an image.
                var cellView = (NSTableCellView)outlineView.MakeView("DataCell", this);
                cellView.TextField.Bind("value".ToNSString(), item, "representedObject.Text", ObjectHelper.NSDictionaryEmpty);
                cellView.ImageView.Bind("value".ToNSString(), item, "representedObject.ImageIndex", NSDictionary.FromObjectAndKey((NSObject)_imageTransformer, (NSObject)AppkitConstants.NSValueTransformerBindingOption));
                return cellView;
            }
        }
    }
}
