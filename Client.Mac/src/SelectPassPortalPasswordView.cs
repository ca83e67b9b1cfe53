/*
 * Native-backed view registered under its class name, with the handle and coder constructors
 * AppKit uses to create it from native code or a nib.
 */
using System;
using Client;
using Core.Graphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectPassPortalPasswordView")]
	public partial class SelectPassPortalPasswordView : BaseView
	{
		public SelectPassPortalPasswordView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectPassPortalPasswordView(NSCoder coder)
			: base(coder)
		{
		}
	}
}
