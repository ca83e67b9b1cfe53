using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AwsQuickConnectView")]
	public partial class AwsQuickConnectView : BaseView
	{
		public AwsQuickConnectView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AwsQuickConnectView (NSCoder coder) : base (coder)
		{
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
