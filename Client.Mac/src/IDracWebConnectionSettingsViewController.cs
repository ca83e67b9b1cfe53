/*
 * Edits the iDRAC-specific settings of a connection, mainly the login password. LoginEnabled is
 * true only when the connection model's credential source mode is Custom. The password text field
 * binds its enabled state to LoginEnabled, so the password can be typed only for custom
 * credentials. AwakeFromNib seeds LoginEnabled, registers observers on the connection model and
 * its IDrac model, and sets up the password bindings. ObserveValue keeps LoginEnabled in step and
 * clears AutoSubmit whenever AutoFillLogin is turned off, and Release removes both observers.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Client.Scaffolds;
using Client;
using Core.ComponentModel;
using System.Windows;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The attribute pairs this controller with IDracConnectionTypeDescriptor as its settings
    /// editor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(IDracConnectionTypeDescriptor))]
    [Register("IDracWebConnectionSettingsViewController")]
    public class IDracWebConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Private Variables

        /// <summary>
        /// Backing value for the loginEnabled key that the password bindings read; starts true
        /// until AwakeFromNib computes it.
        /// </summary>
        private bool m_loginEnabled = true;

        #endregion

        #region ConnectionSettingsNSViewController Implementation

        public IDracWebConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Called when created from unmanaged code
        /// </summary>
        [Export("initWithCoder:")]
        public IDracWebConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Called when created directly from a XIB/NIB file
        /// </summary>
        public IDracWebConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, @"IDracWebConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        [Outlet]
        private RDMPasswordView pvPassword
        {
            get;
            set;
        }

        private void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }

        [Export("loginEnabled")]
        public bool LoginEnabled
        {
            get
            {
                return m_loginEnabled;
            }
            set
            {
                this.WillChangeValue("loginEnabled");
                m_loginEnabled = value;
                this.DidChangeValue("loginEnabled");
            }
        }

        public new IDracWebConnectionSettingsView View
        {
            get
            {
                return (IDracWebConnectionSettingsView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Computed here because the observer added next reports only later changes; a null
            // mode value counts as not custom.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == (int) CredentialSourceMode.Custom;

            ConnectionModel.AddObserver(this, new NSString("CredentialSourceModeValue"), NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.IDrac.AddObserver(this, "AutoFillLogin", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Both the password view and its text field bind to IDrac.password, so typing in
            // either updates the same model value.
            pvPassword.Bind(new NSString("Password"), ConnectionModel.IDrac, "password", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("userNameEmpty"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);

            // The option button appears only when the settings are editable; the reveal toggle is
            // always shown.
            pvPassword.ShowOptionButton = IsEditable;
            pvPassword.ShowToggleButton = true;

            pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.IDrac, "password", ObjectHelper.NSDictionaryEmpty);
            pvPassword.TextField.Bind(new NSString("enabled"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("PasswordOptionExtended"), ConnectionModel, "security", ObjectHelper.NSDictionaryEmpty);
        }

        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            if (control == ConnectionModel)
            {
                if ((string) keyPath == "CredentialSourceModeValue")
                {
                    // The new value is expected as an EnumValueModel; any other object, or null,
                    // disables login.
                    var id = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    LoginEnabled = id != null && id.Value == (int) CredentialSourceMode.Custom;
                    return;
                }
            }
            else if (control == ConnectionModel.IDrac)
            {
                if ((string)keyPath == "AutoFillLogin")
                {
                    if (!ConnectionModel.IDrac.AutoFillLogin)
                    {
                        // Switching auto-fill off also switches auto-submit off; switching it on
                        // leaves AutoSubmit as it was.
                        ConnectionModel.IDrac.AutoSubmit = false;
                    }
                    return;
                }
            }

            // Key paths and objects not handled above fall through to the base implementation.
            base.ObserveValue(keyPath, control, change, context);
        }

        public override bool Release()
        {
            // If the base refuses the release, the observers stay registered and false is
            // returned.
            if (!base.Release())
            {
                return false;
            }
            
            // These removals mirror the two AddObserver calls in AwakeFromNib and must keep the
            // same objects and key paths.
            ConnectionModel.RemoveObserver(this, new NSString("CredentialSourceModeValue"), IntPtr.Zero);
            ConnectionModel.IDrac.RemoveObserver(this, new NSString("AutoFillLogin"), IntPtr.Zero);

            return true;
        }

        #endregion
    }
}
