/*
 * Native view for the expired-subscription screen, registered by name so a nib can create it; both
 * constructors just forward to BaseView and it holds no outlets.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMOExpiredSubscriptionView")]
    public class RDMOExpiredSubscriptionView : BaseView
    {
        public RDMOExpiredSubscriptionView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMOExpiredSubscriptionView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
