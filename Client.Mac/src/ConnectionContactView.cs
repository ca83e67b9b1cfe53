/*
 * Registers the view class used by the contact connection editor; it adds nothing to BaseView
 * beyond the two native constructors.
 */
using System;
using Client;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionContactView")]
    public class ConnectionContactView : BaseView
    {
        public ConnectionContactView (IntPtr handle) : base (handle)
        {
        }
		
        [Export("initWithCoder:")]
        public ConnectionContactView (NSCoder coder) : base (coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {

        }
    }
}
