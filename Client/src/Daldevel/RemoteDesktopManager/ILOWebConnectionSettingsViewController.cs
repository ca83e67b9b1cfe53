/*
 * Settings editor for iLO web connections, chosen for ILOConnectionTypeDescriptor. AwakeFromNib
 * sets LoginEnabled from the credential source mode and observes both that mode and
 * ILO.AutoFillLogin. It then binds the password view to the connection model, this controller and
 * the ILO username. ObserveValue updates LoginEnabled when the mode changes and clears AutoSubmit
 * when auto-fill is turned off. Release unregisters the two observers only when base.Release
 * returns true.
 */
using System;

using Client;
using Client.Attributes;
using Client.Controls;
using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Attributes;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

using AppKit;
using Foundation;
using ObjCRuntime;


namespace Daldevel.RemoteDesktopManager
{
    [Register("ILOWebConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(ILOConnectionTypeDescriptor))]
    public class ILOWebConnectionSettingsViewController : BaseSettingsViewController
    {
        [Export("initWithCoder:")]
        public ILOWebConnectionSettingsViewController(NSCoder coder) : base(coder)        {        }

        public ILOWebConnectionSettingsViewController (IntPtr handle) : base(handle)		{        }

        public ILOWebConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, Resources.ILOWebConnectionSettingsView, NSBundle.MainBundle)
        {
        }

        #region Properties

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Changes raise KVO notices for "loginEnabled", which drives the password view's
        /// visibility.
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

        public new ILOWebConnectionSettingsView View
        {
            get { return (ILOWebConnectionSettingsView)base.View; }
        }

        #endregion

        #region Events

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Enabled only for a non-null mode whose Value is 0.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0;

            // Both observers must be removed in Release with the same objects and keys.
            ConnectionModel.AddObserver(this, "CredentialSourceModeValue".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.ILO.AddObserver(this, AutoFillLoginKey, NSKeyValueObservingOptions.New, IntPtr.Zero);

            // The password binds through the key path PasswordModelValue.Value on the connection
            // model.
            pvPassword.Bind(new NSString("password"), ConnectionModel, "PasswordModelValue.Value", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("visible"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);

            // Only an editable controller shows the option button.
            pvPassword.ShowOptionButton = IsEditable;
            pvPassword.ShowToggleButton = true;
            // The username text field edits ILO.UsernameValue directly.
            pvPassword.TextField.Bind(new NSString("value"), ConnectionModel.ILO, "UsernameValue", ObjectHelper.NSDictionaryEmpty);
            pvPassword.TextField.Bind(new NSString("readOnly"), this, ReadOnlyKey, ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("optionMenu"), ConnectionModel, "OptionsMenu", ObjectHelper.NSDictionaryEmpty);
        }

        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            // The sender is matched by reference, so only this model and its ILO object are
            // handled here.
            if (ReferenceEquals(control, ConnectionModel))
            {
                if (keyPath == "CredentialSourceModeValue")
                {
                    // A missing or non-EnumValueModel new value yields null and turns login off.
                    var val = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    LoginEnabled = val != null && val.Value == 0;
                    return;
                }
            }
            else if (ReferenceEquals(control, ConnectionModel.ILO))
            {
                if (keyPath == AutoFillLoginKey)
                {
					// Clearing auto-fill also clears AutoSubmit. Setting it back on does not
					// restore AutoSubmit.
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
            // Observers are removed only after the base agrees to release.
            if (!base.Release())
            {
                return false;
            }
            
            ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);
            ConnectionModel.ILO.RemoveObserver(this, AutoFillLoginKey, IntPtr.Zero);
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
