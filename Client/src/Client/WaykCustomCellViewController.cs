/*
 * Controls a table cell view that shows one transfer. Most properties read and write the outlets
 * declared in the companion designer partial, while Path and TransferType are plain fields that
 * the view never displays. The outlets are set only when the nib loads, so outlet-backed
 * properties must wait until then. AwakeFromNib then gives the btnTransferOpenFinder button its
 * folder icon.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    [Register("WaykCustomCellViewController")]
    public partial class WaykCustomCellViewController : NSViewController
    {
        #region Variables

        /// <summary>
        /// Stored for callers; the cell does not display it.
        /// </summary>
        private string _path;
        private int _transferType;
        #endregion

        #region Properties

        public NSImage Icon
        {
            get
            {
                return imgTransfer.Image;
            }
            set
            {
                imgTransfer.Image = value;
            }
        }

        public string Info
        {
            get
            {
                return lblTransferInfo.StringValue;
            }
            set
            {
                lblTransferInfo.StringValue = value;
            }
        }

        public string Name
        {
            get
            {
                return lblTransferName.StringValue;
            }
            set
            {
                lblTransferName.StringValue = value;
            }
        }

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        /// <summary>
        /// The setter only changes which indicator this controller refers to; it does not place the
        /// indicator in the view.
        /// </summary>
        public NSProgressIndicator Progress
        {
            get
            {
                return progressTransfer;
            }
            set
            {
                progressTransfer = value;
            }
        }

        /// <summary>
        /// Both get and set act on the btnTransferOpenFinder outlet, the same button that
        /// AwakeFromNib gives an icon.
        /// </summary>
        public NSButton StopTransfer
        {
            get
            {
                return btnTransferOpenFinder;
            }
            set
            {
                btnTransferOpenFinder = value;
            }
        }
        /// <summary>
        /// Type holds the second image, from imgTransferType, which is separate from Icon's
        /// imgTransfer.
        /// </summary>
        public NSImage Type
        {
            get
            {
                return imgTransferType.Image;
            }
            set
            {
                imgTransferType.Image = value;
            }
        }

        /// <summary>
        /// Only stored here; the cell sets no image or text from it.
        /// </summary>
        public int TransferType
        {
            get
            {
                return _transferType;
            }
            set
            {
                _transferType = value;
            }
        }

        /// <summary>
        /// Gets a strongly typed reference to the controller's assigned view.
        /// </summary>
        public new WaykCustomCellView View
        {
            get
            {
                return (WaykCustomCellView)base.View;
            }
        }

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public WaykCustomCellViewController(IntPtr handle) : base (handle)
        {
        }

        // Called when created directly from a XIB file

        [Export ("initWithCoder:")]
        public WaykCustomCellViewController (NSCoder coder) : base (coder)
        {
        }

        // Call to load from the XIB/NIB file
        public WaykCustomCellViewController () : base ("WaykCustomCellViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The base AwakeFromNib runs first, and by this point the outlet is connected, so
            // setting its image does not hit a null outlet.
            btnTransferOpenFinder.Image = (NSImage)ImageResources.GroupFolderLarge;
        }
    }
}
