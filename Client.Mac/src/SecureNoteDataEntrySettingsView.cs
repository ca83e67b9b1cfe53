/*
 * View class registered with the Objective-C runtime for the secure note data entry nib; it has no
 * outlets to dispose.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SecureNoteDataEntrySettingsView")]
	public class SecureNoteDataEntrySettingsView : Client.BaseView
	{
		public SecureNoteDataEntrySettingsView (IntPtr handle) : base (handle)
		{ }

		[Export ("initWithCoder:")]
		public SecureNoteDataEntrySettingsView (NSCoder coder) : base (coder)
		{ }

		private  void DisposeOutlets()
		{ }
	}
}
