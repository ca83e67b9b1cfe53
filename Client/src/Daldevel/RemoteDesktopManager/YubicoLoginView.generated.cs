/*
 * Registered native view with no outlets; its constructors let the runtime wrap a handle or
 * unarchive a nib.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("YubicoLoginView")]
	public class YubicoLoginView : Client.BaseView
	{
		public YubicoLoginView (IntPtr handle) : base (handle)
		{
		}
		
		[global::Foundation.Export ("initWithCoder:")]
		public YubicoLoginView (global::Foundation.NSCoder coder) : base (coder)
		{
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
