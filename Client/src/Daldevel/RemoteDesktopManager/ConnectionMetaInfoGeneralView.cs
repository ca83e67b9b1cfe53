/*
 * A registered AppKit view whose constructors only forward to Client.BaseView, so everything it
 * does comes from that base class.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Objective-C sees this class under this exact name, so any archive that names it resolves
    /// here and the string must stay in step with it.
    /// </summary>
    [Register("ConnectionMetaInfoGeneralView")]
    public class ConnectionMetaInfoGeneralView : global::Client.BaseView
    {
        public ConnectionMetaInfoGeneralView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionMetaInfoGeneralView(NSCoder coder) : base(coder)
        {
        }
    }
}
