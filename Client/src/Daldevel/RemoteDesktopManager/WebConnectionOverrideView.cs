/*
 * Registers a plain view class so the web connection override nib can create it by name.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WebConnectionOverrideView")]
	public class WebConnectionOverrideView : BaseView
	{
		public WebConnectionOverrideView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public WebConnectionOverrideView(NSCoder coder) : base(coder) { }
	}
}
