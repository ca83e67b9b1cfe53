/*
 * An NSView subclass that nib loading and the runtime know by the name FileTransferListView; both
 * constructors call an empty Initialize method.
 */
using System;

using AppKit;

using CoreGraphics;

using Foundation;

namespace WaykSharee
{
    [Register ("FileTransferListView")]
    public class FileTransferListView : NSView
    {
        public FileTransferListView (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public FileTransferListView (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        void Initialize ()
        {
        }
    }
}
