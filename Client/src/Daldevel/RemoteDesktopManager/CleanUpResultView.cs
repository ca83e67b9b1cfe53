using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// View class instantiated from the CleanUpResultView XIB by its registered name.
	/// </summary>
	[Register ("CleanUpResultView")]
	public class CleanUpResultView : Client.BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public CleanUpResultView (NativeHandle handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public CleanUpResultView (NSCoder coder) : base (coder)
		{
		}
		#endregion
	}
}
