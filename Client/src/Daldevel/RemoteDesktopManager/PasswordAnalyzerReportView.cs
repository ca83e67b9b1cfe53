/*
 * Registers a view class with the Objective-C runtime, so it can be created from a native handle
 * or decoded from a nib.
 */
using System;

using Foundation;

namespace Daldevel.RemoteDesktopManager {

    [Register("PasswordAnalyzerReportView")]
    public
    class PasswordAnalyzerReportView: Client.BaseView {
        #region constructors
        public PasswordAnalyzerReportView(IntPtr handle):
        base(handle) {}
        [Export("initWithCoder:")]
        public PasswordAnalyzerReportView(NSCoder coder) : base(coder) {}
        #endregion
    }
}
