/*
 * View class registered with the Objective-C runtime for the passport settings nib; it has no
 * outlets to dispose.
 */
using System;
using Foundation;
using AppKit;
namespace Daldevel.RemoteDesktopManager
{
	[Register ("PassportSettingsView")]
	public class PassportSettingsView : Client.BaseView
	{
		public PassportSettingsView (IntPtr handle) : base (handle)
		{ }

		[Export ("initWithCoder:")]
		public PassportSettingsView (NSCoder coder) : base (coder)
		{ }

		private  void DisposeOutlets()
		{ }
	}
}
