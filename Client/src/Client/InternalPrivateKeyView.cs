/*
 * BaseView subclass with only constructors, for wrapping a native handle or decoding from an
 * archive through initWithCoder.
 */
using System;
using AppKit;
using Foundation;

namespace Client
{
	[Register(nameof(InternalPrivateKeyView))]
	public class InternalPrivateKeyView : BaseView
	{
		public InternalPrivateKeyView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public InternalPrivateKeyView(NSCoder coder) : base(coder)
		{
		}
	}
}
