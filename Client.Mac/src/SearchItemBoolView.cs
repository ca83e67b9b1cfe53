/*
 * Registers the Boolean search editor's view class with the Objective-C runtime, with constructors
 * for wrapping a native handle and for decoding from an archive.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SearchItemBoolView")]
    public class SearchItemBoolView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public SearchItemBoolView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SearchItemBoolView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }
}
