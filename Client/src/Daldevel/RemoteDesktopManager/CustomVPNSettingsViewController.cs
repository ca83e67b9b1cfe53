/*
 * An editor for custom VPN entries, shown in a two-tab view whose second tab is replaced by an
 * embedded AdvancedVPNSettingsViewController. After the nib loads, it wires password-field
 * bindings and watches the credential source mode, enabling login fields only when that mode is 0.
 * Edits live on the bound ConnectionModel's VPN object. Saving copies them onto a target
 * Connection and then lets the advanced controller add its own two values.
 */
using System;
using System.IO;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(Business.VPNTypeDescriptors.CustomVPNTypeDescriptor))]
    public partial class CustomVPNSettingsViewController : VPNSettingsViewController
    {
        /// <summary>
        /// Backs the KVO-compliant loginEnabled key; starts true until AwakeFromNib reads the real
        /// credential source mode.
        /// </summary>
        private bool _loginEnabled = true;
        /// <summary>
        /// Created in AwakeFromNib; SaveConnectionFromControls dereferences it, so saving needs the
        /// nib to have loaded first.
        /// </summary>
        private AdvancedVPNSettingsViewController _advancedVpnSettingsViewController;

        public CustomVPNSettingsViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CustomVPNSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public CustomVPNSettingsViewController(IConnectionTypeDescriptor descriptor) :
            base(descriptor, $"{nameof(CustomVPNSettingsViewController)}", NSBundle.MainBundle)
        {
        }

        public override void AwakeFromNib()
        {
            // Outlets such as tvVPN and pvPassword are only usable after the base nib wake-up.
            base.AwakeFromNib();

            InitializeAdvancedVpnViewController();

            InitializeBindings();

            // When the entry itself is a VPN connection, the credential source mode lives on the
            // model itself; otherwise it lives on the model's VPN sub-object, so the observed
            // object differs.
            if (ConnectionModel.Connection.ConnectionType == ConnectionType.VPN)
            {
                this.ObservingHandler.StartObserving(ConnectionModel, "credentialSourceMode", NSKeyValueObservingOptions.New, CredentialSourceChanged);

                // Mode value 0 gives true and any other value gives false; for example, mode 2
                // disables the login fields.
                this.LoginEnabled = ConnectionModel.CredentialSourceModeValue.Value == 0;
            }
            else
            {
                this.ObservingHandler.StartObserving(ConnectionModel.VPN, "credentialSourceMode", NSKeyValueObservingOptions.New, CredentialSourceChanged);

                this.LoginEnabled = ConnectionModel.VPN.CredentialSourceModeValue.Value == 0;
            }

            pvPassword.Bind(new NSString("canViewPassword"), ConnectionModel, "canViewPassword", ObjectHelper.NSDictionaryEmpty);
        }

        [Export("loginEnabled")]
        public bool LoginEnabled
        {
            get
            {
                return _loginEnabled;
            }

            set
            {
                // Wrapping the store in Will/DidChangeValue lets bindings to loginEnabled, such as
                // the password field's, refresh.
                this.WillChangeValue("loginEnabled");
                _loginEnabled = value;
                this.DidChangeValue("loginEnabled");
            }
        }

        /// <summary>
        /// Tab 0 holds the basic settings view.
        /// </summary>
        public override NSView SettingsView
        {
            get { return tvVPN.Items[0].View; }
        }

        /// <summary>
        /// Tab 1 holds the advanced controller's view, installed by
        /// InitializeAdvancedVpnViewController.
        /// </summary>
        public override NSView AdvancedView
        {
            get { return tvVPN.Items[1].View; }
        }


        public CustomVPNSettingsView View
        {
            get
            {
                return (CustomVPNSettingsView)base.View;
            }
        }

        partial void butBrowseClick(NSObject sender)
        {
            NSOpenPanel openPanel = new NSOpenPanel()
            {
                CanChooseFiles = true,
                ReleasedWhenClosed = true,
            };

            // Runs as a sheet on the window of the first tab's view.
            openPanel.BeginSheet(tvVPN.Items[0].View.Window, result =>
            {
                // A response of 1 is the OK response; cancelling leaves the executable path
                // unchanged.
                if (result == 1)
                {
                    this.ConnectionModel.VPN.ExecutableFileName = openPanel.Url.Path;
                }
            });
        }

        public override void SaveConnectionFromControls(Connection connection)
        {
            connection.VPN.Domain = ConnectionModel.VPN.Domain;
            connection.VPN.UserName = ConnectionModel.VPN.UserName;
            connection.VPN.Password = ConnectionModel.VPN.Password;
            connection.VPN.OpenArguments = ConnectionModel.VPN.OpenArguments;
            connection.VPN.CloseArguments = ConnectionModel.VPN.CloseArguments;
            connection.VPN.ExecutableFileName = ConnectionModel.VPN.ExecutableFileName;
            connection.VPN.Name = ConnectionModel.VPN.Name;
            connection.VPN.WaitInterval = ConnectionModel.VPN.WaitInterval;

            // Adds the wait and close times after the eight basic VPN fields are copied.
            _advancedVpnSettingsViewController.SaveConnectionFromControls(connection);
        }

        /// <summary>
        /// Clears only the basic VPN fields; the credential source mode and advanced timings are
        /// left as they were.
        /// </summary>
        public override void SetToDefault()
        {
            ConnectionModel.VPN.Name = string.Empty;
            ConnectionModel.VPN.ExecutableFileName = string.Empty;
            ConnectionModel.VPN.OpenArguments = string.Empty;
            ConnectionModel.VPN.CloseArguments = string.Empty;
            ConnectionModel.VPN.WaitInterval = 0;
            ConnectionModel.VPN.UserName = string.Empty;
            ConnectionModel.VPN.Domain = string.Empty;
            ConnectionModel.VPN.Password = string.Empty;
        }

        private void InitializeAdvancedVpnViewController()
        {
            _advancedVpnSettingsViewController = new AdvancedVPNSettingsViewController(this.ConnectionTypeDescriptor);
            // Binding the child's ConnectionModel and VPNPassword to this controller's keys keeps
            // both controllers on the same model.
            _advancedVpnSettingsViewController.Bind(new NSString("ConnectionModel"), this, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);
            _advancedVpnSettingsViewController.Bind(new NSString("VPNPassword"), this, "VPNPassword", ObjectHelper.NSDictionaryEmpty);

            // Replaces the nib's second tab content with the child's view.
            this.tvVPN.Item(1).View = _advancedVpnSettingsViewController.View;
        }

        private void CredentialSourceChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            // The change dictionary's new value is expected to be an EnumValueModel; a missing or
            // other-typed value disables login, and an EnumValueModel with value 0 enables it.
            var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;

            this.LoginEnabled = newValue != null ? newValue.Value == 0 : false;
        }

        private void InitializeBindings()
        {
            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;

            // The option value 1 turns on continuous updates, so the binding follows every change
            // rather than only committed edits.
            pvPassword.TextField.Bind(new NSString($"{nameof(pvPassword)}.{nameof(pvPassword.TextField)}.IsEnabled"), this, $"{nameof(LoginEnabled)}", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            pvPassword.Bind(new NSString($"{nameof(pvPassword)}.PasswordText"), this, "loginEnabled", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            pvPassword.Bind(new NSString($"{nameof(pvPassword)}.VisibilityOptionValue"), this, "ConnectionModel", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
        }
    }
}
