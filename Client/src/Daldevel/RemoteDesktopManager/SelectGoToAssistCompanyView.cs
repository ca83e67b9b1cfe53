/*
 * Registers a plain view class with the Objective-C runtime so the company selection nib can
 * create it by name.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectGoToAssistCompanyView")]
	public class SelectGoToAssistCompanyView : BaseView
	{
		public SelectGoToAssistCompanyView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public SelectGoToAssistCompanyView(NSCoder coder) : base(coder) { }
	}
}
