/*
 * View class for the AWS connection settings panel, created from a native handle or unarchived
 * from a nib.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class AwsConnectionSettingsView : BaseView
	{
		public AwsConnectionSettingsView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public AwsConnectionSettingsView(NSCoder coder) : base(coder) { }
	}
}
