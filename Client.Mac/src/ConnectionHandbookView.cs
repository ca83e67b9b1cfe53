/*
 * Registers ConnectionHandbookView with the Objective-C runtime so nibs can create it through
 * either the handle or the coder constructor.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionHandbookView")]
    public class ConnectionHandbookView : BaseView
    {
        public ConnectionHandbookView(IntPtr handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
        public ConnectionHandbookView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
            
        }
    }

}
