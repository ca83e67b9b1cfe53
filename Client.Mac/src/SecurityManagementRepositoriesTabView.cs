using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Root view of the repositories tab; the controller's View property casts to this type.
    /// </summary>
    [Register("SecurityManagementRepositoriesTabView")]
    public class SecurityManagementRepositoriesTabView : Client.BaseView
    {
        public SecurityManagementRepositoriesTabView(IntPtr handle) : base(handle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        [Export("initWithCoder:")]
        public SecurityManagementRepositoriesTabView(NSCoder coder) : base(coder)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

    }
}
