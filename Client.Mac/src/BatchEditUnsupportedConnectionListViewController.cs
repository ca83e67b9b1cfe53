/*
 * Shows the connections handed to the constructor as a read-only tree inside a wizard dialog. The
 * constructor loads them into a connection tree view model, which is created on first use. The
 * model's tree is published to Cocoa under the key arrangedObjects. AwakeFromNib sets the header
 * title and image, installs the nested outline-view delegate that builds each row's cell, renames
 * the dialog's OK button and expands every node.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditUnsupportedConnectionListViewController")]
    public class BatchEditUnsupportedConnectionListViewController : BaseViewController
    {
        /// <summary>
        /// Backing field for the ConnectionTreeViewModel property, which creates the model on first
        /// read; code reads it through that property.
        /// </summary>
        private Client.ConnectionTreeViewModel connectionTreeViewModel;

        #region Constructors

        // Called when created from unmanaged code
        public BatchEditUnsupportedConnectionListViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public BatchEditUnsupportedConnectionListViewController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public BatchEditUnsupportedConnectionListViewController(Connection[] unsupportedConnections) : base("BatchEditUnsupportedConnectionListViewController", NSBundle.MainBundle)
        {
            // Fills the tree model during construction, so arrangedObjects already has the loaded
            // connections whenever it is read.
            ConnectionList(unsupportedConnections);
        }
        #endregion

        #region Outlets

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSOutlineView ovConnections { get; set; }

        [Outlet]
        private NSTreeController tcConnections { get; set; }

        /// <summary>
        /// Disposes each outlet that is still set and nulls it, so a repeated call skips the
        /// outlets already released.
        /// </summary>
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
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmBatchEditUnsupportedConnectionList_WizardTitle;
            this.headerView.Image = ImageResources.RibbonSecurityGroupLarge;

            // Rows get their cells from the nested delegate, which turns each node's ImageId into
            // an image from the shared small image list.
            this.ovConnections.Delegate = new ImageListOutlineViewDelegate(Kernel.ImageService.SmallImageList);
            // DialogHost is not null-checked here, so it must already be attached when the nib
            // wakes.
            this.DialogHost.OKButton.Title = UIResources.butContinue;

            this.ovConnections.ExpandAll();
        }

        public BatchEditUnsupportedConnectionListView View
        {
            get
            {
                return (BatchEditUnsupportedConnectionListView) base.View;
            }
        }
        
        /// <summary>
        /// Exported for key-value coding; the cast means the model's TreeView must be a TreeList,
        /// otherwise reading the key throws InvalidCastException.
        /// </summary>
        [Export("arrangedObjects")]
        public TreeList ArrangedObjects => (TreeList) ConnectionTreeViewModel.TreeView;
        
        private Client.ConnectionTreeViewModel ConnectionTreeViewModel
        {
            get
            {
                return this.connectionTreeViewModel ?? (this.connectionTreeViewModel = new Client.ConnectionTreeViewModel());
            }
        }
        
        private void ConnectionList(Connection[] c)
        {
            this.ConnectionTreeViewModel.LoadConnectionList(c);
        }
        
        /// <summary>
        /// A helper class to display a tree list view.
        /// </summary>
        private class ImageListOutlineViewDelegate : NSOutlineViewDelegate
        {
            private readonly ImageListIndexToImageTransformer _imageListIndexToImageTransformer;

            public ImageListOutlineViewDelegate(Core.Graphics.ImageList imageList)
            {
                _imageListIndexToImageTransformer = new ImageListIndexToImageTransformer(imageList);
            }

            /// <summary>
            /// Chooses the cell by tree depth: a node whose index path has one element, such as
            /// [0], is top-level and gets a HeaderCell with only its Caption bound, while a child
            /// such as [0,2] gets a TextCell whose image is also bound to ImageId through the
            /// index-to-image transformer.
            /// </summary>
            public override AppKit.NSView GetView(AppKit.NSOutlineView outlineView, AppKit.NSTableColumn tableColumn, Foundation.NSObject item)
            {
                bool isRoot = ((AppKit.NSTreeNode) item).IndexPath.Length == 1;

                NSTableCellView result = (NSTableCellView)outlineView.MakeView(isRoot ? "HeaderCell" : "TextCell", this);
                result.TextField.Bind("value".ToNSString(), item, "RepresentedObject.Caption", ObjectHelper.NSDictionaryEmpty);
                if (!isRoot)
                {
                    result.ImageView.Bind("value".ToNSString(), item, "RepresentedObject.ImageId", NSDictionary.FromObjectAndKey(_imageListIndexToImageTransformer, AppkitConstants.NSValueTransformerBindingOption));
                }

                return result;
            }
        }
    }
}
