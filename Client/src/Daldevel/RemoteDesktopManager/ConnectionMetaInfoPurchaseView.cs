/*
 * An AppKit view subclass with no fields or overrides, exposed to Objective-C by name and built
 * only through constructors that forward to Client.BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Resources;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionMetaInfoPurchaseView")]
    public class ConnectionMetaInfoPurchaseView : global::Client.BaseView
    {
        /// <summary>
        /// The Xamarin.Mac runtime uses this for a native object that already exists, and passing
        /// the handle to the base ties this managed wrapper to it.
        /// </summary>
        public ConnectionMetaInfoPurchaseView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionMetaInfoPurchaseView(NSCoder coder) : base(coder)
        {
        }
    }
}
