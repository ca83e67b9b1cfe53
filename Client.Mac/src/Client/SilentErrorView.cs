/*
 * An empty BaseView subclass registered for Objective-C, built from a native handle or a decoder.
 */
using AppKit;
using Foundation;

namespace Client {
	[Register ("SilentErrorView")]
	public class SilentErrorView : BaseView {
		public SilentErrorView (System.IntPtr handle) : base (handle) {
		}

		[Export ("initWithCoder:")]
		public SilentErrorView (NSCoder coder) : base (coder) {
		}
	}
}
