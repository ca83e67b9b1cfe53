/*
 * Registers a BaseView subclass with the Objective-C runtime; both constructors only pass
 * construction on to BaseView.
 */
using System;
using Foundation;
using AppKit;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Rdp.Wrapper;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AdvancedVPNSettingsView")]
    public class AdvancedVPNSettingsView : BaseView
    {
        public AdvancedVPNSettingsView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// The runtime calls this when the view is unarchived from a nib or storyboard.
        /// </summary>
        [Export ("initWithCoder:")]
        public AdvancedVPNSettingsView(NSCoder coder) : base(coder)
        {
        }

        private void loadView()
        {
        }
    }
}
