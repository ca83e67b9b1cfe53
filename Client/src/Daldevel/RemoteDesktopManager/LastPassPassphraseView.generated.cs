/*
 * Registered native view with no outlets; its constructors let the runtime wrap a native handle or
 * unarchive it from a nib.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("LastPassPassphraseView")]
	public class LastPassPassphraseView : Client.BaseView
	{
		public LastPassPassphraseView (IntPtr handle) : base (handle)
		{
		}
		
		[global::Foundation.Export ("initWithCoder:")]
		public LastPassPassphraseView (global::Foundation.NSCoder coder) : base (coder)
		{
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
