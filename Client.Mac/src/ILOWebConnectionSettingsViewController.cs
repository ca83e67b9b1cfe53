/*
 * Settings editor for the ILO connection type that links a password view to the connection model
 * through Cocoa bindings and key-value observing. AwakeFromNib computes LoginEnabled from the
 * credential source mode, registers two observers, then binds the password control. ObserveValue
 * keeps LoginEnabled and the ILO auto-submit flag in step as the model changes. Release removes
 * those observers, so it relies on AwakeFromNib having registered them.
 */
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ILOWebConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(ILOConnectionTypeDescriptor))]
    public class ILOWebConnectionSettingsViewController : BaseSettingsViewController
	{
        /// <summary>
        /// Starts true, but AwakeFromNib overwrites it before any binding reads it.
        /// </summary>
        private bool loginEnabled = true;

        public ILOWebConnectionSettingsViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public ILOWebConnectionSettingsViewController(NSCoder coder) : base(coder) { }

        public ILOWebConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, LoginBootstrap.ConnectionSettingKey, NSBundle.MainBundle)
		{ }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }

        public ILOWebConnectionSettingsView View => (ILOWebConnectionSettingsView)base.View;

        /// <summary>
        /// Raises KVO change notices around the write so the password view and its text field, both
        /// bound to loginEnabled, enable or disable themselves.
        /// </summary>
        [Export("loginEnabled")]
        public bool LoginEnabled
        {
            get => loginEnabled;
            set
            {
                WillChangeValue("loginEnabled");
                loginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Login entry is enabled only when a credential source mode is set and equals
            // ConnectionCredential; a null mode disables it.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == ConnectionCredentialSourceMode.ConnectionCredential;

            ConnectionModel.AddObserver(this, "CredentialSourceMode".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.ILO.AddObserver(this, "ILO", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // The password view's edited password follows the model's password, while its text
            // field follows the ILO dynamic-input key; both are enabled through loginEnabled.
            pvPassword.Bind(new NSString(LoginBootstrap.ModelKeyEditedPassword), ConnectionModel, LoginBootstrap.ModelKeyPassword, ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString(LoginBootstrap.ModelKeyPasswordEnabled), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.ShowOptionButton = IsEditable;
            pvPassword.ShowToggleButton = true;
            pvPassword.TextField.Bind(new NSString(LoginBootstrap.ModelKeyEditedPassword), ConnectionModel.ILO, ILOBootstrap.ModelKeyILODynamicInput, ObjectHelper.NSDictionaryEmpty);
            pvPassword.TextField.Bind(new NSString("enabled"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);

            pvPassword.Bind(new NSString(LoginBootstrap.ModelKeyUsername), ConnectionModel, LoginBootstrap.ModelKeyUsername, ObjectHelper.NSDictionaryEmpty);
        }

        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, nint context)
        {
            if (control == ConnectionModel)
            {
                // A new value that is missing or is not an EnumValueModel disables login entry.
                if (keyPath == "CredentialSourceMode")
                {
                    var credentialMode = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    LoginEnabled = credentialMode != null && credentialMode.Value == ConnectionCredentialSourceMode.ConnectionCredential;

                    return;
                }
            }

            if (control == ConnectionModel.ILO)
            {
                if (keyPath == "ILO")
                {
                    // Turning auto-fill of the login off forces auto-submit off; with auto-fill
                    // on, auto-submit is left unchanged.
                    if (!ConnectionModel.ILO.AutoFillLogin)
                    {
                        ConnectionModel.ILO.AutoSubmit = false;
                    }

                    return;
                }
            }

            base.ObserveValue(keyPath, control, change, context);
        }

        public override bool Release()
        {
            // Observers are removed only when the base release succeeds; on failure they stay
            // registered and false is returned.
            if (!base.Release())
            {
                return false;
            }

            ConnectionModel.RemoveObserver(this, "CredentialSourceMode", IntPtr.Zero);
            ConnectionModel.ILO.RemoveObserver(this, "ILO", IntPtr.Zero);

            return true;
        }
    }
}
