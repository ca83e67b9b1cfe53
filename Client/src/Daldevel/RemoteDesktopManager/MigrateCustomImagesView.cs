/*
 * Native view class for the custom-image migration dialog, with constructors for creating it from
 * a native handle or a coder.
 */
using Foundation;
using ObjCRuntime;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MigrateCustomImagesView")]
	public class MigrateCustomImagesView : BaseView
	{
		public MigrateCustomImagesView (NativeHandle handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public MigrateCustomImagesView(NSCoder coder)
			: base(coder)
		{
		}
	}
}
