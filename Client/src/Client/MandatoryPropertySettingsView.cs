/*
 * A registered AppKit view whose two constructors only pass the native handle or archive decoder
 * to BaseView.
 */
using System;
using AppKit;
using Foundation;

namespace Client
{
	[Register("MandatoryPropertySettingsView")]
	public class MandatoryPropertySettingsView : BaseView
	{
		public MandatoryPropertySettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public MandatoryPropertySettingsView(NSCoder coder) : base(coder)
		{
		}
	}
}
