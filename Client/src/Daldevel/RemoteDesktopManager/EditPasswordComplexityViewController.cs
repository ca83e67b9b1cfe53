/*
 * Declares a view class registered with the Objective-C runtime, built from a native handle or a
 * nib, with nothing in its outlet release.
 */
using Client;
using Foundation;
using AppKit;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EditPasswordComplexityView")]
	public class EditPasswordComplexityView : BaseView
	{
		public EditPasswordComplexityView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public EditPasswordComplexityView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
