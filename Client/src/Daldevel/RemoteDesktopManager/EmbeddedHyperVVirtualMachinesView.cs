using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The view of EmbeddedHyperVVirtualMachinesViewController, registered under this name for its
    /// interface file.
    /// </summary>
    [Register("EmbeddedHyperVVirtualMachinesView")]
    public class EmbeddedHyperVVirtualMachinesView : global::Client.BaseView
    {
        public EmbeddedHyperVVirtualMachinesView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedHyperVVirtualMachinesView(NSCoder coder) : base(coder)
        {
        }
    }
}
