/*
 * Handles the Connection tab of the RDP settings: it tracks whether the gateway controls are
 * enabled and opens the gateway credentials sheet. In batch edit, the gateway controls follow the
 * EditGatewayInBatch opt-in; outside batch edit they are always enabled. Both exported properties
 * raise key-value notifications, so bindings in the nib refresh.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Business.Views;
using Daldevel.RemoteDesktopManager.Business.Settings.Types;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.DBRepository.UserData;
using Remotedesktopmanager;
using ObjectType = Remotedesktopmanager.ObjectType;
using PassMan.Client;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopConnectionConnectionTabViewController")]
    public partial class RemoteDesktopConnectionConnectionTabViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Batch-edit opt-in for the gateway settings; false until it is set.
        /// </summary>
        bool _editGatewayInBatch;
        /// <summary>
        /// Starts true, so the gateway controls are enabled until AwakeFromNib recomputes the
        /// value.
        /// </summary>
        bool _gatewayEnabled = true;

        [Export("editGatewayInBatch")]
        public bool EditGatewayInBatch
        {
            get { return _editGatewayInBatch; }
            set {
                // Setting the opt-in recomputes GatewayEnabled inside this key's change
                // notifications, so observers of both keys update together. For example, true in
                // batch mode enables the gateway controls and false disables them.
                WillChangeValue("editGatewayInBatch");
                _editGatewayInBatch = value;
                GatewayEnabled = BatchEdit ? EditGatewayInBatch : true;
                DidChangeValue("editGatewayInBatch");
            }
        }

        [Export("gatewayEnabled")]
        public bool GatewayEnabled
        {
            get { return _gatewayEnabled; }
            set {
                // The will/did calls are needed because bindings observe the exported key name,
                // not the backing field.
                WillChangeValue("gatewayEnabled");
                _gatewayEnabled = value;
                DidChangeValue("gatewayEnabled");
            }
        }

        public RemoteDesktopConnectionConnectionTabViewController(IntPtr handle)
            : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionConnectionTabViewController(NSCoder coder)
            : base(coder)
        {
        }

        public RemoteDesktopConnectionConnectionTabViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "RemoteDesktopConnectionConnectionTabViewController", NSBundle.MainBundle)
        {
        }

        public new RemoteDesktopConnectionConnectionTabView View
        {
            get { return (RemoteDesktopConnectionConnectionTabView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Recomputed once the nib has loaded, since BatchEdit decides whether the opt-in
            // applies.
            GatewayEnabled = BatchEdit ? EditGatewayInBatch : true;
        }

        partial void butGatewayCredentialsClick(NSObject sender)
        {
            // A gateway hostname is required first. Without one, a validation message is shown and
            // no sheet opens.
            if (string.IsNullOrEmpty(ConnectionModel.RDPConnection.GatewayHostname))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.GatewayServerRequired);
                return;
            }

            // The sheet is given this ConnectionModel, so its edits act on the same connection.
            var result = DialogHelper.RunSheetForController(new RemoteDesktopConnectionGatewayCredentialsViewController(ConnectionModel));
        }
    }
}
