using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;

namespace SessionLogs
{
    [Register("RDPGatewayOverrideView")]
    public sealed class GatewayOverrideView : SettingsViewBase
    {
        public GatewayOverrideView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GatewayOverrideView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
