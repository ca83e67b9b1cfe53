/*
 * Gives Cocoa a registered view class with no members beyond two native-creation constructors,
 * both of which pass straight through to Client.BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionMetaInfoHardwareView")]
    public class ConnectionMetaInfoHardwareView : global::Client.BaseView
    {
        public ConnectionMetaInfoHardwareView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Exported as initWithCoder: so that unarchiving a nib or storyboard that names this class
        /// builds it through BaseView's coder constructor.
        /// </summary>
        [Export("initWithCoder:")]
        public ConnectionMetaInfoHardwareView(NSCoder coder) : base(coder)
        {
        }
    }
}
