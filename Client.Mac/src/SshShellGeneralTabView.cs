/*
 * Native view type for the SSH shell general tab; it adds only native constructors and an empty
 * outlet release method to BaseView.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Utils.Mac;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SshShellGeneralTabView")]
	public class SshShellGeneralTabView : BaseView
	{
		public SshShellGeneralTabView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SshShellGeneralTabView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
