/*
 * Registers a BaseView subclass with Objective-C so an interface file can instantiate it, and
 * UnsupportedVPNSettingsViewController casts its View to this type.
 */
using System;
using Foundation;
using AppKit;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Rdp.Wrapper;

namespace Daldevel.RemoteDesktopManager
{
    [Register("UnsupportedVPNSettingsView")]
    public class UnsupportedVPNSettingsView : BaseView
    {
        public UnsupportedVPNSettingsView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Needed for unarchiving from an interface file.
        /// </summary>
        [Export ("initWithCoder:")]
        public UnsupportedVPNSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
