/*
 * Edits the settings of a Citrix web connection, keeping the login fields in step with the
 * connection model through Cocoa bindings and key-value observing. AwakeFromNib sets the starting
 * login state, registers two observers and binds the password view. ObserveValue then reacts to
 * changes of the credential source mode and of the auto-fill flag. Release removes both observers,
 * so it must follow AwakeFromNib.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils.Mac;

using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager {

    [Register("CitrixWebConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(CitrixWebConnectionTypeDescriptor))]
    public
    class CitrixWebConnectionSettingsViewController : BaseSettingsViewController {
        #region variable
        /// <summary>
        /// Key-value observable flag, exported as "loginEnabled", that enables or disables the
        /// password view and its text field through bindings.
        /// </summary>
        [Export("loginEnabled")]
        public bool LoginEnabled {
            get { return _LoginEnabled; }
            // Will/DidChangeValue around the store let the bound controls see each new value.
            set { this.WillChangeValue("loginEnabled"); _LoginEnabled = value; this.DidChangeValue("loginEnabled"); }
        }
        /// <summary>
        /// Starts true, so the login fields stay enabled until AwakeFromNib reads the model.
        /// </summary>
        private bool _LoginEnabled = true;
        #endregion

        #region outlets
        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        private void ReleaseDesignerOutlets() {
            if(pvPassword != null) {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }
        #endregion

        #region properties
        public CitrixWebConnectionSettingsView View => (CitrixWebConnectionSettingsView) base.View;
        #endregion

        #region constructors
        public CitrixWebConnectionSettingsViewController(IntPtr handle) : base(handle) {}

        [Export("initWithCoder:")]
        public CitrixWebConnectionSettingsViewController(NSCoder coder): base(coder) {}

        /// <summary>
        /// Loads the nib named after this controller from the main bundle for the given connection
        /// type.
        /// </summary>
        public CitrixWebConnectionSettingsViewController(IConnectionTypeDescriptor descriptor):
        base(descriptor, "CitrixWebConnectionSettingsViewController", NSBundle.MainBundle) {}
        #endregion

        #region method override
        public override void AwakeFromNib() {
            base.AwakeFromNib();

            // A null CredentialSourceModeValue compares null with 0, which is false, so login
            // starts disabled; only a mode value of exactly 0 enables it.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue?.Value == 0;
            // Each observer added here has a matching RemoveObserver in Release; that order keeps
            // notifications from reaching a released controller.
            ConnectionModel.AddObserver(this, "credentialSourceMode", NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Citrix.AddObserver(this, "autoFillLogin", NSKeyValueObservingOptions.New, IntPtr.Zero);

            pvPassword.Bind("username", ConnectionModel, "credentialUsername", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind("enabled", this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            // The option button shows only when the settings can be edited, while the show/hide
            // toggle always shows.
            pvPassword.ShowOptionButton = IsEditable;
            pvPassword.ShowToggleButton = true;


            pvPassword.TextField.Bind("value", ConnectionModel.Citrix, "credentialPassword", ObjectHelper.NSDictionaryEmpty);
            pvPassword.TextField.Bind("enabled", this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind("url", ConnectionModel, "url", ObjectHelper.NSDictionaryEmpty);
		}
        #endregion

        #region interface functions
        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, nint context) {
            if(control.Equals(ConnectionModel)) {
                if((string)keyPath == "credentialSourceMode") {
                    // If the new value is missing or isn't an EnumValueModel, the comparison is
                    // null == 0 and login is disabled.
                    LoginEnabled = (change.ObjectForKey(AppkitConstants.NSKeyValueChangeNewKey) as EnumValueModel)?.Value == 0;
                    return;
                }
            } else if(control.Equals(ConnectionModel.Citrix)) {
                if((string)keyPath == "autoFillLogin") {
                    // Turning auto-fill off also clears auto-submit, so auto-submit never stays on
                    // without auto-fill; turning it on changes nothing.
                    if(!ConnectionModel.Citrix.AutoFillLogin) {
                        ConnectionModel.Citrix.AutoSubmit = false;
                    }
                    return;
                }
            }
            // Any other key path or object is passed to the base class.
            base.ObserveValue(keyPath, control, change, context);
        }
        public override bool Release() {
            // If the base refuses to release, this returns false at once and both observers stay
            // registered.
            if(!base.Release())
                return false;

            ConnectionModel.RemoveObserver(this, "credentialSourceMode", IntPtr.Zero);
            ConnectionModel.Citrix.RemoveObserver(this, "autoFillLogin", IntPtr.Zero);

            return true;
        }
        #endregion
    }
}
