/*
 * Plain view class for the groups tab, with only the two constructors needed to create it from a
 * handle or an archive.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    public partial class SecurityManagementGroupsTabView : Client.BaseView
    {
        public SecurityManagementGroupsTabView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityManagementGroupsTabView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
