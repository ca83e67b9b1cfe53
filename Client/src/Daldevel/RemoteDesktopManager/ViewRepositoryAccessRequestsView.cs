using AppKit;
using Client;
using Foundation;
using ObjCRuntime;
namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The Register name lets the Objective-C runtime and XIB files find this view class under that
	/// name.
	/// </summary>
	[Register("ViewRepositoryAccessRequestsView")]
	public class ViewRepositoryAccessRequestsView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ViewRepositoryAccessRequestsView(NativeHandle handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ViewRepositoryAccessRequestsView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
}
