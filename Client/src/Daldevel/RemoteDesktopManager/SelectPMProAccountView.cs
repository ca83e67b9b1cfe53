/*
 * Content view registered with the Objective-C runtime so the account-selection nib can
 * instantiate it from a handle or coder.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectPMProAccountView")]
    public class SelectPMProAccountView : BaseView
    {
        public SelectPMProAccountView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectPMProAccountView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
