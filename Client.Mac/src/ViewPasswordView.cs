/*
 * Root view of the password dialog, adding only the two native constructors Cocoa uses to build it
 * from a handle or a nib archive.
 */
using System;
using Foundation;
using Client;


namespace Daldevel.RemoteDesktopManager
{
    [Register("ViewPasswordView")]
    public class ViewPasswordView : BaseView
    {
        public ViewPasswordView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ViewPasswordView(NSCoder coder)
            : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
