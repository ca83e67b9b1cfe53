/*
 * A native-backed view registered with the Objective-C runtime under its class name, and created
 * either from a handle or from an archived coder.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DefaultDataSourceInfoView")]
	public class DefaultDataSourceInfoView : BaseView
    {
		public DefaultDataSourceInfoView(nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DefaultDataSourceInfoView(NSCoder coder) : base (coder)
		{
		}
    }
}
