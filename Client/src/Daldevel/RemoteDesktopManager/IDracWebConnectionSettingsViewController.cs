/*
 * Settings editor for iDRAC web connections, chosen for IDracConnectionTypeDescriptor.
 * AwakeFromNib derives LoginEnabled from the credential source mode and registers two key-value
 * observers: the connection's CredentialSourceModeValue and its IDrac AutoFillLogin. It also binds
 * the password view's password, visibility, username, read-only state and option menu.
 * ObserveValue keeps LoginEnabled in step with the mode and clears AutoSubmit whenever
 * AutoFillLogin turns off. Release removes both observers, but only after base.Release agrees.
 */
using System;

using AppKit;
using Foundation;
using ObjCRuntime;

using Client;
using Client.Attributes;
using Client.Controls;
using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Attributes;


namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(IDracConnectionTypeDescriptor))]
    [Register("IDracWebConnectionSettingsViewController")]
    public class IDracWebConnectionSettingsViewController : BaseSettingsViewController
    {
        [Export("initWithCoder:")]
        public IDracWebConnectionSettingsViewController(NSCoder coder) : base(coder)        {        }

        public IDracWebConnectionSettingsViewController (IntPtr handle) : base(handle)		{        }

		public IDracWebConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, Resources.IDracWebConnectionSettingsView, NSBundle.MainBundle)
        {
        }

        #region Properties

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Raises change notices under "loginEnabled", the key the password view's visible binding
        /// watches.
        /// </summary>
        [Export("loginEnabled")]
        public bool LoginEnabled
        {
            get { return m_LoginEnabled; }
            set
            {
                WillChangeValue("loginEnabled");
                m_LoginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }

        public new IDracWebConnectionSettingsView View
        {
            get { return (IDracWebConnectionSettingsView)base.View; }
        }

        #endregion

        #region Events

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			// Login is enabled only when a mode exists and its Value is 0. A null mode disables
			// it.
			LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0;

            // Options.New puts the new value into the change dictionary that ObserveValue reads.
            ConnectionModel.AddObserver(this, "CredentialSourceModeValue".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.IDrac.AddObserver(this, AutoFillLoginKey, NSKeyValueObservingOptions.New, IntPtr.Zero);

            pvPassword.Bind(new NSString("password"), ConnectionModel, "PasswordModelValue.Value", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("visible"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);

            // The option button follows IsEditable, while the toggle button is always shown.
            pvPassword.ShowOptionButton = IsEditable;
            pvPassword.ShowToggleButton = true;
            pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.IDrac, "UsernameValue", ObjectHelper.NSDictionaryEmpty);
            // The username field becomes read-only through the base ReadOnlyKey.
            pvPassword.TextField.Bind(new NSString("readOnly"), this, ReadOnlyKey, ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("optionMenu"), ConnectionModel, "OptionsMenu", ObjectHelper.NSDictionaryEmpty);
        }

        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            // Notifications are told apart by object identity and key. Anything unmatched falls
            // through to the base handler.
            if (ReferenceEquals(control, ConnectionModel))
            {
                if (keyPath == "CredentialSourceModeValue")
                {
                    // The `as` cast gives null for any non-EnumValueModel value, which disables
                    // login.
                    var val = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    LoginEnabled = val != null && val.Value == 0;
                    return;
                }
            }
            else if (ReferenceEquals(control, ConnectionModel.IDrac))
            {
                if (keyPath == AutoFillLoginKey)
                {
                    // Turning auto-fill off forces AutoSubmit off. Turning it on leaves AutoSubmit
                    // unchanged.
                    if (!ConnectionModel.IDrac.AutoFillLogin)
                    {
                        ConnectionModel.IDrac.AutoSubmit = false;
                    }
                    return;
                }
            }
            base.ObserveValue(keyPath, control, change, context);
        }

        public override bool Release()
        {
            // When the base refuses, both observers stay registered.
            if (!base.Release())
            {
                return false;
            }
            
            // The keys and objects here match the AddObserver calls in AwakeFromNib.
            ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);
            ConnectionModel.IDrac.RemoveObserver(this, AutoFillLoginKey, IntPtr.Zero);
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

        #endregion

        #region Fields

        private bool m_LoginEnabled = true;

        #endregion
    }
}
