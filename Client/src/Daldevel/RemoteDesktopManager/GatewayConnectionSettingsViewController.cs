/*
 * Settings editor bound through EditorForTypeDescriptor to GatewayConnectionTypeDescriptor and
 * registered with Objective-C. Its single action opens a sheet with gateway credentials for the
 * current ConnectionModel. It does so only after checking that a gateway host name has been
 * entered.
 */
using System;
using Foundation;
using AppKit;
using Datasource.Mac;
using Daldevel.RemoteDesktopManager.Business;
using Localization;
using Daldevel.RemoteDesktopManager.GlobalResources;
using Client;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Forms;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    #region GatewayConnectionSettingsViewController
    [EditorForTypeDescriptor(typeof(GatewayConnectionTypeDescriptor))]
    [Register("GatewayConnectionSettingsViewController")]
    public class GatewayConnectionSettingsViewController : BaseSettingsViewController
    {
        public GatewayConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GatewayConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The string passed to the base matches the Register name of
        /// GatewayConnectionSettingsView.
        /// </summary>
        public GatewayConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "GatewayConnectionSettingsView")
        {
        }

        public new GatewayConnectionSettingsView View => (GatewayConnectionSettingsView)base.View;

        [Action("butGatewayCredentialsClick:")]
        void butGatewayCredentialsClick(NSObject sender)
        {
            // A null or empty host name shows a validation message, and the credentials sheet does
            // not open.
            if (string.IsNullOrEmpty(ConnectionModel.RDPConnection.GatewayHostname))
            {
                Kernel.UIService.ShowValidationMessage(Properties.MsgResources.GatewayServerRequired);
                return;
            }

            DialogResult dialogResult = DialogHelper.RunSheetForController(new RemoteDesktopConnectionGatewayCredentialsViewController(ConnectionModel));
        }
    }
    #endregion
}
