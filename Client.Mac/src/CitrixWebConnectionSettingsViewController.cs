/*
 * Provides the settings editor for the Citrix web connection type: a bare view class registered
 * for the nib, and a controller that binds a password control to the connection model. The
 * controller's LoginEnabled flag is worked out from the model's credential source mode and drives
 * the password control's hidden state. AwakeFromNib registers key-value observers on the model and
 * its Citrix settings, and Release removes them, so the two must run as a pair. ObserveValue keeps
 * LoginEnabled in step with the mode and clears AutoSubmit whenever AutoFillLogin is turned off.
 */
using System;
using Foundation;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using AppKit;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register("CitrixWebConnectionSettingsView")]
	public class CitrixWebConnectionSettingsView : BaseView
	{
		public CitrixWebConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public CitrixWebConnectionSettingsView(NSCoder coder)
			: base(coder)
		{
		}

	    void ReleaseDesignerOutlets()
	    {
	    }
    }

    [Register("CitrixWebConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(CitrixWebConnectionTypeDescriptor))]
    public class CitrixWebConnectionSettingsViewController : BaseSettingsViewController
    {
        private bool _loginEnabled = true;

        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }

        public CitrixWebConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        public CitrixWebConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, @"CitrixWebConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        [Export("initWithCoder:")]
        public CitrixWebConnectionSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Exposed to key-value coding so the password control's "hidden" binding can follow it;
        /// the setter brackets the change with WillChangeValue and DidChangeValue so bound views
        /// are notified.
        /// </summary>
        [Export("LoginEnabled")]
        public bool LoginEnabled
        {
            get { return _loginEnabled; }
            set
            {
                WillChangeValue("LoginEnabled");
                _loginEnabled = value;
                DidChangeValue("LoginEnabled");
            }
        }

        public CitrixWebConnectionSettingsView View => (CitrixWebConnectionSettingsView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Example: mode value 0 gives true, which hides the password control through the
            // binding below; value 1 or a null mode gives false, so the control stays visible.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0;

            // Both observers stay active until Release removes them with the same key paths.
            ConnectionModel.AddObserver(this, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Citrix.AddObserver(this, "AutoFillLogin", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Options are passed as an empty dictionary. The control's value follows
            // "citrix.password" on the model, while its text field below is bound to "password" on
            // the Citrix object itself.
            pvPassword.Bind(new NSString("value"), ConnectionModel, "citrix.password", NSDictionary.FromObjectsAndKeys(new object[0] { }, new object[0] { }));
            pvPassword.Bind(new NSString("hidden"), this, "LoginEnabled", NSDictionary.FromObjectsAndKeys(new object[0] { }, new object[0] { }));

            // The option button appears only when the editor is editable; the reveal toggle is
            // always shown.
            pvPassword.ShowOptionButton = IsEditable;
            pvPassword.ShowToggleButton = true;

            pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.Citrix, "password", NSDictionary.FromObjectsAndKeys(new object[0] { }, new object[0] { }));
            pvPassword.TextField.Bind(new NSString("toolTip"), this, "LoginTooltip", NSDictionary.FromObjectsAndKeys(new object[0] { }, new object[0] { }));

            pvPassword.Bind(new NSString("IsParseCredential"), ConnectionModel, "IsParseCredential", NSDictionary.FromObjectsAndKeys(new object[0] { }, new object[0] { }));
        }

        /// <summary>
        /// Dispatches on both the sender and the key path; any notification not matched here falls
        /// through to the base implementation.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            if (control == ConnectionModel)
            {
                if ((string)keyPath == "CredentialSourceModeValue")
                {
                    // Reads the new mode from the change dictionary; if that entry is missing or
                    // is not an EnumValueModel, LoginEnabled becomes false.
                    var newModelValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;

                    LoginEnabled = newModelValue != null && newModelValue.Value == 0;
                    return;
                }
            }

            if (control == ConnectionModel.Citrix)
            {
                if ((string)keyPath == "AutoFillLogin")
                {
                    // Turning auto-fill off also turns auto-submit off. Turning it on leaves
                    // AutoSubmit as it was.
                    if (!ConnectionModel.Citrix.AutoFillLogin)
                    {
                        ConnectionModel.Citrix.AutoSubmit = false;
                    }

                    return;
                }
            }

            base.ObserveValue(keyPath, control, change, context);
        }

        public override bool Release()
        {
            // If the base release declines, the method returns false and leaves both observers
            // registered.
            if (!base.Release())
            {
                return false;
            }

            ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);
            ConnectionModel.Citrix.RemoveObserver(this, "AutoFillLogin", IntPtr.Zero);

            return true;
        }
    }
}
