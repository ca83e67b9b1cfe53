/*
 * Registers an empty BaseView subclass with the Objective-C runtime, keeping the handle and coder
 * constructors used when native code or a nib creates it.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;

	using CoreGraphics;
	using Foundation;
	using AppKit;

	using Client;

	[Register("SQLServerConnectionTabView")]
	public class SQLServerConnectionTabView : BaseView
	{
		public SQLServerConnectionTabView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SQLServerConnectionTabView(NSCoder coder) : base(coder)
		{
		}
	}
}
