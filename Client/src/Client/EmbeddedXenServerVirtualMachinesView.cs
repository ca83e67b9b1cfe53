/*
 * Empty AppKit view class registered with the Objective-C runtime, supplying only the
 * native-handle and initWithCoder constructors over BaseView.
 */
using System;

using Foundation;
using AppKit;

namespace Client
{
	[Register ("EmbeddedXenServerVirtualMachinesView")]
	public class EmbeddedXenServerVirtualMachinesView : BaseView
	{
		public EmbeddedXenServerVirtualMachinesView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public EmbeddedXenServerVirtualMachinesView (NSCoder coder) : base (coder)
		{
		}
	}
}
