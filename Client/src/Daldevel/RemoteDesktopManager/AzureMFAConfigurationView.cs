/*
 * Registers a native view class named AzureMFAConfigurationView that adds nothing to BaseView
 * beyond its handle and coder constructors.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AzureMFAConfigurationView")]
    public class AzureMFAConfigurationView : BaseView
    {
        public AzureMFAConfigurationView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AzureMFAConfigurationView(NSCoder coder)
            : base(coder)
        {
        }

    }
}
