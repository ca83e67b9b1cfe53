/*
 * Registers this view class with the Objective-C runtime so a nib can create it; both constructors
 * only pass the native handle or the archive coder to the base view.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register (nameof(CyberArkJumpConnectionSettingsView))]
    public class CyberArkJumpConnectionSettingsView : Client.BaseView
    {
		#region Constructors
		public CyberArkJumpConnectionSettingsView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public CyberArkJumpConnectionSettingsView (NSCoder coder) : base (coder)
        {
        }
        #endregion
    }
}
