/*
 * An empty BaseView subclass registered as "HandbookSearchView", with only the native-handle and
 * coder constructors the runtime needs.
 */
using Daldevel.RemoteDesktopManager;

namespace Client
{
    [Foundation.Register("HandbookSearchView")]
    public class HandbookSearchView : BaseView
    {
		public HandbookSearchView(ObjCRuntime.NativeHandle handle) : base(handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		public HandbookSearchView(Foundation.NSCoder coder) : base(coder)
		{
		}
	}
}
