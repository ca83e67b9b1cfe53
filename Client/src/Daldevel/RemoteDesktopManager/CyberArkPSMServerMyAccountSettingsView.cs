/*
 * Registers this view class with the Objective-C runtime so a nib can create it; both constructors
 * only pass the native handle or the archive coder on to the base view.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register (nameof(CyberArkPSMServerMyAccountSettingsView))]
    public class CyberArkPSMServerMyAccountSettingsView : Client.BaseView
    {
		#region Constructors
		public CyberArkPSMServerMyAccountSettingsView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public CyberArkPSMServerMyAccountSettingsView (NSCoder coder) : base (coder)
        {
        }
        #endregion
    }
}
