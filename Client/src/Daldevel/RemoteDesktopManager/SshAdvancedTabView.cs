/*
 * View class registered for the SSH advanced tab's nib; its two constructors only forward to
 * Client.BaseView.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SshAdvancedTabView")]
	public class SshAdvancedTabView : Client.BaseView
	{
		public SshAdvancedTabView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SshAdvancedTabView (NSCoder coder) : base (coder)
		{
		}
	}
}
