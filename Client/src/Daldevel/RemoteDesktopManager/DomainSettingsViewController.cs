/*
 * Pairs a registered view class with a controller that edits group domain connection settings. The
 * controller runs the base OK-click checks only when the group type is Active Directory domain and
 * accepts every other group type without them.
 */
using System;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Businesses;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DomainSettingsView")]
	public class DomainSettingsView : Client.BaseView
	{
		public DomainSettingsView(IntPtr handle) : base(handle) { }
		[Export("initWithCoder:")]
		public DomainSettingsView(NSCoder coder) : base(coder) { }
	}

	[Register("DomainSettingsViewController"), Client.EditorForTypeDescriptor(typeof(GroupDomainConnectionTypeDescriptor))]
	public class DomainSettingsViewController : BaseGroupSettingsViewController
	{
		public DomainSettingsViewController(IntPtr handle) : base(handle) { }
		[Export("initWithCoder:")]
		public DomainSettingsViewController(NSCoder coder) : base(coder) { }

		public DomainSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "DomainSettingsView", NSBundle.MainBundle) { }

		public new DomainSettingsView View { get { return (DomainSettingsView)base.View; } }

		public override bool OnBeforeOKClick()
		{
			// Other group types return true at once, so the base checks on domain data apply only
			// to Active Directory groups.
			if (ConnectionModel.GroupDetails.GroupType != GroupConnectionType.ActiveDirectoryDomain)
				return true;

			return base.OnBeforeOKClick();
		}
	}
}
