/*
 * Makes this BaseView subclass creatable by AppKit through its registered Objective-C name.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
	[Register("SelectDataSourceFileView")]
    public class SelectDataSourceFileView : BaseView
    {
		public SelectDataSourceFileView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Runs when the view is unarchived, as from a nib.
		/// </summary>
		[Export("initWithCoder:")]
		public SelectDataSourceFileView(NSCoder coder) : base(coder)
		{
		}
    }
}
