/*
 * View class registered with the Objective-C runtime for the safe deposit settings nib; it has no
 * outlets to dispose.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SafetyDepositSettingsView")]
	public class SafetyDepositSettingsView : Client.BaseView
	{
		public SafetyDepositSettingsView (IntPtr handle) : base (handle)
		{ }

		[Export ("initWithCoder:")]
		public SafetyDepositSettingsView (NSCoder coder) : base (coder)
		{ }

		private  void DisposeOutlets()
		{ }
	}
}
