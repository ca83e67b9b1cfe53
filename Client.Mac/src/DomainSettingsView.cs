/*
 * BaseView subclass registered with the runtime, with handle and coder constructors and no
 * behavior of its own.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(DomainSettingsView))]
    public class DomainSettingsView : BaseView
    {
        public DomainSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DomainSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
