#pragma warning disable 0169

using System;
using System.CodeDom.Compiler;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Properties;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using Info = Daldevel.RemoteDesktopManager.BuildInfo;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AwsSecurityGroupsView")]
	public class AwsSecurityGroupsView : Client.BaseView
	{
		public AwsSecurityGroupsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AwsSecurityGroupsView (NSCoder coder) : base (coder)
		{
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
