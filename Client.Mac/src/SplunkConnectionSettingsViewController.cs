/*
 * A settings editor for the Splunk connection type, registered for SplunkConnectionTypeDescriptor.
 * The password field's visibility, enabled state and tooltip are all bound to loginEnabled.
 * loginEnabled is true only when the model's credential source mode value is 0. It is computed
 * once in AwakeFromNib and then kept current by observing "CredentialSourceMode" on
 * ConnectionModel. On OK, the host must be a non-empty http or https URL, and the user name and
 * password are cleared when login is disabled. Release removes the observer that AwakeFromNib
 * added, so the two must stay paired.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SplunkConnectionSettingsViewController")]
    [EditorForTypeDescriptorAttribute(typeof(SplunkConnectionTypeDescriptor))]
    public class SplunkConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Starts as true, but AwakeFromNib overwrites it from the model before the bindings are
        /// made.
        /// </summary>
        private bool _loginEnabled = true;

        [Export("loginEnabled")]
        public bool LoginEnabled
        {
            get { return _loginEnabled; }
            set
            {
                // The notifications are required because three password-view bindings listen on
                // "loginEnabled".
                WillChangeValue("loginEnabled");
                _loginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }
        
        public SplunkConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }
        // NOTE: keep this, important, because implement before established on UIView in storyboard as its initializer and used to send bindings
        [Export("initWithCoder:")]
        public SplunkConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }
        public SplunkConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "SplunkConnectionSettingsViewController", NSBundle.MainBundle)
        {
        }

        public SplunkConnectionSettingsView View => (SplunkConnectionSettingsView)base.View;

        [Action("butNavigateClick:")]
        private void NavigateClick(NSObject sender)
        {
            // Opens Host exactly as typed. No scheme check happens here; that validation only runs
            // in OnBeforeOKClick.
            Kernel.WebBrowserService.OpenBrowser(ConnectionModel.Splunk.Host);
        }
        
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // A null mode counts as login disabled. For example, a mode value of 0 gives true, and
            // 1 or null give false.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0;
            // The context is IntPtr.Zero, which Release must match when it removes the observer.
            ConnectionModel.AddObserver(this, "CredentialSourceMode", NSKeyValueObservingOptions.New, IntPtr.Zero);
            // The option button only appears when the editor is editable, while the show/hide
            // toggle always appears.
            pvPassword.ShowOptionButton = IsEditable;
            pvPassword.ShowToggleButton = true;
            pvPassword.Bind("toolTip", this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            // With continuous updates on, the model's password changes on every keystroke rather
            // than only when editing ends.
            pvPassword.TextField.Bind("value", ConnectionModel.Splunk, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvPassword.TextField.Bind("enabled", this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind("visible", this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
        }

        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            if (control == ConnectionModel)
            {
                // Only this key on ConnectionModel is handled here, and the method returns without
                // calling base. Every other notification falls through to the base class.
                if ((string)keyPath == "CredentialSourceMode")
                {
                    // If the new value is missing or is not an EnumValueModel, the "as" cast
                    // yields null and login becomes disabled.
                    var val = (change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel);
                    LoginEnabled = val != null && val.Value == 0;
                    return;
                }
            }
            base.ObserveValue(keyPath, control, change, context);  // important to always call the base method
        }
        

        
        public override bool OnBeforeOKClick()
        {
            // The checks run in order: base validation, then an empty host, then the scheme. The
            // first failure shows its message and blocks OK.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            if (string.IsNullOrEmpty(ConnectionModel.Splunk.Host))
            {
                var bRet = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                return false;
            }
            if (!ConnectionModel.Splunk.Host.ToLower().StartsWith("http://") && !ConnectionModel.Splunk.Host.ToLower().StartsWith("https://"))
            {
                var bRet = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostRequiresAValidHttpOrHttpsUrl, false);
                return false;
            }
            // When credentials come from another source, the stored user name and password are
            // blanked before saving.
            if (!LoginEnabled)
            {
                ConnectionModel.Splunk.UserName = string.Empty;
                ConnectionModel.Splunk.Password = string.Empty;
            }

            return true;
        }

        public override bool Release()
        {
            // If the base refuses to release, the observer stays registered and false is returned.
            if (!base.Release())
            {
                return false;
            }
            ConnectionModel.RemoveObserver(this, "CredentialSourceMode", IntPtr.Zero);
            return true;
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
