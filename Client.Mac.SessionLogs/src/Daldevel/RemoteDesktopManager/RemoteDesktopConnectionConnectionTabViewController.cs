/*
 * Controls the RDP Connection tab and opens the gateway credentials sheet. KVO-compliant flags
 * decide whether the gateway controls can be edited. Outside batch edit the gateway stays enabled;
 * in batch edit it follows editGatewayInBatch, and setting that flag recomputes gatewayEnabled.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopConnectionConnectionTabViewController")]
    public class RemoteDesktopConnectionConnectionTabViewController : BaseSettingsViewController
    {
        public RemoteDesktopConnectionConnectionTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionConnectionTabViewController(NSCoder coder) : base(coder)
        {
        }

        public RemoteDesktopConnectionConnectionTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "RemoteDesktopConnectionConnectionTabViewController", NSBundle.MainBundle)
        {
        }

        new public RemoteDesktopConnectionConnectionTabView View
        {
            get { return (RemoteDesktopConnectionConnectionTabView)base.View; }
        }

        private bool editGatewayInBatch = false;
        [Export("editGatewayInBatch")]
        public bool EditGatewayInBatch
        {
            get => editGatewayInBatch;
            set
            {
                // The recomputed gatewayEnabled reports its own change while this key's will/did
                // pair is still open.
                WillChangeValue("editGatewayInBatch");
                this.editGatewayInBatch = value;

                // Example: with BatchEdit true and a value of false, the result is false and the
                // gateway is disabled; with BatchEdit false, the result is always true.
                GatewayEnabled = !BatchEdit || EditGatewayInBatch;

                DidChangeValue("editGatewayInBatch");
            }
        }

        private bool gatewayEnabled = true;
        [Export("gatewayEnabled")]
        public bool GatewayEnabled
        {
            get => gatewayEnabled;
            set
            {
                WillChangeValue("gatewayEnabled");
                this.gatewayEnabled = value;
                DidChangeValue("gatewayEnabled");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Applies the setter's rule once at load, so the initial state is right even if
            // editGatewayInBatch is never assigned.
            GatewayEnabled = BatchEdit ? EditGatewayInBatch : true;
        }

        [Action("butGatewayCredentialsClick:")]
        private void butGatewayCredentialsClick(NSObject sender)
        {
            // A gateway hostname must be entered before its credentials can be edited; an empty or
            // null name stops here with a message.
            if (string.IsNullOrEmpty(this.ConnectionModel.RDPConnection.GatewayHostname))
            {
                Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.GatewayServerRequired);
                return;
            }

            // The sheet is given this same ConnectionModel instance.
            RemoteDesktopConnectionGatewayCredentialsViewController credentialsView = new RemoteDesktopConnectionGatewayCredentialsViewController(this.ConnectionModel);
            var res = DialogHelper.RunSheetForController(credentialsView);
        }
    }
}
