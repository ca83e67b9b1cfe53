/*
 * Registers an empty BaseView subclass with Objective-C, constructible from a native handle or an
 * NSCoder archive.
 */
using Foundation;
using ObjCRuntime;

namespace Client
{
	[Register("OffBoardingView")]
	public class OffBoardingView : BaseView
	{
		public OffBoardingView (NativeHandle handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public OffBoardingView (NSCoder coder) : base (coder)
		{
		}
	}
}
