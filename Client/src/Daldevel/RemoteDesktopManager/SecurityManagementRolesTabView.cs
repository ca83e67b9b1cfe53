/*
 * Plain view class for the roles tab, with only the two constructors needed to create it from a
 * handle or an archive.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    public partial class SecurityManagementRolesTabView : Client.BaseView
    {
        public SecurityManagementRolesTabView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityManagementRolesTabView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
