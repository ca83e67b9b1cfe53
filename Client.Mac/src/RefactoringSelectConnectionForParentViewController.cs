/*
 * Dialog step for choosing the connections that become children of a parent, shown as a
 * searchable, read-only tree. The constructor fixes the source list, which is the given sessions
 * or else the current UI engine's sessions. AwakeFromNib loads that list into a tree view model
 * exposed as arrangedObjects, adds Expand all and Collapse all buttons to the dialog, and sets up
 * key-value observing. Selection changes from the tree controller turn the OK button on or off,
 * and edits to the search field rebuild the filtered tree. Two checkbox values are read from the
 * options at start and written back on OK, and Release must remove both observers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RefactoringSelectConnectionForParentViewController")]
    public class RefactoringSelectConnectionForParentViewController : BaseViewController
    {
        /// <summary>
        /// Unfiltered source list; every search rebuilds the tree from this full set, so filters do
        /// not stack.
        /// </summary>
        private readonly Connection[] _sessions;
        /// <summary>
        /// Backing field for the KVO-compliant searchString property that the search field is bound
        /// to.
        /// </summary>
        private string _searchString;
        private bool _useInheritedVPN;
        private bool _useParentCredentials;
        private Guid[] _selectedConnectionGuids;
        private NSArray _selectionIndexPaths;
        private NSButton _collapseAllButton = new NSButton();
        private NSButton _expandAllButton = new NSButton();
        private readonly Client.ConnectionTreeViewModel connectionTreeViewModel = new Client.ConnectionTreeViewModel();
        #region Constructors

        // Called when created from unmanaged code
        public RefactoringSelectConnectionForParentViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public RefactoringSelectConnectionForParentViewController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public RefactoringSelectConnectionForParentViewController(Connection[] sessions = null) : base("RefactoringSelectConnectionForParentViewController", NSBundle.MainBundle)
        {
            // Null means all sessions of the current UI engine; an empty array gives an empty
            // tree.
            if (sessions == null)
            {
                _sessions = Managers.EngineCurrencyManager.CurrentUIEngine.Sessions;
            }
            else
            {
                _sessions = sessions;
            }
        }

        #endregion

        #region Outlets

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSOutlineView ovConnections { get; set; }

        [Outlet]
        private NSTreeController tcConnections { get; set; }

        [Outlet]
        private NSTextField txtSearchField { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (ovConnections != null)
            {
                ovConnections.Dispose();
                ovConnections = null;
            }

            if (tcConnections != null)
            {
                tcConnections.Dispose();
                tcConnections = null;
            }

            if (txtSearchField != null)
            {
                txtSearchField.Dispose();
                txtSearchField = null;
            }
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmRefactoringSelectConnectionForParent_WizardTitle;
            this.headerView.Image = ImageResources.RibbonSubConnectionLarge;
            
            this.ovConnections.Delegate = new ImageListOutlineViewDelegate(Kernel.ImageService.SmallImageList);
            // Both settings are made before the first LoadConnectionList call, so the loaded tree
            // reflects them.
            this._connectionTreeViewModel.UseOptionFilter = false;
            this._connectionTreeViewModel.ReadOnly = true;
            this.connectionTreeViewModel.LoadConnectionList(_sessions);
            
            // Queues InitializeTree through the Objective-C selector with a zero delay, so
            // expansion runs on a later run-loop pass instead of inside AwakeFromNib.
            this.PerformSelector(new Selector("initializeTree"), null, 0);
            
            _collapseAllButton = new NSButton { Title = UIResources.butCollapseAll, BezelStyle = NSBezelStyle.Rounded, Bordered = true, Font = NSFont.SystemFontOfSize(13.0f) };
            _collapseAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _collapseAllButton.Activated += (s, e) => this.CollapseAll();
                        
            _expandAllButton = new NSButton { Title = UIResources.butExpandAll, BezelStyle = NSBezelStyle.Rounded, Bordered = true, Font = NSFont.SystemFontOfSize(13.0f) };
            _expandAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _expandAllButton.Activated += (s, e) => this.ExpandAll();

            // Paired with the removal in Release; ObserveValue handles the notifications.
            this.tcConnections.AddObserver(this, "selectedObjects".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Values and keys pair by position: true enables continuous updates, so searchString
            // changes on every keystroke, and the cue text is shown as the placeholder while the
            // field is empty.
            NSDictionary options = NSDictionary.FromObjectsAndKeys(
                new NSObject[] {            
                    NSNumber.FromBoolean(true),
                    UIResources.txtFilterCueBanner.ToNSString()},
                new NSObject[] {
                    AppkitConstants.NSContinuouslyUpdatesValueBindingOption,
                    AppkitConstants.NSNullPlaceholderBindingOption} );
                
            this.txtSearchField.Bind("value".ToNSString(), this, "searchString", options);
            // Observing its own searchString lets ObserveValue refilter the tree after each change
            // pushed by the binding.
            this.AddObserver(this, "searchString", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Sets the values through the properties so their change notifications reach any bound
            // controls.
            UseParentCredentials = OptionManager.OptionExtension.RefactoringParentInheritedParentCredentials;
            UseInheritedVPN = OptionManager.OptionExtension.RefactoringParentUseInheritedVPN;
            
            if (DialogHost != null)
            {
                // OK starts disabled until at least one connection resolves from the selection.
                this.DialogHost.OKButton.Enabled = CurrentConnection != null;
            }
        }
        
        #region Properties
        
        public RefactoringSelectConnectionForParentView View
        {
            get
            {
                return (RefactoringSelectConnectionForParentView) base.View;
            }
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get { return new NSControl[]{ _expandAllButton, _collapseAllButton }; }
        }

        [Export("useInheritedVPN")]
        public bool UseInheritedVPN
        {
            get { return _useInheritedVPN; }
            // Manual will/did notifications keep bindings up to date when code sets the value, as
            // AwakeFromNib does.
            set { this.WillChangeValue("useInheritedVPN"); _useInheritedVPN = value; this.DidChangeValue("useInheritedVPN"); }
        }
        
        [Export("useParentCredentials")]
        public bool UseParentCredentials
        {
            get { return _useParentCredentials; }
            set { this.WillChangeValue("useParentCredentials"); _useParentCredentials = value; this.DidChangeValue("useParentCredentials");  }
        }
        
        [Export("searchString")]
        private string searchString
        {
            get { return _searchString; }
            set { this.WillChangeValue("searchString"); _searchString = value; this.DidChangeValue("searchString"); }
        }

        /// <summary>
        /// Unlike the properties above, this setter sends no change notifications.
        /// </summary>
        [Export("selectionIndexPaths")]
        public NSArray SelectionIndexPaths
        {
            get { return _selectionIndexPaths; }
            set { _selectionIndexPaths = value; }
        }
        
        public Guid[] SelectedConnectionGuids
        {
            get { return _selectedConnectionGuids; }
            set { _selectedConnectionGuids = value; }
        }
        
        
        /// <summary>
        /// First resolved connection, or null when nothing resolves; drives the OK button's enabled
        /// state.
        /// </summary>
        public Connection CurrentConnection
        {
            get
            {
                Connection[] list = CurrentConnections;
                if (list.Length == 0)
                {
                    return null;
                }
                return list[0];
            }
        }
        
        /// <summary>
        /// Turns the selected tree nodes into a list of connections. A node whose Tag is not a
        /// Connection is treated as a folder and its connections are added by the model. Any other
        /// connection is added once, unless it is itself a Group.
        /// </summary>
        public Connection[] CurrentConnections
        {
            get
            {
                // Returns an empty array, never null, when there is no selection.
                if (!this._hasSelection)
                {
                    return new Connection[0];
                }
                List<Connection> connections = new List<Connection>();
                TreeListNode[] selections = this.SelectedNodes;

                if (this._connectionTreeViewModel != null && selections != null && selections.Length > 0)
                {
                    foreach (ITreeListNode node in selections)
                    {
                        Connection ses = ((ITagNode)node).Tag as Connection;
                        if (ses == null)
                        {
                            this._connectionTreeViewModel.AddGroupConnections(node, connections, false);
                        }
                        else if (connections.IndexOf(ses) < 0)
                        {
                            if (ses.ConnectionType != ConnectionType.Group)
                            {
                                connections.Add(ses);                                
                            }
                        }
                    }
                }
                return connections.ToArray();
            }
        }

        private Client.ConnectionTreeViewModel _connectionTreeViewModel
        {
            get
            {
                return this.connectionTreeViewModel;
            }
        }

        [Export("arrangedObjects")]
        public TreeList ArrangedObjects => (TreeList)connectionTreeViewModel.TreeView;

        /// <summary>
        /// A clicked row, which NSTableView reports as -1 when there is none, counts as a selection
        /// even if the tree controller has no selected objects.
        /// </summary>
        private bool _hasSelection
        {
            get
            {   
                if (this.ovConnections.ClickedRow > -1)
                    return true;

                return this.tcConnections.SelectedObjects.Length > 0;
            }
        }
         
        /// <summary>
        /// Nodes the user acted on. If a row was clicked and fewer than two rows are selected, only
        /// the clicked row's node is returned; for example, with one row selected and another row
        /// clicked, the clicked row wins, but with three rows selected the three selected nodes are
        /// returned.
        /// </summary>
        public TreeListNode[] SelectedNodes
        {
            get
            {
                if (_hasSelection && this.ovConnections != null && this.tcConnections != null)
                {
                    if (this.ovConnections.ClickedRow > -1)
                    {
                        if (this.tcConnections.SelectedObjects.Length < 2)
                        {
                            NSTreeNode node = (NSTreeNode) this.ovConnections.ItemAtRow(this.ovConnections.ClickedRow);
                            
                            if(node != null)
                                return new TreeListNode[] {(TreeListNode) node.RepresentedObject};
                        }
                    }                        
                    return this.tcConnections.SelectedObjects.Cast<TreeListNode>().ToArray();
                }
                return new TreeListNode[0];
            }
        }
        #endregion

        #region Methods
        public void CollapseAll()
        {
            this.ovConnections.CollapseAll();
        }

        public void ExpandAll()
        {
            this.ovConnections.ExpandAll();
        }
        
        /// <summary>
        /// Exported so the delayed selector call from AwakeFromNib can reach it.
        /// </summary>
        [Export("initializeTree")]
        public void InitializeTree()
        {
            this.ovConnections.ExpandAll();
        }
        
        /// <summary>
        /// Routes both self-registered observations: selection changes on the tree controller
        /// refresh the OK button, and searchString changes refilter; any other key path goes to the
        /// base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if (keyPath == "selectedObjects".ToNSString())
            {
                if (ofObject == this.tcConnections)
                {
                    if (DialogHost != null)
                    {
                        this.DialogHost.OKButton.Enabled = CurrentConnection != null;
                    }
                    return;
                }
            }

            if (keyPath == "searchString")
            {
                this.HandleSearchFilter();
                return;
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }
        
        
        /// <summary>
        /// Persists both checkbox values to the options so the next dialog starts with them, then
        /// lets the base class decide whether OK goes ahead.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            OptionManager.OptionExtension.RefactoringParentInheritedParentCredentials = _useParentCredentials;
            OptionManager.OptionExtension.RefactoringParentUseInheritedVPN = _useInheritedVPN;

            return base.OnBeforeOKClick();
        }
        
        /// <summary>
        /// Removes the observers only when the base release succeeds; otherwise it returns false
        /// and they stay registered.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            this.tcConnections.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
            this.RemoveObserver(this, "searchString", IntPtr.Zero);
            
            return true;
        }
        
        
        /// <summary>
        /// Applies the search text as the model's filter, rebuilds the tree from the full session
        /// list, reloads the outline view and expands it so matches deep in the tree are visible.
        /// </summary>
        private void HandleSearchFilter()
        {
            _connectionTreeViewModel.CustomFilterString = _searchString;
            _connectionTreeViewModel.LoadConnectionList(_sessions);
            this.ovConnections.ReloadData();
            this.ExpandAll();
        }        
        
        #endregion
        
        /// <summary>
        /// A helper class to display a tree list view.
        /// </summary>
        private class ImageListOutlineViewDelegate : NSOutlineViewDelegate
        {
            private readonly ImageListIndexToImageTransformer _imageListIndexToImageTransformer;

            public ImageListOutlineViewDelegate(ImageList imageList)
            {
                _imageListIndexToImageTransformer = new ImageListIndexToImageTransformer(imageList);
            }

            /// <summary>
            /// Same cell choice as the batch-edit dialog: index path length 1 means a top-level
            /// node with a HeaderCell and caption only, while deeper nodes get a TextCell with
            /// caption and ImageId-bound icon.
            /// </summary>
            public override AppKit.NSView GetView(AppKit.NSOutlineView outlineView, AppKit.NSTableColumn tableColumn, Foundation.NSObject item)
            {
                bool isRoot = ((AppKit.NSTreeNode)item).IndexPath.Length == 1;
                
                NSTableCellView result = (NSTableCellView) outlineView.MakeView(isRoot ? "HeaderCell" : "TextCell" , this);
                result.TextField.Bind("value".ToNSString(), item, "RepresentedObject.Caption", ObjectHelper.NSDictionaryEmpty);

                if (!isRoot)
                {
                    result.ImageView.Bind("value".ToNSString(), item, "RepresentedObject.ImageId", NSDictionary.FromObjectAndKey(this._imageListIndexToImageTransformer, AppkitConstants.NSValueTransformerBindingOption));
                }
                
                return result;
            }
        }
    }
}
