/*
 * Registers the Cocoa view for travel data entry settings, with the two native constructors nibs
 * use, and passes both through to the base view.
 */
using System;

using Foundation;

using AppKit;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TravelDataEntrySettingsView")]
	public class TravelDataEntrySettingsView : BaseView
	{
		#region Constructors

		public TravelDataEntrySettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public TravelDataEntrySettingsView (NSCoder coder) : base (coder)
		{
		}
		#endregion
	}
}
