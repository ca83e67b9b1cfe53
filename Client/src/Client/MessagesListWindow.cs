/*
 * Window class for the messages list, created from a native handle or a nib; it adds no behaviour
 * to BaseWindow.
 */
using AppKit;
using Foundation;

namespace Client
{
	[Register("MessagesListWindow")]
	public class MessagesListWindow : BaseWindow
	{
		public MessagesListWindow(ObjCRuntime.NativeHandle handle) : base(handle) { }
		[Export("initWithCoder:")]
		public MessagesListWindow(NSCoder coder) : base(coder) { }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
	}
}
