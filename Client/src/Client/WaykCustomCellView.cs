/*
 * Declares a table cell view class registered with the Objective-C runtime, with only the
 * native-handle and coder constructors, which pass to NSTableCellView.
 */
using System;
using Foundation;
using AppKit;
namespace Client
{
    [Register("WaykCustomCellView")]
    public partial class WaykCustomCellView : NSTableCellView
    {
        #region Constructors

        public WaykCustomCellView(IntPtr handle) : base(handle)
        {  }

        [Export("initWithCoder:")]
        public WaykCustomCellView(NSCoder coder) : base(coder)
        {  }
        
        #endregion
    }
}
