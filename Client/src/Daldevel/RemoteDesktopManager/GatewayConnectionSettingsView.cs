/*
 * Declares an Objective-C registered view class with no behaviour of its own; each constructor
 * only hands a native handle or NSCoder to BaseView.
 */
using System;
using Foundation;
using AppKit;
using Localization;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    #region GatewayConnectionSettingsView
    [Register("GatewayConnectionSettingsView")]
    public class GatewayConnectionSettingsView : BaseView
    {
        public GatewayConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GatewayConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
    #endregion
}
