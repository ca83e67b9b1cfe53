/*
 * Registers a BaseView subclass for the Objective-C runtime, adding only the handle and
 * nib-decoding constructors.
 */
using Foundation;
using ObjCRuntime;

namespace Client
{
	[Register ("GrantTemporaryAccessView")]
	public class GrantTemporaryAccessView : BaseView
	{
		public GrantTemporaryAccessView (NativeHandle handle) : base (handle){}

		[Export ("initWithCoder:")]
		public GrantTemporaryAccessView (NSCoder coder) : base (coder)
		{
		}
	}
}
