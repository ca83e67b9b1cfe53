/*
 * Root view of the port generator dialog; it only forwards native-handle and NSCoder construction
 * to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class PortGeneratorView : BaseView
    {
        public PortGeneratorView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PortGeneratorView(NSCoder coder) : base(coder)
        {
        }
    }
}
