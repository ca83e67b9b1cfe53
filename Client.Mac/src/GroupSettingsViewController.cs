/*
 * Settings controller declared as editor for the folder, software, company, identity and site
 * group descriptors. After the nib loads, AwakeFromNib enables the password view's option and
 * toggle buttons. It binds the text field to GroupDetails.Password with continuous updates and
 * binds the quality indicator to that same key, so the indicator follows each keystroke.
 * OnBeforeOKClick runs the base validation only when the group type is one of those in
 * SUPPORTED_COMPANY_TYPE.
 */
using System;
using System.Linq;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(GroupFolderConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupSoftwareConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupCompanyConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupIdentityConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupSiteConnectionTypeDescriptor))]
    [Register(nameof(GroupSettingsViewController))]
    public class GroupSettingsViewController : BaseGroupSettingsViewController
    {
        [Outlet]
        private PasswordQualityView pqvPasswordQuality { get; set; }
        [Outlet]
        private RDMPasswordView pvPassword { get; set; }
        /// <summary>
        /// Disposes both outlet views and clears the references, so a repeated call does nothing.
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

        public GroupSettingsView View
        {
            get
            {
                return (GroupSettingsView)base.View;
            }
        }

        /// <summary>
        /// Group types that go through base validation on OK; the array is only searched with
        /// Contains, so the order of entries does not matter.
        /// </summary>
        private static readonly GroupConnectionType[] SUPPORTED_COMPANY_TYPE = new[] { GroupConnectionType.Firm, GroupConnectionType.Folder, GroupConnectionType.Software, GroupConnectionType.Identity, GroupConnectionType.Site };

        public GroupSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GroupSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public GroupSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(GroupSettingsViewController), NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Outlets are connected before AwakeFromNib runs, so the password views are only safe to
        /// use from this point on.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;
            this.pvPassword.TextField.Bind(new NSString("value"), this.ConnectionModel.GroupDetails, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // Binds the text field's passwordValue to this controller's PasswordGenerator, with no
            // binding options.
            this.pvPassword.TextField.Bind(new NSString("passwordValue"), this, "PasswordGenerator", ObjectHelper.NSDictionaryEmpty);
            this.pvPassword.Bind(new NSString("value"), this.ConnectionModel, "value", ObjectHelper.NSDictionaryEmpty);

            // The quality indicator reads the same Password key that the text field writes, so it
            // updates as the user types.
            this.pqvPasswordQuality.Bind(new NSString("Password"), this.ConnectionModel.GroupDetails, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvPassword.Bind(new NSString("value"), this.ConnectionModel, "value", ObjectHelper.NSDictionaryEmpty);
        }

        public override bool OnBeforeOKClick()
        {
            // For example, a Site group is in the array and reaches base validation, while a
            // Contact group returns true at once.
            if (!SUPPORTED_COMPANY_TYPE.Contains(this.ConnectionModel.GroupDetails.GroupType))
            {
                return true;
            }
            return base.OnBeforeOKClick();
        }
    }
}
