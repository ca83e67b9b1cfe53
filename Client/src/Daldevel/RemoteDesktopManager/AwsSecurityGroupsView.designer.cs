using Foundation;
using System;
using System.CodeDom.Compiler;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AwsSecurityGroupsView")]
	public class AwsSecurityGroupsView : BaseView
	{
		public AwsSecurityGroupsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AwsSecurityGroupsView (NSCoder coder) : base (coder)
		{
		}

		[GeneratedCode ("iOS Designer", "1.0")]
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
