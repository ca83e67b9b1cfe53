/*
 * Native view for the cloud login screen, registered by name for nib loading; its constructors
 * only forward to BaseView and it has no outlets.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMOLoginView")]
    public class RDMOLoginView : BaseView
    {
        public RDMOLoginView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMOLoginView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
