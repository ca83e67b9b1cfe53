/*
 * Controller for the XenServer console connection settings nib. After the nib loads, it wires the
 * port selector, the password field and the password quality meter to values through bindings,
 * with port 80 as the default. The Select Host action lets the user choose a host and writes it to
 * the XenServer host on the connection model. ReleaseDesignerOutlets disposes the outlets.
 */
using System;

using CoreGraphics;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils.Extension;

using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(XenServerConsoleConnectionTypeDescriptor))]
    [Register("XenServerConnectionSettingsViewController")]
    public class XenServerConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Constructors

        public XenServerConnectionSettingsViewController(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public XenServerConnectionSettingsViewController(NSCoder coder) : base(coder)
        { }

        public XenServerConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, nameof(XenServerConnectionSettingsView), NSBundle.MainBundle)
        { }
        #endregion

        #region Properties

        public new XenServerConnectionSettingsView View => (XenServerConnectionSettingsView)base.View;

        #endregion

        #region Base Class Override

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // nameof yields only the member name, so the key path is "Port" evaluated on this
            // controller; the password bindings below work the same way.
            portSelector.Bind(nameof(portSelector.Port), this, nameof(ConnectionModel.Port));
            // The default port and the label shown for it are both 80.
            portSelector.DefaultPort = 80;
            portSelector.DefaultPortLabel = 80;

            passwordView.ShowToggleButton = true;
            passwordView.ShowOptionButton = true;

            // The password field and the quality view are bound to the same key;
            // ContinuouslyUpdatesValue pushes each keystroke to it rather than only the value at
            // the end of editing.
            this.passwordView.TextField.Bind(nameof(passwordView.TextField.StringValue), this, nameof(ConnectionModel.Password), new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            this.passwordQualityView.Bind(nameof(passwordQualityView.Value), this, nameof(ConnectionModel.Password));
        }
        #endregion

        #region Events

        [Action("SelectHost:")]
        void OnSelectHost(Foundation.NSObject sender)
        {
            // A null result is treated as no selection and leaves the current host unchanged.
            string host = Kernel.UIService.SelectHost(null);
            if (host != null)
            {
                ConnectionModel.XenServer.Host = host;
            }
        }
        #endregion

        #region handles components

        [Outlet]
        PasswordQualityView passwordQualityView { get; set; }

        [Outlet]
        RDMPasswordView passwordView { get; set; }

        [Outlet]
        PortSelectorView portSelector { get; set; }

        /// <summary>
        /// Disposes each outlet once and nulls it, so a repeated call skips them.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (portSelector != null)
            {
                portSelector.Dispose();
                portSelector = null;
            }

            if (passwordView != null)
            {
                passwordView.Dispose();
                passwordView = null;
            }

            if (passwordQualityView != null)
            {
                passwordQualityView.Dispose();
                passwordQualityView = null;
            }
        }
        #endregion
    }
}
