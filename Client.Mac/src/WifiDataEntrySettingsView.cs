// WARNING
//
// This file has been generated automatically by Visual Studio Community
// for macOS to store outlets and actions made in the UI designer.
// If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The registered name must match the custom class set for the view in the nib.
	/// </summary>
	[Register ("WifiDataEntrySettingsView")]
	public class WifiDataEntrySettingsView : global::Client.BaseView
	{
		public WifiDataEntrySettingsView (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Used when the view is unarchived from the nib.
		/// </summary>
		[Export ("initWithCoder:")]
		public WifiDataEntrySettingsView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
