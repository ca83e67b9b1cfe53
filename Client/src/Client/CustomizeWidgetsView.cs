/*
 * Registers an Objective-C visible view class so a nib can create or wrap it by this name.
 */
using Foundation;

namespace Client
{
	[Register("CustomizeWidgetsView")]
	public class CustomizeWidgetsView : BaseView
	{
		public CustomizeWidgetsView(ObjCRuntime.NativeHandle handle) : base(handle)
		{ }

		[Export("initWithCoder:")]
		public CustomizeWidgetsView(Foundation.NSCoder coder) : base(coder)
		{
		}
	}
}
