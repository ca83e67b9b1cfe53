/*
 * Declares an AppKit view class registered with the Objective-C runtime, with only the
 * native-handle and coder constructors, which pass straight to BaseView.
 */
using System;
using Foundation;

namespace Client
{
    [Register("ConnectionHandbookView")]
    public partial class ConnectionHandbookView : BaseView
    {
        #region Constructors

        public ConnectionHandbookView(IntPtr handle) : base(handle)
        {  }

        [Export("initWithCoder:")]
        public ConnectionHandbookView(NSCoder coder) : base(coder)
        {  }
        #endregion
    }
}
