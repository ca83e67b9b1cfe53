/*
 * A view registered for Objective-C under its own name, whose native-handle and coder constructors
 * only pass through to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PassPortalMyAccountSettingsView")]
    public class PassPortalMyAccountSettingsView : BaseView
    {
        #region Constructors

        public PassPortalMyAccountSettingsView(IntPtr handle) : base(handle)
        {
        }


        [Export("initWithCoder:")]
        public PassPortalMyAccountSettingsView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
}
