/*
 * Native view class for the SSH gateway configuration screen, holding only the two constructors
 * the Objective-C runtime uses to create it.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SSHGatewayConfigurationView")]
    public partial class SSHGatewayConfigurationView : BaseView
	{
		public SSHGatewayConfigurationView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public SSHGatewayConfigurationView (NSCoder coder) : base (coder)
		{
		}
	}
}
