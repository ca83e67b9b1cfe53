/*
 * Registered native view with no outlets; its constructors let the runtime wrap a native handle or
 * unarchive it from a nib.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("SelectLastPassEntryView")]
	public class SelectLastPassEntryView : Client.BaseView
	{
		public SelectLastPassEntryView (IntPtr handle) : base (handle)
		{
		}
		
		[global::Foundation.Export ("initWithCoder:")]
		public SelectLastPassEntryView (global::Foundation.NSCoder coder) : base (coder)
		{
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
