/*
 * Edits folder, site, company, software and identity groups. A password field and a password
 * quality view are bound to the group details. AwakeFromNib runs the base setup before wiring the
 * outlets. OnBeforeOKClick applies the base checks only to the group types in
 * PasswordGroupSettingTypes.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(GroupFolderConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupSiteConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupCompanyConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupSoftwareConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupIdentityConnectionTypeDescriptor))]
    [Register("GroupSettingsViewController")]
    public partial class GroupSettingsViewController : BaseGroupSettingsViewController
    {
        /// <summary>
        /// Group types that get the base checks on OK; any other type, such as Database or
        /// Computer, is accepted at once.
        /// </summary>
        static readonly GroupConnectionType[] PasswordGroupSettingTypes = { GroupConnectionType.Folder, GroupConnectionType.Company, GroupConnectionType.Site, GroupConnectionType.Customer, GroupConnectionType.Identity, GroupConnectionType.Software, GroupConnectionType.ActiveDirectory };

        public GroupSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public GroupSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public GroupSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "GroupSettingsView", NSBundle.MainBundle)
        {
        }

        public new GroupSettingsView View => (GroupSettingsView) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;

            // Continuous updating writes each keystroke to GroupDetails.Password, so the quality
            // view bound to the same key refreshes while the user types.
            this.pvPassword.TextField.Bind("value", this.ConnectionModel.GroupDetails, "Password",
                NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            this.pvPassword.TextField.Bind("parsedValue", this, "ParsedPassword", null);
            this.pvPassword.Bind("Connection", this.ConnectionModel, "Connection", null);
            this.pqvPasswordQuality.Bind("Password", this.ConnectionModel.GroupDetails, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvPassword.Bind("Connection", this.ConnectionModel, "Connection", null);
        }

        public override bool OnBeforeOKClick()
        {
            // Example: a Folder group reaches base.OnBeforeOKClick, while a Computer group is not
            // in this list and returns true.
            if(!PasswordGroupSettingTypes.Contains(this.ConnectionModel.GroupDetails.GroupType))
                return true;
            return base.OnBeforeOKClick();
        }
    }
}
