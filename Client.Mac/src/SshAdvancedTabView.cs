/*
 * Native view type for the SSH advanced tab; it adds only the two native constructors to BaseView.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Utils.Mac;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SshAdvancedTabView")]
	public class SshAdvancedTabView : BaseView
	{
		public SshAdvancedTabView(IntPtr handle) : base(handle)
		{

		}

		[Export("initWithCoder:")]
		public SshAdvancedTabView(NSCoder coder) : base(coder)
		{
		}
	}
}
