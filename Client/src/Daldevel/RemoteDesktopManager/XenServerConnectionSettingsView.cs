/*
 * Registers this view class with the Objective-C runtime so a nib can create it; the constructors
 * only pass the handle or coder to the base.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register (nameof(XenServerConnectionSettingsView))]
    public class XenServerConnectionSettingsView : Client.BaseView
    {
		#region Constructors
		public XenServerConnectionSettingsView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public XenServerConnectionSettingsView (NSCoder coder) : base (coder)
        {
        }
        #endregion
    }
}
