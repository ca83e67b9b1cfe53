/*
 * AppKit view registered as SelectVariablesView, with the handle and coder constructors used to
 * create it from native code or a nib.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectVariablesView")]
	public class SelectVariablesView : Client.BaseView
	{
		public SelectVariablesView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectVariablesView(NSCoder coder) : base(coder)
		{
		}
	}
}
