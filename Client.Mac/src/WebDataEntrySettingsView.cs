/*
 * Declares the web entry editor's view class, creatable natively or from a coder, adding nothing
 * to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WebDataEntrySettingsView")]
	public class WebDataEntrySettingsView : BaseView
	{
		public WebDataEntrySettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WebDataEntrySettingsView(NSCoder coder) : base(coder)
		{
		}

		void _DisposeMyResource()
		{
		}
	}
}
