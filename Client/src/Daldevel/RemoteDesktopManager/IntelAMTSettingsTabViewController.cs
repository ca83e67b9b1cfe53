/*
 * Drives the Settings tab of the Intel AMT editor, where the password field edits the Intel model
 * directly and is shown only when the credential source mode allows it. AwakeFromNib binds the
 * password view, registers for credentialSourceMode changes and sets LoginEnabled from the current
 * mode. ObserveValue keeps LoginEnabled current, and Release drops the registration.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.Madness;
using Daldevel.Localization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IntelAMTSettingsTabViewController")]
    public class IntelAMTSettingsTabViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Starts true so the password view is visible until AwakeFromNib reads the credential
        /// source mode.
        /// </summary>
        private bool _loginEnabled = true;

        #region Constructors

        public IntelAMTSettingsTabViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public IntelAMTSettingsTabViewController(NSCoder coder)
            : base(coder)
        {
        }

        public IntelAMTSettingsTabViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "IntelAMTSettingsTabViewController", NSBundle.MainBundle)
        {

        }

        #endregion


        #region Outlets

        [Outlet]
        RDMPasswordView pvPassword
        {
            get;
            set;
        }

        #endregion

        #region Utilities

        void ReleaseOutlets()
        {
            if (pvPassword != null) { pvPassword.Dispose(); pvPassword = null; }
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

        [Export("loginEnabled")]
        bool LoginEnabled
        {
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
        #endregion

        #region Base Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;
            // Continuous updates push each keystroke into Intel.password instead of waiting for
            // editing to end.
            pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.Intel, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // The view's visibility follows LoginEnabled through this binding, so setting the
            // property is enough to show or hide it.
            pvPassword.Bind(new NSString("visible"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("passwordSourceOption"), ConnectionModel, "passwordSourceOption", ObjectHelper.NSDictionaryEmpty);
            ConnectionModel.AddObserver(this, "credentialSourceMode", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Only credential source value 0 enables the login; a missing value disables it.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0;
        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (observed == ConnectionModel)
            {
                if (keyPath == "credentialSourceMode")
                {
                    // A value that is not an EnumValueModel becomes null and hides the password
                    // view.
                    var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel;

                    LoginEnabled = newValue != null && newValue.Value == 0;

                    return;
                }
            }

            base.ObserveValue(keyPath, observed, change, context);
        }


        public override bool Release()
        {
            // The observer is removed only after the base release succeeds.
            if (!base.Release())
                return false;

            ConnectionModel.RemoveObserver(this, "credentialSourceMode", IntPtr.Zero);

            return true;
        }
        #endregion
    }
}
