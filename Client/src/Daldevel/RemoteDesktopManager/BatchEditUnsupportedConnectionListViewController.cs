/*
 * Presents a list of connections in a read-only outline inside a dialog step, with the OK button
 * relabelled "Continue". The controller's Connection[] constructor loads the connections into a
 * ConnectionTreeViewModel before the view is loaded. AwakeFromNib then sets the header, installs a
 * cell delegate and expands every node. ArrangedObjects exposes the model's tree under the key
 * "arrangedObjects" for Cocoa bindings. The two registered view classes only forward the
 * native-handle and NSCoder constructors to BaseView so that XIB files can instantiate them.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BatchEditUnsupportedConnectionListView")]
	public class BatchEditUnsupportedConnectionListView : BaseView
	{
		public BatchEditUnsupportedConnectionListView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditUnsupportedConnectionListView(NSCoder coder) : base(coder)
		{
		}
	}




	[Register("BatchEditUnsupportedConnectionListViewController")]
    public class BatchEditUnsupportedConnectionListViewController : BaseViewController
    {

        #region NSView OutLets
        private HeaderView _headerView;
        private NSOutlineView _ovConnections;
        private NSTreeController _tcConnections;
        #endregion

        private ConnectionTreeViewModel _connectionTreeViewModel;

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

        /// <summary>
        /// This constructor is the one for code use: it loads the named XIB from the main bundle
        /// and fills the tree model straight away, so the data is ready before AwakeFromNib runs.
        /// </summary>
        public BatchEditUnsupportedConnectionListViewController(Connection[] unsupportedConnections) : base("BatchEditUnsupportedConnectionListView", NSBundle.MainBundle)
        {
            LoadConnectionList(unsupportedConnections);
        }
        #endregion


        #region OutLets
        [Outlet]
        private HeaderView headerView
        {
            get { return this._headerView; }
            set { this._headerView = value; }
        }

        [Outlet]
        private NSOutlineView ovConnections
        {
            get { return this._ovConnections; }
            set { this._ovConnections = value; }
        }

        [Outlet]
        NSTreeController tcConnections
        {
            get { return this._tcConnections; }
            set { this._tcConnections = value; }
        }

        void ReleaseDesignerOutlets()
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

		#region Properties

		/// <summary>
		/// Exported as "arrangedObjects" so key-value coding and bindings can reach the model's
		/// tree; the "as" cast yields null when TreeView is not a TreeList.
		/// </summary>
		[Export("arrangedObjects")]
		public TreeList ArrangedObjects
		{
			get { return ConnectionsTreeViewModel.TreeView as TreeList; }
		}


		public new BatchEditUnsupportedConnectionListView View => (BatchEditUnsupportedConnectionListView)base.View;


		/// <summary>
		/// Creates the model on first access, whether that comes from the constructor's load or
		/// from a binding reading ArrangedObjects, so both always see the same instance.
		/// </summary>
		private ConnectionTreeViewModel ConnectionsTreeViewModel {
			get
			{
				if (_connectionTreeViewModel == null)
					_connectionTreeViewModel = new ConnectionTreeViewModel();

				return _connectionTreeViewModel;
			}
		}
        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmBatchEditUnsupportedConnectionList_WizardTitle;
            headerView.Image = ImageResources.RibbonSecurityGroupLarge;

            // The delegate receives the small image list so that data rows can turn a stored image
            // index into a picture.
            ovConnections.Delegate = new Delegates(Kernel.ImageService.SmallImageList);

            // Reaches through DialogHost without a null check, so this controller expects to be
            // hosted in a dialog by the time its nib awakes.
            DialogHost.OKButton.Title = UIResources.butContinue;
            ovConnections.ExpandAll();

        }



		private void LoadConnectionList(Connection[] connections)
		{
			ConnectionsTreeViewModel.LoadConnectionList(connections);
		}

		#region NSOutlineViewDelegate

		private class Delegates : NSOutlineViewDelegate
        {
            private readonly ImageListIndexToImageTransformer _transformer;

            public Delegates(Core.Graphics.ImageList smallImageList)
            {
				_transformer = new ImageListIndexToImageTransformer(smallImageList);
			}

            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                // An index path of length 1 marks a top-level node: a node at [0] gets a header
                // cell, while one at [0, 2] gets a data cell.
                bool isParent = ((NSTreeNode)item).IndexPath.Length == 1;

                // The identifiers must match cell views defined for the outline view in the XIB,
                // since MakeView looks them up by name.
                NSTableCellView view = (NSTableCellView)outlineView.MakeView(isParent ? "HeaderCell" : "DataCell", this);

                view.TextField.Bind("Value", item, "name", ObjectHelper.NSDictionaryEmpty);

                // Only data rows bind an image; the transformer converts the node's "image" value,
                // an image-list index, into the picture shown.
                if (!isParent)
                    view.ImageView.Bind("Value", item, "image", NSDictionary.FromObjectAndKey(_transformer, AppkitConstants.NSValueTransformerBindingOption));

                return view;
            }
        }
        #endregion
    }


	[Register("BatchEditSecurityGroupView")]
	public class BatchEditSecurityGroupView : BaseView
	{
		public BatchEditSecurityGroupView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditSecurityGroupView(NSCoder coder) : base(coder)
		{
		}
	}
}
