/*
 * View class for the TeamPass personal account settings screen, with the handle and NSCoder
 * constructors Cocoa uses to create it.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    public partial class TeamPassMyAccountSettingsView : Client.BaseView
    {
        public TeamPassMyAccountSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TeamPassMyAccountSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
