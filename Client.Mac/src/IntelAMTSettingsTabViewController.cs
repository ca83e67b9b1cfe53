/*
 * Sets up the Intel AMT settings tab, binding a password view to the connection model and enabling
 * it by credential source mode. AwakeFromNib wires the bindings, registers as an observer of
 * CredentialSourceModeValue and sets the first LoginEnabled value. ObserveValue refreshes
 * LoginEnabled on each change, and Release removes the observer once the base release succeeds.
 * The password view is enabled only while the mode is Inherit.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.TabSettings;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IntelAMTSettingsTabViewController")]
    public class IntelAMTSettingsTabViewController : BaseSettingsViewController
    {
        #region Bindings Property

        [Export("loginEnabled")]
        private bool LoginEnabled{
            get
            {
                return _loginEnabled;
            }
            set
            {
                WillChangeValue("loginEnabled");
                _loginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }
        /// <summary>
        /// Starts true but is replaced in AwakeFromNib from the connection's credential source
        /// mode.
        /// </summary>
        private bool _loginEnabled = true;

        #endregion

        #region Constructor

        public IntelAMTSettingsTabViewController(IntPtr handle) : base (handle)
        {
        }
        [Export("initWithCoder:")]
        public IntelAMTSettingsTabViewController(NSCoder coder) : base(coder)
        {
        }

        public IntelAMTSettingsTabViewController(IConnectionTypeDescriptor descriptor) : base (descriptor,"IntelAMTSettingsTabViewController", NSBundle.MainBundle)
        {
        }

        #endregion
      
        #region Controls

        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if(pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }

        #endregion

        #region Properties

        public new IntelAMTSettingsTabView View
        {
            get
            {
                return (IntelAMTSettingsTabView)base.View;
            }
        }

        #endregion

        #region Base Class Override

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;
            // Continuous updates push each keystroke into the Intel password instead of waiting
            // for editing to end.
            pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.Intel, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvPassword.Bind(new NSString("enabled"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("password"), ConnectionModel, "password", ObjectHelper.NSDictionaryEmpty);

            // Requesting New puts the new value in the change dictionary, which ObserveValue
            // reads.
            ConnectionModel.AddObserver(this, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // A missing mode counts as not Inherit, so the password view starts disabled.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int)CredentialSourceMode.Inherit;
        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (observed == ConnectionModel)
            {
                if (keyPath == "CredentialSourceModeValue")
                {
                    // A new value that is not an EnumValueModel becomes null here and disables the
                    // login.
                    var value = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    LoginEnabled = value != null && value.Value == (int)CredentialSourceMode.Inherit;
                    return;
                }
            }

            // Notifications for other objects or keys go to the base class.
            base.ObserveValue(keyPath, observed, change, context);
        }

        public override bool Release()
        {
            // When the base release fails, the observer stays registered and false is returned.
            if (!base.Release())
            {
                return false;
            }

            ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);

            return true;
        }

        #endregion
    }
}
