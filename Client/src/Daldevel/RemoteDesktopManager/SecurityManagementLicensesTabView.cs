/*
 * View class for the licenses tab of security management, registered under its class name so a nib
 * can build it. It adds no behavior to Client.BaseView beyond the handle and coder constructors.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityManagementLicensesTabView")]
    public class SecurityManagementLicensesTabView : Client.BaseView
    {
        #region Constructors

        public SecurityManagementLicensesTabView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityManagementLicensesTabView(NSCoder coder)
            : base(coder)
        {
        }

        #endregion Constructors
    }
}
