/*
 * Declares an AppKit view class registered with the Objective-C runtime, with only the
 * native-handle and coder constructors, which pass straight to BaseView.
 */
using System;
using Foundation;

namespace Client
{
    [Register("WaykCommandExecutionView")]
    public class WaykCommandExecutionView : BaseView
    {
        #region Constructors

        public WaykCommandExecutionView(IntPtr handle) : base(handle)
        {  }

        [Export("initWithCoder:")]
        public WaykCommandExecutionView(NSCoder coder) : base(coder)
        {  }

        #endregion
    }
}
