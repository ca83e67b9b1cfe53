/*
 * Registers an Objective-C view class, built from a native handle or unarchived from a nib via
 * initWithCoder.
 */
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PermissionsDashBoardView")]
	public class PermissionsDashBoardView : BaseView
	{
		public PermissionsDashBoardView(ObjCRuntime.NativeHandle handle) : base(handle)
		{ }

		[Export("initWithCoder:")]
		public PermissionsDashBoardView(Foundation.NSCoder coder) : base(coder)
		{
		}
	}
}
