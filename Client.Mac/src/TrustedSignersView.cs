/*
 * Container view for the trusted signers page, creatable by the Objective-C runtime from a handle
 * or a nib coder.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager {
    [Register("TrustedSignersView")]
    public partial class TrustedSignersView : BaseView {
        public TrustedSignersView(IntPtr handle) : base(handle) {
        }

        [Export("initWithCoder:")]
        public TrustedSignersView(NSCoder coder) : base(coder) {
        }
    }
}
