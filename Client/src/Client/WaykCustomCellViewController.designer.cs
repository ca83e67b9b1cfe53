using Foundation;

namespace Client
{
    partial class WaykCustomCellViewController
    {
        [Outlet]
        AppKit.NSButton btnTransferOpenFinder { get; set; }

        [Outlet]
        AppKit.NSImageView imgTransfer { get; set; }

        [Outlet]
        AppKit.NSImageView imgTransferType { get; set; }

        [Outlet]
        AppKit.NSTextField lblTransferInfo { get; set; }

        [Outlet]
        AppKit.NSTextField lblTransferName { get; set; }

        [Outlet]
        AppKit.NSProgressIndicator progressTransfer { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (btnTransferOpenFinder != null)
            {
                btnTransferOpenFinder.Dispose();
                btnTransferOpenFinder = null;
            }

            if (imgTransfer != null)
            {
                imgTransfer.Dispose();
                imgTransfer = null;
            }

            if (imgTransferType != null)
            {
                imgTransferType.Dispose();
                imgTransferType = null;
            }

            if (lblTransferInfo != null)
            {
                lblTransferInfo.Dispose();
                lblTransferInfo = null;
            }

            if (lblTransferName != null)
            {
                lblTransferName.Dispose();
                lblTransferName = null;
            }

            if (progressTransfer != null)
            {
                progressTransfer.Dispose();
                progressTransfer = null;
            }
        }
    }
}
