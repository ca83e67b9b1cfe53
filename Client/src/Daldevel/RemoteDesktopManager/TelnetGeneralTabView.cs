/*
 * Backs the nib-loaded view of the Telnet general tab; it adds only BaseView's two native
 * constructors and has no outlets.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(TelnetGeneralTabView))]
    public class TelnetGeneralTabView : BaseView
    {
        public TelnetGeneralTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TelnetGeneralTabView(NSCoder coder) : base(coder)
        {
        }

        private void DisposeOutlets()
        {
        }
    }
}
