/*
 * Backs the Beyond Trust create-request settings form. Both constructors only forward their
 * argument to Client.BaseView, one for a native handle and one for nib decoding.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BeyondTrustPasswordSafeConsoleCreateRequestSettingsView")]
    public partial class BeyondTrustPasswordSafeConsoleCreateRequestSettingsView : Client.BaseView
    {
        public BeyondTrustPasswordSafeConsoleCreateRequestSettingsView (IntPtr handle) : base (handle)
        {
        }
        
        [Export ("initWithCoder:")]
        public BeyondTrustPasswordSafeConsoleCreateRequestSettingsView (NSCoder coder) : base (coder)
        {
        }
    }
}
