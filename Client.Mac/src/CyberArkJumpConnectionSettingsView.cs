/*
 * Registers a BaseView subclass under a native class name so nib loading and the Objective-C
 * runtime can create it; both constructors only forward to the base.
 */
using System;
using AppKit;
using Client;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;


namespace Daldevel.RemoteDesktopManager
{
	[Register ("CyberArkJumpConnectionSettingsView")]
	public class CyberArkJumpConnectionSettingsView: BaseView
    {
        #region Constructors

        public CyberArkJumpConnectionSettingsView (IntPtr handle) : base (handle)
        {   
        }

        /// <summary>
        /// Used when the view is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public CyberArkJumpConnectionSettingsView (NSCoder coder) : base (coder)
        {
        }
        #endregion
    }
}
