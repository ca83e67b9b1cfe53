/*
 * Declares the view class that the RegisteredTaskViewController nib creates; it has no outlets or
 * behavior of its own beyond what BaseView supplies.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RegisteredTaskView")]
    public class RegisteredTaskView : BaseView
    {
        #region Properties

        void ReleaseDesignerOutlets()
        {
        }

        #endregion

        #region Constructors

        public RegisteredTaskView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RegisteredTaskView(NSCoder coder)
            : base(coder)
        {
        }

        #endregion
    }
}
