/*
 * Controller for a domain group's settings that adds no bindings of its own. It exposes its view
 * as a DomainSettingsView and runs the base OK validation only for Domain groups.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(DomainSettingsViewController))]
    [EditorForTypeDescriptor(typeof(GroupDomainConnectionTypeDescriptor))]
    public class DomainSettingsViewController : BaseGroupSettingsViewController
    {
        /// <summary>
        /// The cast throws if the loaded view is not a DomainSettingsView.
        /// </summary>
        public DomainSettingsView View { get { return (DomainSettingsView)base.View; } }
        public DomainSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DomainSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The nib name is nameof the class, so it must match the class name exactly.
        /// </summary>
        public DomainSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(DomainSettingsViewController), NSBundle.MainBundle)
        {
        }

        public override bool OnBeforeOKClick()
        {
            // A group of any other type returns true without base validation.
            if (this.ConnectionModel.GroupDetails.GroupType != GroupConnectionType.Domain)
            {
                return true;
            }
            return base.OnBeforeOKClick();
        }
    }
}
