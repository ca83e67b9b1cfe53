using System;
using System.CodeDom.Compiler;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("S3ConnectionSettingsView")]
	public class S3ConnectionSettingsView : BaseView
	{
		public S3ConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public S3ConnectionSettingsView(NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
