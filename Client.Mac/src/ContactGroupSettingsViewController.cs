/*
 * Binds the password controls of a contact group's settings to that group's details through Cocoa
 * bindings once the nib has loaded. The password text and the quality indicator both bind to
 * GroupDetails.Password with continuous updates, so the indicator follows each keystroke rather
 * than waiting for editing to end. OnBeforeOKClick runs the base validation only when the group
 * type is Contact and otherwise lets OK proceed at once.
 */
using System;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(GroupCustomerConnectionTypeDescriptor))]
    [Register(nameof(ContactGroupSettingsViewController))]
    public class ContactGroupSettingsViewController : BaseGroupSettingsViewController
    {
        [Outlet]
        private PasswordQualityView pqvPasswordQuality { get; set; }
        [Outlet]
        private RDMPasswordView pvPassword { get; set; }
        /// <summary>
        /// Disposes both outlet views and sets them to null, so running this again skips the
        /// disposal.
        /// </summary>
        private void OnDispose()
        {
            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }
            if (this.pqvPasswordQuality != null)
            {
                this.pqvPasswordQuality.Dispose();
                this.pqvPasswordQuality = null;
            }
        }
        public ContactGroupSettingsView View
        {
            get
            {
                return (ContactGroupSettingsView)base.View;
            }
        }
        public ContactGroupSettingsViewController(IntPtr handle) : base(handle)
        {
        }
        [Export("initWithCoder:")]
        public ContactGroupSettingsViewController(NSCoder coder) : base(coder)
        {
        }
        public ContactGroupSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "ContactGroupSettingsViewController", NSBundle.MainBundle)
        {
        }
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Outlets are connected before AwakeFromNib runs, so this is the first point at which
            // the password view can be configured.
            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;
            this.pvPassword.TextField.Bind("value", this.ConnectionModel.GroupDetails, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // Binds the text field's passwordValue to this controller's PasswordGenerator, with no
            // binding options.
            this.pvPassword.TextField.Bind("passwordValue", this, "PasswordGenerator", ObjectHelper.NSDictionaryEmpty);
            this.pqvPasswordQuality.Bind("Password", this.ConnectionModel.GroupDetails, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // Binds the password view's value to the model's "value" key, separately from the text
            // field's binding to the group password.
            this.pvPassword.Bind("value", this.ConnectionModel, "value", ObjectHelper.NSDictionaryEmpty);
        }
        public override bool OnBeforeOKClick()
        {
            // For example, a Folder group skips base validation here and returns true.
            if (this.ConnectionModel.GroupDetails.GroupType != GroupConnectionType.Contact)
            {
                return true;
            }
            return base.OnBeforeOKClick();
        }
    }
}
