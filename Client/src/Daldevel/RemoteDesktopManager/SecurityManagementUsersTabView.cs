/*
 * Registers a view class with the Objective-C runtime, giving the handle and coder constructors
 * that AppKit uses to create it; it adds no members of its own.
 */
using System;
using AppKit;
using Foundation;
using Client;

// ReSharper disable InconsistentNaming

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityManagementUsersTabView")]
    public class SecurityManagementUsersTabView : BaseView
    {
        public SecurityManagementUsersTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityManagementUsersTabView(Foundation.NSCoder coder)
            : base(coder)
        {
        }

        private void ReleaseDesignerOutlets ()
        {

        }
    }
}
