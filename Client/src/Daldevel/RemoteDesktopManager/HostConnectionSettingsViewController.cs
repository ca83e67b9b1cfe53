/*
 * Edits the settings of a host connection in an AppKit view. AwakeFromNib derives LoginEnabled
 * from the model's credential source mode, starts observing that key, and binds the password
 * view's text, mode and tunnel mode to the model and to this controller. ObserveValue then keeps
 * LoginEnabled current as the mode changes, and Release removes the observer only after the base
 * release succeeds. The two button actions write a picked host or template ID list straight into
 * the model's host details.
 */
using AppKit;
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Client.Scaffolds;
using RemoteDesktopManager.Business.Sessions;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.DotNet;

namespace Daldevel.RemoteDesktopManager
{
    [Register("HostConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(HostConnectionTypeDescriptor))]
    public class HostConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Starts as true until AwakeFromNib recomputes it from the model.
        /// </summary>
        private bool _loginEnabled = true;

        [Export("loginEnabled")]
        public bool LoginEnabled
        {
            get
            {
                return _loginEnabled;
            }
            set
            {
                // The Will/DidChange pair raises KVO notifications, which the password view's
                // "mode" binding to "loginEnabled" relies on to refresh.
                this.WillChangeValue("loginEnabled");
                _loginEnabled = value;
                this.DidChangeValue("loginEnabled");
            }
        }

        public HostConnectionSettingsViewController(nint handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HostConnectionSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// The title is the host-connection title resource followed by the descriptor's platform
        /// string.
        /// </summary>
        public HostConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, RemoteDesktopManager.Res.SettingsViewController_Title_HostConnection + ConnectionDescriptorExtension.GetPlatformString(descriptor), NSBundle.MainBundle)
        {
        }

        public HostConnectionSettingsView View => (HostConnectionSettingsView)base.View;

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // A null mode counts as not local, so login starts disabled.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == EnumValueModel.CredentialSourceModeValueEnum.Local;

            // The zero context here matches the one passed to RemoveObserver in Release.
            this.ConnectionModel.AddObserver(this, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);

            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;

            this.pvPassword.TextField.Bind("textValue", this.ConnectionModel.HostDetails, "Host", ObjectHelper.NSDictionaryEmpty);
            this.pvPassword.Bind("mode", this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            this.pvPassword.Bind("TunnelMode", this.ConnectionModel, "TunnelMode", ObjectHelper.NSDictionaryEmpty);

            // Passes the current ID list length so the template count matches the IDs already
            // stored.
            this.ConnectionModel.HostDetails.SetTemplatesNumber(this.ConnectionModel.HostDetails.TemplateIDList.Length);
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, nint context)
        {
            // Any other object or key path falls through to the base handler.
            if (ofObject == ConnectionModel)
            {
                if (keyPath == "CredentialSourceModeValue")
                {
                    // NSKeyValueObservingOptions.New puts the new value in the change dictionary;
                    // a missing value or one that is not an EnumValueModel becomes null and
                    // disables login.
                    EnumValueModel value = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    LoginEnabled = value != null && value.Value == EnumValueModel.CredentialSourceModeValueEnum.Local;
                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool Release()
        {
            // When the base declines to release, the observer stays attached.
            if (!base.Release()) return false;

            this.ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", System.IntPtr.Zero);

            return true;
        }

        [Action("butBrowseHostClick:")]
        private void butBrowseHostClick(NSObject sender)
        {
            // A null result means nothing was picked, and the host is left unchanged.
            var hostStr = Kernel.UIService.SelectHost();

            if (hostStr != null)
            {
                ConnectionModel.HostDetails.Host = hostStr;
            }
        }

        [Action("butSelectTemplateClick:")]
        private void butSelectTemplateClick(NSObject sender)
        {
            var ids = TemplateManager.SelectTemplatesID();
            // A null or empty selection keeps the existing template list.
            if ((ids != null) && (ids.Length > 0))
            {
                ConnectionModel.HostDetails.TemplateIDList = ids;
            }
        }

        private void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }
    }
}
