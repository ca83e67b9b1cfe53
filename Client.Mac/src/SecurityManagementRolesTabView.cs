/*
 * Declares the roles tab view that the Objective-C runtime finds by its registered name; both
 * constructors only pass through to BaseView.
 */
using System;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityManagementRolesTabView")]
    public class SecurityManagementRolesTabView : BaseView
    {
        public SecurityManagementRolesTabView(IntPtr handle) : base (handle)
        {
        }

		[Export("initWithCoder:")]
        public SecurityManagementRolesTabView(NSCoder coder) : base(coder)
        {
        }

        void RelaseDesigner()
        {
        }
    }
}
