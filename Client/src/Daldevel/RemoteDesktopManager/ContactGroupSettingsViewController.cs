/*
 * Edits customer group settings. A password field and a password quality view are bound to the
 * group details, and OK runs the base checks only for customer groups.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(GroupCustomerConnectionTypeDescriptor))]
    [Register("ContactGroupSettingsViewController")]
    public partial class ContactGroupSettingsViewController : BaseGroupSettingsViewController
    {
        public ContactGroupSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public ContactGroupSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public ContactGroupSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "ContactGroupSettingsView", NSBundle.MainBundle)
        {
        }

        public new ContactGroupSettingsView View => (ContactGroupSettingsView) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;

            // Continuous updating writes each keystroke to GroupDetails.Password. The quality view
            // below observes the same key, so both stay in step while the user types.
            this.pvPassword.TextField.Bind("value".ToNSString(), this.ConnectionModel.GroupDetails, "Password",
                NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            this.pvPassword.TextField.Bind("parsedValue".ToNSString(), this, "ParsedPassword", null);
            this.pvPassword.Bind("Connection".ToNSString(), this.ConnectionModel, "Connection", null);
            this.pqvPasswordQuality.Bind("Password".ToNSString(), this.ConnectionModel.GroupDetails, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
        }

        public override bool OnBeforeOKClick()
        {
            // Any other group type is accepted at once; for a customer group, the base class's
            // result decides.
            if (this.ConnectionModel.GroupDetails.GroupType != GroupConnectionType.Customer)
                return true;
            return base.OnBeforeOKClick();
        }
    }

}
