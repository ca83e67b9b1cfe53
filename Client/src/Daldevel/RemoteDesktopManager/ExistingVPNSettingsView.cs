/*
 * Exposes a BaseView subclass to Objective-C under its registered name, adding nothing beyond the
 * two base constructors.
 */
using System;
using Foundation;
using AppKit;

using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ExistingVPNSettingsView")]
    public class ExistingVPNSettingsView : BaseView
    {
        /// <summary>
        /// The runtime calls this to wrap a native view that already exists.
        /// </summary>
        public ExistingVPNSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ExistingVPNSettingsView(NSCoder coder) : base(coder)
        {
        }

        private void loadView()
        {
        }
    }
}
