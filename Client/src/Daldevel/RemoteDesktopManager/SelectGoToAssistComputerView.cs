/*
 * Registers a plain view class with the Objective-C runtime so the unattended computer selection
 * nib can create it by name.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectGoToAssistComputerView")]
	public class SelectGoToAssistComputerView : BaseView
	{
		public SelectGoToAssistComputerView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public SelectGoToAssistComputerView(NSCoder coder) : base(coder) { }
	}
}
