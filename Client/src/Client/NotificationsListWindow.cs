/*
 * Window class for the notifications list, created from a native handle or a nib; it adds no
 * behaviour to BaseWindow.
 */
using AppKit;
using Foundation;

namespace Client
{
	[Register("NotificationsListWindow")]
	public class NotificationsListWindow : BaseWindow
	{
		public NotificationsListWindow(nint handle) : base(handle) { }
		[Export("initWithCoder:")]
		public NotificationsListWindow(NSCoder coder) : base(coder) { }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
	}
}
