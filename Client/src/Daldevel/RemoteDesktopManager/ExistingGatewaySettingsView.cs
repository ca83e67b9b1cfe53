using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ExistingGatewaySettingsView")]
    public partial class ExistingGatewaySettingsView : Client.BaseView
    {
        /// <summary>
        /// Native wrap constructor; leave it free of setup.
        /// </summary>
        public ExistingGatewaySettingsView(IntPtr handle) : base(handle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        /// <exclude />
        [Export("initWithCoder:")]
        public ExistingGatewaySettingsView(NSCoder coder) : base(coder)
        {
            // Note: this .ctor should not contain any initialization logic.
        }
    }
}
