/*
 * Registers the Cocoa view for web data entry settings and exposes the two native constructors
 * needed to load it from a nib or wrap an existing instance.
 */
using System;

using Foundation;

using AppKit;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WebDataEntrySettingsView")]
	public class WebDataEntrySettingsView : BaseView
	{
		#region Constructors

		public WebDataEntrySettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WebDataEntrySettingsView (NSCoder coder) : base (coder)
		{
		}
		#endregion

		#region Methods

		void ReleaseDesignerOutlets()
		{
		}

		#endregion
	}
}
