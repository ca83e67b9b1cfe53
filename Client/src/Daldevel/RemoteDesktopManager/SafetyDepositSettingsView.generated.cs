/*
 * Registered native view with no outlets; its constructors let the runtime wrap a native handle or
 * unarchive it from a nib.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("SafetyDepositSettingsView")]
	public class SafetyDepositSettingsView : Client.BaseView
	{
		public SafetyDepositSettingsView (IntPtr handle) : base (handle)
		{
		}
		
		[global::Foundation.Export ("initWithCoder:")]
		public SafetyDepositSettingsView (global::Foundation.NSCoder coder) : base (coder)
		{
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
