using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
	/// <summary>
	/// Base of the front end's views. Release frees what the view holds once: the first call
	/// answers true, later ones false, so an override frees its own resources only after the base
	/// answered true.
	/// </summary>
	[Register("BaseView")]
	public partial class BaseView : NSView
	{
		private bool released;

		public BaseView()
		{
		}

		public BaseView(IntPtr handle) : base(handle)
		{
		}

		public BaseView(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BaseView(NSCoder coder) : base(coder)
		{
		}

		public BaseView(CGRect frameRect) : base(frameRect)
		{
		}

		public virtual bool Release()
		{
			if (released)
			{
				return false;
			}

			released = true;
			return true;
		}
	}
}
