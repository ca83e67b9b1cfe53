/*
 * Registers an AppKit view class under the Objective-C name ExtensionsManagerView; both
 * constructors only pass their argument to Client.BaseView and add nothing.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ExtensionsManagerView")]
	public class ExtensionsManagerView : Client.BaseView
	{
		public ExtensionsManagerView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ExtensionsManagerView(NSCoder coder) : base(coder)
		{

		}
	}
}
