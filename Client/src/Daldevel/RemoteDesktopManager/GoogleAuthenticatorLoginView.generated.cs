/*
 * Registered native view with no outlets of its own; its constructors let the runtime wrap an
 * existing native handle or unarchive it from a nib.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("GoogleAuthenticatorLoginView")]
	public class GoogleAuthenticatorLoginView : Client.BaseView
	{
		public GoogleAuthenticatorLoginView (IntPtr handle) : base (handle)
		{
		}
		
		[global::Foundation.Export ("initWithCoder:")]
		public GoogleAuthenticatorLoginView (global::Foundation.NSCoder coder) : base (coder)
		{
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
