/*
 * Adds no behaviour of its own to Client.BaseView. It only lets Cocoa create this view natively or
 * from an archive.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionCustomFieldsView")]
    public class ConnectionCustomFieldsView : global::Client.BaseView
    {
        /// <summary>
        /// The runtime calls this when it wraps a native instance that already exists, so the
        /// constructor must stay and only hand the pointer to the base.
        /// </summary>
        public ConnectionCustomFieldsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionCustomFieldsView(NSCoder coder) : base(coder)
        {
        }
    }
}
