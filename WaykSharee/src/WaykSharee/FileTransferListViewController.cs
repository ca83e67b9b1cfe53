using System;

using AppKit;
using Foundation;

namespace WaykSharee
{
    /// <summary>
    /// Registered so the XIB named below can bind this controller as its owner.
    /// </summary>
    [Register ("FileTransferListViewController")]
    public class FileTransferListViewController : NSViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public FileTransferListViewController (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public FileTransferListViewController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        // Call to load from the XIB/NIB file
        public FileTransferListViewController () : base ("FileTransferListView", NSBundle.MainBundle)
        {
            Initialize ();
        }

        // Shared initialization code
        void Initialize ()
        {
        }

        #endregion

        /// <summary>
        /// Narrows the base view to the concrete type; the cast throws if the nib's root view is of
        /// another class.
        /// </summary>
        public new FileTransferListView View {
            get { return (FileTransferListView)base.View; }
        }
    }
}
