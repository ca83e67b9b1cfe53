/*
 * Registers the system message view class with the Objective-C runtime, so it can come from a
 * native handle or a nib.
 */
using System;

using Foundation;

namespace Daldevel.RemoteDesktopManager {

    [Register("SystemMessageView")]
    public
    class SystemMessageView: Client.BaseView {
        #region constructors
        public SystemMessageView(IntPtr handle):
        base(handle) {}

        [Export("initWithCoder:")]
        public SystemMessageView(NSCoder coder):
        base(coder) {}
        #endregion
    }
}
