/*
 * Empty AppKit view class registered with the Objective-C runtime, adding nothing to BaseView
 * beyond its native and nib-loading constructors.
 */
using System;

using Foundation;
using AppKit;

namespace Client
{
	[Register ("DatabaseFailedBasicValidationView")]
	public class DatabaseFailedBasicValidationView : BaseView
	{
		public DatabaseFailedBasicValidationView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public DatabaseFailedBasicValidationView (NSCoder coder) : base (coder)
		{
		}
	}
}
