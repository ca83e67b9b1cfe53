/*
 * Registers the nib-backed view "PassPortalMyAccountSettingsView" with the handle and coder
 * constructors used to create it.
 */
using System;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("PassPortalMyAccountSettingsView")]
	public class PassPortalMyAccountSettingsView : BaseView
	{
		public PassPortalMyAccountSettingsView(IntPtr handle) : base(handle) { }

		[Foundation.Export ("initWithCoder:")]
		public PassPortalMyAccountSettingsView(Foundation.NSCoder coder) : base(coder) { }
	}
}
