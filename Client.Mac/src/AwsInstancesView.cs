/*
 * View class for the AWS instances list, created from a native handle or unarchived from a nib.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class AwsInstancesView : BaseView
	{
		public AwsInstancesView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public AwsInstancesView(NSCoder coder) : base(coder) { }
	}
}
