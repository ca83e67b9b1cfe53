/*
 * An empty native view registered under its class name, with constructors for creation from a
 * native handle or from a coder.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PrivateVaultDataSourceView")]
	public class PrivateVaultDataSourceView : Client.BaseView
	{
		public PrivateVaultDataSourceView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public PrivateVaultDataSourceView (NSCoder coder) : base (coder)
		{
		}
	}
}
