/*
 * NSView subclass whose two constructors, for a native handle or a decoded archive, both call an
 * Init method with an empty body.
 */
using System;
using AppKit;
using Foundation;

namespace Client
{
	[Register(nameof(InternalHeaderControlView))]
	public class InternalHeaderControlView : NSView
	{
		public InternalHeaderControlView(IntPtr handle) : base(handle)
		{
			Init();
		}

		[Export("initWithCoder:")]
		public InternalHeaderControlView(NSCoder coder) : base(coder)
		{
			Init();
		}
		private void Init()
		{
		}
	}
}
