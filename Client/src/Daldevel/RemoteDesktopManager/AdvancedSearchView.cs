/*
 * Declares a registered AppKit view type that adds only the handle and coder constructors needed
 * to create it from native code or a nib.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Client;

using Daldevel.MMTabBar;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AdvancedSearchView")]
	public class AdvancedSearchView : BaseView
	{

		public AdvancedSearchView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public AdvancedSearchView(NSCoder coder) : base(coder) { }

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
