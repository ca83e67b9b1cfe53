/*
 * An AppKit base view registered with Objective-C as CleanUpManagerView, with only the
 * constructors for wrapping a native handle or decoding from a coder.
 */
using Foundation;
using System.CodeDom.Compiler;
using AppKit;
using Daldevel.RemoteDesktopManager;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("CleanUpManagerView")]
	public class CleanUpManagerView : Client.BaseView
	{
		public CleanUpManagerView (NativeHandle handle) : base (handle)
		{
		}
		[Export ("initWithCoder:")]
		public CleanUpManagerView (NSCoder coder) : base (coder)
		{
		}
		
	}
}
